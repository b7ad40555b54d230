/*
 * Resolves one ship's attack on a target as a Unity coroutine that plays out over many frames: it
 * frames the camera, optionally pauses so the target's owner can decide whether to brace, swings
 * turrets toward the target, rolls damage, plays the firing effects, hides the weapon objects and
 * finally broadcasts the result over Photon. The weapon comes from the shared fields
 * selectedWeapon (one weapon with its own objects) or selectedWeapons (a generated or combined
 * salvo), and which one is used decides the path taken both while firing and during cleanup. Dice
 * are rolled only on the client that is offline or that owns the current player, so only that
 * client sends the damage or no-damage RPC at the end. The brace pause relies on the owner's
 * hasToTakeDecision flag being cleared elsewhere, through the brace UI or the waiting logic,
 * before the coroutine can continue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using I2.Loc;



public partial class GameManager : Photon.MonoBehaviour  {
   
    /// <summary>
    /// Runs as a coroutine, so callers must start it with StartCoroutine; it blocks player actions
    /// through canAct, which this method never sets back to true, and every wait below is a yield
    /// that lets other frames run meanwhile.
    /// </summary>
    IEnumerator resolveShooting(GameObject shootingShip, GameObject targetShip)
    {
        // Positions are captured once at the start, so the brace line, the camera point and the
        // explosion all use where the ships stood when the shot began.
        Vector3 shipPosition = shootingShip.transform.position;
        Vector3 targetPosition = targetShip.transform.position;
        canAct = false;
        updateCamPosition((shipPosition + targetPosition) / 2);
        // Frames both ships: the camera centres on their midpoint and zooms out to the strategic
        // view when they are more than 30 units apart, for example 40 units apart gives strategic
        // and 25 gives tactic.
        if(Vector3.Distance(shipPosition, targetPosition) > 30)
        {
            changeZoomLevel(GameManager.cameraZoom.strategic, false);
        }
        else
        {
            changeZoomLevel(GameManager.cameraZoom.tactic, false);
        }
        // Stays null when only selectedWeapons is set, which sends the method into the
        // multi-weapon branch further down.
        ShipWeapon weaponProfile = null;
        if(selectedWeapon != null)
        {
            weaponProfile = selectedWeapon.GetComponent<ShipWeapon>();
        }
        // The brace phase applies only to live, owned ships; hulks, ordnance waves and ships
        // already carrying the sepulchreOrder critical skip straight to firing.
        if (targetShip.CompareTag("ship") && !targetShip.GetComponent<ShipProfile>().isHulk && targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
        {
            // Sepulchre shots never offer a brace decision.
            if (weaponProfile == null || weaponProfile.type != ShipWeapon.weaponType.sepulchre)
            {
                // Cleared before any checks so that a ship which cannot brace in this shot never
                // takes the 1.6 second brace pause below.
                targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;
                // No decision is asked from a KRAKEN-class ship, from one already under the
                // braceForImpact order, or from one whose last failed brace was against this same
                // shooter.
                if (targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && targetShip.GetComponent<CurrentState>().failedBraceAgainst != shootingShip && !targetShip.GetComponent<ShipProfile>().isHulk)
                {

                    // Because && binds tighter than ||, in exam mode this passes in any scene
                    // except examen_00, and in examen_00 only once turn is above 1 and the
                    // target's owner is human; outside exam mode it always passes.
                    if (mode.gameModeVar != gameMode.EGameMode.examen || (SceneManager.GetActiveScene().name != "examen_00" || turn > 1 && targetShip.GetComponent<ShipProfile>().owner.human))

                    {
                        // Raises the flag that the wait loop below polls; braceShip records which
                        // ship the decision is for.
                        targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                        braceShip = targetShip;
                        braceShip.GetComponent<CurrentState>().setReticule(orangeColor);
                        // Reuses the first child line renderer as a two-point line from the
                        // shooter to the target, clearing old points first so a previous shot's
                        // line does not remain.
                        linesToTarget.transform.GetChild(0).gameObject.GetComponent<GCLineRenderer>().points.Clear();
                        linesToTarget.transform.GetChild(0).gameObject.GetComponent<GCLineRenderer>().points.Add(shipPosition);
                        linesToTarget.transform.GetChild(0).gameObject.GetComponent<GCLineRenderer>().points.Add(targetPosition);
                        linesToTarget.transform.GetChild(0).gameObject.SetActive(true);
                        linesToTarget.SetActive(true);

                        // Each exam dialogue object is renamed after it is shown, so
                        // GameObject.Find no longer matches it and the tutorial message appears
                        // only once per scene.
                        if (mode.gameModeVar == gameMode.EGameMode.examen)
                        {
                            if(targetShip.GetComponent<ShipProfile>().owner.human)
                            {
                                if (SceneManager.GetActiveScene().name == "examen_00" && GameObject.Find("dial_exam_cadet_brace") != null)
                                {
                                    dialogueUI.displayDialogue(GameObject.Find("dial_exam_cadet_brace").GetComponent<Dialogue>());
                                    GameObject.Find("dial_exam_cadet_brace").name = "nothing";
                                }
                            }
                           
                        }
                        if (mode.gameModeVar == gameMode.EGameMode.examen)
                        {
                            if (targetShip.GetComponent<ShipProfile>().owner.human)
                            {
                                if (SceneManager.GetActiveScene().name == "examen_15" && GameObject.Find("examen_tyranid_brace") != null)
                                {
                                    dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_brace").GetComponent<Dialogue>());
                                    GameObject.Find("examen_tyranid_brace").name = "nothing";
                                }
                            }
                           
                        }
                        // Holds the brace prompt back until any tutorial dialogue has been
                        // dismissed.
                        while (dialogueUI.dialogueDisplaying)
                        {
                            yield return null;
                        }
                        // Builds the prompt from stats[0], used as a dice count with singular or
                        // plural wording, and stats[1] shown as a target such as "4+"; for example
                        // stats of 3 and 4 give "3 dice" and "4+" on separate lines.
                        string braceMessage = shootingShip.GetComponent<ShipProfile>().shipName + " " + ScriptLocalization.UI.shootAt + " " + targetShip.GetComponent<ShipProfile>().shipName + "!" + "\n" + stats[0] + " " + (stats[0] > 1 ? ScriptLocalization.UI.dices : ScriptLocalization.UI.dice) + "\n" + stats[1] + "+" ;
                        // Only the client controlling the target's owner gets the brace choice in
                        // online play; every other client shows a waiting panel, and offline the
                        // single client always gets the choice.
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

                        // Polls once per frame until the decision flag is cleared; nothing here
                        // sets it false, so the coroutine waits indefinitely if no one answers.
                        while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                        {
                            yield return null;
                        }
                        // Hides the waiting panel on every client, including those that showed the
                        // brace prompt instead.
                        uiManager.switchWaiting(false);

                        removeAllReticules();
                        hideRangeLines(true);
                    }

                }
                // A ship that chose to brace gets an extra 1.6 second pause, presumably so the
                // brace choice can play out before the shot resolves.
                if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace)
                {
                    yield return new WaitForSeconds(1.6f);
                }
            }
        }

        // Ships deselect through CurrentState and ordnance waves through OrdnanceWave; a target
        // with neither is left selected.
        if (targetShip != null && targetShip.GetComponent<CurrentState>() != null)
        {
            targetShip.GetComponent<CurrentState>().Unselect();
        }else if(targetShip != null && targetShip.GetComponent<OrdnanceWave>() != null)
        {
            targetShip.GetComponent<OrdnanceWave>().Unselect();
        }
        // Stays 0 on clients that do not roll and for starpulse or sepulchre shots, which makes
        // the final step send the no-damage RPC.
        int damage = 0;

        // Single-weapon path: a real weapon with its own scene objects; weapons flagged
        // generatedWeapon go through the selectedWeapons path instead.
        if (weaponProfile != null && !weaponProfile.generatedWeapon)
        {
            // When the weapon has no objects, this path rolls no dice and shows no effects, so the
            // shot ends with no damage.
            if (selectedWeapon.GetComponent<ShipWeapon>().weaponObjects.Count > 0)
            {
                yield return new WaitForSeconds(0.3f);
                // Only turret-tagged weapons turn to face the target; the first object's rotation
                // is taken as the starting angle for every object in the weapon.
                if (selectedWeapon.GetComponent<ShipWeapon>().weaponObjects[0].CompareTag("tourelle"))
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[0]);
                    Quaternion wantedDirection = Quaternion.LookRotation(targetShip.transform.position - shootingShip.transform.position, Vector3.up);
                    Quaternion originalDirection = selectedWeapon.GetComponent<ShipWeapon>().weaponObjects[0].transform.rotation;
                    // The angle between start and goal sets how fast the shared lerp timer
                    // advances, so every turn runs at the same angular speed whatever its size.
                    float tempAngle = Vector3.Angle(originalDirection * Vector3.forward, wantedDirection * Vector3.forward);
                    float timerWeapon = 0;

                    // Turns all objects together from timer 0 to 1; with tempAngle 75 the timer
                    // gains 50/75*3 = 2 per second, so the turn takes 0.5 seconds, and a 150
                    // degree turn takes 1 second.
                    while (timerWeapon < 1)
                    {
                        foreach (GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
                        {
                            go.transform.rotation = Quaternion.Lerp(originalDirection, wantedDirection, timerWeapon);
                        }
                        //donnée en degré par seconde que l'on multiplie par le temps écoulé depuis la dernière frame pour avoir le même résultat indépendamment de l'ordi
                        timerWeapon += Time.deltaTime * (50 / tempAngle) * 3f;

                        yield return null;
                    }
                }
                // The sepulchre effect lives on the first weapon object; it is switched on and
                // played, then the coroutine waits 5 seconds before rolling.
                if (weaponProfile.type == ShipWeapon.weaponType.sepulchre)
                {
                    weaponProfile.weaponObjects[0].SetActive(true);
                    weaponProfile.weaponObjects[0].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                    weaponProfile.weaponObjects[0].transform.GetChild(0).GetComponent<AudioSource>().Play();
                    yield return new WaitForSeconds(5);
                }
                // Dice are rolled only on the offline client or on the client of the player whose
                // turn it is; other clients keep damage at 0 and send no result RPC.
                if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                {
                    // Picks a point baseSize/2 + 2 units from the shooter toward the camera's
                    // position flattened to height 0, e.g. 5 units for a base size of 6, and
                    // passes it to the dice roll.
                    Vector3 cameraPos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * ((shootingShip.GetComponent<ShipProfile>().baseSize / 2) + 2);
                    switch (weaponProfile.type)
                    {
                        // Starpulse rolls nothing here, so damage stays 0.
                        case  ShipWeapon.weaponType.starpulse:
                                break;
                        case ShipWeapon.weaponType.lance:
                            // Lance uses Force as the count and a target of 6 against ordnance
                            // waves or 4 otherwise; the exam value is 2 for a human in exams 4 or
                            // 5, 1 in other exams, and 0 outside exam mode or for AI players.
                            damage = Dice.multipleSingleTest(6, weaponProfile.Force, (targetShip.CompareTag("ordnanceWave") ? 6 : 4), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? examID == 5 || examID == 4 ? 2 : 1 : 0, cameraPos);
                            // NumberOfSix is cleared after this roll; the gauss case below leaves
                            // it as it is.
                            NumberOfSix = 0;
                            break;
                        case ShipWeapon.weaponType.gauss:
                            // Gauss rolls like lance, but its exam value is 1 for any human in
                            // exam mode.
                            damage = Dice.multipleSingleTest(6, weaponProfile.Force, (targetShip.CompareTag("ordnanceWave") ? 6 : 4), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 1 : 0, cameraPos);
                            break;
                        case ShipWeapon.weaponType.battery:
                            // Battery fire depends on which side of the target is hit: cannonage
                            // turns Force into the firepower used for that side, and a front hit
                            // is checked against FrontArmor, any other side against Armor, and
                            // ordnance waves always against 6.
                            shipSide battSide = sideShot(targetShip, shootingShip);
                            int firepower = cannonage(targetShip, weaponProfile.Force, battSide, shootingShip);
                            // The exam value here is 2 for a human in exam 11, 1 in other exams,
                            // and 0 otherwise.
                            damage = Dice.multipleSingleTest(6, firepower, (targetShip.CompareTag("ordnanceWave") ? 6 : (battSide == shipSide.front ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor)), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? examID == 11 ? 2 : 1 : 0, cameraPos);
                            NumberOfSix = 0;
                            break;
                        case  ShipWeapon.weaponType.lightningarc:
                            shipSide lightSide = sideShot(targetShip, shootingShip);
                            // Lightning arc takes its firepower from the lightningFirepower field
                            // and always asks cannonage for the front side, while the armor value
                            // still follows the side actually hit.
                            int lightFirepower = cannonage(targetShip, lightningFirepower, shipSide.front, shootingShip);
                            damage = Dice.multipleSingleTest(6, lightFirepower, (targetShip.CompareTag("ordnanceWave") ? 6 : (lightSide == shipSide.front ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor)), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? examID == 11 ? 2 : 1 : 0, cameraPos);
                            NumberOfSix = 0;
                            break;
                        case ShipWeapon.weaponType.bombardment:
                            shipSide bombSide = sideShot(targetShip, shootingShip);
                            int bombFirepower = cannonage(targetShip, weaponProfile.Force, bombSide, shootingShip);
                            // Bombardment uses a fixed target of 4, whether the target is a ship
                            // or an ordnance wave.
                            int bombArmor = 4;
                            damage = Dice.multipleSingleTest(6, bombFirepower, bombArmor, shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 1 : 0, cameraPos);
                            NumberOfSix = 0;
                            break;
                        // Sepulchre deals no direct damage: it forces a morale check on the target
                        // and then tries to destroy nearby ordnance.
                        case ShipWeapon.weaponType.sepulchre:
                            bool moraleCheckSuccess = moraleCheck(targetShip, true);
                            damage = 0;
                            // A failed check adds the sepulchreLD and sepulchreOrder criticals
                            // through an RPC to every client, each only if the target does not
                            // already have it; having sepulchreOrder later makes this ship skip
                            // the brace phase above.
                            if (!moraleCheckSuccess)
                            {
                                if (!targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreLD))
                                {
                                    gameObject.GetPhotonView().RPC("inflictCritical", PhotonTargets.All, new object[] { targetShip.GetPhotonView().viewID, (int)criticalDamage.sepulchreLD });
                                }
                                if (!targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
                                {
                                    gameObject.GetPhotonView().RPC("inflictCritical", PhotonTargets.All, new object[] { targetShip.GetPhotonView().viewID, (int)criticalDamage.sepulchreOrder });
                                }
                            }
                            // Looks for ordnance within 20 units of the shooter, not of the
                            // target.
                            Collider[] nearbyOrdnance = Physics.OverlapSphere(shootingShip.transform.position,20);
                            List<GameObject> nearbyOrdnanceList = new List<GameObject>();
                            foreach(Collider c in nearbyOrdnance)
                            {
                                // Contains stops an object with several colliders from being
                                // counted twice; boarding torpedoes and mines are never affected.
                                if(c.gameObject.CompareTag("ordnance") && !nearbyOrdnanceList.Contains(c.gameObject) && c.gameObject.GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.boardingTorpedoe && c.gameObject.GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine)
                                {
                                    nearbyOrdnanceList.Add(c.gameObject);
                                }
                            }
                            // Each ordnance gets its own characTest roll, and only those that pass
                            // are removed through the killOneOrdnance RPC sent to all clients.
                            nearbyOrdnanceList.ForEach(go =>
                            {
                                bool voidbreach = Dice.characTest(6, 1, 4);
                                if (voidbreach)
                                {
                                    gameObject.GetPhotonView().RPC("killOneOrdnance", PhotonTargets.All, new object[] { go.GetPhotonView().viewID, true});
                                }
                            });
                            break;
                    }
                }
                // Sepulchre shows only an explosion placed 5 units above the target's starting
                // position and waits 2 seconds; it skips the per-object firing effects and the
                // lock-on second volley.
                if (weaponProfile.type == ShipWeapon.weaponType.sepulchre)
                {
                   // The returned instance is stored but not used again in this method.
                   GameObject explo= (GameObject)Instantiate(Resources.Load("explosions/FX_Sepulchre_explo"), targetPosition + Vector3.up * 5, targetShip.transform.rotation);
                    yield return new WaitForSeconds(2);

                }
                else
                {
                    // Fires each weapon object in turn; turrets keep their effect under the first
                    // child, so that child is switched on instead of the turret itself.
                    foreach (GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
                    {
                        if (go.CompareTag("tourelle"))
                        {
                            go.transform.GetChild(0).gameObject.SetActive(true);
                        }
                        else
                        {
                            go.SetActive(true);
                        }

                        // Every bombardment object shakes the camera, so one with three objects
                        // shakes it three times.
                        if(weaponProfile.type == ShipWeapon.weaponType.bombardment)
                        {
                            mainCam.GetComponent<cameraShake>().DoTimedShake(2, .15f);
                        }

                        // Turret effects sit one level deeper, on the child's own first child,
                        // while other weapons keep their particle and audio on the first child.
                        if (go.CompareTag("tourelle"))
                        {
                            go.transform.GetChild(0).transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go.transform.GetChild(0).transform.GetChild(0).GetComponent<AudioSource>().Play();
                            // Beams are drawn for gauss and for lance from any faction except
                            // tyranids; lightning arcs get their own effect from the first child,
                            // and every other type plays only particles and sound.
                            if (weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || weaponProfile.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go.transform.GetChild(0).transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (weaponProfile.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go.transform.GetChild(0).gameObject, targetShip);
                            }

                        }else
                        {
                            go.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go.transform.GetChild(0).GetComponent<AudioSource>().Play();
                            if (weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || weaponProfile.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go.transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (weaponProfile.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go.transform.GetChild(0).gameObject, targetShip);
                            }

                        }


                        // Gap between objects: 0.8 seconds for tyranid lances and 0.2 seconds for
                        // everything else.
                        yield return new WaitForSeconds(weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 0.8f : 0.2f);
                        
                    }
                }

                
                // Under the lockOn order every weapon except sepulchre fires a second volley; the
                // dice were already rolled once above, so this second pass is visual only.
                if (shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn && weaponProfile.type != ShipWeapon.weaponType.sepulchre)
                {
                    // Pause before the second volley: 1.8 seconds for lightning arcs, 1.2 for
                    // tyranid lances, 0.5 otherwise.
                    yield return new WaitForSeconds(weaponProfile.type == ShipWeapon.weaponType.lightningarc ? 1.8f : weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 1.2f : 0.5f);
                    // Objects are already active from the first volley, so this pass only replays
                    // effects and does not call SetActive again.
                    foreach (GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
                    {
                        if (weaponProfile.type == ShipWeapon.weaponType.bombardment)
                        {
                            mainCam.GetComponent<cameraShake>().DoTimedShake(2, .15f);
                        }
                        if (go.CompareTag("tourelle"))
                        {
                            go.transform.GetChild(0).transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go.transform.GetChild(0).transform.GetChild(0).GetComponent<AudioSource>().Play();

                            if (weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || weaponProfile.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go.transform.GetChild(0).transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (weaponProfile.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go.transform.GetChild(0).gameObject, targetShip);
                            }

                        }
                        else
                        {
                            go.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go.transform.GetChild(0).GetComponent<AudioSource>().Play();
                            if (weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || weaponProfile.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go.transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (weaponProfile.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go.transform.GetChild(0).gameObject, targetShip);
                            }
                        }
                        yield return new WaitForSeconds(weaponProfile.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 0.8f : 0.2f);

                    }
                }

            }
        }else if (selectedWeapons.Count > 0)
        {

            // Multi-weapon path, used when there is no single weapon or it is generatedWeapon;
            // only the first weapon's objects decide whether any turret turning happens.
            yield return new WaitForSeconds(0.3f);
            if (selectedWeapons[0].GetComponent<ShipWeapon>().weaponObjects.Count > 0 && selectedWeapons[0].GetComponent<ShipWeapon>().weaponObjects[0].CompareTag("tourelle"))
            {
                SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[0]);
                Quaternion wantedDirection = Quaternion.LookRotation(targetShip.transform.position - shootingShip.transform.position, Vector3.up);
                // Falls back to the shooter's rotation when the first weapon has no objects,
                // although the condition above already requires at least one.
                Quaternion originalDirection = selectedWeapons[0].GetComponent<ShipWeapon>().weaponObjects.Count > 0 ? selectedWeapons[0].GetComponent<ShipWeapon>().weaponObjects[0].transform.rotation : shootingShip.transform.rotation;
                foreach (GameObject go in selectedWeapons)
                {
                    // Each weapon aims from its own owningShip, and the start and goal rotations
                    // are stored on the ShipWeapon so the shared loop below can lerp each weapon
                    // on its own path.
                    go.GetComponent<ShipWeapon>().wantedDirection = Quaternion.LookRotation(targetShip.transform.position - go.GetComponent<ShipWeapon>().owningShip.transform.position, Vector3.up);
                    go.GetComponent<ShipWeapon>().originalDirection = go.GetComponent<ShipWeapon>().weaponObjects.Count > 0 ? go.GetComponent<ShipWeapon>().weaponObjects[0].transform.rotation : shootingShip.transform.rotation;
                }
                // Speed is set from the first weapon's turn only, so every weapon finishes
                // together at timer 1 even when their angles differ.
                float tempAngle = Vector3.Angle(originalDirection * Vector3.forward, wantedDirection * Vector3.forward);
                float timerWeapon = 0;

                // Weapons with no objects are skipped inside the loop, but they still count toward
                // the timer.
                while (timerWeapon < 1)
                {
                    foreach (GameObject go in selectedWeapons)
                    {
                        if (go.GetComponent<ShipWeapon>().weaponObjects.Count > 0)
                        {
                            foreach (GameObject go2 in go.GetComponent<ShipWeapon>().weaponObjects)
                            {
                               go2.transform.rotation = Quaternion.Lerp(go.GetComponent<ShipWeapon>().originalDirection, go.GetComponent<ShipWeapon>().wantedDirection, timerWeapon);
                            }
                        }
                    }
                    //donnée en degré par seconde que l'on multiplie par le temps écoulé depuis la dernière frame pour avoir le même résultat indépendamment de l'ordi
                    timerWeapon += Time.deltaTime * (50 / tempAngle) * 3f;
                    
                    yield return null;
                }
            }
            // Rolls only on the controlling client and only when selectedWeapon has a ShipWeapon;
            // its type and Force are used for the whole salvo. There is no sepulchre case here, so
            // a sepulchre salvo leaves damage at 0.
            if ((PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID) && weaponProfile != null)
            {
                Vector3 cameraPos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * ((shootingShip.GetComponent<ShipProfile>().baseSize / 2) + 2);
                switch(weaponProfile.type)
                {
                    case ShipWeapon.weaponType.starpulse:
                        break;
                    case ShipWeapon.weaponType.lance:
                        // In this path every weapon type uses an exam value of 2 for a human in
                        // exam mode and 0 otherwise.
                        damage = Dice.multipleSingleTest(6, weaponProfile.Force, (targetShip.CompareTag("ordnanceWave") ? 6 : 4), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 2 : 0, cameraPos);
                        NumberOfSix = 0;
                        break;
                    case ShipWeapon.weaponType.gauss:
                        damage = Dice.multipleSingleTest(6, weaponProfile.Force, (targetShip.CompareTag("ordnanceWave") ? 6 : 4), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 2 : 0, cameraPos);
                        break;
                    case ShipWeapon.weaponType.battery:
                        shipSide battSide = sideShot(targetShip, shootingShip);
                        int firepower = cannonage(targetShip, weaponProfile.Force, battSide , shootingShip);
                        damage = Dice.multipleSingleTest(6, firepower, (targetShip.CompareTag("ordnanceWave") ? 6 : (battSide == shipSide.front ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor)), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 2 : 0, cameraPos);
                        NumberOfSix = 0;
                        break;
                    case ShipWeapon.weaponType.lightningarc:
                        shipSide lightSide = sideShot(targetShip, shootingShip);
                        int lightFirepower = cannonage(targetShip, lightningFirepower, shipSide.front, shootingShip);
                        damage = Dice.multipleSingleTest(6, lightFirepower, (targetShip.CompareTag("ordnanceWave") ? 6 : (lightSide == shipSide.front ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor)), shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 2 : 0, cameraPos);
                        NumberOfSix = 0;
                        break;
                    case ShipWeapon.weaponType.bombardment:
                        shipSide bombSide = sideShot(targetShip, shootingShip);
                        int bombFirepower = cannonage(targetShip, weaponProfile.Force, bombSide, shootingShip);
                        int bombArmor = 4;
                        damage = Dice.multipleSingleTest(6, bombFirepower, bombArmor, shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn, true, mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human ? 2 : 0, cameraPos);
                        NumberOfSix = 0;
                        break;
                }

            }
            int j;
            // Plays each weapon's own effects by its own type, skipping null entries, since a
            // salvo may mix objects from several weapons.
            for (j = 0; j < selectedWeapons.Count; j++) 
            {
                GameObject go = selectedWeapons[j];
                if (go == null)
                {
                    continue;
                }
                ShipWeapon tempPro = go.GetComponent<ShipWeapon>();
                foreach (GameObject go2 in go.GetComponent<ShipWeapon>().weaponObjects)
                {
                    if (go2.CompareTag("tourelle"))
                    {
                        go2.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        go2.SetActive(true);
                    }
                    if (tempPro.type == ShipWeapon.weaponType.bombardment)
                    {
                        mainCam.GetComponent<cameraShake>().DoTimedShake(2, .15f);
                    }
                    if (go2.CompareTag("tourelle"))
                    {
                        go2.transform.GetChild(0).transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                        go2.transform.GetChild(0).transform.GetChild(0).GetComponent<AudioSource>().Play();

                        if (tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || tempPro.type == ShipWeapon.weaponType.gauss)
                        {
                            createLanceLaser(go2.transform.GetChild(0).transform.GetChild(0).gameObject, targetShip);
                        }
                        else if (tempPro.type == ShipWeapon.weaponType.lightningarc)
                        {
                            createLightningArcFX(go2.transform.GetChild(0).gameObject, targetShip);
                        }

                    }
                    else
                    {
                        go2.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                        go2.transform.GetChild(0).GetComponent<AudioSource>().Play();
                        if (tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || tempPro.type == ShipWeapon.weaponType.gauss)
                        {
                            createLanceLaser(go2.transform.GetChild(0).gameObject, targetShip);
                        }
                        else if (tempPro.type == ShipWeapon.weaponType.lightningarc)
                        {
                            createLightningArcFX(go2.transform.GetChild(0).gameObject, targetShip);
                        }
                    }
                    // Gap between objects, again 0.8 seconds for tyranid lances and 0.2 otherwise,
                    // decided per weapon.
                    yield return new WaitForSeconds(tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 0.8f : 0.2f);


                }

            }
            // The second volley for lockOn here is decided by the shooting ship's order, and its
            // delay by the first weapon's type.
            if (shootingShip.GetComponent<ShipProfile>().currentOrder == orders.lockOn)
            {
                // Reads selectedWeapons[0] without a null check, unlike the loops around it.
                yield return new WaitForSeconds(selectedWeapons[0].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc? 1.8f : selectedWeapons[0].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 1.2f : 0.5f);

                for (int i = 0; i < selectedWeapons.Count; i++)
                {
                    GameObject go = selectedWeapons[i];
                    if (go == null)
                    {
                        continue;
                    }
                    ShipWeapon tempPro = go.GetComponent<ShipWeapon>();
                    foreach (GameObject go2 in go.GetComponent<ShipWeapon>().weaponObjects)
                    {
                        if (tempPro.type == ShipWeapon.weaponType.bombardment)
                        {
                            mainCam.GetComponent<cameraShake>().DoTimedShake(2, .15f);
                        }
                        if (go2.CompareTag("tourelle"))
                        {
                            go2.transform.GetChild(0).transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go2.transform.GetChild(0).transform.GetChild(0).GetComponent<AudioSource>().Play();

                            if (tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || tempPro.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go2.transform.GetChild(0).transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (tempPro.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go2.transform.GetChild(0).gameObject, targetShip);
                            }
                        }
                        else
                        {
                            go2.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                            go2.transform.GetChild(0).GetComponent<AudioSource>().Play();
                            if (tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids || tempPro.type == ShipWeapon.weaponType.gauss)
                            {
                                createLanceLaser(go2.transform.GetChild(0).gameObject, targetShip);
                            }
                            else if (tempPro.type == ShipWeapon.weaponType.lightningarc)
                            {
                                createLightningArcFX(go2.transform.GetChild(0).gameObject, targetShip);
                            }
                        }
                        yield return new WaitForSeconds(tempPro.type == ShipWeapon.weaponType.lance && shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? 0.8f : 0.2f);

                    }

                }
            }
        }



            //fin
          yield return new WaitForSeconds(1.5f);

        // Cleanup follows the same single-weapon or salvo choice as firing, since weaponProfile
        // and selectedWeapons are read again here.
        if (weaponProfile != null && !weaponProfile.generatedWeapon)
        {
            // Lightning arcs get an extra 1.5 seconds before their objects are hidden, 3 seconds
            // in total after firing.
            if(weaponProfile.type == ShipWeapon.weaponType.lightningarc)
            {
                yield return new WaitForSeconds(1.5f);
            }
            // Hides what firing switched on: a turret's first child or the whole object.
            foreach (GameObject go in weaponProfile.weaponObjects)
            {
                if (go.CompareTag("tourelle"))
                {
                    go.transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    go.SetActive(false);

                }
            }
        }
        else if (selectedWeapons.Count > 0)
        {
            // The first weapon's type alone decides whether the whole salvo waits the extra
            // lightning time.
            if (selectedWeapons[0].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
            {
                yield return new WaitForSeconds(1.5f);
            }
            // Null entries are skipped so a destroyed weapon does not stop the rest from being
            // hidden.
            foreach (GameObject go in selectedWeapons)
            {
                if (go != null)
                {
                    foreach (GameObject gameObj in go.GetComponent<ShipWeapon>().weaponObjects)
                    {
                        if (gameObj.CompareTag("tourelle"))
                        {
                            gameObj.transform.GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            gameObj.SetActive(false);

                        }
                    }
                }
            }
        }

        // The implicit Unity bool check also treats a target destroyed during the waits as absent,
        // so no reticule call is made on it.
        if (targetShip && targetShip.CompareTag("ship"))
        { 
            targetShip.GetComponent<CurrentState>().deleteReticule();
        }
        else if (targetShip && targetShip.CompareTag("ordnanceWave"))
        {
            targetShip.GetComponent<OrdnanceWave>().deleteReticule();
        }

        // Only the client that rolled the dice reports the result; sending to PhotonTargets.All
        // makes every client, including this one, apply it.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            if (damage > 0)
            {
                // The damage RPC carries the view IDs of both ships plus the damage count, e.g.
                // (shooter, target, 3).
                gameObject.GetPhotonView().RPC("shootWithDamageRPC", PhotonTargets.All, new object[] { shootingShip.GetPhotonView().viewID, targetShip.GetPhotonView().viewID, damage});
            }
            else
            {
                // A miss, starpulse or sepulchre shot, or a shot with no objects sends only the
                // shooter's view ID.
                gameObject.GetPhotonView().RPC("shootNoDamageRPC", PhotonTargets.All, new object[] { shootingShip.GetPhotonView().viewID  });
            }
        }
    }
}
