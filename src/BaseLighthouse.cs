/*
 * Mirrors BaseFort for the lighthouse. Start stores the instance and syncs the models, and
 * UpdateLighthouse and DemolishLighthouse both re-run that sync. Exactly one model, chosen by
 * lighthouse level, is active. The camera's town anchor follows the first model while the
 * lighthouse is in focus.
 */
using UnityEngine;

[System.Serializable]
public class BaseLighthouse : MonoBehaviour
{
	public GameObject[]		lighthouse;
	
	[System.NonSerialized]
	public static BaseLighthouse	instance;
	
	public void Start()
	{
		instance			= this;
		UpdateLighthouseInternal();
	}
	
	public static void UpdateLighthouse()
	{
		if(instance)
		{
			instance.UpdateLighthouseInternal();
		}
	}
	
	public static void DemolishLighthouse()
	{
		if(instance)
		{
			instance.UpdateLighthouseInternal();
		}
	}
	
	public void UpdateLighthouseInternal()
	{
		// Every model is hidden first, so a demolished lighthouse at level 0 shows nothing.
		for(int i = 0, length = lighthouse.Length; i < length; i++)
			lighthouse[i].SetActive(false);
		
		// The array is indexed by level - 1, so it needs one object per possible lighthouse level.
		if(Player.GetLighthouseLevel() > 0)
			lighthouse[Player.GetLighthouseLevel()-1].SetActive(true);
	}
	
	public void Update()
	{
		if(CameraMovement.lookAtBuilding == eBuilding.Lighthouse && CameraMovement.town)
			CameraMovement.town.position = lighthouse[0].transform.position;
	}
}
