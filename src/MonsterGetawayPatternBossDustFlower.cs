using UnityEngine;


/// <summary>
/// In an active phase it summons its grid of monsters, each with 0.33 s as its state duration, and
/// uses up the phase. It always returns to Idle.
/// </summary>
public class MonsterGetawayPatternBossDustFlower : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossDustFlower dustFlower = this.owner as BossDustFlower;

        if (dustFlower.PhaseMgr.IsActivePhase(dustFlower))
        {
            // 삽질 몬스터 소환 할 확율 고려
            dustFlower.createMonsterInGridLayout(0.33f, true);

            // Update Pattern Num
            dustFlower.PhaseMgr.UpdateUsedPhase();
        }

        owner.SetCurrentState(ePawnState.Idle);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
