using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the research reports written about the player's progress, one per report ID.
/// </summary>
public class ResearchReport
{
    readonly LinkedList<ReportData> reportList = new LinkedList<ReportData>();

    public LinkedList<ReportData> GetReportList()
    {
        return reportList;
    }

    /// <summary>
    /// Writes the degree of each report given as "ID,degree" pairs split by ';', e.g.
    /// "11001,2;11003,0"; a report not yet in the list is added at its end.
    /// </summary>
    public void SaveCompositeReportDegree(string degrees)
    {
        foreach (string pair in degrees.Split(';'))
        {
            string[] values = pair.Split(',');
            int id = int.Parse(values[0]);
            int degree = int.Parse(values[1]);

            ReportData report = null;
            foreach (var data in reportList)
                if (data.ID == id)
                    report = data;

            if (report == null)
            {
                report = new ReportData { ID = id };
                reportList.AddLast(report);
            }
            report.Degree = degree;
        }
    }
}
