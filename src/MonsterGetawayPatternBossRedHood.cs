/*
 * On an active phase with zombies on the field, the boss picks up to two target zombies and pushes
 * every zombie to the wall. It then runs a timed spell on the push effect's per-frame update. For
 * 0.6 s, each live target that has slowed to 0.5 or less dies instantly; then the spell ends and
 * the phase is used up. The boss returns to Idle at once, so the spell runs while it idles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;


public class MonsterGetawayPatternBossRedHood : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossRedHood bossRedHood = this.owner as BossRedHood;

        BossBasicPhaseManager phaseMgr = bossRedHood.PhaseManager;

        bool isActivePhase = phaseMgr.IsActivePhase(bossRedHood);

        if (isActivePhase)
        {
            var zombies = CommonResources.GetZombieOnBattleField();

            // With no zombies on the field nothing happens, and the phase is given back unused.
            if (zombies.Count >= 1)
            {
                // Get Instant Zombies
                List<Zombie> targetInstantDeathZombies = new List<Zombie>(2);

                // Two or fewer zombies are all taken. With more, indices are shuffled and the
                // first two are picked, so 5 zombies give two distinct random ones.
                if (zombies.Count <= 2)
                {
                    // 존비 2마리 이하라면 모두 선택!
                    foreach (var zombie in zombies)
                        targetInstantDeathZombies.Add(zombie);
                }
                else
                {
                    System.Random rnd = new System.Random((int)DateTime.Now.Ticks);

                    var shuffle = Enumerable.Range(0, zombies.Count).OrderBy(o => rnd.Next()).ToArray();

                    targetInstantDeathZombies.Add(zombies[shuffle[0]]);
                    targetInstantDeathZombies.Add(zombies[shuffle[1]]);
                }

                bossRedHood.PushWholeZombiesToWall();
                var fxObj = bossRedHood.PlayPushToZombieFx(bossRedHood.transform.position);
                App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_Redhood_PushZombie");

                bossRedHood.IsActiveMagic = true;

                var elapsedTime = 0f;

                // Utill Update Destroy
                fxObj.UpdateAsObservable()
                        .Subscribe((_) =>
                        {
                            // Checked before the IsActiveMagic gate, so a dead boss destroys the
                            // effect even after the spell has ended.
                            if (bossRedHood.CurrentState == ePawnState.Death)
                            {
                                bossRedHood.IsActiveMagic = false;
                                GameObject.Destroy(fxObj);
                                return;
                            }

                            if (bossRedHood.IsActiveMagic == false)
                                return;

                            for (int i = 0; i < targetInstantDeathZombies.Count; i++)
                            {
                                var zombie = targetInstantDeathZombies[i];

                                if (zombie == null)
                                    continue;

                                if (zombie.CurrentState == ePawnState.Death)
                                    continue;

                                // The kill waits until the pushed zombie has slowed to 0.5 or
                                // less. Null or already dead targets are skipped on every frame.
                                if (zombie.Rb.velocity.magnitude <= .5f)
                                {
                                    bossRedHood.PlayInstantDeathFx(zombie.transform.position);
                                    App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_InstantDeath");
                                    zombie.InstantDeath();
                                }
                            }

                            elapsedTime += Time.deltaTime;

                            // After 0.6 s the gate closes and later frames return early; the
                            // effect object is only destroyed in the death branch above.
                            if (elapsedTime >= .6f)
                            {
                                bossRedHood.IsActiveMagic = false;


                                // Update Pattern Num
                                phaseMgr.UpdateUsedPhase();
                            }
                        });
            }
            else
            {
                // No zombies on the field: the active phase is cleared rather than marked used.
                phaseMgr.ActivePhase = null;
            }
        }

        bossRedHood.SetCurrentState(ePawnState.Idle);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
