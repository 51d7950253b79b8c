/*
 * Holds one dispatch's state, finish times, duration and gold reward.
 */
using UnityEngine;
using System;

public class DispatchInfo
{
    public DispatchInfo()
    {
        IsDispatched = false;
        
        // Starting both finish times at the same fixed past value makes LastFinishTime equal
        // ScheduledFinishTime until a dispatch sets them.
        ScheduledFinishTime = new DateTime(2017, 10, 1);
        LastFinishTime = ScheduledFinishTime;
    }

    public bool IsDispatched;
    public DateTime ScheduledFinishTime;
    public DateTime LastFinishTime;
    public int Duration;
    public long GoldReward;
}
