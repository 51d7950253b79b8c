using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first-play guide: a few messages shown one after another over the lobby. Going through
/// them marks the tutorial done (past 200, where the lobby stops running it and the
/// cross-promotion may show) and saves.
/// </summary>
public class UITutorial : MonoBehaviour
{
    public Canvas Canvas;
    public Text Message;
    public Button NextButton;

    public const int Done = 300;
    static readonly int[] stepWords = { 430001, 430002, 430003 };
    int step;

    public void RunTutorial()
    {
        step = 0;
        gameObject.SetActive(true);
        Message.text = App.Instance.Lang.Word(stepWords[step]);
        NextButton.onClick.RemoveAllListeners();
        NextButton.onClick.AddListener(next);
    }

    void next()
    {
        var up = App.Instance.UserProperty;
        step++;
        if (step < stepWords.Length)
        {
            up.Tutorial = step * Done / stepWords.Length;
            Message.text = App.Instance.Lang.Word(stepWords[step]);
            return;
        }

        up.Tutorial = Done;
        up.SaveAllData();
        gameObject.SetActive(false);
    }
}
