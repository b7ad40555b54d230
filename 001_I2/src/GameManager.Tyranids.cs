/*
 * Runs the tyranid-specific turn actions: the tentacle and claw lunge attacks, and the
 * synaptic-control and instinctive-behaviour flow. For claws, clawAttack on the acting player's
 * machine sends the resolveClaw RPC, and every client then runs processClaw. Both attack
 * coroutines clear canAct, may pause for the target owner's brace decision by polling
 * hasToTakeDecision, lunge the shooter's "modele3D" child, and roll dice and apply damage only on
 * the active player's client. They then restore the model and raise TentacleAttackFinished or
 * ClawAttackFinished. displaySynapticTarget, byPassTest, byPassSuccess and byPassFailed share
 * synapticControlMode, availableTargets and targettedShip. followInstinct starts a movement
 * routine by matching the localized label returned by getInstinctiveBehavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{
    #region AttackRoutines

    /// <summary>
    /// Both clients and the caller poll TentacleAttackFinished: it is false from the first line
    /// until the final line sets it true. Only the "modele3D" child moves during the lunge, so the
    /// ship's root transform, which shipPosition and targetPosition read, never changes.
    /// </summary>
    private IEnumerator processTentacle(GameObject shootingShip, GameObject targetShip)
    {
        shipUI.hideAllSubs();
        TentacleAttackFinished = false;
        // The model's starting pose is saved so the repositioning block can put it back exactly
        // after the lunge.
        Vector3 savedPos = shootingShip.transform.Find("modele3D").position;
        Quaternion savedRot = shootingShip.transform.Find("modele3D").rotation;
        // Both models' colliders stay off for the whole attack and are turned back on only in the
        // repositioning block at the end.
        shootingShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = false;
        targetShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = false;
        // Root positions are read before any waiting. They feed the camera midpoint, the hit
        // direction and the dice placement.
        Vector3 shipPosition = shootingShip.transform.position;
        Vector3 targetPosition = targetShip.transform.position;

        // canAct stays false until the models have been restored near the end of the coroutine.
        canAct = false;

        // decisionBrace is reset first so that an answer left over from an earlier attack cannot
        // trigger the 1.6 second pause below. Targets without an owner or with the sepulchreOrder
        // critical skip the brace step entirely.
        if (targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
        {
            targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;

            // A brace prompt is offered only to a non-KRAKEN, non-hulk target that is not already
            // bracing and has not failed a brace against this same shooter. In every other case
            // decisionBrace stays false and the attack goes straight to the lunge.
            if (      targetShip.GetComponent<ShipProfile>() != null      &&      targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN      &&      targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact      &&      targetShip.GetComponent<CurrentState>().failedBraceAgainst != shootingShip      &&      !targetShip.GetComponent<ShipProfile>().isHulk      )
            {
                updateCamPosition((shipPosition+targetPosition)/2);
                changeZoomLevel(cameraZoom.tactic, false);
                // The loop below waits on hasToTakeDecision, so it must be set before any prompt
                // is shown. braceShip records which ship the answer applies to.
                targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                braceShip = targetShip;

                getWeaponStats(targetShip, selectedWeapon);

                // The tentacle prompt has no dice line, only the localized brace text and the
                // auto-hit text.
                string braceMessage = targetShip.GetComponent<ShipProfile>().shipName + " " + I2.Loc.ScriptLocalization.Get("UI/tentacleBrace") + "\n" + I2.Loc.ScriptLocalization.Get("UI/autoHit");

                // Offline, the single machine shows the prompt. Online, only the client whose
                // player ID matches the target owner's externalID gets the brace panel; every
                // other client shows the waiting panel.
                if (PhotonNetwork.offlineMode)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else
                {
                    if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        uiManager.switchWaiting(true);
                    }
                }

                // Checks the flag once per frame and continues only when something else clears it.
                while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                {
                    yield return null;
                }

                // The waiting panel is switched off on every client, whichever panel it showed.
                uiManager.switchWaiting(false);
            }
			
			// Bracing only adds a 1.6 second delay here; nothing in this method reads the brace
			// outcome beyond this check.
			if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace)
			{
				yield return new WaitForSeconds(1.6f);
			}
        }

        // The unit vector points from the target back toward the shooter and is passed to
        // calculateDamage as the hit direction.
        Vector3 direction = (shipPosition - targetPosition).normalized;

        shootingShip.transform.Find("modele3D").LookAt(targetShip.transform.Find("modele3D").position);
        // The stop point is the centre distance minus the shooter model's collider depth. For
        // example, centres 10 apart with size.z 4 give dist 6, so the model halts short of the
        // target.
        float dist = (shootingShip.transform.Find("modele3D").position - targetShip.transform.Find("modele3D").position).magnitude - shootingShip.transform.Find("modele3D").gameObject.GetComponent<BoxCollider>().size.z;
        
        // Cruisers and escorts travel one extra unit, so the example above becomes 7.
        if (shootingShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.CRUISER || shootingShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.ESCORT)
        {
            dist += 1;
        }

        // Moves along the forward axis that LookAt has just set, so the destination lies on the
        // line toward the target.
        Vector3 targetPos = shootingShip.transform.Find("modele3D").position + shootingShip.transform.Find("modele3D").forward.normalized * dist;

        float timer = 0;
        // timer grows by twice the frame time, so the lunge lasts about half a second.
        // Vector3.Lerp clamps t to 1, so the last frame, where timer slightly exceeds 1, lands
        // exactly on targetPos.
        while (timer <= 1)
        {
            timer += Time.deltaTime * 2;
            shootingShip.transform.Find("modele3D").position = Vector3.Lerp(savedPos, targetPos, timer);
            yield return null;
        }


        foreach (GameObject weaponObj in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
        {
            // Hiveships use their own "attack_tentacle" clip, and every other class plays
            // "attack".
            if (shootingShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.HIVESHIP)
            {
                weaponObj.GetComponent<Animation>().Play("attack_tentacle");
            }
            else
            {
                weaponObj.GetComponent<Animation>().Play("attack");
            }
        }

        // Only the offline machine or the active player's client rolls and applies results; the
        // other clients only animate.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // The dice appear beside the shooter on the side facing the camera, using the camera
            // position with y set to 0, at half the base size plus 2. A baseSize of 6 puts them 5
            // units out.
            Vector3 dicePos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * (shootingShip.GetComponent<ShipProfile>().baseSize / 2f + 2f);
            int tentacleResult = Dice.cumulatedDices(6, 1, true, dicePos);

            // A total of 1 to 3 goes straight to calculateHitAndRun with that value. Higher totals
            // deal one damage and then call calculateHitAndRun with 1, so a roll of 5 gives 1
            // damage and a hit-and-run value of 1.
            if (tentacleResult <= 3)
            {
                calculateHitAndRun(targetShip, tentacleResult);
            }
            else
            {
                calculateDamage(targetShip, 1, false, false, false, false, direction, 0);
                calculateHitAndRun(targetShip, 1);
            }
        }

        // The 3 second wait keeps the dice and the animation on screen before the dice fade.
        yield return new WaitForSeconds(3);

        DiceUI.singleton.fadeAllDice(false);

        //REPOSITIONNER LES VAISSEAUX//
        if (shootingShip != null)
        {
            shootingShip.transform.Find("modele3D").position = savedPos;
            shootingShip.transform.Find("modele3D").rotation = savedRot;

            foreach (GameObject weaponObj in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
            {
                weaponObj.GetComponent<Animation>().Play("idle");
            }

            shootingShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = true;
        }
        if (targetShip != null)
        {
            targetShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = true;
        }
        //FIN REPOSITIONNER LES VAISSEAUX//
        canAct = true;

        // Every client marks the weapon as fired, while the board and UI refresh below runs only
        // on the active client.
        selectedWeapon.GetComponent<ShipWeapon>().weaponShot = true;

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            removeAllReticules();
            calculateBoards();
            shipUI.hideAllSubs();
            shipUI.displayMvt();
            showShipSelectedText(false, currentUnit);
        }

        TentacleAttackFinished = true;
    }

    /// <summary>
    /// Uniquement appelé sur le poste du joueur concerné
    /// </summary>
    public void clawAttack()
    {
        currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
        shipUI.switchInteractionsMvt(true);

        if (targettedShip)
        {
            // Sends the local weapon's stats[0] and stats[1] with the two view IDs, so every
            // client resolves the claw with the same values.
            GetComponent<PhotonView>().RPC("resolveClaw", PhotonTargets.All, currentUnit.GetPhotonView().viewID, targettedShip.GetPhotonView().viewID, selectedWeapon.GetComponent<ShipWeapon>().stats[0], selectedWeapon.GetComponent<ShipWeapon>().stats[1]); 

        }
        else // Hit against nothing
        {
            // Without a target no RPC is sent, and the finished flag is raised directly because
            // processClaw never runs.
            ClawAttackFinished = true;
        }
    }

    /// <summary>
    /// Tous les postes exécutent le calcul
    /// la création du dé se fait uniquement sur le poste du joueur actif
    /// </summary>
    /// <param name="attackShipID">L'id photon du tireur</param>
    [PunRPC]
    void resolveClaw(int attackShipID, int targetShipID, int stats0, int stats1)
    {
        // Copies the sender's stats into the shared stats array before the coroutine starts,
        // because processClaw builds its brace message from stats[0] and stats[1].
        stats[0] = stats0;
        stats[1] = stats1;

        // PhotonView.Find turns each network view ID into that client's own instance of the ship.
        GameObject shootingShip = PhotonView.Find(attackShipID).gameObject;
        GameObject targetShip = PhotonView.Find(targetShipID).gameObject;

        StartCoroutine(processClaw(shootingShip, targetShip));
    }

    /// <summary>
    /// Follows the same sequence as processTentacle, with four differences. The brace prompt lists
    /// dice and a target number. The lunge stops closer to the target. Damage equals the claw dice
    /// result. An extra 1.8 second pause separates the roll from the damage.
    /// </summary>
    private IEnumerator processClaw(GameObject shootingShip, GameObject targetShip)
    {
        shipUI.hideAllSubs();
        ClawAttackFinished = false;
        Vector3 savedPos = shootingShip.transform.Find("modele3D").position;
        Quaternion savedRot = shootingShip.transform.Find("modele3D").rotation;
        shootingShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = false;
        targetShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = false;
        Vector3 shipPosition = shootingShip.transform.position;
        Vector3 targetPosition = targetShip.transform.position;

        canAct = false;

        if (targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
        {
            targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;

            if (      targetShip.GetComponent<ShipProfile>() != null      &&      targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN      &&      targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact      &&      targetShip.GetComponent<CurrentState>().failedBraceAgainst != shootingShip      &&      !targetShip.GetComponent<ShipProfile>().isHulk      )
            {
                updateCamPosition((shipPosition+targetPosition)/2);
				changeZoomLevel(cameraZoom.tactic, false);
                targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                braceShip = targetShip;

                getWeaponStats(targetShip, selectedWeapon);

                // With stats[0] = 3 and stats[1] = 4 the prompt reads the name and claw text, then
                // "3" with the plural dice word, then "4+". The singular word is used when
                // stats[0] is 1 or less.
                string braceMessage = targetShip.GetComponent<ShipProfile>().shipName + " " + I2.Loc.ScriptLocalization.Get("UI/clawsBrace") + "\n" + stats[0] + " " + (stats[0] > 1 ? I2.Loc.ScriptLocalization.Get("UI/dices") : I2.Loc.ScriptLocalization.Get("UI/dice")) + "\n" + stats[1] + "+";

                if (PhotonNetwork.offlineMode)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else
                {
                    if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        uiManager.switchWaiting(true);
                    }
                }

                while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                {
                    yield return null;
                }

                uiManager.switchWaiting(false);
            }

            if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace)
            {
                yield return new WaitForSeconds(1.6f);
            }
        }

        Vector3 direction = (shipPosition - targetPosition).normalized;


        
        shootingShip.transform.Find("modele3D").LookAt(targetShip.transform.Find("modele3D").position);
        // Only size.z is divided by 1.5. Centres 10 apart with size.z 3 give 10 − 2 = 8.
        float dist = (shootingShip.transform.Find("modele3D").position - targetShip.transform.Find("modele3D").position).magnitude - shootingShip.transform.Find("modele3D").gameObject.GetComponent<BoxCollider>().size.z / 1.5f;
        Vector3 targetPos = shootingShip.transform.Find("modele3D").position + shootingShip.transform.Find("modele3D").forward.normalized * dist;
        
        float timer = 0;
        while (timer <= 1)
        {
            timer += Time.deltaTime * 2;
            shootingShip.transform.Find("modele3D").position = Vector3.Lerp(savedPos, targetPos, timer);
            yield return null;
        }
        
        foreach (GameObject weaponObj in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
        {
            if (shootingShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.HIVESHIP)
            {
                weaponObj.GetComponent<Animation>().Play("attack_claw");
            }
            else
            {
                weaponObj.GetComponent<Animation>().Play("attack");
            }
        }

        // Stays 0 on clients that do not roll, and it is only read under the same client condition
        // below.
        int clawResult = 0;

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            Vector3 dicePos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * (shootingShip.GetComponent<ShipProfile>().baseSize / 2f + 2f);
            // The value returned from Dice.multipleSingleTest is passed unchanged to
            // calculateDamage as the damage amount.
            clawResult = Dice.multipleSingleTest(6, 2, 4, true, dicePos);
        }

        // This pause falls between the roll and the damage, so the dice settle before damage is
        // applied.
        yield return new WaitForSeconds(1.8f);

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // In Unity, if (targetShip) is false for a destroyed object, so no damage is applied
            // to a ship already removed.
            if (targetShip) calculateDamage(targetShip, clawResult, false, false, false, false, direction, 0);
        }

        yield return new WaitForSeconds(3);
        DiceUI.singleton.fadeAllDice(false);

        //REPOSITIONNER LES VAISSEAUX//
        if (shootingShip != null)
        {
            shootingShip.transform.Find("modele3D").position = savedPos;
            shootingShip.transform.Find("modele3D").rotation = savedRot;

            foreach (GameObject weaponObj in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
            {
                weaponObj.GetComponent<Animation>().Play("idle");
            }

            shootingShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = true;
        }

        if (targetShip != null)
        {
            targetShip.transform.Find("modele3D").GetComponent<BoxCollider>().enabled = true;
        }
        //FIN REPOSITIONNER LES VAISSEAUX//
        canAct = true;

        selectedWeapon.GetComponent<ShipWeapon>().weaponShot = true;

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            removeAllReticules();
            calculateBoards();
            shipUI.hideAllSubs();
            shipUI.displayMvt();
            showShipSelectedText(false, currentUnit);
        }

        ClawAttackFinished = true;
    }

    #endregion

    /// <summary>
    /// Works as a two-step toggle. The first call lists eligible friendly ships and enters synaptic
    /// mode. A call while synapticControlMode is true runs the bypass test instead.
    /// </summary>
    public void displaySynapticTarget()
    {
        if (synapticControlMode)
        {
            StartCoroutine(byPassTest());
        }
        else
        {
            removeTargets();
            removeAllReticules();

            shipUI.hideAllSubs();

            foreach (GameObject ship in currentPlayer.units)
            {
                // Comparing squared distances with 45 × 45 avoids a square root. A ship qualifies
                // only within 45 units of currentUnit, if it is not yet bypassed, has not acted,
                // and lacks the sepulchreOrder critical.
                if ((ship.transform.position - currentUnit.transform.position).sqrMagnitude <= 45f * 45f && !ship.GetComponent<CurrentState>().instinctiveBehaviourBypassed && !ship.GetComponent<CurrentState>().actionTaken && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
                {
                    // Ships outside a squadron are always listed. For a squadron, only the first
                    // in-formation member found is listed, and squadronsTargetted stops its
                    // squadron-mates being added. Members marked outOfSquadron are never listed.
                    if (ship.GetComponent<ShipProfile>().squadron == null)
                    {
                        availableTargets.Add(ship);
                    }
                    else if ( !squadronsTargetted.Contains(ship.GetComponent<ShipProfile>().squadron) && !ship.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        availableTargets.Add(ship);
                        squadronsTargetted.Add(ship.GetComponent<ShipProfile>().squadron);
                    }
                }
            }

            // With nothing to target, synaptic control is switched off for this unit and the unit
            // is selected again.
            if (availableTargets.Count == 0)
            {
                currentUnit.GetComponent<CurrentState>().canUseSynapticControl = false;
                SelectShip(currentUnit);
                return;
            }

			changeZoomLevel(cameraZoom.strategic, false);

            if (mode.gameModeVar == gameMode.EGameMode.examen)
            {
                if (SceneManager.GetActiveScene().name == "examen_15")
                {
                    // The tutorial object is renamed after its dialogue plays, so GameObject.Find
                    // no longer matches it and the dialogue appears only once.
                    if (GameObject.Find("examen_tyranid_synaptic_target"))
                    {
                        dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_synaptic_target").GetComponent<Dialogue>());
                        GameObject.Find("examen_tyranid_synaptic_target").name = "nothing";
                    }
                }
            }

            synapticControlMode = true;
            // The next button stays disabled until byPassSuccess or byPassFailed re-enables it.
            nextButtonUI.GetComponent<Button>().interactable = false;
            shipUI.displayVal(true);

            GCLineRenderer linerenderer;
            int i = 0;

            linesToTarget.SetActive(true);

            foreach (GameObject ship in availableTargets)
            {
                ship.GetComponent<CurrentState>().setReticule(orangeColor);

                // Line objects under linesToTarget are reused by index, and a new one is loaded
                // from Resources only when the pool is too small. A new line is placed as the
                // first child, so the index order changes but a later call still finds enough
                // children to reuse.
                if (linesToTarget.transform.childCount > i)
                {
                    linesToTarget.transform.GetChild(i).gameObject.SetActive(true);
                    linerenderer = linesToTarget.transform.GetChild(i).gameObject.GetComponent<GCLineRenderer>();
                }
                else
                {
                    GameObject line = Instantiate(Resources.Load<GameObject>("UI/lineTarget"));
                    line.transform.SetParent(linesToTarget.transform);
                    line.transform.SetAsFirstSibling();
                    linerenderer = line.GetComponent<GCLineRenderer>();
                }

                // Both line ends are raised 0.05 along currentUnit's up axis.
                linerenderer.points[0] = currentUnit.transform.position + currentUnit.transform.up * 0.05f;
                linerenderer.points[1] = ship.transform.position + currentUnit.transform.up * 0.05f;
                i++;
            }
        }
    }

    /// <summary>
    /// The bypass roll comes from orderCheck on currentUnit. After a 1.6 second pause, success goes
    /// to byPassSuccess, and failure either offers a command reroll or calls byPassFailed.
    /// </summary>
    private IEnumerator byPassTest()
    {
        CanAct = false;

        bool success = orderCheck(currentUnit, false);

        yield return new WaitForSeconds(1.6f);

        DiceUI.singleton.fadeAllDice(true);

        if (success)
        {
            byPassSuccess();
        }
        else
        {
            // With rerolls left, the OrderReroll panel shows the remaining count, and the
            // coroutine waits on currentPlayer.hasToTakeDecision. decisionBrace is reused as the
            // yes answer and adds another 1.6 second pause.
            if (currentPlayer.orderReroll > 0)
            {
                currentPlayer.hasToTakeDecision = true;
                currentPlayer.decisionBrace = false;

                uiManager.gameObject.transform.Find("OrderReroll").gameObject.SetActive(true);
                uiManager.gameObject.transform.Find("OrderReroll").Find("Text").gameObject.GetComponent<Text>().text = currentPlayer.orderReroll + " " + I2.Loc.ScriptLocalization.Get("UI/commandReroll");

                while (currentPlayer.hasToTakeDecision)
                {
                    yield return null;
                }

                if (currentPlayer.decisionBrace)
                {
                    yield return new WaitForSeconds(1.6f);
                }

                DiceUI.singleton.fadeAllDice(true);
            }

            else
            {
                byPassFailed();
            }
        }

        CanAct = true;
    }

    /// <summary>
    /// Marks the chosen ship as bypassed and, if it flies in formation, its whole squadron too,
    /// refreshing each ship's Compass UI.
    /// </summary>
    private void byPassSuccess()
    {
        removeAllReticules();
        hideRangeLines(true);
        targettedShip.GetComponent<CurrentState>().instinctiveBehaviourBypassed = true;
        targettedShip.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();

        if (targettedShip.GetComponent<ShipProfile>().squadron != null && !targettedShip.GetComponent<ShipProfile>().outOfSquadron)
        {
            foreach (GameObject ship in targettedShip.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                ship.GetComponent<CurrentState>().instinctiveBehaviourBypassed = true;
                ship.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
            }
        }
        updateCamPosition(currentUnit.transform.position);
		changeZoomLevel(cameraZoom.strategic, false);

        targettedShip = null;
        synapticControlMode = false;
        nextButtonUI.GetComponent<Button>().interactable = true;

        // synapticControlMode is now false, so this call rebuilds the target list. The ships just
        // bypassed are filtered out, so the player can chain further bypasses until the list is
        // empty and control is switched off.
        displaySynapticTarget();

    }

    /// <summary>
    /// A failed test ends synaptic control for this unit and shows the synaptic panel again with
    /// the unit's instinctive behaviour.
    /// </summary>
    private void byPassFailed()
    {
        removeTargets();
        removeAllReticules();
        hideRangeLines(true);
        currentUnit.GetComponent<CurrentState>().canUseSynapticControl = false;
        updateCamPosition(currentUnit.transform.position);
		changeZoomLevel(cameraZoom.strategic, false);

        targettedShip = null;
        synapticControlMode = false;
        nextButtonUI.GetComponent<Button>().interactable = true;

        shipUI.showSynaptic(getInstinctiveBehavior(currentUnit), false, currentUnit.GetComponent<CurrentState>().instinctiveBehaviourBypassed);
    }

    /// <summary>
    /// Rates each case by priority: 1 retros, 2 board, 3 all ahead, 4 new heading, 5 lock on, 6
    /// reload, and 7 or no match gives wander. The result is a localized label that followInstinct
    /// compares against the same ScriptLocalization keys. Any check that finds a celestial hazard
    /// also sets willEncounterDanger on that ship.
    /// </summary>
    public string getInstinctiveBehavior(GameObject ship)
    {
        if (ship.GetComponent<ShipProfile>().squadron != null)
        {
            // A squadron's result is cached on the Squadron after the first call, and this method
            // never clears instinctiveCalculated.
            if (ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveCalculated)
            {
                return ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().calculatedInstinctive;
            }
            else
            {

                // Each member lowers calculated to its own priority number, so the squadron
                // follows the most urgent member. For example, members rated 5, 2 and 7 give 2,
                // which is the board behaviour.
                int calculated = 7;

                string instinctiveBehavior;

                for (int i = 0; i < ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count; i++)
                {
                    GameObject member = ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships[i];
                    GameObject nearestEnnemy = synapticChecks.getNearestEnnemy(member);
                    if (synapticChecks.willEncounterCelestial(member))
                    {
                        member.GetComponent<ShipProfile>().willEncounterDanger = true;
                        // A hazard makes a human-owned member rate 1. An AI-owned member rates 6
                        // only if its ordnance needs reloading; otherwise it adds nothing, because
                        // the else-if chain skips the remaining checks.
                        if (member.GetComponent<ShipProfile>().owner.human)
                        {
                            if (calculated > 1)
                            {
                                calculated = 1;
                            }
                        }
                        else
                        {
                            if (synapticChecks.ordnanceNeedsReload(member))
                            {
                                if (calculated > 6)
                                {
                                    calculated = 6;
                                }
                            }
                        }
                    }
                    else if (nearestEnnemy != null && !member.GetComponent<ShipProfile>().hasBioPlasma && synapticChecks.isNearestEnnemyFrontAndFifteenRange(member, nearestEnnemy))
                    {
                        if (calculated > 2)
                        {
                            calculated = 2;
                        }
                    }
                    else if (nearestEnnemy != null && synapticChecks.isNearestEnnemyFrontAndMoreThanNinety(member, nearestEnnemy))
                    {
                        if (calculated > 3)
                        {
                            calculated = 3;
                        }
                    }
                    else if (nearestEnnemy != null && member.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && synapticChecks.isNearestEnnemyRearArc(member, nearestEnnemy))
                    {
                        if (calculated > 4)
                        {
                            calculated = 4;
                        }
                    }
                    else if (synapticChecks.ennemyPresentInFrontAndInRange(member))
                    {
                        if (calculated > 5)
                        {
                            calculated = 5;
                        }
                    }
                    else if (synapticChecks.ordnanceNeedsReload(member))
                    {
                        if (calculated > 6)
                        {
                            calculated = 6;
                        }
                    }
                }

                if (calculated == 1)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctRetros");
                }
                else if (calculated == 2)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctBoard");
                }
                else if (calculated == 3)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctAllAhead");
                }
                else if (calculated == 4)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctNewHeading");
                }
                else if (calculated == 5)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctLockOn");
                }
                else if (calculated == 6)
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctReload");
                }
                else
                {
                    instinctiveBehavior = I2.Loc.ScriptLocalization.Get("UI/instinctWander");
                }

                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveCalculated = true;
                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().calculatedInstinctive = instinctiveBehavior;

                return instinctiveBehavior;
            }

        }
        else
        {

            GameObject nearestEnnemy = synapticChecks.getNearestEnnemy(ship);
            // A lone ship takes the first matching case and returns immediately. A celestial
            // hazard gives retros for a human owner, and for an AI owner gives reload or wander.
            if (synapticChecks.willEncounterCelestial(ship))
            {
                ship.GetComponent<ShipProfile>().willEncounterDanger = true;
                if (ship.GetComponent<ShipProfile>().owner.human)
                {
                    return I2.Loc.ScriptLocalization.Get("UI/instinctRetros");
                }
                else
                {
                    if (synapticChecks.ordnanceNeedsReload(ship))
                    {
                        return I2.Loc.ScriptLocalization.Get("UI/instinctReload");
                    }
                    else
                    {
                        return I2.Loc.ScriptLocalization.Get("UI/instinctWander");
                    }
                }
            }
            else if (nearestEnnemy != null && !ship.GetComponent<ShipProfile>().hasBioPlasma && synapticChecks.isNearestEnnemyFrontAndFifteenRange(ship, nearestEnnemy))
            {
                return I2.Loc.ScriptLocalization.Get("UI/instinctBoard");
            }
            else if (nearestEnnemy != null && synapticChecks.isNearestEnnemyFrontAndMoreThanNinety(ship, nearestEnnemy))
            {
                return I2.Loc.ScriptLocalization.Get("UI/instinctAllAhead");
            }
            else if (nearestEnnemy != null && ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && synapticChecks.isNearestEnnemyRearArc(ship, nearestEnnemy))
            {
                return I2.Loc.ScriptLocalization.Get("UI/instinctNewHeading");
            }
            else if (synapticChecks.ennemyPresentInFrontAndInRange(ship))
            {
                return I2.Loc.ScriptLocalization.Get("UI/instinctLockOn");
            }
            else if (synapticChecks.ordnanceNeedsReload(ship))
            {
                return I2.Loc.ScriptLocalization.Get("UI/instinctReload");
            }
        }

        // Only reached by a lone ship that matches none of the cases; the squadron path always
        // returns earlier.
        return I2.Loc.ScriptLocalization.Get("UI/instinctWander");
    }

    /// <summary>
    /// Shows movement and ranges first, then starts the routine whose localized label matches
    /// getInstinctiveBehavior. orderSuccess is set true before any routine starts.
    /// </summary>
    public void followInstinct()
    {
        shipUI.hideAllSubs();

        ShowMovement(currentUnit);
        if (!rangeLinesObject.activeSelf)
        {
            showRanges(currentUnit);
        }

        if (mode.gameModeVar == gameMode.EGameMode.examen)
        {
            if (SceneManager.GetActiveScene().name == "examen_15")
            {
                checkTutoTyty(currentUnit);
            }
        }

        string instinctiveBehavior = getInstinctiveBehavior(currentUnit);

        orderSuccess = true;

        // The first squadron member to act sets instinctiveDone and runs the shared routine. Later
        // members only get the movement UI, except under wander, where each of them moves by
        // itself.
        if (currentUnit.GetComponent<ShipProfile>().squadron != null)
        {
            if (currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveDone)
            {

                if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctWander"))
                {
                    StartCoroutine(singleton.instinctWander());
                }
                else
                {
                    shipUI.displayMvt();
                    ShowMovement(currentUnit);
                }
                return;
            }
            else
            {
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveDone = true;
            }
        }

        // A unit with the sepulchreOrder critical gets the movement UI instead of any routine
        // unless its behaviour is wander. The board behaviour also just shows the movement UI.
        if (currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder) && instinctiveBehavior != I2.Loc.ScriptLocalization.Get("UI/instinctWander"))
        {
            shipUI.displayMvt();
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctRetros"))
        {
            StartCoroutine(singleton.routineBurnRetros());
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctBoard"))
        {
            shipUI.displayMvt();
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctAllAhead"))
        {
            StartCoroutine(singleton.routineAllAhead());
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctNewHeading"))
        {
            StartCoroutine(singleton.routineNewHeading());
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctLockOn"))
        {
            StartCoroutine(singleton.routineLockOn());
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctReload"))
        {
            StartCoroutine(singleton.routineReload());
        }
        else if (instinctiveBehavior == I2.Loc.ScriptLocalization.Get("UI/instinctWander"))
        {
            StartCoroutine(singleton.instinctWander());
        }
    }

    /// <summary>
    /// Waits until no dialogue is displayed, moves currentUnit by its MandatorySpeed, and only then
    /// selects the next ship.
    /// </summary>
    public IEnumerator instinctWander()
    {
        while (dialogueUI.dialogueDisplaying)
        {
            yield return null;
        }
        yield return StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().MandatorySpeed));
        selectNextShip();
    }

    /// <summary>
    /// Shorthand that passes false for all four flags, Vector3.zero as the direction, and 0 as the
    /// last argument.
    /// </summary>
    public void calculateDamage(GameObject target, int damages)
    {
        calculateDamage(target, damages, false, false, false, false, Vector3.zero, 0);
    }


}
