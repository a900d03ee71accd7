/*
 * Drives the numbered task sequence held in Player.task. Update polls the current task's condition
 * on a throttle, then steps forward with NextTask or jumps with SetTask. Both reset subTask,
 * activate the configured windows, hide the listed objects and raise Player's changes counter.
 * Other code reports events through static calls that set flags for Update to read; some calls
 * count only while the matching task is active.
 */
using UnityEngine;

[System.Serializable]
public class TaskManager : MonoBehaviour {
	
	public GameObject[] windowToOpen;
	public GameObject[] objectToHide;
	
	/// <summary>
	/// Set in Awake; the static OpenWindow, NextTask and SetTask all go through it.
	/// </summary>
	private static TaskManager inst;
	
	/// <summary>
	/// Reset in Awake, unlike the other flags.
	/// </summary>
	static bool townsSolved = false;
	public static bool windowOpened = false;
	public static bool movedCargo = false;
	public static bool attackTown = false;
	static bool abordageDone = false;
	
	
	/// <summary>
	/// Next time the task check may run, in whole seconds.
	/// </summary>
	int time;
	
	public void Awake()
	{
		inst = this; 
		time = (int)(Time.time + 2);
		townsSolved = false;
	}
	
	public static void OpenWindow()
	{
		foreach(GameObject go in inst.windowToOpen) {
			go.SetActive(true);
		}
		windowOpened = true;
		
		foreach(GameObject go in inst.objectToHide) {
			go.SetActive(false);
		}
	}
	
