/*
 * Runs the title and the lobby through ads, in-app purchases, scheduled notifications, cloud save
 * and cross-promotion, and checks how the app reacts to each service's answers. Static switches
 * such as MobileAds.Fill, UnityPlayer.ApprovePurchases, Social.SignedInUserForTests and
 * Host.Reachability are set inside try blocks and reset in finally, because they outlive a test
 * and would carry into the next one. Restarts reuse a directory from GameRun.NewDataDir, which
 * also holds cloud.txt, the cloud copy read at start. Cross-promotion requests go through a local
 * Python server on a port that the module initializer picks once, before any request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using com.unity3d.player;
using GoogleMobileAds.Api;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// Ads, purchases, pushes, cloud save and cross-promotion, through their stand-ins.
/// </summary>
public class ServicesTests
{
    /// <summary>
    /// The proxy setting that leads the cross-promotion requests to the stand-in server. It is set
    /// before any request of the test run, as the HTTP client reads it once; while the server is
    /// not running, the requests fail as they do with no server at all.
    /// </summary>
    static int proxyPort;

    /// <summary>
    /// ModuleInitializer runs when the test assembly loads, before any test, so the proxy variable
    /// is already set when the first request is made.
    /// </summary>
    [ModuleInitializer]
    internal static void SetProxy()
    {
        // Binding port 0 makes the system assign a free loopback port; the listener stops at once
        // so the Python server can bind that port later.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        proxyPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // HTTP requests of the process now go to this address, and they fail while nothing listens
        // there.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + proxyPort);
    }

    /// <summary>
    /// Looked up again on each use, so after a restart it finds the lobby of the current run.
    /// </summary>
    static Scene_Lobby lobbyScene { get { return UnityEngine.Object.FindObjectOfType<Scene_Lobby>(); } }

    /// <summary>The ad load failures counted since the app process started.</summary>
    static readonly FieldInfo adLoadFailCount = typeof(ADsManager).GetField("loadFailCount", BindingFlags.NonPublic | BindingFlags.Static);

    static int rewardCode(App app)
    {
        // -1 means no answer yet; the callback overwrites it with the reported code, and up to
        // five seconds are run waiting for that.
        int code = -1;
        app.ADs.ShowRewardAD(c => code = c);
        Assert.True(GameRun.RunUntil(() => code != -1, 5f), "the reward ad did not answer");
        return code;
    }

    /// <summary>The time from now to the next full hour between 10:00 and 18:00, local time.</summary>
    static TimeSpan untilDaytime()
    {
        // Starts five minutes ahead, moves to the next full hour and steps one hour at a time
        // until the hour is 10 to 18; at 09:58 this gives 11:00, and at 20:30 it steps on to 10:00
        // the next day.
        var soon = DateTime.Now.AddMinutes(5);
        var at = soon.Date.AddHours(soon.Hour + 1);
        while (at.Hour < 10 || at.Hour > 18)
            at = at.AddHours(1);
        return at - DateTime.Now;
    }

    /// <summary>The time from now to the next HOUR:00, local time.</summary>
    static TimeSpan untilLocal(int hour)
    {
        // Takes today's HOUR:00 and moves it to tomorrow if it is past or less than five minutes
        // away; for example untilLocal(7) at 08:00 gives 23 hours.
        var at = DateTime.Today.AddHours(hour);
        if (at < DateTime.Now.AddMinutes(5))
            at = at.AddDays(1);
        return at - DateTime.Now;
    }

    static void dispatchEndsIn(App app, TimeSpan span)
    {
        // Marks a dispatch as running and ending span after the app's clock, which sets the time
        // of any dispatch push.
        app.UserProperty.Dispatch.IsDispatched = true;
        app.UserProperty.Dispatch.ScheduledFinishTime = app.CurrentTime + span;
    }

    static string cloudFile(string dir)
    {
        return Path.Combine(dir, "cloud.txt");
    }

    // ----- banner ad -----

    [Fact]
    public void TheLobbyLoadsTheTopBannerAndShrinksTheGuide()
    {
        GameRun.ToLobby();
        var app = App.Instance;

        // The banner loads asynchronously; once it has, the guide's top offset is pulled below 0
        // and the reserved banner space is positive.
        Assert.True(GameRun.RunUntil(() => app.ADs.IsBannerLoaded, 2f));
        Assert.True(app.ADs.IsBannerInitialized);
        Assert.True(lobbyScene.TopBannerGuide.offsetMax.y < 0);
        Assert.True(CommonResources.BannerSpace > 0);
    }

    [Fact]
    public void ARemovedBannerIsTakenDownAndNotLoadedAgain()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        var app = App.Instance;
        Assert.True(GameRun.RunUntil(() => app.ADs.IsBannerLoaded, 2f));

        // The next lobby load takes the banner down.
        app.UserProperty.SetRemoveBanner();
        // TopBannerControl is the call a lobby load makes; after SetRemoveBanner it resets the
        // guide's offset to zero and the banner space to 0.
        app.TopBannerControl(lobbyScene.UICanvas, lobbyScene.TopBannerGuide);
        Assert.Equal(Vector2.zero, lobbyScene.TopBannerGuide.offsetMax);
        Assert.Equal(0f, CommonResources.BannerSpace);

        // It is saved, and after a restart no banner is loaded.
        Host.Quit();
        GameRun.ToLobby(dir);
        app = App.Instance;
        // Two seconds give a banner time to appear, and the banner reference staying null shows
        // none was created.
        Host.Run(2f);
        Assert.Null(app.ADs.Banner);
        Assert.Equal(Vector2.zero, lobbyScene.TopBannerGuide.offsetMax);
    }

    [Fact]
    public void ABannerThatFailedToLoadIsLoadedByTheNextSetup()
    {
        try
        {
            // With fill off every ad load fails, so the banner ends in its failed state.
            MobileAds.Fill = false;
            GameRun.ToLobby();
            var app = App.Instance;
            Assert.True(GameRun.RunUntil(() => app.ADs.IsBannerFailedtoLoad, 2f));

            // The next lobby load sets the banner up again, and this time it loads.
            MobileAds.Fill = true;
            app.TopBannerControl(lobbyScene.UICanvas, lobbyScene.TopBannerGuide);
            Assert.True(GameRun.RunUntil(() => app.ADs.IsBannerInitialized, 2f));
            Assert.True(app.ADs.IsBannerLoaded);
        }
        finally
        {
            MobileAds.Fill = true;
            // The failure count is a private static of ADsManager, reset by reflection so the
            // failures here cannot change later ad tests in the same process.
            adLoadFailCount.SetValue(null, 0);
        }
    }

    // ----- interstitial ad -----

    [Fact]
    public void TheInterstitialShowsAtTheEndOfABattleAndRunsTheCloseCallback()
    {
        GameRun.ToLobby();
        var app = App.Instance;
        Assert.True(GameRun.RunUntil(() => app.ADs.IsInterstitialADLoaded, 2f));
        // Account level 12, grade 106 and an ad ten minutes back are the settings under which this
        // test expects an ad at adjust value 0.
        app.UserProperty.AccountLevel = 12;
        app.UserProperty.MaxGradeZombieID = 106;
        app.LastSeenInterstitialADTime = app.CurrentTime - TimeSpan.FromMinutes(10);

        bool closed = false;
        // True means an ad is showing; the callback fires when it is dismissed, and by then the
        // black mask is off, the last-seen time is now and the play event has been sent.
        Assert.True(app.RequestInterstitialAD(0, App.Intermezzo.EndBattle, () => closed = true));
        Assert.True(GameRun.RunUntil(() => closed, 2f));

        Assert.False(app.BlackMask.activeSelf);
        Assert.True(app.CurrentTime - app.LastSeenInterstitialADTime < TimeSpan.FromMinutes(1));
        Assert.Contains("play ADInterstitial", app.AdbricksMgr.SentEvents);
    }

    [Fact]
    public void TheInterstitialWaitsOutTheProtectionTimeAndAlwaysRunsTheCallback()
    {
        GameRun.ToLobby();
        var app = App.Instance;
        Assert.True(GameRun.RunUntil(() => app.ADs.IsInterstitialADLoaded, 2f));
        int callbacks = 0;
        Action onClosed = () => callbacks++;

        // Low accounts never see one, but are still called back.
        app.LastSeenInterstitialADTime = app.CurrentTime - TimeSpan.FromMinutes(10);
        // When no ad is shown the callback runs at once, so the count rises in the same frame as
        // the refusal.
        Assert.False(app.RequestInterstitialAD(0, App.Intermezzo.EndBattle, onClosed));
        Assert.Equal(1, callbacks);

        app.UserProperty.AccountLevel = 12;
        app.UserProperty.MaxGradeZombieID = 106;
        // DO_NOT_SHOW_AD refuses even when the account qualifies.
        Assert.False(app.RequestInterstitialAD(0, App.Intermezzo.DO_NOT_SHOW_AD, onClosed));
        Assert.Equal(2, callbacks);

        // Right after an ad the chance is below zero, even with research's extra chance.
        app.LastSeenInterstitialADTime = app.CurrentTime;
        Assert.False(app.RequestInterstitialAD(0, App.Intermezzo.EnterResearch, onClosed));
        Assert.False(app.RequestInterstitialAD(0, App.Intermezzo.EndBattle, onClosed));
        Assert.Equal(4, callbacks);
        // The refusals leave the loaded ad in place for the next request.
        Assert.True(app.ADs.IsInterstitialADLoaded);

        // A battle's adjust value can outweigh it.
        Assert.True(app.RequestInterstitialAD(300, App.Intermezzo.EndBattle, onClosed));
        // The callback for the ad shown thanks to the 300 adjust comes only when that ad closes,
        // which brings the count to five.
        Assert.True(GameRun.RunUntil(() => callbacks == 5, 2f));
    }

    // ----- reward ad -----

    [Fact]
    public void TheRewardAdPlaysAndReportsTheReward()
    {
        var app = GameRun.ToTitle();
        Assert.True(GameRun.RunUntil(() => RewardBasedVideoAd.Instance.IsLoaded(), 2f));

        // With fill on and an ad loaded, the reward code is 0.
        Assert.Equal(0, rewardCode(app));
    }

    [Fact]
    public void WithNoAdLoadedTheRewardAdReportsTheFailureCodes()
    {
        var app = GameRun.ToTitle();
        Assert.True(GameRun.RunUntil(() => RewardBasedVideoAd.Instance.IsLoaded(), 2f));
        try
        {
            MobileAds.Fill = false;
            // The count is reset so the codes depend only on this test's failures, and the ad
            // loaded before fill went off still plays and reports 0.
            adLoadFailCount.SetValue(null, 0);
            Assert.Equal(0, rewardCode(app));

            // A few failed loads: not loaded.
            Host.Run(1.5f);
            // Running time lets more reload attempts fail, and the reported code depends on how
            // many have failed.
            Assert.Equal(2, rewardCode(app));

            // Ten failed loads or more.
            Host.Run(10f);
            Assert.Equal(4, rewardCode(app));
        }
        finally
        {
            MobileAds.Fill = true;
            adLoadFailCount.SetValue(null, 0);
        }
    }

    // ----- in-app purchase -----

    [Fact]
    public void TheStoreListsItsPricesAndAnUnpaidPurchaseGivesNothing()
    {
        GameRun.ToLobby();
        var app = App.Instance;
        var store = app.InAppMgr;

        // The store connects during start-up, before the lobby, and lists six products with
        // localized and numeric prices.
        Assert.True(store.IsConnected);
        Assert.Equal(6, store.InAppProductList.Count);
        Assert.Equal("₩5,000", store.InAppProductList["com.wzc.price5000"].LocalizedPrice);
        Assert.Equal(5000f, store.InAppProductList["com.wzc.price5000"].Price);

        bool? paid = null;
        bool cancelled = false;
        // Purchases are not approved by default, so the cancel callback runs, the paid callback
        // never does and no purchase event is sent.
        store.BuyInAppProduct("com.wzc.price5000", ok => paid = ok, () => cancelled = true);
        Assert.True(GameRun.RunUntil(() => cancelled, 1f));
        Assert.Null(paid);
        Assert.DoesNotContain(app.AdbricksMgr.SentEvents, e => e.StartsWith("purchase"));
    }

    [Fact]
    public void APaidPurchaseIsReportedAndAPendingOneIsDeliveredInTheLobby()
    {
        try
        {
            // With approval on and one purchase pending at start, the app delivers it once the
            // lobby loads; finally clears both switches.
            UnityPlayer.ApprovePurchases = true;
            UnityPlayer.PendingPurchase = "com.wzc.price5000";
            GameRun.ToLobby();
        var app = App.Instance;

            // 250 candies and 20 more, given once the lobby has loaded.
            Assert.True(GameRun.RunUntil(() => app.UserProperty.Gem.Value == 270, 2f));
            Assert.Contains("purchase com.wzc.price5000", app.AdbricksMgr.SentEvents);

            bool? paid = null;
            // A purchase made in the lobby with approval on reports true and sends its event.
            app.InAppMgr.BuyInAppProduct("com.wzc.price2000", ok => paid = ok);
            Assert.True(GameRun.RunUntil(() => paid != null, 1f));
            Assert.True(paid);
            Assert.Contains("purchase com.wzc.price2000", app.AdbricksMgr.SentEvents);
        }
        finally
        {
            UnityPlayer.ApprovePurchases = false;
            UnityPlayer.PendingPurchase = null;
        }
    }

    // ----- local pushes -----

    [Fact]
    public void PausingOrQuittingSchedulesANotificationThatTheTitleCancels()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        var app = App.Instance;
        var pushes = NPBinding.NotificationService;
        // A dispatch that ends during daytime hours keeps the push out of the quiet hours checked
        // in the next test.
        var span = untilDaytime();
        dispatchEndsIn(app, span);

        // Pausing schedules exactly one push for the dispatch end, titled from the language table
        // and due within a minute of now plus span.
        Host.SendToAll("OnApplicationPause", true);
        Assert.Single(pushes.Scheduled);
        Assert.Equal(app.Lang.Word(81000001), pushes.Scheduled[0].AndroidProperties.ContentTitle);
        Assert.Equal(app.Lang.Word(81000002), pushes.Scheduled[0].AlertBody);
        Assert.True((pushes.Scheduled[0].FireDate - (DateTime.Now + span)).Duration() < TimeSpan.FromMinutes(1));
        Host.SendToAll("OnApplicationPause", false);

        // Quitting leaves the one push in place without adding another, and starting the title
        // cancels it.
        Host.Quit();
        Assert.Single(pushes.Scheduled);

        GameRun.ToTitle(dir);
        Assert.Empty(pushes.Scheduled);
    }

    [Fact]
    public void TheLatestPushIsChosenOutsideTheQuietHoursWhilePushNoticeIsOn()
    {
        GameRun.ToLobby();
        var app = App.Instance;
        var up = app.UserProperty;
        var pushes = NPBinding.NotificationService.Scheduled;
        var daytime = untilDaytime();

        // The overload alone; then the latest of the dispatch, the showdown's opening (boss 2001
        // beaten) and the overload.
        up.CoolTimeDic[eCoolTime.Overload] = app.CurrentTime + daytime + TimeSpan.FromHours(1);
        // Each registration replaces the scheduled list, so each check sees at most one push; here
        // the overload, an hour after daytime, is the only one.
        app.LocalPushMgr.RegisterNotification();
        Assert.Equal(app.Lang.Word(81000021), pushes.Single().AndroidProperties.ContentTitle);

        dispatchEndsIn(app, daytime);
        up.MonsterKillCountDic[2001] = 1;
        // The close minus ShowdownOpenDuration lands two hours after daytime, later than both the
        // dispatch and the overload, so the showdown push wins and fires at that time.
        up.CoolTimeDic[eCoolTime.ShowdownClose] = app.CurrentTime + daytime + TimeSpan.FromHours(2) + app.GameData.ShowdownOpenDuration;
        app.LocalPushMgr.RegisterNotification();
        Assert.Equal(app.Lang.Word(81000011), pushes.Single().AndroidProperties.ContentTitle);
        Assert.True((pushes[0].FireDate - (DateTime.Now + daytime + TimeSpan.FromHours(2))).Duration() < TimeSpan.FromMinutes(1));
        // Zeroing the kill count keeps the showdown out of the checks that follow.
        up.MonsterKillCountDic[2001] = 0;

        // None that would come between 21:00 and 08:00.
        up.CoolTimeDic[eCoolTime.Overload] = app.CurrentTime - TimeSpan.FromMinutes(1);
        // With the overload already past, dispatches ending at 23:00 and at 07:00 fall in the
        // quiet hours, so no push is left.
        dispatchEndsIn(app, untilLocal(23));
        app.LocalPushMgr.RegisterNotification();
        Assert.Empty(pushes);
        dispatchEndsIn(app, untilLocal(7));
        app.LocalPushMgr.RegisterNotification();
        Assert.Empty(pushes);

        // None while PushNotice is off.
        up.PushNotice = false;
        // Even a daytime dispatch schedules nothing once PushNotice is false.
        dispatchEndsIn(app, daytime);
        app.LocalPushMgr.RegisterNotification();
        Assert.Empty(pushes);
    }

    // ----- cloud save -----

    [Fact]
    public void ASaveGoesToTheCloudAndADifferentCloudCopyIsOfferedAtStart()
    {
        try
        {
            // With a signed-in user, quitting writes the save to cloud.txt; a fresh save starts at
            // 100 gold, so adding 99900 gives the 100000 found there.
            Social.SignedInUserForTests = "player-1";
            var phone = GameRun.NewDataDir();
            GameRun.ToLobby(phone);
            var app = App.Instance;
            app.ChangeGold(99900, false, false);
            Host.Quit();
            Assert.Contains("\"Gold\":\"100000\"", File.ReadAllText(cloudFile(phone)));

            // A new phone with that cloud copy: the player keeps the local data.
            var other = GameRun.NewDataDir();
            // Copying the first phone's cloud file into a new directory gives a cloud copy that
            // differs from the new fresh save, so the choice window opens and shows both gold
            // amounts.
            File.Copy(cloudFile(phone), cloudFile(other));
            app = GameRun.ToTitle(other);
            Assert.True(GameRun.RunUntil(() => app.SelectDataWindow.gameObject.activeSelf, 2f));
            Host.Run(1f);
            Assert.Equal("100,000", GameRun.Text("ServerGold"));
            Assert.Equal("100", GameRun.Text("LocalGold"));

            // Choosing local closes the window and the blocker and keeps 100 gold.
            Assert.True(Host.Click("SelectLocal"));
            Assert.False(app.SelectDataWindow.gameObject.activeSelf);
            Assert.False(app.Blocker.activeSelf);
            Assert.Equal(100, app.UserProperty.Gold.Value);
            Host.Quit();

            // The first phone again: its cloud copy is its own save.
            app = GameRun.ToTitle(phone);
            // The cloud copy matches this phone's own save, so no choice is offered.
            Host.Run(1f);
            Assert.False(app.SelectDataWindow.gameObject.activeSelf);
        }
        finally
        {
            Social.SignedInUserForTests = null;
        }
    }

    [Fact]
    public void AGuestSendsNothingToTheCloudAndIsOfferedNothing()
    {
        var phone = GameRun.NewDataDir();
        GameRun.ToLobby(phone);
        var app = App.Instance;
        // With no signed-in user the cloud file is written here directly; after more gold and a
        // quit it is unchanged, so nothing was uploaded.
        var cloudCopy = app.UserProperty.GetSaveDataForCloud();
        File.WriteAllText(cloudFile(phone), cloudCopy);
        app.ChangeGold(500, false, false);
        Host.Quit();
        Assert.Equal(cloudCopy, File.ReadAllText(cloudFile(phone)));

        app = GameRun.ToTitle(phone);
        Host.Run(1f);
        // Even with a cloud file present, a guest is not offered it.
        Assert.False(app.SelectDataWindow.gameObject.activeSelf);
    }

    [Fact]
    public void ASignedInPlayerTakesTheCloudCopy()
    {
        try
        {
            Social.SignedInUserForTests = "player-1";
            var phone = GameRun.NewDataDir();
            GameRun.ToLobby(phone);
            App.Instance.ChangeGold(500, false, false);
            Host.Quit();
            var other = GameRun.NewDataDir();
            File.Copy(cloudFile(phone), cloudFile(other));

            var app = GameRun.ToTitle(other);
            Assert.True(GameRun.RunUntil(() => app.SelectDataWindow.gameObject.activeSelf, 2f));
            Host.Run(1f);
            // Taking the server copy returns to a title showing word 90091011, loads its 600 gold
            // (100 plus 500) and writes Empty to the cloud file.
            Assert.True(Host.Click("SelectServer"));

            Assert.True(GameRun.RunUntil(() => GameRun.Text("Title") == app.Lang.Word(90091011), 2f));
            Assert.Equal(600, app.UserProperty.Gold.Value);
            Assert.Equal("Empty", File.ReadAllText(cloudFile(other)));
        }
        finally
        {
            Social.SignedInUserForTests = null;
        }
    }

    [Fact]
    public void AnotherAccountsCloudCopyIsNotTakenAndTheLocalSaveGoesOn()
    {
        try
        {
            Social.SignedInUserForTests = "player-1";
            var phone = GameRun.NewDataDir();
            GameRun.ToLobby(phone);
            App.Instance.ChangeGold(500, false, false);
            Host.Quit();

            // Signing in as another user makes the copied cloud file belong to a different
            // account.
            Social.SignedInUserForTests = "player-2";
            var other = GameRun.NewDataDir();
            File.Copy(cloudFile(phone), cloudFile(other));
            var app = GameRun.ToTitle(other);
            Assert.True(GameRun.RunUntil(() => app.SelectDataWindow.gameObject.activeSelf, 2f));
            Host.Run(1f);
            Assert.True(Host.Click("SelectServer"));
            // Choosing that copy brings up a message with word 90091031 instead of the data, and
            // LButton dismisses it.
            Assert.True(GameRun.RunUntil(() => GameRun.Text("Content") == app.Lang.Word(90091031), 2f));
            Assert.True(Host.Click("LButton"));

            // This phone's own play is still saved under its own account.
            app.ChangeGold(200, false, false);
            // The local save carries on: 100 at start plus 200 gives 300 after the restart.
            Host.Quit();
            app = GameRun.ToTitle(other);
            Assert.Equal(300, app.UserProperty.Gold.Value);
        }
        finally
        {
            Social.SignedInUserForTests = null;
        }
    }

    // ----- cross-promotion -----

    static string serverScript()
    {
        // Walks up from the test binaries' folder until stubs/CrossPromotion/server.py exists, so
        // the lookup works at any depth of build output.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "stubs", "CrossPromotion", "server.py");
            if (File.Exists(path))
                return path;
        }
        throw new FileNotFoundException("stubs/CrossPromotion/server.py");
    }

    /// <summary>Runs frames until DONE, letting the real requests of the stand-in server answer.</summary>
    static bool runUntilAnswered(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        // Network answers come in on other threads, so each frame is followed by a short sleep; it
        // stops after ten seconds and returns the final state.
        while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
        {
            Host.Frame();
            Thread.Sleep(1);
        }
        return done();
    }

    [Fact]
    public void TheCrossPromotionBannerLoadsFromTheServerShowsAndCloses()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        var app = App.Instance;
        // Tutorial 300 is saved by the quit, so the banner run below starts from a save that has
        // it.
        app.UserProperty.Tutorial = 300;
        Host.Quit();

        // The server gets the proxy port and its stderr is redirected, so the test can wait for
        // its listening line before the app sends any request.
        using (var server = Process.Start(new ProcessStartInfo("python3", "\"" + serverScript() + "\" " + proxyPort) { RedirectStandardError = true }))
        {
            try
            {
                // ReadLine blocks until the server writes its first line.
                Assert.Contains("listening", server.StandardError.ReadLine());
                app = GameRun.Start(dir);
                Assert.True(runUntilAnswered(() => app.IsLoadedCrossPromotion), "the banner did not load");

                // Shown once the lobby has loaded.
                Assert.True(GameRun.RunUntil(() => app.CurrentScene == eScene.Title && Host.FindButton("StartButton") != null));
                Assert.True(Host.Click("StartButton"));
                Assert.True(GameRun.RunUntil(() => app.IsShowingCrossPromotion));
                Assert.True(app.CrossPromotionWindow.PromotionImage.gameObject.activeInHierarchy);
                Assert.NotNull(app.CrossPromotionWindow.PromotionImage.sprite);

                Assert.True(Host.Click("CrossPromotionWindow/Close"));
                Host.Frame();
                // A destroyed UnityEngine.Object converts to false, so this checks that the window
                // is gone after Close.
                Assert.False(app.CrossPromotionWindow);
                Assert.False(app.IsShowingCrossPromotion);
            }
            finally
            {
                // The server is killed even when an assert fails, which frees the port.
                server.Kill();
            }
        }
    }

    [Fact]
    public void WithNoNetworkTheCrossPromotionBannerRemovesItself()
    {
        try
        {
            // With no network, the banner loads nothing and removes its window within half a
            // second; reachability is restored in finally.
            Host.Reachability = NetworkReachability.NotReachable;
            var app = GameRun.Start();
            Host.Run(0.5f);
            Assert.False(app.CrossPromotionWindow);
            Assert.False(app.IsLoadedCrossPromotion);
        }
        finally
        {
            Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
