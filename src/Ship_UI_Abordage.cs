/*
 * Runs the boarding screen that opens when the player's ship lies close to another ship or to
 * floating cargo. Update polls every half second for a ship to board, then draws a ring around it
 * and shows the boarding button while the player is close and slow enough. Abordage either settles
 * a slave ship at once or opens the screen with both holds, the title and the capture or take-all
 * buttons. Each crew, cannon or cargo transfer runs in two steps: a button handler stores from, to
 * and cargoType and starts the CargoHelper, and CargoHelperEnd then sends the chosen amount to
 * MoveCrew, MoveCannon or MoveCargo. The static abordage and buttonVisible flags are shared state,
 * and EndAbordageNow closes the screen and clears it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

    [Serializable]
    public class Ship_UI_Abordage : MonoBehaviour
    {
        [NonSerialized]
        public static bool abordage;
        [NonSerialized]
        public static bool buttonVisible;
        private Ship aShip;
        private Ship myShip;
        /// <summary>
        /// Time.time at which Update next polls for a boardable ship. Awake sets it five seconds
        /// ahead, and each poll then sets it half a second ahead.
        /// </summary>
        private float time;
        /// <summary>
        /// Button objects returned by hold.Show and ResetButtons. They are kept so EndAbordageNow
        /// can destroy them directly when the owning ship is gone.
        /// </summary>
        private GameObject myShipHold;
        private GameObject aShipHold;
        /// <summary>
        /// Selects what CargoHelperEnd moves: -1 is crew, -2 is cannons, and any other value is an
        /// eCargo index.
        /// </summary>
        private int cargoType;
        /// <summary>
        /// Source and target manifests of the pending transfer. The last transfer button sets them,
        /// and CargoHelperEnd reads them after the helper finishes.
        /// </summary>
        private Manifest from;
        private Manifest to;
        public GameObject noSpaceWondow;
        public Transform circle;
        public TextMesh title;
        public TextMesh name1;
        public TextMesh name2;
        public TextMesh weight1;
        public TextMesh weight2;
        public TextMesh crew1;
        public TextMesh crew2;
        public TextMesh cannon1;
        public TextMesh cannon2;
        public Transform cargo1;
        public Transform cargo2;
        public GameObject takeAllButton;
        public GameObject captureShipButton;
        public GameObject noCaptureShipButton;
        public GameObject floatingCargoButton;
        public GameObject arrowDown;
        public GameObject arrowUp;
        public GameObject mainScreen;
        public GameObject abordageScreen;
        public CargoHelper helper;
        public Renderer bkg1;
        public Renderer bkg2;
        public Material matCargo;
        public Material matShip;
        public Material matEnemy;

        public virtual void Awake()
        {
            Ship_UI_Abordage.buttonVisible = false;
            this.floatingCargoButton.SetActive(false);
            this.abordageScreen.SetActive(false);
            this.cargo1.gameObject.SetActive(false);
            this.cargo2.gameObject.SetActive(false);
            // Delays the first boarding check by five seconds.
            this.time = Time.time + 5f;
            this.circle.gameObject.SetActive(false);
            if (MultiplayerGame.instance)
            {
                // Removes only this component, so in multiplayer the UI objects stay hidden as set
                // above.
                UnityEngine.Object.Destroy(this);
            }
        }

        /// <summary>
        /// Adds the count of every cargo type, from index 0 to eCargo.num minus 1, to the player's
        /// hold and then empties the target. The free-space test happens in Abordage, which shows
        /// this button only when the whole load fits.
        /// </summary>
        public virtual void AbordageTakeAll()
        {
            for (int i = 0; i < (int)eCargo.num; i++)
            {
                this.myShip.manifest.hold.Add((eCargo)i, this.aShip.manifest.hold.GetCount((eCargo)i));
            }
            this.aShip.manifest.hold.Clear();
            // ResetButtons returns fresh button objects, and they are stored so that teardown
            // removes the current ones.
            this.aShipHold = this.aShip.manifest.hold.ResetButtons();
            this.myShipHold = this.myShip.manifest.hold.ResetButtons();
            this.takeAllButton.SetActive(false);
            this.UpdateText();
        }

        /// <summary>
        /// Capture is refused for floating cargo and for the player's own ships. Otherwise the
        /// player's crew above its own minimum must cover the target's shortfall. Example: 30 crew
        /// with a minimum of 10 gives 20 spare, and a target with 5 crew and a minimum of 15 lacks
        /// 10, so the capture is allowed.
        /// </summary>
        public virtual bool CanCaptureShip()
        {
            bool canCapture;
            if (ShipData.IsCargo(this.aShip.manifest.typeID))
            {
                canCapture = false;
            }
            else if (this.aShip.party == eParty.player)
            {
                canCapture = false;
            }
            else
            {
                Manifest manifest = this.myShip.manifest;
                Manifest manifest2 = this.aShip.manifest;
                int spareCrew = manifest.GetCrew() - ShipData.GetMinCrew(manifest.typeID);
                int missingCrew = ShipData.GetMinCrew(manifest2.typeID) - manifest2.GetCrew();
                canCapture = spareCrew >= missingCrew;
            }
            return canCapture;
        }

        public virtual void AbordageCaptureShip()
        {
            Manifest manifest = this.myShip.manifest;
            Manifest manifest2 = this.aShip.manifest;
            // The same spare-versus-shortfall arithmetic as CanCaptureShip, repeated here because
            // the button can be pressed after crew counts changed. Exactly the shortfall (none when
            // she is manned) is sent, so MoveCrew sees the target reach its minimum and takes the ship.
            int spareCrew = manifest.GetCrew() - ShipData.GetMinCrew(manifest.typeID);
            int missingCrew = ShipData.GetMinCrew(manifest2.typeID) - manifest2.GetCrew();
            if (spareCrew >= missingCrew)
            {
                this.MoveCrew(manifest, manifest2, Mathf.Max(missingCrew, 0));
            }
            // Both capture buttons are hidden even when the crew test failed and nothing was
            // moved.
            this.captureShipButton.SetActive(false);
            this.noCaptureShipButton.SetActive(false);
            this.UpdateText();
        }

        public virtual void Update()
        {
            // Polls only when no boarding is open and Time.time has passed the stored time.
            if (!Ship_UI_Abordage.abordage && !(this.time >= Time.time))
            {
                this.time = Time.time + 0.5f;
                if (Player.IsInBaseOrTown())
                {
                    // This return leaves Update entirely, so the button and ring keep their
                    // previous state and the screen check below is skipped for this frame.
                    return;
                }
                Ship ship = ShipControl.GetShip();
                Ship_UI_Abordage.buttonVisible = false;
                this.floatingCargoButton.SetActive(false);
                this.circle.gameObject.SetActive(false);
                if (ship && ship.IsAlive())
                {
                    this.aShip = ShipsManager.FindShipToBoard(ship);
                    if (this.aShip)
                    {
                        // The reach is 1.2 times the longer sizeV.z of the two ships, and the ring
                        // is scaled to reach divided by 30. Example: lengths 25 and 40 give a
                        // reach of 48 and a ring scale of 1.6.
                        float range = Mathf.Max(this.aShip.sizeV.z, ship.sizeV.z) * 1.2f;
                        float dist = Vector3.Magnitude(this.aShip.transform.position - ship.transform.position);
                        this.circle.gameObject.SetActive(MUI_data.Get(eCheck.circleAroundBoardingShip));
                        float ringScale = range / 30f;
                        this.circle.position = this.aShip.transform.position;
                        this.circle.localScale = new Vector3(ringScale, 1f, ringScale);
                        // The button appears only when the distance is below the reach and the
                        // player's speed is below 3.
                        if (!(dist >= range) && !(ship.GetSpeed() >= 3))
                        {
                            Ship_UI_Abordage.buttonVisible = true;
                            this.floatingCargoButton.SetActive(true);
                        }
                    }
                }
            }
            // While the screen is open, the Unity bool tests treat destroyed ships as missing, so
            // a sunk or removed ship ends the boarding here.
            if (!this.abordageScreen.activeSelf)
            {
                Ship_UI_Abordage.abordage = false;
            }
            else if (!this.aShip || !this.myShip || !this.aShip.IsAlive() || !this.myShip.IsAlive())
            {
                this.EndAbordageNow();
            }
        }

        public virtual void Abordage()
        {
            // aShip must already have been set by the Update poll before this button handler runs.
            this.myShip = ShipControl.GetShip();
            this.myShip.Stop();
            // Slave ships never open the screen. Both crews are repaired by 1000, and a ship the
            // player does not own is turned into a player ship that stays where it is.
            if (this.aShip.IsSlaveShip())
            {
                this.aShip.RepairCrew(1000f);
                this.myShip.RepairCrew(1000f);
                Mission_UI.MessageBox("tAbordageSlaveShip", false, (Boo.Lang.ICallable)null);
                this.aShip.SetSlaveShip(false);
                if (this.aShip.party != eParty.player)
                {
                    Player.captureExp = 20;
                    TaskManager.SolveAbordage();
                    this.aShip.manifest.activeShip = true;
                    this.aShip.manifest.area = Player.area;
                    this.aShip.SetParty(eParty.player);
                    this.aShip.gameObject.SendMessage("SetBehaviour", eAI.stay);
                    this.aShip.Stop();
                    Player.AddManifest(this.aShip.manifest);
                    ShipControl.UpdateShips();
                }
            }
            else
            {
                this.floatingCargoButton.SetActive(false);
                Ship_UI_Abordage.buttonVisible = false;
                this.abordageScreen.SetActive(true);
                this.mainScreen.SetActive(false);
                // The method names passed here must stay in step with PutCargo and GetCargo below.
                // A click on the player's hold sends cargo to the target, and a click on the
                // target's hold takes cargo from it.
                this.myShipHold = this.myShip.manifest.hold.Show(this.cargo1.transform.position, this.gameObject, "PutCargo", false);
                this.aShipHold = this.aShip.manifest.hold.Show(this.cargo2.transform.position, this.gameObject, "GetCargo", false);
                if (ShipData.IsCargo(this.aShip.manifest.typeID))
                {
                    this.title.text = Trl.Get("tPickupCargo");
                }
                else if (this.aShip.party == this.myShip.party)
                {
                    this.title.text = Trl.Get("tExchangeCargo");
                }
                else
                {
                    this.title.text = Trl.Get("tBoarding");
                }
                Ship_UI_Abordage.abordage = true;
                // Button choice runs in order: capture or no-capture first, then both hidden for
                // cargo or own ships, then take-all replaces them when floating cargo fits in the
                // free space.
                this.captureShipButton.SetActive(this.CanCaptureShip());
                this.noCaptureShipButton.SetActive(!this.captureShipButton.activeSelf);
                if (ShipData.IsCargo(this.aShip.manifest.typeID) || this.aShip.party == eParty.player)
                {
                    this.noCaptureShipButton.SetActive(false);
                    this.captureShipButton.SetActive(false);
                }
                if (ShipData.IsCargo(this.aShip.manifest.typeID) && this.aShip.manifest.hold.GetTotalWeight() <= this.myShip.manifest.hold.GetFreeSpace())
                {
                    this.takeAllButton.SetActive(true);
                    this.noCaptureShipButton.SetActive(false);
                    this.captureShipButton.SetActive(false);
                }
                else
                {
                    this.takeAllButton.SetActive(false);
                }
                // Hides the weight panel of the target when it is floating cargo.
                this.weight2.transform.parent.gameObject.SetActive(!ShipData.IsCargo(this.aShip.manifest.typeID));
                this.UpdateText();
                // The treasure-map roll happens at most once per ship. Its flag is set before the
                // roll and needs a capturable ship under a white flag whose earlier party was
                // pirate.
                if (this.CanCaptureShip() && this.aShip.party == eParty.whiteFlag && this.aShip.party == eParty.whiteFlag && Party.IsPirate(this.aShip.GetPartyBeforWhiteFlag()) && !this.aShip.DidCheckedFindTreasureMapInCapturedShip())
                {
                    this.aShip.SetCheckedFindTreasureMapInCapturedShip();
                    if (Player.FoundNextTreasureMap_FromCapturedPirateShip())
                    {
                        string text = Trl.Get("tFoundTreasureMapInPirateShip");
                        Mission_UI.MessageBoxNoTranslate(text, false, (Boo.Lang.ICallable)null, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes both side panels. The label and background material follow the ship's party,
        /// and the crew and cannon labels are hidden when their count is zero.
        /// </summary>
        public virtual void UpdateText()
        {
            Manifest manifest = this.myShip.manifest;
            if (this.myShip.party == eParty.player)
            {
                // RuntimeServices.op_Addition joins the text with the status string.
                this.name1.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tYourShip"), ": "), this.StatusText(manifest));
                this.bkg1.material = this.matShip;
            }
            else
            {
                this.name1.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tOtherShip"), ": "), this.StatusText(manifest));
                this.bkg1.material = this.matEnemy;
            }
            // Notifies components on the label object that its text changed.
            this.name1.gameObject.SendMessage("TextChanged");
            this.weight1.text = this.WeightText(manifest);
            this.crew1.gameObject.SetActive(manifest.GetCrew() > 0);
            this.crew1.text = this.CrewText(manifest);
            int guns = manifest.ship.GetGunsTotalCount();
            this.cannon1.gameObject.SetActive(guns > 0);
            this.cannon1.text = RuntimeServices.op_Addition(string.Empty, guns);
            manifest = this.aShip.manifest;
            this.weight2.text = this.WeightText(manifest);
            this.crew2.gameObject.SetActive(manifest.GetCrew() > 0);
            this.crew2.text = this.CrewText(manifest);
            guns = manifest.ship.GetGunsTotalCount();
            this.cannon2.gameObject.SetActive(guns > 0);
            this.cannon2.text = RuntimeServices.op_Addition(string.Empty, guns);
            // For the target, floating cargo takes priority over the party when the title and
            // material are chosen.
            if (ShipData.IsCargo(manifest.typeID))
            {
                this.name2.text = Trl.Get("tCargoFloating");
                this.bkg2.material = this.matCargo;
            }
            else if (this.aShip.party == eParty.player)
            {
                this.name2.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tYourShip"), ": "), this.StatusText(manifest));
                this.bkg2.material = this.matShip;
            }
            else
            {
                this.name2.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tOtherShip"), ": "), this.StatusText(manifest));
                this.bkg2.material = this.matEnemy;
            }
            this.name2.gameObject.SendMessage("TextChanged");
        }

        /// <summary>
        /// Below minimum crew it shows crew over minimum, such as 4/10. Otherwise it shows crew
        /// over the value from ShipData.GetCrew(m), which MoveCrew uses as the upper limit, such as
        /// 25/40.
        /// </summary>
        public virtual string CrewText(Manifest m)
        {
            string result;
            if (m.GetCrew() < ShipData.GetMinCrew(m.typeID))
            {
                result = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, m.GetCrew()), "/"), ShipData.GetMinCrew(m.typeID));
            }
            else
            {
                result = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, m.GetCrew()), "/"), ShipData.GetCrew(m));
            }
            return result;
        }

        public virtual string StatusText(Manifest m)
        {
            return m.myName;
        }

        public virtual string WeightText(Manifest m)
        {
            // Shows the hold's total weight over its size.
            return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, m.hold.GetTotalWeight()), "/"), m.hold.GetSize());
        }

        public virtual void AbordageMoveCrew1()
        {
            // Floating cargo cannot receive crew, so this direction does nothing for it.
            if (!ShipData.IsCargo(this.aShip.manifest.typeID))
            {
                this.from = this.myShip.manifest;
                this.to = this.aShip.manifest;
                this.arrowDown.SetActive(true);
                // arrowUp always shows the opposite of arrowDown, giving the direction of the
                // transfer.
                this.arrowUp.SetActive(!this.arrowDown.activeSelf);
                this.AbordageMoveCrew();
            }
        }

        public virtual void AbordageMoveCrew2()
        {
            this.from = this.aShip.manifest;
            this.to = this.myShip.manifest;
            this.arrowDown.SetActive(false);
            this.arrowUp.SetActive(!this.arrowDown.activeSelf);
            this.AbordageMoveCrew();
        }

        public virtual void AbordageMoveCrew()
        {
            // maxAmount is the smaller of the source's crew and the room left on the target, minus
            // one. Example: 12 crew against a target holding 30 of 40 gives min(12, 10) - 1 = 9.
            // Crew is passed with weight 0.
            this.cargoType = -1;
            int maxAmount = Mathf.Min(this.from.GetCrew(), ShipData.GetCrew(this.to) - this.to.GetCrew()) - 1;
            this.helper.StartHelper(maxAmount, 0, Trl.Get("tCrew"), (Material)Resources.Load("cargo/crew"), this.gameObject);
        }

        /// <summary>
        /// Needs crew on the source and room on the target, and it does not clamp the amount
        /// itself. A non-player target that reaches its minimum crew becomes the player's ship. A
        /// player ship that drops below its minimum is released from the player's fleet.
        /// </summary>
        public virtual void MoveCrew(Manifest m1, Manifest m2, int amount)
        {
            if (m1.GetCrew() > 0 && m2.GetCrew() < ShipData.GetCrew(m2))
            {
                // Crew is stored as EncodedInt, so the new counts are cast back from int.
                m1.crew = (EncodedInt)(m1.GetCrew() - amount);
                m2.crew = (EncodedInt)(m2.GetCrew() + amount);
                if (m2.ship.party != eParty.player && m2.GetCrew() >= ShipData.GetMinCrew(m2.typeID))
                {
                    Player.captureExp = 20;
                    TaskManager.SolveAbordage();
                    m2.activeShip = true;
                    m2.area = Player.area;
                    m2.ship.SetParty(eParty.player);
                    m2.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
                    m2.ship.Stop();
                    // Avoids adding a manifest twice when it is already in the player's fleet.
                    if (Player.FindManifestIndex(m2) < 0)
                    {
                        Player.AddManifest(m2);
                    }
                    ShipControl.UpdateShips();
                }
                if (m1.ship.party == eParty.player && m1.GetCrew() < ShipData.GetMinCrew(m1.typeID))
                {
                    m1.ship.RemovePlayerShip();
                    // Records the ship's current party as its party from before the white flag.
                    m1.ship.SetPartyBeforWhiteFlag(m1.ship.party);
                    m1.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
                }
                this.UpdateText();
            }
        }

        public virtual void AbordageMoveCannon1()
        {
            // Floating cargo has no guns, so no cannon transfer starts in this direction.
            if (!ShipData.IsCargo(this.aShip.manifest.typeID))
            {
                this.from = this.myShip.manifest;
                this.to = this.aShip.manifest;
                this.arrowDown.SetActive(true);
                this.arrowUp.SetActive(!this.arrowDown.activeSelf);
                this.AbordageMoveCannon();
            }
        }

        public virtual void AbordageMoveCannon2()
        {
            this.from = this.aShip.manifest;
            this.to = this.myShip.manifest;
            this.arrowDown.SetActive(false);
            this.arrowUp.SetActive(!this.arrowDown.activeSelf);
            this.AbordageMoveCannon();
        }

        public virtual void AbordageMoveCannon()
        {
            this.cargoType = -2;
            // The count is limited by the guns mounted on the source ship and by the free space
            // for cannons in the target hold, minus one. One cannon's weight is passed to the
            // helper.
            int maxAmount = Mathf.Min(this.from.ship.GetGunsTotalCount(), this.to.hold.GetFreeSpaceFor(eCargo.cannon)) - 1;
            this.helper.StartHelper(maxAmount, Cargo.GetWeight(eCargo.cannon, 1), Trl.Get("tCannon"), (Material)Resources.Load("cargo/cannon"), this.gameObject);
        }

        /// <summary>
        /// Each step takes one mounted gun off the source ship and adds one cannon as cargo to the
        /// target hold. The target therefore receives cannons in its hold, not mounted.
        /// </summary>
        public virtual void MoveCannon(Manifest m1, Manifest m2, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                m1.ship.RemoveOneCannon();
                m2.hold.Add(eCargo.cannon, 1);
                this.UpdateText();
                // Buttons are rebuilt on each step, and the stored hold objects are repointed by
                // comparing manifests, so teardown always sees the latest objects.
                GameObject fromHold = m1.hold.ResetButtons();
                GameObject toHold = m2.hold.ResetButtons();
                if (this.myShip != null && RuntimeServices.EqualityOperator(m1, this.myShip.manifest))
                {
                    this.myShipHold = fromHold;
                }
                if (this.aShip != null && RuntimeServices.EqualityOperator(m1, this.aShip.manifest))
                {
                    this.aShipHold = fromHold;
                }
                if (this.myShip != null && RuntimeServices.EqualityOperator(m2, this.myShip.manifest))
                {
                    this.myShipHold = toHold;
                }
                if (this.aShip != null && RuntimeServices.EqualityOperator(m2, this.aShip.manifest))
                {
                    this.aShipHold = toHold;
                }
            }
        }

        /// <summary>
        /// Refuses to close while the player has no ship in the current area, so the screen stays
        /// open.
        /// </summary>
        public virtual void EndAbordage()
        {
            if (Player.GetNumberOfShipsInArea(Player.area) < 1)
            {
                return;
            }
            this.EndAbordageNow();
        }

        /// <summary>
        /// Also called from Update when a ship disappears. A hold is hidden through its ship while
        /// that ship exists, otherwise its stored button object is destroyed.
        /// </summary>
        public virtual void EndAbordageNow()
        {
            ShipControl.UpdateUI();
            this.floatingCargoButton.SetActive(false);
            Ship_UI_Abordage.buttonVisible = false;
            this.abordageScreen.SetActive(false);
            this.mainScreen.SetActive(true);
            if (this.myShip != null)
            {
                this.myShip.manifest.hold.Hide();
            }
            else if (this.myShipHold != null)
            {
                UnityEngine.Object.Destroy(this.myShipHold);
            }
            this.myShipHold = null;
            if (this.aShip != null)
            {
                this.aShip.manifest.hold.Hide();
            }
            else if (this.aShipHold != null)
            {
                UnityEngine.Object.Destroy(this.aShipHold);
            }
            this.aShipHold = null;
            this.helper.gameObject.SetActive(false);
            // Floating cargo whose total weight is below 1 is removed when boarding ends.
            if (this.aShip != null && ShipData.IsCargo(this.aShip.manifest.typeID) && this.aShip.manifest.hold.GetTotalWeight() < 1)
            {
                this.aShip.Remove();
            }
            Ship_UI_Abordage.abordage = false;
        }

        /// <summary>
        /// Receives the cargo index from a button on the target's hold and moves cargo towards the
        /// player.
        /// </summary>
        public virtual void GetCargo(int i)
        {
            this.from = this.aShip.manifest;
            this.to = this.myShip.manifest;
            this.arrowDown.SetActive(false);
            this.arrowUp.SetActive(!this.arrowDown.activeSelf);
            this.AbordageMoveCargo(i);
        }

        /// <summary>
        /// Receives the cargo index from a button on the player's hold and moves cargo to the
        /// target.
        /// </summary>
        public virtual void PutCargo(int i)
        {
            this.from = this.myShip.manifest;
            this.to = this.aShip.manifest;
            this.arrowDown.SetActive(true);
            this.arrowUp.SetActive(!this.arrowDown.activeSelf);
            this.AbordageMoveCargo(i);
        }

        public virtual void AbordageMoveCargo(int i)
        {
            this.cargoType = i;
            // Shows the no-space window instead of the helper when the target cannot take even one
            // unit.
            if (this.to.hold.GetFreeSpaceFor((eCargo)this.cargoType) < 1)
            {
                this.noSpaceWondow.SetActive(true);
            }
            else
            {
                // Limited by the free space for the type and by the source count, minus one.
                // Example: free space 8 and count 5 give 4.
                int maxAmount = Mathf.Min(this.to.hold.GetFreeSpaceFor((eCargo)this.cargoType), this.from.hold.GetCount((eCargo)this.cargoType)) - 1;
                this.helper.StartHelper(maxAmount, Cargo.GetWeight((eCargo)this.cargoType, 1), Cargo.GetName((eCargo)i), Cargo.GetIcon((eCargo)i), this.gameObject);
            }
        }

        public virtual void MoveCargo(CargoHold from, CargoHold to, int amount)
        {
            // Removing works by adding a negative amount to the source hold.
            from.Add((eCargo)this.cargoType, -amount);
            to.Add((eCargo)this.cargoType, amount);
            GameObject fromHold = from.ResetButtons();
            GameObject toHold = to.ResetButtons();
            // The holds are compared against each ship's hold to decide which stored button object
            // each fresh set replaces.
            if (this.myShip != null && RuntimeServices.EqualityOperator(from, this.myShip.manifest.hold))
            {
                this.myShipHold = fromHold;
            }
            if (this.aShip != null && RuntimeServices.EqualityOperator(from, this.aShip.manifest.hold))
            {
                this.aShipHold = fromHold;
            }
            if (this.myShip != null && RuntimeServices.EqualityOperator(to, this.myShip.manifest.hold))
            {
                this.myShipHold = toHold;
            }
            if (this.aShip != null && RuntimeServices.EqualityOperator(to, this.aShip.manifest.hold))
            {
                this.aShipHold = toHold;
            }
            this.UpdateText();
        }

        /// <summary>
        /// Dispatches the helper's amount using cargoType, with from and to left by the last
        /// transfer button.
        /// </summary>
        public virtual void CargoHelperEnd(int amount)
        {
            if (this.cargoType == -1)
            {
                this.MoveCrew(this.from, this.to, amount);
            }
            else if (this.cargoType == -2)
            {
                this.MoveCannon(this.from, this.to, amount);
            }
            else
            {
                this.MoveCargo(this.from.hold, this.to.hold, amount);
            }
        }

        public virtual void Main()
        {
        }
    }
