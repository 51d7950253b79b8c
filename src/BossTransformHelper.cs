/*
 * Swaps one boss Monster for another set beforehand with SetTargetBoss. TransformBoss hides the
 * original and turns off its collider, then moves the target to that spot, carries over current
 * HP, refreshes its bar, enables it and sets it moving.
 */
using UnityEngine;

public class BossTransformHelper
{
    Monster targetTransformBoss;

    public BossTransformHelper()
    {
        
    }

    public void SetTargetBoss( Monster targetBoss )
    {
        targetTransformBoss = targetBoss;
    }

    public void TransformBoss( Monster origin )
    {
        Vector3 originPos = origin.transform.position;
        float originHp = origin.CurrentHP;
        origin.gameObject.GetComponent<CircleCollider2D>().enabled = false;
        origin.gameObject.SetActive(false);

        // HP is carried over as an absolute value, and the bar fraction uses the new boss's MaxHP.
        float div = 1f / targetTransformBoss.MaxHP;

        targetTransformBoss.CurrentHP = originHp;
        // Example: 300 HP carried onto a boss with MaxHP 1200 shows the bar at 0.25.
        targetTransformBoss.HPBar.Value = originHp * div;
        targetTransformBoss.transform.position = originPos;
        targetTransformBoss.gameObject.GetComponent<CircleCollider2D>().enabled = true;
        targetTransformBoss.gameObject.SetActive(true);
        targetTransformBoss.SetCurrentState(ePawnState.Move, false);
    }
}
