using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the game's errors and exceptions, with their time and stack, in a log file beside the
/// save files, so a player's problem can be read afterwards.
/// </summary>
public class LogHandler
{
    readonly string path = Path.Combine(Application.persistentDataPath, "error.log");

    public LogHandler()
    {
        Application.logMessageReceived += onLog;
    }

    void onLog(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception)
            return;

        File.AppendAllText(path, string.Format("[{0:u}] {1}: {2}\n{3}\n", DateTime.UtcNow, type, condition, stackTrace));
    }
}
