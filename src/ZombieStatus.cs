/*
 * Plain data record for one zombie: lobby data, level, prefab, movement and attack values, and a
 * trait type with its factor.
 */
using UnityEngine;

/// <summary>
/// 좀비마다 다르게 가지고 있는 스테이터스
/// </summary>
public class ZombieStatus
{
        public int ID;
        public ZombieLobbyData LobbyData;
        public int Level;
        public GameObject Prefab;
        public float MoveSpeed;
        public float AttackPower;
        public int AttackCount;
        public eTraitType TraitType;
        public float TraitFactor;
}
