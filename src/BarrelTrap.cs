using UnityEngine;

/// <summary>
/// A powder barrel left floating as a trap by a side (fireParty, read when it is made). The first
/// ship not of that side, or shot, that touches it blows it up: the ship is holed and the water
/// around burns (FireOnWater). A barrel drops until it floats; NoFly floats it where it lies.
/// </summary>
[System.Serializable]
public class BarrelTrap : MonoBehaviour
{
	[System.NonSerialized]
	public static eParty fireParty;
	[System.NonSerialized]
	private static GameObject prefab;

	public GameObject expl;
	public GameObject fire;
	public float damage = 15;

	private eParty party;
	private bool floating;

	public static GameObject Prefab()
	{
		if (!prefab)
			prefab = (GameObject)Resources.Load("BarrelTrap");
		return prefab;
	}

	public virtual void Awake()
	{
		party = fireParty;
	}

	public virtual void NoFly()
	{
		floating = true;
		rigidbody.isKinematic = true;
	}

	public virtual void Update()
	{
		if (!floating && transform.position.y <= 0)
			NoFly();
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		Ship_Collision c = other.GetComponent<Ship_Collision>();
		if (c && c.GetShip() && c.GetShip().party != party)
			Explode(c.GetShip());
		else if (other.GetComponent<CannonBall>())
			Explode(null);
	}

	/// <summary>
	/// A mortar shell's hit.
	/// </summary>
	public virtual void Hit()
	{
		Explode(null);
	}

	private void Explode(Ship s)
	{
		CannonBall.hitPos = transform.position;
		if (s)
			s.HitHull(damage, party);
		GameObject f = (GameObject)Instantiate(fire, transform.position, Quaternion.identity);
		f.GetComponent<FireOnWater>().InitParty(party);
		Destroy(f, 20);
		Destroy(Instantiate(expl, transform.position, Quaternion.identity), 3);
		Destroy(gameObject);
	}
}
