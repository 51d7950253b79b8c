/// <summary>
/// Holds one battle factor row of ratios and chances with a gold-style long cost.
/// </summary>
public class BattleFactorDB
{
    public float AddAttackPowerRatio;
    public float CriticalChance;
    public float CriticalRatio;
    public float AddMoney;

    public long Cost;
}
