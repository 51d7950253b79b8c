using UnityEngine;

/// <summary>
/// Lobby: the zombie is held by a touch and stands still; the drag moves it.
/// </summary>
public class ZombieStateLobby_Picked : FSMState
{
    private Zombie zombie;

    public ZombieStateLobby_Picked(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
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
