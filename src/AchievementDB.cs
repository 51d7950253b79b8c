/// <summary>
/// Holds one achievement's description string ID, target count and gem reward.
/// </summary>
public class AchievementDB
{
    public int DiscriptStringID;
    public long Count;
    public int GemReward;
}
