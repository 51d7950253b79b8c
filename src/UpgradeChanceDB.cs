/// <summary>
/// Holds one upgrade's success chance and the gem cost to buy it.
/// </summary>
public class UpgradeChanceDB
{
    public float UpgradeChance;
    public int   GemCost;
}
