using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play and purchase analytics: each event is recorded and written to the log.
/// </summary>
public class AdbricksManager : MonoBehaviour
{
    public readonly List<string> SentEvents = new List<string>();

    public void SendPlayInfo(eAdbricksType type)
    {
        send("play " + type);
    }

    public void AdbricksPurchase(string productID)
    {
        send("purchase " + productID);
    }

    void send(string info)
    {
        SentEvents.Add(info);
        Debug.Log("[analytics] " + info);
    }
}
