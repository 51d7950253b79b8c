using UnityEngine;

/// <summary>
/// How a monster walks the field; the type picks each boss's own way of moving. A monster walks
/// to a random spot inside the fence and then idles; one that does not move idles at once.
/// </summary>
public class MonsterStateMove : FSMState
{
    private eMonsterMoveType moveType;
    private Vector3 targetPos;

    public MonsterStateMove(Monster _owner)
    {
        owner = _owner;
        moveType = eMonsterMoveType.Normal;
    }

    public MonsterStateMove(Monster _owner, eMonsterMoveType _type)
    {
        owner = _owner;
        moveType = _type;
    }

    public override void Enter()
    {
        if (moveType == eMonsterMoveType.NoMove)
        {
            owner.SetCurrentState(ePawnState.Idle);
            return;
        }

        // PlayFence holds left, right, bottom and top; the spot keeps half a unit inside it.
        Vector4 fence = CommonResources.PlayFence;
        targetPos = new Vector3(Random.Range(fence.x + 0.5f, fence.y - 0.5f), Random.Range(fence.z + 0.5f, fence.w - 0.5f), owner.transform.position.z);

        owner.SetFaceDir(targetPos - owner.transform.position);
        owner.Animator.SetBool("IsMove", true);
    }

    public override void Doing()
    {
        Vector3 toTarget = targetPos - owner.transform.position;
        float step = owner.MoveSpeed * Time.deltaTime;

        if (toTarget.magnitude <= step)
        {
            owner.transform.position = targetPos;
            owner.SetCurrentState(ePawnState.Idle);
        }
        else
        {
            owner.transform.position += toTarget.normalized * step;
        }
    }

    public override void Exit()
    {
        owner.Animator.SetBool("IsMove", false);
    }
}
