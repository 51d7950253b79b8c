/*
 * Loads element components from the Resources folder Elements and adds scenes beside the loaded
 * ones, calling back once an additive load has finished.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

/// <summary>
/// Loads the element holders and the scenes that the game uses.
/// </summary>
public static class Assets
{
    public static T GetElement<T>(string name) where T : Component
    {
        return Resources.Load<T>("Elements/" + name);
    }

    public static void LoadLevelAdditive(string sceneName, Action onLoaded)
    {
        var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        // Subscribing starts the coroutine, which yields the load operation, so onLoaded runs only
        // after the scene has loaded.
        Observable.FromCoroutine(() => wait(operation)).Subscribe(_ => onLoaded());
    }

    static IEnumerator wait(AsyncOperation operation)
    {
        yield return operation;
    }
}
