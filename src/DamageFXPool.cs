/// <summary>
/// The hit effect, played where a monster is struck.
/// </summary>
public class DamageFXPool : BattleFXPool
{
}
