/*
 * Axis-aligned rectangle of battlefield space, holding a list of zombies inside it and returning
 * its midpoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleFieldRegion
{
    public float MinX;
    public float MaxX;
    public float MinY;
    public float MaxY;
    public List<Zombie> regionInZombie = new List<Zombie>();

    public Vector2 getCenterPos()
    {
        return new Vector2(MinX + (MaxX - MinX) * 0.5f, MinY + (MaxY - MinY) * 0.5f);
    }
}
