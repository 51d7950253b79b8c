/*
 * Two platform variants of the title page's startup checks. The mobile one signs in to the game
 * service, then initializes in-app purchasing and retries through the connect popup until it
 * connects or the player skips, queuing any purchase recovery for after the loading effect. The
 * other marks game service and purchases as passed straight away and only loops, with the same
 * popup, while the network is off.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class TitlePage_Mobile : TitlePage
{
    public TitlePage_Mobile(App app) : base(app) { }

    /// <summary>
    /// isGSProcessComplete is set whatever the sign-in result, so a failed login doesn't hold up
    /// the title.
    /// </summary>
    protected override void InitializeByPlatform()
    {
        this.App.AdbricksMgr.SendPlayInfo(eAdbricksType.GameServiceTryLogin);
        this.App.LocalPushMgr.CancelAllNotification();
        this.App.GameServiceMgr.SignIn(isLoginSuccess =>
        {
            isGSProcessComplete = true;
        }, true);
    }

    protected override IEnumerator CheckNetworkDependedService()
    {
        // A per-frame watcher turns isGSProcessComplete into isGSInitializePassed and then
        // destroys itself; purchase setup starts only after that.
        var gsInitObj = new GameObject("WaitForGameServiceConnect");
        gsInitObj.UpdateAsObservable().Where(x => isGSProcessComplete).First().Subscribe(_ =>
        {
            isGSInitializePassed = true;
            UnityEngine.Object.Destroy(gsInitObj);
        });
        while (!isGSInitializePassed)
            yield return null;
                
        this.App.InAppMgr.Initialize();

        int tryCount = 0;
        // Each pass waits for the purchase manager to leave Unknown; a connection ends the loop,
        // otherwise the retry popup is shown. After Retry, the next pass waits on the
        // re-initialization, so a later connection also breaks out.
        while (!ignoreIAPInit)
        {
            tryCount++;

            while (this.App.InAppMgr.ConnectStatus == InAppPurchaseManager.ConnectState.Unknown)
                yield return null;

            if (this.App.InAppMgr.IsConnected)
            {
                isIAPInitializePassed = true;
                this.App.InAppMgr.CheckRecoveryPurchase(productID =>
                {
                    // An empty product ID means there is nothing to recover; otherwise recovery
                    // waits until the loading effect completes.
                    if (productID == string.Empty)
                        return;

                    this.App.LoadingCurtain.OnLoadFXComplete += () =>
                    {
                        this.App.RecoveryPurchase(productID);
                    };
                });
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.75f);
                
                bool retryIAPInit = false;
                Action retryConnect = () =>
                {
                    // The back-key wait count rises while the retry is pending and falls once the
                    // manager reports a status.
                    this.App.RequestWaitBackkey++;

                    retryIAPInit = true;
                    var initObj = new GameObject("Wait For IAP Connect");
                    initObj.transform.SetParent(bind.transform);
                    initObj.UpdateAsObservable().Where(x => this.App.InAppMgr.ConnectStatus != InAppPurchaseManager.ConnectState.Unknown).First().Subscribe(x =>
                    {
                        this.App.RequestWaitBackkey--;

                        if (this.App.InAppMgr.IsConnected)
                            isIAPInitializePassed = true;
                        UnityEngine.Object.Destroy(initObj);
                    });
                    this.App.InAppMgr.Initialize();
                };

                showRetryConnectPopup(retryConnect);
                // Stays here while the popup is open; Skip sets ignoreIAPInit, which lets the title
                // continue and ends this loop.
                while (!retryIAPInit && !ignoreIAPInit)
                    yield return null;
            }
            yield return null;
        }
    }
}

public class TitlePage_Unity : TitlePage
{
    public TitlePage_Unity(App app) : base(app) { }

    protected override void InitializeByPlatform()
    {
        isGSProcessComplete = true;
    }

    /// <summary>
    /// Game service and purchases are marked passed at once, so only the network flag can hold the
    /// title; the loop runs while the network is off.
    /// </summary>
    protected override IEnumerator CheckNetworkDependedService()
    {
        this.App.InAppMgr.Initialize();
        isGSInitializePassed = true;
        isIAPInitializePassed = true;

        int tryCount = 0;
        while (!PhoneInfo.IsEnableNetwork)
        {
            tryCount++;

            if (PhoneInfo.IsEnableNetwork)
            {
                isIAPInitializePassed = true;
                break;
            }
            else
            {
                bool isWaitFlagNetwork = true;
                Action retryConnect = () =>
                {
                    this.App.RequestWaitBackkey++;
                    if (!PhoneInfo.IsEnableNetwork)
                    {
                        var initObj = new GameObject("Wait For Network");
                        initObj.transform.SetParent(bind.transform);
                        // Checks the network about 0.75 seconds after Retry, then releases the
                        // wait below.
                        initObj.UpdateAsObservable().Delay(TimeSpan.FromSeconds(0.75f)).First().Subscribe(x =>
                        {
                            this.App.RequestWaitBackkey--;

                            if(PhoneInfo.IsEnableNetwork)
                                isIAPInitializePassed = true;
                            isWaitFlagNetwork = false;
                            UnityEngine.Object.Destroy(initObj);
                        });
                    }
                };

                showRetryConnectPopup(retryConnect);
                while (isWaitFlagNetwork)
                    yield return null;
            }
            yield return null;
        }
    }
}
