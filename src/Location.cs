/*
 * Represents one selectable point on the world map (a town, base, mission, multiplayer spot or
 * treasure island), keyed by its area number. On enable it checks that the area number fits its
 * type, loads the shared icon materials once, resolves its mission and uses Player, job and
 * side-quest state to decide whether to show itself; Show then picks the icon material. A click
 * runs PrepareDescription to build the info text, then sets the map panel buttons and registers
 * this location as the next destination. StartMission instantiates the area prefab for the chosen
 * place.
 */
using UnityEngine;

[System.Serializable]
public class Location : MonoBehaviour
{
	public string lName = "Town";
	/// <summary>
	/// Rebuilt by PrepareDescription on every click and sent to the map's description panel by
	/// Click.
	/// </summary>
	private string description = string.Empty;
	public eLoc type;
	public eParty party;
	/// <summary>
	/// Left as random, it is resolved once in Awake from the area number.
	/// </summary>
	public eLocSize size = eLocSize.random;
	public int area;
	public bool premium;
	public bool hiddenTown;
	public eTask minTask;
	
	
	
	/// <summary>
	/// Keeps the owner assigned in the scene or by ChangeTownParty, so RestoreOriginalParty can
	/// undo a conquest display that overwrote party with the player.
	/// </summary>
	private eParty originalParty;
	
	
	
	/// <summary>
	/// Set by OnEnable and PrepareDescription; Show reads it to choose a mission icon, so it must
	/// be resolved before Show runs.
	/// </summary>
	private Mission mission;
	
	
	/// <summary>
	/// Shared by every Location and filled once by InitIconMaterial on the first OnEnable that
	/// finds it null; Show indexes it directly.
	/// </summary>
	[System.NonSerialized]
	static public Material[] icon;
	
	/// <summary>
	/// Written by PrepareDescription and read by Click to toggle the sail-optimal checkbox.
	/// </summary>
	private bool showOptimal;
	private bool noGo;
	
	
	public virtual void Awake()
	{
		originalParty = party;
		
		// Hidden towns are always small. Otherwise the area's parity alternates the size: area 7
		// gives enum value 2 and area 8 gives value 1.
		if ( size == eLocSize.random )
		{
			if ( hiddenTown )
				size = eLocSize.small;
			else
				size = (eLocSize) (1 + area % 2);
		}
	}
	
	public virtual void ChangeTownParty( eParty p )
	{
		// The new owner is stored even when a conquered town keeps showing the player, so a later
		// restore returns to it.
		originalParty = p;
		if ( Player.IsTownConquered( area ) )
			party = eParty.player;
		else
			party = p;
	}
	
	public virtual void RestoreOriginalParty()
	{
		party = originalParty;
	} 
	
