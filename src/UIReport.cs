using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The research report window: a scrolling list of report items and the week it shows.
/// </summary>
public class UIReport : MonoBehaviour
{
    public ScrollRect ReportScrollView;
    public VerticalLayoutGroup ReportGroupLayout;

    /// <summary>
    /// The page of the report being shown.
    /// </summary>
    public int ReportState { get; set; }

    public void SetThisWeek(DateTime updateDate)
    {
        throw new NotImplementedException();
    }

    public void ChangeReportState(int state)
    {
        throw new NotImplementedException();
    }

    public void GetReportData(bool refresh)
    {
        throw new NotImplementedException();
    }
}
