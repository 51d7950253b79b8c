/*
 * Holds a trait's pick chance and its per-level float factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class TraitDB
{
    public int              PickChance;
    public List<float>      LevelFactor = new List<float>();
}
