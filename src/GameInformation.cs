using System;

/// <summary>
/// Facts about the game's release that the windows show.
/// </summary>
public static class GameInformation
{
    /// <summary>
    /// The date of the update that the research report counts its weeks from.
    /// </summary>
    public static DateTime ReportUpdateDate
    {
        get { return new DateTime(2018, 1, 1); }
    }
}
