using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The research report window: the week since the update and a scrolling list with one item per
/// report. The report in focus (ReportState) is typed out; the others show whole.
/// </summary>
public class UIReport : MonoBehaviour
{
    public ScrollRect ReportScrollView;
    public VerticalLayoutGroup ReportGroupLayout;
    public Text WeekText;
    public AxItemReport ItemBase;
    public Button CloseButton;

    /// <summary>
    /// The index of the report in focus.
    /// </summary>
    public int ReportState { get; set; }

    readonly List<AxItemReport> items = new List<AxItemReport>();

    void Awake()
    {
        ItemBase.gameObject.SetActive(false);
        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(gameObject).Subscribe());
    }

    /// <summary>
    /// Shows the week of the report, counted from the update date: its first seven days are week
    /// 1.
    /// </summary>
    public void SetThisWeek(DateTime updateDate)
    {
        int week = (int)((App.Instance.CurrentTime - updateDate).TotalDays / 7) + 1;
        WeekText.text = string.Format(App.Instance.Lang.Word(5400030), week);
    }

    public void ChangeReportState(int state)
    {
        ReportState = state;

        if (items.Count != App.Instance.Report.GetReportList().Count)
            GetReportData(true);

        int i = 0;
        foreach (var report in App.Instance.Report.GetReportList())
        {
            string text = string.Format(App.Instance.Lang.Word(5400031), report.ID, report.Degree);
            if (i == state)
                items[i].Play(text);
            else
                items[i].ReportText.text = text;
            i++;
        }
    }

    /// <summary>
    /// Makes one item per report in the list; with refresh, the items are made anew so that the
    /// next showing follows the reports.
    /// </summary>
    public void GetReportData(bool refresh)
    {
        if (refresh)
        {
            foreach (var item in items)
                Destroy(item.gameObject);
            items.Clear();
        }

        Transform content = ReportScrollView.content;
        foreach (var report in App.Instance.Report.GetReportList())
        {
            GameObject go = Instantiate(ItemBase.gameObject);
            go.name = "Report " + report.ID;
            go.transform.SetParent(content);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            items.Add(go.GetComponent<AxItemReport>());
        }
    }
}
