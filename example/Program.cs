// The start: does the host's part as Unity would (the first scene App, the active-scene change,
// frames) and reads host commands, one a line, from a script file or standard input:
//   wait S | click NAME | key NAME | drag NAME X Y | screen | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;

        // The player loads the game's scripts, then its first scene.
        System.Reflection.Assembly.Load("Game");
        SceneManager.LoadScene("App");
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("App"));
        Host.Frame();

        string line;
        while (!Host.QuitRequested && (line = input.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    if (!Host.Click(words[1])) Console.WriteLine("(no active button " + words[1] + ")");
                    break;
                case "key":
                    Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "drag":
                    if (!Host.Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)))
                        Console.WriteLine("(no active object " + words[1] + ")");
                    break;
                case "screen":
                    foreach (var text in Host.ScreenTexts()) Console.WriteLine("  [" + text.Key + "] " + text.Value);
                    break;
                case "quit":
                    Host.Quit();
                    break;
                default:
                    Console.WriteLine("(unknown command " + words[0] + ")");
                    break;
            }
        }
        return 0;
    }
}
