/*
 * Holds a boss stage's attack order setting, either Free or StaffFirst.
 */
using UnityEngine;

public class BossStageAttackOrder
{
    public enum eAttackOrder { Free, StaffFirst, }
    public eAttackOrder AttackOrder { get; set; }
    
}    
