using UnityEngine;

/// <summary>
/// One monster row. Prefab is a scene reference, not a spreadsheet value.
/// </summary>
public class MonsterStatusDB
{
    public int  NameID;
    /// <summary>
    /// The component class that the monster's prefab carries.
    /// </summary>
    public string Class;
    public float   MaxHP;
    public float   MaxShield;
    public long    Reward;
    public int     GemReward;

    public GameObject  Prefab;

    public long LibKillReward;

    public float   MoveSpeed;
    public float   StateDuration;
    public float   PushDist;
}
