using UnityEngine;


/// <summary>
/// When a phase is active and the push succeeds, it plays effects and uses up the phase. It always
/// moves on to Move, whether or not the push happened.
/// </summary>
public class MonsterGetawayPatternBossHeadhunter : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossHeadhunter headhunter = this.owner as BossHeadhunter;

        bool isActivePhase = headhunter.PhaseMgr.IsActivePhase(headhunter);

        if (isActivePhase)
        {
            bool isCanPush = headhunter.PushWholeZombiesToWall();

            if (isCanPush == true)
            {
                headhunter.PlayPushZombieFX();
                App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_PushZombie");
                // The phase is used up only when the push actually happened; a failed push gives
                // the phase back to the next getaway.
                headhunter.PhaseMgr.UpdateUsedPhase();
            }
            else
            {
                headhunter.PhaseMgr.ActivePhase = null;
            }
        }

        headhunter.SetCurrentState(ePawnState.Move);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
