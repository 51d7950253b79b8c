/*
 * Checks that MakeZombieLevelDB, given 300 levels, builds a table with per-level attack power,
 * strike counts and level-up costs, plus reward entries placed every hundredth level.
 */
using Xunit;

public class ZombieLevelTableTests
{
    [Fact]
    public void LevelTableGrowsStrikesCostsAndRewardsByTheHundred()
    {
        var zombie = new ZombieStatusDB { LvRewardSeed = 5 };

        zombie.MakeZombieLevelDB(300, 2f, 10);

        // The table holds levels 0 through 300 inclusive, which is 301 entries.
        Assert.Equal(301, zombie.LevelProperty.Length);
        Assert.Equal(20f, zombie.LevelProperty[10].AttackPower);
        // The strike count is expected to step up between levels 24 and 25, and again between 99
        // and 100.
        Assert.Equal(3, zombie.LevelProperty[24].AttackCount);
        Assert.Equal(4, zombie.LevelProperty[25].AttackCount);
        Assert.Equal(6, zombie.LevelProperty[99].AttackCount);
        Assert.Equal(7, zombie.LevelProperty[100].AttackCount);
        Assert.Equal(990, zombie.LevelProperty[99].LevelUpCost);
        Assert.Equal(2500, zombie.LevelProperty[150].LevelUpCost);
        Assert.Equal(4500, zombie.LevelProperty[250].LevelUpCost);
        // Rewards are expected only at levels 100, 200 and 300, in that key order.
        Assert.Equal(new[] { 100, 200, 300 }, zombie.LibraryLvRewardDic.Keys);
        Assert.Equal(15, zombie.LibraryLvRewardDic[300]);
    }
}