	public virtual void OnEnable()
	{	
		if ( type == eLoc.treasureIsland )
			return;

		// Consistency check only: areas below 100 are expected to be bases, and areas 100–199
		// towns unless they are extra base rewards. Mismatches are logged, not corrected.
		if ( type != eLoc.@base && area < 100 )
			Debug.LogError( area + " Location is type " + type + "  " + transform.position );
		
		if ( type != eLoc.town && area < 200 && area >= 100 && !Player.IsExtraBaseReward( area ) )
			Debug.LogError( area + " Location is type " + type + "  " + transform.position );
		
	
		if ( icon == null )
			InitIconMaterial();
		
		if ( type == eLoc.town )
		{
			 if ( Player.IsTownConquered( area ) )
				 party = eParty.player;
		}
		
		// Cleared first so a location that is no longer a mission cannot keep an old mission for
		// Show.
		mission = null;
		if ( type == eLoc.mission )
		{			
			// A job already on a mission here uses the player's temporary mission copy rather than
			// the area's listed mission.
			if ( Player.job.Has() && Player.job.IsJobOnMission() && area == Player.job.GetArea() )
				mission = Player.tmpMission;
			else
				mission = Player.GetMissionMission( area );
		}
		
		// The checks run in order and the first match wins. While the player is picking an extra
		// base, only premium towns appear, whatever their other state.
		if ( SideQuestsManager.IsSelectingExtraBaseAsReward() )
		{
			if ( ( type == eLoc.town && premium ) )
				Show();
			else
				Hide();
		}
		else if ( hiddenTown && !Player.IsTownUncovered( area ) )
		{	
			Hide();
		}
		else if ( type == eLoc.mission && Player.job.Has() && Player.job.GetJobType() == eJob.escort )
		{			
			Hide();
		}
		else if ( type == eLoc.mission && Player.job.Has() && ( Player.job.IsJobOnMission() || Player.job.GetJobType() == eJob.sideQuest ) )
		{
			// With an active mission-type or side-quest job, only the job's own area shows, and
			// not even that while the active quest is a find-treasure mission.
			if ( area == Player.job.GetArea() && !SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure() )
				Show();
			else
				Hide();
		}
		else if ( type == eLoc.mission && mission != null ||
			type == eLoc.town && Player.task >= (int) minTask && ( !premium || Player.special.HasPremiumTowns() ) ||
			type == eLoc.@base && !Player.IsAreaBanned( area ) ||
			type == eLoc.multiplayer ) 
		{
			// The default rule: missions need a resolved mission, towns need enough task progress
			// (and premium access if premium), bases must not be banned, and multiplayer spots
			// always show.
			Show();
		}
		else 
			Hide();
		
		
		// Mission icons are drawn slightly larger (0.3) than all other markers (0.25).
		float scalef = 0.25f;
		if ( type == eLoc.mission )
			scalef = 0.3f;
		
		transform.localScale= new Vector3( scalef, scalef, scalef );
	}
	
	public virtual eParty GetParty()
	{
		// Locations past the player's highest base area report their own party; anything at or
		// below it, or granted as an extra base, counts as the player's.
		if ( Player.maxBaseArea < area && !Player.IsExtraBaseReward( area ) )
			return party;
		
		return eParty.player;
	}
	
	public virtual eCargo GetExpensiveCargo()
	{
		int cc;
		// At the player's current area the stored cargo is used, so the displayed market matches
		// the port.
		if ( area == Player.area )
			cc = (int) Player.expensiveCargo;
		else
		{
			// Other areas derive a cargo from area and day. For example, area 5 on day 2 gives d =
			// 7, which is odd, so oil. On day 3 it gives d = 8, then 8 / (2 + 5 % 4) = 2, so the
			// cargo is firstPriceChangeCargo + 2 % numPriceChangeCargo.
			int d = area + Player.day;
			if ( d % 2 == 1 )
			{
				cc = (int) eCargo.oil;
			}
			else
			{
				d = d / (2+area % 4);
				
				cc = (int) Cargo.firstPriceChangeCargo + d % Cargo.numPriceChangeCargo;
			}
		}

		return (eCargo) cc;
	}
	
	public virtual eCargo GetCheapCargo()
	{
		eCargo c;
		if ( area == Player.area )
		{
			c = Player.cheapCargo;
		}
		else
		{
			// For example, area 4 on day 1 gives d = 13, which is odd, so d = 6 and the cargo is
			// firstPriceChangeCargo + 6 % numPriceChangeCargo. An even d gives eCargo.num, which
			// PrepareDescription treats as no cheap ware.
			int d = area * 3 + Player.day;
			if ( d % 2 == 0 )
			{
				c = eCargo.num;
			}
			else
			{
				d = d / 2;
				
				eCargo ec = (eCargo) ( (int) Cargo.firstPriceChangeCargo + d % Cargo.numPriceChangeCargo );
				// A cargo that the current event makes expensive is never also listed as cheap.
				if ( Cargo.GetEventExpensiveCargo() == ec )
					ec = eCargo.num;
				
				c = ec;
			}
		}
		
		return c;
		
	}
	
