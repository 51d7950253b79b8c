/*
 * Holds a stage level's speed and its list of monster IDs.
 */
using System.Collections.Generic;

public class StageInfoLevelDB
{
    public float  StageSpeed;
    public List<int>    MonsterList;
}
