// Enumerations shared by the game's files.

public enum eTable { Index, Stage, Showdown, Monster, Zombie, BattleFactor, BattleFactorGem, AutoAttackTime, ProductFactor, ProductAutoFactor, UpgradeChance, Dispatch, AccountLevel, CandyShop, Achievement, Trait, Invention, Localize }

public enum eFile { Lobby, GroupInfo, Research, Time, Property, Send, Score, Option, Version }

public enum eLang { EN, JP, ZhHant, KR, DE, FR }

/// <summary>
/// BattlePage sets App.CurrentScene to Battle in its constructor and passes Battle to each zombie's
/// status setup.
/// </summary>
public enum eScene { Initialize, Title, Lobby, Battle }

/// <summary>
/// IsOK is a second name for the value of Passed, so the two compare equal and which of the two
/// names ToString returns for that value is not fixed.
/// </summary>
public enum eErrorTime { Unknown, Passed, Ignored, IsOK = Passed }

public enum eScreenType { Wide16_9, Wide18_9, Wide3_4 }

public enum eSFXType { UI, Battle }

/// <summary>
/// In battle, Spawn marks a zombie still waiting at the launch point: launchZombie picks the first
/// zombie in Spawn, and closeStage skips zombies in Death and moves the rest to StageClose.
/// Monsters are also started in Spawn when created.
/// </summary>
public enum ePawnState { Lobby_Stroll, Lobby_Sacrif, Lobby_Picked, Lobby_Create, Spawn, Launch, Roll, Wakeup, Idle, Move, Getaway, Death, StageClose }

/// <summary>
/// Each trait's value is the language key of its name; the key after it is its description.
/// </summary>
public enum eTraitType
{
    /// <summary>
    /// TraitType_NONE is another name for 0, so it is equal to NoTrait.
    /// </summary>
    NoTrait = 0, TraitType_NONE = NoTrait,
    /// <summary>
    /// Keys step by ten so that a trait's description key, its value plus one, never meets the next
    /// trait's name key: AddAttCount is named by 700010 and described by 700011, and Faster starts
    /// at 700020.
    /// </summary>
    AddAttCount = 700010, Faster = 700020, AddAttPower = 700030, AddCriChance = 700040, AddCriPower = 700050,
    Splash = 700060, CrossSplash = 700070, Death = 700080, DotDamage = 700090, ExploDeath = 700100,
}

/// <summary>
/// Each invention's value is the language key of its name; the key after it is its description.
/// </summary>
public enum eInvention { AddAttCount = 710010, MoveSpeed = 710020, DeriveChance = 710030, DeathCandy = 710040, DiscountComposite = 710050, AddAccountLvExp = 710060, AddDispatchReward = 710070 }

public enum eAchieveItem { Composite_A, Composite_B, Composite_C, Kill_A, Kill_B, Kill_C, Launch_A, Launch_B, Launch_C, PlayTime_A, PlayTime_B, PlayTime_C }

/// <summary>
/// AdbricksManager.SendPlayInfo logs "play " plus the member's name, such as "play OpenShop", so
/// renaming a member changes the recorded event text.
/// </summary>
public enum eAdbricksType
{
    GameTitle, GameServiceTryLogin, ADInterstitial, ZombieCombine, Jackpot,
    WaitingRoomUpgrade, DeadlyMachineCapacityUpgrade, DeadlyMachineSpeedUpgrade, AutoMergeRetraining, AutoAddProduction,
    AttackIncreaseFromGold, CriticalPerIncreaseFromGold, CriticalDamageIncreaseFromGold, AcquireGoldIncreaseFromGold,
    AttackIncreaseFromCandy, CriticalPerIncreaseFromCandy, CriticalDamageIncreaseFromCandy, AcquiredGoldBonusCandy, AutoLaunchTimeDecreasedFromCandy,
    OpenShop, BuyItemInShop, FirstPurchaseTry, FirstPurchaseComplete, ADGoldBuff, ADATKBuff, ADSpeedBuff, ADCandyBuff,
}

public enum eBattleFirmType { AttackPowerGold, CriticalChanceGold, CriticalRatioGold, AddGoldGold, AttackPowerGem, CriticalChanceGem, CriticalRatioGem, AddGoldGem, ReduceAutoAttackGem }

public enum eProductFirmType { MaxZombieInven, MaxNewbieStack, NewbieReduceProductTime, AutoCompositeTime, AutoProductTime, UpgradeChance, Overload, CopyProduct, HellBlaze }

public enum eCoolTime { ADGoldBuff, ADAttBuff, ADSpeedBuff, ADCandy, ADAutoProduct, ADAutoComposite, Overload, ShowdownClose }

public enum eBattleStatus { AtkPower, AtkCount, MoveSpeed, CriChance, CriRatio, GoldReward, DeriveChance, DeathCandy }

public enum eLobbyStatus { AddAccountLvExp, DiscountComposite, AddDispatchReward }

public enum eRewardAD { BuffGold, BuffAtt, BuffSpeed, GetCandy }

public enum eGameMode { G, M, C }

/// <summary>
/// Zombies get Ready when placed at the launch point and Finish when the battle closes, unless they
/// are already dead.
/// </summary>
public enum eStageState { Ready, Finish }

/// <summary>
/// BattlePage hands MonsterAllDead to the bonus item together with the action that kills every
/// monster.
/// </summary>
public enum eStageBonus { MonsterAllDead }

public enum eMonsterIdleType { Normal, BossRadiowaveTV, BossRadiowaveSuperStar }

public enum eMonsterGetawayType { Normal, Stand, BossHeadhunter, BossPhantomShip, BossDrChicken, BossRedHood, BossRadiowaveTV, BossRadiowaveSuperStar, BossNightmareBurn, BossNightmareBurnOut, BossSeimei, BossPrince, BossDustFlower }

public enum eMonsterDeathType { Normal, BossPhantomShip, BossStaffFence, BossDrChicken }

public enum eMonsterSpawnType { Normal, CenterSpawn_NoMove, DustFlower, BossHeadhunter, BossPhantomShip, BossDrChicken, BossRedHood, BossRadiowaveTV, BossRadiowaveSuperStar, BossNightmareBurn, BossNightmareBurnOut, BossSeimei, BossPrince, BossMotherShip }

public enum eMonsterMoveType { Normal, NoMove, BossHeadhunter, BossDrChicken, BossRedHood, BossNightmareBurn, BossNightmareBurnOut, BossSeimei, BossPrince }

public enum PrinceVisibility { None, InVisible, invisibling }

public enum SeimeiMoveType { Normal, Warp }

public enum SeimeiShieldState { ShieldOn, ShieldOff }

public enum PageType { Lobby }

public enum PageLobby_Function { Research }
