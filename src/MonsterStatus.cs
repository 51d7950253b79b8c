/*
 * Plain data for one monster type; CreateSummonsMonster instantiates Prefab from it and hands it
 * to the monster.
 */
using UnityEngine;


public class MonsterStatus
{
        public int ID;
        public GameObject Prefab;
        public float MaxHP;
        public float MaxShield;
        public long Reward;
        public float MoveSpeed;
        public float StateDuration;
        public float PushDist;
}
