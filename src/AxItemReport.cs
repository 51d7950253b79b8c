using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the research report list: its text is typed out a letter at a time, from when the
/// item shows.
/// </summary>
public class AxItemReport : MonoBehaviour
{
    public Text ReportText;

    const float letterTime = 0.03f;
    string typing;

    public void Play(string text)
    {
        StopRoutine();
        typing = text;
        ReportText.text = string.Empty;
        if (gameObject.activeInHierarchy)
            StartCoroutine(typeText());
    }

    public void StopRoutine()
    {
        StopAllCoroutines();
    }

    void OnEnable()
    {
        if (typing != null)
            StartCoroutine(typeText());
    }

    IEnumerator typeText()
    {
        for (int i = 1; i <= typing.Length; i++)
        {
            ReportText.text = typing.Substring(0, i);
            yield return new WaitForSeconds(letterTime);
        }
        typing = null;
    }
}
