/// <summary>
/// Holds product limits and time reduction, each paired with its gem cost.
/// </summary>
public class ProductTableDB
{
    public int MaxZombieCount;
    public long MZCGemCost;

    public int   MaxStackCount;
    public long MSCGemCost;

    public float    ReduceProductTime;
    public long    RPTGemCost;
}
