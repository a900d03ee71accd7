/*
 * A floating cargo pickup: it registers with ShipsManager on Start and unregisters on destroy,
 * bobs on a sine wave each frame, and hands its cargo to a ship that touches its trigger.
 * InitCargo sets what it gives. InitMultiplayer marks client copies, which ignore triggers and are
 * hidden only through OnRemotePicked.
 */
using UnityEngine;

[System.Serializable]
public class CargoPickup : MonoBehaviour {
	public GameObject fx;
	public GameObject warning;
	[System.NonSerialized]
	static public GameObject prefab;

	bool readyBum;
	float offset = 5.0f; 
	
	bool isClient = false;
	int multiplayerID = 0;

	eCargo cargoType;
	int cargoAmount;
	
	static public GameObject Prefab() {
		// Loads the resource on first call and caches it in the static field for later calls.
		if (!prefab) prefab = Resources.Load( "Cargo_Pickup") as GameObject;
		return prefab;
	}	

	public void InitCargo(eCargo cargo, int amount) {
		cargoType = cargo;
		cargoAmount = amount;
	}
	
	void Awake () {
	}
	
	void Start () {
		ShipsManager.AddCargoPickup(this);
		
		Vector3 pos = transform.position;
		pos.y = 0.0f;
		transform.position = pos;
		// Random phase from 0 to 3 so pickups do not bob in step; it replaces the field default of
		// 5.
		offset = Random.Range(0.0f,3.0f);
		warning.SendMessage("Init");
		rigidbody.isKinematic = false;
	}

	void OnDestroy() {
	ShipsManager.RemoveCargoPickup(this);
	}
	
	void Update () {
		Vector3 pos = transform.position;
		// Bobs up to 0.15 units around y 0; with offset 1.57 at time 0, y is about 0.15.
		pos.y = 0.15f*Mathf.Sin(1.8f*Time.time+offset);
		transform.position = pos;
		pos =  fx.transform.position;
		// The fx object stays at a fixed height of 0.1 whatever the bob.
		pos.y = 0.1f;
		fx.transform.position = pos;
	}
	
	void OnTriggerEnter (Collider other) {
		// In a multiplayer game a client copy never awards cargo itself.
		if(MultiplayerGame.instance && isClient)
			return;
		
		Ship_Collision collision = other.gameObject.GetComponent(typeof(Ship_Collision)) as Ship_Collision;
		
		// Ships that are multiplayer clients or multiplayer AI cannot collect.
		if(collision && collision.GetShip() && !collision.GetShip().IsMultiplayerClient() && !collision.GetShip().IsMultiplayerAI())
		{
			collision.GetShip().AddCargoPickup(cargoType, cargoAmount);
			if(MultiplayerGame.instance)
				MultiplayerGame.instance.OnPickedCargoPickup(this);
			Mission_UI.MessageInfo(Trl.GetFormat("tNetRacingPickedUpNumberOfItems",cargoAmount.ToString(),Trl.Get("tCargoOf_"+cargoType)), 3.0f, true);
            // The object is deactivated, not destroyed, so OnDestroy does not run here.
            gameObject.SetActive(false);   
		}
	}
	
	public void InitMultiplayer(bool client, int barrelMultiplayerID)
	{
		isClient = client;
		multiplayerID = barrelMultiplayerID;
	}
	
	public int GetMultiplayerID()
	{
		return multiplayerID;
	}
	
	public void OnRemotePicked()
	{
		gameObject.SetActive(false);
	}
}
