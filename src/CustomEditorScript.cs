/*
 * Moves this object one level up, gives its renderer to the Ship two levels above, then adds an
 * X-mirrored copy as its child and removes this component from both.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomEditorScript : MonoBehaviour
{
	
	public CustomEditorScript()
	{
	}
	
	public virtual void Execute()
	{
		transform.parent = transform.parent.parent;
		((Ship)transform.parent.parent.gameObject.GetComponent<Ship>()).hullExtra =  GetComponent<Renderer>();
		GameObject go = (GameObject)Instantiate(gameObject, transform.position, transform.rotation);
		int i;
		float x = go.transform.localScale.x * -1;
		Vector3 localScale = go.transform.localScale;
		localScale.x = x;
		go.transform.localScale = localScale;
		go.transform.parent = transform;
		// Unity appends "(Clone)" to copies, so trimming it gives the mirror the original's name.
		i = go.name.IndexOf("(Clone)");
		if (i >= 0)
		{
			go.name = go.name.Substring(0, i);
		}
		DestroyImmediate((CustomEditorScript)go.GetComponent<CustomEditorScript>());
		DestroyImmediate(this);
	}
}
