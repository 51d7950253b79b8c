/// <summary>
/// The death effect, played where a monster dies.
/// </summary>
public class DeathFXPool : BattleFXPool
{
}
