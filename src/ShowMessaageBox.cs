/*
 * When started, waits delay seconds and then shows text in a message box, unless Player.GetLevel()
 * exceeds maxLevel.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShowMessaageBox : MonoBehaviour {

	public string text;
	public int maxLevel;
	public float delay;
	
	public ShowMessaageBox()
	{
		text = "text";
		maxLevel = 3;
		delay = 1f;
	}

	public virtual IEnumerator Start () {
		// Equal levels still show the message, e.g. level 3 with maxLevel 3.
		if(Player.GetLevel() > maxLevel)
			yield break;
		
		yield return new WaitForSeconds(delay);
		Mission_UI.MessageBox(text, false, null);
	}

	public virtual void Main () {
	}
}
