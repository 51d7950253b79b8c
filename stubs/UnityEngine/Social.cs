// Stand-in for Unity's Social API (the phone's game service). Sign-in answers as a guest (no
// account is signed in) unless a test names the account.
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
        /// <summary>Tests only: the account that signs in; while null, sign-in answers as a guest.</summary>
        public static string SignedInUserForTests;

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return SignedInUserForTests != null; } }
            public string id { get { return SignedInUserForTests ?? string.Empty; } }
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("[social] sign-in: " + (authenticated ? id : "guest"));
                callback(authenticated);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
    }
}
