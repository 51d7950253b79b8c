using UnityEngine;


/// <summary>
/// In an active phase, the state is left to whatever Burn sets. Otherwise it returns to Move.
/// </summary>
public class MonsterGetawayPatternBossNightmareBurnOut : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossNightmareBurnOut enigma = this.owner as BossNightmareBurnOut;

        bool isActivePhase = enigma.PhaseMgr.IsActivePhase(enigma);

        if (isActivePhase)
        {
            enigma.Burn();

            // Update Pattern Num
            enigma.PhaseMgr.UpdateUsedPhase();
        }
        else
        {
            enigma.SetCurrentState(ePawnState.Move);
        }
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
