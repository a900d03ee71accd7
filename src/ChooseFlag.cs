/*
 * Shows the player's flag and the alternative flags available, and applies a chosen flag.
 */
using UnityEngine;

[System.Serializable]
public class ChooseFlag : MonoBehaviour {
	
	public Renderer flag;
	public GameObject[] flags;
	
	public ChooseFlag() {
	}
	
	public virtual void OnEnable() {
		flag.material = Party.GetFlagMaterial(eParty.player);
		
		int i;
		// Entries 0 to 6 map to parties 22 to 28 and show only when that pirate is not alive.
		for(i=0; i<7;i++)
			flags[i].SetActive(!Party.IsPirateAlive((eParty)(i+22)));	
				    	
	    // Entry 7 is left as is; from 8 on, entry i shows when flag id 22+i is owned.
	    for(i=8; i<flags.Length; i++) {
		    flags[i].SetActive(Player.pirateFlags.HasFlag(22+i));	
		} 			    
	}
	
	public virtual void SetFlag(int i) {
		if (i > 0) {
			// A nonzero choice is shifted by 21, so 1 becomes 22; 0 stays 0.
			i += (22-1);
		}
		Player.SetMyFlag(i);
		Flag.updateFlags = true;
		flag.material = Party.GetFlagMaterial(eParty.player);
	}
	
	public void UpdateFlags() {
		Flag.updateFlags = true;
	}
}
