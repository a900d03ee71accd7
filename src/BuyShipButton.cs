using UnityEngine;

[System.Serializable]
public class BuyShipButton : MonoBehaviour
{
	private float time;
	public BuyShipButton(){
	}

	public virtual void Awake(){
		// Waits 0.2 seconds before checking the town, as the file's own comment says.
		time = Time.time + 0.2f; //to delay checks
	}

	public virtual void Update(){
		if(time < Time.time){
			//okay now check
			if(Player.IsInTown()){
				var loc = Map.GetLocation(Player.area);
				if(loc && loc.type == eLoc.town && loc.size == eLocSize.small){
					Destroy(gameObject); //I guess you cant buy or sell ships here. This only appears on same spot as dock sale.
				}else{
					//ok we can buy ships or tribes here.
					Destroy(this);
				}
			}else{
				Destroy(gameObject);
			}
		}
	}
}
