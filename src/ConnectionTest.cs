/*
 * Shows a connection check on this object's TextMesh: Start launches GetText, which shows the
 * target url, waits for the WWW request, then shows the response body.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class ConnectionTest : MonoBehaviour
{
	public string url;

	public virtual void Start()
	{
		this.StartCoroutine_Auto(this.GetText());
	}

	public virtual IEnumerator GetText()
	{
		TextMesh tm = (TextMesh) GetComponent(typeof (TextMesh));
		tm.text = RuntimeServices.op_Addition("Connecting to: ", this.url);
		WWW www = new WWW(this.url);
		yield return www;
		tm.text = www.text;
	}

	public virtual void Main()
	{
	}

}
