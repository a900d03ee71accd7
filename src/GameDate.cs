/*
 * Converts Player.day, shifted by 78, into 30-day months and 360-day years; day 0 gives year 1768,
 * month 3, day 19.
 */
using System;
using UnityEngine;

[System.Serializable]
public class  GameDate {
	[NonSerialized]
	public static int year = 1789; 
	[NonSerialized]
	public static int month = 3; 
	[NonSerialized]
	public static int day = 1;
	
	public static  void Init (){ 
		day = Player.day + 78;
		if (day<0) 
			day = 0;
		year = 1768 + day/360; 
		month = 1 +((day/30)%12); 
		day = (day%30)+1;
	}
}
