using UnityEngine;

[System.Serializable]
public class TestingShipInfo {

	/// <summary>
	/// Plain serializable data with no behaviour.
	/// </summary>
	public string name;
	public int typeID;
	public bool add;
}
