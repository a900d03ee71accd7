/*
 * Serializable holders for shop UI references: one row for each purchasable item, a description
 * panel, and a ship variant that adds stat text fields. Fields marked NonSerialized are filled at
 * runtime and hidden from the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class IAPItemObject 
{
	public GameObject group;
	public GameObject button;
	public GameObject buttondisabled;
	public GameObject itemIcon;
	public TextMesh name;
	public TextMesh price;
	public TextMesh priceGold;
	public GameObject iconGold;
	public TextMesh priceDisabled;
	public TextMesh priceGoldDisabled;
	public GameObject iconGoldDisabled;
	public GameObject descriptionButton;
	public GameObject nextPos;
	
	[System.NonSerialized]
	[HideInInspector]
	public string descriptionText;
	
	
	/// <summary>
	/// Links this row to the IAPShopItem it shows; it stays null until assigned.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public IAPShopItem shopItem = null;
	
	[System.NonSerialized]
	[HideInInspector]
	public string sku = "";
}

[System.Serializable]
public class IAPItemDescription 
{
	public IAPItemDescription()
	{
		// These start at -1 rather than 0; being NonSerialized, they are not saved with the scene
		// and keep this value until code sets them.
		initLineSize = -1;
		initBkgScale = -1;
		initBkgPos = -1;
	}
	
	public GameObject group;
	public GameObject bkg;
	public TextMesh name;
	public TextMesh descr;
	public TextMesh price;
	public GameObject button;
	public GameObject buttonDisabled;
	
	[System.NonSerialized]
	[HideInInspector]
	public float initLineSize;
	[System.NonSerialized]
	[HideInInspector]
	public float initBkgScale;
	[System.NonSerialized]
	[HideInInspector]
	public float initBkgPos;
}

[System.Serializable]
public class IAPItemDescriptionShip : IAPItemDescription
{
	public TextMesh sails;
	public TextMesh hull;
	public TextMesh cargo;
	public TextMesh crew;
	public TextMesh cannons;
	public TextMesh speed;
	public TextMesh sideSpeed;
	public TextMesh deadAngle;
	public TextMesh broadsideRatio;
}
