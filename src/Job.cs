using System;

/// <summary>
/// The player's current job: an escort or a smuggling run for a party, or a side quest. It keeps
/// the target area, a second area (a side quest's treasure island) and the area where the job was
/// taken.
/// </summary>
[Serializable]
public class Job
{
	public eJob type;
	public bool active;
	public int area = -1;
	public int area2 = -1;
	public int startArea = -1;
	public eParty party;
	public int ship;

	public virtual bool Has()
	{
		return active;
	}

	/// <summary>
	/// Ends the job; a side quest's active quest ends with it.
	/// </summary>
	public virtual void Clear()
	{
		active = false;
		area = area2 = startArea = -1;
		SideQuestsManager.ActiveQuestJob_Clear();
	}

	public virtual void Set(eJob jobType, int targetArea, eParty jobParty, int shipType)
	{
		type = jobType;
		active = true;
		area = targetArea;
		area2 = -1;
		startArea = Player.area;
		party = jobParty;
		ship = shipType;
	}

	/// <summary>
	/// The side quest just taken; it is saved at once with the job.
	/// </summary>
	public virtual void ActivateSideQuest(int targetArea, int secondArea)
	{
		Set(eJob.sideQuest, targetArea, eParty.player, 0);
		area2 = secondArea;
		// A quest fought on a mission location gets its mission there (renewed on each level start).
		if (IsJobOnMission() && !SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
			Player.GenerateSideQuestMission(targetArea);
		Player.RaiseChangesCounter();
	}

	public virtual eJob GetJobType()
	{
		return type;
	}

	public virtual int GetArea()
	{
		return area;
	}

	public virtual int GetArea2()
	{
		return area2;
	}

	public virtual int GetStartArea()
	{
		return startArea;
	}

	/// <summary>
	/// A side quest played on a mission location: a ship to sink, capture or rescue, or a treasure.
	/// </summary>
	public virtual bool IsJobOnMission()
	{
		return type == eJob.sideQuest && SideQuestsManager.ActiveQuestJob_IsOnMission();
	}

	public virtual bool IsJobAttackTown()
	{
		return type == eJob.sideQuest && SideQuestsManager.ActiveQuestJob_IsMissionAttackTown();
	}

	/// <summary>
	/// The line the map adds under the name of the job's target location.
	/// </summary>
	public virtual string GetLocationText()
	{
		return type == eJob.sideQuest ? "\n" + SideQuestsManager.ActiveQuestJob_LocationText() : string.Empty;
	}

	public virtual string GetSaveString()
	{
		return (active ? 1 : 0) + "." + (int)type + "." + area + "." + area2 + "." + startArea + "." + (int)party + "." + ship;
	}

	public virtual void LoadFromString(string s)
	{
		string[] f = s.Split('.');
		active = f[0] == "1";
		type = (eJob)int.Parse(f[1]);
		area = int.Parse(f[2]);
		area2 = int.Parse(f[3]);
		startArea = int.Parse(f[4]);
		party = (eParty)int.Parse(f[5]);
		ship = int.Parse(f[6]);
	}
}
