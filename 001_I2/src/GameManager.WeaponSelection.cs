/*
 * Runs the movement and shooting steps of a unit's turn inside the game manager. Movement starts a
 * named coroutine for the distance the unit may still cover. It can be rolled back to the saved
 * start pose. When it ends, the unit is marked as having acted, its pose and distance are sent to
 * the other Photon clients, and both players' movement objectives are checked. Shooting gathers
 * available targets for each weapon side of a ship or squadron, drops squadron targets already
 * covered by a nearer one, and turns battery firepower into damage through the cannonageMatrice
 * table. Weapon choices reach remote clients as a side index plus a list position, so every client
 * must hold its weapon lists in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Moves the current unit as far as it may still go this turn. endTurning runs first and helm
    /// rotation is zeroed. The coroutine is started by its name string, so renaming MoveShip,
    /// AI_MoveShip or MoveOrdnance breaks this call without a compile error.
    /// </summary>
    public void moveMax()
    {
        // Does nothing while the player may not act or when no unit is selected.
        if (!CanAct || currentUnit == null)
            return;
        if (helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;
        
        endTurning();
        if (currentUnit.CompareTag("ship"))
        {
            // The remaining distance is speed minus distance already moved. For example, Speed 25
            // with 10 already moved lets the ship go 15 more.
            float MaxDistance = currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn;
            // Human players use the interactive coroutine; other players use the AI coroutine with
            // the same distance limit.
            if(currentPlayer.human)
                StartCoroutine("MoveShip", MaxDistance);
            else
                StartCoroutine("AI_MoveShip", MaxDistance);
        } else if (currentUnit.CompareTag("ordnanceWave"))
        {
            // Ordnance waves use their own speed and moved counter in the same way and have no AI
            // variant here.
            float MaxDistance = currentUnit.GetComponent<OrdnanceWave>().speed - currentUnit.GetComponent<OrdnanceWave>().movedThisTurn;
            StartCoroutine("MoveOrdnance", MaxDistance);
        }
    }
    
    /// <summary>
    /// Rolls the current unit back to the pose saved in initialShipPosition and
    /// initialShipRotation, and clears every movement and turn counter so the move can be planned
    /// again. It reads ShipProfile and CurrentState without a null check, so currentUnit must be a
    /// ship.
    /// </summary>
    public void resetMovement()
    {
        ShipProfile profile = currentUnit.GetComponent<ShipProfile>();
        CurrentState state = currentUnit.GetComponent<CurrentState>();
        if (helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;
        currentUnit.transform.position = initialShipPosition;
        currentUnit.transform.rotation = initialShipRotation;
        // refRotation goes back to the starting heading so the turn lines drawn by showTurnLines
        // measure from there again.
        refRotation = initialShipRotation;
        hideTurnLines();
        if (!PhotonNetwork.offlineMode)
        {
            // Other clients get the restored pose only in online play; offline there is no one to
            // tell.
            photonView.RPC("cancelMoveRPC", PhotonTargets.Others, currentUnit.GetPhotonView().viewID, currentUnit.transform.position, currentUnit.transform.rotation);
        }
        state.movedThisTurn = 0;
        state.hasTurned = false;
        state.hasTurnedBis = false;
        tempDistance = 0;
        turnDistance = 0;
        turnDistanceBis = 0;
        // The blast flag is cleared and then set again only if the ship still touches a blast
        // marker at its restored spot. A marker crossed during the undone move no longer counts.
        profile.goneThroughBlastMarker = false;
        if (countBlastMarkersInContact(currentUnit) > 0)
        {
            profile.goneThroughBlastMarker = true;
        }
        rangeLinesObject.GetComponent<rangeManager>().updatePosition();
        // For a squadron member, the squadron circle and the squadron lines are redrawn at the
        // restored position.
        if (profile.squadron != null)
        {
            currentUnit.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
            profile.squadron.GetComponent<Squadron>().updateLines();
        }

        calculateBoards();
        ShowMovement(currentUnit);
    }

    /// <summary>
    /// Starts the minimum move: half the speed minus what was already moved, never below zero. For
    /// Speed 20 with 4 moved the ship goes 6. With 12 moved, 10 - 12 = -2 is clamped to 0. There is
    /// no currentUnit null or tag check, so it assumes a ship.
    /// </summary>
    public void moveMandatory()
    {
        if (!CanAct)
            return;
        float MaxDistance = Mathf.Max((currentUnit.GetComponent<ShipProfile>().Speed / 2f) - currentUnit.GetComponent<CurrentState>().movedThisTurn, 0);
        if(currentPlayer.human)
            StartCoroutine("MoveShip", MaxDistance);
        else
            StartCoroutine("AI_MoveShip", MaxDistance);
    }

    /// <summary>
    /// Closes the current unit's move. Close markers, spore-blasted ships and ordnance nodes are
    /// cleared. The action-taken RPC goes to all clients and the pose sync to the others. For
    /// ships, the unit is marked unavailable, its moved distance is synced and any squadron is
    /// flagged as started. Then both players' movement objectives are checked against where the
    /// unit stopped.
    /// </summary>
    void finishMovement()
    {
        removeClose();
        shipsSporeBlasted.Clear();
        clearOrdnanceNodes();
        GameObject clickedShip = currentUnit;
        if (currentUnit != null)
        {
            // Any unit without a ShipProfile takes the ordnance variant of the action-taken RPC.
            string method = currentUnit.GetComponent<ShipProfile>() != null ? "shipActionTaken" : "ordnanceActionTaken";

            photonView.RPC (method, PhotonTargets.All, currentUnit.GetPhotonView().viewID);
            photonView.RPC("syncShipPos", PhotonTargets.Others, clickedShip.GetPhotonView().viewID, clickedShip.transform.position, clickedShip.transform.eulerAngles);
            // Only ships are marked unavailable and get their moved distance sent; the receiving
            // side is syncMovedThisTurn.
            if (currentUnit.CompareTag("ship"))
            {
                clickedShip.GetComponent<CurrentState>().setAvailable(false);
                photonView.RPC("syncMovedThisTurn", PhotonTargets.Others, currentUnit.GetPhotonView().viewID, currentUnit.GetComponent<CurrentState>().movedThisTurn);
            }

            if (currentUnit.CompareTag("ship") && currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().movementStarted = true;
            }

            // && binds tighter than ||, so a player 1 objective applies when it is a movement
            // objective listing this ship, or a movementAnyCapital objective and the unit is any
            // capital ship.
            foreach (missionObjective objective in mission.player1objectives)
            {
                if (objective.objType == missionObjective.objectiveType.movement && objective.objectiveTargets.Contains(clickedShip) || objective.objType == missionObjective.objectiveType.movementAnyCapital && clickedShip.CompareTag("ship") && clickedShip.GetComponent<ShipProfile>().capitalShip)
                {
                    RaycastHit hit;
                    // Casts down from 1 unit above the ship, at most 5 units, on deploymentLayer
                    // to find the zone collider beneath it. The ship counts only when that
                    // collider is one of the objective zones.
                    if (Physics.Raycast(clickedShip.transform.position + Vector3.up, Vector3.up * -1, out hit, 5, deploymentLayer))
                    {
                        if (objective.objectiveZones.Contains(hit.collider.gameObject))
                        {
                            // The count goes up once and the ship leaves the target list, so a
                            // later move cannot count it again.
                            objective.targetCount++;
                            objective.objectiveTargets.Remove(clickedShip);
                            // In the scenes named here the ship is removed locally through
                            // removeShip; in every other scene disengageShip runs on all clients.
                            if (SceneManager.GetActiveScene().name == "MS_5" || SceneManager.GetActiveScene().name == "MS_9" || SceneManager.GetActiveScene().name == "NC_MP_3")
                                removeShip(clickedShip);
                            else
                                photonView.RPC("disengageShip", PhotonTargets.All, clickedShip.GetPhotonView().viewID, false, true);
                        }
                    }
                }
            }

            // Player 2 uses the same test, but every ship that reaches a zone also sets
            // AI_Behaviour.IAIPaused.
            foreach (missionObjective objective in mission.player2objectives)
            {
                if (objective.objType == missionObjective.objectiveType.movement && objective.objectiveTargets.Contains(clickedShip) || objective.objType == missionObjective.objectiveType.movementAnyCapital && clickedShip.CompareTag("ship") && clickedShip.GetComponent<ShipProfile>().capitalShip)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(clickedShip.transform.position + Vector3.up, Vector3.up * -1, out hit, 5, deploymentLayer))
                    {
                        if (objective.objectiveZones.Contains(hit.collider.gameObject))
                        {
                            // For mission "CH_CH_4" the ship stays in play. It is turned to yaw
                            // -90, stored as novaShip, CHCH4Bypass is set and AI_armageddonShoot
                            // is called in place of disengaging it.
                            if (mission.missionID == "CH_CH_4")
                            {
                                objective.objectiveTargets.Remove(clickedShip);
                                objective.targetCount++;
                                AI_Behaviour.IAIPaused = true;
                                clickedShip.transform.eulerAngles = new Vector3(0, -90, 0);
                                novaShip = clickedShip;
                                CHCH4Bypass = true;
                                AI_armageddonShoot();
                            }
                            else
                            {
                                objective.objectiveTargets.Remove(clickedShip);
                                objective.targetCount++;
                                AI_Behaviour.IAIPaused = true;
                                photonView.RPC("disengageShip", PhotonTargets.All, clickedShip.GetPhotonView().viewID, false, true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives the moved distance sent by finishMovement and overwrites the ship's counter, so
    /// remaining-move math on this client matches the sender.
    /// </summary>
    [PunRPC]
    void syncMovedThisTurn(int shipViewID, float moved)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<CurrentState>().movedThisTurn = moved;
    }

    /// <summary>
    /// Displays the turn lines
    /// </summary>
    public void showTurnLines()
    {
        // Draws a V of two 30-unit rays from the unit, each turned by the maximum turn angle to
        // one side of a reference heading. A MaxRotation of 45, for example, puts the rays 45
        // degrees either side of the heading.
        if (currentUnit == null)
            return;
        turnLines.SetActive(true);
        GameObject clickedShip = currentUnit;
        if (clickedShip.GetComponent<ShipProfile>() != null)
        {
            GCLineRenderer lineRen = turnLines.GetComponent<GCLineRenderer>();
            // Ships measure from refRotation, which moves with the planned turn and is reset by
            // resetMovement. Ordnance waves measure from initialShipRotation.
            Vector3 testMidPos = Quaternion.AngleAxis(clickedShip.GetComponent<ShipProfile>().MaxRotation, Vector3.up) * refRotation * Vector3.forward;
            Vector3 testMidPosNeg = Quaternion.AngleAxis(clickedShip.GetComponent<ShipProfile>().MaxRotation * -1, Vector3.up) * refRotation * Vector3.forward;
            setTripleLine(clickedShip.transform.position + testMidPos.normalized * 30, clickedShip.transform.position, clickedShip.transform.position + testMidPosNeg.normalized * 30, lineRen);
        } else if (clickedShip.GetComponent<OrdnanceWave>() != null)
        {
            GCLineRenderer lineRen = turnLines.GetComponent<GCLineRenderer>();

            Vector3 testMidPos = Quaternion.AngleAxis(clickedShip.GetComponent<OrdnanceWave>().maxTurn, Vector3.up) * initialShipRotation * Vector3.forward;
            Vector3 testMidPosNeg = Quaternion.AngleAxis(clickedShip.GetComponent<OrdnanceWave>().maxTurn * -1, Vector3.up) * initialShipRotation * Vector3.forward;
            setTripleLine(clickedShip.transform.position + testMidPos.normalized * 30, clickedShip.transform.position, clickedShip.transform.position + testMidPosNeg.normalized * 30, lineRen);
        }
    }

    /// <summary>
    /// Replaces the line's points with samples along start→middle and then middle→end, every ecart
    /// units starting at each leg's origin. A 30-unit leg at the default 0.5 gives about 61 points.
    /// The middle point can appear at the end of the first leg and the start of the second. A
    /// zero-length leg still adds its one origin point.
    /// </summary>
    void setTripleLine(Vector3 start, Vector3 middle, Vector3 end, GCLineRenderer line, float ecart = 0.5f)
    {
        line.points.Clear();
        Vector3 temp = middle - start;
        float maxD = temp.magnitude;
        temp = temp.normalized;
        float curI = 0;
        while (curI <= maxD)
        {
            line.points.Add(start + temp * curI);
            curI += ecart;
        }

        temp = end - middle;
        maxD = temp.magnitude;
        temp = temp.normalized;
        curI = 0;
        while (curI <= maxD)
        {
            line.points.Add(middle + temp * curI);
            curI += ecart;
        }
    }

    /// <summary>
    /// Hides the turn lines
    /// </summary>
    public void hideTurnLines()
    {
        turnLines.SetActive(false);
    }

	/// <summary>
	/// Turns battery firepower into damage. The code picks a row of cannonageMatrice from the
	/// target and situation and a column from firepower. It also fills the helpTarget fields
	/// describing that choice. usingBatteries is set before the force check, so it is set even when
	/// the call returns 0 for firepower of 0 or less.
	/// </summary>
	int cannonage(GameObject target, int force, shipSide side, GameObject ship)
	{
		usingBatteries = true;
		if (force <= 0)
			return 0;
		int cannonageArrayIndex = 0;
		if (target.CompareTag ("ship")) {
			// A ship that has moved less than 5 this turn uses row 0 whatever its category.
			// Defense ships also use row 0.
			if (target.GetComponent<CurrentState> ().movedThisTurn < 5) {
				cannonageArrayIndex = 0;
				helpTargetType = 3;
			} else {
				switch (target.GetComponent<ShipProfile> ().ShipCategory) {
				case ShipProfile.shipCategory.defense:
					cannonageArrayIndex = 0;
					helpTargetType = 3;
					break;
				// Battleships and cruisers map front, back and either side to rows 1, 2 and 3.
				// Escorters sit one row further on (2, 3, 4). Ordnance waves use row 4. A target
				// with neither tag keeps row 0.
				case ShipProfile.shipCategory.battleship:
					helpTargetType = 0;
					switch (side) {
					case shipSide.front:
						helpTargetSide = 0;
						cannonageArrayIndex = 1;
						break;
					case shipSide.back:
						helpTargetSide = 1;
						cannonageArrayIndex = 2;
						break;
					case shipSide.left:
						helpTargetSide = 2;
						cannonageArrayIndex = 3;
						break;
					case shipSide.right:
						helpTargetSide = 2;
						cannonageArrayIndex = 3;
						break;
					}
					break;
				case ShipProfile.shipCategory.cruiser:
					helpTargetType = 0;
					switch (side) {
					case shipSide.front:
						helpTargetSide = 0;
						cannonageArrayIndex = 1;
						break;
					case shipSide.back:
						helpTargetSide = 1;
						cannonageArrayIndex = 2;
						break;
					case shipSide.left:
						helpTargetSide = 2;
						cannonageArrayIndex = 3;
						break;
					case shipSide.right:
						helpTargetSide = 2;
						cannonageArrayIndex = 3;
						break;
					}
					break;
				case ShipProfile.shipCategory.escorter:
					helpTargetType = 1;
					switch (side) {
					case shipSide.front:
						helpTargetSide = 0;
						cannonageArrayIndex = 2;
						break;
					case shipSide.back:
						helpTargetSide = 1;
						cannonageArrayIndex = 3;
						break;
					case shipSide.left:
						helpTargetSide = 2;
						cannonageArrayIndex = 4;
						break;
					case shipSide.right:
						helpTargetSide = 2;
						cannonageArrayIndex = 4;
						break;
					}
					break;
				}
			}
		} else if(target.CompareTag("ordnanceWave"))
		{
			helpTargetType = 2;
			cannonageArrayIndex = 4;
		}

		// The targeting matrix boost moves the row one step back, but never below 0.
		if (cannonageArrayIndex > 0) {
            if (ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.weapon3_targetingMatrix))
                cannonageArrayIndex--;
        }

        helpTargetBlast = false;
		// Rows below 4 move one step on when the line from currentUnit to the target crosses a
		// blast marker or a cloud celestial. One hit is enough, and row 4 is never exceeded.
		if (cannonageArrayIndex < 4) {
			RaycastHit[] hits = Physics.RaycastAll (currentUnit.transform.position, target.transform.position - currentUnit.transform.position, Vector3.Distance (currentUnit.transform.position, target.transform.position));
			foreach (RaycastHit aHit in hits) {
				if (aHit.collider.gameObject.CompareTag ("blast") || (aHit.collider.gameObject.CompareTag ("celestial") && aHit.collider.gameObject.GetComponent<celestian> ().celestianType == celestian.EcelestianType.cloud))
				{
					helpTargetBlast = true;
					cannonageArrayIndex += 1;
					break;
				}
			}
		}

		// Range is measured from the firing ship. Under 15 units moves the row one step back (not
		// below 0). Over 30 units moves it one step on (not above 4) unless the ship has the turbo
		// weapons boost. The row therefore always ends between 0 and 4.
		helpTargetRange = 0;
		float shipDistance = Vector3.Distance (ship.transform.position, target.transform.position);
		if (shipDistance < 15) {
			helpTargetRange = 1;
			if (cannonageArrayIndex > 0) {
				cannonageArrayIndex -= 1;
			}
		} 

		if (shipDistance > 30) {
            if (!ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.weapon2_turboWeapons))
            {
                helpTargetRange = 2;
                if (cannonageArrayIndex < 4)
                {
                    cannonageArrayIndex += 1;
                }
            }
		} 

		// Column force-1 holds the value for that firepower. For example, force 7 reads column 6.
		if (force <= 20) {
			return cannonageMatrice[cannonageArrayIndex, force - 1];
		} else
		{
			int cannonageDamage = 0;
			// Above 20, each full block of 20 adds the column-19 value and the remainder is looked
			// up. Force 45 gives 2 × [row,19] + [row,4]. Force 40 gives 2 × [row,19].
			while(force > 20)
			{
				cannonageDamage += cannonageMatrice[cannonageArrayIndex, 19];
				force -= 20;
			}
			cannonageDamage += cannonageMatrice[cannonageArrayIndex, force - 1];
			return cannonageDamage;
		}
	}

	/// <summary>
	/// Returns true when the target lies within 45 degrees, inclusive, of the world axis named by
	/// solarDirection. The ship's own facing plays no part. Vector3.Angle is three-dimensional, so
	/// a height difference widens the angle.
	/// </summary>
	bool shootFrontSolar(GameObject target)
	{
		Vector3 toTarget = target.transform.position - currentUnit.transform.position;
		if (solarDirection == shipSide.front) {
			if (Vector3.Angle (Vector3.forward, toTarget) <= 45)
				return true;
		} else if (solarDirection == shipSide.back) {
			if (Vector3.Angle (Vector3.forward * -1, toTarget) <= 45)
				return true;
		} else if (solarDirection == shipSide.right) {
			if (Vector3.Angle (Vector3.right, toTarget) <= 45)
				return true;
		} else if (solarDirection == shipSide.left) {
			if (Vector3.Angle (Vector3.right * -1, toTarget) <= 45)
				return true;
		}
		return false;
	}

    //WEAPONS BEHAVIOURS

    public void selectWeapon(GameObject weapon, List<GameObject> weapons)
    {
        if (!CanAct && currentPlayer.human)
            return;
        // The group list is copied into selectedWeapons, and a null list leaves it empty. Nova
        // weapons go to prepareNovaCannon and are not sent to other clients here. Every other
        // weapon is sent when online.
        selectedWeapon = weapon;
        selectedWeapons.Clear();
        if (weapons != null)
            selectedWeapons.AddRange(weapons);
        if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
            prepareNovaCannon();
        else if (!PhotonNetwork.offlineMode)
        {
            syncWeapons();
        }
    }

    /// <summary>
    /// Encodes each weapon as a side index (0 front, 1 portside, 2 starboard, 3 dorsal) plus its
    /// position in that ship's list. syncSelectedWeapon and syncOneOfSelectedWeapons reverse the
    /// encoding on the other clients. A weapon found in none of the four lists sends the previous
    /// values, which are 0, 0 at the start.
    /// </summary>
    private void syncWeapons()
    {
        int weaponSide = 0;
        int weaponID = 0;
        ShipProfile profile = currentUnit.GetComponent<ShipProfile>();
        // The primary weapon is sent only when the ship is not in a squadron and the weapon is not
        // generated, or when it is claws or a tentacle.
        if (profile.notInSquadron && !selectedWeapon.GetComponent<ShipWeapon>().generatedWeapon || selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws || selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle)
        {
            if (profile.frontWeapons.Contains(selectedWeapon))
            {
                weaponSide = 0;
                weaponID = profile.frontWeapons.IndexOf(selectedWeapon);
            }
            else if (profile.portsideWeapons.Contains(selectedWeapon))
            {
                weaponSide = 1;
                weaponID = profile.portsideWeapons.IndexOf(selectedWeapon);
            }
            else if (profile.starboardWeapons.Contains(selectedWeapon))
            {
                weaponSide = 2;
                weaponID = profile.starboardWeapons.IndexOf(selectedWeapon);
            }
            else if (profile.dorsalWeapons.Contains(selectedWeapon))
            {
                weaponSide = 3;
                weaponID = profile.dorsalWeapons.IndexOf(selectedWeapon);
            }
            photonView.RPC("syncSelectedWeapon", PhotonTargets.Others, weaponSide, weaponID, currentUnit.GetPhotonView().viewID);
        }
        // Each group weapon is looked up in its own owning ship's lists, so weapons from several
        // squadron ships can be sent. Each one is added to the remote selectedWeapons.
        foreach (GameObject selected in selectedWeapons)
        {
            profile = selected.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>();
            if (profile.frontWeapons.Contains(selected))
            {
                weaponSide = 0;
                weaponID = profile.frontWeapons.IndexOf(selected);
            }
            else if (profile.portsideWeapons.Contains(selected))
            {
                weaponSide = 1;
                weaponID = profile.portsideWeapons.IndexOf(selected);
            }
            else if (profile.starboardWeapons.Contains(selected))
            {
                weaponSide = 2;
                weaponID = profile.starboardWeapons.IndexOf(selected);
            }
            else if (profile.dorsalWeapons.Contains(selected))
            {
                weaponSide = 3;
                weaponID = profile.dorsalWeapons.IndexOf(selected);
            }
            photonView.RPC("syncOneOfSelectedWeapons", PhotonTargets.Others, weaponSide, weaponID, selected.GetComponent<ShipWeapon>().owningShip.GetPhotonView().viewID);
        }
    }

    [PunRPC]
    void syncSelectedWeapon(int weapSide, int weapID, int shootingShipViewID)
    {
        GameObject shipSyn = PhotonView.Find(shootingShipViewID).gameObject;
        switch (weapSide)
        {
            case 0:
                selectedWeapon = shipSyn.GetComponent<ShipProfile>().frontWeapons[weapID];
                break;
            case 1:
                selectedWeapon = shipSyn.GetComponent<ShipProfile>().portsideWeapons[weapID];
                break;
            case 2:
                selectedWeapon = shipSyn.GetComponent<ShipProfile>().starboardWeapons[weapID];
                break;
            case 3:
                selectedWeapon = shipSyn.GetComponent<ShipProfile>().dorsalWeapons[weapID];
                break;
        }
    }

    [PunRPC]
    void syncOneOfSelectedWeapons(int weapSide, int weapID, int shipViewID)
    {
        GameObject shipSyn = PhotonView.Find(shipViewID).gameObject;
        switch (weapSide)
        {
            case 0:
                selectedWeapons.Add(shipSyn.GetComponent<ShipProfile>().frontWeapons[weapID]);
                break;
            case 1:
                selectedWeapons.Add(shipSyn.GetComponent<ShipProfile>().portsideWeapons[weapID]);
                break;
            case 2:
                selectedWeapons.Add(shipSyn.GetComponent<ShipProfile>().starboardWeapons[weapID]);
                break;
            case 3:
                selectedWeapons.Add(shipSyn.GetComponent<ShipProfile>().dorsalWeapons[weapID]);
                break;
        }
    }

    [PunRPC]
    void syncOneOfWeaponObjects(int weapSide, int weapID, int shipViewID)
    {
        if (selectedWeapon == null)
        {
            selectedWeapon = new GameObject();
            selectedWeapon.AddComponent<ShipWeapon>();
            selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.Clear();
        }
        GameObject shipSyn = PhotonView.Find(shipViewID).gameObject;
        switch (weapSide)
        {
            case 0:
                selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.AddRange(shipSyn.GetComponent<ShipProfile>().frontWeapons[weapID].GetComponent<ShipWeapon>().weaponObjects);
                break;
            case 1:
                selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.AddRange(shipSyn.GetComponent<ShipProfile>().portsideWeapons[weapID].GetComponent<ShipWeapon>().weaponObjects);
                break;
            case 2:
                selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.AddRange(shipSyn.GetComponent<ShipProfile>().starboardWeapons[weapID].GetComponent<ShipWeapon>().weaponObjects);
                break;
            case 3:
                selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.AddRange(shipSyn.GetComponent<ShipProfile>().dorsalWeapons[weapID].GetComponent<ShipWeapon>().weaponObjects);
                break;
        }
    }

    /// <summary>
    /// Builds the target list for the current ship, or hands off to the squadron version. A human
    /// whose ship has no targets and no usable special weapon has the ship's action closed and
    /// moves on to the next ship. Otherwise duplicate squadron targets are thinned and the range
    /// lines and hold-fire control are shown.
    /// </summary>
    public void showTargets()
    {
        if (currentUnit == null)
            return;
        novaShip = null;
        showShipSelectedText(false, currentUnit);
        if (currentUnit.GetComponent<ShipProfile>().squadron != null)
        {
            showTargetsSquadron();
        }
        else {
            bool hasCannonAvailable = false;

            // Old targets are cleared first so results from a previous ship do not carry over.
            removeTargets();
            hasCannonAvailable = calculateTargets(currentUnit);

            // AI players in turn phase 0 only need the computed lists, so no UI is shown.
            if (!currentPlayer.human && turnPhase == 0)
                return;

            hideRangeLines(true);
            if (availableTargets.Count == 0) {
                // Ends the action when no special weapon button was created, or when none of those
                // buttons is still active and clickable.
                if (!hasCannonAvailable || specialWeaponsShot()) {
                    if (currentPlayer.human) {
						currentUnit.GetComponent<CurrentState>().setAvailable(false);
                        photonView.RPC("shipActionTaken", PhotonTargets.All, currentUnit.GetPhotonView().viewID);
						shipUI.hideAllSubs();
                        selectNextShip();
                        return;
                    }
                }
            }
            if (squadronsTargetted.Count > 0)
            {
                removeSquadrons();
            }
            displayRangeLines();
            shipUI.displayHoldFire();
        }
    }

    /// <summary>
    /// Scans the children of Image/Sub_special_weapons under the ship UI. Returns false at the
    /// first child that has a Button and is active and interactable. Returns true otherwise,
    /// including when there are no children.
    /// </summary>
    bool specialWeaponsShot()
    {
        for (int i = 0; i < shipUI.transform.Find("Image").Find("Sub_special_weapons").childCount; i++)
        {
            if (shipUI.transform.Find("Image").Find("Sub_special_weapons").GetChild(i).gameObject.GetComponent<Button>() != null && shipUI.transform.Find("Image").Find("Sub_special_weapons").GetChild(i).gameObject.activeSelf && shipUI.transform.Find("Image").Find("Sub_special_weapons").GetChild(i).gameObject.GetComponent<Button>().interactable)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same flow as showTargets, but the targets are the union over every squadron ship not marked
    /// outOfSquadron.
    /// </summary>
    void showTargetsSquadron()
    {
        bool hasCannonAvailable = false;
        novaShip = null;
        removeTargets();
        foreach (GameObject ship in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
        {
            if (ship.GetComponent<ShipProfile>().outOfSquadron)
                continue;

            // calculateTargets comes before the || so it runs for every ship even after one has
            // returned true.
            hasCannonAvailable = calculateTargets(ship) || hasCannonAvailable;
        }
        if (!currentPlayer.human && turnPhase == 0)
            return;

        hideRangeLines(true);

        if (availableTargets.Count == 0)
        {
            if (!hasCannonAvailable || specialWeaponsShot())
            {
                if (currentPlayer.human)
                {
                    // Closing the action covers every squadron ship, including those skipped above
                    // as out of squadron.
                    foreach (GameObject squadronShip in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                    {
						squadronShip.GetComponent<CurrentState>().setAvailable(false);
                        photonView.RPC("shipActionTaken", PhotonTargets.All, squadronShip.GetPhotonView().viewID);
                    }
					shipUI.hideAllSubs();
                    selectNextShip();
                    return;
                }
            }
        }
        if (squadronsTargetted.Count > 0)
        {
            removeSquadrons();
        }
        displayRangeLines();
        shipUI.displayHoldFire();
    }

    /// <summary>
    /// For each targeted enemy squadron, rebuilds its targettedShips from the members that are
    /// available targets. With two or more, they are sorted nearest to currentUnit first. Comparing
    /// squared distances gives the same order without a square root. With one or none,
    /// targettedShips stays empty after the clear.
    /// </summary>
    void removeSquadrons()
    {
        foreach (GameObject squad in squadronsTargetted)
        {
            List<GameObject> shipWeaponsCalculated = new List<GameObject>();
            squad.GetComponent<Squadron>().targettedShips.Clear();
            List<GameObject> squadronTargets = new List<GameObject>();
            squadronTargets.AddRange(squad.GetComponent<Squadron>().ships.FindAll(delegate (GameObject shipTarget) { return availableTargets.Contains(shipTarget); }));
            if (squadronTargets.Count > 1)
            {
                squadronTargets.Sort(delegate (GameObject ship1, GameObject ship2) {
                    return (currentUnit.transform.position - ship1.transform.position).sqrMagnitude.CompareTo((currentUnit.transform.position - ship2.transform.position).sqrMagnitude);
                });

                for (int i = 0; i < squadronTargets.Count; i++)
                {
                    squad.GetComponent<Squadron>().targettedShips.Add(squadronTargets[i]);

                    // A nearer ship keeps its targeting weapons and records them as counted. A
                    // farther ship whose weapons weaponAlreadyCalculated reports as already
                    // counted loses its targettedBy entries and is removed from availableTargets.
                    if (!weaponAlreadyCalculated(shipWeaponsCalculated, squadronTargets[i]))
                        shipWeaponsCalculated.AddRange(squadronTargets[i].GetComponent<CurrentState>().targettedBy);
                    else
                    {
                        squadronTargets[i].GetComponent<CurrentState>().targettedBy.Clear();
                        availableTargets.Remove(squadronTargets[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when everyoneClose passes and every ship faces within 20 degrees of the squadron's
    /// mean forward vector. For example, yaws of 0 and 30 are each about 15 degrees off the mean
    /// and pass; 0 and 50 are about 25 off and fail. The averageForward and averagePosition fields
    /// are left for the caller, but averagePosition is filled only on success. With no ships both
    /// stay zero.
    /// </summary>
    public bool squadronGrouped(GameObject squadron)
    {
        if (!squadron.GetComponent<Squadron>().everyoneClose())
            return false;
        int i = 0;
        Vector3 temp = Vector3.zero;
        averagePosition = Vector3.zero;
        averageForward = Vector3.zero;
        List<Vector3> allForwards = new List<Vector3>();
        List<Vector3> allPositions = new List<Vector3>();
        foreach (GameObject ship in squadron.GetComponent<Squadron>().ships)
        {
            allPositions.Add(ship.transform.position);
            allForwards.Add(ship.transform.forward);
        }

        // The running mean ends as the sum divided by the count. It is not normalized, which does
        // not matter because Vector3.Angle ignores length.
        foreach (Vector3 forward in allForwards)
        {
            i++;
            temp += forward;
            averageForward = temp / i;
        }

        foreach (GameObject ship in squadron.GetComponent<Squadron>().ships)
        {
            if (Vector3.Angle(ship.transform.forward, averageForward) > 20)
            {
                return false;
            }
        }

        i = 0;
        temp = Vector3.zero;
        foreach (Vector3 position in allPositions)
        {
            i++;
            temp += position;
            averagePosition = temp / i;
        }
        return true;
    }

    /// <summary>
    /// Checks the four weapon sides, skipping any side whose damaged or wounded critical is
    /// present. Returns true when any side created a special weapon button. Ordinary weapons add
    /// targets but do not affect the result. Each addWeaponsSide call sits before its || so every
    /// side is always checked.
    /// </summary>
    bool calculateTargets(GameObject ship)
    {
        bool oneTargetAsst = false;

        if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.prowArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.prowArmamentWounded))
            oneTargetAsst = addWeaponsSide(ship.GetComponent<ShipProfile>().frontWeapons, ship) || oneTargetAsst;
        if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portsideArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portArmamentWounded))
            oneTargetAsst = addWeaponsSide(ship.GetComponent<ShipProfile>().portsideWeapons, ship) || oneTargetAsst;
        if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starboardArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starBoardArmamentWounded))
            oneTargetAsst = addWeaponsSide(ship.GetComponent<ShipProfile>().starboardWeapons, ship) || oneTargetAsst;
        if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.dorsalArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.thoraxArmamentWounded))
            oneTargetAsst = addWeaponsSide(ship.GetComponent<ShipProfile>().dorsalWeapons, ship) || oneTargetAsst;

        return oneTargetAsst;
    }

    /// <summary>
    /// Sorts each weapon by type. Nova, armageddon and star pulse always get a button. Torpedo and
    /// ordnance get one only for the current unit itself, not its squadron mates, and only while
    /// the ordnance bays are undamaged. Portal weapons are ignored here.
    /// </summary>
    bool addWeaponsSide(List<GameObject> weaponsSide, GameObject ship)
    {
        bool oneTargetAsst = false;

        foreach (GameObject weapon in weaponsSide)
        {
            ShipWeapon shipWeapon = weapon.GetComponent<ShipWeapon>();
            switch (shipWeapon.type)
            {
                case ShipWeapon.weaponType.nova:
                    createNovaButton(weapon, ship);
                    oneTargetAsst = true;
                    break;
                case ShipWeapon.weaponType.armageddon:
                    createArmageddonButton(weapon, ship);
                    oneTargetAsst = true;
                    break;
                case ShipWeapon.weaponType.starpulse:
                    createStarPulseButton(weapon, ship);
                    oneTargetAsst = true;
                    break;
                case ShipWeapon.weaponType.torpedoe:
                    if (ship == currentUnit && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.ordnanceBaysDamaged))
                    {
                        createTorpedoeButton(weapon, ship);
                        oneTargetAsst = true;
                    }
                    break;
                case ShipWeapon.weaponType.ordnance:
                    if (ship == currentUnit && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.ordnanceBaysDamaged))
                    {
                        createOrdnanceButton(weapon, ship);
                        oneTargetAsst = true;
                    }
                    break;
                case ShipWeapon.weaponType.portal:
                    break;
                //Weapons :
                default:
                    // An ordinary weapon qualifies if it has not fired yet. A lightning arc also
                    // qualifies while firepower is left: Force 6 with 4 already used leaves 2.
                    if (!shipWeapon.weaponShot || (shipWeapon.type == ShipWeapon.weaponType.lightningarc && shipWeapon.Force - lightningFirepowerShootedThisShip > 0))
                    {
                        // Claws and tentacles never add targets here.
                        if (shipWeapon.type != ShipWeapon.weaponType.claws && shipWeapon.type != ShipWeapon.weaponType.tentacle)
                        {
                            // Defense ships add only lances (if neither lance critical is present)
                            // or batteries (if the battery critical is absent). Other categories
                            // add any remaining weapon with no critical check.
                            if (ship.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense || ((shipWeapon.type == ShipWeapon.weaponType.lance && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.lancesDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.lancesDamagedBis)) || (shipWeapon.type == ShipWeapon.weaponType.battery && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.batteryWeaponsDamaged))))
                            {
                                addTargets(weapon, ship);
                            }
                        }
                    }
                    break;
            }
        }
        return oneTargetAsst;
    }
}
