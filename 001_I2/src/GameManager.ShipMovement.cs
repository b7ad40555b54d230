/*
 * Handles the movement part of the singleton GameManager. It draws a ship's remaining move as bars
 * in front of it, places helm markers where a turn becomes possible, switches the next button and
 * the disengage option, and steps ships forward frame by frame. movementBar animates the bars and
 * then hands over to ShowMovement. ShowMovement recomputes the same mandatory/optional split from
 * ShipProfile and CurrentState, and both move coroutines call it on every loop step, so the
 * display follows movedThisTurn. AI_MoveShip sphere-casts the path first, then moves the ship; on
 * a blocked path it tries ramming and runs close attacks or boarding. MoveShip moves at a fixed
 * rate, may stop to offer a ramming prompt, and can end a ship's move by itself. Both share fields
 * such as currentUnit, closeTargets, closeWeapons and movementOver with the rest of the class, and
 * set movementOver on their normal exits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI; //à ajouter pour utiliser les éléments d'UI de Unity
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class GameManager : Photon.MonoBehaviour //Singleton
{
    //Fade out sound after music is off
    private IEnumerator fadeSound()
    {
        // Lowers the volume of the first child AudioSource of the SFXManager by 3 per second, one
        // step per frame, so from full volume 1 it reaches zero in about a third of a second.
        while (SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().volume > 0)
        {
            SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().volume -= Time.deltaTime * 3;
            yield return null;
        }
        // Stopping and then putting the volume back to 1 means the next sound played on that
        // source starts at full volume instead of silent.
        SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Stop();
        SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().volume = 1f;
    }

    //Range lines display
    private void showRanges(GameObject ship)
    {
        // setShip runs before updatePosition so the lines are placed around the newly assigned
        // ship; the move coroutines call updatePosition again on every step while the ship moves.
        rangeLinesObject.SetActive(true);
        rangeLinesObject.GetComponent<rangeManager>().setShip(ship);
        rangeLinesObject.GetComponent<rangeManager>().updatePosition();
    }

    private void hideRanges()
    {
        rangeLinesObject.SetActive(false);
    }

    //Movement Display (UI + Sync)
    private IEnumerator movementBar(GameObject ship)
    {
        // Coroutine that grows the movement display in three stages, one step per frame, and then
        // calls ShowMovement for the final layout. Every piece is hidden first so the animation
        // starts from nothing; ShowMovement turns the sun compass back on.
        nextButtonUI.GetComponent<Button>().interactable = true;

        MvtMandatory.SetActive(false);
        MvtOptional.SetActive(false);
        MvtCapsule.SetActive(false);
        sunDirectionCompass.SetActive(false);

        var state = ship.GetComponent<CurrentState>();
        var profile = ship.GetComponent<ShipProfile>();

        float mandatorySize;
        float optionalSize;

        // Splits the distance left this turn into a mandatory part and an optional part. Burn
        // retros makes all of it optional. All-ahead-full distance or a hulk makes all of it
        // mandatory. Otherwise the first half of Speed is mandatory and the second half optional.
        // With Speed 20 and movedThisTurn 4: mandatory 10-4=6, optional max(10-((4-10)+6),0)=10.
        // With movedThisTurn 14: mandatory 0, optional 10-(4+0)=6. In both cases the parts add up
        // to Speed minus movedThisTurn.
        if (profile.currentOrder == GameManager.orders.burnRetros) { mandatorySize = 0; optionalSize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); }
        else if (profile.allAheadDistance > 0) { mandatorySize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); optionalSize = 0; }
        else if (profile.isHulk) { mandatorySize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); optionalSize = 0; }
        else { mandatorySize = Mathf.Max((profile.Speed / 2) - state.movedThisTurn, 0); optionalSize = Mathf.Max((profile.Speed / 2) - ((state.movedThisTurn - profile.Speed / 2) + mandatorySize), 0); }

        float currentSize = 0;

        MvtMandatory.SetActive(true);
        // The bars take the rotation of the ship's Compass child, not of the ship itself.
        MvtMandatory.transform.rotation = ship.transform.Find("Compass").rotation;

        // Grows the mandatory bar at 30 units per second. The RectTransform height is the bar
        // length and its centre sits half that length ahead of the ship, so the bar starts at the
        // ship and extends forward, raised 0.05 along the ship's up.
        while (currentSize < mandatorySize)
        {
            MvtMandatory.transform.position = ship.transform.position + ship.transform.forward.normalized * (currentSize / 2) + ship.transform.up.normalized * 0.05f;
            MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector3(1, currentSize);
            currentSize += 30 * Time.deltaTime;
            yield return null;
        }
        // The loop can end short of or a little past mandatorySize, so the exact length is set
        // afterwards. When mandatorySize is 0 the loop never runs and the bar gets zero length.
        MvtMandatory.transform.position = ship.transform.position + ship.transform.forward.normalized * (mandatorySize / 2) + ship.transform.up.normalized * 0.05f;
        MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector3(1, mandatorySize);

        MvtOptional.SetActive(true);
        MvtOptional.transform.rotation = MvtMandatory.transform.rotation;
        currentSize = 0;

        while (currentSize < optionalSize)
        {
            // The optional bar grows from the far end of the mandatory bar, lengthening as
            // currentSize rises.
            MvtOptional.transform.position = MvtMandatory.transform.position + MvtMandatory.transform.up * (mandatorySize + (currentSize / 2 - mandatorySize / 2));
            MvtOptional.GetComponent<RectTransform>().sizeDelta = new Vector3(1, currentSize);
            // The step is clamped to what remains, so currentSize finishes exactly on
            // optionalSize.
            currentSize += Mathf.Min(30 * Time.deltaTime, optionalSize - currentSize);
            yield return null;
        }

        // The centre lands mandatorySize + optionalSize/2 ahead of the ship: mandatory centre
        // (mandatorySize/2) plus mandatorySize + optionalSize/2 - mandatorySize/2. With mandatory
        // 6 and optional 10 the centre is 3 + 8 = 11, so the bar spans 6 to 16 and starts where
        // the mandatory bar ends.
        MvtOptional.transform.position = MvtMandatory.transform.position + ship.transform.forward.normalized * (mandatorySize + (optionalSize / 2 - mandatorySize / 2));
        MvtOptional.GetComponent<RectTransform>().sizeDelta = new Vector2(1, optionalSize);

        MvtCapsule.SetActive(true);
        // The capsule is centred on the whole remaining move, (mandatory+optional)/2 ahead, and
        // has its full length from the start; only its width is animated.
        MvtCapsule.transform.position = ship.transform.position + ship.transform.forward.normalized * ((mandatorySize + optionalSize) / 2) + ship.transform.up.normalized * 0.05f;
        MvtCapsule.transform.rotation = MvtMandatory.transform.rotation;

        MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(0, mandatorySize + optionalSize);
        currentSize = 0;

        // Width grows at 8 per second up to 2.5, the same width ShowMovement sets, so handing over
        // causes no jump.
        while (currentSize < 2.5f)
        {
            MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(currentSize, mandatorySize + optionalSize);
            currentSize += Mathf.Min(8 * Time.deltaTime, 2.5f);
            yield return null;
        }

        // ShowMovement recomputes the sizes, places helm markers and updates the next button,
        // leaving the display in the state that the move coroutines refresh on each step.
        ShowMovement(ship);
    }

    //Show the movement either the left to move or the helm.
    public void ShowMovement(GameObject ship)
    {
        // Called at the end of movementBar and on each step of AI_MoveShip and MoveShip, so
        // everything below is recomputed from ShipProfile and CurrentState on every call rather
        // than animated. StopCoroutine with a string only affects a movementBar started through
        // the string overload of StartCoroutine.
        StopCoroutine("movementBar");
        var state = ship.GetComponent<CurrentState>();
        var profile = ship.GetComponent<ShipProfile>();

        // The sun compass sits at the edge of the ship's base, half of baseSize along
        // sunDirectionVector and 0.2 above.
        sunDirectionCompass.transform.position = ship.transform.position + sunDirectionVector * (profile.baseSize / 2) + Vector3.up * 0.2f;
        sunDirectionCompass.SetActive(true);

        float mandatorySize;
        float optionalSize;

        MvtMandatory.SetActive(true);
        MvtOptional.SetActive(true);
        MvtCapsule.SetActive(true);

        // This split must match the copy in movementBar, or the animation would end on a different
        // length than the one shown afterwards.
        if (profile.currentOrder == GameManager.orders.burnRetros) { mandatorySize = 0; optionalSize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); }
        else if (profile.allAheadDistance > 0) { mandatorySize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); optionalSize = 0; }
        else if (profile.isHulk) { mandatorySize = Mathf.Max(profile.Speed - state.movedThisTurn, 0); optionalSize = 0; }
        else { mandatorySize = Mathf.Max((profile.Speed / 2) - state.movedThisTurn, 0); optionalSize = Mathf.Max((profile.Speed / 2) - ((state.movedThisTurn - profile.Speed / 2) + mandatorySize), 0); }

        MvtMandatory.transform.rotation = ship.transform.Find("Compass").rotation;
        // Unlike movementBar, the mandatory bar is flipped 180 degrees about x here, and the
        // optional bar and the capsule copy this flipped rotation.
        MvtMandatory.transform.Rotate(180f, 0f, 0f);
        MvtMandatory.transform.position = ship.transform.position + ship.transform.forward.normalized * (mandatorySize / 2) + ship.transform.up.normalized * 0.05f;
        MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector2(1, mandatorySize);

        MvtOptional.transform.rotation = MvtMandatory.transform.rotation;
        MvtOptional.transform.position = MvtMandatory.transform.position + ship.transform.forward.normalized * (mandatorySize + (optionalSize / 2 - mandatorySize / 2));
        MvtOptional.GetComponent<RectTransform>().sizeDelta = new Vector2(1, optionalSize);

        MvtCapsule.transform.position = ship.transform.position + ship.transform.forward.normalized * ((mandatorySize + optionalSize) / 2) + ship.transform.up.normalized * 0.05f;
        MvtCapsule.transform.rotation = MvtMandatory.transform.rotation;
        MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(2.5f, mandatorySize + optionalSize);

        // Necron ships under all-ahead-full turn at ToTurn plus the last entry of
        // necronAAFdistance. This branch does not look at hasTurned, only at cannotTurn and
        // whether that point lies within Speed.
        if (profile.faction == ArmyList.faction.necron && profile.allAheadDistance > 0)
        {
            // Before the turn point is reached, the helm button is hidden and a helm marker and
            // rotation line appear at the point still ahead. The helm marker is also offset 3
            // units to the ship's left (negative right).
            if (state.movedThisTurn < profile.ToTurn + necronAAFdistance.Last() && profile.ToTurn + necronAAFdistance.Last() <= profile.Speed && !profile.cannotTurn)
            {
                shipUI.showHelm(false);
                MvtHelm.SetActive(true);
                MvtHelm.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtHelm.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurn + necronAAFdistance.Last() - state.movedThisTurn) + ship.transform.right.normalized * -3;
                MvtRotationLine.SetActive(true);
                MvtRotationLine.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtRotationLine.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurn + necronAAFdistance.Last() - state.movedThisTurn);
            }
            else
            {
                MvtHelm.SetActive(false);
                MvtRotationLine.SetActive(false);
                // Once the turn point is passed the markers go away. The helm button appears only
                // for a human owner and only while the Sub_Synaptic panel is not active.
                if (!profile.cannotTurn && profile.ToTurn + necronAAFdistance.Last() <= profile.Speed)
                {
                    shipUI.showHelm((profile.owner.human && !shipUI.transform.Find("Image").Find("Sub_Synaptic").gameObject.activeSelf));
                    if (mode.gameModeVar == gameMode.EGameMode.examen)
                    {
                        // In the examen_00 scene a dialogue is shown the first time the helm
                        // appears. Renaming the object to nothing makes later GameObject.Find
                        // calls return null, so it shows only once.
                        if (SceneManager.GetActiveScene().name == "examen_00"
                            && GameObject.Find("dial_exam_cadet_turn") != null)
                        {
                            dialogueUI.displayDialogue(GameObject.Find("dial_exam_cadet_turn").GetComponent<Dialogue>());
                            GameObject.Find("dial_exam_cadet_turn").name = "nothing";
                        }
                    }
                }
            }
        }
        else
        {
            // For other ships the turn point is ToTurn from the start of the move. It applies only
            // if ToTurn is positive and within Speed, the ship has not turned and the ship may
            // turn. With ToTurn 10 after moving 4, the markers sit 6 units ahead.
            if ((state.movedThisTurn < profile.ToTurn && profile.ToTurn > 0 && !state.hasTurned && profile.ToTurn <= profile.Speed && !profile.cannotTurn))
            {
                shipUI.showHelm(false);
                MvtHelm.SetActive(true);
                MvtHelm.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtHelm.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurn - state.movedThisTurn) + ship.transform.right.normalized * -3;
                MvtRotationLine.SetActive(true);
                MvtRotationLine.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtRotationLine.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurn - state.movedThisTurn);
            }
            else
            {
                MvtHelm.SetActive(false);
                MvtRotationLine.SetActive(false);
                // After the turn point the helm is offered unless the ship has already turned,
                // givingOrder is set, or the ship cannot turn.
                if (!state.hasTurned && !givingOrder && !profile.cannotTurn && profile.ToTurn <= profile.Speed)
                {
                    shipUI.showHelm((profile.owner.human && !shipUI.transform.Find("Image").Find("Sub_Synaptic").gameObject.activeSelf));
                    if (mode.gameModeVar == gameMode.EGameMode.examen)
                    {
                        if (SceneManager.GetActiveScene().name == "examen_00"
                            && GameObject.Find("dial_exam_cadet_turn") != null)
                        {
                            dialogueUI.displayDialogue(GameObject.Find("dial_exam_cadet_turn").GetComponent<Dialogue>());
                            GameObject.Find("dial_exam_cadet_turn").name = "nothing";
                        }
                    }
                }
            }
        }
        if (profile.currentOrder == GameManager.orders.comeToNewHeading)
        {
            // The second turn point is twice ToTurn plus however far past ToTurn the first turn
            // was made, or the distance moved so far. With ToTurn 10 and a first turn at
            // turnDistance 12, ToTurnBis = 20 + 2 = 22. Before any turn, with movedThisTurn 6, it
            // is 20 + max(6-10,0) = 20.
            profile.ToTurnBis = profile.ToTurn * 2 + Mathf.Max((state.hasTurned ? turnDistance : state.movedThisTurn) - profile.ToTurn, 0);
            // The second turn uses its own Bis objects and the hasTurnedBis flag, so these markers
            // can show alongside the first-turn markers handled above.
            if (state.movedThisTurn < profile.ToTurnBis && profile.ToTurn > 0 && !state.hasTurnedBis && profile.ToTurnBis <= profile.Speed && !profile.cannotTurn)
            {
                MvtHelmBis.SetActive(true);
                MvtHelmBis.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtHelmBis.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurnBis - state.movedThisTurn) + ship.transform.right.normalized * -3;
                MvtRotationLineBis.SetActive(true);
                MvtRotationLineBis.transform.rotation = ship.transform.Find("Compass").rotation;
                MvtRotationLineBis.transform.position = ship.transform.position + ship.transform.forward.normalized * (profile.ToTurnBis - state.movedThisTurn);
            }
            else
            {
                MvtHelmBis.SetActive(false);
                MvtRotationLineBis.SetActive(false);
                if (!state.hasTurnedBis && !profile.cannotTurn && profile.ToTurnBis <= profile.Speed)
                {
                    // Here the helm is offered to any human owner, without the Sub_Synaptic check
                    // made for the first turn.
                    shipUI.showHelm((profile.owner.human));
                }
            }
        }
        // The next button and disengage option fall into three cases. The first is not moved yet.
        // The second is burn retros or the minimum covered: full Speed under all-ahead-full, half
        // Speed otherwise. In the third the button is disabled. nextTurnButton records which
        // sprite set, index 0 or 1 of nextSprites with index 2 as the disabled sprite, is on the
        // button, so sprites are reassigned only when that set changes.
        if (state.movedThisTurn <= 0)
        {
            nextButtonUI.GetComponent<Button>().interactable = true;
            if (profile.currentOrder != GameManager.orders.burnRetros && nextTurnButton)
            {
                nextButtonUI.GetComponent<Image>().sprite = nextSprites[0];
                SpriteState ss = new SpriteState();
                ss.highlightedSprite = nextSprites[0];
                ss.pressedSprite = nextSprites[0];
                ss.disabledSprite = nextSprites[2];
                nextButtonUI.GetComponent<Button>().spriteState = ss;
                nextTurnButton = false;
            }
            else if (profile.currentOrder == GameManager.orders.burnRetros && !nextTurnButton)
            {
                nextButtonUI.GetComponent<Image>().sprite = nextSprites[1];
                SpriteState ss = new SpriteState();
                ss.highlightedSprite = nextSprites[1];
                ss.pressedSprite = nextSprites[1];
                ss.disabledSprite = nextSprites[2];
                nextButtonUI.GetComponent<Button>().spriteState = ss;
                nextTurnButton = true;
            }
            // Disengage is offered outside exam mode, or in an exam only when examID is above 12.
            // Before any movement only a burn-retros ship whose failedDisengage is unset gets it.
            if (mode.gameModeVar != gameMode.EGameMode.examen || examID > 12)
            {
                shipUI.displayDisengage((profile.currentOrder == GameManager.orders.burnRetros && !state.failedDisengage));

                if ((profile.currentOrder == GameManager.orders.burnRetros && !state.failedDisengage) && mode.gameModeVar == gameMode.EGameMode.examen)
                {
                    // The examen_13 dialogue for the disengage button is shown once, using the
                    // same rename.
                    if (SceneManager.GetActiveScene().name == "examen_13"
                        && GameObject.Find("dial_disengageButton") != null)
                    {
                        dialogueUI.displayDialogue(GameObject.Find("dial_disengageButton").GetComponent<Dialogue>());
                        GameObject.Find("dial_disengageButton").name = "nothing";
                    }
                }
            }
        }
        else if (profile.currentOrder == GameManager.orders.burnRetros || ((profile.allAheadDistance > 0 && state.movedThisTurn >= profile.Speed) || (profile.allAheadDistance == 0 && state.movedThisTurn >= (profile.Speed / 2))))
        {
            // Here the ship may end its move. The button is enabled with sprite set 1, and
            // disengage is offered unless failedDisengage is set.
            nextButtonUI.GetComponent<Button>().interactable = true;
            if (!nextTurnButton)
            {
                nextButtonUI.GetComponent<Image>().sprite = nextSprites[1];
                SpriteState ss = new SpriteState();
                ss.highlightedSprite = nextSprites[1];
                ss.pressedSprite = nextSprites[1];
                ss.disabledSprite = nextSprites[2];
                nextButtonUI.GetComponent<Button>().spriteState = ss;
                nextTurnButton = true;
            }
            if (mode.gameModeVar != gameMode.EGameMode.examen || examID > 12)
            {
                shipUI.displayDisengage(!state.failedDisengage);     
                
                if (!state.failedDisengage && mode.gameModeVar == gameMode.EGameMode.examen)
                {
                    if (SceneManager.GetActiveScene().name == "examen_13"
                        && GameObject.Find("dial_disengageButton") != null)
                    {
                        dialogueUI.displayDialogue(GameObject.Find("dial_disengageButton").GetComponent<Dialogue>());
                        GameObject.Find("dial_disengageButton").name = "nothing";
                    }
                }
            }
        }
        else
        {
            // The ship is still short of its minimum distance, so the button is disabled, sprite
            // set 0 is restored and disengage is hidden.
            nextButtonUI.GetComponent<Button>().interactable = false;
            if (nextTurnButton)
            {
                nextButtonUI.GetComponent<Image>().sprite = nextSprites[0];
                SpriteState ss = new SpriteState();
                ss.highlightedSprite = nextSprites[0];
                ss.pressedSprite = nextSprites[0];
                ss.disabledSprite = nextSprites[2];
                nextButtonUI.GetComponent<Button>().spriteState = ss;
                nextTurnButton = false;
            }
            shipUI.displayDisengage(false);
        }
    }

    //Get the close weapons to attack once on top of a ship
    private void getCloseWeapons()
    {
        // Collects at most one claws weapon and one tentacle weapon for a Tyranid ship that is not
        // Crippled, skipping weapons whose weaponShot is set. Front weapons are scanned before
        // dorsal ones, so a front claw is taken over a dorsal one. claw and tentacle are shared
        // fields; AI_MoveShip clears them and closeWeapons before each call, otherwise no further
        // weapon of either type would be added.
        if (currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids && !currentUnit.GetComponent<ShipProfile>().Crippled)
        {
            foreach (GameObject ramWeapon in singleton.currentUnit.GetComponent<ShipProfile>().frontWeapons)
            {
                if (ramWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && !claw && !ramWeapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    claw = true;
                    closeWeapons.Add(ramWeapon);
                }
                else if (ramWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle && !tentacle && !ramWeapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    tentacle = true;
                    closeWeapons.Add(ramWeapon);
                }
            }
            foreach (GameObject ramWeapon in singleton.currentUnit.GetComponent<ShipProfile>().dorsalWeapons)
            {
                if (ramWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && !claw && !ramWeapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    claw = true;
                    closeWeapons.Add(ramWeapon);
                }
                else if (ramWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle && !tentacle && !ramWeapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    tentacle = true;
                    closeWeapons.Add(ramWeapon);
                }
            }
        }
    }

    //Move the ship for the AI and detect close ships to CaC
    private IEnumerator AI_MoveShip(float distance)
    {
        var profile = currentUnit.GetComponent<ShipProfile>();
        // Reactor effects are shown for any ship except a hulk, and hidden again after the loop.
        if (!profile.isHulk) { displayReactors(currentUnit, true); }

        CanAct = false;
        bool pathBlocked = false;

        // The sphere cast uses the ship's base radius, baseSize/2, along its heading for the whole
        // planned distance, and decides before moving whether the path is blocked.
        RaycastHit[] hits = Physics.SphereCastAll(currentUnit.transform.position, (profile.baseSize / 2), currentUnit.transform.forward, distance);
        foreach (RaycastHit hit in hits)
        {
            // A hit blocks if it is an enemy ship; enemy ordnance or any torpedo, whoever owns it;
            // a blast marker when the ship is not Necron; the TableLimit object; or a celestial
            // object, unless it is a cloud and the ship is Necron or Tyranid. Because && binds
            // tighter than ||, the two cloud clauses only qualify the celestial test.
            if (hit.collider.gameObject.CompareTag("ship") && hit.collider.gameObject.GetComponent<ShipProfile>().owner != currentUnit.GetComponent<ShipProfile>().owner
                || hit.collider.gameObject.CompareTag("ordnance") && (hit.collider.gameObject.GetComponent<OrdnanceProfile>().owner != currentUnit.GetComponent<ShipProfile>().owner || hit.collider.gameObject.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe)
                || hit.collider.gameObject.CompareTag("blast") && profile.faction != ArmyList.faction.necron
                || hit.collider.gameObject.name == "TableLimit" || hit.collider.gameObject.CompareTag("celestial") && (hit.collider.gameObject.GetComponent<celestian>().celestianType != celestian.EcelestianType.cloud || profile.faction != ArmyList.faction.necron)
                && (hit.collider.gameObject.GetComponent<celestian>().celestianType != celestian.EcelestianType.cloud || profile.faction != ArmyList.faction.tyranids))
            {
                // Blast markers and clouds do not block a ship with Shield above 0. The ship is
                // flagged goneThroughBlastMarker and distance is cut so the move ends at Speed:
                // Speed 20, moved 8, distance 15 becomes 12. continue goes on to the other hits,
                // while any real block ends the scan.
                if (hit.collider.gameObject.CompareTag("blast") || (hit.collider.gameObject.CompareTag("celestial") && hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.cloud))
                {
                    if (profile.Shield > 0)
                    {
                        profile.goneThroughBlastMarker = true;
                        if (distance + currentUnit.GetComponent<CurrentState>().movedThisTurn > profile.Speed) { distance = profile.Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn; }
                        continue;
                    }
                }
                pathBlocked = true;
                break;
            }
        }
        // An open path moves at 50 units per second with the ship's capsule collider off; a
        // blocked path moves at 12 with the collider on.
        float speed = 12;
        if (!pathBlocked)
        {
            speed = 50;
            currentUnit.GetComponent<CapsuleCollider>().enabled = false;
        }
        else
        {
            currentUnit.GetComponent<CapsuleCollider>().enabled = true;
        }
        // The loop runs until the distance is used up, movedThisTurn passes Speed, or the unit or
        // its profile is gone. Each step is clamped to the remaining distance, so the ship stops
        // exactly on it, and the remainder is kept in AI_Behaviour.SavedMovementValue.
        while (currentUnit != null && (profile != null && ((distance > 0) && currentUnit.GetComponent<CurrentState>().movedThisTurn <= profile.Speed)))
        {
            float movement = Mathf.Min(speed * Time.deltaTime, distance);
            distance -= movement;
            currentUnit.transform.localPosition += currentUnit.transform.forward * movement;
            currentUnit.GetComponent<CurrentState>().movedThisTurn += movement;
            AI_Behaviour.SavedMovementValue = distance;
            rangeLinesObject.GetComponent<rangeManager>().updatePosition();

            // Squadron members also move their squadron circle and redraw the squadron's lines.
            if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                currentUnit.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
            }
            // ShowMovement and the camera are refreshed on each step from the new movedThisTurn.
            ShowMovement(currentUnit);
            updateCamPosition(currentUnit.transform.position);
            if (pathBlocked)
            {
                // Only an all-ahead-full ship that has not tried to ram and is not a hulk checks
                // for ramming. ramEncountered keeps the same ship from being handled twice. A hulk
                // target is refused; any other target starts trytoRam followed by a one-second
                // wait.
                if (currentUnit.GetComponent<ShipProfile>().currentOrder == GameManager.orders.allAheadFull && !currentUnit.GetComponent<CurrentState>().triedToRam && !currentUnit.GetComponent<ShipProfile>().isHulk)
                {
                    GameObject rammedShip = checkForRamming(currentUnit);
                    if (rammedShip != null && !currentUnit.GetComponent<CurrentState>().ramEncountered.Contains(rammedShip))
                    {
                        currentUnit.GetComponent<CurrentState>().ramEncountered.Add(rammedShip);
                        targettedShip = rammedShip;
                        shipUI.hideAllSubs();
                        if (rammedShip.GetComponent<ShipProfile>().isHulk)
                        {
                            refuseRamming();
                        }
                        else
                        {
                            trytoRam();
                            yield return new WaitForSeconds(1f);
                        }
                    }
                }
                // claw, tentacle and closeWeapons are cleared so getCloseWeapons can collect
                // weapons again on each step of a blocked move. After calculateBoards only the
                // first closeTargets entry is used, and only if it is not a hulk.
                claw = false; tentacle = false;
                closeWeapons.Clear();
                calculateBoards();
                if (closeTargets.Count > 0 && !closeTargets[0].GetComponent<ShipProfile>().isHulk)
                {
                    GameObject target = closeTargets[0];
                    targettedShip = target;
                    getCloseWeapons();
                    showTargets();
                    for (int i = 0; i < closeWeapons.Count; i++)
                    {
                        GameObject closeWeapon = closeWeapons[i];
                        if (closeWeapon.GetComponent<ShipWeapon>())
                        {
                            ShipWeapon weapon = closeWeapon.GetComponent<ShipWeapon>();
                            // Each weapon is selected with an empty list and its attack started.
                            // The coroutine then waits frame by frame for the matching finished
                            // flag, and currentUnit is saved and restored around the attack so the
                            // move carries on with the same ship.
                            selectWeapon(closeWeapon, new List<GameObject>());
                            if (weapon.type == ShipWeapon.weaponType.tentacle)
                            {
                                GameObject currentUnitSave = currentUnit;
                                TentacleAttackFinished = false;
                                tentacleAttack();
                                while (!TentacleAttackFinished)
                                {
                                    yield return null;
                                }
                                currentUnit = currentUnitSave;
                            }
                            else if (weapon.type == ShipWeapon.weaponType.claws)
                            {
                                GameObject currentUnitSave = currentUnit;
                                ClawAttackFinished = false;
                                clawAttack();
                                while (!ClawAttackFinished)
                                {
                                    yield return null;
                                }
                                currentUnit = currentUnitSave;
                            }
                        }
                        else if (currentUnit.GetComponent<CurrentState>().movedThisTurn >= currentUnit.GetComponent<ShipProfile>().MandatorySpeed)
                        {
                            // Boarding needs movedThisTurn of at least MandatorySpeed. A
                            // non-escort attacker boards when its currentHP is at least the
                            // target's currentHP plus Turret: 8 against 5 plus 2 turrets
                            // qualifies. An escort target is boarded only when availableTargets is
                            // empty, and the move goes on. A larger target ends the move through
                            // abortMove and movementOver.
                            if (currentUnit.GetComponent<ShipProfile>().currentHP >= target.GetComponent<ShipProfile>().currentHP + target.GetComponent<ShipProfile>().Turret && currentUnit.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                            {
                                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && availableTargets.Count <= 0)
                                {
                                    createOneBoarding();
                                }
                                else if (target.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                                {
                                    createOneBoarding();
                                    abortMove = true;
                                    movementOver = true;
                                    break;
                                }
                            }
                            else if (currentUnit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                            {
                                // An escort attacker boards only when it belongs to a squadron. It
                                // always boards an escort target, and boards a larger ship only if
                                // the squadron has at least 3 ships. break leaves only the weapon
                                // loop, and the while loop keeps its own condition.
                                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && currentUnit.GetComponent<ShipProfile>().squadron)
                                {
                                    singleton.createOneBoarding();
                                    abortMove = true;
                                    movementOver = true;
                                    break;
                                }
                                else if (target.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter && currentUnit.GetComponent<ShipProfile>().squadron && currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count >= 3)
                                {
                                    singleton.createOneBoarding();
                                    abortMove = true;
                                    movementOver = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }
        // Reactors and CanAct are restored before the null check. If the unit was destroyed during
        // the move, only movementOver is set.
        displayReactors(currentUnit, false);
        CanAct = true;
        if (currentUnit == null)
        {
            movementOver = true;
            yield break;
        }
        if (!pathBlocked)
        {
            // selectTimer is reset only after an open path.
            selectTimer = 0;
        }
        // A moved hulk drops blast markers around itself, passing the reverse of its heading, and
        // a blazing hulk also checks for a catastrophic result.
        if (currentUnit.GetComponent<ShipProfile>().isHulk)
        {
            instantiateBlastMarkersAroundShip(currentUnit, currentUnit.transform.forward * -1);
            if (currentUnit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.blazingHulk) { calculateCatastrophic(currentUnit); }
        }
        // movementOver is set last, after any hulk effects.
        movementOver = true;
    }

    //Move the ship astro and detect close ships to CaC
    private IEnumerator MoveShip(float distance)
    {
        var profile = currentUnit.GetComponent<ShipProfile>();
        if (!profile.isHulk) { displayReactors(currentUnit, true); }

        // This method clears canAct, a separate field from the CanAct used by AI_MoveShip.
        canAct = false;
        var speed = 12f;
        // Moves at a fixed 12 units per second with no sphere cast. The step is not clamped to
        // distance, so the last frame can carry the ship slightly past it. tempDistance is only
        // added to here, never reset.
        while (currentUnit != null && ((distance > 0) && currentUnit.GetComponent<CurrentState>().movedThisTurn <= profile.Speed))
        {
            float movement = (speed * Time.deltaTime);
            currentUnit.transform.position += currentUnit.transform.forward * movement;
            currentUnit.GetComponent<CurrentState>().movedThisTurn += (movement);
            tempDistance += movement;
            distance -= movement;
            rangeLinesObject.GetComponent<rangeManager>().updatePosition();

            if (profile.squadron != null)
            {
                currentUnit.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                profile.squadron.GetComponent<Squadron>().updateLines();
            }
            ShowMovement(currentUnit);
            updateCamPosition(currentUnit.transform.position);
            // Under all-ahead-full, a ship that has not tried to ram and is not a hulk checks for
            // a ram target on each step; in exam mode this happens only when examID is above 8. A
            // new target opens the localized ramming prompt with its shipName and ends the
            // coroutine at once, so reactors stay shown, canAct stays false and movementOver is
            // not set here.
            if (profile.allAheadDistance > 0 && !currentUnit.GetComponent<CurrentState>().triedToRam && !profile.isHulk)
            {
                if (mode.gameModeVar != gameMode.EGameMode.examen || examID > 8)
                {
                    var rammedShip = checkForRamming(currentUnit);
                    if (rammedShip != null && !currentUnit.GetComponent<CurrentState>().ramEncountered.Contains(rammedShip))
                    {
                        currentUnit.GetComponent<CurrentState>().ramEncountered.Add(rammedShip);
                        targettedShip = rammedShip;
                        shipUI.hideAllSubs();
                        uiManager.switchRamming(true, I2.Loc.ScriptLocalization.UI.tryRamming + " " + rammedShip.GetComponent<ShipProfile>().shipName + "?");
                        yield break;
                    }
                }
            }
            // Boarding contacts are recalculated on each step, except in exams with examID 9 or
            // below.
            if (mode.gameModeVar != gameMode.EGameMode.examen || examID > 9)
            {
                calculateBoards();
            }
            yield return null;
        }
        displayReactors(currentUnit, false);
        canAct = true;
        if (currentUnit == null) { yield break; }
        // A hulk ends its move by itself: blast markers behind it, the blazing hulk check, then
        // validateMovement(false) and selectNextShip.
        if (profile.isHulk)
        {
            instantiateBlastMarkersAroundShip(currentUnit, currentUnit.transform.forward * -1);
            if (currentUnit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.blazingHulk) { calculateCatastrophic(currentUnit); }
            movementOver = true;
            validateMovement(false);
            selectNextShip();
        }
        else if (profile.allAheadDistance > 0 && closeTargets.Count == 0 && currentUnit.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.FIRESHIP && (currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron))
        {
            // An all-ahead-full ship with nothing in closeTargets also ends its move by itself,
            // unless it is a FIRESHIP or a Necron ship, whose move is left open.
            movementOver = true;
            validateMovement(false);
            selectNextShip();
        }
        // Every path that leaves the loop normally sets movementOver, including the two branches
        // above.
        movementOver = true;
    }

    //Move an object forward over a distance
    private IEnumerator MoveObjectWithSync(float distance, GameObject obj)
    {
        // Moves obj along its forward at 10 units per second until the distance is used up or obj
        // is destroyed. The last step is not clamped, and nothing such as movedThisTurn or the
        // range lines is updated.
        float speed = 10;
        while (obj != null && distance > 0)
        {
            float movement = speed * Time.deltaTime;
            obj.transform.position += obj.transform.forward * movement;
            distance -= movement;
            yield return null;
        }
    }
}
