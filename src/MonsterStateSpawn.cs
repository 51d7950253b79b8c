using UnityEngine;

/// <summary>
/// How a monster enters the field; the type picks each boss's own entrance. A monster appears
/// where it was placed, stands for its state duration and then idles. A boss enters at the middle
/// of the field and lays out what it brings; a boss's second form waits hidden until its first
/// form turns into it.
/// </summary>
public class MonsterStateSpawn : FSMState
{
    private eMonsterSpawnType spawnType;
    private float elapsedTime;

    public MonsterStateSpawn(Monster _owner)
    {
        owner = _owner;
        spawnType = eMonsterSpawnType.Normal;
    }

    public MonsterStateSpawn(Monster _owner, eMonsterSpawnType _type)
    {
        owner = _owner;
        spawnType = _type;
    }

    public override void Enter()
    {
        elapsedTime = 0f;
        owner.Animator.SetBool("IsMove", false);

        switch (spawnType)
        {
            case eMonsterSpawnType.Normal:
                break;

            case eMonsterSpawnType.BossRadiowaveSuperStar:
            case eMonsterSpawnType.BossNightmareBurnOut:
                owner.gameObject.SetActive(false);
                break;

            default:
                owner.transform.position = CommonResources.PlayCenter;
                setUpBoss();
                break;
        }
    }

    /// <summary>
    /// DrChicken's fence ring, DustFlower's field of seeds, RadiowaveTV's second form and towers,
    /// NightmareBurn's second form and Seimei's shield.
    /// </summary>
    private void setUpBoss()
    {
        switch (spawnType)
        {
            case eMonsterSpawnType.BossDrChicken:
                (owner as BossDrChicken).CreateWireFenceFromFirstPhase();
                break;

            case eMonsterSpawnType.DustFlower:
                (owner as BossDustFlower).createMonsterInGridLayout(owner.StateDuration);
                break;

            case eMonsterSpawnType.BossRadiowaveTV:
                var radiowaveTV = owner as BossRadiowaveTV;
                radiowaveTV.CreateRadiowaveSuperStar();
                radiowaveTV.CreateElectricTower();
                break;

            case eMonsterSpawnType.BossNightmareBurn:
                (owner as BossNightmareBurn).CreateNightmareBurnout();
                break;

            case eMonsterSpawnType.BossSeimei:
                var seimei = owner as BossSeimei;
                seimei.CreateShield();
                seimei.SetShieldOnState();
                seimei.ShHPBar.gameObject.SetActive(true);
                seimei.PlayShieldSoundFX();
                break;
        }
    }

    public override void Doing()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime > owner.StateDuration)
        {
            owner.SetCurrentState(ePawnState.Idle);
        }
    }

    public override void Exit()
    {
    }
}
