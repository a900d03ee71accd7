/*
 * Builds the map screen from scene objects tagged "Location" and answers static queries about
 * areas, distances, job targets and treasure islands. OnEnable sets the static instance, calls
 * InitLocations, and then spawns labels, backgrounds, cargo icons and particles for each location;
 * OnDisable destroys them again. The static helpers read instance for the scroll scale, mileMul
 * and the ship icon, so they need a map that has been enabled. A side ships list groups the
 * player's ships by port, is rebuilt from a first visible row, and is scrolled each Update. Scene
 * changes go through a fade coroutine, and the multiplayer path keeps location objects alive under
 * a hidden persistent root.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;




[Serializable]
public class Map : MonoBehaviour
{
	/// <summary>
	/// Miles per world unit at scroll scale 1. The distance helpers multiply by this and divide by
	/// the scroll's current x scale, so zoom does not change a distance. For example, a 2-unit gap
	/// at scale 1 gives 101.2 miles, which the int overload truncates to 101.
	/// </summary>
	public  float				mileMul = 50.6F;
	public  TextMesh			text;

	public  GameObject			textLocation;
	public  GameObject			textLocationBkg;
	public	GameObject			cargoIcon;
	public	Transform			myShipIcon;

	public	MUI_Scroll			scroll;
	public	GameObject[]		particlePrefab;

	public	GameObject[]		mapPart;

	[NonSerialized]
	public static Map			instance;
	private GameObject[]		texts;
	/// <summary>
	/// Sized to twice the location count in OnEnable. Slot i holds a mission or siege marker for
	/// location i, and slot i + locations.Length holds its job or done marker, so one location can
	/// carry two particles.
	/// </summary>
	private GameObject[]		particles;
	[NonSerialized]
	public static string[]		monthText = new string[]{"I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII"};

	[NonSerialized]
	public static Location[]	locations;
	[NonSerialized]
	public static Location[]	treasureIslands;
	[NonSerialized]
	public static GameObject	groupLocationsForMultiShop;
	private bool				initialized;
	private GameObject			textTreasureIsland;

	public	GameObject			buttonMultiplayerDescription;
	public	GameObject			buttonMultiplayerEnter;

	public	GameObject			closeButton;
	public	GameObject			anchorUpperLeft;
	public	GameObject			anchorLowerLeft;
	public	GameObject			buttonShowShipsList;
	public	GameObject			shipsListMain;
	public	GameObject			shipsListBkg;
	public	GameObject			shipsListScrollPrev;
	public	GameObject			shipsListScrollNext;
	public	TextMesh			shipsListPortText;
	public	GameObject			shipsListPortSwitchShow;
	public	GameObject			shipsListPortSwitchHide;
	public	GameObject			shipsListShipText;
	public	float				shipsListScrollSpeed = 5;
	public	float				shipsListScrollButtonsSpeed = 10;
	public	bool				shipsListScaleScrollSpeed = true;

	protected	List<ShipsListPort>	  currentShipsList = new List<ShipsListPort>();
	protected	List<GameObject>	  shipsListItems = new List<GameObject>();
	/// <summary>
	/// Per-area expand flag for the ships list; a missing key means expanded. It is static, so it
	/// outlives a single map instance.
	/// </summary>
	protected	static	Dictionary<int, bool>	showShipsFromPort = new Dictionary<int, bool>();
	/// <summary>
	/// A negative value means not measured yet. The first FillShipsList call captures the template
	/// text height and the background's position and scale.
	/// </summary>
	protected	float		shipsListInitBkgTextSize = -1;
	protected	Vector3		shipsListInitBkgPos;
	protected	Vector3		shipsListInitBkgScale = new Vector3(-1, -1, -1);
	/// <summary>
	/// Counts rows: each port header and each shown ship is one row.
	/// </summary>
	protected	int			shipsListFirstVisibleIndex;
	/// <summary>
	/// Accumulated scroll in list units. Each time it passes half of shipsListInitBkgTextSize, the
	/// list moves by one row.
	/// </summary>
	protected	float		shipsListScrollSum;
	/// <summary>
	/// Time.time when the button was first seen held; zero means it is not held.
	/// </summary>
	protected	float		shipsListScrollUpPressTime;
	protected	float		shipsListScrollDownPressTime;
	/// <summary>
	/// The checked flag makes the hit test run once per press. The dragging flag means that press
	/// started on the list background.
	/// </summary>
	protected	bool		shipsListDragChecked;
	protected	bool		shipsListDragging;

	public	GameObject			descriptionWindow;
	public	GameObject[]		hideDescriptionItems;
	public	GameObject			buttonStart;
	public	GameObject			buttonSwitchToTown;
	public	GameObject			buttonAttackTown;
	public	GameObject			buttonNoAttackTown;
	public	GameObject			buttonReturnFromIndependentMission;
	public	GameObject			buttonSelectTownAsNewBase;
	public	GameObject			checkboxSailOptimal;
	public	GameObject			buttonNoMapPort;
	public	GameObject			locationName;
	public	GameObject			locationDescr;

	[NonSerialized]
	public	static	int				hiddenTownsCount;
	[NonSerialized]
	public	static	Location		activeLocation;
	[NonSerialized]
	public	static	float			maxTreasureIslandDistToTown = 150;
	[NonSerialized]
	public	static	PairTownTreasureIsland rememberTreasureIsland;
	protected		Vector3			defaultScrollScale;
	/// <summary>
	/// Request queued by CenterOnLocationAfterOpen while the map is inactive. The next OnEnable
	/// consumes it once.
	/// </summary>
	protected		Location		centerOnLocationAfterOpen;
	protected		bool			centerOnLocationShowParticle;
	/// <summary>
	/// UID of the ship whose description is open, used by ReturnShipFromIndependentMission.
	/// </summary>
	protected		int				currentIndependentMissionShipUID;
	/// <summary>
	/// Keeps LoadSceneSeaFade to one fade at a time.
	/// </summary>
	protected		bool			busy;

	public virtual void Start()
	{
		// Captured once so OnClickShipsListShip can reset the zoom to the starting scale.
		defaultScrollScale = scroll.transform.localScale;
	}
	
	public virtual void Update()
	{
		// Polled every frame so that a drag or a held button scrolls the ships list.
		StepScrollShipsList();
	}

	public virtual void OnDestroy()
	{
		texts = null;
		particles = null;
		treasureIslands = null;
		// Locations are cleared only when no multiplayer root holds them, because kept locations
		// must outlive this map for the multiplayer shop.
		if(!groupLocationsForMultiShop)
		{
			locations = null;
			groupLocationsForMultiShop = null;
		}
	}

	public virtual void OnEnable()
	{
		// A choice is made only when both buttons are shown. The description button wins when the
		// key exists or the user is not logged in; otherwise the enter button is shown.
		if(buttonMultiplayerDescription && buttonMultiplayerDescription.activeSelf && buttonMultiplayerEnter && buttonMultiplayerEnter.activeSelf)
		{
			if(Trl.Has("tMultiplayerStartInfo") || !CloudSave_UserSession.IsLoggedIn())
			{
				buttonMultiplayerDescription.SetActive(true);
				buttonMultiplayerEnter.SetActive(false);
			}
			else
			{
				buttonMultiplayerDescription.SetActive(false);
				buttonMultiplayerEnter.SetActive(true);
			}
		}

        // The instance must be set before InitLocations, which reads it. SetImmune(true) is undone
        // by SetImmune(false) in OnDisable.
        instance = this;
		Ship.SetImmune(true);

		InitLocations();

		// Month 3 shows as III, and hour 14 shows as 14:00.
		text.text = GameDate.day + " " + monthText[GameDate.month - 1] + " " + GameDate.year + "\n" + Player.hour + ":00";

		// The scroll start runs only when the player's area resolves to a location. Inside
		// ScrollInit, the job location, if any, replaces the ship position as the target.
		Location l = GetLocation(Player.area);
		Location jobLoc = Player.job.Has() ? GetLocation(Player.job.GetArea()) : null;
		if(l)
			StartCoroutine(ScrollInit(l, jobLoc));

		Location doneLoc = null;
		
		if(centerOnLocationAfterOpen)
		{
			// The queued location is also given a green label and a done marker further down, but
			// only when a particle was requested. Both fields are cleared so this happens once.
			if(centerOnLocationShowParticle)
			{
				doneLoc = centerOnLocationAfterOpen;
				centerOnLocationShowParticle = false;
			}
			StartCoroutine(CenterOnLocationAfterOpen2(centerOnLocationAfterOpen));
			centerOnLocationAfterOpen = null;
		}
		
		for(int n = 0; n < this.mapPart.Length; n++)
		{
			// Parts up to Player.maxMap are shown. For example, maxMap 1 shows parts 0 and 1 and
			// hides the rest.
			this.mapPart[n].SetActive(n <= Player.maxMap);
		}
		
		this.texts = new GameObject[locations.Length];
		this.particles = new GameObject[locations.Length * 2];
		// The templates are activated so that their Instantiate copies start active; they are
		// deactivated again at the end of OnEnable.
		this.textLocation.SetActive(true);
		this.textLocationBkg.SetActive(true);
		this.cargoIcon.SetActive(true);
		foreach(GameObject g in particlePrefab)
			g.SetActive(true);
		
		// Labels, offsets and icons are scaled by 0.6 of the scroll's x scale.
		float scale = this.scroll.transform.localScale.x * 0.6F;

		GameObject particleJobLocation = null;
		for(int i = 0; i < locations.Length; i++)
		{
			Location loc = locations[i];
			Vector3 locPos = loc.transform.localPosition;
			locPos.z = -0.2F;
			loc.transform.localPosition = locPos;		// put all locs on a single board if there is particle at some of locs
			// A location with a hidden renderer gets no label, but it is still moved to the shared
			// z plane above.
			if(!locations[i].renderer.enabled)
				continue;

			// Other mission locations get particlePrefab[0] as a marker. They also get a label
			// only when they are the area of the current job on a mission.
			if(loc.area != Player.area && loc.type == eLoc.mission)
			{
				if(loc.renderer.enabled)
				{
					this.particles[i] = Instantiate(this.particlePrefab[0], loc.transform.position + new Vector3(0, 0, 0.5F), Quaternion.identity) as GameObject;
					this.particles[i].transform.parent = loc.transform;
				}
				if(!Player.job.Has() || !Player.job.IsJobOnMission() || Player.job.GetArea() != loc.area)
					continue;
			}
			string text = loc.GetName();
			
			if(loc.type == eLoc.town)
			{
				eLocSize size = loc.size;
				// Town size adds stars: med adds two, big three and capital four. Other sizes add
				// none.
				if(size == eLocSize.med)
				{
					text += "\n**";
				}
				else if(size == eLocSize.big)
				{
					text += "\n***";
				}
				else if(size == eLocSize.@capital)
				{
					text += "\n****";
				}
			}
			
			// A base under siege, or the next base area (maxBaseArea + 1), gets particlePrefab[1]
			// in slot i. Only the siege case adds the siege text.
			if(loc.area == Player.special.GetBaseUnderSiege() || loc.area == Player.maxBaseArea + 1)
			{
				if(loc.area == Player.special.GetBaseUnderSiege())
					text += "\n"+Trl.Get("tSiege");
				this.particles[i] = Instantiate(this.particlePrefab[1], loc.transform.position + new Vector3(0, 0, 0.5F), Quaternion.identity) as GameObject;
				this.particles[i].transform.parent = loc.transform;
			}
			// The label is placed 0.26 * scale lower than the location and offset by -0.5 * scale
			// in z, as a child of the location.
			this.texts[i] = Instantiate(this.textLocation, loc.transform.position - new Vector3(0, 0.26F, 0.5F) * scale, Quaternion.identity) as GameObject;
			this.texts[i].transform.localScale = new Vector3(scale, scale, scale);
			this.texts[i].transform.parent = loc.transform;
			
			
			
			// Job text is appended unless a find-treasure quest is active; in that case the
			// treasure-island loop below labels the island instead.
			if(Player.job != null && Player.job.GetArea() == loc.area && !SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
				text += string.Empty + Player.job.GetLocationText();
			int shipCount = Player.GetNumberOfShipsInArea(loc.area);
			if(0 < shipCount)
				text += "\n"+Trl.Get("tShips")+": "+shipCount;
			(this.texts[i].GetComponent(typeof(TextMesh)) as TextMesh).text = text;
			// The background size comes from the label's rendered bounds plus padding, so the text
			// must be set first. Its centre sits half its height below the label, raised by 0.05 *
			// scale and pushed 0.5 further in z.
			Vector3 bkgSize = this.texts[i].renderer.bounds.size + new Vector3(0.2F, 0.1F, 0.1F) * scale;
			GameObject bkg = Instantiate(this.textLocationBkg, this.texts[i].transform.position + new Vector3(0, -bkgSize.y / 2 + 0.05F * scale, 0.5F), Quaternion.identity) as GameObject;
			// Default label colour, given in 0 to 255 and divided into the 0 to 1 range.
			Color color = new Color(234F, 219F, 197F, 255F) / 255F;
			
			// The first matching case wins. Red is used for the next base or a siege; white for
			// the current area or any base; red for unreachable places; white for missions;
			// otherwise the default. The job or done check below then overrides the colour with
			// green.
			if(loc.area == Player.maxBaseArea + 1)
				color = new Color(1F, 0.35F, 0.35F, 1F);
			else if(loc.area == Player.special.GetBaseUnderSiege())
			{
				color = new Color(1F, 0.35F, 0.35F, 1F);
			}
			else if(loc.area == Player.area || loc.type == eLoc.@base)
				color = Color.white;
			else if(!Player.CanSailTo(loc.area, loc.party))
				color = new Color(1F, 0.35F, 0.35F, 1F);
			else if(loc.type == eLoc.mission)
				color = Color.white;
			if (Player.job != null && Player.job.GetArea() == loc.area)
			{
				color = new Color(0.5F, 1F, 0.5F, 1F);
				// The job marker goes in the second half of particles, so it can sit next to a
				// slot-i marker.
				this.particles[i + locations.Length] = Instantiate(this.particlePrefab[2], loc.transform.position + new Vector3(0, 0, 0.5F), Quaternion.identity) as GameObject;
				this.particles[i + locations.Length].transform.parent = loc.transform;
				particleJobLocation = this.particles[i + locations.Length];
			}
			else if(doneLoc && doneLoc == loc)
			{
				color = new Color(0.5F, 1F, 0.5F, 1F);
				this.particles[i + locations.Length] = Instantiate(this.particlePrefab[2], loc.transform.position + new Vector3(0, 0, 0.5F), Quaternion.identity) as GameObject;
				this.particles[i + locations.Length].transform.parent = loc.transform;
				particleJobLocation = this.particles[i + locations.Length];
			}
			(this.texts[i].GetComponent(typeof(TextMesh)) as TextMesh).color = color;
			bkg.transform.localScale = bkgSize;
			bkg.transform.parent = this.texts[i].transform;
			
			// Only towns get a cargo icon.
			if(loc.type != eLoc.town)
				continue;

			float y = 0;
			Material icon = null;
			Color col = new Color(1.0F, 0.7F, 0.7F, 1.0F);
			// Expensive cargo takes priority and is tinted red. Cheap cargo is tinted green. With
			// neither, no icon is made.
			if(loc.GetExpensiveCargo() != eCargo.num)
			{
				y = -0.44F * scale;
				icon = Cargo.GetIcon(loc.GetExpensiveCargo());
			}
			else if(loc.GetCheapCargo() != eCargo.num)
			{
				y = 0.44F * scale;
				icon = Cargo.GetIcon(loc.GetCheapCargo());
				col = new Color(0.7F, 1.0F, 0.7F, 1.0F);
			}
			
			if(icon != null)
			{
				GameObject cargoIcon = Instantiate(this.cargoIcon, loc.transform.position + new Vector3(0, 0.41F * scale, 0), Quaternion.identity) as GameObject;
				cargoIcon.transform.localScale = cargoIcon.transform.localScale * scale;
				cargoIcon.renderer.material = icon;
				cargoIcon.renderer.material.SetColor("_Color", col);
				// The icon is parented to the label, so OnDisable destroys it together with the
				// label.
				cargoIcon.transform.transform.parent = this.texts[i].transform;
			}

		}
		
		// With a find-treasure quest, only the island whose area matches the job's second area is
		// shown, with the quest text, and the job particle is moved onto it. Otherwise, a job on a
		// mission or a side quest hides every island, and without one only the island from the
		// current treasure map is shown.
		for(int i = 0; i < treasureIslands.Length; i++)
		{
			if(SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
			{
				if(Player.job.GetArea2() == treasureIslands[i].area)
				{
					treasureIslands[i].gameObject.SetActive(true);
					textTreasureIsland = Instantiate(this.textLocation, treasureIslands[i].transform.position - new Vector3(0, 0.26F, 0.5F) * scale, Quaternion.identity) as GameObject;
					textTreasureIsland.transform.localScale = new Vector3(scale, scale, scale);
					textTreasureIsland.transform.parent = treasureIslands[i].transform;
					
					(textTreasureIsland.GetComponent(typeof(TextMesh)) as TextMesh).text = SideQuestsManager.ActiveQuestJob_DescriptionText();
					
					if(particleJobLocation)
					{
						particleJobLocation.transform.parent = treasureIslands[i].transform;
						particleJobLocation.transform.position = treasureIslands[i].transform.position + new Vector3(0, 0, 0.5F);
					}
					
					Vector3 bkgSize = textTreasureIsland.renderer.bounds.size + new Vector3(0.2F, 0.1F, 0.1F) * scale;
					GameObject bkg = Instantiate(this.textLocationBkg, textTreasureIsland.transform.position + new Vector3(0, -bkgSize.y / 2 + 0.05F * scale, 0.5F), Quaternion.identity) as GameObject;
					bkg.transform.localScale = bkgSize;
					bkg.transform.parent = textTreasureIsland.transform;
				}
				else
				{
					treasureIslands[i].gameObject.SetActive(false);
				}
			}
			else
			{
				// Both nested conditions must hold before all islands are hidden.
				if(Player.job.Has())
				if(Player.job.IsJobOnMission() || Player.job.GetJobType() == eJob.sideQuest)
				{
					treasureIslands[i].gameObject.SetActive(false);		//hide all treasure islands if has active job
					continue;
				}
				// Area numbers here are the 1-based island numbers assigned in InitLocations.
				if(Player.HaveTreasureMap() && Player.currTreasureIslandId == treasureIslands[i].area)
				{	
					treasureIslands[i].gameObject.SetActive(true);
					textTreasureIsland = Instantiate(this.textLocation, treasureIslands[i].transform.position - new Vector3(0, 0.26F, 0.5F) * scale, Quaternion.identity) as GameObject;
					textTreasureIsland.transform.localScale = new Vector3(scale, scale, scale);
					textTreasureIsland.transform.parent = treasureIslands[i].transform;
					
					(textTreasureIsland.GetComponent(typeof(TextMesh)) as TextMesh).text = Trl.Get("tLocNameTreasureIsland");
					
					Vector3 bkgSize = textTreasureIsland.renderer.bounds.size + new Vector3(0.2F, 0.1F, 0.1F) * scale;
					GameObject bkg = Instantiate(this.textLocationBkg, textTreasureIsland.transform.position + new Vector3(0, -bkgSize.y / 2 + 0.05F * scale, 0.5F), Quaternion.identity) as GameObject;
					bkg.transform.localScale = bkgSize;
					bkg.transform.parent = textTreasureIsland.transform;
				}
				else
				{
					treasureIslands[i].gameObject.SetActive(false);
				}
			}
		}

		// The upper-left anchor is hidden while an extra base is being chosen as a reward.
		anchorUpperLeft.SetActive(!SideQuestsManager.IsSelectingExtraBaseAsReward());
		textLocation.SetActive(false);
		textLocationBkg.SetActive(false);
		cargoIcon.SetActive(false);
		foreach(GameObject g in particlePrefab)
			g.SetActive(false);

		// The ships list is rebuilt only when it is already open.
		if(shipsListMain.activeSelf)
			FillShipsList();
	}
	
	public static float GetScrollScale()
	{
		return instance.scroll.transform.localScale.x;
	}

	/// <summary>
	/// Places the ship icon at the player's open-world offset inside the current area's location,
	/// then converts the range from miles to world units. The bound shrinks to each closer
	/// location, so the nearest one within range wins. For example, 101.2 miles at scale 1 is a
	/// 2-unit bound. Returns null when nothing is in range. The player's area must resolve to a
	/// location.
	/// </summary>
	public static Location FindNearestLocationToPlayerPosition(float rangeInMiles)
	{
		Location l = GetLocation(Player.area);
		Vector3 offset = OpenWorldGenerator.GetPlayerMapOffset();
		instance.myShipIcon.parent = l.transform;
		instance.myShipIcon.localPosition = new Vector3(0, 0, -0.2F);
		// The icon is a child of the location, so the offset is divided by the location's x scale
		// to express it in local units.
		instance.myShipIcon.localPosition -= offset / l.transform.localScale.x;
		instance.myShipIcon.gameObject.SetActive(true);
		Vector3 shipPos = instance.myShipIcon.position;
		rangeInMiles /= instance.mileMul / instance.scroll.transform.localScale.x;
		Location res = null;
		
		foreach(Location i in locations)
		{
			float dist = (shipPos - i.transform.position).magnitude;
			if(rangeInMiles > dist)
			{
				rangeInMiles = dist;
				res = i;
			}
		}
			
		return res;
	}
	
	/// <summary>
	/// Places the ship icon the same way, starting from a 1000-unit bound. Only visible bases and
	/// towns that allow auto-sailing count. The bound is truncated to int on each hit, so later
	/// candidates are compared against the whole-unit floor.
	/// </summary>
	public static Location FindNearestAvailableTownOrBaseToPlayerPosition()
	{
		Location l = GetLocation(Player.area);
		Vector3 offset = OpenWorldGenerator.GetPlayerMapOffset();
		instance.myShipIcon.parent = l.transform;
		instance.myShipIcon.localPosition = new Vector3(0, 0, -0.2F);
		instance.myShipIcon.localPosition -= offset / l.transform.localScale.x;
		instance.myShipIcon.gameObject.SetActive(true);
		Vector3 shipPos = instance.myShipIcon.position;
		int maxdist = 1000;
		Location res = null;
		
		foreach(Location i in locations)
		{
			float dist = (shipPos - i.transform.position).magnitude;
			if(maxdist > dist)
			if(i.IsVisible())
			if(i.type == eLoc.@base || i.type == eLoc.town)
			if(Player.CanAutoSailTo(i.area, i.party))
			{
				maxdist = (int)dist;
				res = i;
			}
		}
		
		return res;
	}


	/// <summary>
	/// The request is only queued while the map is inactive; when the map is already open, the call
	/// does nothing.
	/// </summary>
	public static void CenterOnLocationAfterOpen(Location l, bool showParticle)
	{
		if(!instance.gameObject.activeSelf)
		{
			instance.centerOnLocationAfterOpen = l;
			instance.centerOnLocationShowParticle = showParticle;
		}
	}
	/// <summary>
	/// Reads the position, waits one frame, then scrolls relative to this map's own transform
	/// position.
	/// </summary>
	protected IEnumerator CenterOnLocationAfterOpen2(Location l)
	{
		Vector3 pos = l.Pos();
		yield return null;
		scroll.ScrollTo(pos.x - transform.position.x, pos.y - transform.position.y);
	}
	/// <summary>
	/// Scrolls at once, relative to the scroll's transform rather than the map's.
	/// </summary>
	protected void CenterOnLocation(Location l)
	{
		Vector3 pos = l.Pos();
		scroll.ScrollTo(pos.x - scroll.transform.position.x, pos.y - scroll.transform.position.y);
	}

	/// <summary>
	/// The start target is the ship icon's world position, with the player offset applied only in
	/// open world. After one frame, a job location replaces that target when one is given.
	/// </summary>
	public virtual IEnumerator ScrollInit(Location l, Location jobLoc)
	{
		Vector3 pos = l.Pos();

		Vector3 offset = Vector3.zero;
		if(Player.openWorld)
			offset = OpenWorldGenerator.GetPlayerMapOffset();
		myShipIcon.parent = l.transform;
		myShipIcon.localPosition = new Vector3(0, 0, -0.2F);
		myShipIcon.localPosition -= offset / l.transform.localScale.x;
		myShipIcon.gameObject.SetActive(true);
		pos = myShipIcon.transform.position;
		
		yield return null;
		
		if(jobLoc)
			pos = jobLoc.Pos();
		scroll.ScrollTo(pos.x - transform.position.x, pos.y - transform.position.y);
	}
	
	public virtual void OnDisable()
	{
		// Backgrounds and cargo icons are children of the labels, so destroying the labels and
		// particles removes everything OnEnable spawned.
		foreach(GameObject g in particles)
			if(g)
				Destroy(g);
		particles = null;
		foreach(GameObject g in texts)
			if(g)
				Destroy(g);
		texts = null;
		
		if(textTreasureIsland)
			Destroy(textTreasureIsland);
		textTreasureIsland = null;
		
		Ship.SetImmune(false);
	}
	
	public virtual void StartOpenWorld()
	{
		// The time scale is restored first because the fade coroutine waits with WaitForSeconds,
		// which runs on scaled time.
		Time.timeScale = 1.0F;
		Player.StartOpenWorld();
		StartCoroutine(LoadSceneSeaFade());
	}
	
	public virtual void SetSail()
	{
		Time.timeScale = 1.0F;
		// Clears any earlier attack flag so a plain trip does not start as an attack.
		Player.attackTown = false;
		Player.StartTrip();
        StartCoroutine(LoadSceneSeaFade());
	}
	
	public virtual void AttackTown()
	{
		Time.timeScale = 1.0F;
		// Same path as SetSail, but marks the trip as a town attack.
		Player.attackTown = true;
		Player.StartTrip();
        StartCoroutine(LoadSceneSeaFade());
    }
	
	public virtual void SwitchToTown()
	{
		Time.timeScale = 1.0F;
		Player.SwitchToTown();
        StartCoroutine(LoadSceneSeaFade());
    }
	
	public virtual IEnumerator LoadSceneSeaFade()
	{
		// A second call made during a fade exits at once.
		if(busy)
            yield break;
		busy = true;
		
		if(closeButton)
			closeButton.SetActive(false);
		
		// A one-second fade-out with a hint text, then a wait of 0.99 seconds so the scene load
		// comes just before the fade ends.
		MUI_Fade.Out(1.0F);
		MUI_Fade.SetText(ShowHint.GetHintText(MUI_Fade.hint));
		
		yield return new WaitForSeconds(0.99F);
		
		if(closeButton)
			closeButton.SetActive(false);
		// The busy flag is cleared before the load, so a call made after this point can start a
		// new fade.
		busy = false;

		if(Player.canShowAdsInCurrentTrip)
		{
			DevConsole.Log("canShowAdsInCurrentTrip -> ShowTripFullScreen");
			GameAdsController.ShowTripFullScreen();			
		}

        Application.LoadLevel("sea");
	}
	
	/// <summary>
	/// Moves each live location under a hidden root and marks it DontDestroyOnLoad so it survives
	/// the next scene load. The root is created on the first live location and is not created again
	/// while it exists.
	/// </summary>
	public virtual void KeepLocationsForMultiSessionShop()
	{
		if(locations != null)
		for(int i = 0; i < locations.Length; i++)
		if(locations[i])
		{
			if(!groupLocationsForMultiShop)
			{
				groupLocationsForMultiShop = new GameObject("Locations from Map for multiplayer shop");
				DontDestroyOnLoad(groupLocationsForMultiShop);
				groupLocationsForMultiShop.SetActive(false);
			}
			locations[i].gameObject.transform.parent = groupLocationsForMultiShop.transform;
			DontDestroyOnLoad(locations[i].gameObject);
		}
	}
	
	/// <summary>
	/// After this, locations is null, so GetLocation returns null and GetLocationName returns an
	/// empty string until InitLocations runs again.
	/// </summary>
	public static void DestroyLocationsKeptForMultiplayerShop()
	{
		if(locations != null)
		{
			for(int i = 0; i < locations.Length; i++)
			if(locations[i])
			{
				Destroy(locations[i].gameObject);
			}
			locations = null;
		}
		if(groupLocationsForMultiShop)
		{
			Destroy(groupLocationsForMultiShop);
			groupLocationsForMultiShop = null;	
		}
	}
	
	public static void StartMulti()
	{
		Player.attackTown = false;
		Player.attackingEnemyBase = false;
		Player.StartMulti();
		// Player.StartMulti runs first, then the locations are kept for the multiplayer shop.
		instance.KeepLocationsForMultiSessionShop();
	}
	
	public static void OnLoadingMultiplayerLevel()
	{
		DestroyLocationsKeptForMultiplayerShop();
	}
	
	public static void BackFromMulti(eBackFromMulti result)
	{
		// Coming back from the session menu discards the kept locations. Any other result keeps
		// them again, but only when a map instance exists.
		if(result == eBackFromMulti.BackFromSessionMenu)
			DestroyLocationsKeptForMultiplayerShop();
		else
			if(instance)
				instance.KeepLocationsForMultiSessionShop();
	}
	
	public static void UpdateAfterAddedExtraBaseReward()
	{
		InitLocations();
	}

	public static void InitLocations()
	{
		// Returns at once when the initialized flag is set.
		if(instance.initialized)
			return;

		hiddenTownsCount = 0;
		
		// The map and all its parts are activated first because FindGameObjectsWithTag returns
		// only active objects.
		instance.gameObject.SetActive(true);
		for(int i = 0; i < instance.mapPart.Length; i++)
		{
			instance.mapPart[i].SetActive(true);
		}
		
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Location");
		List<Location> treasures = new	List<Location>();
		
		for(int i = 0; i < gameObjects.Length; i++)
		{
			Location l = (gameObjects[i].GetComponent(typeof(Location)) as Location);
			// Treasure islands are split off and their array entries are nulled, so only the other
			// locations are copied below.
			if(l.type == eLoc.treasureIsland)
			{
				if(treasureIslands == null)
				{
					// On the first build, islands are numbered in the order they are found and
					// then deactivated. For example, three islands get areas 1, 2 and 3.
					l.area = treasures.Count + 1;
					gameObjects[i].gameObject.SetActive(false);
				}
				
				treasures.Add(l);
				gameObjects[i] = null;
			}
		}
		if(treasureIslands == null)
			treasureIslands = treasures.ToArray();
		rememberTreasureIsland = null;
		
		// Every remaining non-null entry is a location, so the second loop fills each slot exactly
		// once.
		locations = new Location[gameObjects.Length - treasures.Count];
		
		int j = 0;
		for(int i = 0; i < gameObjects.Length; i++)
		{
			if(gameObjects[i])
			{
				locations[j] = gameObjects[i].GetComponent(typeof(Location)) as Location;
				
				//special
				if(Player.IsExtraBaseReward(locations[j].area))
				{
					// An extra-base reward area becomes a visible pirate5 base with random size
					// and no premium flag. Because its type is no longer town, it skips the party
					// update below.
					locations[j].type = eLoc.@base;
					locations[j].hiddenTown = false;
					locations[j].party = eParty.pirate5;
					locations[j].size = eLocSize.random;
					locations[j].premium = false;
					locations[j].hiddenTown = false;
				}
				
				// Counted after the conversion above, so converted bases never count as hidden.
				if(locations[j].hiddenTown)
					hiddenTownsCount++;

				//parties
				if(locations[j].type == eLoc.town)
					TownsParty.UpdateParty(locations[j]);

				if(Player.job.Has() && locations[j].area == Player.job.GetArea())
					Debug.Log("Loc job "+Player.job.GetArea());
				
				j++;
			}
		}
	}
	
	/// <summary>
	/// Returns the first location whose In(area) is true. Destroyed entries are skipped by Unity's
	/// null check.
	/// </summary>
	public static Location GetLocation(int area)
	{
		if(locations == null)
			return null;
		foreach(Location i in locations)
			if(i)
			if(i.In(area))
			return i;
		return null;
	}
	
	/// <summary>
	/// Same search as GetLocation, but returns the name, or an empty string when nothing matches.
	/// </summary>
	public static string GetLocationName(int area)
	{
		if(locations == null)
			return string.Empty;
		foreach(Location i in locations)
			if(i)
			if(i.In(area))
			return i.GetName();
		return string.Empty;
	}
	
	public static Vector3 GetLocationPos(int area)
	{
		return GetLocationPos(GetLocation(area));
	}
	
	/// <summary>
	/// Gives a position relative to the location of area 190, divided by the scroll scale so zoom
	/// does not change it. Returns zero when either location is missing.
	/// </summary>
	public static Vector3 GetLocationPos(Location loc1)
	{
		Location loc = GetLocation(190);
		if(loc1 && loc)
			return ((loc1.Pos() - loc.Pos()) / instance.scroll.transform.localScale.x);
		return Vector3.zero;
	}
	
	public static int GetDistanceInMiles(int area1, int area2)
	{
		Location l1 = GetLocation(area1);
		Location l2 = GetLocation(area2);
		return GetDistanceInMiles(l1, l2);
	}
	
	/// <summary>
	/// Truncates toward zero and returns 0 when either location is missing.
	/// </summary>
	public static int GetDistanceInMiles(Location loc1, Location loc2)
	{
		if(loc1 && loc2)
			return (int)((loc1.Pos() - loc2.Pos()).magnitude * instance.mileMul / instance.scroll.transform.localScale.x);
		return 0;
	}
	
	public static float GetDistanceInMilesFlt(Location loc1, Location loc2)
	{
		if(loc1 && loc2)
			return ((loc1.Pos() - loc2.Pos()).magnitude * instance.mileMul / instance.scroll.transform.localScale.x);
		return 0;
	}
	
	/// <summary>
	/// Compares against a world position, so the caller must pass pos2 in the same space as Pos().
	/// </summary>
	public static float GetDistanceInMilesFlt(Location loc1, Vector3 pos2)
	{
		if(loc1)
			return ((loc1.Pos() - pos2).magnitude * instance.mileMul / instance.scroll.transform.localScale.x);
		return 0;
	}

	public static int[] GetFreeMissionLocationAround(int area, int dist)
	{
		// The buffer is sized to the worst case, and the first count entries are copied out. When
		// nothing matches, null is returned instead of an empty array.
		int[] res = new int[locations.Length];
		int count = 0;
		foreach(Location location in locations)
			if(location.type == eLoc.mission)
			if(location.transform.parent.gameObject.activeSelf)			//filter by visibility
			if(!Player.HasMissionInArea(location.area))
			if(GetDistanceInMiles(area, location.area) < dist)
			{
				res[count] = location.area;
				count++;
			}
		if(count < 1)
			return null;
		int[] areas = new int[count];
		for(int i = 0; i < count; i++)
			areas[i] = res[i];
		return areas;
	}
	
	/// <summary>
	/// Same as GetFreeMissionLocationAround, but it also includes areas where the player already
	/// has a mission.
	/// </summary>
	public static int[] GetMissionLocationAround(int area, int dist)
	{
		int[] res = new int[locations.Length];
		int count = 0;
		foreach(Location location in locations)
			if(location.type == eLoc.mission)
			if(location.transform.parent.gameObject.activeSelf)			//filter by visibility
			if(GetDistanceInMiles(area, location.area) < dist)
			{
				res[count] = location.area;
				count++;
			}
		if(count < 1)
			return null;
		int[] areas = new int[count];
		for(int i = 0; i < count; i++)
			areas[i] = res[i];
		return areas;		
	}
	
	public static int GetJobTown(int area)
	{
		Location myLoc = GetLocation(Player.area);
		int[] res = new int[locations.Length];
		int[] res2 = new int[locations.Length];
		int nearCount = 0;
		int sailableCount = 0;
		// A candidate is a visible town that is not the given area, not hidden, not premium unless
		// premium towns are unlocked, and reachable by sailing. Near means under 500 miles from
		// the player's current location. If that location is missing, GetDistanceInMiles returns 0
		// and every candidate counts as near.
		foreach(Location location in locations)
		if(location.type == eLoc.town && location.transform.parent.gameObject.activeSelf && location.area != area && !location.hiddenTown && (!location.premium || Player.special.HasPremiumTowns()))
		{
			eParty p = location.party;
			if(Player.CanSailTo(location.area, location.party))
			{
				res2[sailableCount] = location.area;
				sailableCount++;
				if(GetDistanceInMiles(location, myLoc) < 500)
				{
					res[nearCount] = location.area;
					nearCount++;
				}
			}
		}
		// With no sailable town anywhere, 101 is returned.
		if(sailableCount < 1)
		{
			Debug.LogError("Town not found!!!!");
			return 101;
		}
		// A town within 500 miles is picked when there is one, else any sailable town. Indexing by
		// Player.day % count makes the choice the same for the whole day. For example, day 17 with
		// 5 candidates picks index 2.
		return nearCount > 0 ? res[Player.day % nearCount] : res2[Player.day % sailableCount];
	}
	
	/// <summary>
	/// Candidates are visible, non-hidden towns of a nation other than the player's home party,
	/// with the same premium rule as above. One is picked by day modulo the count, or -1 is
	/// returned when there are none.
	/// </summary>
	public static int GetJobAttackTown(int area)
	{
		Location myLoc = GetLocation(Player.area);
		int[] res = new int[locations.Length];
		int count = 0;
		foreach(Location location in locations)
		if(location.type == eLoc.town && location.transform.parent.gameObject.activeSelf && location.area != area && location.party != Player.homeParty && Party.IsNation(location.party) && !location.hiddenTown && (!location.premium || Player.special.HasPremiumTowns()))
		{
			res[count] = location.area;
			count++;
		}
		return count >= 1 ? res[Player.day % count] : -1;
	}
	
	/// <summary>
	/// Same as GetJobAttackTown, but the candidates are towns of the player's home party.
	/// </summary>
	public static int GetJobProtectTown(int area)
	{
		Location myLoc = GetLocation(Player.area);
		int[] res = new int[locations.Length];
		int count = 0;
		foreach(Location location in locations)
		if(location.type == eLoc.town && location.transform.parent.gameObject.activeSelf && location.area != area && location.party == Player.homeParty && !location.hiddenTown && (!location.premium || Player.special.HasPremiumTowns()))
		{
			res[count] = location.area;
			count++;
		}
		return count >= 1 ? res[Player.day % count] : -1;		
	}
	
	/// <summary>
	/// Mission areas strictly inside the circle whose diameter joins the two locations. For
	/// example, ends at (0,0) and (4,0) give centre (2,0) and radius 2, so a mission at (2,1.5) is
	/// included. Returns null if either end or every match is missing.
	/// </summary>
	public static int[] GetFreeMissionLocationBetween(int area1, int area2)
	{
		int[] res = new int[locations.Length];
		int count = 0;
		Location l1 = GetLocation(area1);
		if(!l1)
			return null;
		Location l2 = GetLocation(area2);
		if(!l2)
			return null;
		
		Vector3 center = (l1.Pos() + l2.Pos()) / 2;
		float radius = (l1.Pos() - l2.Pos()).magnitude / 2;
		
		foreach(Location location in locations)
			if(location.type == eLoc.mission)
			if(location.transform.parent.gameObject.activeSelf)			//filter by visibility
			if(!Player.HasMissionInArea(location.area))
			if((center - location.Pos()).magnitude < radius)
			{
				res[count] = location.area;
				count++;
			}
		if(count < 1)
			return null;
		int[] areas = new int[count];
		for(int i = 0; i < count; i++)
			areas[i] = res[i];
		return areas;
	}
	
	/// <summary>
	/// Refreshes the description by running the active location's Click again, so activeLocation
	/// must be set.
	/// </summary>
	public virtual void UpdateDescription()
	{
		activeLocation.Click();
	}
	
	/// <summary>
	/// Logs every area from 100 to 199 that has no location.
	/// </summary>
	public virtual void PrintFreeTowns()
	{
		int[] towns = new int[100];
		int num = 0;
		for(int i = 0; i < 100; i++)
			towns[i] = 0;
		num = 0;
		for(int i = 0; i < 100; i++)
		{
			bool finded = false;
			for(int j = 0; j < locations.Length; j++)
				if(locations[j].area == i + 100)
					finded = true;
			if(finded == false)
				towns[num++] = i + 100;
		}
		Debug.Log("free towns " + num);
		for(int i = 0; i < num; i++)
			Debug.Log(towns[i]);
	}

	public static void RememberRandomTreasureIslandBeforeEnterIsland()
	{
		// Stored so that later SelectRandomTreasureIsland calls can return it while locations is
		// null.
		rememberTreasureIsland = SelectRandomTreasureIsland();
	}
	
	public static PairTownTreasureIsland SelectRandomTreasureIsland()
	{
		return SelectRandomTreasureIsland(-1);
	}

	/// <summary>
	/// Candidates are visible, sailable towns and bases. nearTown is tried first when it is among
	/// them; the rest are tried in random order without repeats. Each town takes its nearest island
	/// within maxTreasureIslandDistToTown, and the first town that has one is returned. Returns
	/// null when no town qualifies.
	/// </summary>
	public static PairTownTreasureIsland SelectRandomTreasureIsland(int nearTown)
	{
		if(locations == null)
			return rememberTreasureIsland;
		
		List<Location> lst = new List<Location>();
		int lstNear = -1;
		foreach(Location l in locations)
		if(l.type == eLoc.town || l.type == eLoc.@base)
		if(l.transform.parent.gameObject.activeSelf)
		if(Player.CanSailTo(l.area, l.party))
		{
			lst.Add(l);
			if(nearTown == l.area)
				lstNear = lst.Count - 1;
		}
		
		Vector3 pmofft = Vector3.zero;
		if(Player.openWorld)
		{
			Location ml = GetLocation(Player.area);
			if(ml)
			{
				Vector3 voffs = OpenWorldGenerator.GetPlayerMapOffset();
				// Player position on the map: the location's position minus the open-world offset
				// scaled by the scroll, with z dropped so it compares with island positions.
				pmofft = ml.Pos() - voffs * GetScrollScale();
				pmofft.z = 0;
			}
		}
		
		// Each try removes its town, so the loop ends after at most one pass over the candidates.
		while(lst.Count > 0)
		{
			int n;
			if(lstNear >= 0)
			{
				n = lstNear;
				lstNear = -1;
			}
			else
				n = UnityEngine.Random.Range(0, lst.Count);
			Location l = lst[n];
			lst.RemoveAt(n);
			
			float minDist = maxTreasureIslandDistToTown;
			Location resIsland = null;
			float dist;
			foreach(Location isl in treasureIslands)
			{
				// In open world, a random pick with no nearTown skips islands within 50 miles of
				// the player.
				if(Player.openWorld)
				if(nearTown < 0)
				if(GetDistanceInMilesFlt(isl, pmofft) < 50)
					continue;
				dist = GetDistanceInMilesFlt(isl, l);
				if(dist < minDist)
				{
					minDist = dist;
					resIsland = isl;
				}
			}
			
			if(!resIsland)
				continue;
			
			PairTownTreasureIsland res = new PairTownTreasureIsland();
			res.townId = l.area;
			res.treasureIslandId = resIsland.area;
			return res;
		}
		
		return null;
	}
	
	/// <summary>
	/// Nearest island to the town with no distance cap, starting from a 1,000,000-mile bound.
	/// Returns null when the town is unknown or there are no islands.
	/// </summary>
	public static PairTownTreasureIsland SelectClosestTreasureIsland(int nearTown)
	{
		Location loc = GetLocation(nearTown);
		if(!loc)
			return null;
		float minDist = 1000000;
		Location resIsland = null;
		foreach(Location isl in treasureIslands)
		{
			float dist = GetDistanceInMilesFlt(isl, loc);
			if(dist < minDist)
			{
				minDist = dist;
				resIsland = isl;
			}
		}
		if(!resIsland)
			return null;
		PairTownTreasureIsland res = new PairTownTreasureIsland();
		res.townId = loc.area;
		res.treasureIslandId = resIsland.area;
		return res;
	}
	
	/// <summary>
	/// Returns 0 for an unknown island id. Otherwise it places the ship icon at the player's
	/// open-world position and measures the distance from it in miles.
	/// </summary>
	public static float GetPlayerDistanceInMilesToTreasureIsland(int tiId)
	{
		Location l = FindTreasureIslandById(tiId);
		if(!l)
			return 0;
		Location plLoc = GetLocation(Player.area);
		Vector3 offset = OpenWorldGenerator.GetPlayerMapOffset();
		instance.myShipIcon.parent = plLoc.transform;
		instance.myShipIcon.localPosition = new Vector3(0, 0, -0.2F);
		instance.myShipIcon.localPosition -= offset / plLoc.transform.localScale.x;
		instance.myShipIcon.gameObject.SetActive(true);
		Vector3 pmofft = instance.myShipIcon.position;
		pmofft.z = 0;
		return (l.Pos() - pmofft).magnitude * instance.mileMul / instance.scroll.transform.localScale.x;
	}

	public static Location FindTreasureIslandById(int islandId)
	{
		foreach(Location isl in treasureIslands)
		if(isl.area == islandId)
		{
			return isl;
		}			
		return null;
	}
	
	public static bool IsValidTreasureIsland(int islandId, int townId)
	{
		Location t = GetLocation(townId);
		Location i = FindTreasureIslandById(islandId);
		// A distance of exactly 150 miles is still valid.
		if(!t || !i || GetDistanceInMilesFlt(t, i) > maxTreasureIslandDistToTown)
			return false;
		return true;
	}
	
	/// <summary>
	/// Groups manifest ships of the player's party by port area. In open world, ships at the
	/// player's area are grouped under -1. The group for firstArea (the player's area, or -1 in
	/// open world) goes first and the others follow in ascending area order. Within a group, ships
	/// keep manifest order.
	/// </summary>
	public virtual void PrepareShipsList()
	{
		currentShipsList = new List<ShipsListPort>();
	
		int firstArea;
		if(Player.openWorld)
			firstArea = -1;
		else
			firstArea = Player.area;
		for(int i = 0; i < Player.manifest.Length; i++)
		{
			if(Player.manifest[i] == null || !Player.manifest[i].IsShip() || (Player.manifest[i].ship && Player.manifest[i].ship.party != Player.party))
				continue;

			int prtArea;
			if(Player.openWorld && Player.manifest[i].In(Player.area) && Player.manifest[i].ship)
				prtArea = -1;
			else
				prtArea = Player.manifest[i].area;
			
			int j;
			for(j = 0; j < currentShipsList.Count; j++)
				if(prtArea == currentShipsList[j].area)
					break;
			
			if(j >= currentShipsList.Count)
			{
				ShipsListPort sp = new ShipsListPort();
				sp.area = prtArea;
				
				// For example, with firstArea 105 and groups [105, 110], a new area 103 starts
				// searching at index 1, stops before 110, and gives [105, 103, 110].
				if(prtArea == firstArea)
					j = 0;
				else
				{
					if(currentShipsList.Count > 0 && currentShipsList[0].area == firstArea)
						j = 1;
					else
						j = 0;
					for(; j < currentShipsList.Count; j++)
						if(prtArea < currentShipsList[j].area)
							break;
				}
				
				currentShipsList.Insert(j, sp);
			}
			
			currentShipsList[j].ships.Add(Player.manifest[i]);
		}
	}
	
	/// <summary>
	/// Destroys the old rows and rebuilds them from hidden templates. Drawing starts at row
	/// shipsListFirstVisibleIndex and moves down one step per row. It stops when the next row would
	/// fall below anchorLowerLeft, and that cut-off is what enables the Next button.
	/// </summary>
	public virtual void FillShipsList()
	{
		PrepareShipsList();
		
		if(shipsListInitBkgTextSize < 0)
		{
			shipsListInitBkgTextSize = shipsListPortText.renderer.bounds.max.y - shipsListShipText.renderer.bounds.min.y;
			shipsListInitBkgPos = shipsListBkg.transform.localPosition;
			shipsListInitBkgScale = shipsListBkg.transform.localScale;
		}
		
		shipsListPortText.gameObject.SetActive(false);
		shipsListPortSwitchShow.SetActive(false);
		shipsListPortSwitchHide.SetActive(false);
		shipsListShipText.gameObject.SetActive(false);
		
		for(int i = 0; i < shipsListItems.Count; i++)
			Destroy(shipsListItems[i]);
		shipsListItems.Clear();

		// Row spacing is the y gap between the ship and port templates, added once for each drawn
		// row.
		float step = shipsListShipText.gameObject.transform.position.y - shipsListPortText.gameObject.transform.position.y;
		float shift = 0;
		GameObject firstobj = null;
		GameObject lastlobj = null;
		bool lastIsReached = false;

		int row = 0;
		for(int i = 0; i < currentShipsList.Count && !lastIsReached; i++)
		{
			bool showShipsFromThisPort = true;
			if(showShipsFromPort.ContainsKey(currentShipsList[i].area))
				showShipsFromThisPort = showShipsFromPort[currentShipsList[i].area];
			// row counts both port rows and ship rows, so shipsListFirstVisibleIndex scrolls by
			// rows, not by ports.
			if(row >= shipsListFirstVisibleIndex)
			{
				if(lastlobj)
				if(shipsListPortText.gameObject.transform.position.y + shift - lastlobj.renderer.bounds.size.y / 2 < anchorLowerLeft.transform.position.y)
				{
					lastIsReached = true;
					break;
				}
				
				//port
				Location l = null;
				// Area -1 and the independent-mission area have no location. Any other area
				// without a location skips its whole group, which then counts no rows.
				if(currentShipsList[i].area == -1)
					l = null;
				else if(currentShipsList[i].area == Player.areaShipOnIndependentMission)
					l = null;
				else
				{
					l = GetLocation(currentShipsList[i].area);
					if(!l)
						continue;
				}
				
				GameObject portText = Instantiate(shipsListPortText.gameObject, shipsListPortText.gameObject.transform.position + new Vector3(0, shift, 0), shipsListPortText.gameObject.transform.rotation) as GameObject;
				shipsListItems.Add(portText);
				if(l)
					(portText.GetComponent(typeof(TextMesh)) as TextMesh).text = l.lName;
				else
				if(currentShipsList[i].area == Player.areaShipOnIndependentMission)
					(portText.GetComponent(typeof(TextMesh)) as TextMesh).text = Trl.Get("tShipsListIndependentMission");
				else
					(portText.GetComponent(typeof(TextMesh)) as TextMesh).text = Trl.Get("tOpenWorld");
				portText.SetActive(true);
				portText.transform.parent = shipsListMain.transform;
				(portText.GetComponent(typeof(TextMesh)) as TextMesh).SendMessage("Calculate");
				// Port rows receive their group index. Ship rows receive group * 1000000 + ship,
				// which OnClickShipsListShip decodes.
				portText.SendMessage("MUI_SetParam", i);
				
				GameObject switchShow = Instantiate(shipsListPortSwitchShow.gameObject, shipsListPortSwitchShow.gameObject.transform.position + new Vector3(0, shift, 0), shipsListPortSwitchShow.gameObject.transform.rotation) as GameObject;
				shipsListItems.Add(switchShow);
				switchShow.SetActive(true);
				switchShow.transform.parent = shipsListMain.transform;
				switchShow.transform.localScale = shipsListPortSwitchShow.transform.localScale;
				switchShow.SendMessage("MUI_SetParam", i);
				// Exactly one of the two switches stays active: show when the group is collapsed,
				// hide when it is expanded.
				switchShow.SetActive(!showShipsFromThisPort);
				
				GameObject switchHide = Instantiate(shipsListPortSwitchHide.gameObject, shipsListPortSwitchHide.gameObject.transform.position + new Vector3(0, shift, 0), shipsListPortSwitchHide.gameObject.transform.rotation) as GameObject;
				shipsListItems.Add(switchHide);
				switchHide.SetActive(true);
				switchHide.transform.parent = shipsListMain.transform;
				switchHide.transform.localScale = shipsListPortSwitchHide.transform.localScale;
				switchHide.SendMessage("MUI_SetParam", i);
				switchHide.SetActive(showShipsFromThisPort);
				
				shift += step;
				
				if(firstobj == null)
					firstobj = portText;
				lastlobj = portText;
			}
			// Rows above the visible start are still counted, which is how scrolling skips them.
			row++;
			if(!showShipsFromThisPort)
				continue;
			
			for(int j = 0; j < currentShipsList[i].ships.Count; j++)
			{
				if(row >= shipsListFirstVisibleIndex)
				{
					if(lastlobj)
					if(shipsListPortText.gameObject.transform.position.y + shift - lastlobj.renderer.bounds.size.y / 2 < anchorLowerLeft.transform.position.y)
					{
						lastIsReached = true;
						break;
					}
					
					//ship
					GameObject shipText = Instantiate(shipsListShipText.gameObject, shipsListPortText.gameObject.transform.position + new Vector3(0, shift, 0), shipsListShipText.gameObject.transform.rotation) as GameObject;
					shipsListItems.Add(shipText);
					(shipText.GetComponent(typeof(TextMesh)) as TextMesh).text = ShipData.GetTypeName((int)currentShipsList[i].ships[j].typeID)+" - "+currentShipsList[i].ships[j].myName;
					shipText.SetActive(true);
					shipText.transform.parent = shipsListMain.transform;
					(shipText.GetComponent(typeof(TextMesh)) as TextMesh).SendMessage("Calculate");
					shipText.SendMessage("MUI_SetParam", i * 1000000 + j);
					shift += step;
					
					if(firstobj == null)
						firstobj = shipText;
					lastlobj = shipText;
				}
				row++;
			}
		}
		
		if(firstobj && lastlobj)
		{
			// The background grows by however much the drawn rows exceed the first-measured text
			// height, converted to local units through the grandparent's scale, and it never
			// shrinks below its initial scale. It is then moved down by half the growth so its top
			// edge stays in place.
			float tmp = shipsListInitBkgScale.y + Mathf.Max(firstobj.renderer.bounds.max.y - lastlobj.renderer.bounds.min.y - shipsListInitBkgTextSize, 0) / shipsListBkg.transform.parent.parent.localScale.y;
			Vector3 vsc = shipsListBkg.transform.localScale; vsc.y = tmp; shipsListBkg.transform.localScale = vsc;
			shipsListBkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
			
			tmp = shipsListInitBkgPos.y - (shipsListBkg.transform.localScale.y - shipsListInitBkgScale.y) / 2;
			Vector3 vpos = shipsListBkg.transform.localPosition; vpos.y = tmp; shipsListBkg.transform.localPosition = vpos;
		}
		else
		{
			shipsListBkg.transform.localScale = shipsListInitBkgScale;
			shipsListBkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
			shipsListBkg.transform.localPosition = shipsListInitBkgPos;
		}
		
		// Prev is shown once the list is scrolled, and Next only while rows are cut off.
		shipsListScrollPrev.SetActive(shipsListFirstVisibleIndex > 0);
		shipsListScrollNext.SetActive(lastIsReached);
	}
	
	public virtual void OnClickSwitchShowShipsList()
	{
		shipsListMain.SetActive(!shipsListMain.activeSelf);
		if(shipsListMain.activeSelf)
			FillShipsList();
	}

	public virtual void StepScrollShipsList()
	{
		float scrollAdd = 0;
		
		// On a new press, the hit test runs once. If the press started on the list background, map
		// scrolling is disabled and the vertical drag scrolls the list. Releasing restores map
		// scrolling.
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || MUI_Input.drag)
		{
			if(!shipsListDragChecked)
			{
				shipsListDragChecked = true;
				if(MUI_Input.GetCamera())
				if(shipsListBkg.renderer.bounds.IntersectRay(MUI_Input.GetCamera().ScreenPointToRay(MUI_Input.dragStart)))
				{
					shipsListDragging = true;
					scroll.DisableScroll(true);
				}
			}
		}
		else
		{
			if(shipsListDragging)
				scroll.DisableScroll(false);
			shipsListDragChecked = false;
			shipsListDragging = false;
		}
			
		if(MUI_Input.drag && shipsListDragging)
			scrollAdd = MUI_Input.vDrag.y;
		
		BoolRef br = new BoolRef();
		br.val = false;
		// A held button repeats after 0.2 seconds. Its value replaces any drag value from this
		// frame, and Next wins over Prev.
		shipsListScrollPrev.SendMessage("IsDown", br, SendMessageOptions.DontRequireReceiver);
		if(br.val)
		{
			if(shipsListScrollUpPressTime == 0)
				shipsListScrollUpPressTime = Time.time;
			if(Time.time - shipsListScrollUpPressTime > 0.2F)
				scrollAdd = -shipsListScrollButtonsSpeed * Time.deltaTime * 15;
		}
		else
			shipsListScrollUpPressTime = 0;
		
		br.val = false;
		shipsListScrollNext.SendMessage("IsDown", br, SendMessageOptions.DontRequireReceiver);
		if(br.val)
		{
			if(shipsListScrollDownPressTime == 0)
				shipsListScrollDownPressTime = Time.time;
			if(Time.time - shipsListScrollDownPressTime > 0.2F)
				scrollAdd = shipsListScrollButtonsSpeed * Time.deltaTime * 15;
		}
		else
			shipsListScrollDownPressTime = 0;
		
		if(scrollAdd == 0)
			shipsListScrollSum = 0;
		else
		{
			float s = 1;
			if(shipsListScaleScrollSpeed)
				s = 1 / MUI_data.scale;
			// The sum is normalised by screen height and optionally by the UI scale. For example,
			// button speed 10 at 60 fps adds 2.5 per frame, which becomes 0.0125 after multiplying
			// by 5 and dividing by a 1000-pixel height.
			shipsListScrollSum += scrollAdd * s * shipsListScrollSpeed / Screen.height;
			if(Mathf.Abs(shipsListScrollSum) > shipsListInitBkgTextSize / 2)
			{
				if(MUI_Input.MUIObject)			// 'onMouseDown' after scrolling is not called, so it calls 'onMouseUp' if mouse press is pressed while scrolling
				{
					for(int j = 0; j < shipsListItems.Count; j++)
						if(MUI_Input.MUIObject == shipsListItems[j].gameObject)
						{
							MUI_Input.MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
							MUI_Input.MUIObject = null;
							break;
						}
				}
				
				// A negative sum scrolls up, and the half-row is added back so any leftover
				// carries into the next frame.
				if(shipsListScrollSum < 0)
				{
					shipsListScrollSum += shipsListInitBkgTextSize / 2;
					OnClickShipsListPrev();
				}
				else
				{
					shipsListScrollSum -= shipsListInitBkgTextSize / 2;
					OnClickShipsListNext();
				}
			}
		}
	}
	
	/// <summary>
	/// Stops at the top row.
	/// </summary>
	public virtual void OnClickShipsListPrev()
	{
		if(shipsListFirstVisibleIndex > 0)
		{
			shipsListFirstVisibleIndex--;
			FillShipsList();
		}
	}
	
	public virtual void OnClickShipsListNext()
	{
		// Moves down only while rows are cut off, so the list cannot scroll past its end.
		if(shipsListScrollNext.activeSelf)
		{
			shipsListFirstVisibleIndex++;
			FillShipsList();
		}
	}
	
	/// <summary>
	/// Flips the group's expand flag and rebuilds the list. When collapsing leaves a scrolled list
	/// with no cut-off rows, the view steps up one row at a time until rows are cut off again or
	/// the top is reached. It then steps back down one row so the list ends flush at the bottom.
	/// </summary>
	public virtual void OnClickShipsListSwitchShowPortShips(int idx)
	{
		if(idx < 0 || idx >= currentShipsList.Count)
			return;
		bool showShipsFromThisPort = true;
		if(showShipsFromPort.ContainsKey(currentShipsList[idx].area))
			showShipsFromThisPort = showShipsFromPort[currentShipsList[idx].area];
		showShipsFromThisPort = !showShipsFromThisPort;
		showShipsFromPort[currentShipsList[idx].area] = showShipsFromThisPort;
		FillShipsList();
		if(!showShipsFromThisPort && shipsListFirstVisibleIndex > 0 && !shipsListScrollNext.activeSelf)
		{
			for(; shipsListFirstVisibleIndex > 0 && !shipsListScrollNext.activeSelf; FillShipsList())
				shipsListFirstVisibleIndex--;
			if(shipsListScrollNext.activeSelf)
			{
				shipsListFirstVisibleIndex++;
				FillShipsList();
			}
		}
	}
	
	public virtual void OnClickShipsListPort(int idx)
	{
		OnClickShipsListSwitchShowPortShips(idx);
		//Toggle ships from this port
	}
	
	public virtual void OnClickShipsListShip(int idx)
	{
		// For example, 2000005 decodes to group 2, ship 5.
		int pidx = idx / 1000000;
		int sidx = idx % 1000000;
		if(pidx < 0 || pidx >= currentShipsList.Count || sidx < 0 || sidx >= currentShipsList[pidx].ships.Count)
			return;
		// A ship on an independent mission opens its description. Ships at sea (area -1) scroll to
		// the ship icon, and other ships centre on their port; in both of those cases the zoom is
		// then reset to the starting scale.
		if(currentShipsList[pidx].area == Player.areaShipOnIndependentMission)
		{
			ShowShipOnIndependentMissionDescription(currentShipsList[pidx].ships[sidx]);
		}
		else
		{
			if(currentShipsList[pidx].area == -1)	//ship on sea
			{
				if(myShipIcon)
				{
					Vector3 vector = myShipIcon.transform.position;
					scroll.ScrollTo(vector.x - scroll.transform.position.x, vector.y - scroll.transform.position.y);
				}
			}
			else
			{
				Location l = GetLocation(currentShipsList[pidx].area);
				if(!l)
					return;
				CenterOnLocation(l);
			}
			
			scroll.gameObject.SendMessage("SetZoom", defaultScrollScale.x);
		}
	}
	
	public virtual void ShowShipOnIndependentMissionDescription(Manifest m)
	{
		// Does nothing when no independent-mission record matches the ship's uid.
		IndependentMissionShip imship = Player.FindShipOnIndependentMissionFromUID(m.uid);
		if(imship == null)
			return;
		currentIndependentMissionShipUID = imship.shipUID;

		descriptionWindow.SetActive(true);
		for(int n = 0; n < hideDescriptionItems.Length; n++)
		{
			hideDescriptionItems[n].SetActive(false);
		}

		string str = string.Empty;
		string research = string.Empty;

		// The text key depends on the mission type; any other type leaves the key empty. The
		// arguments are the two weekly earnings figures, the days since the start, and the total
		// gold.
		if(imship.missionType == eIndependentMissionType.safeTrade)
			research = "tPerformingIndependentMissionSafeTradeDescr";
		else if(imship.missionType == eIndependentMissionType.riskyTrade)
			research = "tPerformingIndependentMissionRiskyTradeDescr";
		else if(imship.missionType == eIndependentMissionType.piracy)
			research = "tPerformingIndependentMissionPiracyDescr";
		str = Trl.GetFormat(research, Player.GetIndependentMissionEarningsWeekly(m, imship.missionType, false).ToString(), Player.GetIndependentMissionEarningsWeekly(m, imship.missionType, true).ToString(), (Player.day - imship.startDay).ToString(), imship.totalEarningsGold.ToString());
		
		// The return line shows at least one day left, even on the return day or later.
		if(imship.returnDay > 0)
			str += "\n\n" + Trl.GetFormat("tReturningFromIndependentMissionInfo", GetLocation(Player.GetReturnFromIndependentMissionArea(imship)).lName, Mathf.Max(imship.returnDay - Player.day, 1).ToString());
		
		if(buttonStart)
			buttonStart.SetActive(false);
		if(buttonSwitchToTown)
			buttonSwitchToTown.SetActive(false);
		if(buttonAttackTown)
			buttonAttackTown.SetActive(false);
		if(buttonNoAttackTown)
			buttonNoAttackTown.SetActive(false);
		if(checkboxSailOptimal)
			checkboxSailOptimal.SetActive(false);
		if(buttonNoMapPort)
			buttonNoMapPort.SetActive(false);
		if(buttonSelectTownAsNewBase)
			buttonSelectTownAsNewBase.SetActive(false);
		
		// The return button is shown only in a base or town, and only when no return is already
		// scheduled.
		if(buttonReturnFromIndependentMission)
			buttonReturnFromIndependentMission.SetActive(Player.IsInBaseOrTown() && imship.returnDay == 0);
		
		if(locationName)
			(locationName.GetComponent(typeof(TextMesh)) as TextMesh).text = ShipData.GetTypeName((int)m.typeID)+" - "+m.myName;
		if(locationDescr)
			locationDescr.SendMessage("PrepareText", str);
	}
	
	public virtual void ReturnShipFromIndependentMission()
	{
		// Uses the UID stored by ShowShipOnIndependentMissionDescription.
		Player.ReturnShipFromIndependentMission(currentIndependentMissionShipUID);
	}
	
	public virtual void SelectTownAsNewBase()
	{
		// Passes the active location's area as the chosen base, then clicks the close button to
		// leave the map.
		SideQuestsManager.OnSelectedExtraBaseAsReward(activeLocation.area);
		closeButton.SendMessage("Click");
	}
	
	public virtual void Main() {}
}
