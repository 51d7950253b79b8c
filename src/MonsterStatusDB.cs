using UnityEngine;

/// <summary>
/// One monster row. Prefab is a scene reference, not a spreadsheet value.
/// </summary>
public class MonsterStatusDB
{
    public int  NameID;
    public float   MaxHP;
    public float   MaxShield;
    public long    Reward;
    public int     GemReward;

    public GameObject  Prefab;

    public long LibKillReward;
}
