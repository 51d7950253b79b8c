/*
 * Drives the game through startup under xUnit and checks what the player sees and what gets saved.
 * Each test starts the app through GameRun, steps frames with Host, presses buttons by name and
 * reads UI text. That makes every test depend on the shared App.Instance and the popup window it
 * owns. Tests that change shipped tables or the system language restore them in finally blocks, so
 * later tests start from shipped data and English.
 */
using System;
using System.IO;
using System.Linq;
using Encryption;
using UnityEngine;
using Xunit;

public class StartupTests
{
    /// <summary>
    /// Builds the shipped table file path from the table's AddressDic pair, joined as
    /// first-second.txt under Resources/Tables beside the test binaries.
    /// </summary>
    static string tablePath(eTable table)
    {
        var address = ParseInfo.AddressDic[table];
        return Path.Combine(AppContext.BaseDirectory, "Resources", "Tables", address[0] + "-" + address[1] + ".txt");
    }

    /// <summary>
    /// True only while the popup window is active and its Title label matches, so a title left on a
    /// hidden window does not count.
    /// </summary>
    static bool popupShown(string title)
    {
        return App.Instance.UIPopupWindow.gameObject.activeSelf && GameRun.Text("Title") == title;
    }

    [Fact]
    public void StartGoesThroughTheTitleToTheLobby()
    {
        GameRun.ToLobby();

        Assert.Equal(eScene.Lobby, App.Instance.CurrentScene);
        // A fresh player's starting gold shows as 100, the base the save tests add to.
        Assert.Equal("100", GameRun.Text("GoldText"));
    }

    [Fact]
    public void ATableThatDoesNotParseShowsTheCheckDataPopupAndRetries()
    {
        var path = tablePath(eTable.Zombie);
        var shipped = File.ReadAllText(path);
        try
        {
            // Appends a tab-separated row the parser cannot take; shipped keeps the original text
            // so the finally block can restore it even when an assertion fails.
            File.WriteAllText(path, shipped + "999\tbroken\n");
            var app = GameRun.Start();
            Assert.True(GameRun.RunUntil(() => popupShown("Invalid Game Data")));

            Assert.True(Host.Click("MButton"));
            // During the retry the touch blocker is up and the popup hidden, so seeing the popup
            // again afterwards shows the tables were read a second time rather than the old popup
            // staying up.
            Assert.True(GameRun.RunUntil(() => app.Blocker.activeSelf && !app.UIPopupWindow.gameObject.activeSelf));
            Assert.True(GameRun.RunUntil(() => popupShown("Invalid Game Data")), "the retry did not read the tables again");

            // LButton asks to quit, and RButton on the quit window backs out to the same data
            // popup instead of leaving.
            Assert.True(Host.Click("LButton"));
            Assert.True(popupShown("Quit"));
            Assert.True(Host.Click("RButton"));
            Assert.True(GameRun.RunUntil(() => popupShown("Invalid Game Data")));

            // With the shipped text back, the next retry parses and startup reaches the title.
            File.WriteAllText(path, shipped);
            Assert.True(Host.Click("MButton"));
            Assert.True(GameRun.RunUntil(() => app.CurrentScene == eScene.Title));
        }
        finally
        {
            File.WriteAllText(path, shipped);
        }
    }

    [Fact]
    public void QuitSavesEncryptedFilesThatARestartLoads()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        // 500 added to the starting 100 gives the 600 checked after the restart.
        App.Instance.ChangeGold(500, false, false);
        int zombies = App.Instance.UserProperty.ZombieList.Count;
        Host.Quit();

        var version = File.ReadAllText(PhoneInfo.GetSavePath(eFile.Version));
        // Neither save file may be plain text: the version file must not open a JSON object, and
        // the property file must not carry the Gold key in the clear.
        Assert.NotEqual('{', version[0]);
        var property = File.ReadAllText(PhoneInfo.GetSavePath(eFile.Property));
        Assert.DoesNotContain("Gold", property);

