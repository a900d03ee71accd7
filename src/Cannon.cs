/*
 * Manages one ship cannon: its open, closed or hidden look, the loaded ammo, and firing that ammo
 * as a ball plus a muzzle particle. SetShip, SetDelay, SetDamgeMul and LoadAmmo supply the state
 * that Fire later uses. Fire consumes the loaded prefab, waits the delay, then spawns the ball
 * with a tuned elevation and yaw. DestroyNow, MountCannon and DestroyFly toggle the exist flag and
 * then refresh the look through UpdateMesh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Cannon : MonoBehaviour
{
	public Transform	pos;
	
	public GameObject	shoot;
	public GameObject	shootDistant;
	public GameObject	shootLow;
	public GameObject	shootLow2;
	public float		addAngle;
	
	public 	bool		lowResShoot = false;
	
	public	GameObject	cannonFly;
		
	public bool inWall = false;
	private Ship ship;
	
	private GameObject ammoPrefab;
	private float myZ, damageMul = 1, delay;
	static public bool even = false;
	public Mesh closeMesh, openMesh;
	private bool exist = true;
	
	[System.NonSerialized]
	static public KeyValuePair<int, Vector2>[] shootAngleCorrections = new KeyValuePair<int, Vector2>[]
	{
		new KeyValuePair<int,Vector2>(981,	new Vector2(-0.35f, 0.3f)),
		new KeyValuePair<int,Vector2>(552,	new Vector2(-0.1f, 0.2f)),
		
		new KeyValuePair<int,Vector2>(2051,	new Vector2(-0.6f, 0)),
		
		new KeyValuePair<int,Vector2>(1286,	new Vector2(1.1f, -0.25f)),
		new KeyValuePair<int,Vector2>(2781,	new Vector2(0.35f, 0))
	};
		
	static private GameObject cannonExpl, waterExpl;
	
	/// <summary>
	/// UpdateMesh does nothing here until SetShip has run.
	/// </summary>
	public virtual void Awake()
	{		
		pos.gameObject.SetActive(false);

		if(!shoot || !shootLow || !shootDistant)
			Debug.LogError("Cannon has no shoot particle "+gameObject.name); 
			
		UpdateMesh();
	}
	
	public virtual void UpdateMesh()
	{
		if(!ship)	//Not connected!
			return;
			
		if(inWall)	//in Wall
		{
			// A wall cannon shows openMesh only while the ship is in guns mode and the cannon
			// exists; otherwise the port is shown closed.
			if(ship.mode == eShipMode.guns && exist)
			{
				if(inWall && renderer.GetComponent<MeshFilter>().sharedMesh != openMesh)
					renderer.GetComponent<MeshFilter>().sharedMesh = openMesh;
			}
			else	//close
			{
				if(renderer.GetComponent<MeshFilter>().sharedMesh != closeMesh)
					renderer.GetComponent<MeshFilter>().sharedMesh = closeMesh;
			}
		}
		
		// A wall cannon keeps rendering its closed port even after it is destroyed.
		renderer.enabled = inWall || exist;
	}
	
	public virtual void SetShip (Ship s)
	{
		ship = s;
	}
	
	public virtual void SetDelay (float a)
	{
		delay = a;
	}
	
	public virtual void SetDamgeMul (float a)
	{
		damageMul = a;
	}
	
	public virtual void Start()
	{
		myZ = transform.localPosition.z;
	}
	
	public virtual void LoadAmmo(GameObject ball)
	{
		ammoPrefab = ball;
	}
	
	public virtual void Unload()
	{
		ammoPrefab = null;
	}
	
	public virtual bool HasAmmo()
	{
		return ammoPrefab != null;
	}
	
	public virtual IEnumerator Fire(float angle, bool ammoDouble, eParty party, float shootOffset)
	{
		if(!ammoPrefab)		//no ball
			yield break;
			
		GameObject ball = ammoPrefab;
		// Ammo is cleared before the delay, so a reload or another Fire during the wait does not
		// reuse this ball.
		ammoPrefab = null;
		
		yield return new WaitForSeconds(delay);
		
		if(!exist)	//Exploded!
			yield break;
			
		//Effects
		even=!even;
		GameObject prefab;
		if(lowResShoot)
			if(even)
				prefab = shootLow;
			else
				prefab = shootLow2;
		else if((CameraMovement.t.position-transform.position).sqrMagnitude<=40000)
			prefab = shoot;
		else
			prefab = shootDistant;
				
		// These statics are set before Instantiate, so they hold this shot's values when the ball
		// is created.
		if(ammoDouble)
			CannonBall.damageMul = damageMul*2;
		else
			CannonBall.damageMul = damageMul;
		
		
		float spread = 0.5f;
		
		var rot = transform.parent.rotation;
		
		//Correct shoot angle for each ship
		for(int i=0; i<shootAngleCorrections.Length; i++)
			if(shootAngleCorrections[i].Key == ship.manifest.typeID)
			{
				angle += shootAngleCorrections[i].Value.x;
				spread += shootAngleCorrections[i].Value.y;
				break;
			}
					
		CannonBall.fireParty = party;
			
		ball = (GameObject)Instantiate(ball, pos.position+transform.forward*5, rot);
		Vector3 euler = ball.transform.localEulerAngles;
		// For example, angle 10, spread 0.5 and height 2 give a pitch between -8.5 and -7.5.
		euler.x = -angle + Random.Range(-spread,spread)+transform.position.y;
		ball.transform.localEulerAngles = euler;
		euler = ball.transform.localEulerAngles;
		euler.y = euler.y + (addAngle + shootOffset);
		ball.transform.localEulerAngles = euler;
		
		GameObject go = (GameObject)Instantiate(prefab, pos.position, transform.rotation);
		
		if(gameObject.activeInHierarchy)		//working for crew particles
			go.transform.parent = transform;
		Destroy(go,11);
	}
	
	public virtual bool Exist ()
	{
		return exist;
	}
	
	public virtual void DestroyNow()
	{
		exist = false;
		renderer.enabled = inWall;
		// A wall cannon stays active so UpdateMesh can show it closed; any other cannon is hidden.
		gameObject.SetActive(inWall);
		UpdateMesh();
	}
	
	public virtual void MountCannon()
	{
		gameObject.SetActive(true);
		exist = true;
		renderer.enabled = true;
		UpdateMesh();
	}
	
	public virtual void DestroyFly()
	{
		// The explosion prefab is loaded once and cached in a static field for all cannons.
		if(!cannonExpl)
			cannonExpl = (GameObject)Resources.Load("ExplCannon");
			
		Destroy(Instantiate(cannonExpl, transform.position+Vector3.up, transform.rotation), 5);
			
		if(cannonFly)
		{
			GameObject go = (GameObject)Instantiate(cannonFly, transform.position, transform.rotation);
			go.transform.localScale = transform.localScale;
		}
		DestroyNow();
	}
	
	public virtual void Main(){}
}
