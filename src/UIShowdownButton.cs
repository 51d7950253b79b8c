using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's showdown button and the time text under it. Showdown opens past stage 50.
/// </summary>
public class UIShowdownButton : MonoBehaviour
{
    public Button Button;
    public Text CoolTimeText;

    public void ShowdownButtonInitialize()
    {
        gameObject.SetActive(App.Instance.UserProperty.MaxClearedStage > 50);
    }
}
