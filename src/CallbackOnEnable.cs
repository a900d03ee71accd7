/*
 * On every enable, sends the named message to the target, passing this component as the argument;
 * a missing receiver is ignored.
 */
using UnityEngine;

[System.Serializable]
public class CallbackOnEnable : MonoBehaviour
{
	public GameObject callbackTarget;
	public string callbackFunction;
	public string callbackParam;

	public CallbackOnEnable(){
	}

	public virtual void OnEnable(){
		if(callbackTarget && callbackFunction.Length > 0){
			callbackTarget.SendMessage(callbackFunction,this,SendMessageOptions.DontRequireReceiver);
		}
	}
}
