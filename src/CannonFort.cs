using UnityEngine;

/// <summary>
/// A gun of a town's fort. It fires shells (CannonBall_Fort) for the town's party at the nearest
/// of the player's ships within range; a hit on the fort may blow it up.
/// </summary>
[System.Serializable]
public class CannonFort : MonoBehaviour
{
	public GameObject ballPrefab;
	public GameObject expl;
	public float range = 500;
	public float reloadTime = 6;

	private float ready;

	public virtual void Start()
	{
		ready = Time.time + Random.Range(1f, reloadTime);
	}

	public virtual void Update()
	{
		if (ready > Time.time)
			return;
		ready = Time.time + reloadTime;
		Ship target = null;
		float dist = range;
		foreach (Ship s in ShipControl.GetShips())
			if (Vector3.Distance(s.transform.position, transform.position) < dist)
			{
				target = s;
				dist = Vector3.Distance(s.transform.position, transform.position);
			}
		if (!target)
			return;
		// The shell flies at 100 a second, raised for the distance.
		Vector3 dir = target.transform.position - transform.position;
		dir.y = 0;
		CannonBall_Fort.fireParty = Player.nextLocationParty;
		Instantiate(ballPrefab, transform.position + Vector3.up * 2, Quaternion.LookRotation(dir) * Quaternion.Euler(-Ship.AimAngle(dir.magnitude, 100), 0, 0));
	}

	public virtual void Hit()
	{
		Destroy(Instantiate(expl, transform.position, transform.rotation), 5);
		Destroy(gameObject);
	}
}
