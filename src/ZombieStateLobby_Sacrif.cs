using UnityEngine;

/// <summary>
/// Lobby: the zombie is used up in a merge; it stands still and takes no more touches until it is
/// removed.
/// </summary>
public class ZombieStateLobby_Sacrif : FSMState
{
    private Zombie zombie;

    public ZombieStateLobby_Sacrif(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.LobbyTouchEnable = false;
        zombie.Rb.velocity = Vector2.zero;
        zombie.Animator.SetBool("IsMove", false);
    }

    public override void Doing()
    {
    }

    public override void Exit()
    {
    }
}
