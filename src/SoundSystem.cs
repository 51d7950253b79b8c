using UnityEngine;

/// <summary>
/// The game's sound: effects and background music. Nothing is heard here: no clip is played, so
/// no track is ever playing; the music keeps which track is on and whether the player allows it.
/// </summary>
public class SoundSystem : MonoBehaviour
{
    public FxPlayer Fx { get; private set; }
    public BgmPlayer Bgm { get; private set; }

    public void Creation(App app)
    {
        Fx = new FxPlayer(app);
        Bgm = new BgmPlayer(app);
    }

    public class FxPlayer
    {
        readonly App app;
        public FxPlayer(App app) { this.app = app; }

        public bool AllowSFX { get { return app.UserProperty == null || app.UserProperty.SFX; } }

        public void Play(eSFXType type, string clipName, float delay = 0f, bool loop = false)
        {
        }
    }

    public class BgmPlayer
    {
        readonly App app;
        public BgmPlayer(App app) { this.app = app; }

        public bool AllowBGM { get { return app.UserProperty == null || app.UserProperty.BGM; } }
        public string Track { get; private set; }
        public bool Loop { get; set; }
        public bool IsPaused { get; private set; }
        public bool IsPlaying { get { return false; } }
        public float TrackProcess { get { return 0f; } }

        public void Change(string trackName, float fadeTime = 0f, bool loop = true)
        {
            Track = trackName;
            Loop = loop;
            IsPaused = false;
            Debug.Log("[bgm] " + trackName);
        }

        public void Pause(int fadeTime = 0) { IsPaused = true; }
        public void Resume(float fadeTime) { IsPaused = false; }
    }
}
