using UnityEngine;

/// <summary>
/// Battle: the zombie tumbles back off what ended its flight and slows down; a wall stops it.
/// </summary>
public class ZombieStateRoll : FSMState
{
    private Zombie zombie;

    public ZombieStateRoll(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.Rb.velocity = zombie.Rb.velocity * -0.3f;
        zombie.Animator.SetBool("IsMove", false);
    }

    public override void Doing()
    {
        zombie.Rb.velocity -= zombie.Rb.velocity * Time.deltaTime * 3f;

        if (zombie.Rb.velocity.magnitude < 0.1f)
        {
            zombie.SetCurrentState(ePawnState.Wakeup);
        }
    }

    public override void Exit()
    {
        zombie.Rb.velocity = Vector2.zero;
    }

    public override void OnCollisionEnter(Collision2D col)
    {
        if (col.gameObject.CompareTag("Wall") || col.gameObject.CompareTag("Wall_Bottom"))
        {
            zombie.Rb.velocity = Vector2.zero;
        }
    }
}
