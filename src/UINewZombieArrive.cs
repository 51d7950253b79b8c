using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The popup for a zombie of a new grade: it shows the first-composite reward, which is granted
/// when the player takes it.
/// </summary>
public class UINewZombieArrive : MonoBehaviour
{
    public Text RewardText;
    public Button GetButton;

    public void NewZombieArrived(int reward, Action onGet)
    {
        RewardText.text = string.Format("{0:#,##0}", reward);

        App.Instance.FadeInWindow(gameObject, 16f).Subscribe(_ =>
        {
            GetButton.OnClickAsObservable().First().Subscribe(get =>
            {
                onGet();
                App.Instance.FadeOutWindow(gameObject).Subscribe();
            });
        });
    }
}
