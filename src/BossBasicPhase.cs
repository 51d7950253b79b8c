/*
 * Boss phases that trigger once current HP falls to a fraction of max HP and are marked used when
 * spent; the summons variant also carries a monster count.
 */
using System;

public class BossBasicPhase
{
    public BossBasicPhase(float hpCondition)
    {
        IsUsed = false;
        HpCondition = hpCondition;
    }

    public Boolean IsUsed { get; set; }
    public float HpCondition { get; private set; }
}

public class BossSummonsPhase : BossBasicPhase
{
    public BossSummonsPhase(float hpCondition, int summonsMonsterNum) : base(hpCondition)
    {
        SummonsMonsterNum = summonsMonsterNum;
    }
    
    public int SummonsMonsterNum { get; private set; }
}
