// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): an ad loads on the next frame and
// shows at once, reporting the reward; a load that finds no ad fails a second later, as a request does.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Test-only switch: while false, every LoadAd answers with OnAdFailedToLoad instead of loading.
        public static bool Fill = true;

        // The service answers a load on the next frame, as a network service answers later; a load that finds
        // no ad answers after a second, to the handlers attached by then.
        internal static void Load(object ad, string name, Action onLoaded, Func<EventHandler<AdFailedToLoadEventArgs>> onFailed)
        {
            if (!Fill)
            {
                UnityEngine.Host.Schedule(UnityEngine.Time.time + 1f, () =>
                {
                    var args = new AdFailedToLoadEventArgs { Message = "No fill" };
                    Console.WriteLine("[ads] " + name + " failed to load: " + args.Message);
                    Call(onFailed(), ad, args);
                });
                return;
            }
            UnityEngine.Host.Schedule(UnityEngine.Time.time, onLoaded);
        }

        internal static void Raise(object ad, string name, string what, EventHandler<EventArgs> handler)
        {
            Console.WriteLine("[ads] " + name + " " + what);
            Call(handler, ad, EventArgs.Empty);
        }

        // The ad objects outlive the app that listens to them; a listener whose object is destroyed (an app
        // started before in the same process, as tests do) is not called.
        static void Call<T>(EventHandler<T> handler, object ad, T args)
        {
            if (handler == null)
                return;
            foreach (EventHandler<T> each in handler.GetInvocationList())
                if (!(each.Target is UnityEngine.Object o) || o)
                    each(ad, args);
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        readonly string name;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            name = "banner " + adUnitId + " (" + position + ")";
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(this, name, () => MobileAds.Raise(this, name, "loaded", OnAdLoaded), () => OnAdFailedToLoad);
        }

        public void Hide()
        {
            Console.WriteLine("[ads] " + name + " hidden");
        }

        public void Destroy()
        {
            Console.WriteLine("[ads] " + name + " destroyed");
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        readonly string name;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            name = "interstitial " + adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(this, name, () => { loaded = true; MobileAds.Raise(this, name, "loaded", OnAdLoaded); }, () => OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Without a loaded ad nothing is shown and no event is raised.
        public void Show()
        {
            if (!loaded)
            {
                Console.WriteLine("[ads] " + name + " show called with no ad loaded");
                return;
            }
            loaded = false;
            MobileAds.Raise(this, name, "opening", OnAdOpening);
            MobileAds.Raise(this, name, "closed", OnAdClosed);
        }

        public void Destroy()
        {
            loaded = false;
            Console.WriteLine("[ads] " + name + " destroyed");
        }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        string name = "rewarded video";
        bool loaded;

        RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            name = "rewarded video " + adUnitId;
            MobileAds.Load(this, name, () => { loaded = true; MobileAds.Raise(this, name, "loaded", OnAdLoaded); }, () => OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Without a loaded ad nothing is shown and no event is raised.
        public void Show()
        {
            if (!loaded)
            {
                Console.WriteLine("[ads] " + name + " show called with no ad loaded");
                return;
            }
            loaded = false;
            MobileAds.Raise(this, name, "opening", OnAdOpening);
            MobileAds.Raise(this, name, "started", OnAdStarted);
            MobileAds.Raise(this, name, "rewarded", OnAdRewarded);
            MobileAds.Raise(this, name, "closed", OnAdClosed);
        }
    }
}
