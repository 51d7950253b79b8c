/*
 * Static battle state shared across the game: the monster and zombie lists, stage bounds taken
 * from the camera, reward totals, buff multipliers, and broadcast events for stage clear, game
 * over, loot and the wait queue. Initialize must run once per battle scene before anything reads
 * StageMover, the gold bonus or PlayFence. SetNewMonsters and SetZombies must fill the lists
 * before the lookup helpers or death handlers run. Deaths come in through DeadMonster and
 * DeadZombie, which shrink the lists and raise OnStageClear or OnGameOver when a side runs out.
 * The fence vectors pack left, right, bottom and top into x, y, z and w.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public static class CommonResources
{
        /// <summary>
        /// Fraction of screen height kept for a banner; calcFences and CalcLobbyFence read it, so
        /// it has to be set before Initialize or CalcLobbyFence runs.
        /// </summary>
        public  static float BannerSpace = 0f;
        public static StageMover StageMover;

        public static BossStageAttackOrder bossAttackOrder = new BossStageAttackOrder();

        /// <summary>
        /// Running gold total for the stage popup; Initialize resets it and AddPopupGold adds to it
        /// with the bonus already applied.
        /// </summary>
        public static SimpleLongEncrypt PopupGoldReward = new SimpleLongEncrypt();
        public static SimpleLongEncrypt PopupGemReward = new SimpleLongEncrypt();

        /// <summary>
        /// 스테이지에서 처치한 몬스터 수
        /// </summary>
        public static int MonsterKillCount;

        public static bool IsShowdownStage = false;

        public static bool IsUnderBuffGold      = false;
        public static bool IsUnderBuffAttack    = false;
        public static bool IsUnderBuffSpeed     = false;

        public static bool IsInOverloadProcess  = false;

        public static float StageItemBonusSpeedRatio   = 1f;
        public static float StageItemBonusAttackRatio  = 1f;

        /// <summary>
        /// Returns 2 while the flag is set and the ADGoldBuff end time in CoolTimeDic is still
        /// after CurrentTime. Once that time has passed the getter clears the flag itself, so later
        /// reads return 1 without touching the dictionary until the flag is set again.
        /// </summary>
        public static int BuffGoldAffect
        {
                get {
                        if (IsUnderBuffGold) {
                                var spanBuffTime = App.Instance.UserProperty.CoolTimeDic[eCoolTime.ADGoldBuff] - App.Instance.CurrentTime;
                                if (spanBuffTime > TimeSpan.Zero) {
                                        return 2;
                                }
                                IsUnderBuffGold = false;
                        }
                        return 1;
                }
        }

        /// <summary>
        /// Same pattern as BuffGoldAffect, with a 1.5 multiplier checked against the ADAttBuff end
        /// time.
        /// </summary>
        public static float BuffAttackAffect
        {
                get {
                        if (IsUnderBuffAttack) {
                                
                                var spanBuffTime = App.Instance.UserProperty.CoolTimeDic[eCoolTime.ADAttBuff] - App.Instance.CurrentTime;
                                if (spanBuffTime > TimeSpan.Zero) {
                                        return 1.5f;
                                }
                                IsUnderBuffAttack = false;
                        }
                        return 1;
                }
        }

        /// <summary>
        /// Same pattern, with a 2x multiplier checked against the ADSpeedBuff end time.
        /// </summary>
        public static float BuffSpeedAffect
        {
                get
                {
                        if (IsUnderBuffSpeed) {
                                
                                var spanBuffTime = App.Instance.UserProperty.CoolTimeDic[eCoolTime.ADSpeedBuff] - App.Instance.CurrentTime;
                                if (spanBuffTime > TimeSpan.Zero) {
                                        return 2f;
                                }
                                IsUnderBuffSpeed = false;
                        }
                        return 1.0f;
                }
        }

        /// <summary>
        /// Dereferences StageMover directly, so it throws while StageMover is null: before
        /// Initialize, or when the scene has no StageMover.
        /// </summary>
        public static float StageSpeed
        {
                get { return StageMover.MoveSpeed; }
        }

        /// <summary>
        /// Each event keeps its MIC private so only this class calls Say; outside code reaches the
        /// event through the matching Broadcaster property.
        /// </summary>
        private static Broadcaster.MIC stageClearMIC = new Broadcaster.MIC();
        public static Broadcaster OnStageClear
        {
                get { return stageClearMIC.Broadcaster; }
        }

        private static Broadcaster.MIC gameOverMIC = new Broadcaster.MIC();
        public static Broadcaster OnGameOver
        {
                get { return gameOverMIC.Broadcaster; }
        }

        private static Broadcaster<long>.MIC onAddGoldMIC = new Broadcaster<long>.MIC();
        public static Broadcaster<long> OnAddGold
        {
                get { return onAddGoldMIC.Broadcaster; }
        }
        
        private static Broadcaster<int>.MIC onAddGemMIC = new Broadcaster<int>.MIC();
        public static Broadcaster<int> OnAddGem
        {
                get { return onAddGemMIC.Broadcaster; }
        }

        private static Broadcaster<object>.MIC onWaitEnqueueMIC = new Broadcaster<object>.MIC();
        public static Broadcaster<object> OnWaitEnqueue
        {
                get { return onWaitEnqueueMIC.Broadcaster; }
        }

        private static Broadcaster<object>.MIC onWaitDequeueMIC = new Broadcaster<object>.MIC();
        public static Broadcaster<object> OnWaitDequeue
        {
                get { return onWaitDequeueMIC.Broadcaster; }
        }

        /// <summary>
        /// Gold bonus fraction from the battle status table, cached by Initialize; AddPopupGold
        /// multiplies it by BuffGoldAffect.
        /// </summary>
        private static float BonusGoldAffectSum = 0;
        /// <summary>
        /// Battle 씬 시작시 1회 호출
        /// </summary>
        public static void Initialize()
        {
                // FindObjectOfType returns null when the scene has no StageMover, which leaves
                // StageSpeed unusable.
                StageMover = UnityEngine.Object.FindObjectOfType<StageMover>();
                MonsterKillCount = 0;
                PopupGoldReward.Value = 0;
                PopupGemReward.Value = 0;
                BonusGoldAffectSum = App.Instance.GameData.BattleStatusDic[eBattleStatus.GoldReward];

                // Runs last so the fences use the camera as it stands when the battle scene
                // starts, and whatever BannerSpace holds at that point.
                calcFences();
        }

        public static float GetTotalSpeedBuff()
        {
                // Example: an active speed buff (2) with an item ratio of 1.25 gives 2.5; with no
                // buff and a ratio of 1 it gives 1.
                return BuffSpeedAffect * StageItemBonusSpeedRatio;
        }

        public static float GetTotalAttackBuff()
        {
                return BuffAttackAffect * StageItemBonusAttackRatio;
        }
        /// <summary>
        /// 스테이지 클리어 후 새로운 몬스터가 등장하기 전에 호출
        /// </summary>
        /// <param name="stageMonsters"></param>
        public static void SetNewMonsters(List<Monster> stageMonsters)
        {
                // Stores the caller's list itself, not a copy, so removals in DeadMonster also
                // shrink the caller's list.
                CurrentMonsters = stageMonsters;
        }

        /// <summary>
        /// Null until SetNewMonsters runs; DeadMonster and every monster lookup dereference it.
        /// </summary>
        public static List<Monster> CurrentMonsters;
        public static void MonsterAllKill()
        {
                // Iterates a copy, so the loop stays valid even if CurrentMonsters changes during
                // InstantDeath; changing a List inside its own foreach throws.
                var snapShotList = new List<Monster>(CurrentMonsters);

                foreach (var monster in snapShotList) {
                        monster.InstantDeath(false);
                }
        }

        public static void AddWaitQueue(object o)
        {
                // No queue is stored in this class; the object is only broadcast to OnWaitEnqueue
                // listeners.
                onWaitEnqueueMIC.Say(o);
        }

        public static void DelWaitQueue(object o)
        {
                onWaitDequeueMIC.Say(o);
        }

        public static void DeadMonster(Monster deadMonster, long reward, out long applyBonusReward)
        {
                // Remove returns false and changes nothing if the monster is absent, but the
                // reward, kill counts and clear check below still run.
                CurrentMonsters.Remove(deadMonster);
                // applyBonusReward receives the gold after the bonus has been added, as
                // AddPopupGold computes it.
                AddPopupGold(reward, out applyBonusReward);
                MonsterKillCount++;

                App.Instance.AddAchieveValueKillCount(1);

                // The three ID checks that follow rewrite some IDs to others before counting, so
                // those kills are tallied only under the rewritten ID.
                var monsterId = deadMonster.MonsterID;

                //허수아비는 1011 마네킹으로 처리 BOSSID : 3021 // 3031들
                if (monsterId == 3031)
                        monsterId = 1011;

                //2006 서리질풍
                if (monsterId == 3061)
                        monsterId = 2006;

                //2007 화염짐승
                if (monsterId == 3071)
                        monsterId = 2007;

                App.Instance.UserProperty.MonsterKillCountDic[monsterId] += 1;

                // Stage clear is raised by whichever death leaves the list empty.
                if (CurrentMonsters.Count == 0) {
                        stageClearMIC.Say();
                }
        }

        /// <summary>
        /// 몬스터가 좀비를 전부 공격해 죽인 경우만 호출됨
        /// </summary>
        /// <param name="zombie"></param>
        public static void DeadZombie(Zombie zombie)
        {
                currentZombie.Remove(zombie);

                //마지막 좀비가 죽을 때 몬스터가 남아 있으면 GameOver
                if (currentZombie.Count == 0 && CurrentMonsters.Count > 0)
                {
                        // Needs both conditions. With zero zombies and zero monsters left, nothing
                        // is raised here.
                        gameOverMIC.Say();
                }
        }

        public static void AddPopupGold(long gold, out long applyBonusGold)
        {
                // Example: gold 100, BonusGoldAffectSum 0.2 and an active gold buff (2) give a
                // ratio of 0.4 and a bonus of 40, so 140 is added to the popup total and returned.
                float bonusRatio = BonusGoldAffectSum * BuffGoldAffect;
                // Convert.ToInt64 rounds the float product to the nearest whole number, with
                // midpoints going to the even one: 2.5 becomes 2 and 3.5 becomes 4.
                gold += System.Convert.ToInt64(gold * bonusRatio);
                PopupGoldReward.Value += gold;
                applyBonusGold = gold;
        }

        public static void LootGold(long _gold)
        {
                // Only broadcasts the amount; nothing here adds it to PopupGoldReward.
                onAddGoldMIC.Say(_gold);
        }

         public static void LootGem(int _gem)
        {
                onAddGemMIC.Say(_gem);
        }

        private static List<Zombie> currentZombie;
        public static List<Zombie> CurrentZombie
        {
                get { return currentZombie; }
        }

        /// <summary>
        /// 등장한 성체 좀비를 계산해서 역으로 참조 개체를 보유
        /// </summary>
        /// <param name="zombies"></param>
        public static void SetZombies(List<Zombie> zombies)
        {
                // Copies the list, so later changes to the caller's list don't reach
                // currentZombie, and removals in DeadZombie don't reach the caller.
                currentZombie = new List<Zombie>(zombies);
        }

        /// <summary>
        /// Returns the nearest active monster, or null if none; in a boss stage with StaffFirst,
        /// bosses are skipped while any other monster is active.
        /// </summary>
        public static Monster GetClosestMonster(Vector3 pos)
        {
                float closeDist = float.MaxValue;
                Monster target = null;

                //보스의 경우 타입타입으로 구분
                //1. 무조건 첫번째 스태프먼 타켓
                //시작부터 지금까지 순수 몇 명의 스태프면 등장했는가? 를 파악할 변수가 필요하다
                //만약 스태프가 2명 등장해서 타켓이 되어 있으면, 그대로 타켓으로 유지시키기
                if (!isBossStage)
                {
                        // Plain case: the nearest active monster by full 3D distance. The strict <
                        // means the first of two equally near monsters wins.
                        foreach (var checkMonster in CurrentMonsters)
                        {
                                if (!checkMonster.gameObject.activeSelf)
                                {
                                        continue;
                                }
                                var dist = (checkMonster.transform.position - pos).magnitude;

                                if (dist < closeDist)
                                {
                                        closeDist = dist;
                                        target = checkMonster;
                                }
                        }
                }
                else
                {
                        // StaffFirst skips a boss whenever more than one monster is active. The
                        // count includes the boss itself: a boss with one active staff gives 2 and
                        // the boss is skipped, while a lone active boss gives 1 and is returned.
                        if (CommonResources.bossAttackOrder.AttackOrder == BossStageAttackOrder.eAttackOrder.StaffFirst)
                        {
                                foreach (var checkMonster in CurrentMonsters)
                                {
                                        if (!checkMonster.gameObject.activeSelf)
                                        {
                                                continue;
                                        }

                                        if (IsBossID(checkMonster.MonsterID) && CurrentMonsters.FindAll(mon => mon.gameObject.activeSelf).Count > 1)
                                        {
                                                continue;
                                        }

                                        var dist = (checkMonster.transform.position - pos).magnitude;

                                        if (dist < closeDist)
                                        {
                                                closeDist = dist;
                                                target = checkMonster;
                                        }
                                }
                        }
                        //2. 안 피해도 됨 타입
                        else if (CommonResources.bossAttackOrder.AttackOrder == BossStageAttackOrder.eAttackOrder.Free)
                        {
                                foreach (var checkMonster in CurrentMonsters)
                                {
                                        if (!checkMonster.gameObject.activeSelf)
                                        {
                                                continue;
                                        }
                                        var dist = (checkMonster.transform.position - pos).magnitude;

                                        if (dist < closeDist)
                                        {
                                                closeDist = dist;
                                                target = checkMonster;
                                        }
                                }
                        }
                }
                // In a boss stage, any AttackOrder other than StaffFirst or Free leaves target
                // null.
                return target;
        }

        public static Zombie GetClosestZombie(Vector3 pos)
        {
                float closeDist = float.MaxValue;
                Zombie target = null;

                //현재 미리 계산된 좀비들의 AI 상태를 보고
                //Idle, Move 상태인 애들만 체크
                foreach (var checkZombie in CurrentZombie)
                {
                        // Only Idle or Move zombies count; unlike GetZombieOnBattleField,
                        // activeSelf is not checked here.
                        if (checkZombie.CurrentState != ePawnState.Idle && checkZombie.CurrentState != ePawnState.Move)
                                continue;

                        var dist = (checkZombie.transform.position - pos).magnitude;

                        if (dist < closeDist)
                        {
                                closeDist = dist;
                                target = checkZombie;
                        }
                }

                return target;
        }

        //현재 전장에 출전해 있는 좀비들만 반환한다
        public static List<Zombie> GetZombieOnBattleField()
        {
                // Keeps zombies that are both active in the scene and in Idle or Move; FindAll
                // returns an empty list, not null, when none qualify.
                var ret = CurrentZombie.FindAll((zombie) =>
                {
                        if ( zombie.CurrentState != ePawnState.Idle &&
                                zombie.CurrentState != ePawnState.Move)
                                return false;

                        if (!zombie.gameObject.activeSelf)
                                return false;

                        return true;
                });

                return ret;
        }

        public static Zombie GetRandomZombie()
        {
                var activeZombieList = GetZombieOnBattleField();

                if (activeZombieList == null || activeZombieList.Count == 0)
                        return null;

                var pickIndex = UnityEngine.Random.Range(0, activeZombieList.Count);
                return activeZombieList[pickIndex];
        }

        public static List<Monster> GetInRangeMonster(Vector3 pos, float range)
        {
                var ret = new List<Monster>();

                foreach (var checkMonster in CurrentMonsters)
                {
                        // Checks every monster, including inactive ones. The strict < leaves out a
                        // monster exactly range away.
                        var dist = (checkMonster.transform.position - pos).magnitude;
                        if (dist < range)
                        {
                                ret.Add(checkMonster);
                        }
                }

                return ret;
        }

        /// <summary>
        /// 범위 내에 속한 몬스터를 반환하는데
        /// z 값은 체크하지 않음
        /// </summary>
        public static List<Monster> GetInBoxMonster(Vector3 min, Vector3 max)
        {
                var ret = new List<Monster>();

                foreach (var checkMonster in CurrentMonsters)
                {
                        var pos = checkMonster.transform.position;

                        // Bounds are inclusive, so a monster exactly on min or max is kept;
                        // inactive monsters are not filtered out.
                        if (pos.x < min.x || pos.x > max.x) continue;
                        if (pos.y < min.y || pos.y > max.y) continue;

                        ret.Add(checkMonster);
                }

                return ret;
        }

        public static Monster GetRandomMonster()
        {
                if (CurrentMonsters.Count == 0) return null;

                // Collects the active monsters first, so the random pick never lands on an
                // inactive one.
                var spawnedMonster = new List<Monster>();

                for (int i = 0; i < CurrentMonsters.Count; i++)
                {
                        var monster = CurrentMonsters[i];
                        if (!monster.gameObject.activeSelf)
                        {
                                continue;
                        }
                        spawnedMonster.Add(monster);
                }

                if (spawnedMonster.Count == 0) return null;

                // int 형 Random.Range(a, b)는 최소값 이상, 최대값 미만
                int index = UnityEngine.Random.Range(0, spawnedMonster.Count);

                return spawnedMonster[index];
        }

        /// <summary>
        /// isBossStage decides which branch GetClosestMonster takes; isBossActing is not read in
        /// this class.
        /// </summary>
        public static bool isBossStage = false;
        public static bool isBossActing = false;

        //BOSS 공격순서 유형
        /// <summary>
        /// (보스ID는 2000~2999)
        /// 2001 라디오파
        /// 2002 자폭
        /// 2003 시체파먹는 개
        /// 2004 저주인형
        /// 2005 크리처
        /// 2006 서리질풍
        /// 2007 화염짐승
        /// 2008 거미
        /// 2009 화염암석
        /// 2010 파리
        /// 2011 대마녀
        /// 
        /// 허수아비 3031
        /// 이도류 3061
        /// 전격꿈틀이 3071
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsBossID(int id)
        {
                // && binds tighter than ||, so this reads as (2000 to 2999 inclusive) or 3061 or
                // 3071: 2500 and 3061 give true, 3000 gives false.
                if (2000 <= id && id <= 2999 || id == 3061 || id == 3071)
                {
                        return true;
                }

                return false;
        }

        public static string GetBossBgmName(int bossId)
        {
                string bgmName = string.Empty;
                // IDs with no case return string.Empty.
                switch (bossId)
                {
                        case 2001:
                        bgmName = "BossBattle_02";
                        break;

                        case 2002:
                        case 2003:
                        case 2004:
                        case 2005:
                        bgmName = "BossBattle_03";
                        break;

                        case 2006:
                        case 2007:
                        case 2008:
                        case 2009:
                        case 2010:
                        bgmName = "BossBattle_01";
                        break;
                }
                
                return bgmName;
        }

        /// <summary>
        /// 위치가 전장 울타리 안쪽(margin 만큼 안쪽)에 있는지 확인
        /// </summary>
        public static bool IsPositionInFence(Vector3 targetPos, float margin = 0f)
        {
                // Compares against PlayFence (left, right, bottom, top). All comparisons are
                // strict, so a point on the inset edge counts as outside: with left -3 and margin
                // 0.5, x must exceed -2.5. A negative margin widens the area.
                if (targetPos.x <= PlayFence.x + margin || targetPos.x >= PlayFence.y - margin ||
                        targetPos.y <= PlayFence.z + margin || targetPos.y >= PlayFence.w - margin)
                {
                        return false;
                }

                return true;
        }

        /// <summary>
        /// 보스 스테이지용 울타리 확인, 위쪽 경계는 maxY 를 사용
        /// </summary>
        public static bool IsPositionInBossFence(float maxY, Vector3 targetPos, float margin = 0f)
        {
                // Same test, with maxY in place of PlayFence.w as the top edge.
                if (targetPos.x <= PlayFence.x + margin || targetPos.x >= PlayFence.y - margin ||
                        targetPos.y <= PlayFence.z + margin || targetPos.y >= maxY - margin)
                {
                        return false;
                }

                return true;
        }

        /// <summary>
        /// 전장을 4x4 구역으로 나눠서 반환
        /// </summary>
        public static List<BattleFieldRegion> GetMoveRegionList()
        {
                // Abs keeps the height positive; the rows are still stacked upward from
                // PlayFence.z, the bottom edge set by calcFences.
                float width = PlayFence.y - PlayFence.x;
                float height = Mathf.Abs(PlayFence.z - PlayFence.w);

                int horizontalCount = 4;
                int verticalCount = 4;

                var regionList = new List<BattleFieldRegion>(horizontalCount * verticalCount);

                float currentX = PlayFence.x;
                float currentY = PlayFence.z;
                float regionWidth = width / horizontalCount;
                float regionHeight = height / verticalCount;

                // The outer loop steps rows upward and the inner loop steps columns rightward, so
                // index = row * 4 + col, with index 0 at the bottom-left. Example: a width of 9
                // starting at -4.5 gives column edges -4.5, -2.25, 0, 2.25 and 4.5.
                for (int row = 0; row < horizontalCount; row++)
                {
                        for (int col = 0; col < verticalCount; col++)
                        {
                                var region = new BattleFieldRegion();
                                region.MinX = currentX;
                                region.MaxX = currentX + regionWidth;
                                region.MinY = currentY;
                                region.MaxY = currentY + regionHeight;
                                regionList.Add(region);

                                currentX = region.MaxX;
                        }

                        // Each new row starts again from the left edge.
                        currentX = PlayFence.x;
                        currentY += regionHeight;
                }

                return regionList;
        }

        /// <summary>
        /// 전장 울타리를 계산해서 저장
        /// </summary>
        private static void calcFences()
        {
                var mainCamera = App.Instance.MainCamera;
                // rect.yMax is the top of the camera viewport in 0 to 1 units; a viewport that
                // stops short of the top makes the aspect below larger.
                var rectYMax = mainCamera.rect.yMax;
                // The screen aspect ratio corrected by the camera viewport height, so right =
                // halfHeight * aspect in world units.
                float aspect = (float)Screen.width / ((float)Screen.height * rectYMax);
                float halfHeight = mainCamera.orthographicSize;

                // Top edge of the camera view in world units: with camera y 0 and orthographicSize
                // 8 it is 8.
                ScreenTopPos = halfHeight + mainCamera.transform.position.y;
                // Used as the lower edge of the zombie spawn area.
                ScreenBottomPos = mainCamera.transform.position.y - halfHeight;

                // Example: a 1080x1920 screen, yMax 1 and size 8 give aspect 0.5625, so right is
                // 4.5 and left -4.5.
                float right = halfHeight * aspect;
                float left = -right;

                // Top 이 차지하는 비중에서 Top과 Banner, UI 빼고 남은 부분이 Play 공간
                float bottom = ScreenTopPos * 0.24f;
                // Bottom and top are fractions of ScreenTopPos, so they move with the camera
                // height. Example: ScreenTopPos 8 and BannerSpace 0 give bottom 1.92 and top 8 *
                // 0.857 = 6.856.
                float topShare = (BannerSpace + 0.053f + 0.09f);
                float top = ScreenTopPos * (1f - topShare);

                // ElectricTowerMaker and the fence checks read this in left, right, bottom, top
                // order.
                PlayFence = new Vector4(left, right, bottom, top);

                // The center x is 0 because left and right mirror world x 0, not the camera's x.
                // The zombie area below lies under the play fence, from ScreenBottomPos up to
                // PlayFence.z, inset 0.9 on every side. Example: camera y 0, size 8 and bottom
                // 1.92 give y from -7.1 to 1.02, with a center of -3.04.
                PlayCenter = new Vector2(0f, (bottom + top) / 2f);

                //좀비의 위치는 몬스터 fence 에서 일정 범위 패딩을 둔다
                float zombieSpawnPadding = 0.9f;

                //탐색하기가 까다로우니 4분면으로 나눌필요까진 없고 전역으로 계산해판다
                ZombieSpawnArea = new Vector4(
                                PlayFence.x + zombieSpawnPadding,
                                PlayFence.y - zombieSpawnPadding,
                                ScreenBottomPos + zombieSpawnPadding,
                                PlayFence.z - zombieSpawnPadding);

                //좀비 마법진 중앙 듸ㄷ폴트 스폰 지점
                ZombieSpawnHeightCenter = ( ZombieSpawnArea.z + ZombieSpawnArea.w ) / 2.0f;
        }
        /// <summary>
        /// Lobby bounds use fixed horizontal edges: LobbyFence.x holds -2.75 and y holds 2.75.
        /// </summary>
        public static void CalcLobbyFence()
        {
                var mainCamera = App.Instance.MainCamera;
                float halfHeight = mainCamera.orthographicSize;

                // Overwrites the shared ScreenTopPos with the lobby value but leaves
                // ScreenBottomPos as it was.
                ScreenTopPos = halfHeight + mainCamera.transform.position.y;

                float left = -2.75f;
                float right = -left;

                // Top 이 차지하는 비중에서 Top과 Banner, UI 빼고 남은 부분이 Play 공간
                float bottom = ScreenTopPos * 0.25f;
                // BannerSpace scales the top before the 0.825 factor. Example: ScreenTopPos 8 and
                // BannerSpace 0 give bottom 2 and top 6.6.
                float top = ScreenTopPos * (1f - BannerSpace) * 0.825f;

                LobbyFence = new Vector4(left, right, bottom, top);

                LobbyCenter = new Vector2(0f, (bottom + top) / 2);
        }

        // Battle 전장의 
        public static Vector4 PlayFence;

        // Play 전장의 Spawn 지점
        public static Vector2 PlayCenter;

        //좀비가 스폰될 수 있는 사각형 영역
        public static Vector4 ZombieSpawnArea;

        //좀비 마법진 생성 기본 위치 Height center
        public static float ZombieSpawnHeightCenter;

        /// <summary>
        /// 마법진을 두면 Top 자체를 늘릴 수도 있겠지
        /// </summary>
        public static float ScreenTopPos;
        /// <summary>
        /// Set only by calcFences, so after CalcLobbyFence alone it keeps whatever the last battle
        /// set, or 0.
        /// </summary>
        public static float ScreenBottomPos;

        public static Vector3 GoldIconPos;
        public static Vector3 CandyIconPos;

        //Lobby에서 사용하는 화면 크기 값들
        public static Vector4 LobbyFence;

        public static Vector2 LobbyCenter;

        public static Monster CreateSummonsMonster(int MonsterId, Transform monsterParent)
        {
                GameData gameData = App.Instance.GameData;
                MonsterStatus status = App.Instance.GameData.GetMonsterStatus(MonsterId);

                GameObject monsterObj = GameObject.Instantiate(status.Prefab);
                // Assigning transform.parent keeps the prefab's world position.
                monsterObj.transform.parent = monsterParent;

                Monster monster = monsterObj.GetComponent<Monster>();
                monster.SetMonsterStatus(status);
                monster.SetMonsterFirmUpStatue(gameData.BattleStatusDic);

                // The monster is not added to CurrentMonsters here. The targeting helpers and the
                // clear check in DeadMonster don't see it until it is put in that list.
                return monster;
        }

        /// <summary>
        /// Set while the lobby is on its way into a battle.
        /// </summary>
        public static bool IsMoveToBattle = false;

        /// <summary>
        /// Set when research was made before the research report existed, so the report has to
        /// note it.
        /// </summary>
        public static bool IsExistPrevResearchReport = false;
}
