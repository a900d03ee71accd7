/*
 * Shows mat[1] while automatic turning is checked, otherwise mat[0], and reassigns only when the
 * current material differs.
 */
using UnityEngine;

[System.Serializable]
public class SteerWheelMaterial : MonoBehaviour {
	
	public Material[] mat;
	
	// Update is called once per frame
	void Update () {
		int i = 0;
		if(MUI_data.Get(eCheck.ent_automatic_turn))
			i = 1;
		
		if(GetComponent<Renderer>().material!=mat[i])
			GetComponent<Renderer>().material = mat[i];
	}	
}
