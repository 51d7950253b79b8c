using UniRx;
using UniRx.Triggers;
using UnityEngine;


/// <summary>
/// Electric wave: touch is blocked, zombies are pushed and slowed to 10% speed, then given an
/// electric state every 0.1 s until 0.8 s. At 1.15 s, or when the boss dies first, speed and
/// touch are restored.
/// </summary>
public class MonsterGetawayPatternBossRadiowaveTV : MonsterGetawayPattern
{
    private const float FREEZE_ATTACK_PER = .1f;


    public override void EnterAction()
    {
        BossRadiowaveTV bossRadiowaveTV = this.owner as BossRadiowaveTV;
        bool isActivePhase = bossRadiowaveTV.PhaseMgr.IsActivePhase(bossRadiowaveTV);

        if (isActivePhase)
        {

            // Zombie Attack Freeze
            // :: 정지 상태 Zombie가 공격 불가능한 버그를 해결하고자 천천히 이동으로 변경

            App.Instance.TouchBlockInBattle = true;
            bossRadiowaveTV.PushWholeZombiesToBottomWall();
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_Radiowave_PushZombie");
            bossRadiowaveTV.SetZombieMoveSpeed(FREEZE_ATTACK_PER);
            var fxObj = bossRadiowaveTV.PlayWholeElectricFX(new Vector2(-6f, 7.8f));

            bossRadiowaveTV.PlayWholeElctricSoundFX();
            bossRadiowaveTV.StartCoroutine(bossRadiowaveTV.AttackWholeZomibe());

            bossRadiowaveTV.IsActiveWholeElectric = true;

            var elapsedTime = 0f;
            var nextTargetTime = FREEZE_ATTACK_PER;

            // Utill Update Destroy
            fxObj.UpdateAsObservable()
                    .Subscribe((_) =>
                    {

                        if (bossRadiowaveTV.CurrentState == ePawnState.Death)
                        {
                            // A boss that dies in the wave gives back the speed and touch it took.
                            if (bossRadiowaveTV.IsActiveWholeElectric)
                            {
                                bossRadiowaveTV.SetZombieMoveSpeed(1.65f);
                                App.Instance.TouchBlockInBattle = false;
                            }
                            bossRadiowaveTV.IsActiveWholeElectric = false;
                            GameObject.Destroy(fxObj);
                            return;
                        }

                        if (bossRadiowaveTV.IsActiveWholeElectric == false)
                            return;

                        elapsedTime += Time.deltaTime;

                        // The tick limit of 0.8 allows about 8 ticks (0.1 through 0.8).
                        // Floating-point sums can make the count vary by one.
                        if (elapsedTime >= nextTargetTime && nextTargetTime <= .8f)
                        {
                            bossRadiowaveTV.SetZombieElectricState();
                            nextTargetTime += FREEZE_ATTACK_PER;
                        }

                        // Touch block and slow speed are lifted here, or above if the boss dies
                        // first.
                        if (elapsedTime >= 1.15f)
                        {
                            bossRadiowaveTV.IsActiveWholeElectric = false;
                            bossRadiowaveTV.SetZombieMoveSpeed(1.65f);
                            App.Instance.TouchBlockInBattle = false;

                            // Update Pattern Num
                            bossRadiowaveTV.PhaseMgr.UpdateUsedPhase();

                            // 모든 공격이 이루어 진 경우
                            if (bossRadiowaveTV.PhaseMgr.IsFinishWholePhase())
                            {
                                // turret, shield, tower를 모두 파괴한뒤 boss species, death 상태로 변경
                                bossRadiowaveTV.ForceDestroyTowers();
                                // After the last phase the boss is transformed and forced into
                                // Death.
                                bossRadiowaveTV.TransformToRadiowaveSuperStar();
                                bossRadiowaveTV.SetCurrentState(ePawnState.Death);
                            }
                        }
                    });
        }

        bossRadiowaveTV.SetCurrentState(ePawnState.Idle);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }
}
