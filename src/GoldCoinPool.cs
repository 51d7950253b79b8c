/// <summary>
/// Battle gold coins, each placed where it drops.
/// </summary>
public class GoldCoinPool : BattleObjPool<UIGoldCoin>
{
}
