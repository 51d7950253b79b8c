using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the research reports written about the player's progress.
/// </summary>
public class ResearchReport
{
    readonly LinkedList<ReportData> reportList = new LinkedList<ReportData>();

    public LinkedList<ReportData> GetReportList()
    {
        return reportList;
    }

    public void SaveCompositeReportDegree(string degrees)
    {
        throw new NotImplementedException();
    }
}
