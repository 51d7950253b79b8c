// Stand-in for Unity's Social API (the phone's game service). Sign-in answers as a guest: no
// account is signed in, so nothing else is reached.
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
        class GuestUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string id { get { return string.Empty; } }
            public void Authenticate(Action<bool> callback) { Debug.Log("[social] sign-in: guest"); callback(false); }
        }

        public static ILocalUser localUser { get; } = new GuestUser();

        public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
    }
}
