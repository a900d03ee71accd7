/*
 * Runs only in open-world mode and destroys itself otherwise. Every five seconds it looks for a
 * location near the player, or a treasure island within 10 miles, and shows a dock button with its
 * name. A hidden port found this way is uncovered once with a gold reward. The static location and
 * treasureIsland fields keep the latest poll result for the SetSail coroutine, which fades out and
 * loads either the treasure-island scene or the sea scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Window_OpenWorldLocations : MonoBehaviour
{
    public GameObject button; //dock button
	public TextMesh text; //FALMOUTH 15m/NSE
	
	private float time;
	private int area; //level
	
	[System.NonSerialized]
	public static Location location; //FALMOUTH
	private Location startLocation;
    [System.NonSerialized]
    public static bool treasureIsland;
	
	private bool busy;
	
	public IEnumerator Start()
    {
        if (!Player.openWorld)
        {
            Destroy(gameObject);
            yield break;
        }
        button.SetActive(false);
		// Update returns early until this moment, so the first poll waits five seconds.
		time = Time.time + 5;
		yield return null; //wait Update()
		yield return null;
		startLocation = Map.GetLocation(Player.area);
    }
	
	public void Update()
	{				
		// time holds the moment of the next poll.
		if(time > Time.time) return;
		
		time = Time.time + 5;
				
		// Null when nothing is in range, which hands the choice of button to the treasure-island
		// branch.
		location = Map.FindNearestLocationToPlayerPosition(10);
        treasureIsland = false;

		if(!location)
		{
			// A find-treasure side quest supplies its area; any other mission or side-quest job
			// suppresses the treasure map; otherwise an owned map supplies the current island; -1
			// means none.
			int treasureIslandId = -1;
			if(SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure()) treasureIslandId = Player.job.GetArea2();
			else if(Player.job.Has() && (Player.job.IsJobOnMission() || Player.job.GetJobType() == eJob.sideQuest)) treasureIslandId = -1;
			else if(Player.HaveTreasureMap()) treasureIslandId = Player.currTreasureIslandId;
			
			if(treasureIslandId >= 0)
			{
				float distance = Map.GetPlayerDistanceInMilesToTreasureIsland(treasureIslandId);
				if(distance < 10)
				{
					// The sound plays only when the button turns on, not on every poll while it
					// stays visible.
					if(!button.activeSelf) SoundManager.Play(eSoundFX.treasure_island_found);
					button.SetActive(true);
					text.text = Trl.Get("tDockOnTreasureIsland");
					text.gameObject.SendMessage("Calculate");
					treasureIsland = true;
				}
				else button.SetActive(false);
			}
			else button.SetActive(false);
		}
		else
		{	
			button.SetActive(true);
			if(location.hiddenTown) text.text = Trl.Get("tHiddenPort") + " " + location.GetName();
			else text.text = location.GetName();

			text.gameObject.SendMessage("Calculate"); //bad particle text
			
			// Later polls see the town as uncovered, so the reward is paid once.
			if(location.hiddenTown && !Player.IsTownUncovered(location.area))
			{
				Player.UncoverTown(location.area);
				
				Mission_UI.MessageBoxNoTranslate(Trl.GetFormat("tHiddenPortUncovered", Player.hiddenTownGoldReward.ToString()), false, null);
				Player.AddGold(Player.hiddenTownGoldReward);
				SoundManager.Play(eSoundFX.mission_updated);
			}
		}		
	}

	public IEnumerator SetSail()
    {
		if(busy) yield break;
		
		// Pushing the poll back keeps Update from showing the button again during the fade.
		time = Time.time + 5;
		busy = true;
        
        button.SetActive(false);
		
		// WaitForSeconds uses scaled time, so a paused game would stall the wait below.
		Time.timeScale = 1;

        if (treasureIsland)
        {
        }
        else
        {
            Player.SetNextLocation(location);
            Player.attackTown = false;

            if (location.type == eLoc.town && location.premium) Player.special.SetPremiumTowns();

            Player.StartTrip();
        }

        MUI_Fade.Out(1);
        MUI_Fade.SetText(ShowHint.GetHintText(MUI_Fade.hint));
		
		yield return new WaitForSeconds(0.99f);
		
		busy = false;

        // Captured before the scene load so it can be restored on return from the island.
        Vector3 worldOffset = CameraMovement.worldOffset;
        if (treasureIsland)
        {
            Map.RememberRandomTreasureIslandBeforeEnterIsland();
            CameraMovement.SetBackFromTreasureIslandWorldOffset(worldOffset);
            Application.LoadLevel("TreasureIsland");
        }
		else Application.LoadLevel("sea");
	}

	public void Main() {}
}
