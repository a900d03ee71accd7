/*
 * Runs a smuggling encounter: Start makes the player and smugglers friends and launches three
 * coroutines. SmugglersShip spawns a stationary smuggler near the player and marks it with the
 * circle. Idle polls this every 0.1 s, turning hostile if the smuggler is damaged, or calling
 * MakeDeal when the player is close and slow. OtherShip later spawns two hostile patrol ships and
 * ends the chance of a deal. The shared dealDone and fight flags stop the deal and the hostile
 * outcomes from firing again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Mission_Smuggler : MonoBehaviour
{ 		
private Ship smuggler;
private Ship myShip;
 
private bool dealDone = false;	
private bool fight = false;
	
public GameObject circle; 
 
public void Awake() 
{
	// Hidden until SmugglersShip has placed a smuggler to attach it to.
	circle.SetActive(false);	
}

public void Start() 
{
	Party.ResetFriends();
	Party.SetFriend(eParty.player,eParty.smugglers); 
	
	StartCoroutine(SmugglersShip());
	StartCoroutine(Idle());	
	StartCoroutine(OtherShip());
	
	Mission_UI.MessageBox("tMeetSmuggler",false,null);	
}	

public IEnumerator Idle()
{
	while(true)
	{
		yield return new WaitForSeconds(0.1f);
		while (!IngameUI.IsVisible()) yield return null;
		
		// Fires when the smuggler's two hull conditions and its sail condition add up to less than
		// 3; setting fight keeps this branch from repeating.
		if(IngameUI.IsVisible() && !fight && smuggler && smuggler.HullCondition(true) + smuggler.HullCondition(false) + smuggler.SailCondition() < 3)
		{
			Mission_UI.MessageBox("tSmugglersAttacked",false,null);	
			Player.AddReputationSmuggler(-5);
			fight = true;
			Party.ResetFriends();
			smuggler.gameObject.SendMessage("SetBehaviour",eAI.escape);		
			circle.SetActive(false);		
			
			SoundManager.Play(eSoundFX.mission_failed);
		}			
		
		myShip = ShipControl.GetShip();			
		if(IngameUI.IsVisible() && !fight && !dealDone && myShip && smuggler)
		{
			// A squared distance below 2500 means within 50 units, which avoids a square root.
			if((smuggler.transform.position-myShip.transform.position).sqrMagnitude < 2500)
			{				
				if(myShip.GetSpeedKN() < 40)
				{
					MakeDeal();
				}
			}	
		}			
	
		circle.renderer.enabled = MUI_data.Get(eCheck.mission_arrow);			
	}
}	

		
public virtual void MakeDeal() 
{			
	// Guards against a second call once the encounter is settled.
	if(fight || dealDone) return;

	eCargo cargo = Cargo.GetSmugglerCargo(Player.area);

	int count = myShip.manifest.hold.GetCount(cargo);	
	
	// The smuggler accepts at least 5 units even when its hold reports less room, so carrying 12
	// with 0 free space sells 5.
	int space = Mathf.Max(5,smuggler.manifest.hold.GetFreeSpaceFor(cargo));
	
	count = Mathf.Min(count,space);
	
	// Arriving with none of the wanted cargo counts as a failed deal and turns the smugglers
	// hostile.
	if(count > 0)	
	{
		int sum = count*Cargo.SellPriceSmuggler((int)cargo);
		Player.AddGold(sum);
		Player.AddReputationSmuggler(+1);
	
		myShip.manifest.hold.Add(cargo,-count);
		smuggler.manifest.hold.Add(cargo,+count);			

		string text = Trl.Get("tSmugglerDealDone")+" "+sum+" "+Trl.Get("tcoins");
		Mission_UI.MessageBoxNoTranslate(text,false,null);

		smuggler.gameObject.SendMessage("SetBehaviour",eAI.sailAway);
		dealDone = true;
		
		GameAnalytics.LogMissionVictory("ship");					
		SoundManager.Play(eSoundFX.mission_succeed);
	}
	else
	{	
		Mission_UI.MessageBox("tSmugglersNotHappy",false,null);	
		Player.AddReputationSmuggler(-1);
		fight = true;
		Party.ResetFriends();
		smuggler.gameObject.SendMessage("SetBehaviour",eAI.escape);			

		SoundManager.Play(eSoundFX.mission_failed);
	}		
	
	circle.SetActive(false);		
}	


// Spawn smuggler ships;
public IEnumerator SmugglersShip()
{
	// Waits three frames before looking up the player's ship.
	yield return null;
	yield return null;
	yield return null;
	
	myShip = ShipControl.GetShip();	
	while(!myShip)
	{
		yield return null;
		myShip = ShipControl.GetShip();	
	}		
	
	int shipType = ShipData.GetSmugglerShip(Player.maxMap);

	eParty party = eParty.smugglers;
	
	Manifest manifest = new Manifest();
	manifest.Init(eManifest.ship,shipType);	
	
	Vector3 pos = GetFreeRandomPointAround(myShip.transform.position,200,40);

	// The helper returns its input position when it finds no free spot, so no smuggler appears;
	// smuggler stays null and Idle never deals.
	if(pos == myShip.transform.position) yield break;
	
	manifest.SpawnShip(pos,0);
	smuggler = manifest.ship;			
	
	manifest.ship.SetParty(party);
	manifest.ship.gameObject.SendMessage("SetBehaviour",eAI.stay);
	manifest.ship.SetColor(Mission.GetMilitaryColor(party));

	
	// Empties every cargo type from chainball up to, but not including, num.
	for(eCargo f=eCargo.chainball;f<eCargo.num;f++) manifest.hold.ClearCargo(f);
		
	
	circle.SetActive(true);
	circle.transform.position = pos;
	// Parenting the marker makes it follow the smuggler as it moves.
	circle.transform.parent = smuggler.transform;		
	
	Vector3 pos2 = ShipControl.GetShip().transform.position;	
	Weather.SetWindDirection(pos2-pos);			
}


// Spawn random military ships;
public IEnumerator OtherShip()
{	
	// Integer Random.Range excludes its maximum, so the delay is 60 to 135 seconds.
	yield return new WaitForSeconds(15*Random.Range(4,10));
	
	while (!IngameUI.IsVisible()) yield return null;
	
	
	myShip = ShipControl.GetShip();	
	while(!myShip)
	{
		yield return null;
		myShip = ShipControl.GetShip();	
	}		
	
	int shipType = ShipData.GetMilitaryShip(Player.maxMap);

	eParty party = Party.GetRandomParty();
	Player.AddReputation(-3,party);
	
	Manifest manifest = new Manifest();
	manifest.Init(eManifest.ship,shipType);		
	
	// Unlike the smuggler spawn, a failed search here still spawns the ship at the player's own
	// position.
	Vector3 pos = GetFreeRandomPointAround(myShip.transform.position,400,60);	
	manifest.SpawnShip(pos,0);
	manifest.ship.SetParty(party);
	manifest.ship.gameObject.SendMessage("SetBehaviour",eAI.attackWeaker);	
	manifest.ship.SetColor(Mission.GetMilitaryColor(party));
		
	
	pos = GetFreeRandomPointAround(myShip.transform.position,500,60);	
	manifest = new Manifest();
	manifest.Init(eManifest.ship,shipType);		
	manifest.SpawnShip(pos,0);
	manifest.ship.SetParty(party);	
	manifest.ship.gameObject.SendMessage("SetBehaviour",eAI.attackWeaker);	
	manifest.ship.SetColor(Mission.GetMilitaryColor(party));			
	
	
	Mission_UI.MessageBox("tSmugglersPatrol",false,null);
	fight = true;
	if (smuggler) smuggler.gameObject.SendMessage("SetBehaviour",eAI.escape);	
	circle.SetActive(false);		
}

 
public  Vector3 GetFreeRandomPointAround(Vector3 pos, float searchRadius, float sphereRadius)
{
	int fcounter = 100;
	
	while(fcounter>0)
	{					
		fcounter--;
			
		RaycastHit hitinfo = new RaycastHit();	
		// Picks a random direction on the horizontal plane and places the point searchRadius away
		// from pos.
		Vector3 p = pos + new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f)).normalized*searchRadius;
		p.y = 300;

		// Casts a sphere down from height 300 across 355 units; a point where nothing is hit is
		// treated as free. There are up to 100 tries.
		if(!Physics.SphereCast(p, sphereRadius, -Vector3.up,out hitinfo, 355)) 
		{
			p.y = 0;						
			return p;		
		}						
	}
	return pos;
}

	
	public virtual void Main (){}

}
