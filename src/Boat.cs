/*
 * Watches the nearest Ship above this object and, once that ship's hull is spent, launches this
 * boat as a floating prefab beside the ship and destroys itself; checks run every five seconds and
 * never in multiplayer.
 */
using UnityEngine;

[System.Serializable]
public class Boat : MonoBehaviour
{
	private Ship ship;
	private float time;
	public Boat(){
	}

	public virtual void Start(){
		var trans = transform; //parent
		while(trans && !ship){ //up to 7 in the hierarchy
			trans = trans.parent; //parent
			if(trans) ship = (Ship)trans.GetComponent(typeof(Ship));
		}
		if(!ship) Debug.LogError("Boat not parented to ship");
		time = Time.time + 5;
	}

	public virtual void Update(){
		if(MultiplayerGame.instance) return;
		if(ship && (time<Time.time)){
			time = Time.time + 5;
			if(ship.manifest.GetHull() < 1 || (ship.manifest.GetHullLeft() < 1 && ship.manifest.GetCrew() > 3)){
				// No more than the crew left can row away.
				var people = Mathf.Min(Random.Range(2,5), ship.manifest.GetCrew());
				ship.manifest.crew = ship.manifest.GetCrew() - people;
				// The prefab is picked by head count, so three rowers load FloatingBoat3.
				Object obj = Resources.Load("FloatingBoat" + people );
				var pos = ship.transform.position + ship.transform.right*10; //ignores Ycoord
				pos.y = 0;
				if(obj) Instantiate(obj, pos, Quaternion.identity);
				Destroy(gameObject);
			}
		}
	}
}
