/*
 * Builds and refreshes the open-sea scene around the player's ship. A shore generator object is
 * driven by SendMessage with a center, scale, size and offset taken from the player's map area and
 * the scene's world shift. Town, island and treasure-island objects are placed by turning map
 * positions into scene positions through mapMulUI. Update regenerates whenever
 * CameraMovement.worldOffset differs from the shift last used, and on separate timers keeps a reef
 * cluster, a floating crate, a survivor and up to three other ships near the player's ship. Two
 * coroutines started in Awake spawn and watch escorted ships for escort jobs and side quests, and
 * spawn and landfall sounds stay muted for 10 seconds after Awake or OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class OpenWorldGenerator : MonoBehaviour
{
    public GameObject shoreGeneratorPrefab;
    public Transform startPlayer;
    GameObject shore;
    /// <summary>
    /// World shift used by the last Generate; Update compares it with CameraMovement.worldOffset to
    /// decide when to rebuild.
    /// </summary>
    Vector3 shoreScenePos;
    /// <summary>
    /// Side length of the shore tile in scene units; used as the wrap period for the shore offset
    /// and in the map-to-scene scale.
    /// </summary>
    public float shoreSize = 2000;
    public float mapSize = 0.3f;
    /// <summary>
    /// Map-to-UV factor, recomputed by every Generate from two reference locations; mapMulUI is
    /// then derived from it.
    /// </summary>
    public static float mapMul = 0.1f;
    public static float mapMulUI = 0.1f;
    public static LayerMask islandLayerMask = LayerMask.GetMask("Island");
    /// <summary>
    /// Counts down once per successfully placed random ship; when it drops below 1 and the ship is
    /// a non-whaler civil one, that ship becomes a ghost ship.
    /// </summary>
    public static int ghostShipCounter = 5;
    public static int whalerCounter = 4;
    public static OpenWorldGenerator instance;
    float checkShipTime = 0;
    /// <summary>
    /// One reef cluster: slot 0 anchors it and is always filled when a cluster exists; slots 1 and
    /// 2 are optional neighbours.
    /// </summary>
    GameObject[] reef;
    public GameObject floatingCrate;
    public static GameObject floatingCratePrefab;
    public float gTime;
    public GameObject survivor;
    public static GameObject[] survivorPrefabs;
    public float suTime;
    public float sTime;
    /// <summary>
    /// Three slots for random ships; OtherShip(index) fills or clears one slot per call.
    /// </summary>
    public Ship[] otherShipArr;
    public GameObject town;
    public GameObject hiddenTown;
    public static GameObject townPrefab;
    public static GameObject hiddenTownPrefab;
    public static Location townLocation;
    public GameObject island;
    public static GameObject islandPrefab;
    public GameObject treasureIsland;
    public GameObject prevTreasureIsland;
    public static GameObject treasureIslandPrefab;
    public GameObject wreck;
    public GameObject[] wreckPrefab;
    Ship ship;
    Ship[] escortedShips;
    eParty escortedParty;
    public virtual void Awake()
    {
        // Starts the 10-second window during which spawn and landfall sounds stay silent.
        startScriptTime = Time.time;
        reef = new GameObject[3];
        // Must run before Generate, because GenerateTreasureIsland reads prevTreasureIslandId;
        // resetting the static makes the stored id apply to this one generator only.
        prevTreasureIslandId = OpenWorldGenerator.s_prevTreasureIslandId;
        OpenWorldGenerator.s_prevTreasureIslandId = 0;
        // Set before Generate and the spawn-point search below, both of which use instance.
        instance = this;
        // The clone is created inactive, so its scripts do not wake until SetActive(true) on the
        // next line; the source object stays inactive.
        shoreGeneratorPrefab.SetActive(false);
        shore = (GameObject)Instantiate(shoreGeneratorPrefab, new Vector3(0, -4, 0), Quaternion.identity);
        shore.SetActive(true);
        Generate();
        // If no free spot is found the search returns Vector3.zero, so the player then starts at
        // the scene origin.
        startPlayer.position = OpenWorldGenerator.instance.GetFreeRandomPointAround(Vector3.zero, 1300, 100);
        otherShipArr = new Ship[3];
        // First survivor check comes 50 to 299 seconds after start, first ship spawn 20 to 149
        // seconds after start.
        suTime = Time.time + UnityEngine.Random.Range(50, 300);
        sTime = Time.time + UnityEngine.Random.Range(20, 150);
        checkShipTime = Time.time + 2.31f;
        Party.SetFriend(eParty.player, Player.homeParty);
        ghostShipCounter = UnityEngine.Random.Range(4, 9);
        // Each coroutine exits at once unless the current job is of its kind.
        StartCoroutine(JobEscort());
        StartCoroutine(JobSideQuestEscort());
    }
    public static void SetPrevTreasureIslandId(int id)
    {
        OpenWorldGenerator.s_prevTreasureIslandId = id;
    }
    public static int s_prevTreasureIslandId = 0;
    int prevTreasureIslandId;
    float startScriptTime;
    /// <summary>
    /// -1 marks no earlier generation, so the first shore build never counts as a landfall; the
    /// last*Loc fields use -1 the same way for area ids.
    /// </summary>
    int lastShoreMeshFaces = -1;
    int lastIslandLoc = -1;
    int lastTreasureIslandLoc = -1;
    int lastTownLoc = -1;
    public virtual void OnEnable()
    {
        // Unity calls this right after Awake as well, so shore is already set then and generation
        // runs again; the sound-quiet window restarts too.
        startScriptTime = Time.time;
        if (shore) Generate();
    }
    public virtual void Generate()
    {
        shoreScenePos = CameraMovement.worldOffset;
        Vector2 pos = OpenWorld.PositionFromLocation(Player.area);
        // UV position of a reference point on a 2048-pixel shore texture, and a second point used
        // with it to measure the scale.
        Vector2 shoreUvOffset = new Vector2(660, 1364) / 2048f;
        Vector2 shoreUvCorner = new Vector2(1994, 418) / 2048f;
        // UV distance between the two reference points divided by the map distance between areas
        // 139 and 190 gives UV per map unit on each axis; mapMul is the mean of both.
        float dx = (shoreUvCorner.x - shoreUvOffset.x) / (Map.GetLocationPos(139) - Map.GetLocationPos(190)).x;
        float dy = (shoreUvCorner.y - shoreUvOffset.y) / (Map.GetLocationPos(139) - Map.GetLocationPos(190)).y;
        mapMul = (dx + dy) / 2;
        // Scene units per map unit are shoreSize*mapMul/mapSize, so dividing a map delta by
        // mapMulUI gives a scene delta, as the Generate* placement methods do.
        mapMulUI = mapSize / (shoreSize * mapMul);
        pos = pos * mapMul + shoreUvOffset;
        // Moves the sampled center by the world shift, scaled by mapSize/shoreSize so scene units
        // match the shore's UV scale.
        pos -= new Vector2(shoreScenePos.x, shoreScenePos.z) * mapSize / shoreSize;
        // Wraps the shift into one tile: adding shoreSize*100 keeps the dividend positive for
        // shifts down to -100 tiles. With shoreSize 2000 and shift x -500, (199500 % 2000)/2000 =
        // 0.75, giving -0.75.
        Vector2 offset = -(new Vector2((shoreScenePos.x + shoreSize * 100) % shoreSize, (shoreScenePos.z + shoreSize * 100) % shoreSize) / (shoreSize * 1f));
        // Passed by reference to GenerateGround so the shore can report a value back in iret1.
        SendMessageParams param = new SendMessageParams();
        GameObject shore2 = shore;
        shore2.transform.position = new Vector3(0, -4, 0);
        shore2.SendMessage("SetCenter", pos);
        shore2.SendMessage("SetScaleXZ", mapSize);
        shore2.SendMessage("SetSize", shoreSize);
        shore2.SendMessage("SetROffset", offset);
        shore2.SendMessage("GenerateGround", param);
        GenerateTown();
        GenerateIslandLocation();
        GenerateTreasureIsland();
        // Runs after the town and islands are placed.
        shore2.SendMessage("GeneratePalms");
        Mission_UI.EnableMap();
        // Plays land ho only when the previous build reported 0 and this one reports more, i.e.
        // shore has just come into range after at least one empty build.
        if (lastShoreMeshFaces == 0 && param.iret1 > 0 && (Time.time - startScriptTime > 10f)) SoundManager.Play(eSoundFX.land_ho);
        lastShoreMeshFaces = param.iret1;
    }
    public static Vector3 GetPlayerMapOffset()
    {
        // The result is in UI map units: scene x and z become x and y, scaled by mapMulUI; zero
        // when no generator exists.
        if (!instance) return Vector3.zero;
        // The way back from the ship to the home island: the world's shift less the ship's place.
        Vector3 p = CameraMovement.worldOffset - (ShipControl.GetShip() ? ShipControl.GetShip().transform.position : Vector3.zero);
        return new Vector3(p.x, p.z, 0) * mapMulUI;
    }
    public virtual void Update()
    {
        if (CameraMovement.worldOffset != shoreScenePos)
        {
            // Generate stores the new offset, so this runs once per change. The wreck is checked
            // only here, on world shifts.
            Generate();
            GenerateWreck();
        }
        // Random ships come every 99.3 seconds, but only while the in-game UI is shown; slot 0 is
        // always tried, slot 1 with 40% and slot 2 with 15% chance.
        if (sTime < Time.time && IngameUI.IsVisible())
        {
            sTime = Time.time + 99.3f;
            OtherShip(0);
            if (UnityEngine.Random.Range(0, 100) < 40) OtherShip(1);
            if (UnityEngine.Random.Range(0, 100) < 15) OtherShip(2);
        }
        if (gTime < Time.time)
        {
            GenerateReef();
            gTime = Time.time + 44.2f;
            if (!floatingCratePrefab) floatingCratePrefab = (GameObject)Resources.Load("FloatingCrate");
            // Created far away at x 9000 so the distance check below moves it into place on the
            // first pass.
            if (!floatingCrate) floatingCrate = (GameObject)Instantiate(floatingCratePrefab, new Vector3(9000f, 0f, 0f), Quaternion.identity);
            Ship myship = ShipControl.GetShip();
            if (myship)
                if ((floatingCrate.transform.position - myship.transform.position).magnitude > 1200)
                {
                    Vector3 pos = GetFreeRandomPointAround(myship.transform.position + myship.transform.forward * 1000 + myship.transform.right * UnityEngine.Random.Range(-350, 350), 200, 20);
                    if (pos != Vector3.zero) floatingCrate.transform.position = pos;
                    if (Time.time - startScriptTime > 10f) SoundManager.Play(eSoundFX.wreckage_horizon);
                }
        }
        if (suTime < Time.time)
        {
            suTime = Time.time + 1020;
            // Loaded once for all generators; slots 0 and 1 hold the same sailor, so the sailor
            // has two of the five picks.
            if (survivorPrefabs == null)
            {
                survivorPrefabs = new GameObject[5];
                survivorPrefabs[0] = (GameObject)Resources.Load("FloatingSailor");
                survivorPrefabs[1] = survivorPrefabs[0];
                survivorPrefabs[2] = (GameObject)Resources.Load("FloatingBoat2");
                survivorPrefabs[3] = (GameObject)Resources.Load("FloatingBoat3");
                survivorPrefabs[4] = (GameObject)Resources.Load("FloatingBoat4");
            }
            Ship myship = ShipControl.GetShip();
            if (myship)
            {
                // Picks a prefab from the ship's x position, e.g. x -1237.6 gives 1237 % 5 = 2,
                // FloatingBoat2. The choice matters only when a new survivor is made; an existing
                // one is reused.
                int index = (int)Mathf.Abs(myship.transform.position.x);
                index = index % 5;
                if (!survivor) survivor = (GameObject)Instantiate(survivorPrefabs[index], new Vector3(9000f, 0f, 0f), Quaternion.identity);
                if ((survivor.transform.position - myship.transform.position).magnitude > 1100)
                {
                    // Survivor goes about 800 ahead with up to 300 sideways when more than 1100
                    // away; the timer then waits 1020 seconds.
                    Vector3 pos = GetFreeRandomPointAround(myship.transform.position + myship.transform.forward * 800 + myship.transform.right * UnityEngine.Random.Range(-300, 300), 200, 20);
                    if (pos != Vector3.zero) survivor.transform.position = pos;
                    if (Time.time - startScriptTime > 10f) SoundManager.Play(eSoundFX.survivor_horizon);
                }
            }
        }
        if (checkShipTime < Time.time)
        {
            // Ship checks run every 2.31 seconds rather than every frame.
            checkShipTime = Time.time + 2.31f;
            CheckShips();
            CheckPlayerShips();
        }
    }
    public virtual void GenerateReef()
    {
        Ship myship = ShipControl.GetShip();
        // A cluster is dropped as a whole once its anchor is more than 1500 from the ship.
        if (reef[0])
            if (myship)
                if ((reef[0].transform.position - myship.transform.position).magnitude > 1500)
                {
                    Destroy(reef[0]);
                    if (reef[1]) Destroy(reef[1]);
                    if (reef[2]) Destroy(reef[2]);
                }
        // Destroy takes effect at the end of the frame, so right after the destroy above reef[0]
        // still tests true here and the new cluster is placed on a later call.
        if (reef[0]) return;
        if (myship)
        {
            Vector3 pos = GetFreeRandomPointAround(myship.transform.position + myship.transform.forward * 1000 + myship.transform.right * UnityEngine.Random.Range(-150, 150), 200, 20);
            if (pos != Vector3.zero)
            {
                reef[0] = Reef.Create(pos);
                // Each extra reef has a 50% chance. pos is changed in place, so if both appear the
                // third is offset in x as well as z, e.g. +150 x then +120 z.
                if (UnityEngine.Random.Range(0, 2) > 0) { pos.x += UnityEngine.Random.Range(100, 200); reef[1] = Reef.Create(pos); }
                if (UnityEngine.Random.Range(0, 2) > 0) { pos.z += UnityEngine.Random.Range(100, 200); reef[2] = Reef.Create(pos); }
            }
        }
    }
    public virtual Vector3 GetRandomPointAround(Vector3 pos, float radius)
    {
        // Both components are drawn from 1 to 100 before normalizing, so the direction is never
        // exactly on an axis; random sign flips then cover all four quadrants at the given radius.
        Vector3 returnPos = new Vector3(UnityEngine.Random.Range(1f, 100f), 0, UnityEngine.Random.Range(1f, 100f)).normalized * radius;
        if (UnityEngine.Random.Range(0, 2) > 0) returnPos.x = returnPos.x * -1;
        if (UnityEngine.Random.Range(0, 2) > 0) returnPos.z = returnPos.z * -1;
        return pos + returnPos;
    }
    /// <summary>
    /// Not random: it tests fixed rings around pos and returns the first free spot at y 0, or
    /// Vector3.zero when none is found, which the crate, reef, survivor and random-ship callers
    /// treat as 'skip'.
    /// </summary>
    public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float maxSearchRadius, float sphereRadius)
    {
        Vector3 ret = pos;
        // Four axis and four diagonal directions; diagonals are scaled by 0.7 to stay near the
        // ring radius.
        Vector3[] dirArr = { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(-1, 0, 1) * 0.7f, new Vector3(-1, 0, -1) * 0.7f, new Vector3(1, 0, 1) * 0.7f, new Vector3(1, 0, -1) * 0.7f };
        RaycastHit hit = new RaycastHit();
        // Tries wide clearance first, then shrinks it by 0.8 while above 10. For 20 that is 20,
        // 16, 12.8 and 10.24; a sphereRadius of 10 or less skips the search and returns zero.
        for (float radius = sphereRadius; radius > 10; radius *= 0.8f)
        {
            // Rings at 10, 60, 110 and so on below maxSearchRadius; with 200 and sphere 20 that is
            // 4 rings times 8 directions times 4 radii, up to 128 casts.
            for (float r = 10; r < maxSearchRadius; r += 50)
            {
                for (int i = 0; i < dirArr.Length; i++)
                {
                    Vector3 pos2 = pos + r * dirArr[i];
                    pos2.y = 900;
                    // Casts down from height 900 over 955 units, to y -55; a miss means no
                    // collider there at this clearance.
                    if (!Physics.SphereCast(pos2, radius, -Vector3.up, out hit, 955))
                    {
                        pos2.y = 0;
                        return pos2;
                    }
                }
            }
        }
        return Vector3.zero;
    }
    public static bool IsPointOnIsland(Vector3 pos)
    {
        // Fetches the mask again whenever it holds no layers.
        if (islandLayerMask.value < 1) islandLayerMask = LayerMask.GetMask("Island");
        RaycastHit hit = new RaycastHit();
        // The ray runs from y 900 down to y 0 and hits only the Island layer, so anything under
        // the sea plane does not count.
        pos.y = 900; return Physics.Raycast(pos, -Vector3.up, 900, islandLayerMask);
    }
    public virtual void CheckShips()
    {
        // Random ships that end up on an island's footprint are removed.
        for (int i = 0; i < otherShipArr.Length; i++)
        {
            Ship ship2 = otherShipArr[i];
            if (ship2)
                if (IsPointOnIsland(ship2.transform.position))
                    Destroy(ship2.gameObject);
        }
    }
    public virtual void CheckPlayerShips()
    {
        // Fleet ships are sent back to port once more than 1300 from the flagship.
        Ship[] shipArr = ShipControl.GetShips();
        Ship myShip = ShipControl.GetShip();
        if (!myShip) return;
        Location nearestLoc = null;
        for (int i = 0; i < shipArr.Length; i++)
        {
            Ship ship2 = shipArr[i];
            if (ship2)
                if (ship2 != myShip)
                    if (Vector3.Magnitude(ship2.transform.position - myShip.transform.position) > 1300)
                    {
                        // The nearest town or base is looked up only once per call, and only when
                        // some ship is out of range; with none found nothing changes.
                        if (!nearestLoc) nearestLoc = Map.FindNearestAvailableTownOrBaseToPlayerPosition();
                        if (!nearestLoc) return;
                        ship2.manifest.activeShip = false;
                        ship2.manifest.area = nearestLoc.area;
                        Mission_UI.MessageBox(Trl.GetFormat("tShipReturnedToPort", string.Empty + ship2.manifest.myName), false, null);
                        Destroy(ship2.gameObject);
                        SoundManager.Play(eSoundFX.check_out);
                        // Only one ship is returned per call; others follow on later 2.31-second
                        // ticks.
                        break;
                    }
        }
    }
    public virtual void OtherShip(int index)
    {
        Ship myship = ShipControl.GetShip();
        if (!myship) return;
        Ship ship2 = otherShipArr[index];
        if (ship2)
        {
            // This distance is from the scene origin, not from the player's ship; the slot is
            // refilled on a later call.
            if (ship2.transform.position.magnitude > 1300) Destroy(ship2.gameObject);
        }
        else
        {
            bool peaceful = false;
            bool whaler = false;
            // Every call that reaches here counts toward the next whaler, even if no free spot is
            // found below; the reset draws 5 to 13.
            whalerCounter--;
            if (whalerCounter < 1)
            {
                whalerCounter = UnityEngine.Random.Range(5, 14); peaceful = true; whaler = true;
            }
            int shipId = 0;
            eParty party2;
            eAI ai;
            eSoundFX soundFX = 0;
            if (peaceful)
            {
                shipId = ShipData.GetWhalerShip();
                party2 = Party.GetRandomParty();
                ai = eAI.escape;
                soundFX = eSoundFX.ship_horizon;
            }
            else if (UnityEngine.Random.Range(0, 10) > 3)
            {
                // Civil ships are peaceful too. Only whaler marks a real whaler, and the
                // ghost-ship branch below takes civil ships only.
                peaceful = true;
                shipId = ShipData.GetCivilShip(Player.maxMap);
                party2 = Party.GetRandomParty();
                ai = eAI.escape;
                soundFX = eSoundFX.ship_horizon;
            }
            else
            {
                if (UnityEngine.Random.Range(0, 4) == 0)
                {
                    party2 = Party.GetRandomPirateParty();
                    shipId = ShipData.GetPirateShip(Player.maxMap, 0);
                }
                else
                {
                    party2 = Party.GetRandomParty();
                    shipId = ShipData.GetMilitaryShip(Player.maxMap);
                }
                ai = eAI.attackWeaker;
                soundFX = eSoundFX.enemy_horizon;
            }
            // Spawn point is about 900 ahead with up to 300 sideways, searched within 350 with
            // clearance 40.
            Vector3 pos = OpenWorldGenerator.instance.GetFreeRandomPointAround(myship.transform.position + myship.transform.forward * 900 + myship.transform.right * UnityEngine.Random.Range(-300f, 300f), 350, 40);
            if (pos == Vector3.zero) return;
            Manifest manifest = new Manifest();
            manifest.Init(eManifest.ship, shipId);
            // Counted only after a spot is found. If it drops below 1 on a whaler or hostile ship
            // it stays there, so the next civil ship becomes the ghost.
            ghostShipCounter--;
            if (ghostShipCounter < 1)
                if (peaceful)
                    if (!whaler)
                    {
                        ghostShipCounter = UnityEngine.Random.Range(6, 11);
                        // Ghost ship: damaged hull, no sails or crew, at most a fifth of the first
                        // two gun decks, and two random cargo entries of 0 to 2 units each.
                        manifest.hull = UnityEngine.Random.Range(2, 8);
                        manifest.hullLeft = UnityEngine.Random.Range(2, 8);
                        manifest.sail = 0;
                        manifest.sailBack = 0;
                        manifest.crew = 0;
                        // With fewer than 5 guns the upper bound is 0 and Range returns 0.
                        manifest.SetGuns(0, UnityEngine.Random.Range(0, manifest.GetGunsCount(0) / 5));
                        manifest.SetGuns(1, UnityEngine.Random.Range(0, manifest.GetGunsCount(1) / 5));
                        manifest.SetGuns(2, 0);
                        manifest.SetGuns(3, 0);
                        manifest.hold.Clear();
                        manifest.hold.Add((eCargo)UnityEngine.Random.Range(0, (int)eCargo.num), UnityEngine.Random.Range(0, 3));
                        manifest.hold.Add((eCargo)UnityEngine.Random.Range(0, (int)eCargo.num), UnityEngine.Random.Range(0, 3));
                        ai = eAI.escape;
                        party2 = Party.GetRandomEnemyParty();
                        Mission_UI.MessageBox("tGhostShipOnHorizon", false, null);
                        soundFX = eSoundFX.check_out;
                    }
            manifest.SpawnShip(pos, 0);
            ship2 = manifest.ship;
            manifest.ship.SetParty(party2);
            manifest.ship.gameObject.SendMessage("SetBehaviour", ai);
            manifest.ship.SetColor(Mission.GetMilitaryColor(party2));
            otherShipArr[index] = ship2;
            if (Time.time - startScriptTime > 10f) SoundManager.Play(soundFX);
        }
    }
    /// <summary>
    /// Town and hidden town are made once and reused; both are hidden first so at most one is shown
    /// per call.
    /// </summary>
    public virtual void GenerateTown()
    {
        if (!townPrefab) townPrefab = (GameObject)Resources.Load("Area/OpenWorldTown");
        if (!hiddenTownPrefab) hiddenTownPrefab = (GameObject)Resources.Load("Area/OpenWorldTownHidden");
        if (!town) town = (GameObject)Instantiate(townPrefab, Vector3.zero, Quaternion.identity);
        if (!hiddenTown) hiddenTown = (GameObject)Instantiate(hiddenTownPrefab, Vector3.zero, Quaternion.identity);
        if (town) town.SetActive(false);
        if (hiddenTown) hiddenTown.SetActive(false);
        // Uses the nearest location within 25, or else the player's current area.
        Location loc = Map.FindNearestLocationToPlayerPosition(25);
        if (!loc) loc = Map.GetLocation(Player.area);
        // Cleared before the checks, so any non-town result leaves townLocation null.
        townLocation = null;
        if (!loc) return;
        if (loc.type != eLoc.town) return;
        townLocation = loc;
        Window_OpenWorldLocations.location = loc;
        Vector3 townPos = Map.GetLocationPos(loc.area);
        Vector3 playerPos = Map.GetLocationPos(Player.area);
        // Map delta from the player's area; map y becomes scene z. With a delta (0.5, 0.2) and
        // mapMulUI 0.001 the town sits at (500, 0, 200) plus the world shift.
        townPos -= playerPos;
        townPos.z = townPos.y; townPos.y = 0;
        Vector3 finalPos = (townPos / OpenWorldGenerator.mapMulUI);
        finalPos += shoreScenePos; finalPos.y = 0;
        if (loc.hiddenTown)
        {
            hiddenTown.SetActive(true);
            hiddenTown.transform.position = finalPos;
        }
        else
        {
            town.SetActive(true);
            town.transform.position = finalPos;
        }
        // Land ho sounds only when the town area differs from the last one shown.
        if (loc.area != lastTownLoc && (Time.time - startScriptTime > 10f)) SoundManager.Play(eSoundFX.land_ho);
        lastTownLoc = loc.area;
    }
    public virtual void GenerateIslandLocation()
    {
        if (!islandPrefab) islandPrefab = (GameObject)Resources.Load("Area/OpenWorldIsland");
        Location loc = Map.FindNearestLocationToPlayerPosition(25);
        if (!loc) loc = Map.GetLocation(Player.area);
        // Uses the same lookup as GenerateTown but shows only non-town locations, so the island
        // and the town are never shown together.
        if (!loc || loc.type == eLoc.town)
        {
            if (island) island.SetActive(false);
            return;
        }
        if (!island) island = (GameObject)Instantiate(islandPrefab, Vector3.zero, Quaternion.identity);
        Vector3 finalPos = Map.GetLocationPos(loc.area);
        Vector3 playerPos = Map.GetLocationPos(Player.area);
        finalPos -= playerPos;
        finalPos.z = finalPos.y; finalPos.y = 0;
        finalPos = (finalPos / OpenWorldGenerator.mapMulUI);
        finalPos += shoreScenePos; finalPos.y = 0;
        island.SetActive(true);
        island.transform.position = finalPos;
        if (loc.area != lastIslandLoc && (Time.time - startScriptTime > 10f)) SoundManager.Play(eSoundFX.land_ho);
        lastIslandLoc = loc.area;
    }
    public virtual void GenerateTreasureIsland()
    {
        if (!treasureIslandPrefab) treasureIslandPrefab = (GameObject)Resources.Load("Area/OpenWorldTreasureIsland");
        Location tr = null;
        // An active find-treasure side quest takes priority; otherwise a held treasure map counts
        // only when there is no job, or the job is neither on a mission nor a side quest.
        if (SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure()) tr = Map.FindTreasureIslandById(Player.job.GetArea2());
        else if ((!Player.job.Has() || (!Player.job.IsJobOnMission() && Player.job.GetJobType() != eJob.sideQuest)) && Player.HaveTreasureMap()) tr = Map.FindTreasureIslandById(Player.currTreasureIslandId);
        if (tr)
        {
            if (!treasureIsland) treasureIsland = (GameObject)Instantiate(treasureIslandPrefab, Vector3.zero, Quaternion.identity);
            Vector3 finalPos = Map.GetLocationPos(tr);
            Vector3 playerPos = Map.GetLocationPos(Player.area);
            finalPos -= playerPos;
            finalPos.z = finalPos.y; finalPos.y = 0;
            finalPos = (finalPos / OpenWorldGenerator.mapMulUI);
            finalPos += shoreScenePos; finalPos.y = 0;
            treasureIsland.SetActive(true);
            treasureIsland.transform.position = finalPos;
            if (tr.area != lastTreasureIslandLoc && (Time.time - startScriptTime > 10f)) SoundManager.Play(eSoundFX.land_ho);
            lastTreasureIslandLoc = tr.area;
        }
        else if (treasureIsland) treasureIsland.SetActive(false);
        // Previous treasure island, captured in Awake, is shown alongside the current one with the
        // same map-to-scene conversion.
        if (prevTreasureIslandId > 0)
        {
            tr = Map.FindTreasureIslandById(prevTreasureIslandId);
            if (tr)
            {
                if (!prevTreasureIsland) prevTreasureIsland = (GameObject)Instantiate(treasureIslandPrefab, Vector3.zero, Quaternion.identity);
                Vector3 finalPos = Map.GetLocationPos(tr);
                Vector3 playerPos = Map.GetLocationPos(Player.area);
                finalPos -= playerPos;
                finalPos.z = finalPos.y; finalPos.y = 0;
                finalPos = (finalPos / OpenWorldGenerator.mapMulUI);
                finalPos += shoreScenePos; finalPos.y = 0;
                prevTreasureIsland.SetActive(true);
                prevTreasureIsland.transform.position = finalPos;
            }
            else if (prevTreasureIsland) prevTreasureIsland.SetActive(false);
        }
        else if (prevTreasureIsland) prevTreasureIsland.SetActive(false);
    }
    public virtual void GenerateWreck()
    {
        ship = ShipControl.GetShip();
        // The wreck is removed beyond 2500 from the ship; as with Destroy in GenerateReef, a new
        // one is tried on a later world shift.
        if (wreck)
            if (ship)
                if ((wreck.transform.position - ship.transform.position).magnitude > 2500)
                    Destroy(wreck);
        if (wreck) return;
        if (!ship) return;
        // Tries 22.5 degrees either side of the ship's heading, then 45 and so on up to 157.5,
        // alternating sides; 14 tries at most.
        for (float ang = 22.5f; ang < 180; ang += 22.5f)
        {
            float ang2 = (ship.transform.eulerAngles.y + ang) * Mathf.Deg2Rad;
            if (TryCreateAtAngle(ang2)) return;
            ang2 = (ship.transform.eulerAngles.y - ang) * Mathf.Deg2Rad;
            if (TryCreateAtAngle(ang2)) return;
        }
    }
    public virtual bool TryCreateAtAngle(float angle2)
    {
        // Unity yaw convention: angle 0 points along +z, so the point 1400 out lies along the
        // ship's heading rotated by the angle.
        Vector3 dir = new Vector3(Mathf.Sin(angle2), 0, Mathf.Cos(angle2));
        // Perpendicular to dir; the casts run sideways along it to find a shoreline crossing.
        Vector3 forw = new Vector3(-dir.z, 0, dir.x);
        Vector3 pos = ship.transform.position + 1400 * dir;
        // Just below the sea plane, so the 555-unit casts meet island colliders at the waterline.
        pos.y = -3;
        RaycastHit hit = new RaycastHit();
        if (Physics.SphereCast(pos, 0.5f, forw, out hit, 555))
        {
            // Steps 10 units back toward the cast start; if that is on an island, tries 10 past
            // the hit instead, and gives up only if both are on land.
            Vector3 pos2 = hit.point - forw * 10;
            if (IsPointOnIsland(pos2)) pos2 = hit.point + forw * 10;
            if (!IsPointOnIsland(pos2))
            {
                CreateWreck(pos2);
                return true;
            }
        }
        if (Physics.SphereCast(pos, 0.5f, -forw, out hit, 555))
        {
            // Same test for the cast the other way, with the offsets mirrored.
            Vector3 pos2 = hit.point + forw * 10;
            if (IsPointOnIsland(pos2)) pos2 = hit.point - forw * 10;
            if (!IsPointOnIsland(pos2))
            {
                CreateWreck(pos2);
                return true;
            }
        }
        return false;
    }
    public virtual void CreateWreck(Vector3 pos)
    {
        wreck = (GameObject)Instantiate(wreckPrefab[UnityEngine.Random.Range(0, wreckPrefab.Length)], pos, Quaternion.identity);
        // Random yaw 0 to 179, pitch -25 to 24 and roll -90 to 89.
        wreck.transform.Rotate(0f, UnityEngine.Random.Range(0, 180), 0f);
        wreck.transform.Rotate(UnityEngine.Random.Range(-25, 25), 0f, 0f);
        wreck.transform.Rotate(0f, 0f, UnityEngine.Random.Range(-90, 90));
        if (Time.time - startScriptTime > 10f) SoundManager.Play(eSoundFX.wreckage_horizon);
    }
    public virtual IEnumerator JobEscort()
    {
        // Checked once at start; a job taken later does not start this coroutine.
        if (!Player.job.Has()) yield break;
        if (Player.job.GetJobType() != eJob.escort) yield break;
        // Waits three frames, then until the player's ship exists, before spawning.
        yield return null; yield return null; yield return null;
        Party.SetFriend(eParty.player, Player.job.party);
        Ship myShip = ShipControl.GetShip();
        while (!myShip)
        {
            yield return null;
            myShip = ShipControl.GetShip();
        }
        Manifest manifest = new Manifest();
        manifest.Init(eManifest.ship, Player.job.ship);
        Vector3 pos = OpenWorldGenerator.instance.GetFreeRandomPointAround(myShip.transform.position, 200, 40);
        manifest.SpawnShip(pos, 0);
        Ship escortedShip = manifest.ship;
        manifest.ship.SetParty(Player.job.party);
        manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.follow);
        while (true)
        {
            // If the escorted ship leaves the job's party, it takes 10000 hull damage attributed
            // to the player.
            if (escortedShip.party != Player.job.party) escortedShip.HitHull(10000f, eParty.player);
            // Failure is checked once a second and costs 5 reputation with the job's party; the
            // loop has no success exit and ends only on failure.
            if (manifest.GetHull() < 1 || manifest.GetHullLeft() < 1)
            {
                Player.AddReputation(-5, Player.job.party);
                Player.job.Clear();
                Mission_UI.MessageBox("tJobEscortFailure", false, null);
                SoundManager.Play(eSoundFX.mission_failed);
                yield break;
            }
            yield return new WaitForSeconds(1);
        }
    }
    public virtual IEnumerator JobSideQuestEscort()
    {
        // Runs only for a side-quest job whose active mission is an escort.
        if (!Player.job.Has() || Player.job.GetJobType() != eJob.sideQuest || !SideQuestsManager.ActiveQuestJob_IsMissionEscort()) yield break;
        yield return null; yield return null; yield return null;
        Ship myShip = ShipControl.GetShip();
        while (!myShip) { yield return null; myShip = ShipControl.GetShip(); }
        int[] escortIds = SideQuestsManager.ActiveQuestJob_GetEscortedShips();
        string[] escortNames = SideQuestsManager.ActiveQuestJob_GetEscortedShipsNames();
        escortedParty = SideQuestsManager.ActiveQuestJob_GetEscortedParty();
        Party.SetFriend(eParty.player, escortedParty);
        escortedShips = new Ship[escortIds.Length];
        for (int i = 0; i < escortIds.Length; i++)
        {
            Manifest manifest = new Manifest();
            manifest.Init(eManifest.ship, escortIds[i]);
            Vector3 pos = OpenWorldGenerator.instance.GetFreeRandomPointAround(myShip.transform.position, 200, 40);
            manifest.SpawnShip(pos, 0);
            // Names are applied only where the list has an entry; extra ships keep their manifest
            // name.
            if (i < escortNames.Length) manifest.myName = Trl.Get(escortNames[i]);
            escortedShips[i] = manifest.ship;
            manifest.ship.SetParty(escortedParty);
            manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.follow);
        }
        while (true)
        {
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < escortedShips.Length; i++)
                if (!escortedShips[i].IsAlive() || escortedShips[i].party != escortedParty)
                    if (IngameUI.IsVisible())
                    {
                        SideQuestsManager.ActiveQuestJob_OnDefeat();
                        yield break;
                    }
        }
    }
}
