/*
 * Strolling alternates between walking and resting, with restTime as the switch: above zero means
 * resting, otherwise walking. Enter and each finished rest pick a new random target in the fence.
 * Doing moves toward it by MoveSpeed per frame, then starts a rest of 1 to 3 seconds on arrival.
 */
using UnityEngine;

/// <summary>
/// Lobby: the zombie walks to random spots inside the lobby fence, resting a little at each.
/// </summary>
public class ZombieStateLobby_Stroll : FSMState
{
    private Zombie zombie;
    private Vector3 targetPos;
    private float restTime;

    public ZombieStateLobby_Stroll(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.Rb.velocity = Vector2.zero;
        // Zeroing restTime makes Doing walk from the first frame.
        restTime = 0f;
        walkToRandomSpot();
    }

    public override void Doing()
    {
        if (restTime > 0f)
        {
            restTime -= Time.deltaTime;
            if (restTime <= 0f)
            {
                walkToRandomSpot();
            }
            return;
        }

        Vector3 toTarget = targetPos - zombie.transform.position;
        float step = zombie.MoveSpeed * Time.deltaTime;

        // Snapping within one step avoids overshooting; MoveSpeed 2 at 0.02 s per frame gives a
        // step of 0.04.
        if (toTarget.magnitude <= step)
        {
            zombie.transform.position = targetPos;
            zombie.Animator.SetBool("IsMove", false);
            restTime = Random.Range(1f, 3f);
        }
        else
        {
            zombie.transform.position += toTarget.normalized * step;
        }
    }

    public override void Exit()
    {
        zombie.Animator.SetBool("IsMove", false);
    }

    private void walkToRandomSpot()
    {
        // LobbyFence holds left, right, bottom and top.
        Vector4 fence = CommonResources.LobbyFence;
        targetPos = new Vector3(Random.Range(fence.x, fence.y), Random.Range(fence.z, fence.w), zombie.transform.position.z);

        zombie.SetFaceDir(targetPos - zombie.transform.position);
        zombie.Animator.SetBool("IsMove", true);
    }
}
