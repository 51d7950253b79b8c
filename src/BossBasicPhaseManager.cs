/*
 * Tracks a boss's HP-threshold phases. IsActivePhase is polled to find the lowest threshold the
 * boss's current HP has reached and make it the active phase. UpdateUsedPhase then marks that
 * phase and every higher threshold as used and clears it. IsFinishWholePhase reports when none are
 * left unused.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class BossBasicPhaseManager
{
    public BossBasicPhaseManager(params BossBasicPhase[] phase)
    {
        phaseList = new List<BossBasicPhase>(phase.Length);
        for( int id = 0; id < phase.Length; id++)
        {
            phaseList.Add(phase[id]);
        }
        
    }

    public readonly List<BossBasicPhase> phaseList;

    public BossBasicPhase ActivePhase { get; set; }

    /// <summary>
    /// Returns false while a phase is still active, so a new one can start only after
    /// UpdateUsedPhase clears it; it also returns false when the lowest reached threshold is
    /// already used.
    /// </summary>
    public Boolean IsActivePhase( Monster boss )
    {        
        if (ActivePhase != null)
            return false;

        var phase = findConditionalPhase(boss);
        if (phase != null && !phase.IsUsed )
        {
            ActivePhase = phase;
            return true;
        }

        else
            return false;
    }

    BossBasicPhase findConditionalPhase( Monster boss )
    {     
        BossBasicPhase targetPhase = null;
        var bossCurHP = Convert.ToInt64(boss.CurrentHP);

        // Keeps phases whose threshold HP, MaxHP times HpCondition, is at or above current HP,
        // with both sides converted to Int64 first. Example: MaxHP 1000 at 350 HP with thresholds
        // 0.7 and 0.4 keeps both, and the ascending sort below picks 0.4.
        var tempPhases = phaseList.FindAll( phase =>
        {
            var conditionalHp = Convert.ToInt64(boss.MaxHP * phase.HpCondition);
            if (bossCurHP <= conditionalHp)
                return true;
            return false;
        });

        if (tempPhases.Count == 0)
            targetPhase = null;

        else if (tempPhases.Count == 1)
            targetPhase = tempPhases[0];

        else
        {
            tempPhases.Sort((phase1, phase2) =>
            {
                if (phase1.HpCondition > phase2.HpCondition)
                    return 1;
                else if (phase1.HpCondition < phase2.HpCondition)
                    return -1;
                else
                    return 0;
            });

            targetPhase = tempPhases[0];
        }

        return targetPhase;
    }
    
    public void UpdateUsedPhase()
    {
        // Marks every phase at or above the active threshold, so a phase skipped by a large HP
        // drop, such as 0.7 in the example above, cannot fire later.
        var passedPhases = phaseList.FindAll(phase =>
        {
            if (ActivePhase.HpCondition <= phase.HpCondition)
                return true;
            return false;
        });

        foreach (var passed in passedPhases)
        {
            passed.IsUsed = true;
        }

        ActivePhase.IsUsed = true;
        ActivePhase = null;
    }

    public Boolean IsFinishWholePhase()
    {
        var notUsedPhase = phaseList.FindAll(curPhase =>
        {
            if (!curPhase.IsUsed)
                return true;
            return false;
        });

        // An empty phase list counts as finished.
        if (notUsedPhase.Count == 0)
            return true;

        return false;
    }
}
