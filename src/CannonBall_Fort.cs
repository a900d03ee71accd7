/*
 * Fort cannonball: it takes its damage scale and party from static fields at creation, flies
 * forward, and enables its collider one second later. It destroys itself with a water splash below
 * y 0, or on its first trigger contact, passing damage to any Ship_Collision it hits.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CannonBall_Fort : MonoBehaviour
{
	public hpType	type;
	public float	damage = 10;
	public GameObject	waterExpl;
	public GameObject	expl;
	public GameObject	sailExpl;
	
	SphereCollider sc;
	float rot;
	
	static public float damageMul = 1;
	
	eParty party;
	static public eParty fireParty;
	
	bool exit = false;
	
	public virtual void Awake()
	{
		// The current static multiplier is applied once per ball at creation.
		damage*=damageMul;
		
		sc = (SphereCollider)GetComponent(typeof(SphereCollider));
		sc.enabled = false;
		
		// Copying fireParty here freezes it for this ball even if another shot changes the static
		// field later.
		party = fireParty;		//get current party to integrate into cannonball
	}
	
	public virtual IEnumerator Start()
	{
		GetComponent<Rigidbody>().velocity = transform.forward*100;
		// Velocity is set before LookAt, so turning toward the camera does not change the flight
		// path.
		transform.LookAt(CameraMovement.t);
		
		yield return new WaitForSeconds(1);
		
		sc.enabled = true;
	}
	
	public virtual void Update()
	{
		if(transform.position.y<0) //water
		{
			BumWater();
		}
	}
	
	public virtual void BumWater()
	{
		Vector3 pos = transform.position;
		pos.y = 0.3f;
		
		Destroy((GameObject)Instantiate(waterExpl, pos, Quaternion.identity), 2.9f);
		Destroy(gameObject);
	}
	
	public virtual void Bum()
	{
		Destroy((GameObject)Instantiate(expl, transform.position, Quaternion.identity), 3);
		Destroy(gameObject);
	}
	
	public virtual void BumSail()
	{
		Destroy((GameObject)Instantiate(sailExpl, transform.position, Quaternion.identity), 3);
		Destroy(gameObject);
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(exit)
			return;
		
		// The flag means only the first trigger counts, even if several colliders are entered
		// before destruction.
		exit = true;
		
		Ship_Collision sc = (Ship_Collision)other.gameObject.GetComponent(typeof(Ship_Collision));
		
		if(sc)
		{
			// The hit position is stored before Hit is called, so it is already set during that
			// call.
			CannonBall.hitPos = transform.position;
			
			sc.Hit(damage, type, party);
			
			if(sc.type == hpType.sail)
				BumSail();
			else
				Bum();
		}
		else
			Bum();
	}
	
	public virtual void Main(){}
}
