/// <summary>
/// One entry of the research report: the report's ID and the degree written for it.
/// </summary>
public class ReportData
{
    public int ID;
    public int Degree;
}
