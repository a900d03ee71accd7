/*
 * Tells GameAdsController when this object becomes active and inactive, so the banner-off state
 * follows it.
 */
using UnityEngine;

[System.Serializable]
public class GameAdsBannerOff : MonoBehaviour 
{
	public virtual void Start()
	{
	
	}

	public virtual void OnEnable()
	{
		GameAdsController.OnEnterBannerOff();
	}
	public virtual void OnDisable()
	{
		GameAdsController.OnLeaveBannerOff();
	}
}
