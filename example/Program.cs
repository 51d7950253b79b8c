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
            // A NAME may hold spaces: it is the rest of the line (for drag, up to the last two words).
            string name = string.Join(" ", words, 1, Math.Max(0, words.Length - (words[0] == "drag" ? 3 : 1)));
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    if (!Host.Click(name)) Console.WriteLine("(no active button " + name + ")");
                    break;
                case "key":
                    Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
                    break;
                case "drag":
                    if (!Host.Drag(name, float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture)))
                        Console.WriteLine("(no active object " + name + ")");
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
