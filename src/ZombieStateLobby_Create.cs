using UnityEngine;

/// <summary>
/// Lobby: a zombie that has just appeared walks from where it was placed to a spot inside the
/// lobby fence, untouchable on the way, and then strolls.
/// </summary>
public class ZombieStateLobby_Create : FSMState
{
    private Zombie zombie;
    private Vector3 targetPos;

    public ZombieStateLobby_Create(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.LobbyTouchEnable = false;
        zombie.Rb.velocity = Vector2.zero;

        // LobbyFence holds left, right, bottom and top.
        Vector4 fence = CommonResources.LobbyFence;
        targetPos = new Vector3(Random.Range(fence.x, fence.y), Random.Range(fence.z, fence.w), zombie.transform.position.z);

        zombie.SetFaceDir(targetPos - zombie.transform.position);
        zombie.Animator.SetBool("IsMove", true);
    }

    public override void Doing()
    {
        Vector3 toTarget = targetPos - zombie.transform.position;
        float step = zombie.MoveSpeed * Time.deltaTime;

        if (toTarget.magnitude <= step)
        {
            zombie.transform.position = targetPos;
            zombie.SetCurrentState(ePawnState.Lobby_Stroll);
        }
        else
        {
            zombie.transform.position += toTarget.normalized * step;
        }
    }

    public override void Exit()
    {
        zombie.Animator.SetBool("IsMove", false);
        zombie.LobbyTouchEnable = true;
    }
}
