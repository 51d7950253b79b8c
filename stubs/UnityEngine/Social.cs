// Stand-in for Unity's Social API (the phone's game service). Sign-in answers as a guest (no
// account is signed in) unless the setting GAME_ACCOUNT or a test names the account; its
// leaderboard and achievements screens are printed.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        /// <summary>Tests only: the account that signs in; while null, GAME_ACCOUNT says.</summary>
        public static string SignedInUserForTests;

        /// <summary>The account that signs in: a test's, else the one that GAME_ACCOUNT names.</summary>
        static string account { get { return SignedInUserForTests ?? Environment.GetEnvironmentVariable("GAME_ACCOUNT"); } }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return !string.IsNullOrEmpty(account); } }
            public string id { get { return account ?? string.Empty; } }
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("[social] sign-in: " + (authenticated ? id : "guest"));
                callback(authenticated);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }

        /// <summary>The service's own leaderboard and achievements screens: printed, nothing drawn.</summary>
        public static void ShowLeaderboardUI() { Debug.Log("[social] leaderboard shown"); }
        public static void ShowAchievementsUI() { Debug.Log("[social] achievements shown"); }
    }
}
