/*
 * Turn-by-turn helm controls for a partial GameManager: selection cycling, movement and turning.
 * Selection walks the current player's units, squadrons, ordnance waves and available targets
 * cyclically, wrapping past the end of each list and skipping units whose action is already taken.
 * Forward and backward movement rebuild the ship's position each frame from its start position,
 * the distance travelled (tempDistance) and up to three headings recorded by endTurning. Those
 * headings are kept in the shared fields initialShipRotation, initialShipRotationBis and
 * initialShipRotationTer, with turnDistance and turnDistanceBis, or in the necronAAF lists, so
 * reversing can undo turns in the reverse order they were made.
 */
using UnityEngine;
using Photon;

public partial class GameManager : Photon.MonoBehaviour {

    /// <summary>
    /// Advances the selection to the next unit, closing out the current unit first: in phase 0 a
    /// unit that has moved, turned or holds a special order must pass validateMovement, and in
    /// phase 1 a unit that started firing has its shooting finished.
    /// </summary>
    public void selectNextShipResult () {
        // Phase 2 is handled entirely by the ordnance cycle.
        if (turnPhase == 2) {
            selectNextOrdnance ();
            return;
        }
        // Computer players pass force = true, so their movement is accepted even below mandatory
        // speed; a human's failed validation keeps the current ship selected.
        if (currentUnit != null  && turnPhase == 0 && (currentUnit.GetComponent<CurrentState> ().movedThisTurn > 0 || currentUnit.GetComponent<CurrentState>().hasTurned || ( ( currentUnit.GetComponent<ShipProfile>().currentOrder != GameManager.orders.none && currentUnit.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact )))) {
            if (!validateMovement (!currentPlayer.human))
                return;
        }
        if (currentUnit != null && turnPhase == 1 && currentUnit.GetComponent<CurrentState> ().startedFire) {
            finishShooting ();
        }
        // While a squadron's activation is unfinished, the next ship comes from inside that
        // squadron rather than from nextUnit.
        if (currentSquadron != null && turnPhase == 0 && !squadronHasFinishedAction (currentSquadron)) {
            selectNextShipInSquadron (currentSquadron);
            if (turnPhase == 0 && helmUI.singleton != null)
                helmUI.singleton.rotationSpeed = 0;
            return;
        }
        GameObject newShip = nextUnit ();
        // A candidate that canSelectShip rejects leaves the current selection untouched.
        if (newShip != null && !canSelectShip (newShip))
            return;
        if (turnPhase==0 && helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;
        // The switch is skipped when the candidate is already selected, and, with a unit selected,
        // when the player has no units left.
        if (currentUnit!=newShip && (currentUnit == null || currentPlayer.units.Count > 0)) {
            if (currentUnit != null) {
                UnselectShip ();
            }
            if (newShip != null) {
                SelectShip (newShip);
                if (turnPhase != 5)
                    updateCamPosition (newShip.transform.position);
            }
        }
    }

    /// <summary>
    /// Leaves the enlarged card view and centres the camera on the ship whose card was shown,
    /// restoring the Turn panel and low bar that the card view hides; shipDetailled is cleared
    /// again once the camera has moved.
    /// </summary>
    public void focusDetailledShip () {
        cardDisplayed = false;

        shipDetailled = shipUI.transform.Find ("ShipCard").GetComponent<battleCardUI> ().profile.gameObject;
        uiManager.transform.Find ("Turn").gameObject.SetActive (true);
        shipUI.transform.Find ("LowBar").gameObject.SetActive (true);
        shipUI.transform.Find ("ShipCard").gameObject.SetActive (false);
        updateCamPosition (shipDetailled.transform.position);

        shipDetailled = null;
    }

    /// <summary>
    /// Returns true when the squadron has not begun moving or when every ship has taken its action.
    /// In the latter case it also resets movementStarted, so later calls return true through the
    /// first check.
    /// </summary>
    public bool squadronHasFinishedAction (GameObject squadron) {
        if (!squadron.GetComponent<Squadron> ().movementStarted)
            return true;
        foreach (GameObject i in squadron.GetComponent<Squadron> ().ships) {
            if (!i.GetComponent<CurrentState> ().actionTaken)
                return false;
        }
        squadron.GetComponent<Squadron> ().movementStarted = false;
        return true;
    }

    /// <summary>
    /// Picks the next ship of the squadron whose action is not taken, scanning cyclically from the
    /// ship after currentUnit. Example with ships [A,B,C], current B and B done: the scan checks C,
    /// then A, and stops when it reaches B again.
    /// </summary>
    public void selectNextShipInSquadron (GameObject squadron ) {
        GameObject result = null;
        Squadron s = squadron.GetComponent<Squadron> ();
        // With no selection the scan starts from index 0, so the first step below moves to index
        // 1.
        int currentShip = currentUnit != null ? s.ships.IndexOf (currentUnit) : 0;

        //look for availiable ship
        if (currentUnit == null && s.ships [0] != null && !s.ships [0].GetComponent<CurrentState> ().actionTaken) {
            result = s.ships [0];
        } else {
            currentShip = currentShip >= s.ships.Count - 1 ? 0 : currentShip + 1;
            while (s.ships [currentShip].GetComponent<CurrentState> ().actionTaken) {
                currentShip = currentShip >= s.ships.Count - 1 ? 0 : currentShip + 1;
                // The loop stops once it has wrapped to its starting point: index 0 with no
                // selection, otherwise the current ship.
                if (  ( currentUnit==null && currentShip==0)  || (currentUnit!=null && s.ships [currentShip] == currentUnit)) {
                    result = null;
                    break;
                }
            }
            if (s.ships [currentShip] != currentUnit)
                result = s.ships [currentShip];
        }
        if (!CanAct || result != null && !canSelectShip (result))
            return;

        if (currentUnit!=result) {
            // If every ship in the squadron is done, control passes to selectNextShip instead of
            // reselecting within the squadron.
            if (squadronHasFinishedAction (squadron)) {
                selectNextShip ();
                return;
            }
            if (result != null ) {
                if (currentUnit != null) {
                    UnselectShip ();
                }
                SelectShip (result);
                if (turnPhase != 5 )
                    updateCamPosition (result.transform.position);
                // ShowMovement refreshes the movement display for the newly selected ship.
                ShowMovement (result);
            }
        }
    }

    /// <summary>
    /// Cycles through availableTargets and wraps from the last back to the first. A target that is
    /// no longer in the list gives IndexOf -1, so selection restarts at index 0. Example: [A,B,C]
    /// with C targeted selects A.
    /// </summary>
    public void selectNextTarget () {
        if (!CanAct || availableTargets.Count == 0) {
            return;
        }

        GameObject nextTarget;
        if(targettedShip == null) {
            nextTarget = availableTargets [0];
        } else if (targettedShip == availableTargets [availableTargets.Count - 1]) {
            nextTarget= availableTargets [0];
        } else {
            int index = availableTargets.IndexOf (targettedShip);
            nextTarget = availableTargets [index + 1];
        }

        // The same cycle serves shooting (phase 1) and teleport targeting (phase 4); other phases
        // compute a target but do nothing with it.
        if ( turnPhase == 1 ) {
            targetShip (nextTarget);
        } else if ( turnPhase == 4 ) {
            targetTeleport (nextTarget);
        }
    }

    public void selectNextOrdnance() {
        // A wave that has started moving but has not finished its action cannot be left.
        if ( currentUnit!= null && currentUnit.GetComponent<OrdnanceWave> () != null && currentUnit.GetComponent<OrdnanceWave> ().movedThisTurn > 0 && !currentUnit.GetComponent<OrdnanceWave> ().actionTaken )
            return;

        GameObject nextOrdnance;
        // When the current unit is one of the player's waves, the search starts after it and stops
        // on wrapping back to it. A wave whose next neighbour is free is taken without looping.
        if ( currentUnit!=null && currentPlayer.ordnanceWaves.Count > 0 && currentPlayer.ordnanceWaves.Contains ( currentUnit) ) {
            int index = currentPlayer.ordnanceWaves.IndexOf (currentUnit);
            index = index >= currentPlayer.ordnanceWaves.Count-1 ? 0 : index+1;
            bool  lookForNextOrdnance = currentPlayer.ordnanceWaves [index].GetComponent<OrdnanceWave> ().actionTaken;
            while (lookForNextOrdnance) {
                index = index >= currentPlayer.ordnanceWaves.Count - 1 ? 0 : index + 1;
                if ( currentPlayer.ordnanceWaves [index] == currentUnit )
                    break;
                // The implicit Unity bool test skips destroyed or null entries.
                if (currentPlayer.ordnanceWaves [index] && !currentPlayer.ordnanceWaves [index].GetComponent<OrdnanceWave> ().actionTaken)
                    lookForNextOrdnance = false;
            }
            if (!lookForNextOrdnance) {
                nextOrdnance = currentPlayer.ordnanceWaves [index];
            } else {
                nextOrdnance = null;
            }
        } else if (currentPlayer.ordnanceWaves.Count > 0) {
            int index = 0;
            bool lookForNextOrdnance = currentPlayer.ordnanceWaves [index].GetComponent<OrdnanceWave> ().actionTaken;
            while (lookForNextOrdnance) {
                index = index >= currentPlayer.ordnanceWaves.Count - 1 ? 0 : index + 1;
                if ( index==0)
                    break;
                if (currentPlayer.ordnanceWaves [index] && !currentPlayer.ordnanceWaves [index].GetComponent<OrdnanceWave> ().actionTaken)
                    lookForNextOrdnance = false;
            }
            if (!lookForNextOrdnance) {
                nextOrdnance = currentPlayer.ordnanceWaves [index];
            } else {
                nextOrdnance = null;
            }
        } else {
            nextOrdnance = null;
        }

        // Finding only the current wave counts as finding none, so the selection is not
        // reselected.
        if (nextOrdnance == currentUnit)
            nextOrdnance = null;
        if (currentUnit!=nextOrdnance && (currentUnit == null || currentPlayer.ordnanceWaves.Count > 0)) {
            // A finished wave is simply unselected, while an unfinished one has its pending
            // movement cancelled through cancelOrdnanceMovement.
            if (currentUnit != null && currentUnit.GetComponent<OrdnanceWave>().actionTaken) {
                UnselectShip ();
            } else if (currentUnit != null && !currentUnit.GetComponent<OrdnanceWave>().actionTaken) {
                cancelOrdnanceMovement ();
            } 
            if (nextOrdnance != null) {
                SelectOrdnance (nextOrdnance);
                updateCamPosition (nextOrdnance.transform.position);
            }
        }
    }

    /// <summary>
    /// Moves the selected ship forward by one frame's distance. The position is rebuilt from the
    /// start of the turn each time, not stepped from the current transform. tempDistance holds the
    /// raw distance driven, while movedThisTurn holds the distance actually used after snapping.
    /// </summary>
    public void moveShipForward (float speed = 4) {
        ShipProfile profile = currentUnit.GetComponent<ShipProfile>();
        CurrentState c = currentUnit.GetComponent<CurrentState> ();
        // Forward motion stops once either distance reaches the ship's Speed.
        if (!CanAct || tempDistance >= profile.Speed || c.movedThisTurn >= profile.Speed )
            return;
        if(helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;
        // Default speed 4 at 0.02 s per frame moves 0.08 units when zoomed close and 0.16 units at
        // any other zoom.
        speed = zoomLevel == cameraZoom.close ? speed : speed * 2;
        float distanceCovered = speed *Time.deltaTime;

        tempDistance+= distanceCovered;

        // The camera focus moves by the same amount as the ship, so the view follows it.
        mainCameraFocusPoint += currentUnit.transform.forward.normalized * distanceCovered;
        updateCamPosition (mainCameraFocusPoint);

        // Necron branch: each recorded turn appends the distance, position and rotation at that
        // point to the necronAAF lists, so position is measured from the last entry.
        if ( profile.faction == ArmyList.faction.necron && profile.allAheadDistance > 0 ) {  //keep track of path taken and reset to last turning position when reversing
            // Driving into the window from 1 unit below to 0.5 above a turn point snaps the ship
            // onto that point. tempDistance keeps growing, so the ship stays held there until the
            // window is passed.
            if (tempDistance >= profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1] - 1f && tempDistance <= profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1] + 0.5f && !profile.cannotTurn) {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count-1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * profile.ToTurn ;
                c.movedThisTurn = profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1];
            } else  if (tempDistance >= profile.MandatorySpeed-1 && tempDistance <= profile.MandatorySpeed+0.5f  ) {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count-1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * (profile.MandatorySpeed- necronAAFdistance [necronAAFdistance.Count - 1]);
                c.movedThisTurn = profile.MandatorySpeed;
            }else {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count-1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * (tempDistance - necronAAFdistance[necronAAFdistance.Count-1]);
                c.movedThisTurn =tempDistance;
            }
            // Ramming is checked at most once per encountered ship. A new contact stops movement,
            // targets that ship, recentres the throttle and disables input until the ramming
            // prompt is answered.
            if ( !currentUnit.GetComponent<CurrentState>().triedToRam && !profile.isHulk) {
                    GameObject result = checkForRamming(currentUnit);
                    if (result != null && !currentUnit.GetComponent<CurrentState>().ramEncountered.Contains(result)) {
                        currentUnit.GetComponent<CurrentState>().ramEncountered.Add(result);
                        targettedShip = result;
                        if (throttleUI.singleton != null)
                            throttleUI.singleton.throttleScrollBar.value = 0.5f;
                        shipUI.hideAllSubs();
                        uiManager.switchRamming(true, I2.Loc.ScriptLocalization.UI.tryRamming + " " + result.GetComponent<ShipProfile>().shipName + "?");
                        CanAct = false;
                        return;
                    }
                } 
        } else {
            // Snap window at the first turn point: driving from ToTurn-1 up to ToTurn+0.5 places
            // the ship exactly at ToTurn. Example: ToTurn 10 holds the ship at 10 while
            // tempDistance runs from 9 to 10.5.
            if (profile.ToTurn > 0 && tempDistance >= profile.ToTurn-1 && tempDistance <= profile.ToTurn + 0.5f && !profile.cannotTurn) {
                currentUnit.transform.position = initialShipPosition + (initialShipRotation * Vector3.forward).normalized * profile.ToTurn ;
                c.movedThisTurn = profile.ToTurn;
            } else if (profile.currentOrder == orders.comeToNewHeading && profile.ToTurnBis > 0 && c.hasTurned && tempDistance >= profile.ToTurnBis - 1 && tempDistance <= profile.ToTurnBis + 0.5f && !profile.cannotTurn ) {
                currentUnit.transform.position = initialShipPosition + (initialShipRotation * Vector3.forward).normalized * turnDistance + (initialShipRotationBis * Vector3.forward).normalized * (profile.ToTurnBis - turnDistance);
                c.movedThisTurn = profile.ToTurnBis;
            } else if (profile.MandatorySpeed > 0  && tempDistance >=profile.MandatorySpeed - 1 && tempDistance <= profile.MandatorySpeed + 0.5f ) {
                // Position is the sum of up to three straight legs, one per heading. Example:
                // turns at 5 and 8 with MandatorySpeed 10 give 5 units on the start heading, 3 on
                // the second and 2 on the third.
                currentUnit.transform.position = initialShipPosition
                    + (initialShipRotation * Vector3.forward).normalized* ( c.hasTurned ? turnDistance : profile.MandatorySpeed ) //Straight result
                    + (c.hasTurned ? (initialShipRotationBis * Vector3.forward).normalized * (c.hasTurnedBis? turnDistanceBis-turnDistance : profile.MandatorySpeed-turnDistance) : Vector3.zero) //1st turn result
                    + (c.hasTurnedBis ? (initialShipRotationTer * Vector3.forward).normalized * (profile.MandatorySpeed - turnDistanceBis) : Vector3.zero); // 2nd turn result
                c.movedThisTurn = profile.MandatorySpeed;
            } else {
                // The same three-leg sum using tempDistance. With no turn made, the whole distance
                // lies along the start heading.
                currentUnit.transform.position = initialShipPosition 
                    + (initialShipRotation * Vector3.forward).normalized* ( c.hasTurned ? turnDistance : tempDistance ) //Straight result
                    + ( c.hasTurned ? (initialShipRotationBis * Vector3.forward).normalized * (c.hasTurnedBis? turnDistanceBis-turnDistance : tempDistance-turnDistance) : Vector3.zero) //1st turn result
                    + (c.hasTurnedBis ? (initialShipRotationTer*Vector3.forward).normalized * (tempDistance-turnDistanceBis) : Vector3.zero ); // 2nd turn result
                c.movedThisTurn = tempDistance;
            }
        }

