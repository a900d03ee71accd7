/*
 * Once a second, hides every building object, then shows those whose index matches the type ID of
 * a building in the player's current base.
 */
using UnityEngine;

[System.Serializable]
public class BuildingsManager : MonoBehaviour
{
	public eBuilding[] type;
	public GameObject[] building;
	private int time = 0;
	public BuildingsManager(){
	}

	public virtual void Update(){
		if(time > Time.time) return; time = (int)(Time.time + 1);
		Manifest[] man;
		int i; int j; int k;
		for(i=0,k=building.Length; i<k; i++) building[i].SetActive(false); //deactivate all
		man = Player.GetBuildingsInThisBase();
		for(i=0,j=man.Length; i<j; i++){ //activate from the local buildings
			if(man[i] != null)
				building[man[i].typeID].SetActive(true);
		}
	}
}
