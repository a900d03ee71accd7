/*
 * Runs a town-defence mission: on start it resets friends, and one coroutine waits for the
 * player's ship, then spawns one to three attacking ships around it. Another coroutine polls every
 * 1.35 seconds until the in-game UI is visible and no enemy ship is in area. It then ends the
 * mission after a delay.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class Mission_ProtectTown : MonoBehaviour
{
	public virtual void Awake()
	{
	}
	
	public virtual void Start()
	{
		Party.ResetFriends();
		StartCoroutine( Idle() );
	}

	public virtual IEnumerator Idle()
	{
		StartCoroutine( OtherShip() );

		yield return null;
		Radar_on_sea.showFort = false;

		for( int i = 0; i < 50; i++ )
			yield return null;

		yield return new WaitForSeconds(1);

		while( true )
		{
			yield return new WaitForSeconds( 1.35f );

			if( IngameUI.IsVisible() && !ShipsManager.IsEnemyShipInArea() )
			{
				StartCoroutine(MissionEnd());
				yield break;
			}
		}
	}

	IEnumerator MissionEnd()
	{
		yield return new WaitForSeconds(5);
		while( !IngameUI.IsVisible() )
			yield return null;

		if( Player.task == 27 )
			TaskManager.AttackTown();

		Message.Hide();

		if( Player.Victory() )
			Mission_UI.Victory();

		Mission_UI.EnableMap();
	}

	public virtual IEnumerator OtherShip()
	{
		yield return null;
		yield return null;

		var myShip = ShipControl.GetShip();
		while( !myShip )
		{
			yield return null;
			myShip = ShipControl.GetShip();
		}

		// Gives 1 to 3 ships for a non-negative day, e.g. day 7 gives 1 + 1 = 2.
		int n = 1 + Player.day % 3;

		for( int i = 0; i < n; i++ )
		{
			int shipType = ShipData.GetPirateShip( Player.maxMap, i );
			eParty party = Player.homeParty;

			Manifest manifest = new Manifest();
			manifest.Init( eManifest.ship, shipType );

			Vector3 pos = GetFreeRandomPointAround( myShip.transform.position, 400, 60 );
			manifest.SpawnShip( pos, 0.0f );
			manifest.ship.SetParty( party );

			manifest.ship.gameObject.SendMessage( "SetBehaviour", eAI.attack );
			manifest.ship.SetColor( Mission.GetMilitaryColor( party ) );
		}
	}
	
	public virtual Vector3 GetFreeRandomPointAround( Vector3 pos, float searchRadius, float sphereRadius )
	{
		Vector3 def = pos;

		// Tries up to 100 random horizontal directions at searchRadius distance and falls back to
		// pos itself.
		int iter = 100;
		while( iter > 0 )
		{
			--iter;
			
			RaycastHit hit = new RaycastHit();
			Vector3 p = pos;
			p = p + new Vector3( UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f) ).normalized * searchRadius;
			
			p.y = 300;			
			// A point counts as free only when a downward sphere cast from height 300 over 355
			// units hits nothing.
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 355 ) )
			{
				p.y = 0;
				return p;
			}
		}
		
		return def;
	}

	public virtual void Main()
	{
	}
}