        GameRun.ToLobby(dir);
        Assert.Equal(600, App.Instance.UserProperty.Gold.Value);
        Assert.Equal(zombies, App.Instance.UserProperty.ZombieList.Count);
        Assert.Equal("600", GameRun.Text("GoldText"));
    }

    [Fact]
    public void AChangedSaveFileIsNotTaken()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        App.Instance.ChangeGold(500, false, false);
        Host.Quit();

        // A changed file fails its check and its part starts over as new.
        var file = PhoneInfo.GetSavePath(eFile.Property);
        // Only the first character is replaced, so the length stays the same; gold then reads the
        // new player's 100 rather than 600.
        File.WriteAllText(file, "x" + File.ReadAllText(file).Substring(1));
        GameRun.ToLobby(dir);
        Assert.Equal(100, App.Instance.UserProperty.Gold.Value);

        // A Version file that is not the game's takes the file-error path.
        Host.Quit();
        // The text is plain JSON with no fields; the start must stop at the popup with
        // IsLoadProcessFinished still false.
        File.WriteAllText(PhoneInfo.GetSavePath(eFile.Version), "{}");
        GameRun.Start(dir);
        Assert.True(GameRun.RunUntil(() => popupShown("File error")));
        Assert.False(App.Instance.UserProperty.IsLoadProcessFinished);
    }

    [Fact]
    public void OldPlainSaveFilesAreRead()
    {
        var dir = GameRun.NewDataDir();
        // Set before GetSavePath is called, so the plain files are written into the folder the
        // start then reads.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        // The old plain version record names the current device, and the property record's Gold
        // 777 and AccountLv 2 must come through unchanged.
        File.WriteAllText(PhoneInfo.GetSavePath(eFile.Version), "{\"UserID\":\"Guest\",\"DeviceID\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}");
        File.WriteAllText(PhoneInfo.GetSavePath(eFile.Property),
            "{\"ZombieLastSerial\":3,\"Gold\":777,\"Candy\":5,\"EXP\":0,\"StackedEXP\":0,\"AccountLv\":2,\"RemoveAD\":false,\"Tutorial\":300}");

        GameRun.ToLobby(dir);

        Assert.Equal(777, App.Instance.UserProperty.Gold.Value);
        Assert.Equal(2, App.Instance.UserProperty.AccountLevel);
    }

    [Fact]
    public void AnEmptyDataFolderStartsANewPlayer()
    {
        GameRun.ToTitle();
        var up = App.Instance.UserProperty;

        Assert.True(up.IsLoadProcessFinished);
        // A new player starts with Tutorial at -1, 100 gold and a NewbieStackCount of 3.
        Assert.Equal(-1, up.Tutorial);
        Assert.Equal(100, up.Gold.Value);
        Assert.Equal(3, up.NewbieStackCount);
    }

    [Fact]
    public void TheLanguageSettingPicksTheWordsAndAChangeReachesListeners()
    {
        try
        {
            Host.SystemLanguage = SystemLanguage.Korean;
            var app = GameRun.Start();
            Assert.True(GameRun.RunUntil(() => Host.FindButton("AgreeButton") != null));
            Assert.True(Host.Click("AgreeButton"));
            Assert.True(GameRun.RunUntil(() => app.CurrentScene == eScene.Title));
            Assert.Equal(eLang.KR, app.Lang.Current);
            // Under a Korean system language, word 90000003 gives the Korean word; after switching
            // to EN the same id gives Quit, and PhoneInfo stores the choice.
            Assert.Equal("종료", app.Lang.Word(90000003));

            eLang heard = eLang.KR;
            // Subscribing only after start shows that ChangeLanguage pushes the new language to
            // listeners at once.
            app.OnChangeLang.Subscribe(lang => heard = lang);
            app.ChangeLanguage(eLang.EN);

            Assert.Equal(eLang.EN, heard);
            Assert.Equal("Quit", app.Lang.Word(90000003));
            Assert.Equal(eLang.EN, PhoneInfo.Language);
        }
        finally
        {
            // Puts English back so later tests that start the app read English words.
            Host.SystemLanguage = SystemLanguage.English;
        }
    }

    [Fact]
    public void TheBackKeyOpensTheExitWindowAndClosesAPopup()
    {
        var app = GameRun.ToTitle();

        // The first back key at the title opens the quit window; the second closes it and leaves
        // no back-key handler queued.
        Host.Key(KeyCode.Escape);
        Assert.True(popupShown("Quit"));

        Host.Key(KeyCode.Escape);
        Assert.False(app.UIPopupWindow.gameObject.activeSelf);
        Assert.Empty(app.BackKeyExecute);
    }

    [Fact]
    public void PopupsAskedForWhileOneIsShownComeEachOnceInTurn()
    {
        var app = GameRun.ToTitle();
        // The popups asked for while A is up queue behind it; each LButton click must reveal the
        // next title in the order asked, with none shown twice or skipped.
        foreach (var title in new[] { "A", "B", "C", "D" })
            app.ShowOneButtonPopup(title, "", "OK", () => { }, false);

        foreach (var title in new[] { "A", "B", "C", "D" })
        {
            Assert.True(popupShown(title), "expected " + title + ", got " + GameRun.Text("Title"));
            Assert.True(Host.Click("LButton"));
        }
        Assert.False(app.UIPopupWindow.gameObject.activeSelf);
        Assert.Empty(app.BackKeyExecute);

        // A popup with no button is closed by the back key alone, and the touch block goes with it.
        bool closed = false;
        // Its callback must still run when Escape closes it, which the closed flag records.
        app.ShowOneButtonPopup("No button", "", "", () => closed = true, false);
        Host.Key(KeyCode.Escape);
        Assert.True(closed);
        Assert.False(app.UIPopupWindow.gameObject.activeSelf);
        Assert.False(app.BlockerNoIndicator.activeSelf);
        Assert.DoesNotContain(Host.Errors, e => !e.Contains("WWW"));
    }

    [Fact]
    public void NumbersAndTimesAreWrittenWithTheirUnits()
    {
        GameRun.ToTitle();
        var lang = App.Instance.Lang;

        // Below 10,000 a number stays whole with commas; above that it is cut to one decimal and a
        // suffix, so 12,345 gives 12.3K and 150,000 gives 150K with no decimal. Gold adds a space
        // before the suffix, and with false it keeps 999,999 whole but still gives 1.2 M for
        // 1,234,567.
        Assert.Equal("9,999", lang.Unit(9999));
        Assert.Equal("12.3K", lang.Unit(12345));
        Assert.Equal("150K", lang.Unit(150000));
        Assert.Equal("2.5B", lang.Unit(2500000000));
        Assert.Equal("0", lang.Gold(0));
        Assert.Equal("999,999", lang.Gold(999999, false));
        Assert.Equal("12.3 K", lang.Gold(12345));
        Assert.Equal("1.2 M", lang.Gold(1234567, false));
        // 75 seconds shows as 01:15 with no hour part, while 90,000 seconds gives 25 hours, which
        // stays 25:00:00 rather than wrapping at 24. 90 minutes shows as 1 h 30 min, and 1440
        // minutes as 24 h.
        Assert.Equal("01:15", lang.TimeSecToHHMMSS(75));
        Assert.Equal("25:00:00", lang.TimeSecToHHMMSS(90000));
        Assert.Equal("1 h 30 min", lang.TimeMinToHHMM(90));
        Assert.Equal("45 min", lang.TimeMinToHH(45));
        Assert.Equal("24 h", lang.TimeMinToHH(1440));
    }
}
