using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The curtain over a page while it loads. Setting Process below 1 starts a load; reaching 1
/// lifts the curtain, and once it is up the OnLoadFXComplete listeners run, each once.
/// </summary>
public class LoadingCurtain : MonoBehaviour
{
    public GameObject Curtain;

    public event Action OnLoadFXComplete;

    const float liftTime = 0.5f;
    float process = 1f;

    public float Process
    {
        get { return process; }
        set
        {
            bool finished = process < 1f && value >= 1f;
            process = value;
            if (process < 1f)
                Curtain.SetActive(true);
            if (finished)
                StartCoroutine(lift());
        }
    }

    IEnumerator lift()
    {
        yield return new WaitForSeconds(liftTime);
        Curtain.SetActive(false);

        var listeners = OnLoadFXComplete;
        OnLoadFXComplete = null;
        if (listeners != null)
            listeners();
    }
}
