/*
 * Holds one battle factor row of ratios and chances priced in gems.
 */
using UnityEngine;

public class BattleFactorGemDB
{
    public float AddAttackPowerRatio;
    public float CriticalChance;
    public float CriticalRatio;
    public float AddMoney;
    public int GemCost;
}
