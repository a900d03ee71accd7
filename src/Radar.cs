/*
 * Draws a rotating radar of every ship that ShipsManager returns. StartShips rebuilds one icon per
 * ship, and the icons array is index-matched to the ships array. Update rebuilds the icons every
 * 5.3 seconds, turns the player, wind and dead-angle markers, and places each other ship's icon by
 * direction only.
 */
using UnityEngine;

public class Radar : MonoBehaviour {
	
	public GameObject[] prefab;
	public Ship[] ships;
	public Transform ship;
	public Transform wind;
	public Transform[] deadAngle;
	public Transform[] icons;
	public float time;
	
	void Start(){
		foreach( GameObject ui in prefab ){
			ui.SetActive(false);
		}

		// Delays the first StartShips call from Update by about one second.
		time = Time.time + 1;
	}
	
	public void StartShips(){
		if(icons != null){
			foreach( Transform ui in icons ){
				if(ui) Destroy(ui.gameObject);
			}
		}

		// Clears the array so that Update skips positioning when no ships are returned.
		icons = null;

		ships = ShipsManager.GetShips();

		if(ships != null && ships.Length >0){
			icons = new Transform[ships.Length];
			for(int i=0; i<icons.Length; i++){
				if(!ships[i]) continue;
				
				//0 is player
				//1 is npc
				//2 is strongPoint
				
				int id=2;
				
				//player
				if(ships[i].party == eParty.player) id = 0;
				else if(ships[i].party == eParty.whiteFlag){
					id = 1;
				}else if(ships[i].party == eParty.smugglers){
					id = 1;
				}
				else if(ships[i].mode == eShipMode.cargo) id = 3;

				GameObject ui = Object.Instantiate(prefab[id], transform.position, Quaternion.identity) as GameObject;
				
				ui.SetActive(true);
				
				ui.transform.parent = transform;
				// A z of -1 is set once here, and Update keeps it when it moves the icon.
				ui.transform.localPosition = new Vector3( ui.transform.localPosition.x , ui.transform.localPosition.y , -1 );
				
				icons[i] = ui.transform;
				
			}
		}
		
	}

	void Update(){
		if( time < Time.time ){

			time = Time.time + 5.3f;
			StartShips();
		}

		if(icons != null){
			
			Ship playerShip = ShipControl.GetShip();
			
			// Without a player ship the markers and icons stay where they were last frame.
			if(!playerShip) return;

			// A yaw of 0 gives -90 degrees of z rotation.
			float angle = -(playerShip.transform.eulerAngles.y) - 90;
	 		ship.localEulerAngles = new Vector3( ship.localEulerAngles.x, ship.localEulerAngles.y, angle );
			angle = -Weather.windAngle - 90;
	 		wind.localEulerAngles = new Vector3( wind.localEulerAngles.x, wind.localEulerAngles.y, angle );
			
			angle = -playerShip.deadAngle;
			deadAngle[0].localEulerAngles = new Vector3( deadAngle[0].localEulerAngles.x, deadAngle[0].localEulerAngles.y, angle );
			angle = playerShip.deadAngle;
			deadAngle[1].localEulerAngles = new Vector3( deadAngle[1].localEulerAngles.x, deadAngle[1].localEulerAngles.y, angle );
			
			angle = CameraMovement.t.eulerAngles.y;
			// The whole radar turns with the camera's yaw.
			transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, transform.localEulerAngles.y, angle );
			
			Vector3 pos = playerShip.transform.position;
			for(int i=0; i<icons.Length; i++){
				Transform ui = icons[i];
				if(!ui) continue;
				
				if( !ships[i] ){
					// A destroyed ship's icon is removed, and it fails the check above on later
					// frames.
					if(icons[i]) Destroy(icons[i].gameObject);
					continue;
				}
				
				if(ships[i] == playerShip){
					ui.gameObject.SetActive(true);
					ui.localPosition = new Vector3( 100 , 0 , ui.localPosition.z);
					continue;
				}
				
				ui.gameObject.SetActive(true);
				
				Vector3 dis = ships[i].transform.position - pos;
				// Only direction is shown: a ship 30 units along +x ends up at local (0.4, 0).
				dis = dis.normalized*0.4f;
				ui.localPosition = new Vector3( dis.x , dis.z, ui.localPosition.z);
			}
		}
	}
}
