using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The monsters' prefabs, one per row of the monster table, each carrying the component class
/// that its row names.
/// </summary>
public class MonsterElements : MonoBehaviour
{
    Dictionary<int, Monster> prefabs = new Dictionary<int, Monster>();

    public Monster GetPrefab(int id)
    {
        Monster prefab;
        if (!prefabs.TryGetValue(id, out prefab))
        {
            var type = Type.GetType(App.Instance.GameData.MonsterDic[id].Class);
            prefab = (Monster)Resources.Load("Monsters/" + id, type);
            prefab.MonsterID = id;
            prefab.tag = "Monster";
            prefabs[id] = prefab;
        }
        return prefab;
    }

    public Monster GetBossPrefab(int id)
    {
        return GetPrefab(id);
    }

    /// <summary>
    /// Every prefab must carry the ID that it is kept under.
    /// </summary>
    public void CheckIDValid()
    {
        foreach (var pair in prefabs)
            if (pair.Value.MonsterID != pair.Key)
                Debug.LogError("Monster prefab " + pair.Key + " carries ID " + pair.Value.MonsterID);
    }
}

/// <summary>
/// The zombies' prefabs and icons, one per row of the zombie table.
/// </summary>
public class ZombieElements : MonoBehaviour
{
    Dictionary<int, Zombie> prefabs = new Dictionary<int, Zombie>();

    public Zombie GetPrefab(int id)
    {
        Zombie prefab;
        if (!prefabs.TryGetValue(id, out prefab))
        {
            prefab = Resources.Load<Zombie>("Zombies/" + id);
            prefab.ZombieID = id;
            prefabs[id] = prefab;
        }
        return prefab;
    }

    public Sprite GetIcon(int id)
    {
        return Resources.Load<Sprite>("ZombieIcons/" + id);
    }

    /// <summary>
    /// Every prefab must carry the ID that it is kept under.
    /// </summary>
    public void CheckIDValid()
    {
        foreach (var pair in prefabs)
            if (pair.Value.ZombieID != pair.Key)
                Debug.LogError("Zombie prefab " + pair.Key + " carries ID " + pair.Value.ZombieID);
    }
}

/// <summary>
/// The stage backgrounds.
/// </summary>
public class StageElements : MonoBehaviour
{
    public GameObject GetStage(int mapID)
    {
        return Resources.Load<GameObject>("Stages/" + mapID);
    }
}

/// <summary>
/// The effects' prefabs.
/// </summary>
public class FXElements : MonoBehaviour
{
    public FXLobbyAutoComposite AutoCompositeFX;
    public FXDestroySelf CompositeFX;
    public FXDestroySelf UpgradeCompositeFX;

    public GameObject ZombieLockObject;
    public FXDeactiveSelf ZombieLockFX;
    public FXDeactiveSelf ZombieUnLockFX;
    public FXDeactiveSelf ZomRocketFX;
    public FXDeactiveSelf ZomDeriveRocketFX;
    public UIAttackCount AttackCount;

    public ZombieTraitAffect ZombieSplashFX;
    public ZombieTraitAffect ZombieCrossSplashFX;
    public ZombieTraitAffect ZombieDeathTraitFX;
    public ZombieTraitAffect ZombieDotDamageFX;
    public ZombieTraitAffect ZombieExploDeathFX;

    public UICandy Candy;

    public FXDestroySelf BossSummonsMonsterFX;
    public FXDestroySelf BossBurnToZombieFX;
    public FXDestroySelf BossElectricWholeZombieFX;
    public FXDestroySelf BossSmokeFX;
    public FXDestroySelf BossWarpFX;
    public FXDestroySelf BossPhantomShipPushToZombieFX;
    public FXDestroySelf BossRedHoodPushToZombieFX;
    public FXDestroySelf BossRedHoddMoveFX;
    public FXDestroySelf BossInstantDeathFX;
    public GameObject BossShieldFX;
    public GameObject BossRadiowaveStaffElectricTower;
    public BossJosajang BossJo;
}

/// <summary>
/// The UI prefabs that pages make copies of.
/// </summary>
public class UIElements : MonoBehaviour
{
    public UITutorial Tutorial;
    public UIAgreement Agreement;
    public UIDispatchItem DispatchItem;
    public UILibraryMonsterLine LibraryMonNormalLine;
    public UILibraryMonsterLine LibraryMonBossLine;
    public UILibraryZombieLine LibraryZomLine;

    public Sprite GetIconCandyShop(string productID)
    {
        return Resources.Load<Sprite>("CandyShopIcons/" + productID);
    }
}
