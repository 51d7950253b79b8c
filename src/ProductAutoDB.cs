/// <summary>
/// Holds auto composite and auto product times with their gem cost.
/// </summary>
public class ProductAutoDB
{
    public float AutoCompositeTime;
    public float AutoProductTime;

    public int GemCost;
}
