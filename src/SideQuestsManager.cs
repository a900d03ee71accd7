/*
 * Runs side quests from a loaded quest project whose root children are quest lines and whose
 * grandchildren are that line's quests, in order. For each line it keeps the last solved quest and
 * the day it was solved. From that record it picks at most one offerable quest per line, shows it
 * on the in-game icons, and drives the accept, refuse and briefing windows. An accepted mission
 * quest becomes the static active quest and is handed to Player.job; the static ActiveQuestJob_
 * functions let other game code read its targets and report arrival, victory, defeat or treasure
 * finds. Progress lives in static fields that GetSaveString and LoadFromString turn to and from a
 * comma string, and Init must load the project before any lookup.
 */
using HNGquest;
using Boo.Lang.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class SideQuestsManager : MonoBehaviour
{
	/// <summary>
	/// Turns on the test UI; Start sets it for a fixed set of logged-in account ids.
	/// </summary>
	[System.NonSerialized]
	public static bool testSettings;
	/// <summary>
	/// When set, the first Start downloads the quest XML and English texts from testWWWPath instead
	/// of loading the bundled quest resource.
	/// </summary>
	[System.NonSerialized]
	public static bool testFromWWW;
	/// <summary>
	/// Icon slot i shows enabledQuests[i], and OnClickSideQuest receives that same index; quests
	/// beyond the slot count get no icon.
	/// </summary>
	public GameObject[] questIngameIcons;
	/// <summary>
	/// Destroyed in Start when testSettings is off.
	/// </summary>
	public GameObject testSettingsGroup;
	/// <summary>
	/// Template row for the test list; clones are stacked using the vertical gap between this item
	/// and testSettingsNextQuestItem.
	/// </summary>
	public GameObject testSettingsFirstQuestItem;
	public GameObject testSettingsNextQuestItem;
	public GameObject testSettingsWindow;
	public MUI_Scroll testSettingsScroll;
	/// <summary>
	/// Hidden in Start and after a replay whenever CanReplaySideQuests(quests1LastQuestUID) is
	/// false.
	/// </summary>
	public GameObject settingsReplaySideQuests1Button;
	[System.NonSerialized]
	static bool initialized;
	[System.NonSerialized]
	static HNGquest.Project project;
	/// <summary>
	/// Filled only in town; outside town it is empty and enabledQuestsInMission holds the list
	/// instead.
	/// </summary>
	List<HNGquest.ProjectItem> enabledQuests;
	List<HNGquest.ProjectItem> enabledQuestsInMission;
	/// <summary>
	/// The quest whose window is open; WindowQuestResultCallback reads it and then clears it.
	/// </summary>
	HNGquest.ProjectItem currWindowQuest;
	ShowWindowQuestType currWindowQuestType;
	/// <summary>
	/// Set by an extra-base reward; while it stays true, Update keeps clicking the map button until
	/// OnSelectedExtraBaseAsReward clears it.
	/// </summary>
	bool addExtraBaseAsReward;
	[System.NonSerialized]
    static SideQuestsManager instance;
	[System.NonSerialized]
	static HNGquest.ProjectItem activeQuest;
	[System.NonSerialized]
	public static string testWWWPath = "http://quests.example/ThePirateQuests/";
	/// <summary>
	/// Property keys read from quest items through IntValue, StringValue, EnumValue and their array
	/// forms.
	/// </summary>
	[System.NonSerialized]
	public static string id_MissionType = "MissionType";
	[System.NonSerialized]
	public static string id_RequiredTask = "RequiredTask";
	[System.NonSerialized]
	public static string id_RequiredQuest = "RequiredQuest";
	[System.NonSerialized]
	public static string id_DelayDays = "DelayDays";
	[System.NonSerialized]
	public static string id_GiverCharacter = "GiverCharacter";
	[System.NonSerialized]
	public static string id_GiverTown = "GiverTown";
	[System.NonSerialized]
	public static string id_OtherTownRecall = "OtherTownRecall";
	[System.NonSerialized]
	public static string id_StartDialog = "StartDialog";
	[System.NonSerialized]
	public static string id_RefusedDialog = "RefusedDialog";
	[System.NonSerialized]
	public static string id_BriefingDialog = "BriefingDialog";
	[System.NonSerialized]
	public static string id_Description = "Description";
	[System.NonSerialized]
	public static string id_FinishedDialog = "FinishedDialog";
	[System.NonSerialized]
	public static string id_FailedDialog = "FailedDialog";
	[System.NonSerialized]
	public static string id_FailedDialogNoCargo = "FailedDialogNoCargo";
	[System.NonSerialized]
	public static string id_CustomChoice = "CustomChoice";
	[System.NonSerialized]
	public static string id_AfterChoiceDialog = "AfterChoiceDialog";
	[System.NonSerialized]
	public static string id_RewardGold = "RewardGold";
	[System.NonSerialized]
	public static string id_RewardShip = "RewardShip";
	[System.NonSerialized]
	public static string id_RewardBlueprint = "RewardBlueprint";
	[System.NonSerialized]
	public static string id_RewardSkill = "RewardSkill";
	[System.NonSerialized]
	public static string id_RewardRuby = "RewardRuby";
	[System.NonSerialized]
	public static string id_RewardTreasureMap = "RewardTreasureMap";
	[System.NonSerialized]
	public static string id_RewardExtraBase = "RewardExtraBase";
	[System.NonSerialized]
	public static string id_RewardFillCrew = "RewardFillCrew";
	[System.NonSerialized]
	public static string id_StartTakeGold = "StartTakeGold";
	[System.NonSerialized]
	public static string id_TargetTown = "TargetTown";
	[System.NonSerialized]
	public static string id_CargoType = "CargoType";
	[System.NonSerialized]
	public static string id_CargoAmount = "CargoAmount";
	[System.NonSerialized]
	public static string id_TargetShip = "TargetShip";
	[System.NonSerialized]
	public static string id_TargetParty = "TargetParty";
	[System.NonSerialized]
	public static string id_TargetAIBehaviour = "TargetAIBehaviour";
	[System.NonSerialized]
	public static string id_TargetCount = "TargetCount";
	[System.NonSerialized]
	public static string id_EscortedShip = "EscortedShip";
	[System.NonSerialized]
	public static string id_EscortedParty = "EscortedParty";
	[System.NonSerialized]
	public static string id_EscortedShipName = "EscortedShipName";
	[System.NonSerialized]
	public static string id_RescueShip = "RescueShip";
	[System.NonSerialized]
	public static string id_RescueParty = "RescueParty";
	[System.NonSerialized]
	public static string id_RescueShipName = "RescueShipName";
	[System.NonSerialized]
	public static string id_TreasureDifficulty = "TreasureDifficulty";
	[System.NonSerialized]
	static Dictionary<int, SaveQuestInfo> solvedQuests = new Dictionary<int, SaveQuestInfo>();
	[System.NonSerialized]
	static Dictionary<int, int> replayedQuestsCount = new Dictionary<int, int>();
	[System.NonSerialized]
	public static int maxReplyQuestCount = 3;
	[System.NonSerialized]
	public static int quests1LastQuestUID = 59;
	[System.NonSerialized]
	public static bool wasDumpXml = true;
	public virtual void InitInstance()
	{
		// Same assignment as Awake, for callers that need the static reference set explicitly.
		instance = this;
	}
	/// <summary>
	/// Shown quests and mission generation depend on the order of steps here: load the project,
	/// build the icons, check the active quest against the arrival area, then generate its mission.
	/// </summary>
	public virtual IEnumerator Start()
	{
		// The matching accounts are compared by value only; any other account keeps whatever
		// testSettings already holds.
		if(CloudSave_UserSession.IsLoggedIn())
			if(CloudSave_UserSession.logged_account_id == (uint)1
				|| CloudSave_UserSession.logged_account_id == (uint)1433359
				|| CloudSave_UserSession.logged_account_id == (uint)622480
				|| CloudSave_UserSession.logged_account_id == (uint)1597354)
				testSettings = true;
		
		DumpXmlItems();
		
		if(!testSettings && testSettingsGroup)
			Object.Destroy(testSettingsGroup);

		// All icons start hidden; FillEnabledQuestsIcons turns on only the slots that have a
		// quest.
		for(int i = 0; i < questIngameIcons.Length; i++)
			if(questIngameIcons[i])
				questIngameIcons[i].SetActive(false);
		
		// The download path returns here; InitFromTestWWW refreshes the icons and test list
		// itself, so the replay button, quest check and mission generation below are skipped on
		// that start.
		if(!initialized && testFromWWW)
		{
			StartCoroutine_Auto(InitFromTestWWW());
			yield break;
		}
		
		Init();
		
		yield return null;
		
		// CanReplaySideQuests also requires being in town, so the button is hidden at sea too.
		if(settingsReplaySideQuests1Button && !CanReplaySideQuests(quests1LastQuestUID))
			settingsReplaySideQuests1Button.SetActive(false);
		
		if(testSettings && testSettingsFirstQuestItem)
			FillTestSetSolvedQuests();
		
		FillEnabledQuestsIcons();

		// The level starts where the player arrived: a quest ended by arriving here ends now.
		ActiveQuestJob_Check();

		// Only quests played on a generated mission, so not the town types, get a mission here;
		// treasure quests are excluded and get no generated mission from this call.
		if(!RuntimeServices.EqualityOperator(activeQuest, null) && Player.job.Has() && Player.job.GetJobType() == eJob.sideQuest
			&& ActiveQuestJob_IsOnMission() && !ActiveQuestJob_IsMissionFindTreasure())
			Player.GenerateSideQuestMission(Player.job.GetArea());
	}
	public virtual void Awake()
	{
		instance = this;
	}
	public virtual void OnDestroy()
	{
		// Clears the static reference only when it still points at this component, so a newer
		// instance is not cut off.
		if (instance == this) instance = null;
	}
	
	public virtual void Update()
	{
		// Sends Click every frame while all conditions hold, which keeps the map open until an
		// area is picked and OnSelectedExtraBaseAsReward resets the flag.
		if(Player.IsInBaseOrTown() && addExtraBaseAsReward && IngameUI.IsVisible()
			&& ShipControl.Instance() && ShipControl.Instance().showMapButton
			&& ShipControl.Instance().showMapButton.activeInHierarchy)
			ShipControl.Instance().showMapButton.SendMessage("Click");
	}
	
	public static void DumpXmlItems()
	{
	}
	/// <summary>
	/// Runs once per run; a failed load is only logged, and initialized stays true, so later calls
	/// do not retry.
	/// </summary>
	public static void Init()
	{
		if(initialized)
			return;
		initialized = true;
		
		project = new HNGquest.Project();
		if(!project.Load("Quests/Quests"))
			Debug.LogError("Failed to load quests");
	}
	/// <summary>
	/// Loads test quests over WWW; on any download error it falls back to the bundled quests
	/// through Init and tells the player.
	/// </summary>
	public virtual IEnumerator InitFromTestWWW()
	{
		if(initialized)
			yield break;
		
		WWW www = new WWW(testWWWPath + "Quests.xml");
		yield return www;
		
		if(www.error != null && !System.String.Empty.Equals(www.error))
		{
			Init();
			FillEnabledQuestsIcons();
			Mission_UI.MessageBoxNoTranslate("Failed to load test quests from server.\nQuests from apk will be used instead.", false, null);
			yield break;
		}
		
		string loadedXml = www.text;
		// Drops one leading character when the text does not start with '<', so the parser sees
		// the root tag first.
		if(loadedXml.Length > 0 && loadedXml[0] != "<"[0])
			loadedXml = loadedXml.Substring(1);
		
		// Marked initialized even when parsing fails, so Init will not replace the project later
		// in this run.
		initialized = true;
		project = new HNGquest.Project();
		if(project.LoadText(loadedXml))
			Debug.Log(RuntimeServices.Coerce("Quests.xml loaded from " + testWWWPath, typeof(System.String)));
		else
			Debug.LogError(RuntimeServices.Coerce("Failed to load quests\n" + www.text, typeof(System.String)));

		// The texts file is optional; when it fails, the current language stays as it is.
		www = new WWW(testWWWPath + "locEN.txt");
		yield return www;
		if(!(www.error != null && !System.String.Empty.Equals(www.error)))
		{
			Debug.Log(RuntimeServices.Coerce("locEN.txt loaded from " + testWWWPath, typeof(System.String)));
			Trl.SetLanguageFromText(www.text, false, false);
		}
		
		FillEnabledQuestsIcons();
		
		if(testSettings && testSettingsFirstQuestItem)
			FillTestSetSolvedQuests();
	}
	public static string GetSaveString()
	{
		if(solvedQuests.Count == 0 && replayedQuestsCount.Count == 0 && activeQuest == null)
			return "0";
		
		string save = string.Empty;
		foreach(KeyValuePair<int, SaveQuestInfo> i in solvedQuests)
		{
			if(save.Length > 0)
				save = save + ",";
			save = save + i.Key + "," + i.Value.questUID + "," + i.Value.finishedDay;
		}
		foreach(KeyValuePair<int, int> i in replayedQuestsCount)
		{
			if(save.Length > 0)
				save = save + ",";
			save = save + "r" + i.Key + "," + i.Value + ",0";
		}	
		// The active quest goes with the saved job.
		if(activeQuest != null)
			save = save + (save.Length > 0 ? "," : "") + "a," + activeQuest.uid + ",0";
			
		return save;
	}
	/// <summary>
	/// Reads back GetSaveString's progress (null from an older save), after Player cleared it.
	/// </summary>
	public static void LoadFromString(string save)
	{
		// FindItemByUID for the "a" entry needs the project loaded.
		Init();
		string[] f = save != null ? save.Split(',') : new string[0];
		for(int i = 0; i + 2 < f.Length; i += 3)
		{
			if(f[i] == "a")
				activeQuest = project.FindItemByUID(int.Parse(f[i + 1]));
			else if(f[i].StartsWith("r"))
				replayedQuestsCount[int.Parse(f[i].Substring(1))] = int.Parse(f[i + 1]);
			else
			{
				SaveQuestInfo q = new SaveQuestInfo();
				q.questUID = int.Parse(f[i + 1]);
				q.finishedDay = int.Parse(f[i + 2]);
				solvedQuests[int.Parse(f[i])] = q;
			}
		}
	}
	
	/// <summary>
	/// Leaves activeQuest as it is; ActiveQuestJob_Clear is what resets it.
	/// </summary>
	public static void ClearAllMembers()
	{
		solvedQuests.Clear();
		replayedQuestsCount.Clear();
	}
	
	
	/// <summary>
	/// Also clears the job, so an accepted quest is dropped, and saves only when in town.
	/// </summary>
	public static void TestResetAllSolvedQuests()
	{
		solvedQuests.Clear();
		replayedQuestsCount.Clear();
		Player.job.Clear();
		if(instance)
			instance.FillEnabledQuestsIcons();
		
		Player.RaiseChangesCounter();
		if(Player.IsInBaseOrTown())
			Player.SaveAfterSolvedQuest();
	}
	
	public static void TestSolveActiveSideQuest()
	{
		if(instance)
			instance.SolveActiveQuest();
	}
	
	/// <summary>
	/// Besides listing the entries, moves each stored finish day back 100 days (not below 0), so
	/// waiting delays expire at once; the icons are refreshed to match.
	/// </summary>
	public virtual void OnTestShowSolvedQuests()
	{
		string msg = "Last solved quests:\n";
		foreach(KeyValuePair<int, SaveQuestInfo> i in solvedQuests)
		{
			i.Value.finishedDay = Mathf.Max(i.Value.finishedDay - 100, 0);
			HNGquest.ProjectItem item = project.FindItemByUID(i.Value.questUID);
			if(item != null)
				msg = msg + item.parent.name + " - " + item.name + " [" + item.uid + "]" + '\n';
		}
		Mission_UI.MessageBoxNoTranslate(msg, false, null);
		
		FillEnabledQuestsIcons();
	}
	
	/// <summary>
	/// Builds one clickable row per quest across all lines. Row j carries the uid of the quest
	/// before it, or -1 for a line's first quest, so clicking marks that earlier quest solved and
	/// makes the clicked quest the next offer. Example: with rows 5 units apart, row 3 sits 15
	/// units below the template. The window is shown while rows are built, then it and both
	/// templates are hidden again.
	/// </summary>
	public virtual void FillTestSetSolvedQuests()
	{
		int itemCount = 0;
		testSettingsWindow.SetActive(true);

		for(int i = 0; i < project.root.childs.Count; i = i + 1)
		{
			HNGquest.ProjectItem q = project.root.childs[i];
			if(q.childs.Count == 0)
				continue;
			
			for(int j = 0; j < q.childs.Count; j = j + 1)
			{
				GameObject go = (GameObject)GameObject.Instantiate(
					testSettingsFirstQuestItem, 
					testSettingsFirstQuestItem.transform.position + new Vector3(0, itemCount * (testSettingsNextQuestItem.transform.position.y - testSettingsFirstQuestItem.transform.position.y), 0),
					testSettingsFirstQuestItem.transform.rotation);
				go.transform.parent = testSettingsFirstQuestItem.transform.parent;
				go.SendMessage("MUI_SetParam", j != 0 ? q.childs[j-1].uid : -1);
				go.transform.localScale = testSettingsFirstQuestItem.transform.localScale;
				
				TextMesh mesh = null;
				mesh = (TextMesh)go.GetComponentInChildren(typeof(TextMesh));
				if(mesh)
					mesh.text = q.childs[j].name;
				
				itemCount = itemCount + 1;
			}
		}
		
		Vector2 ssize = testSettingsScroll.size;
		// Adds 5 units of height per row, then the whole size is doubled when applied.
		ssize.y += itemCount * 5;
		testSettingsScroll.SetSize(ssize * 2);
		
		testSettingsWindow.SetActive(false);
		testSettingsFirstQuestItem.SetActive(false);
		testSettingsNextQuestItem.SetActive(false);
	}
	
	/// <summary>
	/// A negative uid resets every line. Otherwise the quest is recorded as the last solved one 100
	/// days ago (not below 0), so the next quest's DelayDays of up to 100 have already passed.
	/// </summary>
	public virtual void OnTestSetSolvedQuestUID(int questUID)
	{
		HNGquest.ProjectItem q = null;

		if(questUID < 0)
		{
			TestResetAllSolvedQuests();
			Mission_UI.MessageBoxNoTranslate("Done.\nQuests will start from begin.", false, null);
		}
		else
		{
			q = project.FindItemByUID(questUID);
			if(q == null)
				Mission_UI.MessageBoxNoTranslate("Not found quest with uid " + questUID, false, null);
			else
			{
				Player.job.Clear();
				SetSolvedQuest(q.parent.uid, q.uid, Mathf.Max(Player.day - 100, 0));
				FillEnabledQuestsIcons();
				
				HNGquest.ProjectItem next = GetNextQuest(q);
				if(next != null)
					Mission_UI.MessageBoxNoTranslate("Done.\nNext quest changed to: " + next.name + " [" + next.uid + "]", false, null);
			}
		}
	}
	
	public virtual void SetSolvedQuest(HNGquest.ProjectItem quest)
	{
		if(quest == null || quest.parent == null)
			return;
		// Ignores null and parentless items, and stamps the current day.
		SetSolvedQuest(quest.parent.uid, quest.uid, Player.day);
	}
	public virtual void SetSolvedQuest(int questLineUID, int questUID, int day)
	{
		// Replaces any earlier record of the line and raises the changes counter so the change is
		// saved.
		SaveQuestInfo q = new SaveQuestInfo();
		q.questUID = questUID;
		q.finishedDay = day;
		solvedQuests[questLineUID] = q;
		Player.RaiseChangesCounter();
	}
	
	public virtual bool IsSolvedQuest(int questUID)
	{
		// A uid the project lookup returns null for counts as solved through the overload below.
		return IsSolvedQuest(project.FindItemByUID(questUID));
	}
	/// <summary>
	/// Null and parentless items count as solved, and a line without a record counts as unsolved.
	/// Otherwise the line's quests are walked in order: meeting the quest first means it is at or
	/// before the recorded one. Example: line A, B, C recorded at B gives A and B solved and C not.
	/// </summary>
	public virtual bool IsSolvedQuest(HNGquest.ProjectItem quest)
	{
		if(RuntimeServices.EqualityOperator(quest, null))
			return true;
		if(RuntimeServices.EqualityOperator(quest.parent, null))
			return true;
		if(!solvedQuests.ContainsKey(quest.parent.uid))
			return false;
			
		SaveQuestInfo saveQuest = (SaveQuestInfo)solvedQuests[quest.parent.uid];
		for(int i = 0; i < quest.parent.childs.Count; i++)
		{
			if(RuntimeServices.EqualityOperator(quest.parent.childs[i], quest))
				return true;
			if(quest.parent.childs[i].uid == saveQuest.questUID)
				return false;
		}
		return false;
	}
	
	public virtual void IncreaseReplayedQuestsCount(int questLineUID)
	{
		// The first increment adds the key with 1, and later ones overwrite it.
		int cnt = GetReplayedQuestsCount(questLineUID);
		if(cnt == 0)
			replayedQuestsCount.Add(questLineUID, 1);
		else
			replayedQuestsCount[questLineUID] = cnt + 1;
	}
	public virtual int GetReplayedQuestsCount(int questLineUID)
	{
		return !replayedQuestsCount.ContainsKey(questLineUID) ? 0 : (int)replayedQuestsCount[questLineUID];
	}
	
	/// <summary>
	/// False when the project is missing, outside town, when the quest is unsolved or unknown, or
	/// once the line has reached maxReplyQuestCount replays.
	/// </summary>
	public virtual bool CanReplaySideQuests(int questUID)
	{
		if(project == null)
			return false;
			
		HNGquest.ProjectItem item = project.FindItemByUID(questUID);
		return Player.IsInBaseOrTown() && IsSolvedQuest(questUID) && item != null && item.parent != null && GetReplayedQuestsCount(item.parent.uid) < maxReplyQuestCount;
	}
	public virtual void OnReplaySideQuests1()
	{
		if(!CanReplaySideQuests(quests1LastQuestUID))
			return;
		
		if(settingsReplaySideQuests1Button)
			settingsReplaySideQuests1Button.SetActive(false);
		
		// Removing the line's record makes GetEnabledQuests offer that line's first quest again.
		int questLineUID = project.FindItemByUID(quests1LastQuestUID).parent.uid;
		IncreaseReplayedQuestsCount(questLineUID);
		solvedQuests.Remove(questLineUID);
		
		Player.SaveAfterSolvedQuest();
		FillEnabledQuestsIcons();
	}
	
	/// <summary>
	/// Picks at most one quest per line: the one after the recorded quest, or the first when there
	/// is no record. A line whose last quest is recorded is finished and offers nothing, and a
	/// recorded uid missing from the line restarts it. The candidate is then dropped if the
	/// player's task is too low, the delay has not passed, the required quest is unsolved, or the
	/// giver or target town cannot be used.
	/// </summary>
	public virtual List<HNGquest.ProjectItem> GetEnabledQuests()
	{
		List<HNGquest.ProjectItem> list = new List<HNGquest.ProjectItem>();
		if(project == null || project.root == null)
			return list;
		
		for(int questsLinesIdx = 0; questsLinesIdx < project.root.childs.Count; questsLinesIdx++)
		{
			HNGquest.ProjectItem questsLine = project.root.childs[questsLinesIdx];
			if(questsLine.childs.Count == 0)
				continue;
			
			int i;
			HNGquest.ProjectItem nextQuest = null;
			SaveQuestInfo saveQuest = null;
			if(solvedQuests.ContainsKey(questsLine.uid))
			{
				saveQuest = (SaveQuestInfo)solvedQuests[questsLine.uid];
				
				for(i = 0; i < questsLine.childs.Count; i++)
					if(questsLine.childs[i].uid == saveQuest.questUID)
						break;
				if(i >= questsLine.childs.Count)
				{
					Debug.LogError("Quest UID " + saveQuest.questUID + " removed - starting over");
					nextQuest = questsLine.childs[0];
				}
				else if(i + 1 < questsLine.childs.Count)
					nextQuest = questsLine.childs[i + 1];
				else
					continue;
			}
			else
				nextQuest = questsLine.childs[0];
			
			if(nextQuest == null)
				continue;
				
			// RequiredTask is compared as an integer against Player.task.
			if(Player.task < (int)nextQuest.EnumValue<eTask>(id_RequiredTask))
				continue;

			// Example: finished on day 10 with DelayDays 3, the next quest is offered from day 13.
			// A line with no record has no delay.
			if(saveQuest != null && Player.day < saveQuest.finishedDay + nextQuest.IntValue(id_DelayDays))
				continue;
			
			int reqQuest = nextQuest.IntValue(id_RequiredQuest);
			// Zero or negative RequiredQuest means no prerequisite.
			if(reqQuest > 0 && !IsSolvedQuest(reqQuest))
				continue;
				
			int giverTown = nextQuest.IntValue(id_GiverTown);
			// A negative GiverTown means any town. Another town's quest is still listed when it
			// has recall text and that town's location is visible, so the player can be sent
			// there.
			if(giverTown >= 0 && Player.area != giverTown)
			{
				if(nextQuest.StringValue(id_OtherTownRecall).Length == 0)
					continue;
				Location otherTown = Map.GetLocation(giverTown);
				if(!otherTown || !otherTown.IsVisible())
					continue;
			}
			
			// A target town that is set but not visible on the map hides the quest; a negative
			// target means no such check.
			if(nextQuest.HaveProperty(id_TargetTown))
			{
				int targetTown = nextQuest.IntValue(id_TargetTown);
				if(targetTown >= 0)
				{
					Location otherTown = Map.GetLocation(targetTown);
					if(!otherTown || !otherTown.IsVisible())
						continue;
				}
			}
				
			list.Add(nextQuest);
		}

		return list;
	}
	
	/// <summary>
	/// Outside town enabledQuests is empty, so every icon is hidden there. While an active quest
	/// exists, only the slot holding it is set up again, and other slots keep their current state.
	/// </summary>
	public virtual void FillEnabledQuestsIcons()
	{
		if(Player.IsInBaseOrTown())
		{
			enabledQuests = GetEnabledQuests();
			enabledQuestsInMission = new List<HNGquest.ProjectItem>();
		}
		else
		{
			enabledQuests = new List<HNGquest.ProjectItem>();
			enabledQuestsInMission = GetEnabledQuests();
		}
		
		for(int i = 0; i < questIngameIcons.Length; i++)
		{
			if(i >= enabledQuests.Count || !questIngameIcons[i])
			{
				if(questIngameIcons[i])
				 	questIngameIcons[i].SetActive(false);
				continue;
			}
			
			if(activeQuest != null && !RuntimeServices.EqualityOperator(enabledQuests[i], activeQuest))
				continue;
			
			
			// Icon material comes from Resources at "Quests/icon_small_" plus the GiverCharacter
			// value; when it is missing this is logged and the icon is still shown with its old
			// material.
			string quest_icon = "Quests/icon_small_" + enabledQuests[i].StringValue(id_GiverCharacter);
			Material m = (Material)Resources.Load(quest_icon);
			if(m)
				questIngameIcons[i].renderer.material = m;
			else
				Debug.LogError(RuntimeServices.Coerce("Not found quest icon material " + quest_icon, typeof(System.String)));
			questIngameIcons[i].SetActive(true);
		}
	}
	
	/// <summary>
	/// Returns the next sibling in the quest's line, or null for the line's last quest or a null
	/// argument.
	/// </summary>
	public virtual HNGquest.ProjectItem GetNextQuest(HNGquest.ProjectItem afterQuest)
	{
		if(afterQuest == null)
			return null;
		HNGquest.ProjectItem q = afterQuest.parent;
		for(int i = 0; i < q.childs.Count; i++)
			if(RuntimeServices.EqualityOperator(q.childs[i], afterQuest))
				return i + 1 < q.childs.Count ? q.childs[i + 1] : null;
		return null;
	}
	
	/// <summary>
	/// With an active quest, any icon shows its briefing, or its description when the briefing is
	/// empty. Otherwise the clicked quest is offered: a quest from another town shows its recall
	/// text and centres the map on that town, and a start dialog opens the take window. A quest
	/// without a start dialog is accepted at once with no window.
	/// </summary>
	public virtual void OnClickSideQuest(int iconIdx)
	{
		HNGquest.ProjectItem quest = null;
		string msg = null;
		
		string[] options = null;
		
		int otherCountry;
		bool showRefuseButton = false;
		bool checkTakeGold = false;
		Boo.Lang.ICallable callback = null;
		
		if(activeQuest != null)
		{
			quest = activeQuest;
			string briefingDialog = quest.StringValue(id_BriefingDialog);
			if(briefingDialog.Length == 0)
				briefingDialog = quest.StringValue(id_Description);
			msg = GetQuestTextWithParams(quest, briefingDialog);
			showRefuseButton = false;
			checkTakeGold = GetQuestType(quest) != eQuestMissionType.dialogOnly && GetQuestType(quest) != eQuestMissionType.dialogCustomChoices;
			callback = new QuestWindowCallback<bool>(WindowQuestBriefiengCallback);
			currWindowQuestType = ShowWindowQuestType.activeQuestBriefing;
		}
		else
		{
			if(RuntimeServices.EqualityOperator(enabledQuests, null) || iconIdx >= enabledQuests.Count)
				return;
			quest = enabledQuests[iconIdx];
			checkTakeGold = false;
			callback = new QuestWindowCallback<bool>(WindowQuestResultCallback);
			
			otherCountry = quest.IntValue(id_GiverTown);
			if(otherCountry >= 0 && Player.area != otherCountry)
			{
				msg = GetQuestTextWithParams(quest, quest.StringValue(id_OtherTownRecall));
				showRefuseButton = false;
				currWindowQuestType = ShowWindowQuestType.otherTownRecall;
				Map.CenterOnLocationAfterOpen(Map.GetLocation(otherCountry), true);
			}
			else
			{
				string startDialog = quest.StringValue(id_StartDialog);
				if(startDialog.Length > 0)
				{
					msg = GetQuestTextWithParams(quest, startDialog);
					// Dialog types are solved on acceptance; they get a refuse button only when
					// there is a briefing or refused text to show afterwards.
					if(GetQuestType(quest) == eQuestMissionType.dialogOnly || GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
					{
						if((quest.HaveValue(id_BriefingDialog) && quest.StringValue(id_BriefingDialog).Length > 0) || (quest.HaveValue(id_RefusedDialog) && quest.StringValue(id_RefusedDialog).Length > 0))
							showRefuseButton = true;
						else
							showRefuseButton = false;
						currWindowQuestType = ShowWindowQuestType.takeDialogOnly;
						
						if(quest.HaveValue(id_TargetTown))
						{
							int targetTown = quest.IntValue(id_TargetTown);
							if(targetTown >= 0)
								Map.CenterOnLocationAfterOpen(Map.GetLocation(targetTown), true);
						}
					}
					else
					{
						showRefuseButton = true;
						currWindowQuestType = ShowWindowQuestType.takeQuestion;
					}
					
					// Custom-choice quests show their CustomChoice entries as buttons, and the
					// window answers with the chosen index instead of a bool.
					if(GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
					{
						options = quest.StringValues(id_CustomChoice);
						for(int i = 0; i < options.Length; i++)
							options[i] = GetQuestTextWithParams(quest, options[i]);
						callback = new QuestWindowCallback<int>(WindowQuestCustomChoicesResultCallback);
					}
				}
				else
				{
					if(GetQuestType(quest) == eQuestMissionType.dialogOnly || GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
						currWindowQuestType = ShowWindowQuestType.takeDialogOnly;
					else
						currWindowQuestType = ShowWindowQuestType.takeQuestion;
					currWindowQuest = quest;
					WindowQuestResultCallback(true);
					return;
				}
			}
		}

		currWindowQuest = quest;
		// The window comes from the treasure-island scene when one exists, otherwise from
		// Mission_UI; name and portrait are keyed by the GiverCharacter value.
		if(TreasureIsland.instance)
			TreasureIsland.instance.windowQuest.ShowText(msg, options, Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)),
				(Material)Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter)), showRefuseButton, checkTakeGold, callback);
		else
			Mission_UI.Instance().windowQuest.ShowText(msg, options, Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)),
				(Material)Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter)), showRefuseButton, checkTakeGold, callback);
	}
	
	/// <summary>
	/// Any choice accepts the quest, which solves it and gives its rewards. The quest is kept in a
	/// local first because WindowQuestResultCallback clears currWindowQuest. Then the
	/// AfterChoiceDialog entry at the same index is shown if one exists. Example: three choices and
	/// two after-dialogs means choice 2 has no follow-up.
	/// </summary>
	public virtual void WindowQuestCustomChoicesResultCallback(int idx)
	{
		HNGquest.ProjectItem quest = currWindowQuest;
		WindowQuestResultCallback(true);
		
		string[] options = quest.StringValues(id_AfterChoiceDialog);
		for(int i = 0; i < options.Length; i++)
			options[i] = GetQuestTextWithParams(quest, options[i]);
			
		if(idx < options.Length)
		{
			string msg = options[idx];
			if(TreasureIsland.instance)
				TreasureIsland.instance.windowQuest.ShowText(msg, null, RuntimeServices.EqualityOperator(quest, null) ? string.Empty :
							Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)),
							(Material)(RuntimeServices.EqualityOperator(quest, null) ? null : Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter))),
							false, false, null);
			else
				Mission_UI.Instance().windowQuest.ShowText(msg, null, RuntimeServices.EqualityOperator(quest, null) ? string.Empty :
							Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)),
							(Material)(RuntimeServices.EqualityOperator(quest, null) ? null : Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter))),
							false, false, null);
		}
	}

	/// <summary>
	/// Handles accept (true) or close/refuse (false) of the take window. Dialog types are solved
	/// and rewarded at once. Other types become the active quest and a job. Afterwards a briefing
	/// window follows an accept, or a refused-dialog window follows a refusal when either text is
	/// present.
	/// </summary>
	public virtual void WindowQuestResultCallback(bool ret)
	{
		HNGquest.ProjectItem hasBriefingQuest = null;
		HNGquest.ProjectItem hasRefusedDialogQuest = null;
		
		if(!ret && currWindowQuest.HaveValue(id_RefusedDialog) && currWindowQuest.StringValue(id_RefusedDialog).Length > 0)
			hasRefusedDialogQuest = currWindowQuest;
		
		// Start gold is deducted on accept before any type-specific step; closing another town's
		// recall takes no quest.
		if(ret && currWindowQuestType != ShowWindowQuestType.otherTownRecall && currWindowQuest.HaveValue(id_StartTakeGold))
			Player.AddGold(-currWindowQuest.IntValue(id_StartTakeGold));

		if(currWindowQuest != null)
		{
			if(GetQuestType(currWindowQuest) == eQuestMissionType.dialogOnly || GetQuestType(currWindowQuest) == eQuestMissionType.dialogCustomChoices)
			{
				if(currWindowQuestType == ShowWindowQuestType.takeDialogOnly)
				{
					if(ret)
					{
						SetSolvedQuest(currWindowQuest);
						AddQuestRewards(currWindowQuest);
						if((currWindowQuest.HaveValue(id_BriefingDialog) && currWindowQuest.StringValue(id_BriefingDialog).Length > 0))
							hasBriefingQuest = currWindowQuest;
					}
				}
			}
			else
			{
				if(currWindowQuestType == ShowWindowQuestType.takeQuestion)
				{
					if(ret)
					{
						// Both the treasure and the attack branches below read activeQuest, so it
						// is set before the job is created.
						activeQuest = currWindowQuest;
						
						// Treasure quests use the closest treasure island to the target town, or
						// to the current area when the target is negative. With no island the
						// acceptance is dropped and the start gold given back.
						if(GetQuestType(activeQuest) == eQuestMissionType.findTreasure)
						{
							int country = activeQuest.IntValue(id_TargetTown);
							if(country < 0)
								country = Player.area;
							
							PairTownTreasureIsland pt = Map.SelectClosestTreasureIsland(country);
							if(pt == null)
							{
								if(activeQuest.HaveValue(id_StartTakeGold))
									Player.AddGold(activeQuest.IntValue(id_StartTakeGold));
								activeQuest = null;
								return;
							}
	
							Player.job.ActivateSideQuest(pt.townId, pt.treasureIslandId);
						}
						else
							Player.job.ActivateSideQuest(GenerateActiveQuestArea(), -1);
							
						// Attacking a town the player already holds first gives it back to its
						// original party. If the target's party is the home party, the player's
						// home party becomes freelancer.
						if(GetQuestType(activeQuest) == eQuestMissionType.attackTown)
						{
							Location loc = Map.GetLocation(activeQuest.IntValue(id_TargetTown));
							if(Player.IsConqueredTown(activeQuest.IntValue(id_TargetTown)))
							{
								Player.RemoveTown(activeQuest.IntValue(id_TargetTown));
								if(loc)
									loc.RestoreOriginalParty();
							}
							
							if(loc && loc.party == Player.homeParty)
								Player.SetHomeParty(eParty.freelancer);
						}
						
						hasBriefingQuest = activeQuest;
					}
				}
			}
		}

		// The window state is reset before the icons refresh and before any follow-up window sets
		// its own type.
		currWindowQuest = null;
		currWindowQuestType = ShowWindowQuestType.none;
		

		FillEnabledQuestsIcons();

		if(hasBriefingQuest != null && hasBriefingQuest.HaveValue(id_BriefingDialog))
		{
			string msg = hasBriefingQuest.StringValue(id_BriefingDialog);
			if(msg.Length > 0)
			{
				msg = GetQuestTextWithParams(hasBriefingQuest, msg);
				currWindowQuestType = ShowWindowQuestType.activeQuestBriefing;
				if(TreasureIsland.instance)
					TreasureIsland.instance.windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + hasBriefingQuest.StringValue(id_GiverCharacter)),
						(Material)Resources.Load("Quests/icon_" + hasBriefingQuest.StringValue(id_GiverCharacter)), false,
						GetQuestType(hasBriefingQuest) != eQuestMissionType.dialogOnly && GetQuestType(hasBriefingQuest) != eQuestMissionType.dialogCustomChoices, new QuestWindowCallback<bool>(WindowQuestBriefiengCallback));
				else
					Mission_UI.Instance().windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + hasBriefingQuest.StringValue(id_GiverCharacter)),
						(Material)Resources.Load("Quests/icon_" + hasBriefingQuest.StringValue(id_GiverCharacter)), false,
						GetQuestType(hasBriefingQuest) != eQuestMissionType.dialogOnly && GetQuestType(hasBriefingQuest) != eQuestMissionType.dialogCustomChoices, new QuestWindowCallback<bool>(WindowQuestBriefiengCallback));
			}
		}
		else if(hasRefusedDialogQuest != null && hasRefusedDialogQuest.HaveValue(id_RefusedDialog))
		{
			string msg = hasRefusedDialogQuest.StringValue(id_RefusedDialog);
			if(msg.Length > 0)
			{
				msg = GetQuestTextWithParams(hasRefusedDialogQuest, msg);
				currWindowQuestType = ShowWindowQuestType.takeRefused;
				if(TreasureIsland.instance)
					TreasureIsland.instance.windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + hasRefusedDialogQuest.StringValue(id_GiverCharacter)),
						(Material)Resources.Load("Quests/icon_" + hasRefusedDialogQuest.StringValue(id_GiverCharacter)), false, false, null);
				else
					Mission_UI.Instance().windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + hasRefusedDialogQuest.StringValue(id_GiverCharacter)),
						(Material)Resources.Load("Quests/icon_" + hasRefusedDialogQuest.StringValue(id_GiverCharacter)), false, false, null);
			}
		}
	}
	
	/// <summary>
	/// Declining the briefing drops the job and restores the icons; accepting needs nothing
	/// further.
	/// </summary>
	public virtual void WindowQuestBriefiengCallback(bool ret)
	{
		if(!ret)
		{
			Player.job.Clear();
			FillEnabledQuestsIcons();
		}
	}
		
	/// <summary>
	/// Formats a quest text with arguments in this order: giver city, target city, next city, cargo
	/// name, cargo amount, start gold, reward list. Only cargo quests fill the two cargo slots. A
	/// negative giver or target town resolves to the current area. An unknown type is logged and
	/// yields an empty string.
	/// </summary>
	public virtual string GetQuestTextWithParams(HNGquest.ProjectItem quest, string trl)
	{
		if(quest == null)
			return string.Empty;
		
		eQuestMissionType type = GetQuestType(quest);
		string msg = string.Empty;
		string rewardsStr = GetQuestRewardText(quest, false);
		string giverCity = string.Empty;
		if(quest.HaveValue(id_GiverTown))
		{
			int giverTown = quest.IntValue(id_GiverTown);
			Location tmp = Map.GetLocation(giverTown < 0 ? Player.area : giverTown);
			if(tmp)
				giverCity = tmp.lName;
		}
		string targetCity = string.Empty;
		if(quest.HaveValue(id_TargetTown))
		{
			int targetTown = quest.IntValue(id_TargetTown);
			Location tmp = Map.GetLocation(targetTown < 0 ? Player.area : targetTown);
			if(tmp)
				targetCity = tmp.lName;
		}
		string nextCity = string.Empty;
		// The next city is the next quest's giver town when that town resolves to a location;
		// otherwise it is the target city, or the giver city when there is no target.
		HNGquest.ProjectItem nextQuest = GetNextQuest(quest);
		if(nextQuest != null)
		{
			int giverTown = nextQuest.IntValue(id_GiverTown);
			if(giverTown >= 0)
			{
				Location tmp = Map.GetLocation(giverTown);
				if(tmp)
					nextCity = tmp.lName;
				else if(targetCity.Length > 0)
					nextCity = targetCity;
				else
					nextCity = giverCity;
			}
			else if(targetCity.Length > 0)
				nextCity = targetCity;
			else
				nextCity = giverCity;
		}
		string startGold = string.Empty;
		if(quest.HaveValue(id_StartTakeGold))
			startGold = quest.IntValue(id_StartTakeGold).ToString();
				
		if(type == eQuestMissionType.dialogOnly)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.sailToTown)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.transportCargoToTown)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, Cargo.GetName(quest.EnumValue<eCargo>(id_CargoType)), quest.IntValue(id_CargoAmount).ToString(), startGold, rewardsStr);
		else if(type == eQuestMissionType.attackTown)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.escortShip)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.sinkShip)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.captureShip)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.rescueShip)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.findTreasure)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else if(type == eQuestMissionType.dialogCustomChoices)
			msg = Trl.GetFormat(trl, giverCity, targetCity, nextCity, string.Empty, string.Empty, startGold, rewardsStr);
		else
			Debug.LogError("Unknown type: " + type);
				
		return msg;
	}
	
	/// <summary>
	/// Lists rewards in a fixed order (gold, skill, rubies, treasure map, blueprints, ships),
	/// separated by ", " or by newlines when endL is set. Gold is shown as an absolute value.
	/// Example: 500 gold and one blueprint give the gold text, ", ", then the blueprint text.
	/// </summary>
	public virtual string GetQuestRewardText(HNGquest.ProjectItem quest, bool endL)
	{
		if(quest == null)
			return string.Empty;
		string rewardsStr = string.Empty;
		if(quest.HaveValue(id_RewardGold))
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL ? ", " : "\n");
			rewardsStr = rewardsStr + Trl.GetFormat("tQuestRewardGoldFormat", Mathf.Abs(quest.IntValue(id_RewardGold)).ToString());
		}
		if(quest.HaveValue(id_RewardSkill))
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL ? ", " : "\n");
			rewardsStr = rewardsStr + Trl.GetFormat("tQuestRewardSkillPointsFormat", quest.IntValue(id_RewardSkill).ToString());
		}
		if(quest.HaveValue(id_RewardRuby))
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL? ", " : "\n");
			rewardsStr = rewardsStr + Trl.GetFormat("tQuestRewardRubyFormat", quest.IntValue(id_RewardRuby).ToString());
		}
		if(quest.HaveValue(id_RewardTreasureMap))
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL ? ", " : "\n");
			rewardsStr = rewardsStr + Trl.Get("tQuestRewardTreasureMapFormat");
		}
		int[] blueprints = quest.IntValues(id_RewardBlueprint);
		for(int i = 0; i < blueprints.Length; i++)
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL ? ", " : "\n");
			rewardsStr = rewardsStr + Trl.GetFormat("tQuestRewardBlueprintFormat", ShipData.GetTypeName(blueprints[i]));
		}
		int[] ships = quest.IntValues(id_RewardShip);
		for(int i = 0; i < ships.Length; i++)
		{
			if(rewardsStr.Length > 0)
				rewardsStr = rewardsStr + (!endL ? ", " : "\n");
			rewardsStr = rewardsStr + Trl.GetFormat("tQuestRewardShipFormat", ShipData.GetTypeName(ships[i]));
		}
		return rewardsStr;
	}
	
	/// <summary>
	/// Gold is added with its sign. The extra base only sets the flag that Update acts on. Crew is
	/// refilled only when a ship exists, and each blueprint adds 100 plans.
	/// </summary>
	public virtual void AddQuestRewards(HNGquest.ProjectItem quest)
	{
		if(quest == null)
			return;

		if(quest.HaveValue(id_RewardGold))
			Player.AddGold(quest.IntValue(id_RewardGold));
		if(quest.HaveValue(id_RewardSkill))
			Player.AddSkillPoints(quest.IntValue(id_RewardSkill));
		if(quest.HaveValue(id_RewardRuby))
			Player.AddRubiesFromOtherSource(quest.IntValue(id_RewardRuby));
		if(quest.HaveValue(id_RewardTreasureMap))
			Player.FoundNextTreasureMap_FromQuestReward(quest.IntValue(id_RewardTreasureMap));
		if(quest.HaveValue(id_RewardExtraBase))
			addExtraBaseAsReward = true;
		if(quest.HaveValue(id_RewardFillCrew) && ShipControl.Instance() && ShipControl.GetShip())
			ShipControl.GetShip().RepairCrew((float)quest.IntValue(id_RewardFillCrew));
		int[] blueprints = quest.IntValues(id_RewardBlueprint);
		for(int i = 0; i < blueprints.Length; i++)
			Player.AddShipPlans(blueprints[i], 100);
		int[] ships = quest.IntValues(id_RewardShip);
		for(int j = 0; j < ships.Length; j++)
			Player.CreateBoughtShip(ships[j], string.Empty);
	}

	/// <summary>
	/// True for types completed in or around towns, false for those played on a generated mission;
	/// an unknown type is logged and treated as a town type.
	/// </summary>
	public virtual bool IsQuestAtTown(eQuestMissionType type)
	{
		switch (type)
		{
		case (eQuestMissionType.dialogOnly):
		case (eQuestMissionType.sailToTown):
		case (eQuestMissionType.transportCargoToTown):
		case (eQuestMissionType.attackTown):
		case (eQuestMissionType.escortShip):
		case (eQuestMissionType.dialogCustomChoices):
			return true;
		case (eQuestMissionType.sinkShip):
		case (eQuestMissionType.captureShip):
		case (eQuestMissionType.rescueShip):
		case (eQuestMissionType.findTreasure):
			return false;
		}
		Debug.LogError("Unknown type: " + type);
		return true;
	}
	public virtual bool IsQuestAtMission(eQuestMissionType type)
	{
		return !IsQuestAtTown(type);
	}
	public virtual eQuestMissionType GetQuestType(HNGquest.ProjectItem quest)
	{
		return quest.EnumValue<eQuestMissionType>(id_MissionType);
	}
	
	/// <summary>
	/// Town types go straight to their TargetTown. Mission types search outward from the target
	/// town, or the current area when the target is missing or negative. The radii are 150, 250 and
	/// 350 among free locations, then 1000 among any mission location, and the result is 0 when
	/// nothing is found.
	/// </summary>
	public virtual int GenerateActiveQuestArea()
	{
		if(activeQuest == null)
			return 0;
		
		if(IsQuestAtTown(GetQuestType(activeQuest)))
			return activeQuest.IntValue(id_TargetTown);
			
		int startArea;
		
		// search around target or current town
		if(activeQuest.HaveValue(id_TargetTown))
		{
			startArea = activeQuest.IntValue(id_TargetTown);
			if(startArea < 0)
				startArea = Player.area;
		}
		else
			startArea = Player.area;
		
		int[] possibleAreas = Map.GetFreeMissionLocationAround(startArea, 150);
		if(possibleAreas == null)
			possibleAreas = Map.GetFreeMissionLocationAround(startArea, 250);
		if(possibleAreas == null)
			possibleAreas = Map.GetFreeMissionLocationAround(startArea, 350);
		if(possibleAreas == null)
			possibleAreas = Map.GetMissionLocationAround(startArea, 1000);
		
		if(possibleAreas == null)
			return 0;
		
		// Seeding with the day makes the pick repeat on the same day; the global seed is put back
		// afterwards.
		int oldSeed = Random.seed;
		Random.seed = Player.day;
		int area = (int)possibleAreas[Random.Range(0, possibleAreas.Length)];
		Random.seed = oldSeed;
		return area;
	}

	/// <summary>
	/// Records, rewards, clears the job, refreshes the icons and saves when in town. When there is
	/// finished text, closing it on the treasure island restarts the game level, while the
	/// Mission_UI window gets no callback.
	/// </summary>
	public virtual void SolveActiveQuest()
	{
		if(activeQuest != null)
		{
			SetSolvedQuest(activeQuest);
			AddQuestRewards(activeQuest);
				
			if(activeQuest.StringValue(id_FinishedDialog).Length > 0)
			{
				string msg = GetQuestTextWithParams(activeQuest, activeQuest.StringValue(id_FinishedDialog));
				if(TreasureIsland.instance)
					TreasureIsland.instance.windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)),
						(Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, new QuestWindowCallback<bool>(SolveQuestMessageCallback));
				else
					Mission_UI.Instance().windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)),
							(Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, null);
	
				SoundManager.Play(eSoundFX.mission_succeed);
			}
			
			Player.job.Clear();
			
			if(instance)
				instance.FillEnabledQuestsIcons();

			if(Player.IsInBaseOrTown())
				Player.SaveAfterSolvedQuest();
		}
	}
	public virtual void SolveQuestMessageCallback(bool ret)
	{
		StartCoroutine_Auto(RestartMission());
	}
	
	public virtual void FailActiveQuest()
	{
		FailActiveQuest(false, true, string.Empty);
	}
	public virtual void FailActiveQuest(bool restartMission, bool showFailedDialog)
	{
		FailActiveQuest(restartMission, showFailedDialog, string.Empty);
	}
	/// <summary>
	/// A non-empty failedDialogId replaces the FailedDialog key. Outside town, closing the message
	/// restarts the game level. The job is cleared and the icons refreshed whether or not text was
	/// shown.
	/// </summary>
	public virtual void FailActiveQuest(bool restartMission, bool showFailedDialog, string failedDialogId)
	{
		if(activeQuest != null)
		{
			if(showFailedDialog)
			{
				string failedDialog = activeQuest.StringValue(failedDialogId.Length > 0 ? failedDialogId : id_FailedDialog);
				if(failedDialog.Length > 0)
				{
					string msg = GetQuestTextWithParams(activeQuest, failedDialog);
					if(TreasureIsland.instance)
						TreasureIsland.instance.windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)),
							(Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, !Player.IsInBaseOrTown() ? new QuestWindowCallback<bool>(WindowQuestRestartMissionCallback) : null);
					else
						Mission_UI.Instance().windowQuest.ShowText(msg, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)),
							(Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, !Player.IsInBaseOrTown() ? new QuestWindowCallback<bool>(WindowQuestRestartMissionCallback) : null);
					
					SoundManager.Play(eSoundFX.mission_failed);
				}
			}

			Player.job.Clear();
			if(instance)
				instance.FillEnabledQuestsIcons();
		}
	}
	public virtual void WindowQuestRestartMissionCallback(bool ret)
	{
		StartCoroutine_Auto(RestartMission());
	}
	
	/// <summary>
	/// Unpausing first matters because WaitForSeconds counts scaled time and would never finish at
	/// timeScale 0. After a one-second fade the game level is reloaded.
	/// </summary>
	public virtual IEnumerator RestartMission()
	{
		if(!TreasureIsland.instance)
			Mission_UI.Instance().RestartMission();

		float fadeTime = 1.0f;
		string sceneName = LoadingLevel.levelGame;
		
		if(Time.timeScale == 0) Time.timeScale = 1;
		MUI_Fade.Out(fadeTime);
		yield return new WaitForSeconds(fadeTime);
		
		Application.LoadLevel(sceneName);
	}
	
	/// <summary>
	/// Arriving at the target solves the quest. Being in any other area numbered below 200 that is
	/// not the job's start area fails it.
	/// </summary>
	public virtual void CheckFinished_SailToTown()
	{
		if(Player.area == activeQuest.IntValue(id_TargetTown))
			SolveActiveQuest();
		if(Player.area < 200 && Player.area != Player.job.GetStartArea())
			FailActiveQuest();
	}
	
	public virtual void CheckFinished_TransportCargoToTown()
	{
		if(Player.area == activeQuest.IntValue(id_TargetTown))
		{
			eCargo cargo = activeQuest.EnumValue<eCargo>(id_CargoType);
			int amount = activeQuest.IntValue(id_CargoAmount);
			// Only the required amount is removed. Example: 20 needed and 25 carried leaves 5;
			// carrying 15 fails with the no-cargo text.
			if(Player.CountCargoInAllShips(cargo) >= amount)
			{
				Player.ClearCargoInAllShips(cargo, amount);
				SolveActiveQuest();
			}
			else
				FailActiveQuest(false, true, id_FailedDialogNoCargo);
		}
		if(Player.area < 200 && Player.area != Player.job.GetStartArea())
			FailActiveQuest();
	}
	
	public virtual void CheckFinished_EscortShip()
	{
		if(Player.area == activeQuest.IntValue(id_TargetTown))
			SolveActiveQuest();
		if(Player.area < 200 && Player.area != Player.job.GetStartArea())
			FailActiveQuest();
	}
	
	/// <summary>
	/// Only fails here; success comes through ActiveQuestJob_OnVictory.
	/// </summary>
	public virtual void CheckFinished_AttackTown()
	{
		if(Player.area < 200 && Player.area != Player.job.GetStartArea() && Player.area != activeQuest.IntValue(id_TargetTown))
			FailActiveQuest();
	}
	/// <summary>
	/// Fails when the player is in neither the job area nor its start area, or in open world, and
	/// reports whether it failed.
	/// </summary>
	public virtual bool CheckFinishedOnMission_WrongArea()
	{
		if(Player.area != Player.job.GetArea() && Player.area != Player.job.GetStartArea() || Player.openWorld)
		{
			FailActiveQuest();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ActiveQuestJob_FoundTreasureOnIsland is the path that solves treasure quests.
	/// </summary>
	public virtual bool CheckFinished_FindTreasure()
	{
		// when find, need call SolveActiveQuest();
		return false;
	}
	
	
	// interface
	
	public static eQuestMissionType ActiveQuestJob_QuestType()
	{
		// Falls back to dialogOnly when there is no instance or no active quest.
		return instance && activeQuest != null ? instance.GetQuestType(activeQuest) : eQuestMissionType.dialogOnly;
	}
	
	/// <summary>
	/// Routes the active quest to its type's arrival check; dialog types have none, and the result
	/// is always an empty string.
	/// </summary>
	public static string ActiveQuestJob_Check()
	{
		if(!instance || activeQuest == null)
			return string.Empty;
		
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		if(type == eQuestMissionType.dialogOnly)
		{
		}
		else if(type == eQuestMissionType.sailToTown)
			instance.CheckFinished_SailToTown();
		else if(type == eQuestMissionType.transportCargoToTown)
			instance.CheckFinished_TransportCargoToTown();
		else if(type == eQuestMissionType.attackTown)
			instance.CheckFinished_AttackTown();
		else if(type == eQuestMissionType.escortShip)
			instance.CheckFinished_EscortShip();
		else if(type == eQuestMissionType.sinkShip)
			instance.CheckFinishedOnMission_WrongArea();
		else if(type == eQuestMissionType.captureShip)
			instance.CheckFinishedOnMission_WrongArea();
		else if(type == eQuestMissionType.rescueShip)
			instance.CheckFinishedOnMission_WrongArea();
		else if(type == eQuestMissionType.findTreasure)
			instance.CheckFinished_FindTreasure();
		else if(type == eQuestMissionType.dialogCustomChoices)
		{
		}
		else
			Debug.LogError("Unknown type: " + type);
		return string.Empty;
	}
	/// <summary>
	/// The quest uid seeds generation so the same quest gives the same content each time.
	/// </summary>
	public static int ActiveQuestJob_GetRandomSeedFromQuest()
	{
		return instance && activeQuest != null ? activeQuest.uid : 0;
	}
	public static void ActiveQuestJob_Clear()
	{
		activeQuest = null;
	}
	
	public static string ActiveQuestJob_LocationText()
	{
		return ActiveQuestJob_DescriptionText();
	}
	
	public static string ActiveQuestJob_DescriptionText()
	{
		if(!instance || activeQuest == null)
			return string.Empty;
		
		string msg = null;
		string desc = activeQuest.StringValue(id_Description);
		if(desc.Length > 0)
			msg = instance.GetQuestTextWithParams(activeQuest, desc);
		else
			msg = instance.GetQuestTextWithParams(activeQuest, activeQuest.StringValue(id_BriefingDialog));
		return msg;
	}
	public static bool ActiveQuestJob_IsOnMission()
	{
		if(!instance || activeQuest == null)
			return false;
			
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return instance.IsQuestAtMission(type);
	}
	/// <summary>
	/// Solves only when the player is in the job area. Returns true only if the quest had finished
	/// text to show.
	/// </summary>
	public static bool ActiveQuestJob_OnVictory()
	{
		if(!instance || activeQuest == null)
			return false;
		
		if(Player.area == Player.job.GetArea())
		{
			bool msgWin = activeQuest.StringValue(id_FinishedDialog).Length > 0;
			instance.SolveActiveQuest();
			if(msgWin)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Fails when in the job area, in a generated mission or in open world. The failed text is
	/// shown only while the player still has ships. Returns true when ships remain and the quest
	/// has failed text.
	/// </summary>
	public static bool ActiveQuestJob_OnDefeat()
	{
		if(!instance || activeQuest == null)
			return false;

		if(Player.area == Player.job.GetArea() || Player.IsGeneratedMission() || Player.openWorld)
		{
			bool msgLost = activeQuest.StringValue(id_FailedDialog).Length > 0;
			bool restartMission = true;
			if(!ShipControl.HasShips())
				restartMission = false;
			instance.FailActiveQuest(true, restartMission);
			if(restartMission)
			{
				if(msgLost)
					return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Negative TargetShip entries become a military ship for Player.maxMap, seeded by quest uid so
	/// each call gives the same list. Example: [-1, 4] gives [some ship type, 4].
	/// </summary>
	public static int[] ActiveQuestJob_GetMissionEnemyShips()
	{
		if(!instance || activeQuest == null)
			return new int[0];

		int[] ships = activeQuest.IntValues(id_TargetShip);
		int[] shipsOut = new int[ships.Length];
		
		int oldSeed = Random.seed;
		Random.seed = activeQuest.uid;
		for(int i = 0; i < ships.Length; i++)
			if(ships[i] < 0)
				shipsOut[i] = ShipData.GetMilitaryShip(Player.maxMap);
			else
				shipsOut[i] = ships[i];
		Random.seed = oldSeed;
		return shipsOut;
	}
	
	public static eParty ActiveQuestJob_GetMissionEnemyParty()
	{
		return instance && activeQuest != null ? activeQuest.EnumValue<eParty>(id_TargetParty) : eParty.pirate;
	}
	
	public static eAI ActiveQuestJob_GetMissionEnemyAIBehaviour()
	{
		// Defaults to SpaceSharkChase when there is no quest or no TargetAIBehaviour.
		return instance && activeQuest != null ? (activeQuest.HaveValue(id_TargetAIBehaviour) ? activeQuest.EnumValue<eAI>(id_TargetAIBehaviour) : eAI.SpaceSharkChase) : eAI.SpaceSharkChase;
	}
	
	public static bool ActiveQuestJob_IsMissionCapture()
	{
		if(!instance || activeQuest == null)
			return false;
			
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return type == eQuestMissionType.captureShip;
	}
	
	public static bool ActiveQuestJob_IsMissionAttackTown()
	{
		if(!instance || activeQuest == null)
			return false;
			
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return type == eQuestMissionType.attackTown;
	}
	
	public static bool ActiveQuestJob_IsMissionFindTreasure()
	{
		if(!instance || activeQuest == null)
			return false;
			
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return type == eQuestMissionType.findTreasure;
	}
	
	public static int ActiveQuestJob_GetMissionFindTreasureDifficulty()
	{
		if(!instance || activeQuest == null)
			return 0;
		
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return type == eQuestMissionType.findTreasure ? activeQuest.IntValue(id_TreasureDifficulty) : 0;
	}
	
	public static void ActiveQuestJob_FoundTreasureOnIsland()
	{
		if(!instance || activeQuest == null)
			return;
		
		if(!ActiveQuestJob_IsMissionFindTreasure())
			return;
			
		instance.SolveActiveQuest();
	}
	
	public static bool ActiveQuestJob_FailedTreasureOnIsland()
	{
		if(!instance || activeQuest == null)
			return false;
		
		if(!ActiveQuestJob_IsMissionFindTreasure())
			return false;
		
		bool msgLost = activeQuest.StringValue(id_FailedDialog).Length > 0;
		instance.FailActiveQuest(true, true);
		if(msgLost)
			return true;
		return false;
	}
	
	/// <summary>
	/// -1 when there is no instance, no quest, the type is not capture, or TargetCount is absent.
	/// </summary>
	public static int ActiveQuestJob_GetMinimumCaptureShipCount()
	{
		if(!instance || activeQuest == null)
			return -1;
		if(!ActiveQuestJob_IsMissionCapture())
			return -1;
		return activeQuest.HaveValue(id_TargetCount) ? activeQuest.IntValue(id_TargetCount) : -1;
	}
	
	public static bool ActiveQuestJob_IsMissionEscort()
	{
		if(!instance || activeQuest == null)
			return false;
			
		eQuestMissionType type = instance.GetQuestType(activeQuest);
		return type == eQuestMissionType.escortShip;
	}
	
	/// <summary>
	/// Negative entries become a civil ship for Player.maxMap, seeded by quest uid as for the enemy
	/// ships.
	/// </summary>
	public static int[] ActiveQuestJob_GetEscortedShips()
	{
		if(!instance || activeQuest == null)
			return new int[0];

		int[] ships = activeQuest.IntValues(id_EscortedShip);
		int[] shipsOut = new int[ships.Length];
		
		int oldSeed = Random.seed;
		Random.seed = activeQuest.uid;
		for(int i = 0; i < ships.Length; i++)
			if(ships[i] < 0)
				shipsOut[i] = ShipData.GetCivilShip(Player.maxMap);
			else
				shipsOut[i] = ships[i];
		Random.seed = oldSeed;
		return shipsOut;
	}

	public static string[] ActiveQuestJob_GetEscortedShipsNames()
	{
		if(!instance || activeQuest == null)
			return new string[0];
		string[] shipsNames = activeQuest.StringValues(id_EscortedShipName);
		return shipsNames;
	}

	public static eParty ActiveQuestJob_GetEscortedParty()
	{
		return instance && activeQuest != null ? activeQuest.EnumValue<eParty>(id_EscortedParty) : eParty.pirate;
	}
	
	/// <summary>
	/// Same seeded replacement as the escorted ships, using RescueShip entries.
	/// </summary>
	public static int[] ActiveQuestJob_GetRescueShips()
	{
		if(!instance || activeQuest == null)
			return new int[0];
		
		int[] ships = activeQuest.IntValues(id_RescueShip);
		int[] shipsOut = new int[ships.Length];
		int oldSeed = Random.seed;
		Random.seed = activeQuest.uid;
		for(int i = 0; i < ships.Length; i++)
			if(ships[i] < 0)
				shipsOut[i] = ShipData.GetCivilShip(Player.maxMap);
			else
				shipsOut[i] = ships[i];
		Random.seed = oldSeed;
		return shipsOut;
	}

	public static string[] ActiveQuestJob_GetRescueShipsNames()
	{
		if(!instance || activeQuest == null)
			return new string[0];
		string[] shipsNames = activeQuest.StringValues(id_RescueShipName);
		return shipsNames;
	}

	public static eParty ActiveQuestJob_GetRescueParty()
	{
		return instance && activeQuest != null ? activeQuest.EnumValue<eParty>(id_RescueParty) : eParty.pirate;
	}
	
	public static bool IsSelectingExtraBaseAsReward()
	{
		return instance ? instance.addExtraBaseAsReward : false;
	}
	
	/// <summary>
	/// Clearing the flag stops Update from clicking the map button.
	/// </summary>
	public static void OnSelectedExtraBaseAsReward(int area)
	{
		if(!instance)
			return;

		instance.addExtraBaseAsReward = false;
		Player.AddExtraBaseReward(area);
	}
	
	/// <summary>
	/// Reads whichever list matches where the player is now; a negative GiverTown never matches.
	/// </summary>
	public static bool IsEnabledQuestsGiverTown(int area)
	{
		if(!instance)
			return false;
		
		List<HNGquest.ProjectItem> checkQuestArray = null;

		if(Player.IsInBaseOrTown())
			checkQuestArray = instance.enabledQuests;
		else
			checkQuestArray = instance.enabledQuestsInMission;
			
		if(checkQuestArray == null)
			return false;
		
		for(int i = 0; i < checkQuestArray.Count; i++)
		{
			int giverTown = checkQuestArray[i].IntValue(id_GiverTown);
			if(giverTown >= 0 && giverTown == area)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Wraps a typed handler as a Boo ICallable for the quest window, converting the window's first
	/// argument to T with Convert.ChangeType: a bool for accept/refuse, or an int for a custom
	/// choice.
	/// </summary>
	sealed class QuestWindowCallback<T> : Boo.Lang.ICallable
	{
		System.Action<T> handler;
		
		public QuestWindowCallback(System.Action<T> handler)
		{
			this.handler = handler;
		}
		
		public object Call(object[] args)
		{
			handler((T)System.Convert.ChangeType(args[0], typeof(T)));
			return null;
		}
	}
}
