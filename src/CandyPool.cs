/// <summary>
/// Battle candies, each placed where it drops.
/// </summary>
public class CandyPool : BattleObjPool<UICandy>
{
}