        rangeLinesObject.GetComponent<rangeManager> ().updatePosition ();

        if (profile.squadron != null) {
            currentUnit.transform.Find ("squadronCircle").GetComponent<squadronCircle> ().updatePos ();
            profile.squadron.GetComponent<Squadron> ().updateLines ();
        }
        ShowMovement (currentUnit);
        // Board calculation is skipped in examen mode for exam IDs up to 9.
        if ( mode.gameModeVar != gameMode.EGameMode.examen || examID>9 )
            calculateBoards ();
    }

    /// <summary>
    /// Reverses the selected ship by one frame's distance and undoes any turns it backs through.
    /// Reversing is refused when nothing has been moved yet, after an uncancellable event, and for
    /// non-necron ships with allAheadDistance set.
    /// </summary>
    public void moveShipBackward (float speed = 4) {

        ShipProfile profile = currentUnit.GetComponent<ShipProfile>();
        CurrentState c = currentUnit.GetComponent<CurrentState> ();
        if (!CanAct || c.movedThisTurn <= 0.0f ||  (profile.allAheadDistance>0 && profile.faction!= ArmyList.faction.necron)  || c.provokedUncancellableEvent )
            return;
        if (helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;
        speed = zoomLevel == cameraZoom.close ? speed : speed * 2;
        float distanceCovered = speed *Time.deltaTime;
        tempDistance-=distanceCovered;
        mainCameraFocusPoint += currentUnit.transform.forward.normalized * -1f * distanceCovered;
        updateCamPosition (mainCameraFocusPoint);

        if (profile.faction == ArmyList.faction.necron && profile.allAheadDistance > 0) { //keep track of path taken and reset to last turning position when reversing
            // The snap windows are mirrored when reversing, from 0.5 below to 1 above a point, so
            // a ship backing out of a snap is held until it drops past the lower edge.
            if (tempDistance >= profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1] - 0.5f && tempDistance <= profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1] + 1f && !profile.cannotTurn) {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count - 1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * profile.ToTurn;
                c.movedThisTurn = profile.ToTurn + necronAAFdistance [necronAAFdistance.Count - 1];
            } else if (tempDistance >= profile.MandatorySpeed - 0.5f && tempDistance <= profile.MandatorySpeed + 1) {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count - 1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * (profile.MandatorySpeed - necronAAFdistance [necronAAFdistance.Count - 1]) ;
                c.movedThisTurn = profile.MandatorySpeed;
            } else {
                currentUnit.transform.position = necronAAFpos [necronAAFpos.Count - 1] + (necronAAFreset [necronAAFreset.Count - 1] * Vector3.forward).normalized * (tempDistance-necronAAFdistance[necronAAFdistance.Count-1]);
                c.movedThisTurn = tempDistance;
            }
            // Once the ship backs to or past the last recorded turn point, that turn's entries are
            // removed from all three lists together. The ship then takes the heading stored in the
            // new last entry.
            if ( c.movedThisTurn <=  necronAAFdistance[necronAAFdistance.Count-1] && necronAAFdistance[necronAAFdistance.Count-1]>0) {
                necronAAFdistance.RemoveAt (necronAAFdistance.Count - 1);
                necronAAFpos.RemoveAt (necronAAFpos.Count - 1);
                necronAAFreset.RemoveAt (necronAAFreset.Count - 1);
                currentUnit.transform.rotation = necronAAFreset[necronAAFreset.Count-1];
                refRotation  = necronAAFreset [necronAAFreset.Count - 1];
            } 
        } else {
            if (profile.ToTurn > 0 && tempDistance >= profile.ToTurn -0.5f && tempDistance <= profile.ToTurn + 1 && !profile.cannotTurn) {
                currentUnit.transform.position = initialShipPosition + (initialShipRotation * Vector3.forward).normalized * profile.ToTurn;
                c.movedThisTurn = profile.ToTurn;
            } else if (profile.currentOrder == orders.comeToNewHeading && profile.ToTurnBis > 0 && c.hasTurned && tempDistance >= profile.ToTurnBis - 0.5f && tempDistance <= profile.ToTurnBis + 1 && !profile.cannotTurn) {
                currentUnit.transform.position = initialShipPosition + (initialShipRotation * Vector3.forward).normalized * turnDistance + (initialShipRotationBis * Vector3.forward).normalized * (profile.ToTurnBis - turnDistance);
                c.movedThisTurn = profile.ToTurnBis;
            } else if (profile.MandatorySpeed > 0 && tempDistance >= profile.MandatorySpeed - 0.5f && tempDistance <= profile.MandatorySpeed + 1) {
                currentUnit.transform.position = initialShipPosition
                    + (initialShipRotation * Vector3.forward).normalized * (c.hasTurned ? turnDistance : profile.MandatorySpeed) //Straight result
                    + (c.hasTurned ? (initialShipRotationBis * Vector3.forward).normalized * (c.hasTurnedBis ? turnDistanceBis - turnDistance : profile.MandatorySpeed - turnDistance) : Vector3.zero) //1st turn result
                    + (c.hasTurnedBis ? (initialShipRotationTer * Vector3.forward).normalized * (profile.MandatorySpeed - turnDistanceBis) : Vector3.zero); // 2nd turn result
                c.movedThisTurn = profile.MandatorySpeed;
            } else {
                currentUnit.transform.position = initialShipPosition
                    + (initialShipRotation * Vector3.forward).normalized * (c.hasTurned ? turnDistance : tempDistance) //Straight result
                    + (c.hasTurned ? (initialShipRotationBis * Vector3.forward).normalized * (c.hasTurnedBis ? turnDistanceBis - turnDistance : tempDistance - turnDistance) : Vector3.zero) //1st turn result
                    + (c.hasTurnedBis ? (initialShipRotationTer * Vector3.forward).normalized * (tempDistance - turnDistanceBis) : Vector3.zero); // 2nd turn result
                c.movedThisTurn = tempDistance;
            }

            // The second turn is undone before the first, so a single step that backs past both
            // points restores the start heading and clears both records.
            if (c.hasTurnedBis && c.movedThisTurn <= turnDistanceBis) {
                currentUnit.transform.rotation = initialShipRotationBis;
                c.hasTurnedBis = false;
                turnDistanceBis = 0;
                // Later headings are reset to the earlier one, so the leg sums above treat the
                // undone legs as lying along the remaining heading.
                initialShipRotationTer = initialShipRotationBis;
                refRotation = initialShipRotationBis;
            }
            if (c.hasTurned && c.movedThisTurn <= turnDistance ) {
                currentUnit.transform.rotation = initialShipRotation;
                c.hasTurned = false;
                turnDistance = 0;
                initialShipRotationBis = initialShipRotation;
                initialShipRotationTer = initialShipRotation;
                refRotation = initialShipRotation;
            }
        }

        ShowMovement (currentUnit);

        // Reversing below zero clamps the ship back to its start position.
        if (c.movedThisTurn <= 0) {
            c.movedThisTurn = 0;
            currentUnit.transform.position = initialShipPosition;
        }
        rangeLinesObject.GetComponent<rangeManager> ().updatePosition ();

        if (profile.squadron != null) {
            currentUnit.transform.Find ("squadronCircle").GetComponent<squadronCircle> ().updatePos ();
            profile.squadron.GetComponent<Squadron> ().updateLines ();
        }
        if ( mode.gameModeVar != gameMode.EGameMode.examen || examID>9 )
            calculateBoards ();
    }

    /// <summary>
    /// Turns the AI's current unit by angle degrees at 180 degrees per second, blocking player
    /// input while it runs. Example: -90 turns left over about half a second.
    /// </summary>
    public System.Collections.IEnumerator AI_RotateShipCoroutine(float angle) {
        CanAct = false;
        float sign = angle > 0 ? 1 : -1;
        angle = Mathf.Abs(angle);
        float speed = 180f;

        while (currentUnit != null && angle > 0) {
            // The final frame turns only what remains, so the total never overshoots angle.
            float rotation = Mathf.Min(speed * Time.deltaTime, angle);
            currentUnit.transform.Rotate(0, rotation * sign, 0);
            angle -= rotation;
            rangeLinesObject.GetComponent<rangeManager>().updatePosition();
            if (currentUnit.GetComponent<ShipProfile>().squadron != null) {
                currentUnit.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
            }
            ShowMovement(currentUnit);
            updateCamPosition(currentUnit.transform.position);
            calculateBoards();
            yield return null;
        }

        CanAct = true;
        // movementOver is set only if the unit still exists once the rotation has finished.
        if(currentUnit == null) yield break;
        movementOver = true;
        yield return null;
    }

    /// <summary>
    /// Turns left by speed times the fixed time step, 15 times 0.02 giving 0.3 degrees per call.
    /// Outside phase 666 this turns the selected unit; in phase 666 it turns every ship of
    /// currentSquadronDeployed if one is set, otherwise deployingShip.
    /// </summary>
    public void rotateShipLeft (float speed = 15) {
        if (turnPhase != 666) {
            if (!CanAct)
                return;

            if ( currentUnit.CompareTag ("ordnanceWave") ) {
                rotateOrdnanceLeft (speed);
                return;
            }
            // Vector3.Angle is unsigned, so the dot product with refRotation's right axis tells
            // the side: -1 means the ship is already turned left.
            float angleBetweenVectors = Vector3.Angle (refRotation * Vector3.forward, currentUnit.transform.forward);
            float sign = Mathf.Sign (Vector3.Dot (currentUnit.transform.forward, refRotation * Vector3.right));
            // Past MaxRotation to the left, the heading is pinned to exactly MaxRotation from
            // refRotation rather than turned further.
            if (angleBetweenVectors >= currentUnit.GetComponent<ShipProfile>().MaxRotation && sign == -1) {
                currentUnit.transform.forward = Quaternion.AngleAxis(currentUnit.GetComponent<ShipProfile>().MaxRotation * -1, Vector3.up) * (refRotation * Vector3.forward).normalized;
                ShowMovement(currentUnit);
                return;
            }

            currentUnit.transform.forward = Quaternion.AngleAxis (-1 * speed *Time.fixedDeltaTime, Vector3.up)*currentUnit.transform.forward;
            rangeLinesObject.GetComponent<rangeManager> ().updatePosition ();
            ShowMovement (currentUnit);
        } else if (currentSquadronDeployed) {
            currentSquadronDeployed.GetComponent<Squadron> ().ships.ForEach (obj => obj.transform.forward = Quaternion.AngleAxis (-1 * speed * Time.fixedDeltaTime, Vector3.up) * obj.transform.forward);
        } else {
            deployingShip.transform.forward = Quaternion.AngleAxis (-1 * speed * Time.fixedDeltaTime, Vector3.up) * deployingShip.transform.forward;
        }
    }

    /// <summary>
    /// Mirror of rotateShipLeft, limiting the turn on the right side where the dot product sign is
    /// 1.
    /// </summary>
    public void rotateShipRight (float speed = 15) {
        if (turnPhase != 666) {
            if (!CanAct)
                return;

            if (currentUnit.CompareTag ("ordnanceWave")) {
                rotateOrdnanceRight (speed);
                return;
            }
            float angleBetweenVectors = Vector3.Angle (refRotation * Vector3.forward, currentUnit.transform.forward);
            float sign = Mathf.Sign (Vector3.Dot (currentUnit.transform.forward, refRotation * Vector3.right));
            if (angleBetweenVectors >= currentUnit.GetComponent<ShipProfile>().MaxRotation && sign == 1) {
                currentUnit.transform.forward = Quaternion.AngleAxis(currentUnit.GetComponent<ShipProfile>().MaxRotation, Vector3.up) * (refRotation * Vector3.forward).normalized;
                ShowMovement(currentUnit);
                return;
            }

            currentUnit.transform.forward = Quaternion.AngleAxis (speed *Time.fixedDeltaTime, Vector3.up)*currentUnit.transform.forward;
            rangeLinesObject.GetComponent<rangeManager> ().updatePosition ();
            ShowMovement (currentUnit);
        } else if (currentSquadronDeployed) {
            currentSquadronDeployed.GetComponent<Squadron> ().ships.ForEach (obj => obj.transform.forward = Quaternion.AngleAxis (speed * Time.fixedDeltaTime, Vector3.up) * obj.transform.forward);
        } else {
            deployingShip.transform.forward = Quaternion.AngleAxis (speed * Time.fixedDeltaTime, Vector3.up) * deployingShip.transform.forward;
        }
    }

    /// <summary>
    /// Discards an unconfirmed turn by restoring refRotation, the heading last confirmed by
    /// endTurning, and redraws the preview for a ship or an ordnance wave.
    /// </summary>
    public void cancelTurn() {
        helmUI.singleton.rotationSpeed = 0;
        currentUnit.transform.rotation = refRotation;
        if ( singleton.currentUnit.CompareTag ("ship")) {
            ShowMovement ( currentUnit);
        } else {
            ShowMovementOrdnance (currentUnit);
        }
        rangeLinesObject.GetComponent<rangeManager> ().updatePosition ();
    }

    /// <summary>
    /// Confirms the current heading as a turn. It records where along the path the turn was made,
    /// so the move functions can build the new leg from that point and reversing can undo it.
    /// </summary>
    public void endTurning() {
        // An unrotated ship returns here; ordnance is not covered by this early return.
        if ( currentUnit.transform.rotation == refRotation && currentUnit.CompareTag ("ship")) {
            return;
        }
        hideTurnLines ();
        ShipProfile profile = currentUnit.GetComponent<ShipProfile> ();
        CurrentState c = currentUnit.GetComponent<CurrentState> ();
        if(helmUI.singleton)
            helmUI.singleton.posSynced = false;

        shipUI.showHelm (false);
        // Necron ships with allAheadDistance append the turn to the necronAAF lists, allowing any
        // number of recorded turns.
        if ( profile.faction == ArmyList.faction.necron && profile.allAheadDistance > 0 ) {
            necronAAFdistance.Add ( c.movedThisTurn);
            necronAAFreset.Add (currentUnit.transform.rotation);
            necronAAFpos.Add (currentUnit.transform.position);
            refRotation = currentUnit.transform.rotation;
            currentUnit.transform.forward = refRotation * Vector3.forward;
        }else if ( profile.currentOrder == orders.comeToNewHeading && c.hasTurned ) {
            turnDistanceBis = c.movedThisTurn;
            initialShipRotationTer = currentUnit.transform.rotation;
            refRotation = initialShipRotationTer;
            currentUnit.transform.forward = refRotation * Vector3.forward;
            c.hasTurnedBis = true;
        } else if ( !c.hasTurned ) {
            turnDistance = c.movedThisTurn;
            initialShipRotationBis = currentUnit.transform.rotation;
            refRotation = initialShipRotationBis;
            currentUnit.transform.forward = refRotation * Vector3.forward;
            c.hasTurned = true;
        }
        ShowMovement (currentUnit);
    }

    /// <summary>
    /// Turns an ordnance wave left, limited to maxTurn measured from initialShipRotation, the
    /// heading at selection, rather than from refRotation.
    /// </summary>
    public void rotateOrdnanceLeft(float speed = 15) {
        float angleBetweenVectors = Vector3.Angle(initialShipRotation * Vector3.forward, currentUnit.transform.forward);
        float sign = Mathf.Sign(Vector3.Dot(currentUnit.transform.forward, initialShipRotation * Vector3.right));
        float maxRot = currentUnit.GetComponent<OrdnanceWave>().maxTurn;
        if (angleBetweenVectors >= maxRot && sign == -1) {
            currentUnit.transform.forward = Quaternion.AngleAxis(currentUnit.GetComponent<OrdnanceWave>().maxTurn * -1, Vector3.up) * (initialShipRotation * Vector3.forward).normalized;
            ShowMovementOrdnance(currentUnit);
            return;
        }

        currentUnit.transform.forward = Quaternion.AngleAxis(-1*speed*Time.fixedDeltaTime, Vector3.up)* currentUnit.transform.forward.normalized;
        ShowMovementOrdnance (currentUnit);
    }

    /// <summary>
    /// Mirror of rotateOrdnanceLeft for the right side.
    /// </summary>
    public void rotateOrdnanceRight(float speed = 15) {
        float angleBetweenVectors = Vector3.Angle(initialShipRotation * Vector3.forward, currentUnit.transform.forward);
        float sign = Mathf.Sign(Vector3.Dot(currentUnit.transform.forward, initialShipRotation * Vector3.right));
        float maxRot = currentUnit.GetComponent<OrdnanceWave>().maxTurn;
        if (angleBetweenVectors >= maxRot && sign == 1) {
            currentUnit.transform.forward = Quaternion.AngleAxis(currentUnit.GetComponent<OrdnanceWave>().maxTurn, Vector3.up) * (initialShipRotation * Vector3.forward).normalized;
            ShowMovementOrdnance(currentUnit);
            return;
        }
        currentUnit.transform.forward = Quaternion.AngleAxis(speed * Time.fixedDeltaTime, Vector3.up) * currentUnit.transform.forward.normalized;
        ShowMovementOrdnance (currentUnit);
    }

    /// <summary>
    /// Ends the current unit's movement and returns whether it was accepted. force skips the CanAct
    /// check and the mandatory-speed rule, and with no unit selected it just finishes movement.
    /// </summary>
    public bool validateMovement (bool force = false) {
        if ( !force) {
            if (!CanAct || currentUnit==null)
                return false;
        }
        if ( currentUnit == null && force) {
            finishMovement ();
            return true;
        }
            

        ShipProfile profile = currentUnit.GetComponent<ShipProfile>();
        CurrentState c = currentUnit.GetComponent<CurrentState> ();

        // A ship short of MandatorySpeed is refused unless it is a hulk, is under burnRetros, or
        // failed to disengage. Example: MandatorySpeed 10 with 7 moved returns false.
        if ( !force && profile!=null && !profile.isHulk && profile.currentOrder != orders.burnRetros && c.movedThisTurn < profile.MandatorySpeed  && !c.failedDisengage)  {
            return false;
        }

        // endTurning runs first so that a pending heading change is recorded before movement is
        // finished.
        endTurning ();
        finishMovement ();
        return true;
    }
}
