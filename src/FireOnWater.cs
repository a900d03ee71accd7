/*
 * Every second, damages the sails and hull of the nearest ship within range. Each hit is credited
 * to the party set through InitParty.
 */
using System;
using UnityEngine;

[Serializable]
public class FireOnWater : MonoBehaviour
{
    public float range;

    public float sailDamage;

    public float hullDamage;

    private float time;

    private eParty party;

    public FireOnWater()
    {
        range = 20f;
        sailDamage = 1f;
        hullDamage = 0.5f;
        party = eParty.num;
    }

    public virtual void Start()
    {
        time = Time.time + 1f;
    }

    public virtual void InitParty(eParty p)
    {
        party = p;
    }

    public virtual void Update()
    {
        if (time > Time.time) return;
        var ship = ShipsManager.FindNearestShip(transform.position, range);
        if (!ship)
        {
            // With no ship in range, the next check waits 2.12 seconds instead of 1.
            time = Time.time + 2.12f;
        }
        else
        {
            time = Time.time + 1f;
            // The shared hit position is set before the hit calls, which may read it.
            CannonBall.hitPos = transform.position;
            ship.HitSail(sailDamage, party);
            ship.HitHull(hullDamage, party);
        }
    }

    public virtual void Main()
    {
    }
}
