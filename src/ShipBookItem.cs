/*
 * Serializable record pairing a ship type with an id, name and premium flag.
 */
using UnityEngine;

[System.Serializable]
public class ShipBookItem
{
	public int id;
	public eShipType type;
	public bool premium;
	public string name;
}
