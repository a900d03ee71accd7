/*
 * Shows the fort model that matches the player's fort level. It keeps the last started instance in
 * a static field so that building actions can refresh it. While the camera focuses on the fort, it
 * also moves the camera's town anchor to the first model.
 */
using UnityEngine;

[System.Serializable]
public class BaseFort : MonoBehaviour
{
	public GameObject[]		fort;
	
	[System.NonSerialized]
	public static BaseFort	instance;
	
	public void Start()
	{
		instance			= this;
		UpdateFortInternal();
	}
	
	public static void UpdateFort()
	{
		if(instance)
		{
			instance.UpdateFortInternal();
		}
	}
	
	public static void DemolishFort()
	{
		if(instance)
		{
			instance.UpdateFortInternal();
		}
	}
	
	public void UpdateFortInternal()
	{
		for(int i = 0, length = fort.Length; i < length; i++)
			fort[i].SetActive(false);
		
		// The fort array is indexed by level - 1, so it needs one object per possible fort level.
		if(Player.GetFortLevel() > 0)
			fort[Player.GetFortLevel()-1].SetActive(true);
	}
	
	public void Update()
	{
		// This follows fort[0] whatever the level, so the first entry must exist.
		if(CameraMovement.lookAtBuilding == eBuilding.Fort && CameraMovement.town)
			CameraMovement.town.position = fort[0].transform.position;
	}
}
