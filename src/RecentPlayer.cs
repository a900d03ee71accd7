/*
 * Pairs a player uid with a time, as a serializable record.
 */
using System;
using UnityEngine;


[Serializable]
public class RecentPlayer
{
	public uint uid;
	public DateTime time;

}
