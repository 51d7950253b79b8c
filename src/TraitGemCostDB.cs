/// <summary>
/// Holds the gem cost of one trait step as one integer.
/// </summary>
public class TraitGemCostDB
{
    public int GemCost;
}
