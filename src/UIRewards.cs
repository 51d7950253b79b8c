using UnityEngine;

/// <summary>
/// The rewards window: rank, hourly and ad-free rewards, and whether each has one to claim.
/// </summary>
public class UIRewards : MonoBehaviour
{
    public bool ShowRewardRedDot { get; set; }
    public bool ShowHourRedDot { get; set; }

    public void GetRankReward()
    {
        throw new System.NotImplementedException();
    }

    public void GetHourReward()
    {
        throw new System.NotImplementedException();
    }

    public void ControlAdFreeReward()
    {
        throw new System.NotImplementedException();
    }
}
