using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (the App scene, the active-scene change, frames), each time in
/// a data folder of its own, and runs it to the title or the lobby.
/// </summary>
public static class GameRun
{
    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh start of the app, as after the phone switches it on.</summary>
    public static App Start(string dataDir = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
        Host.Reset();
        SceneManager.LoadScene("App");
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("App"));
        Host.Frame();
        return App.Instance;
    }

    public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
    {
        for (int i = 0; i < maxSeconds * 60 && !done(); i++)
            Host.Frame();
        return done();
    }

    /// <summary>Runs to the title with its start button shown.</summary>
    public static App ToTitle(string dataDir = null)
    {
        var app = Start(dataDir);
        Assert.True(RunUntil(() => app.CurrentScene == eScene.Title && Host.FindButton("StartButton") != null), "the title did not show its start button");
        return app;
    }

    /// <summary>Runs through the title's start button to a loaded lobby.</summary>
    public static LobbyPage ToLobby(string dataDir = null)
    {
        return openLobby(ToTitle(dataDir));
    }

    static LobbyPage openLobby(App app)
    {
        Assert.True(Host.Click("StartButton"));
        Assert.True(RunUntil(() => app.CurrentPage is LobbyPage && app.LoadingCurtain.Process < 1f), "the lobby did not start loading");
        Assert.True(RunUntil(() => app.LoadingCurtain.Process >= 1f && app.RequestWaitBackkey == 0), "the lobby did not load: " + string.Join("\n", Host.Errors));
        return (LobbyPage)app.CurrentPage;
    }

    /// <summary>
    /// Runs to the title, sets the loaded user up as a saved game would have it (past the
    /// tutorial), then opens the lobby.
    /// </summary>
    public static LobbyPage ToLobby(Action<UserProperty> setUp, string dataDir = null)
    {
        var app = ToTitle(dataDir);
        if (app.UserProperty.Tutorial < UITutorial.Done)
            app.UserProperty.Tutorial = UITutorial.Done;
        setUp(app.UserProperty);
        app.GameData.RefreshStatusValues();
        return openLobby(app);
    }

    /// <summary>The text of the active Text object NAME.</summary>
    public static string Text(string name)
    {
        return Host.ScreenTexts().Where(t => t.Key == name).Select(t => t.Value).FirstOrDefault();
    }
}
