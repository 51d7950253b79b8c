using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The settings window that the config button opens: music, sound effects, energy save, sleep
/// prevention and push notices, each kept in UserProperty's options and saved when changed, and the
/// language, kept in PhoneInfo.
/// </summary>
public class UIConfig : MonoBehaviour
{
    public Button BGMButton;
    public Text BGMText;
    public Button SFXButton;
    public Text SFXText;
    public Button EnergySaveButton;
    public Text EnergySaveText;
    public Button SleepButton;
    public Text SleepText;
    public Button PushNoticeButton;
    public Text PushNoticeText;
    public Button LanguageButton;
    public Text LanguageText;
    public Button CloseButton;

    void Awake()
    {
        BGMButton.onClick.AddListener(() => change(up => up.BGM = !up.BGM));
        SFXButton.onClick.AddListener(() => change(up => up.SFX = !up.SFX));
        // Energy save steps down 3, 2, 1 and back to 3.
        EnergySaveButton.onClick.AddListener(() => change(up => up.EnergySave = up.EnergySave > 1 ? up.EnergySave - 1 : 3));
        SleepButton.onClick.AddListener(() => change(up => up.PreventSleep = !up.PreventSleep));
        PushNoticeButton.onClick.AddListener(() => change(up =>
        {
            up.PushNotice = !up.PushNotice;
            App.Instance.ShowPushConsentResult();
        }));
        // The language steps through App.LanguageWord in its order.
        LanguageButton.onClick.AddListener(() => change(up =>
        {
            var langs = new System.Collections.Generic.List<eLang>(App.Instance.LanguageWord.Keys);
            App.Instance.ChangeLanguage(langs[(langs.IndexOf(App.Instance.Lang.Current) + 1) % langs.Count]);
        }));
        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(gameObject).Subscribe());
    }

    void OnEnable()
    {
        refresh();
    }

    void change(System.Action<UserProperty> option)
    {
        var up = App.Instance.UserProperty;
        option(up);

        App.Instance.ApplyEnergyOptions();

        up.SaveAllData();
        refresh();
    }

    void refresh()
    {
        var up = App.Instance.UserProperty;
        var lang = App.Instance.Lang;

        BGMText.text = lang.Word(up.BGM ? 5400001 : 5400002);
        SFXText.text = lang.Word(up.SFX ? 5400001 : 5400002);
        EnergySaveText.text = string.Format(lang.Word(5400003), Application.targetFrameRate);
        SleepText.text = lang.Word(up.PreventSleep ? 5400001 : 5400002);
        PushNoticeText.text = lang.Word(up.PushNotice ? 5400001 : 5400002);
        LanguageText.text = App.Instance.LanguageWord[lang.Current];
    }
}