	public void Update()
	{
		// Patch: loaded old save - should use subtask n
		if(Player.task == 4 && ShipControl.GetShip() && ShipControl.GetShip().HullCondition(true)>0.95f && ShipControl.GetShip().HullCondition(false)>0.95f)
				Player.subTask = 1;
		
		// These subTask adjustments run every frame, ahead of the throttle and the sailing and UI
		// checks.
		if(Player.task == 20 && Player.GetSkillPoints()==0 && Player.area<200)
				Player.subTask = 1;
			
		// Tasks are checked only when due, while not sailing and with the in-game UI visible.
		if(time>Time.time || Player.isSailing || !IngameUI.IsVisible()) return;
		
		// The int cast truncates, so with Time.time 10.7 and the 0.5 s interval the next check is
		// at 11, only 0.3 s later.
		if(Player.task>16)
			time = (int)(Time.time + 5);
		else	
			time = (int)(Time.time + 0.5f);
		
		switch(Player.task)
		{
			case(1): NextTask(); break;
			case(2): 
			if( Player.area==101)
				NextTask(); 
             break;
			case(3): 
			// An empty hold swaps the current ship for a new one with lowered hull values; the old
			// ship is captured first so it can be removed after the new one is active.
			if(ShipControl.GetShip() && ShipControl.GetShip().manifest.hold.GetTotalWeight()<1)
			{
				if(Player.GetGold()<60) Player.SetGold(60);
				
				Ship ship = ShipControl.GetShip();
				Manifest m = Player.AddShip(304); // smuggler
				m.hull = m.GetHull()-10;
				m.hullLeft = m.GetHullLeft()-15;
				Player.SpawnNewShip(m, false);
				m.activeShip = true;
				m.myName = Trl.Get("tFirstShipName");
				
				Player.RemoveShip(ship.manifest);
				Message.Hide();
				NextTask(); 
			}
			break;
			
			case(4): if(ShipControl.GetShip() && ShipControl.GetShip().HullCondition(true)>0.95f && ShipControl.GetShip().HullCondition(false)>0.95f)
						{
							Player.GenerateSecondMission();
							
							NextTask(); 
						} break;
			case(5): if(Player.area>200) NextTask();
				break;	
			case(6):
				break;
			case(7):
				if( Player.area==101) {
					// Counts gold plus cargo sale value: 20 gold and 30 of cargo make 50, so 10
					// gold is added.
					int playerGoldLock = Player.GetGold()+ShipControl.GetShip().manifest.hold.GetTotalSellCargoValue();
					
					if(playerGoldLock<60) 
						Player.AddGold(60-playerGoldLock);
					
					float sliderValue;
					// Uses gold after the top-up: 200 gold gives 0.25, while 50 or less gives 1.
					if(Player.GetGold()>50)
						sliderValue = 50f/Player.GetGold();
					else
						sliderValue = 1;
					
					MUI_data.SetFloat(eSlider.ent_nextMission_lockRange, sliderValue);
					
					SetTask(8);
					
					Debug.Log(Player.GetGold()+"  had "+playerGoldLock + " hmul "+sliderValue);
				}				
				break;
			case(8):
				if(IsReadyForBattle())
				{	
					Player.maxBaseArea = -1; // reset 
					NextTask();
				}	break;
			// Cleared on every check at this task, so task 10 advances only after something else
			// sets it to 0.
			case(9): Player.maxBaseArea = -1; // reset
						if(Player.area==0) 
							NextTask(); break;	
			case(10): 
						if(Player.area!=0) 
						{
							// Goes back to task 9 without OpenWindow or the changes counter; only
							// windowOpened is cleared.
							Player.task = 9; // not arrived flag
							windowOpened = false;
						}
						else if(Player.maxBaseArea==0)
						{ 
								NextTask();
						}
						break;		
			case(11): 
						// Tasks 11, 14, 21 and 42 jump ahead with SetTask instead of stepping by
						// one.
						if(Player.area==0 && !Player.attackingEnemyBase)
						{ // arrived to the enemy base
							SetTask(14);
						}
					break;
			case(14): 
						// movedCargo is set by MoveCargo at any task and never cleared in this
						// class, so a move reported earlier still counts.
						if(Player.area==0 && movedCargo)
						{ // moved cargo
							SetTask(16);
						}
					break;
			case(16): 
						if(townsSolved)
						{ // locs clicked
							Player.GenerateMission(eMission.intercept);
							NextTask();
						}
					break;
			case(17): if(Player.GetGold()>=300)
						NextTask(); 
					break;
			case(18): if(Player.maxMap>0)
						{
							Player.GenerateMission(eMission.intercept);
							NextTask();
						}
					break;
			case(19): if(Player.GetLevel()>1 && Player.area<200)
				{ // leveled up in base - to the battle
					NextTask();
				} break;
			case(20): if(Player.GetSkillPoints()==0 && Player.area<200)
						{
							NextTask();
							// Clears any earlier boarding result before task 21, the only task
							// where SolveAbordage records one.
							abordageDone = false;
						}
					break;
			case(21): 
				// Advances only once a win is reported and the player is below area 200.
				if(abordageDone) // win
				{
					if(Player.area<200)
					{
						SetTask(24);
						
						Player.SaveImmediatelyAfterImportantChange();
					}
				}
				break;
			case(27): 
						if(attackTown)
						{// attacked town
							NextTask();
						}
					break;
			case(26): if(Player.maxMap>=2)
						{
							// Clears any earlier attack so only one made during task 27 counts.
							attackTown = false;
							NextTask();
						} 
						break;
			case(29): if(Player.maxMap>=3)  NextTask(); break;
			case(31): if(Player.maxMap>=4) NextTask(); break;
			case(34): if(Player.maxMap>=5)  NextTask(); break;
			case(36): if(Player.maxMap>=6)  NextTask(); break;
			case(39): if(Player.maxMap>=7)  NextTask(); break;
			// The remaining tasks wait for maxMap or maxBaseArea to reach a threshold that rises
			// with the task number.
			case(24): if(Player.maxBaseArea>=1)  NextTask(); break;	
			case(25): if(Player.maxBaseArea>=2)  NextTask(); break;
			case(28): if(Player.maxBaseArea>=3) NextTask(); break;
			case(30): if(Player.maxBaseArea>=4) NextTask(); break;
			case(32): if(Player.maxBaseArea>=5) NextTask(); break;
			case(33): if(Player.maxBaseArea>=6) NextTask(); break;
			case(35): if(Player.maxBaseArea>=7) NextTask(); break;
			case(37): if(Player.maxBaseArea>=8) NextTask(); break;
			case(38): if(Player.maxBaseArea>=9) NextTask(); break;
			case(40): if(Player.maxBaseArea>=10) NextTask(); break;
			case(41): if(Player.maxBaseArea>=11) NextTask(); break;
			case(42):
				// An area above 100 and below 200 jumps to task 44.
				if(Player.area>100 && Player.area<200)
				{
					SetTask(44);
				}
				break;
			case(44): 
				if(Player.maxMap>=8) NextTask(); break;
			case(45): if(Player.maxBaseArea>=12) NextTask(); break;	
			case(46): if(Player.maxMap>=9) NextTask(); break;
			case(47): if(Player.maxBaseArea>=13) NextTask(); break;	
			case(48): if(Player.maxMap>=10) NextTask(); break;	
			case(49): if(Player.maxBaseArea>=14) NextTask(); break;				
		}
	}
	
	public static void AttackTown()
	{
		if(Player.task==27)
		  	attackTown = true;
	}
	
	public static void NextTask()
	{
		Player.task++;
		Player.subTask = 0;
		windowOpened = false;
		OpenWindow();
		Player.RaiseChangesCounter();
	}
	
	public static void SetTask(int i)
	{
		Player.task = i;
		Player.subTask = 0;
		windowOpened = false;
		OpenWindow();
		Player.RaiseChangesCounter();
		SoundManager.Play(eSoundFX.mission_updated);
	}
	
	public static void SolveTownsTask() { townsSolved = true; }
	public static void MoveCargo() { movedCargo = true; }
	
	public static void SolveAbordage() { 
		if(Player.task==21)
		abordageDone = true; }
	
	public static bool IsReadyForBattle()
	{
		Ship ship = ShipControl.GetShip();
		if(ship && ship.manifest.hold.GetCount(eCargo.ball)>49) return true;
		return false;
	}
}
