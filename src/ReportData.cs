/// <summary>
/// One entry of the research report.
/// </summary>
public class ReportData
{
}
