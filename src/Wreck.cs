/*
 * A wreck that every 5 seconds checks the distance to the player's ship; within 500 it shows a
 * circle at water level and a hint, and within 120 below 40 knots it loots once. Looting stops the
 * ship, adds one crew up to the ship's maximum, gold, and maybe ship plans and a treasure map,
 * then shows a summary.
 */
using UnityEngine;

[System.Serializable]
public class Wreck : MonoBehaviour
{
	private bool looted = false;
	private float time = 0;
	public GameObject circle;
	private Ship ship;

	//Main
	public virtual void Start()
	{
		time = Time.time + 5.0f;
		// Detached, so OnDestroy must destroy it on its own.
		circle.transform.parent = null;
		circle.SetActive(false);
	}

	//Main
	public virtual void Update()
	{
		if(!looted)
		{
			if(time < Time.time)
			{
				time = Time.time + 5.0f;
				ship = ShipControl.GetShip();
				if(!ship) return;
				float dist = (ship.transform.position - transform.position).magnitude;
				circle.SetActive(dist < 500);
				if(dist < 500)
				{
					if(MUI_data.Get(eCheck.show_ui)) Message.Show(Trl.Get("tStopToLootWreck"), 5.0f);
					circle.transform.position = transform.position;
					circle.transform.position = new Vector3(circle.transform.position.x,0,circle.transform.position.z);
					circle.transform.eulerAngles = new Vector3(0,0);
					circle.renderer.enabled = MUI_data.Get(eCheck.show_ui);
				}

				if(dist < 120 && ship.GetSpeedKN() < 40) Loot();
			}
		}
	}

	//Main
	public virtual void Loot()
	{
		ship.Stop();

		looted = true;
		circle.SetActive(false);
		ship.manifest.crew = Mathf.Min(ship.manifest.GetCrew() + 1, ShipData.GetCrew(ship.manifest));
		// The upper bound is exclusive, so 22 to 76 gold.
		int gold = Random.Range(22,77);
		Player.AddGold(gold);

		string txt = Trl.GetFormat("tWreckLooted",""+gold);

		string txt2 = Player.FoundShipPlans();
		if(!string.IsNullOrEmpty(txt2)) txt += ",\n" + txt2;

		if(Player.FoundNextTreasureMap_FromWreck())
		{
			txt += ",\n";
			txt += Player.GetNextTreasureMapFoundText();
		}

		txt += ".";
		Mission_UI.MessageBox(txt, false, null);
		SoundManager.Play(eSoundFX.item_found);
	}

	//Main
	public virtual void OnDestroy()
	{
		if(circle) Destroy(circle);
	}
}
