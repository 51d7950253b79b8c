using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

/// <summary>
/// A scene loaded beside the App scene and bound through the component of type T that it holds.
/// </summary>
public class SceneAsset<T> where T : Component
{
    readonly string sceneName;

    public T Bind { get; private set; }

    public SceneAsset(string sceneName)
    {
        this.sceneName = sceneName;
    }

    public UniRx.IObservable<Unit> GetLoadObservable()
    {
        return Observable.FromCoroutine(load);
    }

    public UniRx.IObservable<Unit> GetUnloadObservable()
    {
        return Observable.FromCoroutine(unload);
    }

    IEnumerator load()
    {
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        Bind = Object.FindObjectOfType<T>();
    }

    IEnumerator unload()
    {
        Bind = null;
        yield return SceneManager.UnloadSceneAsync(sceneName);
    }
}