	public virtual void InitIconMaterial()
	{
		// The indices are fixed by position: 0–7 and 11 are mission icons, 8–10 base icons and
		// 12–25 town icons by party. Show relies on this layout.
		icon = new Material[ 26 ];
		
		icon[ 0 ] = Resources.Load( "Area/UI_mapicon_mission_cargo" ) as Material;
		icon[ 1 ] = Resources.Load( "Area/UI_mapicon_mission" ) as Material;
		icon[ 2 ] = Resources.Load( "Area/UI_mapicon_mission_fight" ) as Material;
		icon[ 3 ] = Resources.Load( "Area/UI_mapicon_mission_convoy" ) as Material;
		icon[ 4 ] = Resources.Load( "Area/UI_mapicon_mission_smuggler" ) as Material;
		icon[ 5 ] = Resources.Load( "Area/UI_mapicon_mission_help" ) as Material;
		icon[ 6 ] = Resources.Load( "Area/UI_mapicon_mission_pirates" ) as Material;
		icon[ 7 ] = Resources.Load( "Area/UI_mapicon_mission_taxship" ) as Material;

		icon[ 8 ] = Resources.Load( "Area/UI_mapicon_base" ) as Material;
		icon[ 9 ] = Resources.Load( "Area/UI_mapicon_wic" ) as Material;
		icon[ 10 ] = Resources.Load( "Area/UI_mapicon_base_attack" ) as Material;
		icon[ 11 ] = Resources.Load( "Area/UI_mapicon_mission_slave" ) as Material;

		icon[ 12 ] = Resources.Load( "Area/UI_mapicon_town_player" ) as Material;
		icon[ 13 ] = Resources.Load( "Area/UI_mapicon_town_british" ) as Material;
		icon[ 14 ] = Resources.Load( "Area/UI_mapicon_town_spanish" ) as Material;
		icon[ 15 ] = Resources.Load( "Area/UI_mapicon_town_french" ) as Material;
		icon[ 16 ] = Resources.Load( "Area/UI_mapicon_town_danish" ) as Material;
		icon[ 17 ] = Resources.Load( "Area/UI_mapicon_town_dutch" ) as Material;
		icon[ 18 ] = Resources.Load( "Area/UI_mapicon_town_portugal" ) as Material;
		icon[ 19 ] = Resources.Load( "Area/UI_mapicon_town_usa" ) as Material;
		icon[ 20 ] = Resources.Load( "Area/UI_mapicon_town_haiti" ) as Material;
		icon[ 21 ] = Resources.Load( "Area/UI_mapicon_town_venezuela" ) as Material;
		icon[ 22 ] = Resources.Load( "Area/UI_mapicon_town_colombia" ) as Material;
		icon[ 23 ] = Resources.Load( "Area/UI_mapicon_town_mexico" ) as Material;
		icon[ 24 ] = Resources.Load( "Area/UI_mapicon_town_panama" ) as Material;
		icon[ 25 ] = Resources.Load( "Area/UI_mapicon_town_dominican" ) as Material;
	}
	
	public virtual void Hide()
	{
		// Disabling the collider as well as the renderer keeps hidden markers from receiving
		// clicks.
		renderer.enabled = false;
		((BoxCollider) GetComponent( typeof( BoxCollider ) )).enabled = false;
	}
	
	public virtual bool IsVisible()
	{
		return renderer.enabled;
	}
	
