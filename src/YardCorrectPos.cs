/*
 * Shifts a sail yard along its local x in proportion to its yaw, with a separate offset per side,
 * after each frame's updates. Start finds the Ship up the parent chain and removes this component
 * if none.
 */
using UnityEngine;

//fix for sail yard origin position 
[System.Serializable]
public class YardCorrectPos : MonoBehaviour
{
	public float dxplus = 1.3f;
	public float dxminus = 2;

	private Vector3 posOrg;
	private Ship ship;
	private Yard yard;

	//Main
	public virtual void Start()
	{
		posOrg = transform.localPosition;
		Transform tr = transform;
		while(tr && !ship)
		{
			tr = tr.parent;
			if(tr) ship = (Ship)tr.GetComponent(typeof(Ship));
		}
		if(!tr || !ship)
		{
			Debug.LogError("Sail not parented to ship");
			Destroy(this);
		}
		yard = (Yard)gameObject.GetComponent(typeof(Yard));
	}

	//Main
	public virtual void LateUpdate()
	{
		if(ship && yard)
		{
			Vector3 v = posOrg;
			float ang = transform.localEulerAngles.y;
			if(ang > 180) ang -= 360;
			
			if(ang > 0)
			{
				// E.g. dxplus 1.3, yaw 30, max 60 gives +0.65.
				v.x += (dxplus * ang) / yard.GetMaxAngle();
			}
			else
			{
				v.x -= (dxminus * -ang) / yard.GetMaxAngle();
			}		
			// Offset turns with the ship's rotation and is added to the parent's world position.
			v = ship.transform.rotation * v;
			
			transform.position = transform.parent.position + v;
		}
	}
}
