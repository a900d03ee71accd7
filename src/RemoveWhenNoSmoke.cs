/*
 * On Awake, destroys its own game object when the eCheck.Blood setting is off.
 */
using UnityEngine;

public class RemoveWhenNoSmoke : MonoBehaviour {
	public void Awake(){
		if( !MUI_data.Get(eCheck.Blood) ){
			Destroy( gameObject );
		}
	}
}