	public virtual void Show()
	{
		renderer.enabled = true;
		((BoxCollider) GetComponent( typeof( BoxCollider ) )).enabled = true;
		
		if (type == eLoc.mission) {
			if (mission != null) {
				// Two mission types share icon 5. Side quests and any unlisted type use icon 2.
				if (mission.type == eMission.cargo)
					renderer.material = icon [0];
				else if (mission.type == eMission.helpMerchant)
					renderer.material = icon [5];
				else if (mission.type == eMission.killPirates)
					renderer.material = icon [6];
				else if (mission.type == eMission.taxShip)
					renderer.material = icon [7];
				else if (mission.type == eMission.intercept)
					renderer.material = icon [1];
				else if (mission.type == eMission.slaveShip)
					renderer.material = icon [11];
				else if (mission.type == eMission.smuggler)
					renderer.material = icon [4];
				else if (mission.type == eMission.convoy)
					renderer.material = icon [3];
				else if (mission.type == eMission.captureShip)
					renderer.material = icon [5];
				else if (mission.type == eMission.sideQuest)
					renderer.material = icon [2];
				else
					renderer.material = icon [2];
			}
		} 
		else if (type == eLoc.town) {
			// The town icon is offset from 12 by the party's numeric enum value; smugglers reuse
			// mission icon 4 instead.
			int mi = 12;
			if (party == eParty.smugglers)
				mi = 4;
			else
				mi += (int)party;
			renderer.material = icon [mi];
		}
		else if (type == eLoc.@base) {
			// A base under siege takes precedence and shows icon 10. Owned or extra-reward bases
			// show icon 8. Other bases use icon 10 below area 12 and icon 9 from there on.
			if ( area == Player.special.GetBaseUnderSiege() )
				renderer.material = icon[ 10 ];
			else if ( area <= Player.maxBaseArea || Player.IsExtraBaseReward( area ) )
				renderer.material = icon [ 8 ];
			else 
			{
				if ( area < 12 )
					renderer.material = icon[ 10 ];		// pirate attack
				else
					renderer.material = icon [ 9 ];
			}
		}
	}
	
	public virtual bool In( int a )
	{
		return a == area;
	}
	
	public virtual Vector3 Pos()
	{
		// The map position is returned with z forced to 0.
		Vector3 p = transform.position;
		p.z = 0;
		return p;
	}
	
	
	public virtual string GetName()
	{
		string n;
		// Area 267 always uses a translated name. Mission locations refresh lName from the
		// generator on each call.
		if (area == 267)
			n = Trl.Get ("tFirstIslandName");
		else {
			if (type == eLoc.mission)
				lName = LocationNameGenerator.Get (area);
			n = lName;
		}
		return n;
	}
	
	
	
