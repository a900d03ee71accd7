/*
 * When this object has a Light or one is assigned, it waits five frames, switches the light on
 * only if Weather.dark is set and gives it a fixed warm color.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Latern : MonoBehaviour
{
	public Light myLight;
	
	public virtual IEnumerator Start()
	{
		if (!myLight) myLight = (Light)GetComponent(typeof(Light));
		
		if (myLight)
		{
			// Must wait some frames until Weather has been initialized
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			myLight.enabled = Weather.dark;
			myLight.color = new Color(1.0f, 222f / 255f, 135f / 255f, 1.0f);
		}
	}
}
