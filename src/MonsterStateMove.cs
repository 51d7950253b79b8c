using UnityEngine;

/// <summary>
/// How a monster walks the field; the type picks each boss's own way of moving. A monster walks
/// to a random spot inside the fence and then idles; one that does not move idles at once.
/// DrChicken turns to the zombies behind its fences and runs among its small fences after them,
/// Seimei warps when its phase says so, Prince leaves the field unseen and comes back elsewhere
/// with its men, and RedHood moves in a burst of its effect.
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
        // PlayFence holds left, right, bottom and top; the spot keeps half a unit inside it.
        Vector4 fence = CommonResources.PlayFence;
        targetPos = new Vector3(Random.Range(fence.x + 0.5f, fence.y - 0.5f), Random.Range(fence.z + 0.5f, fence.w - 0.5f), owner.transform.position.z);

        switch (moveType)
        {
            case eMonsterMoveType.NoMove:
                owner.SetCurrentState(ePawnState.Idle);
                return;

            case eMonsterMoveType.BossDrChicken:
                if (!enterDrChicken(owner as BossDrChicken, fence))
                    return;
                break;

            case eMonsterMoveType.BossSeimei:
                var seimei = owner as BossSeimei;
                if (seimei.CurrentMoveType == SeimeiMoveType.Warp)
                {
                    warpSeimei(seimei);
                    return;
                }
                break;

            case eMonsterMoveType.BossPrince:
                var prince = owner as BossPrince;
                if (prince.CurVisibility == PrinceVisibility.InVisible)
                    prince.SetMoveOutsideInfo();

                // Unseen, out over the top of the field, even when a hit stopped it on the way.
                if (prince.CurVisibility == PrinceVisibility.invisibling)
                    targetPos = new Vector3(owner.transform.position.x, CommonResources.ScreenTopPos + 1f, targetPos.z);
                else
                    prince.PlayTrampleSoundFX();
                break;

            case eMonsterMoveType.BossRedHood:
                (owner as BossRedHood).PlayMoveFx(owner.transform.position);
                break;
        }

        owner.SetFaceDir(targetPos - owner.transform.position);
        owner.Animator.SetBool("IsMove", true);
    }

    /// <summary>
    /// Behind its first fences it only turns to the nearest zombie. Afterwards it runs to the top,
    /// then from side to side.
    /// </summary>
    private bool enterDrChicken(BossDrChicken drChicken, Vector4 fence)
    {
        Vector3 pos = owner.transform.position;

        switch (drChicken.MovePhase)
        {
            case BossDrChicken.MoveType.NoMoveFaceDirChange:
                var zombie = CommonResources.GetClosestZombie(pos);
                if (zombie != null)
                    owner.SetFaceDir(zombie.transform.position - pos);
                owner.SetCurrentState(ePawnState.Idle);
                return false;

            case BossDrChicken.MoveType.RunTop:
                targetPos = new Vector3(pos.x, fence.w - 0.5f, pos.z);
                drChicken.MovePhase = BossDrChicken.MoveType.RunLeft;
                break;

            case BossDrChicken.MoveType.RunLeft:
                targetPos = new Vector3(fence.x + 0.5f, pos.y, pos.z);
                drChicken.MovePhase = BossDrChicken.MoveType.RunRight;
                break;

            case BossDrChicken.MoveType.RunRight:
                targetPos = new Vector3(fence.y - 0.5f, pos.y, pos.z);
                drChicken.MovePhase = BossDrChicken.MoveType.RunLeft;
                break;
        }

        return true;
    }

    /// <summary>
    /// Vanishes, appears in the middle of a random part of the field, calls its men into the field
    /// and raises its shield again.
    /// </summary>
    private void warpSeimei(BossSeimei seimei)
    {
        var regions = CommonResources.GetMoveRegionList();

        seimei.PlayWarpFX(owner.transform.position);
        seimei.PlayWarpSoundFX();
        owner.transform.position = regions[Random.Range(0, regions.Count)].getCenterPos();
        seimei.PlayWarpFX(owner.transform.position);

        seimei.CreateSummonsMonster(regions);
        seimei.PlaySummonMonsterSoundFX();

        seimei.CreateShield();
        seimei.SetShieldOnState();
        seimei.ShHPBar.gameObject.SetActive(true);
        seimei.PlayShieldSoundFX();

        owner.SetCurrentState(ePawnState.Idle);
    }

    public override void Doing()
    {
        Vector3 toTarget = targetPos - owner.transform.position;
        float step = owner.MoveSpeed * Time.deltaTime;

        if (toTarget.magnitude <= step)
        {
            owner.transform.position = targetPos;
            arrive();
        }
        else
        {
            owner.transform.position += toTarget.normalized * step;
        }
    }

    /// <summary>
    /// Prince, out of the field, comes back in at a random spot of its upper half.
    /// </summary>
    private void arrive()
    {
        var prince = owner as BossPrince;
        if (moveType == eMonsterMoveType.BossPrince && prince.CurVisibility == PrinceVisibility.invisibling)
        {
            Vector4 fence = CommonResources.PlayFence;
            owner.transform.position = new Vector3(Random.Range(fence.x + 1f, fence.y - 1f), Random.Range(CommonResources.PlayCenter.y, fence.w - 1f), targetPos.z);
            prince.SetMoveInsideInfo();
        }

        owner.SetCurrentState(ePawnState.Idle);
    }

    public override void Exit()
    {
        owner.Animator.SetBool("IsMove", false);
    }
}
