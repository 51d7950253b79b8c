/*
 * Holds a zombie type's base stats and builds per-level tables from them. MakeZombieLevelDB fills
 * LevelProperty, indexed by level, and records a library reward at every hundredth level.
 * LvRewardSeed must be set before the call because the rewards read it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieStatusDB
{
    public struct  LevelInfo
    {
        public float    AttackPower;
        public int      AttackCount;
        public long     LevelUpCost;
    }

    public int     NameID;
    public float   MoveSpeed;
    public float   AttackPowerPerLv;
    public long    MoneySeedCost;
    public long    CompositeCost;
    public int     Dispatch1mReward;
    public int     FirstCompositeReward;
    public int     LvRewardSeed;

    private const int baseAttackCount = 3;

    public GameObject  Prefab;

    public LevelInfo[] LevelProperty;

    public Dictionary<int, int> LibraryLvRewardDic = new Dictionary<int, int>();

    /// <summary>
    /// Call this once per instance: LibraryLvRewardDic is never cleared, so a second call with a
    /// maxLevel of 100 or more throws when Add meets an existing key. The array has maxLevel+1
    /// entries, so levels 0 through maxLevel are valid indexes.
    /// </summary>
    public void MakeZombieLevelDB(int maxLevel, float apPerLv, long seedMoney)
    {
        LevelProperty = new LevelInfo[maxLevel+1];
        for (int i = 0; i < LevelProperty.Length; ++i)
        {
            int additionalCount = 0;
            if (100 <= i)
            {
                additionalCount = 4;
            }
            else
            {
                // Truncating i*0.04 adds one attack for each 25 levels below 100. For example,
                // i=60 gives 2.4, which becomes 2 and an AttackCount of 5.
                additionalCount = (int)(i * 0.04);
            }

            LevelProperty[i].AttackPower = apPerLv * i;
            LevelProperty[i].AttackCount = baseAttackCount + additionalCount;
            if (i >= 100)
            {
                int hundreds = i / 100;
                // hundreds*100 is computed as an int and then widened to long.
                long extraLevels = hundreds * 100;
                // From level 100 up, the cost adds the level rounded down to hundreds. For
                // example, i=250 gives hundreds 2 and a cost of seedMoney*450.
                LevelProperty[i].LevelUpCost = seedMoney * (i + extraLevels);
                if (i % 100 == 0)
                {
                    // With LvRewardSeed 7, level 300 stores 21.
                    LibraryLvRewardDic.Add(i, hundreds * LvRewardSeed);
                }
            }
            else
            {
                LevelProperty[i].LevelUpCost = seedMoney * i;
            }
        }
    }
}
