/// <summary>
/// Holds one auto-attack time step: its reduce ratio and gem cost.
/// </summary>
public class AutoAttackTimeDB
{
    public float ReduceRatio;
    public int GemCost;
}
