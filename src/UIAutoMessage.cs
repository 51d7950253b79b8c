using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The message window of the auto product and auto composite buttons.
/// </summary>
public class UIAutoMessage : MonoBehaviour
{
    public Button BackgroundBttn;

    public UniRx.IObservable<Unit> FadeInWindow(int speed)
    {
        return App.Instance.FadeInWindow(gameObject, speed);
    }
}
