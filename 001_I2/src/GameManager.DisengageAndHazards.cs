/*
 * Resolves ships leaving the table and the table's hazards: the disengage leadership test and
 * warp-out animation, fireship explosions, blast marker placement, asteroid and minefield
 * collisions, solar eruptions and radiation. Player actions such as disengageButton and
 * disengageShipValidation run local coroutines. State that every client must share is applied
 * through Photon RPCs such as disengageShip, updateShipAroundBlast, removeBlastRPC and
 * syncOrbitalMine. Several rolls and networked spawns are guarded to run only offline or on the
 * client whose player ID matches currentPlayer.externalID, so each effect is produced once.
 * Several entry points call StopAllCoroutines before starting their own coroutine, and the
 * CanAct/canAct flag blocks input until that coroutine hands control back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Fireship detonation: plays the effect at the model, waits two seconds, then uses a single
    /// Dice.cumulatedDices(6, 3) roll both as the blast radius and to find which ships are caught;
    /// each caught ship takes Dice.cumulatedDices(3, 1) critical hits.
    /// </summary>
    IEnumerator IEbrulot(GameObject brulot)
    {
        Instantiate(Resources.Load<GameObject>("explosions/FX_plasma_exp"), brulot.transform.Find("modele3D").position, brulot.transform.rotation);
        yield return new WaitForSeconds(2f);
        // The rolled value is used directly as the OverlapSphere radius, so a higher roll reaches
        // ships further away.
        int damage = Dice.cumulatedDices(6, 3);
        Collider[] colliders = Physics.OverlapSphere(brulot.transform.position, damage);
        foreach (Collider c in colliders)
        {
            // Skips the fireship itself, non-ship objects, anything on layer 11 and objects tagged
            // modeleShip.
            if (c.gameObject != brulot && c.gameObject.CompareTag("ship") && c.gameObject.layer != 11 && !c.gameObject.CompareTag("modeleShip"))
            {
                // Only the acting client, or an offline game, rolls hits; other clients get zero,
                // so each inflictCritical RPC, which goes to all clients, is sent once rather than
                // once per client.
                int hits = (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) ? Dice.cumulatedDices(3, 1) : 0;
                for (int i = 0; i < hits; i++)
                {
                    // The critical code sent depends on the target: one value for tyranids,
                    // another for defense-category ships and a third for everything else.
                    if (c.gameObject.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                    {
                        photonView.RPC("inflictCritical", PhotonTargets.All, c.gameObject.GetPhotonView().viewID, 18);
                    }
                    else
                    {
                        if (c.gameObject.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.defense)
                        {
                            photonView.RPC("inflictCritical", PhotonTargets.All, c.gameObject.GetPhotonView().viewID, 29);
                        }
                        else
                        {
                            photonView.RPC("inflictCritical", PhotonTargets.All, c.gameObject.GetPhotonView().viewID, 7);
                        }
                    }
                }
            }
        }

        // Board state is cleaned before the fireship is removed, and the blast marker is placed at
        // its last position while the object still exists.
        cleanBoarding(brulot);
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // The marker is created with PhotonNetwork.InstantiateSceneObject, so only one client
            // may spawn it.
            instantiateBlastMarkersAtShipPosition(brulot, 1);
        }
        removeShip(brulot);

        // Waits for the effects to play out before input is re-enabled; humans then move straight
        // on to their next ship.
        yield return new WaitForSeconds(3f);
        CanAct = true;
        if (currentPlayer.human)
        {
            selectNextShip();
        }
    }
    
    /// <summary>
    /// Entry point for anything leaving play, either off the table or destroyed by collision.
    /// Ordnance waves are destroyed locally, and ships are disengaged on every client through the
    /// disengageShip RPC.
    /// </summary>
    public void outOfTable(GameObject ship)
    {
        if (ship.CompareTag("ordnanceWave"))
        {
            // In scene MS_2, an ordnance wave listed as a target of a player 2 destruction
            // objective counts toward that objective and is removed on its own, without stopping
            // coroutines or destroying other ordnance.
            if (SceneManager.GetActiveScene().name == "MS_2")
            {
                foreach (missionObjective mO in mission.player2objectives)
                {
                    if (mO.objType == missionObjective.objectiveType.destruction && mO.objectiveTargets.Contains(ship))
                    {
                        selectTimer = 1f;

                        mO.targetCount += 1;

                        // Removes the wave from whichever player's list holds it, stopping at the
                        // first match, before destroying the GameObject so that no list keeps a
                        // destroyed reference.
                        for (int k = 0; k < players.Count; k++)
                        {
                            if (players[k].ordnanceWaves.Contains(ship))
                            {
                                players[k].ordnanceWaves.Remove(ship);
                                break;
                            }
                        }
                        SFXManager.singleton.source.pitch = 1f;
                        Destroy(ship);
                        ordnanceMovementOver = true;
                        OrdnanceColliding = false;
                        return;
                    }
                }
            }

            Debug.Log("Stop All CR torp out of table or destroed by collision");
            // Every running coroutine on this manager is halted, including the ordnance movement,
            // so the flags below must be reset by hand to hand control back.
            StopAllCoroutines();

            clearOrdnanceNodes();

            destroyAllOrdnances(ship, true);

            selectTimer = 1f;
            canAct = true;

            ordnanceMovementOver = true;
            OrdnanceColliding = false;
            if (currentPlayer.human)
            {
                selectNextShip();
            }
        }
        else if (ship.GetComponent<ShipProfile>() != null)
        {
            // bypass and fromMoveObj are false, so every client plays the full warp-out and
            // updates disengage objectives.
            photonView.RPC("disengageShip", PhotonTargets.All, ship.GetPhotonView().viewID, false, false);
        }
    }

    //PUNRPC for ship only
    [PunRPC]
    void disengageShip(int shipViewID, bool bypass = false, bool fromMoveObj = false)
    {
        // PhotonView.Find resolves the view ID to the same ship on each client.
        GameObject tempShip = PhotonView.Find(shipViewID).gameObject;

        Debug.Log("Stop All CR disengage");
        StopAllCoroutines();

        shipUI.hideAllSubs();
        hideRangeLines(true);
        MvtMandatory.SetActive(false);
        MvtOptional.SetActive(false);
        MvtCapsule.SetActive(false);
        MvtHelm.SetActive(false);
        MvtRotationLine.SetActive(false);
        MvtHelmBis.SetActive(false);
        MvtRotationLineBis.SetActive(false);
        sunDirectionCompass.SetActive(false);

        if (!fromMoveObj)
        {
            updateDisengageObjective(tempShip);
        }
        // In a network battle this fires when the current player has one unit or none left.
        if (mode.gameModeVar == gameMode.EGameMode.networkbattle && currentPlayer.units.Count <= 1)
        {
            UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
        }
        StartCoroutine(disengageAnim(tempShip, bypass));
    }

    /// <summary>
    /// Fireships use the disengage button to detonate instead of disengaging; every other ship
    /// opens the confirmation dialog, which then leads to disengageShipValidation or
    /// disengageShipCancel.
    /// </summary>
    public void disengageButton()
    {
        if (!CanAct || currentUnit == null)
        {
            return;
        }

        if (currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.FIRESHIP)
        {
            brulotExplosion(currentUnit);
        }
        else
        {
            uiManager.switchDisengage(true);
        }
    }

    /// <summary>
    /// Confirmation path: it re-checks CanAct and currentUnit because the dialog can outlive the
    /// state that opened it, then closes the dialog and runs the test.
    /// </summary>
    public void disengageShipValidation()
    {
        if (!CanAct || currentUnit == null)
        {
            return;
        }
        uiManager.switchDisengage(false);
        StartCoroutine(disengageProcess());
    }

    public void disengageShipCancel()
    {
        uiManager.switchDisengage(false);
    }

    /// <summary>
    /// Runs the disengage leadership test for the current unit. Necrons pass automatically. On
    /// success the ship goes through outOfTable; on failure it is flagged failedDisengage and its
    /// movement is validated.
    /// </summary>
    IEnumerator disengageProcess()
    {
        CanAct = false;
        // Hides the Disengage button so the test cannot be started twice while the dice are
        // rolling.
        shipUI.transform.Find("LowBar").Find("Disengage").gameObject.SetActive(false);
        bool success = false;
        if (currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron)
        {
            // The leadership modifier starts at zero: each distinct blast marker within half the
            // base plus 5 adds 1; within half the base plus 15, each enemy ship and each enemy
            // ordnance wave subtracts 1, and any celestial body adds 3, counted once.
            int ldModifier = 0;

            Collider[] colliders = Physics.OverlapSphere(currentUnit.transform.position, currentUnit.GetComponent<ShipProfile>().baseSize / 2 + 5f);
            List<GameObject> tempColliders = new List<GameObject>();
            tempColliders.Clear();
            foreach (Collider c in colliders)
            {
                // tempColliders keeps a marker with several colliders from being counted more than
                // once.
                if (c.gameObject.CompareTag("blast") && !tempColliders.Contains(c.gameObject))
                {
                    ldModifier++;
                    tempColliders.Add(c.gameObject);
                }
            }

            bool celestial = false;

            colliders = Physics.OverlapSphere(currentUnit.transform.position, currentUnit.GetComponent<ShipProfile>().baseSize / 2 + 15f);
            tempColliders.Clear();
            foreach (Collider c in colliders)
            {
                if (c.gameObject.CompareTag("ship") && !tempColliders.Contains(c.gameObject) && !currentPlayer.units.Contains(c.gameObject))
                {
                    ldModifier--;
                    tempColliders.Add(c.gameObject);
                }
                else if (c.gameObject.CompareTag("ordnance") && !tempColliders.Contains(c.gameObject.GetComponent<OrdnanceProfile>().wave) && !currentPlayer.ordnanceWaves.Contains(c.gameObject.GetComponent<OrdnanceProfile>().wave))
                {
                    ldModifier--;
                    tempColliders.Add(c.gameObject.GetComponent<OrdnanceProfile>().wave);
                }
                else if (c.gameObject.CompareTag("celestial") && !celestial)
                {
                    ldModifier += 3;
                    celestial = true;
                }
            }

            // Leadership is capped at 10. Example: leadership 8 with two blast markers (+2), one
            // enemy ship (-1) and a planet (+3) gives 12, which is capped to 10.
            int modifiedLD = Mathf.Min(10, currentUnit.GetComponent<ShipProfile>().LeaderShip + ldModifier);
            // A point on the edge of the ship's base, on the side facing the camera horizontally,
            // is passed to Dice.characTest together with the modified leadership.
            Vector3 basePos = currentUnit.transform.position + (new Vector3(mainCam.transform.position.x, 0f, mainCam.transform.position.z) - currentUnit.transform.position).normalized * (currentUnit.GetComponent<ShipProfile>().baseSize / 2 + 1f);
            success = Dice.characTest(6, 2, modifiedLD, true, mode.gameModeVar == gameMode.EGameMode.examen, basePos);
            // The pause lets the dice result stay on screen before the dice fade.
            yield return new WaitForSeconds(1.6f);
            DiceUI.singleton.fadeAllDice(true);
        }
        else
        {
            success = true;
        }
        if (success)
        {
            outOfTable(currentUnit);
        }
        else
        {
            CanAct = true;
            // The flag is set before validateMovement so that the rest of the turn can see that
            // this ship failed to disengage.
            currentUnit.GetComponent<CurrentState>().failedDisengage = true;
            validateMovement(true);
        }
    }

    /// <summary>
    /// Warp-out sequence. Unless bypass is set, it disables the ship's colliders, awards victory
    /// points to every other player, opens a portal ahead, slides the ship into it, and removes the
    /// ship. In both cases it then resets the throttle and hands control to the next ship or the
    /// AI.
    /// </summary>
    IEnumerator disengageAnim(GameObject tempShip, bool bypass = false)
    {
        if (!bypass)
        {
            // Colliders are turned off first so that the moving ship cannot trigger collisions on
            // its way out.
            tempShip.GetComponent<CapsuleCollider>().enabled = false;
            tempShip.transform.Find("modele3D").gameObject.GetComponent<BoxCollider>().enabled = false;
            CanAct = false;
            if (!tempShip.GetComponent<ShipProfile>().isHulk)
            {
                // Points use integer division. Example: a 150-point ship gives 37 if it is
                // crippled, or if it is a Necron escort or a damaged Necron ship, and 15
                // otherwise.
                int pointsForEnemies = 0;
                if (tempShip.GetComponent<ShipProfile>().Crippled)
                {
                    pointsForEnemies = tempShip.GetComponent<ShipProfile>().pointValue / 4;
                }
                else
                {
                    if (tempShip.GetComponent<ShipProfile>().faction == ArmyList.faction.necron && (tempShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter || tempShip.GetComponent<ShipProfile>().currentHP < tempShip.GetComponent<ShipProfile>().HullPoints))
                    {
                        pointsForEnemies = tempShip.GetComponent<ShipProfile>().pointValue / 4;
                    }
                    else
                    {
                        pointsForEnemies = tempShip.GetComponent<ShipProfile>().pointValue / 10;
                    }
                }

                foreach (GCPlayer p in players)
                {
                    // The owner scores nothing for its own ship.
                    if (p == tempShip.GetComponent<ShipProfile>().owner)
                    {
                        continue;
                    }
                    p.score += pointsForEnemies;
                }
            }

            // The portal opens 17 units ahead of the ship and 3 units up; the ship then travels
            // toward the same point at height zero.
            Vector3 spawnPoint = tempShip.transform.position + tempShip.transform.forward.normalized * 17f + Vector3.up * 3f;

            GameObject portal = Instantiate(Resources.Load<GameObject>("explosions/Portal_warp"));
            portal.transform.position = spawnPoint;
            yield return new WaitForSeconds(3f);

            float timer = 0f;
            Vector3 originPos = tempShip.transform.position;
            Vector3 destPos = new Vector3(spawnPoint.x, 0f, spawnPoint.z);

            displayReactors(tempShip, true);

            while (timer <= 1f)
            {
                // Advancing timer by 0.3 per second makes the slide last about 3.3 seconds.
                timer += Time.deltaTime * 0.3f;
                tempShip.transform.position = Vector3.Lerp(originPos, destPos, timer);
                yield return null;
            }

            displayReactors(tempShip, false);

            // The ship is hidden at once but removed only after the portal effect has had time to
            // finish.
            tempShip.SetActive(false);
            yield return new WaitForSeconds(5.5f);
            removeShip(tempShip);
            CanAct = true;
        }
        if (throttleUI.singleton != null)
        {
            throttleUI.singleton.throttleScrollBar.value = 0.5f;
        }
        if (currentPlayer.human)
        {
            // Only the acting client advances selection for a human player, so remote clients do
            // not change the selection on their own.
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                selectNextShip();
            }
        }
        if (!currentPlayer.human)
        {
            AI_Behaviour.IAIPaused = false;
        }
    }

    public void AI_moveHulk(GameObject hulk)
    {
        moveHulk(hulk);
    }

    /// <summary>
    /// A hulk drifts straight ahead as its only movement. Escort hulks move a rolled distance, but
    /// defense hulks always move zero.
    /// </summary>
    void moveHulk(GameObject hulk)
    {
        // Marking the hulk as already turned leaves straight-ahead drift as its only possible
        // move.
        hulk.GetComponent<CurrentState>().hasTurned = true;
        hulk.GetComponent<ShipProfile>().allAheadDistance = Dice.cumulatedDices(6, 4);
        if (hulk.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.defense)
        {
            hulk.GetComponent<ShipProfile>().allAheadDistance = 0;
        }
        // Human and AI players use different movement coroutines for the same distance.
        if (currentPlayer.human)
        {
            StartCoroutine(MoveShip(hulk.GetComponent<ShipProfile>().allAheadDistance));
        }
        else
        {
            StartCoroutine(AI_MoveShip(hulk.GetComponent<ShipProfile>().allAheadDistance));
        }
    }

    /// <summary>
    /// Places one blast marker just outside the ship's base in the given direction, 3 units further
    /// out for hulks. If a marker is already there, it tries rotating left or right in random
    /// order; when both sides are taken, it aims at the blocking marker and tries again. After 5
    /// failed attempts no marker is placed.
    /// </summary>
    public void instantiateBlastMarkersAroundShip(GameObject ship, Vector3 relativeDirection)
    {
        int ratioIter = 0;
        Vector3 direction = relativeDirection.normalized;
        float hulkModifier = ship.GetComponent<ShipProfile>().isHulk ? 3f : 1f;
        Vector3 spawnPos = ship.transform.position + direction * (ship.GetComponent<ShipProfile>().baseSize / 2 + hulkModifier);
        GameObject blastOccupant = checkPosAvailibility(spawnPos);
        // Bases of size 3 use a 65 degree step and others use 50 degrees.
        float rotationAngle = ship.GetComponent<ShipProfile>().baseSize == 3f ? 65f : 50f;
        int[] angleModifier = { -1, 1 };
        while (blastOccupant != null && ratioIter < 5)
        {
            int randomIndex = Random.Range(0, 2);
            Vector3 tempDirection = Quaternion.AngleAxis(rotationAngle * angleModifier[randomIndex], Vector3.up) * direction.normalized;
            Vector3 tempPos = ship.transform.position + tempDirection * (ship.GetComponent<ShipProfile>().baseSize / 2 + hulkModifier);
            if (checkPosAvailibility(tempPos) != null)
            {
                tempDirection = Quaternion.AngleAxis(rotationAngle * angleModifier[randomIndex] * -1f, Vector3.up) * direction.normalized;
                tempPos = ship.transform.position + tempDirection * (ship.GetComponent<ShipProfile>().baseSize / 2 + hulkModifier);
                blastOccupant = checkPosAvailibility(tempPos);
                if (blastOccupant != null)
                {
                    // Aiming at the blocking marker makes the next attempt rotate away from it,
                    // starting from where it sits.
                    direction = blastOccupant.transform.position - ship.transform.position;
                    ratioIter++;
                }
                else
                {
                    blastOccupant = null;
                    direction = tempDirection;
                    spawnPos = tempPos;
                }
            }
            else
            {
                blastOccupant = null;
                direction = tempDirection;
                spawnPos = tempPos;
            }
        }
        if (ratioIter < 5)
        {
            string blastMarkerType = lowQuality ? "blast_marker_low" : "blast_marker";
            // LookRotation of the reversed direction makes the marker face back toward the ship.
            GameObject blastMarker = PhotonNetwork.InstantiateSceneObject(blastMarkerType, spawnPos, Quaternion.LookRotation(direction * -1), 0, null);

            photonView.RPC("updateShipAroundBlast", PhotonTargets.All, blastMarker.GetPhotonView().viewID);
        }
    }

    /// <summary>
    /// Returns the first blast marker within 1 unit of pos, or null when the spot is free. Blast
    /// marker placement uses it to find a free spot.
    /// </summary>
    GameObject checkPosAvailibility(Vector3 pos)
    {
        Collider[] colliders = Physics.OverlapSphere(pos, 1f);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.CompareTag("blast"))
            {
                return c.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Tighter 0.3 radius check, so markers are not stacked on the same point.
    /// </summary>
    bool checkBlastProximity(Vector3 pos)
    {
        Collider[] colliders = Physics.OverlapSphere(pos, 0.3f);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.CompareTag("blast"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Puts one marker on the ship, using its rotation, then tries to place numberOfBlasts - 1
    /// more, starting 4 units ahead. Each extra marker sidesteps occupied spots by rotating 65
    /// degrees either way, widening the angle by 60 degrees when both sides are blocked, and is
    /// skipped after 10 blocked attempts. A count of 1, as the fireship uses, places only the first
    /// marker.
    /// </summary>
    void instantiateBlastMarkersAtShipPosition(GameObject ship, int numberOfBlasts)
    {
        Vector3 tempPos = ship.transform.position;
        Quaternion tempQuat = ship.transform.rotation;
        string blastMarkerType = lowQuality ? "blast_marker_low" : "blast_marker";
        GameObject blastMarker = PhotonNetwork.InstantiateSceneObject(blastMarkerType, tempPos, tempQuat, 0, null);

        photonView.RPC("updateShipAroundBlast", PhotonTargets.All, blastMarker.GetPhotonView().viewID);

        numberOfBlasts--;
        float rotationAngle = 65f;
        float shift = 4f;
        for (int i = 1; i <= numberOfBlasts; i++)
        {
            int ratioIter = 0;
            bool blastCollider = true;
            Vector3 alignementDirection = ship.transform.forward;
            // Every extra marker starts from the ship's forward direction at the current shift,
            // not from where the previous marker was placed.
            tempPos = ship.transform.position + alignementDirection * shift;
            while (blastCollider)
            {
                int[] angleModifier = { -1, 1 };
                if (checkPosAvailibility(tempPos) != null)
                {
                    int randomIndex = Random.Range(0, 2);
                    Vector3 tempDirection = Quaternion.AngleAxis(rotationAngle * angleModifier[randomIndex], Vector3.up) * alignementDirection.normalized;
                    Vector3 newTempPos = ship.transform.position + tempDirection * shift;
                    if (checkPosAvailibility(newTempPos) != null)
                    {
                        tempDirection = Quaternion.AngleAxis(rotationAngle * angleModifier[randomIndex] * -1f, Vector3.up) * alignementDirection.normalized;
                        newTempPos = ship.transform.position + tempDirection * shift;
                        if (checkPosAvailibility(newTempPos) != null)
                        {
                            rotationAngle += 60f;
                            if (rotationAngle == 360f)
                            {
                                rotationAngle = 0f;
                                shift += 4f;
                            }
                            ratioIter += 1;
                        }
                        else
                        {
                            alignementDirection = tempDirection;
                            tempPos = newTempPos;
                        }
                    }
                    else
                    {
                        alignementDirection = tempDirection;
                        tempPos = newTempPos;
                    }
                }
                else
                {
                    blastCollider = false;
                }
                if (ratioIter == 10)
                {
                    blastCollider = false;
                }
            }
            // A marker is created only when the search stopped on a free spot, not when the
            // attempt limit was reached.
            if (10 > ratioIter)
            {
                blastMarkerType = lowQuality ? "blast_marker_low" : "blast_marker";
                GameObject alignedBlastMarker = PhotonNetwork.InstantiateSceneObject(blastMarkerType, tempPos, Quaternion.LookRotation(alignementDirection), 0, null);

                photonView.RPC("updateShipAroundBlast", PhotonTargets.All, alignedBlastMarker.GetPhotonView().viewID);
            }
        }
    }

    /// <summary>
    /// Places a single unrotated marker at pos unless another marker is already within 0.3 units.
    /// </summary>
    public void instantiateBlastMarkersAtPosition(Vector3 pos)
    {
        if (checkBlastProximity(pos))
        {
            return;
        }
        string blastMarkerType = lowQuality ? "blast_marker_low" : "blast_marker";
        GameObject blastMarker = PhotonNetwork.InstantiateSceneObject(blastMarkerType, pos, Quaternion.identity, 0, null);

        photonView.RPC("updateShipAroundBlast", PhotonTargets.All, blastMarker.GetPhotonView().viewID);
    }

    /// <summary>
    /// Counts the distinct blast markers and cloud-type celestial bodies overlapping the ship's
    /// base radius. Because &amp;&amp; binds tighter than ||, the cloud check applies only to
    /// celestial objects.
    /// </summary>
    public int countBlastMarkersInContact(GameObject ship)
    {
        Collider[] colliders = Physics.OverlapSphere(ship.transform.position, ship.GetComponent<ShipProfile>().baseSize / 2);
        List<GameObject> tempColliders = new List<GameObject>();
        foreach (Collider c in colliders)
        {
            if (c.gameObject.CompareTag("blast") || c.gameObject.CompareTag("celestial") && c.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.cloud)
            {
                if (!tempColliders.Contains(c.gameObject))
                {
                    tempColliders.Add(c.gameObject);
                }
            }
        }
        return tempColliders.Count;
    }

    /// <summary>
    /// Reports whether any ship-tagged collider lies within 1.25 units of the blast marker.
    /// </summary>
    bool checkShipInContact(GameObject blast)
    {
        Collider[] colliders = Physics.OverlapSphere(blast.transform.position, 1.25f);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.CompareTag("ship"))
            {
                return true;
            }
        }
        return false;
    }

    void removeBlastMarker(GameObject blast)
    {
        photonView.RPC("removeBlastRPC", PhotonTargets.All, blast.GetPhotonView().viewID);
    }

    /// <summary>
    /// Runs on every client, so each one drops the marker from blastMarkers before destroying it
    /// and no stale entry remains.
    /// </summary>
    [PunRPC]
    void removeBlastRPC(int blastViewID)
    {
        GameObject blast = PhotonView.Find(blastViewID).gameObject;
        blastMarkers.Remove(blast);
        Destroy(blast);
    }

    /// <summary>
    /// Runs on every client after a marker is created: ships within 3 units that have a Compass
    /// child refresh their base UI to show the new marker.
    /// </summary>
    [PunRPC]
    void updateShipAroundBlast(int blastViewID)
    {
        GameObject blast = PhotonView.Find(blastViewID).gameObject;
        Collider[] colliders = Physics.OverlapSphere(blast.transform.position, 3f);
        foreach (Collider c in colliders)
        {
            if ((c.gameObject.CompareTag("ship")) && c.gameObject.transform.Find("Compass") != null)
            {
                c.gameObject.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
            }
        }
    }

    /// <summary>
    /// Tyranid ships and non-ship objects ignore asteroid collisions. For the others it halts all
    /// movement coroutines, resets the throttle and helm, marks the event as uncancellable and
    /// resolves the collision.
    /// </summary>
    public void collisionWithAsteroid(GameObject ship, GameObject asteroid)
    {
        if (ship.CompareTag("ship") && ship.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids)
        {
            canAct = false;
            Debug.Log("Stop All CR asteroid collide");
            StopAllCoroutines();
            if (throttleUI.singleton != null)
            {
                throttleUI.singleton.throttleScrollBar.value = 0.5f;
            }
            if (helmUI.singleton != null)
            {
                helmUI.singleton.rotationSpeed = 0f;
            }
            ship.GetComponent<CurrentState>().provokedUncancellableEvent = true;
            StartCoroutine(asteroidVSship(ship, asteroid));
        }
    }

    /// <summary>
    /// Resolves an asteroid or minefield hit: a morale check (escorts get a reroll), a
    /// Dice.cumulatedDices(6, 1) damage roll on failure, and then the interrupted movement resumes.
    /// </summary>
    IEnumerator asteroidVSship(GameObject ship, GameObject asteroid)
    {
        canAct = false;
        if (currentUnit == ship)
        {
            displayReactors(ship, false);
        }
        int diceThrown;
        // Three dice instead of two when the ship is on All Ahead Full, or when the obstacle is a
        // minefield owned by another player.
        if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.allAheadFull || (asteroid.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField && asteroid.GetComponent<celestian>().owner != ship.GetComponent<ShipProfile>().owner))
        {
            diceThrown = 3;
        }
        else
        {
            diceThrown = 2;
        }
        bool success = moraleCheck(ship, diceThrown, currentPlayer.human);
        if (currentPlayer.human)
        {
            yield return new WaitForSeconds(1.6f);
        }
        if (!success && ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
        {
            success = moraleCheck(ship, diceThrown, currentPlayer.human);
            if (currentPlayer.human)
            {
                yield return new WaitForSeconds(1.6f);
            }
        }
        if (!success)
        {
            int damage = Dice.cumulatedDices(6, 1);
            calculateDamage(ship, damage, false, false, false, true, ship.transform.forward, 0);
            yield return new WaitForSeconds(2f);
        }
        // A ship destroyed by the damage compares equal to null in Unity, so the turn moves on
        // instead of resuming movement.
        if (ship != null)
        {
            shipUI.displayMvt();
            if (ship.GetComponent<ShipProfile>().isHulk)
            {
                if (ship.GetComponent<ShipProfile>().owner.human)
                {
                    // A hulk continues its drift for the distance it had left. Example: drift 14,
                    // already moved 9, so 5 more.
                    StartCoroutine(MoveShip(ship.GetComponent<ShipProfile>().allAheadDistance - ship.GetComponent<CurrentState>().movedThisTurn));
                }
                else
                {
                    StartCoroutine(AI_MoveShip(ship.GetComponent<ShipProfile>().allAheadDistance - ship.GetComponent<CurrentState>().movedThisTurn));
                }
            }
            else if (ship.GetComponent<ShipProfile>().owner.human && ship.GetComponent<ShipProfile>().allAheadDistance > 0 && ship.GetComponent<ShipProfile>().faction != ArmyList.faction.necron && ship.GetComponent<CurrentState>().movedThisTurn < ship.GetComponent<ShipProfile>().Speed)
            {
                // A human non-Necron ship resumes up to its Speed. Example: Speed 20, moved 12, so
                // 8 more.
                StartCoroutine(MoveShip(ship.GetComponent<ShipProfile>().Speed - ship.GetComponent<CurrentState>().movedThisTurn));
            }
            else if (!ship.GetComponent<ShipProfile>().owner.human && ship != null && !ship.GetComponent<ShipProfile>().isHulk)
            {
                // AI ships resume with the movement value the AI saved before the interruption.
                StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
            }
        }
        else if (currentPlayer.human)
        {
            selectNextShip();
        }
        else if (currentUnit == null)
        {
            selectTimer = 2f;
            movementOver = true;
        }
        canAct = true;
    }

    /// <summary>
    /// Checks each queued minefield against every ship of every other player and, on the acting
    /// client, rolls to see whether it launches an orbital mine. The queue is cleared afterwards,
    /// so each queued minefield is checked once.
    /// </summary>
    void processMineFields()
    {
        foreach (GameObject mineField in mineFieldsToCheck)
        {
            foreach (GCPlayer pp in players)
            {
                if (pp == currentPlayer)
                {
                    continue;
                }
                foreach (GameObject ship in pp.units)
                {
                    List<Collider> tempcolliders = new List<Collider>();
                    tempcolliders.AddRange(Physics.OverlapSphere(ship.transform.position, 30f));
                    // A ship counts as near the minefield when the minefield's BoxCollider is
                    // within 30 units of it.
                    if (tempcolliders.Contains(mineField.GetComponent<BoxCollider>()))
                    {
                        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
                        {
                            // Roll modifiers: +1 for All Ahead Full, -1 for Burn Retros, -1 for
                            // escorts. A mine launches on 5 or more. Example: an escort on All
                            // Ahead Full rolling 5 ends at 5 and triggers.
                            int diceScore = Dice.cumulatedDices(6, 1);
                            if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.allAheadFull)
                            {
                                diceScore += 1;
                            }
                            else if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.burnRetros)
                            {
                                diceScore -= 1;
                            }
                            if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                            {
                                diceScore -= 1;
                            }
                            if (diceScore >= 5)
                            {
                                List<RaycastHit> tempHits = new List<RaycastHit>();
                                Vector3 basevec = mineField.transform.position - ship.transform.position;

                                tempHits.AddRange(Physics.RaycastAll(ship.transform.position, basevec, 40f));
                                // The spawn point is where a ray from the ship toward the
                                // minefield's centre meets the minefield. If the ray misses within
                                // 40 units, the collider point closest to the ship is used
                                // instead.
                                RaycastHit tempHit = tempHits.Find((RaycastHit hit) => { return hit.collider.gameObject == mineField; });
                                if (tempHit.collider == null)
                                {
                                    tempHit.point = mineField.GetComponent<BoxCollider>().ClosestPoint(ship.transform.position);
                                }

                                // The mine is placed at height zero, 2 units back from that point
                                // toward the ship.
                                Vector3 torpPos = new Vector3(tempHit.point.x, 0f, tempHit.point.z) + basevec.normalized * -2f;
                                GameObject torpWave = PhotonNetwork.Instantiate("orbitalMine", torpPos, Quaternion.identity, 0);
                                torpWave.transform.GetChild(1).gameObject.GetComponent<OrdnanceProfile>().owner = currentPlayer;

                                torpWave.GetComponent<OrdnanceWave>().owner = currentPlayer;
                                torpWave.GetComponent<OrdnanceWave>().speed = 10;
                                currentPlayer.ordnanceWaves.Add(torpWave);

                                if (!PhotonNetwork.offlineMode)
                                {
                                    // Other clients do not get owner, speed or list membership
                                    // from the network spawn, so they are sent separately.
                                    photonView.RPC("syncOrbitalMine", PhotonTargets.Others, torpWave.GetPhotonView().viewID, currentPlayer.gameObject.GetPhotonView().viewID);
                                }
                            }
                        }
                    }
                }
            }
        }
        mineFieldsToCheck.Clear();
    }

    /// <summary>
    /// Mirrors the mine setup on the other clients: owner and speed 10 on the wave and its second
    /// child, and the wave is added to the ordnance list of the player identified by playerViewID.
    /// </summary>
    [PunRPC]
    void syncOrbitalMine(int mineViewID, int playerViewID)
    {
        GameObject mine = PhotonView.Find(mineViewID).gameObject;
        GCPlayer player = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
        mine.transform.GetChild(1).gameObject.GetComponent<OrdnanceProfile>().owner = currentPlayer;

        mine.GetComponent<OrdnanceWave>().owner = currentPlayer;
        mine.GetComponent<OrdnanceWave>().speed = 10;
        player.ordnanceWaves.Add(mine);
    }

    /// <summary>
    /// Flashes the scene light from 2 to 8 in about a third of a second, deals 1 hit from the
    /// eruption direction to every unit and, on a 4 or more, to each ordnance wave, holds for 4
    /// seconds, then fades back over about 0.2 seconds.
    /// </summary>
    IEnumerator solarEruption()
    {
        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[7]);
        float timer = 0f;
        while (timer <= 1f)
        {
            timer += Time.deltaTime * 3f;
            float value = Mathf.Lerp(2f, 8f, timer);
            gameObject.transform.parent.Find("LIGHTS").GetChild(0).gameObject.GetComponent<Light>().intensity = value;
            yield return null;
        }
        Vector3 direction;
        // Front, back and right each map to a fixed world direction; every other side falls to the
        // default, Vector3.right.
        switch (solarDirection)
        {
            default:
                direction = Vector3.right;
                break;
            case shipSide.front:
                direction = Vector3.forward * -1;
                break;
            case shipSide.back:
                direction = Vector3.forward;
                break;
            case shipSide.right:
                direction = Vector3.right * -1;
                break;
        }

        foreach (GCPlayer pp in players)
        {
            // The lists are walked backwards so the index stays valid if damage removes an entry
            // from the list.
            for (int i = pp.units.Count - 1; i >= 0; i--)
            {
                calculateDamage(pp.units[i], 1, true, false, false, true, direction);
            }
            for (int i = pp.ordnanceWaves.Count - 1; i >= 0; i--)
            {
                int diceThrown = Dice.cumulatedDices(6, 1);
                if (diceThrown >= 4)
                {
                    calculateDamage(pp.ordnanceWaves[i], 1, true, false, false, true, direction);
                }
            }
        }

        yield return new WaitForSeconds(4f);

        timer = 0f;
        while (timer <= 1f)
        {
            timer += Time.deltaTime * 5f;
            float value = Mathf.Lerp(8f, 2f, timer);
            gameObject.transform.parent.Find("LIGHTS").GetChild(0).gameObject.GetComponent<Light>().intensity = value;
            yield return null;
        }
    }

    void radiation()
    {
        // Integer Random.Range excludes its upper bound, so the malus is 1 to 6.
        radiationMalus = Random.Range(1, 7);
    }

    /// <summary>
    /// Shows the text for 3 seconds of scaled game time and then hides it.
    /// </summary>
    IEnumerator showMessage(string message)
    {
        textMessage.displayText(message);
        float timer = 0f;
        while (timer < 3f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        textMessage.hideText();
    }
}
