/*
 * A map icon for a town, base or mission location. Mission icons are destroyed as soon as they
 * wake; the others show a material picked from a static table. That table is loaded from Resources
 * on the first OnEnable and shared by every instance. Show and Hide switch the renderer and
 * BoxCollider together.
 */
using System;
using UnityEngine;

[Serializable]
public class Location_MULTI : MonoBehaviour
{
	public string lName;

	private string description;

	public eLoc type;

	public eParty party;

	public int area;

	[NonSerialized]
	public static GameObject buttonStart;

	[NonSerialized]
	public static GameObject buttonNoAttackTown;

	[NonSerialized]
	public static GameObject buttonMulti;

	/// <summary>
	/// Shared across all instances and filled lazily; index 11 is never assigned and stays null.
	/// </summary>
	[NonSerialized]
	public static Material[] icon;

	public Location_MULTI()
	{
		lName = "Town";
		description = string.Empty;
	}

	public virtual void Awake()
	{
		// Mission-type objects are destroyed immediately, so the mission scale branch in OnEnable
		// serves only if OnEnable runs before Awake's destruction takes effect.
		if (type == eLoc.mission)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			GetOwnerFromServer();
		}
	}

	public virtual void GetOwnerFromServer()
	{
	}

	public virtual void OnEnable()
	{
		// The null check means the 17 loads happen once per process, not once per icon.
		if (icon == null)
		{
			InitIconMaterial();
		}
		Show();
		float scale = 0.25f;
		if (type == eLoc.mission)
		{
			scale = 0.3f;
		}
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public virtual void InitIconMaterial()
	{
		icon = new Material[18];
		icon[0] = Resources.Load("Area/UI_mapicon_mission_cargo") as Material;
		icon[1] = Resources.Load("Area/UI_mapicon_mission") as Material;
		icon[2] = Resources.Load("Area/UI_mapicon_mission_fight") as Material;
		icon[3] = Resources.Load("Area/UI_mapicon_mission_convoy") as Material;
		icon[4] = Resources.Load("Area/UI_mapicon_mission_smuggler") as Material;
		icon[5] = Resources.Load("Area/UI_mapicon_mission_help") as Material;
		icon[6] = Resources.Load("Area/UI_mapicon_mission_pirates") as Material;
		icon[7] = Resources.Load("Area/UI_mapicon_mission_taxship") as Material;
		icon[8] = Resources.Load("Area/UI_mapicon_base") as Material;
		icon[9] = Resources.Load("Area/UI_mapicon_wic") as Material;
		icon[10] = Resources.Load("Area/UI_mapicon_base_attack") as Material;
		icon[12] = Resources.Load("Area/UI_mapicon_town_player") as Material;
		icon[12 + 1] = Resources.Load("Area/UI_mapicon_town_british") as Material;
		icon[12 + 2] = Resources.Load("Area/UI_mapicon_town_spanish") as Material;
		icon[12 + 3] = Resources.Load("Area/UI_mapicon_town_french") as Material;
		icon[12 + 4] = Resources.Load("Area/UI_mapicon_town_danish") as Material;
		icon[12 + 5] = Resources.Load("Area/UI_mapicon_town_dutch") as Material;
	}

	/// <summary>
	/// The collider is turned off together with the renderer so a hidden icon neither draws nor
	/// takes raycast hits.
	/// </summary>
	public virtual void Hide()
	{
		renderer.enabled = false;
		((BoxCollider)GetComponent(typeof(BoxCollider))).enabled = false;
	}

	public virtual void Show()
	{
		renderer.enabled = true;
		((BoxCollider)GetComponent(typeof(BoxCollider))).enabled = true;
		if (type == eLoc.town)
		{
			// Town icons are indexed at 12 plus the party's enum value, so that value must lie in
			// 0 to 5 to stay within the 18-entry table; e.g. value 2 gives index 14. Types other
			// than town and base keep their current material.
			int iconIndex = 12;
			iconIndex += (int)party;
			renderer.material = icon[iconIndex];
		}
		else if (type == eLoc.@base)
		{
			renderer.material = icon[8];
		}
	}

	public virtual string GetName()
	{
		return lName;
	}

	public virtual void PrepareDescription()
	{
	}

	/// <summary>
	/// PrepareDescription is virtual and empty here, so clicking does nothing unless a subclass
	/// overrides it.
	/// </summary>
	public virtual void Click()
	{
		PrepareDescription();
	}
}
