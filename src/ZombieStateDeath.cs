using UnityEngine;

/// <summary>
/// Battle: the zombie has spent its strikes and dies. A death trait goes off first; once it has
/// finished the zombie leaves the field and the battle counts it out.
/// </summary>
public class ZombieStateDeath : FSMState
{
    private Zombie zombie;
    private bool isTraitFinished;
    private bool isDead;

    public ZombieStateDeath(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        isDead = false;

        zombie.Rb.velocity = Vector2.zero;
        zombie.ZomCollider.enabled = false;
        zombie.AttackCountIcon.gameObject.SetActive(false);
        zombie.Animator.SetTrigger("Death");

        isTraitFinished = !zombie.HasTraitDeathAffect;
        if (zombie.HasTraitDeathAffect)
        {
            zombie.OnFinishDeadTypeTrait.SubscribeOnce(() => isTraitFinished = true);
            zombie.TraitDeathAffect();
        }
    }

    public override void Doing()
    {
        if (isDead || !isTraitFinished)
            return;

        isDead = true;
        zombie.gameObject.SetActive(false);
        CommonResources.DeadZombie(zombie);
    }

    public override void Exit()
    {
    }
}
