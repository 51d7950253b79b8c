/*
 * Runs one boss's tower skill. After StartMakeTower, an UniRx per-frame subscription adds up frame
 * time and spawns one tower each second until four exist, placing them at the play fence corners
 * in a fixed order. Towers are parented to the boss and tracked in towerList, and the subscription
 * is tied to the boss's lifetime through AddTo. ForceDestroyTowers stops the subscriptions,
 * destroys every tracked tower and resets the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ElectricTowerMaker
{
        const int MAX_CREATE_NUM = 4;
        const float CREATE_TIME = 1f;

        Monster boss;
        IDisposable updateCanceler;
        IDisposable attackWholeZombieCanceler;

        List<GameObject> towerList;
        float elapsedTime;
        int currentCreateNum;

        private bool isTimerOn;
        private SoundSystem soundSystem;

        public ElectricTowerMaker(Monster boss)
        {
                this.boss = boss;

                towerList = new List<GameObject>();
                soundSystem = App.Instance.Sound;
        }

        /// <summary>
        /// 일정 시간마다 타워를 생성
        /// </summary>
        public void StartMakeTower()
        {
                // Guards against a second subscription. ForceDestroyTowers disposes without
                // clearing this field, so a maker starts at most once.
                if (updateCanceler != null) return;

                updateCanceler = Observable.EveryUpdate()
                .Where(_ => currentCreateNum < MAX_CREATE_NUM)
                .Subscribe(_ =>
                {
                        // Once four towers exist the Where filter blocks this callback, so
                        // elapsedTime stops growing, but the subscription stays alive until it is
                        // disposed or the boss is destroyed.
                        elapsedTime += Time.deltaTime;

                        if (elapsedTime >= CREATE_TIME)
                        {
                                CreateElectricTower();
                        }
                })
                .AddTo(boss);
        }

        /// <summary>
        /// 보스가 사망할 시 즉각적으로 함수를 호출하여 모든 타워를 제거시킨다.
        /// </summary>
        public void ForceDestroyTowers()
        {
                if (updateCanceler != null)
                {
                        updateCanceler.Dispose();
                }

                if(attackWholeZombieCanceler != null)
                {
                        attackWholeZombieCanceler.Dispose();
                }

                destroyTowers();
        }

        /// <summary>
        /// 전기 타워를 생성
        /// </summary>
        private void CreateElectricTower()
        {
                // PlayFence packs left, right, bottom and top, so min is the bottom-left corner
                // and max the top-right.
                Vector2 min = new Vector2(CommonResources.PlayFence.x, CommonResources.PlayFence.z);
                Vector2 max = new Vector2(CommonResources.PlayFence.y, CommonResources.PlayFence.w);

                GameObject prefab = App.Instance.FXElements.BossRadiowaveStaffElectricTower;
                GameObject towerObj = GameObject.Instantiate(prefab.gameObject);

                // Because they are parented to the boss, the towers go when the boss object is
                // destroyed, even without ForceDestroyTowers.
                towerObj.transform.parent = boss.transform;

                float inset = 1f;

                Vector2 spawnPos = Vector2.zero;
                // Each corner is pulled 1 unit inward: fence left -4.5 and top 6.856 put the first
                // tower at (-3.5, 5.856).
                if (currentCreateNum == 0)
                {
                        //화면 왼쪽 위
                        spawnPos = new Vector2(min.x + inset, max.y - inset);
                }
                else if (currentCreateNum == 1)
                {
                        //화면 오른쪽 위
                        spawnPos = new Vector2(max.x - inset, max.y - inset);
                }
                else if(currentCreateNum == 2)
                {
                        //화면 오른쪽 아래
                        spawnPos = new Vector2(max.x - inset, min.y + inset);
                }
                else if(currentCreateNum == 3)
                {
                        //화면 왼쪽 아래
                        spawnPos = new Vector2(min.x + inset, min.y + inset);
                }

                // Assigning a Vector2 sets world z to 0.
                towerObj.transform.position = spawnPos;

              
                towerList.Add(towerObj);
                PlayDispositionElectricTowerFX(spawnPos);
                PlayDispositionElectricTowerSoundFX();
                currentCreateNum++;

                // Resetting after each spawn spaces the towers a full CREATE_TIME apart; time past
                // the threshold is discarded.
                elapsedTime = 0f; 
        }

        /// <summary>
        /// 생성된 타워 제거
        /// </summary>
        private void destroyTowers()
        {                
                // Iterates backward. The null test uses Unity's object comparison, so towers
                // already destroyed along with the boss are skipped.
                for (int i = towerList.Count - 1; i >= 0; i--)
                {
                        if (towerList[i] == null) continue;

                        GameObject towerObj = towerList[i].gameObject;

                        // Deactivating first hides the tower this frame, because Destroy takes
                        // effect only at the end of the frame.
                        towerObj.SetActive(false);
                        GameObject.Destroy(towerObj);
                }

                towerList.Clear();
                currentCreateNum = 0;
        }

        #region BOSS SKILL DIRECTION

        private void PlayDispositionElectricTowerFX(Vector3 targetFxPos)
        {
             
        }
     
        private void PlayDispositionElectricTowerSoundFX()
        {
                soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_DispositionElectricTower", 0, false);
        }

        private IEnumerator spendCreateTime()
        {
                while (elapsedTime <= CREATE_TIME)
                {
                        elapsedTime += Time.deltaTime;
                        yield return null;
                }
        }
        #endregion
}
