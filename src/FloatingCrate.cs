/*
 * A floating crate, or survivors when sailors is above zero, bobs on the water while Update checks
 * the player's ship every five seconds. Within 300 units it shows a level marker circle and a
 * hint. Within 75 units and below 40 knots, Loot stops the ship, grants crew and gold or cargo,
 * shows a message and destroys the object. The circle is unparented in Start, so OnDestroy
 * destroys it separately.
 */
using UnityEngine;

[System.Serializable]
public class  FloatingCrate : MonoBehaviour {
	public float damage = MIN_DAMAGE;
	public GameObject fx;
	public int sailors;
	public GameObject circle;
	
	private const int MIN_DAMAGE = 10;
	private float time;
	private Ship ship;
	
	/// <summary>
	/// Phase shift for the bobbing sine wave; Start replaces it with a random value from 0 to 3.
	/// </summary>
	private float offset = 5.0f;
	
	public virtual  void Start (){
		fx.SetActive(false);
		// Only crates get a random tilt; survivors are rolled in Update instead.
		if (sailors<1)
			transform .Rotate(Random.Range(-30.0f, 30.0f), Random.Range(-30.0f, 30.0f), Random.Range(-30.0f, 30.0f));
		offset = Random.Range(0, 3.0f);
		fx.SetActive(true);		
		rigidbody .isKinematic = false;
		// Detached so the marker keeps its own position and rotation instead of following the
		// crate's bobbing.
		circle.transform .parent = null;
		circle.SetActive(false);
		time = Time.time + 5.0f;
	}
	
	public virtual  void Hit (){End(); }
	
	public virtual  void OnDestroy (){
		if(circle) Destroy(circle); 
	}
	
	public virtual  void End (){
		Destroy(gameObject); 
	}
	
	public virtual  void  Update (){
		if (sailors>0) {
			// float bobbing
			float newPos = -0.2f + 0.2f*Mathf.Sin(1.8f*Time.unscaledTime + offset);
			// Survivors swing between y -0.4 and 0, and crates below swing between -0.2 and 0, on
			// unscaled time.
			Vector3 position = transform .position;
			position.y = newPos;
			transform .position = position;
			// rolling
			float eangle = Mathf.Sin(2*Time.unscaledTime) * 5.0f;
				
			Vector3 eAngles = transform .localEulerAngles;
			eAngles.x = eangle;
			transform .localEulerAngles = eAngles;
				
		} else {
			float newPosC = -0.1f + 0.1f*Mathf.Sin(1.8f*Time.unscaledTime + offset);
			Vector3 positionC = transform .position;
			positionC.y = newPosC;
			transform .position = positionC;	
		}
		
		// bubbles particle position
		float newPos2 = 0.1f;
		Vector3 positionB = fx.transform .position;
		positionB.y = newPos2;
		fx.transform .position = positionB;
			
		// The distance check below runs at most once per five seconds, and not while the in-game
		// UI is hidden or in multiplayer.
		if (time >= Time.time)
			return;
		if( !IngameUI.IsVisible() || MultiplayerGame.instance)
			return;
		time = Time.time + 5.0f;
		
		ship = ShipControl.GetShip();
		
		if (!ship)
			return;
		float distance = (ship.transform .position - transform .position).magnitude;
		circle.SetActive(distance < 300);
		
		if( distance < 300 ) {
			if( MUI_data.Get(eCheck.mid_damage) )
				if (sailors>0)					
					Message.Show(Trl.Get("tStopToRescueSurvivor"), 5.0f);
				else
					Message.Show(Trl.Get("tStopToPickupCrate"), 5.0f);
			circle.transform .position = transform .position;
			Vector3 position = circle.transform .position;
			position.y = 0;
			circle.transform .position = position;
			circle.transform .eulerAngles = new Vector3 (0, 0);
			circle.renderer .enabled = MUI_data.Get(eCheck.mid_damage);
		}	
		// For example, 60 units away at 35 knots loots, while 40 knots does not.
		if (distance < 75 && ship.GetSpeedKN()<40)
			Loot();
	}
	
	public virtual  void OnTriggerEnter (){
		End();		
	}
	
	public virtual  void Loot (){
		if (ship) {
			ship.Stop();
			if (sailors>0) {
				// Crew is capped at the ship type's crew; 18 plus 5 with a cap of 20 gives 20.
				ship.manifest.crew = Mathf.Min(ship.manifest.GetCrew() + sailors , ShipData.GetCrew(ship.manifest));	
				// Integer range gives 3 to 24 gold, paid only when there is a single survivor.
				int gold = Random.Range(3,25);	
				string msg = null;
				if (sailors>1) {
				    msg = Trl.GetFormat("tSurvivorsFound", ""+sailors);
				}
				else if ( Player.FoundNextTreasureMap_FromFloatingSailor() ) {
					msg = Trl.GetFormat("tSurvivorFound_WidthTreasureMap", ""+gold);
					Player.AddGold(gold);
				} else {
					msg = Trl.GetFormat("tSurvivorFound", ""+gold);
					Player.AddGold(gold);
				}
				Mission_UI.MessageBox(msg, false, null);				
			} else {
				var cargo = Cargo.GetRandomCivilCargo();
				// Integer Random.Range excludes the upper bound, so amount is 2 or 3.
				int amount = 2 + Random.Range(0,2);
				int freeSpace = ship.manifest.hold.GetFreeSpaceFor(cargo);
				ship.manifest.hold.Add(cargo, Mathf.Min(amount, freeSpace));
				ShipControl.UpdateUI();
				
				string msg = Trl.GetFormat("tCargoFound", ""+amount, Cargo.GetName(cargo));
				if (freeSpace<1)
					msg+= "\n\n" + Trl.Get("tButWeHaveNoSpace");
				Mission_UI.MessageBox(msg, false, null);
			}
			SoundManager.Play(eSoundFX.item_found);
			End();
		}
		
	}
	
	public virtual  void  Main (){} 
}
