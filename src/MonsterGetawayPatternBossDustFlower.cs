using UnityEngine;


/// <summary>
/// In an active phase it summons into the grid, with 0.33 passed as the summon chance. It always
/// returns to Idle.
/// </summary>
public class MonsterGetawayPatternBossDustFlower : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossDustFlower prince = this.owner as BossDustFlower;

        if (prince.PhaseMgr.IsActivePhase(prince))
        {
            // 삽질 몬스터 소환 할 확율 고려
            prince.createMonsterInGridLayout(0.33f, true);

            // Update Pattern Num
            prince.PhaseMgr.UpdateUsedPhase();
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
