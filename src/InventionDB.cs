/*
 * Maps integer levels of an invention to rows holding a float factor.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventionLvDB
{
    public float  Factor;
}

public class InventionDB
{
    public Dictionary<int, InventionLvDB> Value = new Dictionary<int, InventionLvDB>();
}
