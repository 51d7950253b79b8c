using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's save kept in the cloud as one string. The cloud here is a stand-in: a local file
/// beside the save files holds the cloud's copy.
/// </summary>
public class CloudSaveManager : MonoBehaviour
{
    Action<bool> onSynchronised = _ => { };
    Action<int, string> onError = (_, __) => { };
    string pending;

    /// <summary>
    /// The cloud's copy as of the last synchronisation; null when the cloud holds nothing.
    /// </summary>
    public string CloudString { get; private set; }

    string cloudPath { get { return Path.Combine(Application.persistentDataPath, "cloud.txt"); } }

    public void SetSynchroniseCallback(Action<bool> onSynchronised, Action<int, string> onError)
    {
        this.onSynchronised = onSynchronised;
        this.onError = onError;
    }

    public void SetString(string data)
    {
        pending = data;
    }

    /// <summary>
    /// Sends the string set last, if any, and reads back the cloud's copy.
    /// </summary>
    public void SynchroniseManually()
    {
        try
        {
            if (pending != null)
                File.WriteAllText(cloudPath, pending);
            pending = null;
            CloudString = File.Exists(cloudPath) ? File.ReadAllText(cloudPath) : null;
        }
        catch (IOException e)
        {
            onError(1, e.Message);
            return;
        }
        onSynchronised(true);
    }
}
