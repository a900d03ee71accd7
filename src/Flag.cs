/*
 * Picks a party flag material for this renderer and, every third frame, turns the flag toward the
 * wind and moves its texture offset to match the owning ship's sail condition. Base, town and
 * open-world town flags take their party from the current location. Other flags use Start to find
 * a Ship among their parents, and Update keeps the material in step with that ship's party.
 * Setting the static updateFlags makes every enabled flag run UpdateFlags, which picks its
 * material again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Flag : MonoBehaviour
{
    public bool changeMaterial = true, changeMaterial2 = true;
    /// <summary>
    /// Start checks these modes in the order base, town, townOpenWorld; if none is set, the flag
    /// follows a ship.
    /// </summary>
    public bool town, townOpenWorld, @base;
    Ship ship;
    [System.NonSerialized] public static bool updateFlags;
    int counter;
    /// <summary>
    /// eParty.num marks no party as applied yet, so the first Update that has a ship sees a change
    /// and sets the material.
    /// </summary>
    eParty party = eParty.num;
    /// <summary>
    /// -1 matches none of the sail states 0 to 3, so the next Update with a ship writes the offset
    /// again.
    /// </summary>
    int lastState = -1;

    public virtual void Awake()
    {
        gameObject.name = "x";
        // Ship flags with changeMaterial off still get changeMaterial2, so UpdateFlags and Update
        // get past their early return.
        if (!changeMaterial && !@base && !town) {
            changeMaterial2 = true;
        }
    }
    public virtual void OnEnable()
    {
        if (townOpenWorld) {
            Location loc = OpenWorldGenerator.townLocation;
            if (loc) renderer.material = Party.GetFlagMaterial(loc.party);
            else renderer.material = Party.GetFlagMaterial(Map.GetLocation(Player.area).party);
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
        }
    }

    public virtual IEnumerator Start() // called at first frame update
    {
        if (@base) {
            Location loc = Map.GetLocation(Player.area);
            renderer.material = Party.GetFlagMaterial(loc.GetParty());
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
        } else if (town) {
            renderer.material = Party.GetFlagMaterial(Map.GetLocation(Player.area).party);
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
        } else if (townOpenWorld) {
            Location loc = Window_OpenWorldLocations.location;
            if (loc) renderer.material = Party.GetFlagMaterial(loc.party);
            else renderer.material = Party.GetFlagMaterial(Map.GetLocation(Player.area).party);
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
        } else {
            Transform t = transform;
            // The search starts at the parent, so a Ship on the flag's own object is not found;
            // the loop ends at the first Ship or at the root.
            while (t && (!ship)) {
                t = t.parent;
                if (t) ship = (Ship)t.GetComponent(typeof(Ship));
            }
            // Without a ship, Update later skips both the sail and the party blocks.
            if ((!t) || (!ship)) yield break;
        }
        yield return null;
    }

    public virtual IEnumerator UpdateFlags()
    {
        // A new material loses its offset, so it is set again.
        if (@base) {
            Location loc = Map.GetLocation(Player.area);
            renderer.material = Party.GetFlagMaterial(loc.GetParty());
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
            yield break;
        }
        if (town) {
            renderer.material = Party.GetFlagMaterial(Map.GetLocation(Player.area).party);
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(0, -0.01f));
            yield break;
        }
        if (!changeMaterial && !changeMaterial2) yield break;
        if (Player.IsInTown()) {
            renderer.material = Party.GetFlagMaterial(Player.homeParty);
            lastState = -1;  // Update applies the sail state's offset again
        }
        else party = eParty.num;
        yield return null;
        // The coroutine runs up to its yield inside this frame's Update, so the static stays true
        // for every flag updated this frame and is cleared one frame later.
        updateFlags = false;
    }

    public virtual void Update()  // called at every frame
    {
        if (updateFlags) StartCoroutine(UpdateFlags());

        // The wind and sail work below runs only on every third frame.
        counter++;
        if (counter < 3) return;
        counter = 0;

        // The flag turns by dot times 300 degrees per second, e.g. dot 0.5 over three frames of 0.02
        // s gives 9 degrees; wind on the other side forces a full-speed turn.
        float dot = Vector3.Dot(transform.forward, Weather.windDir);
        float dot2 = Vector3.Dot(-transform.right, Weather.windDir);
        //rotate fluter towards wind
        if ((dot2 < 0) && (dot < 0)) dot = -1;
        else if ((dot2 < 0) && (dot >= 0)) dot = 1;
        // The factor 3 makes up for the skipped frames; unscaled time keeps the flag turning while
        // timeScale is 0.
        transform.Rotate(0, dot * Time.unscaledDeltaTime * 3 * 300, 0);

        if (ship) {
            float speed = ship.SailCondition();
            int state;
            // For example, speed 0.6 gives state 1, which is x offset 0.25; exactly 0.75 also
            // falls to state 1, and each state selects one quarter of the texture.
            if (speed > 0.75f) state = 0;
            else if (speed > 0.5f) state = 1;
            else if (speed > 0.25f) state = 2;
            else state = 3;
            if (state != lastState) {  //change material when sail change state
                renderer.material.SetTextureOffset("_AlphaTex", new Vector2(state * 0.25f, -0.01f));
                lastState = state;
            }
        }

        if (!changeMaterial && !changeMaterial2) return;

        // The material is replaced only when the ship's party differs from the one last applied.
        if (ship && (party != ship.party)) {  //update material
            party = ship.party;
            if (ship.party == eParty.player) {
                if (Player.IsInTown()) renderer.material = Party.GetFlagMaterial(Player.homeParty);  //always show player flag in towns
                else if (MUI_data.Get(eCheck.flagColor)) {
                    if (Player.homeParty != eParty.freelancer) renderer.material = Party.GetFlagMaterial(Player.homeParty);  //always show player flag in player flagship
                    else renderer.material = Party.GetFlagMaterial(party);
                }
                else if (changeMaterial) renderer.material = Party.GetFlagMaterial(party);
                else if (changeMaterial2) renderer.material = Party.GetFlagMaterial(Player.homeParty);
            }
            else renderer.material = Party.GetFlagMaterial(party);
            // The sail block above ran this tick, so lastState is 0 to 3 here; for example, state
            // 2 gives x 0.5.
            renderer.material.SetTextureOffset("_AlphaTex", new Vector2(lastState * 0.25f, -0.01f));
        }
    }
}
