using UnityEngine;

/// <summary>
/// Battle: the zombie flies in the direction it was launched, on the velocity its launcher gave
/// it, until it meets a monster or a wall.
/// </summary>
public class ZombieStateLaunch : FSMState
{
    private Zombie zombie;
    private bool isDeriveRocket;

    public ZombieStateLaunch(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.ZomCollider.enabled = true;
        zombie.AttackCountIcon.gameObject.SetActive(true);
        zombie.LaunchRocket.Play();

        // The Rocket invention's chance of a second rocket, which speeds the flight up by half.
        isDeriveRocket = zombie.LaunchDeriveRocket != null
            && Random.value < App.Instance.GameData.BattleStatusDic[eBattleStatus.DeriveChance];
        if (isDeriveRocket)
        {
            zombie.LaunchDeriveRocket.Play();
            zombie.Rb.velocity *= 1.5f;
        }
    }

    public override void Doing()
    {
    }

    public override void Exit()
    {
        zombie.LaunchRocket.Stop();
        if (isDeriveRocket)
        {
            zombie.LaunchDeriveRocket.Stop();
        }
    }

    public override void OnCollisionEnter(Collision2D col)
    {
        if (col.gameObject.CompareTag("Monster") || col.gameObject.CompareTag("Wall") || col.gameObject.CompareTag("Wall_Bottom"))
        {
            zombie.SetCurrentState(ePawnState.Roll);
        }
    }
}
