/*
 * Shows a blocking overlay on the port's sailing control when no ship is ready to sail or more
 * ships are ready than the fleet limit allows, with translated texts explaining which. The first
 * check destroys the object when the game rules version is below 1 or the player is outside a base
 * or town. Update rechecks every half second. Start and OnEnable refresh at once when time is
 * paused, because the timer in Update uses Time.time, which does not advance then.
 */
using UnityEngine;

[System.Serializable]
public class NoMapInPort : MonoBehaviour
{
    public TextMesh text;
    public TextMesh text2;
    public BoxCollider box;
    private float time;
    private bool intialized;
    private bool started;
     
    public virtual void Start()
    {
        // Update makes its first check 0.1 seconds after Start.
        time = Time.time + 0.1f;
        intialized = false;
        renderer.enabled = false;
        box.enabled = true;
        var scriptClick = gameObject.GetComponent("MUI_click_ShowHideObjects") as MonoBehaviour;
        if (scriptClick)
            scriptClick.SendMessage("DisableClick", true);

        started = true;
        // With time paused Update's timer never fires, so the state is set here, but only if
        // initialization left the object alive.
        if ((Time.timeScale == 0) && UpdateInitialize())
             UpdateState();
    }
    
    public virtual void OnEnable()
    {
        if ((Time.timeScale == 0) && started && UpdateInitialize())
            UpdateState();
    }
    
    public virtual void UpdateState()
    {
        var readyCount = Player.GetNumberOfShipsReadyToSail();
        // blocked is 1 when no ship is ready or more ships are ready than the fleet limit allows; for
        // example, 5 ready with a limit of 4 gives 1.
        var blocked = ((readyCount < 1) || (readyCount > Player.GetMaxFleetSize())) ? 1 : 0;

        renderer.enabled = false;
        // The collider is on only while sailing is blocked.
        box.enabled = blocked != 0;
        var scriptClick = gameObject.GetComponent("MUI_click_ShowHideObjects") as MonoBehaviour;
        if (scriptClick)
            scriptClick.SendMessage("DisableClick", blocked == 0);

        if (blocked == 0) return;

        if (readyCount < 1)
        {
            text.text = Trl.Get("tNoShipReadyToSail2");
            text2.text = string.Empty;
        }
        else
        {
            // Tells the player the fleet limit, for example 4 when GetMaxFleetSize returns 4.
            text.text = Trl.GetFormat("tMissionNoMapPort", string.Empty + Player.GetMaxFleetSize());
            text2.text = Trl.Get("tFleetSizeInfo1");
            // Fleet limits below 4 get a second info line.
            if (Player.GetMaxFleetSize() < 4)
                text2.text += "\n\n" + Trl.Get("tFleetSizeInfo2");
        }
    }
    
    public virtual bool UpdateInitialize()
    {
        if (!intialized)
        {
            intialized = true;
            if (Player.special.GetGameRulesVersion() < 1)
            {
                Destroy(gameObject);
                return false;
            }
            if (!Player.IsInBaseOrTown())
            {
                Destroy(gameObject);
                return false;
            }
        }
        // Calls after the first return true without repeating the checks.
        return true;
    }
    
    public virtual void Update()
    {
        // Time.time only passes the stored time when time is running.
        if (time < Time.time)
        {
            if (!intialized)
            {
                intialized = true;
                if (Player.special.GetGameRulesVersion() < 1) Destroy(gameObject);
                if (!Player.IsInBaseOrTown()) Destroy(gameObject);
                time = Time.time;
            }
            else
            {
                UpdateState();
            }
            time = Time.time + 0.5f;
        }
    }
}
