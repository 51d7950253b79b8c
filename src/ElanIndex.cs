/// <summary>
/// Language keys of messages that several windows share.
/// </summary>
public static class ElanIndex
{
    public const int ADS_ALREADY_COMPLETE = 410001;
    public const int ADS_UNAVAILABLE = 410002;
    public const int NATIONAL_TITLE_LOCK_MESSAGE = 420001;
}
