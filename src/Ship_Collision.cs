using UnityEngine;

/// <summary>
/// A hull or sail collider of a ship. A shot that strikes it hurts that part of her, unless it is
/// her own side's (which passes on).
/// </summary>
[System.Serializable]
public class Ship_Collision : MonoBehaviour
{
	public hpType type;

	private Ship ship;

	public virtual Ship GetShip()
	{
		if (!ship)
			ship = GetComponentInParent<Ship>();
		return ship;
	}

	public virtual bool CanHit(eParty p)
	{
		Ship s = GetShip();
		return s && s.party != p;
	}

	/// <summary>
	/// A shot made for this part (a ball on the hull, chain shot on the sails) does its full
	/// damage, the other kind half.
	/// </summary>
	public virtual void Hit(float damage, hpType shot, eParty p)
	{
		Ship s = GetShip();
		if (!s)
			return;
		if (shot != type)
			damage /= 2;
		if (type == hpType.hull)
			s.HitHull(damage, p);
		else
			s.HitSail(damage, p);
	}
}
