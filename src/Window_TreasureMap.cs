/*
 * Shows distance, compass direction and start town of the current treasure island, taken from an
 * active find-treasure side quest or else from a held map when no job blocks it. OnShowOnMap picks
 * the town with the same precedence and centres the map on it.
 */
using UnityEngine;

[System.Serializable]
public class Window_TreasureMap : MonoBehaviour
{
	public TextMesh mapText;
	public GameObject buttonShowOnMap;
	public Ship_UI_Payment paymentUI;

	public virtual float GetDir(float y, float x)
	{
		// Turns the angle so 0 lies along +y and grows counterclockwise, e.g. (x 0, y 1) gives 0
		// and (x -1, y 0) gives 90.
		float d = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		if(d < 0) d += 360;
		d -= 90;
		if(d < 0) d += 360;
		return d;
	}

	public virtual string GetDirString(Vector3 loct, Vector3 ti)
	{
		Vector3 v = ti - loct;
		float dir = GetDir(v.y,v.x);

		string[] dirs = new string[8]{"N","NW","W","SW","S","SE","E","NE"};
		for(int i = 0; i < dirs.Length; i++)
		{
			// Each sector is 45 degrees wide around i*45, so 90 gives W; angles above 337.5 fall
			// through to N.
			if(dir <= (i*45+22.5f)) return Trl.Get("tDirection" + dirs[i]);
		}
		return Trl.Get("tDirection" + dirs[0]);
	}

	//Main
	public virtual void OnEnable()
	{
		Location loct = null;
		Location ti = null;
		if(SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
		{
			loct = Map.GetLocation(Player.job.GetArea());
			ti = Map.FindTreasureIslandById(Player.job.GetArea2());
		}
		else if(!Player.job.Has() || (!Player.job.IsJobOnMission() && Player.job.GetJobType() != eJob.sideQuest))
		{
			if(Player.HaveTreasureMap())
			{
				loct = Map.GetLocation(Player.currTreasureIslandTownId);
				ti = Map.FindTreasureIslandById(Player.currTreasureIslandId);
			}
		}

		if(loct && ti)
		{
			int miles10 = (int)(Map.GetDistanceInMilesFlt(loct, ti)*10);
			string s = null;
			// Tenths of a mile: under one mile it shows one decimal, e.g. 0.7, otherwise it rounds
			// to whole miles, e.g. 12.6 gives 13.
			if(miles10 < 10) s = (miles10/10.0f).ToString();
			else s = Mathf.RoundToInt(miles10/10.0f).ToString();

			mapText.text =  Trl.GetFormat("tCurrentTreasureMap_Info",
			                              s,
			                              GetDirString(loct.Pos(),ti.Pos()),
			                              loct.GetName());
			if(paymentUI && paymentUI.IsPaymentRequired()) buttonShowOnMap.SetActive(false);
			else buttonShowOnMap.SetActive(true);
		}
		else
		{
			// Empty when a map is held but a job keeps it from being shown.
			mapText.text = !Player.HaveTreasureMap() ? Trl.Get("tCurrentTreasureMap_None") : string.Empty;
			buttonShowOnMap.SetActive(false);
		}
	}

	//Main
	public virtual void OnShowOnMap()
	{
		Location loct = null;
		if(SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
		{
			loct = Map.GetLocation(Player.job.GetArea());
		}
		else if(!Player.job.Has() || (!Player.job.IsJobOnMission() && Player.job.GetJobType() != eJob.sideQuest))
		{
			if(Player.HaveTreasureMap())
			{
				loct = Map.GetLocation(Player.currTreasureIslandTownId);
			}
		}

		if(loct) Map.CenterOnLocationAfterOpen(loct, false);	
	}
}
