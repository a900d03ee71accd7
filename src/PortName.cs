/*
 * Shows the in-game date and the current location name on a text label, then sizes and positions a
 * background behind the text.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class PortName : MonoBehaviour	
{
	public TextMesh	text;
	public Transform	bkg;
	private String[] 	monthText;
	
	public PortName ()
	{
		monthText 	= new String[]{ "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", 
			"X", "XI", "XII" };

	}
	
	public virtual void  Start ()
	{
		// day is from 1768. we must add 78, (30 min to day from 27.1.1768 to 1.2.1768
		int day 	= Player.day + 78;
		// The calendar uses 30-day months and 360-day years; for example, Player.day 0 becomes 78,
		// giving year 1768, month index 2 (III) and day 19.
		int year	= 1768 + day / 360;
		int month	= (day/30)%12;
		day 		= (day%30)+1;
		text.text	= day + " " + monthText[month] + " " + year + "\n";
		Location loc = Map.GetLocation (Player.area);
		if (!loc)
			Debug.LogError ("Cant find area " + Player.area);
		if (loc)
			if (loc.hiddenTown)
				text.text += (string)(Trl.Get ("tHiddenPort") + " ") + loc.GetName ();
			else if (loc.type == eLoc.town) 
				text.text += (string)(Trl.Get ("tPortOf") + " ") + loc.GetName ();
			else 
				text.text += loc.GetName ();
		// The background matches the text bounds in UI units, padded by 0.5 in width and 0.2 in
		// height.
		Vector3 sz = (text.renderer).bounds.size / MUI_data.scale;
		bkg.localScale = new Vector3 (sz.x + 0.5f, sz.y + 0.2f, 1);
		Vector3 pos = bkg.position;
		pos.x = transform.position.x +  (text.renderer).bounds.size.x / 2;
		bkg.position = pos;
	}

}
