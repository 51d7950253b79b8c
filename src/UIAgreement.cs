using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Korean terms agreement shown before the first start; agreeing lets the start go on and is
/// kept on the phone.
/// </summary>
public class UIAgreement : MonoBehaviour
{
    public Button AgreeButton;

    void Start()
    {
        AgreeButton.onClick.AddListener(() =>
        {
            PhoneInfo.IsKRAgreementAccepted = true;
            App.Instance.IsAgreed = true;
            Destroy(gameObject);
        });
    }
}