	public virtual void PrepareDescription()
	{
		// Only a trip arriving at night offers the sail-optimal checkbox.
		showOptimal = false;
		// Extra-base selection shows only the port line and the ship list, with no distance,
		// travel time or reputation.
		if ( SideQuestsManager.IsSelectingExtraBaseAsReward() )
		{
			description = string.Empty;
			int s = (int) size;
			if (Trl.Has ("tPort_" + party))
				description += Trl.Get ("tPort_" + party) + ", " + Trl.Get ("tTownSize" + s) + "\n";
			
			Manifest[] ships = Player.GetShipsManifestsInArea( area );
			if ( ships == null || ships.Length < 1)
				return;
			description += "\n\n\n" + Trl.Get("tShips") + ": " + ships.Length;
			
			for ( int i = 0; i < ships.Length; i++ )
				description += "\n" + ShipData.GetTypeName( ships[ i ].typeID ) + " - " + ships[ i ].myName;
			
			
			return;
		}
		
		
		
		if (type == eLoc.mission) {
			lName = GetName();
			
			if ( Player.job.Has() && Player.job.IsJobOnMission() && area == Player.job.GetArea() )
				mission = Player.tmpMission;
			else
				mission = Player.GetMissionMission (area);
			
			// Without a mission the marker is hidden and the method returns early, skipping
			// distance and ships.
			if (mission == null) {
				Debug.LogError ("No mission for area");
				Hide ();
				return;
			}

			description = mission.GetDescription();
			
		} else {
			description = string.Empty;
			if (type == eLoc.town) {
                           
				// Side effect: clicking a town records its party as the next location's party on
				// Player.
				Player.nextLocationParty = party;

				int s = (int) size;




				if (Trl.Has ("tPort_" + party))
					description += Trl.Get ("tPort_" + party) + ", " + Trl.Get ("tTownSize" + s) + "\n";
				
				if ( hiddenTown )
					description += Trl.Get( "tHiddenPort" ) + "\n";
				
				if ( GetExpensiveCargo() != eCargo.num )
					description += "\n" + Trl.Get( "tExpensiveWare" ) + "  " + Cargo.GetName( GetExpensiveCargo() );
				
				if ( GetCheapCargo() != eCargo.num )
					description += "\n" + Trl.Get( "tCheapWare" ) + "  " + Cargo.GetName( GetCheapCargo() );
				
				if ( !hiddenTown )
				{
				if (party != eParty.player)
					description += "\n\n" + Trl.Get ("tReputation") + ": " + Reputation.GetText (party);
				
				// The town fee is shown only for a foreign port other than the current one, and
				// only when reputation there is above the smuggler level.
				if ( party != eParty.player )
				if ( area != Player.area )
				if ( Player.GetReputation( party ) > Reputation.smuggler )
				{
					int fee = Player.GetTownFeeForCurrentFleet( party );
					
					if ( fee > 0 )
					{
					
					if ( fee == 1 )
						description += ":  1 " + Trl.Get( "tcoin" );
					else if ( fee < 5 )
						description += ":  " + fee + " " + Trl.Get( "tcoins24" );	// 2..4
					else
						description += ":  " + fee + " " + Trl.Get( "tcoins" );
					}
				}
				}
			}
			
			if ( type == eLoc.@base )
			{
			if ( Player.IsExtraBaseReward( area ) )
			{
				if ( area == Player.special.GetBaseUnderSiege() )
					description += "\n" + Trl.Get( "tYourBaseUnderSiege" );
				else
				{
					string underBase = Trl.Get( "tYourBase" );
					// Keeps the text of tYourBase from its first newline onward and replaces the
					// line before it with the extra-reward heading. With no newline, the plain
					// text is used.
					int pos = underBase.IndexOf( "\n" );
					if ( pos >= 0 )
						underBase = Trl.Get( "tMissionBase_ExtraReward" ) + underBase.Substring( pos );
					
					description += "\n" + underBase;
				}
			}
			else if ( area > Player.maxBaseArea )
				description += "\n" +  Trl.Get( "tMissionBase_" + area );
			else if ( area == Player.special.GetBaseUnderSiege() )
				description += "\n" + Trl.Get( "tYourBaseUnderSiege" );
			else
				description += "\n" + Trl.Get( "tYourBase" );
			}
		}

		description += "\n";

		int dist = Map.GetDistanceInMiles (Player.area, area);
		if (dist > 0) {
			description += "\n" + Trl.Get ("tDistance") + ":  " + dist + " " + Trl.Get ("tMiles");
			int h = Player.TripHours (dist);

			// The arrival hour wraps on a 24-hour day. Leaving at hour 20 on a 7-hour trip arrives
			// at hp = 3, which falls in the night window (before 5 or after 22), so showOptimal is
			// set.
			int hp = (Player.hour + h) % 24;
			if ( hp < 5 || hp > 22 )
				showOptimal = true;
			else
				showOptimal = false;

			// With sail-at-night checked, the hours are padded to about hour 9 of the arrival day.
			// For example, hp = 3 adds 9 - 3 = 6 hours, and hp = 23 adds 9 + 24 - 23 = 10.
			if ( MUI_data.Get( eCheck.sailAtNight ) )
			{	// lower travel days
				if ( hp < 5 )
					h = h + 9 - hp;
				else if ( hp > 22 )
					h = h + 9 + 24 - hp;
			}

			// One experience point per 40 miles plus one, capped at 8. 100 miles gives 3, and 400
			// or more gives 8.
			int ex = Mathf.Min( 8, 1 + dist / 40 );


						
			// For example, 30 hours splits into 1 day and 6 hours. The hour word then depends on
			// the remainder: above 4, 2–4, or exactly 1.
			int days = h / 24;
			h %= 24;

			if (days > 0) {
				if (days == 1)
					description += "\n" + Trl.Get ("tTravelTime") + ":  " + days + " " + Trl.Get ("tday");
				else
					description += "\n" + Trl.Get ("tTravelTime") + ":  " + days + " " + Trl.Get ("tDays");


				if (h > 4)
					description += " " + h + " " + Trl.Get ("tHours");
				else if (h > 1)
					description += " " + h + " " + Trl.Get ("tHours24");
				else if (h > 0)
					description += " 1 " + Trl.Get ("tHour");


			} else {
				if (h > 4)
					description += "\n" + Trl.Get ("tTravelTime") + ":  " + h + " " + Trl.Get ("tHours");
				else if (h > 1)
					description += "\n" + Trl.Get ("tTravelTime") + ":  " + h + " " + Trl.Get ("tHours24");
				else if (h > 0)
					description += "\n" + Trl.Get ("tTravelTime") + ":  " + h + " " + Trl.Get ("tHour");
			}
			
			description += "\n" + Trl.Get ("tExperience") + ": +" + ex;
		}
		
		
		
		// Towns and bases end with a list of the player's ships in that area; an empty or null
		// list leaves it off.
		if (type == eLoc.town || type == eLoc.@base) {
			Manifest[] ships = Player.GetShipsManifestsInArea( area );
			
			if ( ships == null || ships.Length < 1)
				return;
			description += "\n\n\n" + Trl.Get("tShips") + ": " + ships.Length;
			
			for ( int i = 0; i < ships.Length; i++ )
				description += "\n" + ShipData.GetTypeName( ships[ i ].typeID ) + " - " + ships[ i ].myName;
		}
		
	}
	
	
	public virtual void Click()
	{		
		// The active location is set and the description built before any UI is touched, because
		// the panel reads description, lName and showOptimal.
		Map.activeLocation = this;
		
		PrepareDescription();

		Map.instance.locationDescr.SendMessage( "PrepareText", description );
		((TextMesh) Map.instance.locationName.GetComponent( typeof( TextMesh ) )).text = lName;
		
		Map.instance.checkboxSailOptimal.SetActive( showOptimal );
		
		if ( SideQuestsManager.IsSelectingExtraBaseAsReward() )
		{
			Map.instance.checkboxSailOptimal.SetActive( false );
			Map.instance.buttonSwitchToTown.SetActive( false );
			Map.instance.buttonAttackTown.SetActive( false );
			Map.instance.buttonNoAttackTown.SetActive( false );
			Map.instance.buttonSelectTownAsNewBase.SetActive( true );
		}
		else if ( area != Player.area && Player.job != null && Player.job.IsJobAttackTown() && Player.job.GetArea() == area )
		{
			Map.instance.buttonSwitchToTown.SetActive( false );
			Map.instance.buttonAttackTown.SetActive( true );
			Map.instance.buttonNoAttackTown.SetActive( false );
			Map.instance.buttonSelectTownAsNewBase.SetActive( false );
		}
		else if ( area != Player.area && Player.GetNumberOfShipsInArea( area ) > 0 && Player.IsInBaseOrTown() && area != Player.special.GetBaseUnderSiege() )
		{
			Map.instance.buttonSwitchToTown.SetActive( !Player.job.Has() );
			Map.instance.buttonAttackTown.SetActive( false );
			Map.instance.buttonNoAttackTown.SetActive( false );
			Map.instance.buttonSelectTownAsNewBase.SetActive( false );
		}
		else if ( hiddenTown )
		{
			Map.instance.buttonSwitchToTown.SetActive( false );
			Map.instance.buttonAttackTown.SetActive( false );
			Map.instance.buttonNoAttackTown.SetActive( false );
			Map.instance.buttonSelectTownAsNewBase.SetActive( false );
		}
		else
		{
			Map.instance.buttonSwitchToTown.SetActive( false );
			Map.instance.buttonAttackTown.SetActive( Player.task > 18 && type == eLoc.town && !Player.IsTownConquered( area ) && Player.HaveFleetToAttackTown( true ) );
			Map.instance.buttonNoAttackTown.SetActive( Player.task > 18 && type == eLoc.town && !Player.IsTownConquered( area ) && !Player.HaveFleetToAttackTown( true ) );
			Map.instance.buttonSelectTownAsNewBase.SetActive( false );
		}
		Map.instance.buttonReturnFromIndependentMission.SetActive( false );
		
		// Towns of the home party never offer attack buttons unless the current job is an attack
		// on this exact area.
		if ( party == Player.homeParty )
		if ( Player.job == null || !Player.job.IsJobAttackTown() || Player.job.GetArea() != area )
		{
			Map.instance.buttonAttackTown.SetActive( false );
			Map.instance.buttonNoAttackTown.SetActive( false );
		}
		
		if ( Map.instance.buttonNoMapPort )
			Map.instance.buttonNoMapPort.SetActive( !SideQuestsManager.IsSelectingExtraBaseAsReward() );
		
		// The location is registered before the start button is decided. The start button appears
		// when sailing is allowed, when a side-quest job targets this area, or when this is an
		// enabled quest-giver town, but never during extra-base selection.
		Player.SetNextLocation( this );
		if ( type == eLoc.town )
			TaskManager.SolveTownsTask();
		
		if ( ( Player.CanSailTo( area, party ) || 
			( Player.job != null && Player.job.GetArea() == area && Player.job.GetJobType() == eJob.sideQuest ) ||
			( SideQuestsManager.IsEnabledQuestsGiverTown( area ) ) ) &&
			!SideQuestsManager.IsSelectingExtraBaseAsReward() )
			Map.instance.buttonStart.SetActive( true );
		else
			Map.instance.buttonStart.SetActive( false );
	}
	
	
	public virtual void StartMissionMulti( int mType )
	{
		// starting mission
		GameObject r = Resources.Load( "Area/Area_Multiplayer_" + mType ) as GameObject;
		// The rotation is applied only when the prefab loaded. Area 3, for example, turns the
		// instance 90 degrees about y.
		if ( r )
		{
			r = Instantiate( r, Vector3.zero, Quaternion.identity ) as GameObject;
			
			if ( type == eLoc.town )
				r.transform.Rotate( (float) 0, (float)( area * 30), (float) 0 );		// differentiate different town types
		}
	}
	
	
	public virtual void StartMission()
	{
			GameObject r;
			
			// Hidden towns are checked first, so they use their own prefab even though their type
			// is town.
			if ( hiddenTown )
				r = (GameObject)Resources.Load( "Area/Area_Town_hidden" ); 
			else if ( type == eLoc.town )
				r = (GameObject)Resources.Load( "Area/Area_Town" ); 
			else if ( type == eLoc.multiplayer )
				r = (GameObject)Resources.Load( "Area/Area_Multiplayer" ); 
			else if ( type == eLoc.@base )
				r = (GameObject)Resources.Load( "Area/Area_base" ); 
			else
				r = (GameObject)Resources.Load( "Area/Area_" + area ); 

		
			// Missions without an area-specific prefab fall back to the generic mission area.
			// Nothing is created if that prefab is also missing.
			if ( !r )
				r = (GameObject)Resources.Load( "Area/Area_Mission" ); 
		
			if ( r )
				Instantiate( r, Vector3.zero, Quaternion.identity ); 
	}

	public virtual void Main () {
	}
}
