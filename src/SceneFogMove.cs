/*
 * Positions scene objects around the player's view: fog follows the camera at height zero, the sea
 * bottom follows the ship's x and z, and sea blocks scroll along x and jump to the ship's grid
 * cell. The ship comes from ShipControl.GetShip or, for a multiplayer observer, the other team's
 * ship. SeaBottom.UpdateY needs Awake to have set t first.
 */
using UnityEngine;

[System.Serializable]
public class SceneFogMove : MonoBehaviour
{
	public virtual void Update () 
	{
		transform.position = CameraMovement.t.position;
		Vector3 position = transform.position;
		position.y = 0;
		transform.position = position;
	}
}


[System.Serializable]
public class SeaBottom : MonoBehaviour
{
	[System.NonSerialized] public static  Transform t; 

	public virtual void Awake () 
	{
		t = transform;
	}
	
	public virtual void Update () 
	{
		Ship ship = ShipControl.GetShip();
		
		if(!ship && MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerObserver())
			ship = MultiplayerGame.instance.GetOtherTeamShipToFollow();
		if(ship)
		{
			Vector3 position = transform.position;
			position.x = ship.transform.position.x;
			transform.position = position;
			position = transform.position;
			position.z = ship.transform.position.z;
			transform.position = position;
		}
	}
	
	public static void UpdateY(float y)
	{
		// In a storm the height is capped at -4; lower values pass through unchanged.
		if(Weather.storm && y > -4)
			y = -4;
		Vector3 position = t.position;
		position.y = y;
		t.position = position;
	}
}


[System.Serializable]
public class  SeaMove : MonoBehaviour
{
	public Ship ship;
	
	public float size = 50.0f;
	public int myX = 0; // нормер блока, где был корабль
	public int myZ = 0; // нормер блока, где был корабль
	public int X = 0; // смещение корабля относительно центра сетки
	public int Z = 0;
	public float offsetX = 0.0f;
	public float speed = 1.0f;
	public float yMul = 1.0f;
	
	public int jump = 0;
	public float time = 1.0f;
	
	public float dt;
	
	public virtual void Update () 
	{
		float add = 1.0f;
		float addY = 1.0f;
		if(Time.timeScale == 0)
			dt = 0;
		else
			dt = Time.deltaTime / Time.timeScale;
		
		time += dt;
		// двигаем края
		if(dt > 0 && Quality.WaterWaves())
		{
			if(Weather.storm)
			{
				add = 4;
				addY = 6;
			}
			// Since 4 + sin(time) runs from 3 to 5, the height scale swings between 3/7 and 5/7 of
			// addY times yMul.
			transform.localScale = new Vector3(1.5f*add, addY*yMul * (4+Mathf.Sin(time)) / 7, 1.5f*add );
			
			Vector3 position = transform.position;
			position.x = transform.position.x + dt * speed;
			transform.position = position;
			offsetX += dt * speed;
			// After one block width of scroll, the block steps back by size and offsetX drops by
			// the same amount, keeping the two in step.
			if(offsetX > size)
			{
				position = transform.position;
				position.x = transform.position.x - size;
				transform.position = position;
				offsetX -= size;
			}
		}
		
		Ship ship = ShipControl.GetShip();
		
		if(!ship && MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerObserver())
			ship = MultiplayerGame.instance.GetOtherTeamShipToFollow();
		// State 1 flattens the sea down to yMul 0.3 and moves the block while it is flat; state 2
		// raises it back to 1.
		if (jump == 1)
		{
			yMul -= dt;
			if(yMul < 0.3f)
			{
				yMul = 0.3f;
				myX = X;
				myZ = Z;
				// The cell index times size, plus the current scroll, keeps the x drift across the
				// jump.
				transform.position = new Vector3(myX, 0, myZ) * size + new Vector3(offsetX, 0, 0);
				jump = 2;
			}
		}
		else if(jump == 2)
		{
			yMul += dt;
			if(yMul > 1)
			{
				yMul = 1;
				jump = 0;
			}
		}
		else if(ship && jump == 0)
		{
			// определяем Х
			if(ship.transform.position.x >= 0)
				X = (int)((ship.transform.position.x + size / 2) / size);
			else
				X = (int)((ship.transform.position.x - size / 2) / size);
			
			// определяем Z
			if(ship.transform.position.z >= 0)
				Z = (int)((ship.transform.position.z + size / 2) / size);
			else
				Z = (int)((ship.transform.position.z - size / 2) / size);
				
			if(X != myX || Z != myZ) // если перемещение, то прыгаем
				jump = 1;
		}
	}
}


[System.Serializable]
public class  SetCameraPivot : MonoBehaviour
{
	public bool town = true; // true, если нужно выставить townHouse
	public bool ship = false;
	
	public virtual void OnEnable () {
		if (town) {
		GameObject townHouse = GameObject.Find("TownCenter");
		if(townHouse)
			CameraMovement.town = townHouse.transform;
		}
		// The ship check runs after the town check, so when both flags are set the pivot ends up
		// cleared.
		if (ship) {
			CameraMovement.town = null;
		}
	}
}
