/*
 * Handles the battle screen's button presses and the text shown alongside them, for a turn-based
 * ship game synchronised through Photon. The validate, cancel and next buttons branch on the
 * shared turnPhase field: phase 0 goes to movement or synaptic control, 1 and 4 to shooting, 2 to
 * ordnance waves, and 666 to deployment. Confirming deployment checks that every unit needing
 * deployment stands over its own player's zone, using a downward raycast. It then either swaps
 * hot-seat players, ends deployment for both sides offline, or marks the local player done and
 * notifies the other clients by RPC. Other handlers toggle help text and the ship card, build
 * labels for the selected ship and the shooting modifiers, and cycle through units that have not
 * yet acted, all through fields shared with the rest of the partial class.
 */
using System.Linq;
using System;
using System.Text;
using UnityEngine;
using Photon;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using ExitGames.Client.Photon;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.Purchasing;

public partial class GameManager : Photon.MonoBehaviour {

    /// <summary>
    /// Flips helpTextShowing and applies it to the "subObject" child of each object tagged
    /// helpText.
    /// </summary>
    public void showHelpText() {
        helpTextShowing = !helpTextShowing;
        GameObject[] texts = GameObject.FindGameObjectsWithTag("helpText");
        foreach (GameObject t in texts) {
            t.transform.Find("subObject").gameObject.SetActive(helpTextShowing);
            // This runs after the SetActive above and overrides it, so the ShootModifiers entry
            // stays hidden outside turnPhase 1 even while help is on.
            if(t.name == "ShootModifiers" && turnPhase != 1) t.transform.Find("subObject").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one localized line per active modifier, each wrapped in a TextMeshPro color tag and
    /// ended with &lt;/color&gt; and a newline. The current unit's FirepowerHalved and Crippled
    /// flags come first. Only when usingBatteries is set do the target type, facing, range and
    /// blast lines follow. Returns an empty string when nothing applies. Example: batteries in use,
    /// helpTargetType 1, helpTargetSide 2, helpTargetRange 0 and no blast gives three lines:
    /// escort, flank, normal.
    /// </summary>
    public string shootingModifiers() {
        StringBuilder str = new StringBuilder();

        if(currentUnit.GetComponent<ShipProfile>().FirepowerHalved) {str.Append("<#F24D03FF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifOrder")); str.Append("</color>\n");}
        if(currentUnit.GetComponent<ShipProfile>().Crippled) {str.Append("<#F24D03FF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifCrippled")); str.Append("</color>\n");}
        if(usingBatteries) {
            if(helpTargetType == 0) {str.Append("<#FFFFFFFF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifCapitalShip")); str.Append("</color>\n");}
            else if(helpTargetType == 1) {str.Append("<#F24D03FF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifEscort")); str.Append("</color>\n");}
            else if(helpTargetType == 2) {str.Append("<#F24D03FF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifOrdnance")); str.Append("</color>\n");}
            else if(helpTargetType == 3) {str.Append("<#45F3F3FF>"); str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifImmobile")); str.Append("</color>\n");}
            // Facing is only reported for target types 0 and 1, so ordnance (2) and immobile (3)
            // targets get no side line.
            if(helpTargetType == 0 || helpTargetType == 1) {
            	if(helpTargetSide == 0) {str.Append("<#45F3F3FF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifFront"));str.Append("</color>\n");}
            	else if(helpTargetSide == 1) {str.Append("<#FFFFFFFF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifBack"));str.Append("</color>\n");}
            	else if(helpTargetSide == 2) {str.Append("<#F24D03FF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifFlank"));str.Append("</color>\n");}
            }
            // A helpTargetRange outside 0–2 adds no range line, just as out-of-range type or side
            // values add nothing above.
            if(helpTargetRange == 0) {str.Append("<#FFFFFFFF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifNormal"));str.Append("</color>\n");}
            else if(helpTargetRange == 1) {str.Append("<#45F3F3FF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifShort"));str.Append("</color>\n");}
            else if(helpTargetRange == 2) {str.Append("<#F24D03FF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifLong"));str.Append("</color>\n");}
            if(helpTargetBlast) {str.Append("<#F24D03FF>");str.Append(I2.Loc.ScriptLocalization.Get("helpText/modifBlast"));str.Append("</color>\n");}   
        }

        return str.ToString();
    }

    /// <summary>
    /// Shows the "selectedShip" label, tinted orangeColor for a target and white otherwise, and
    /// fills its text according to the object's tag. An object tagged neither "ship" nor
    /// "ordnanceWave" is made visible with its previous text unchanged.
    /// </summary>
    public void showShipSelectedText(bool target, GameObject ship) {
        uiManager.gameObject.transform.Find("selectedShip").gameObject.SetActive(true);
        uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().color = (target) ? orangeColor : Color.white;
        if(ship.CompareTag("ship")) {
            uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text = ship.GetComponent<ShipProfile>().ShipClass + " " + I2.Loc.ScriptLocalization.Get("classes/" + ship.GetComponent<ShipProfile>().prettyCategory.ToString());
            // A squadron holding a single ship adds no suffix; a squadron of 3 appends " x3" after
            // the class and category.
            if(ship.GetComponent<ShipProfile>().squadron != null && ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count > 1) {
                uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text += " x" + ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count.ToString();
            }
        } else if(ship.CompareTag("ordnanceWave")) {
            if(ship.GetComponent<OrdnanceWave>().torpedoeWave) {
                // Only ordnances[0] decides the label, so the wave needs at least one ordnance and
                // its first entry is taken to stand for the whole wave.
                if(ship.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe)
                    uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text = I2.Loc.ScriptLocalization.Get("helpText/torpedoe") + "(s) ";
                else if(ship.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe) {
                    uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text = I2.Loc.ScriptLocalization.Get("helpText/boardTorp") + "(s) ";
                } else {
                    // Any other type in a torpedo wave is shown with the literal text "Mine",
                    // which is not localized.
                    uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text = "Mine";
                }
            } else {
                // Craft types with a count of zero are left out. For example, 2 fighters and 1
                // bomber give "2 <fighter>(s) 1 <bomber>(s) " with a trailing space, and a wave
                // with no craft gets an empty label.
                int nbFighters = ship.GetComponent<OrdnanceWave>().getFighters().Count;
                int nbBombers = ship.GetComponent<OrdnanceWave>().getBombers().Count;
                int nbAssault = ship.GetComponent<OrdnanceWave>().getAssaults().Count;
                int nbThunderhawks = ship.GetComponent<OrdnanceWave>().getThunderhawks().Count;

                string txt = "";
                if(nbFighters > 0) txt += nbFighters.ToString() + " " + I2.Loc.ScriptLocalization.Get("helpText/craftFighter") + "(s) ";
                if(nbBombers > 0) txt += nbBombers.ToString() + " " + I2.Loc.ScriptLocalization.Get("helpText/craftBomber") + "(s) ";
                if(nbAssault > 0) txt += nbAssault.ToString() + " " + I2.Loc.ScriptLocalization.Get("helpText/craftAssault") + "(s) ";
                if(nbThunderhawks > 0) txt += nbThunderhawks.ToString() + " " + I2.Loc.ScriptLocalization.Get("helpText/thunderhawk") + "(s) ";
                uiManager.gameObject.transform.Find("selectedShip").gameObject.GetComponent<TextMeshProUGUI>().text = txt;
            }
        }
    }

    /// <summary>
    /// Only hides the label; its text and color stay as they were until the next
    /// showShipSelectedText call.
    /// </summary>
    public void hideShipSelectedText() {
        uiManager.gameObject.transform.Find("selectedShip").gameObject.SetActive(false);
    }

    /// <summary>
    /// Dispatches the validate button by turnPhase. Phase 2 acts only when the current unit is an
    /// ordnance wave, and any phase not listed does nothing.
    /// </summary>
    public void validateButton() {
        if (turnPhase == 0) {
            validateMovement(false);
        } else if (turnPhase == 1) {          
            // A nova weapon with its template placed goes through checks before firing. It needs
            // line of sight to the template. It collects ships within radius 2.5 of the template,
            // and unless shootAnywhere is set, it refuses when targettedShip is outside that area.
            if(selectedWeapon != null && selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova && novaTemplate.activeSelf) {
                if(outOfView(currentUnit, novaTemplate, (currentUnit.transform.position - novaTemplate.transform.position).magnitude)) {
                    // Stopping by name before restarting keeps an earlier showMessage coroutine
                    // from running alongside the new one.
                    StopCoroutine("showMessage");
                    StartCoroutine("showMessage", I2.Loc.ScriptLocalization.UI.outOfSight);  
                    return;
                }

                Collider[] hitColliders = Physics.OverlapSphere(novaTemplate.transform.position, (2.50f));
                // availableTargets is cleared and refilled here, so afterwards it holds only the
                // ships overlapping the nova sphere.
                availableTargets.Clear();
                foreach (Collider c in hitColliders) {
                    if(c.gameObject.CompareTag("ship")) availableTargets.Add(c.gameObject);
                }

                // A null targettedShip passes this check, so the nova may fire with no prior
                // target.
                if(!currentUnit.GetComponent<CurrentState>().shootAnywhere && targettedShip != null && availableTargets.Contains(targettedShip) == false) {
                    StopCoroutine("showMessage");
                    StartCoroutine("showMessage", I2.Loc.ScriptLocalization.UI.warningNovaClosest);   

                    return;
                }
                novaTemplate.transform.Find("LineForbidden").gameObject.SetActive(false);
                // PhotonTargets.All runs novaShootRPC on every client including this one,
                // identified by the shooter's view ID.
                photonView.RPC("novaShootRPC", PhotonTargets.All, currentUnit.GetPhotonView().viewID);
            } else {
                // Any other weapon, or a nova whose template is hidden, ends the shot and moves on
                // to the next ship.
                finishShooting();
                selectNextShip();
            }
        } else if (turnPhase == 2 && currentUnit.CompareTag("ordnanceWave")) {
            validateOrdnanceMovement();
        } else if (turnPhase == 4) {
            // Phase 4 validates the same way as a non-nova shot in phase 1.
            finishShooting();
            selectNextShip();
        }
        else if(turnPhase == 666) {
            // Opens the deployment confirmation dialog, which askDepYes or askDepNo answers.
            if(mode.gameModeVar != gameMode.EGameMode.hotseatbattle) uiManager.transform.Find("deploymentAsk").gameObject.SetActive(true);
            else uiManager.transform.Find("deploymentAsk").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Hot-seat deployment confirm. The active player is read from whether players[0]'s first unit
    /// is active, so that list must not be empty. When player 0 confirms, their zones are
    /// destroyed, their units and squadrons are hidden, player 1's are shown, and the label
    /// switches to player two. When player 1 confirms, play moves to turnPhase 0 and all units are
    /// shown.
    /// </summary>
    public void askDepYesHotSeat() {
        uiManager.transform.Find("deploymentAsk").gameObject.SetActive(false);
        int activeP = players[0].units[0].GetActive() ? 0 : 1;
        // A player already marked done skips the zone check; otherwise every unit needing
        // deployment must be inside that player's zones.
        if(players[activeP].deploymentDone == true || checkIfPlayerDeploymentOK(activeP)) {
            if(activeP == 0) {
                players[0].deploymentDone = true;
                foreach(GameObject g in mission.player1DeploymentZones) {
                    Destroy(g);
                }
                mission.player1DeploymentZones.Clear();
                // Squadron objects are toggled along with their ships, so only player two's forces
                // are visible while player two deploys.
                players[0].units.ForEach((obj) => {
                    obj.SetActive(false);
                    if(obj.GetComponent<ShipProfile>().squadron) obj.GetComponent<ShipProfile>().squadron.SetActive(false);
                });
                players[1].units.ForEach((obj) => {
                    obj.SetActive(true);
                    if(obj.GetComponent<ShipProfile>().squadron) obj.GetComponent<ShipProfile>().squadron.SetActive(true);
                });
                deployUI.SetActive(false);
                GameObject deployMsg = uiManager.transform.Find("deploymentState").gameObject;
                deployMsg.GetComponent<TextMeshProUGUI>().SetText(I2.Loc.ScriptLocalization.Get("UI/Deployment") + "\n" + I2.Loc.ScriptLocalization.Get("UI/Player") + " " + I2.Loc.ScriptLocalization.Get("UI/Two"));
            } else if(activeP == 1) {            
                // Setting turnPhase to 0 ends deployment, so validate and cancel stop taking their
                // 666 branches.
                turnPhase = 0;
                players[1].deploymentDone = true;
                foreach(GameObject g in mission.player2DeploymentZones) {
                    Destroy(g);
                }
                Destroy(deployUI);
                mission.player2DeploymentZones.Clear();

                shipUI.hideAllSubs();
                players[0].units.ForEach((obj) => {
                    obj.SetActive(true);
                    if(obj.GetComponent<ShipProfile>().squadron) obj.GetComponent<ShipProfile>().squadron.SetActive(true);
                });
                deployUI.SetActive(false);
                GameObject deployMsg = uiManager.transform.Find("deploymentState").gameObject;
                deployMsg.SetActive(false);

                // Clears the squadron being placed so no deployment selection carries into play.
                currentSquadronDeployed = null;
            }
        } else {
            StopCoroutine("showMessage");
            StartCoroutine("showMessage", I2.Loc.ScriptLocalization.UI.deploymentNotCorrect);            
        }
    }
    /// <summary>
    /// Deployment confirm outside hot-seat. It passes when both players are already done or
    /// checkIfDeploymentOK succeeds. Offline, both players are marked done at once and all zones
    /// and deployUI are destroyed. Online, only the local player is marked done, the waiting screen
    /// is shown, endDeployment goes to the other clients, and each unit's position and rotation are
    /// synced to them.
    /// </summary>
    public void askDepYes() {
        if(mode.gameModeVar == gameMode.EGameMode.hotseatbattle) {
            askDepYesHotSeat();
        } else {
        uiManager.transform.Find("deploymentAsk").gameObject.SetActive(false);
        if((players[0].deploymentDone == true && players[1].deploymentDone == true) || checkIfDeploymentOK()) {
            shipUI.hideAllSubs();
            if(PhotonNetwork.offlineMode) {
                turnPhase = 0;
                players[0].deploymentDone = true;
                players[1].deploymentDone = true;
                foreach(GameObject g in mission.player1DeploymentZones) {
                    Destroy(g);
                }
                foreach(GameObject g in mission.player2DeploymentZones) {
                    Destroy(g);
                }
                Destroy(deployUI);
                mission.player1DeploymentZones.Clear();
                mission.player2DeploymentZones.Clear();
            } else {
                
                turnPhase = 0;
                GCPlayer player = getPlayerByPhoton();
                player.deploymentDone = true;
                foreach(GameObject g in mission.player1DeploymentZones) {
                    Destroy(g);
                }
                foreach(GameObject g in mission.player2DeploymentZones) {
                    Destroy(g);
                }
                Destroy(deployUI);
                // The waiting screen stays on; nothing in these handlers turns it off again.
                uiManager.switchWaiting(true);
                photonView.RPC("endDeployment", PhotonTargets.Others, player.gameObject.GetPhotonView().viewID);
                foreach(GameObject u in player.units) {
                    // Sends position and euler angles for every unit of the local player,
                    // including units that did not need deployment.
                    photonView.RPC("syncShipPos", PhotonTargets.Others, u.GetPhotonView().viewID, u.transform.position, u.transform.eulerAngles);                   
                }
            }
        } else {
            StopCoroutine("showMessage");
            StartCoroutine("showMessage", I2.Loc.ScriptLocalization.UI.deploymentNotCorrect);
        }
        }
    }
    /// <summary>
    /// Closes the dialog only; deployment state is untouched.
    /// </summary>
    public void askDepNo() {
        uiManager.transform.Find("deploymentAsk").gameObject.SetActive(false);
    }
    /// <summary>
    /// Switches the menu through uiManager before opening the return-to-main-menu confirmation.
    /// </summary>
    public void askMainMenu() {
        uiManager.switchMenu();
        uiManager.transform.Find("mainMenuAsk").gameObject.SetActive(true);
    }
    public void askMainMenuNo() {
        uiManager.transform.Find("mainMenuAsk").gameObject.SetActive(false);
    }
    /// <summary>
    /// Cancel mirrors validate's phase dispatch. Phase 0 in synaptic control mode either drops only
    /// the target and redisplays the synaptic target, or, with no target, clears targets and
    /// reticules, resets zoom, re-enables the next button and reopens the synaptic panel. Both
    /// paths leave synaptic mode.
    /// </summary>
    public void cancelButton() {
        if(turnPhase == 0) {

            if(synapticControlMode) {
                if(targettedShip != null) {
                    hideRangeLines(false);
                    updateCamPosition(currentUnit.transform.position);
                    targettedShip = null;
                    synapticControlMode = false;
                    displaySynapticTarget();
                } else {
                    removeTargets();
                    removeAllReticules();
                    hideRangeLines(false);
                    updateCamPosition(currentUnit.transform.position);
                    changeZoomLevel(cameraZoom.tactic, false);
                    targettedShip = null;
                    synapticControlMode = false;
                    nextButtonUI.GetComponent<Button>().interactable = true;
                    shipUI.showSynaptic(getInstinctiveBehavior(currentUnit), currentUnit.GetComponent<CurrentState>().canUseSynapticControl, currentUnit.GetComponent<CurrentState>().instinctiveBehaviourBypassed);
                }

            } else {
                // Outside synaptic mode, an open shooting sub-panel is closed first; only when it
                // is not open does an open orders panel unselect the ship.
                if(shipUI.transform.Find("Image").Find("Sub_shot").gameObject.activeSelf) {
                    cancelClose();
                    updateCamPosition(currentUnit.transform.position);
                    changeZoomLevel(cameraZoom.tactic, false);
                } else if(currentUnit && shipUI.transform.Find("Image").Find("Sub_Orders").gameObject.activeSelf) {
                    UnselectShip();

                }
            }            
        } else if (turnPhase == 1) {
            cancelShooting();
        } else if (turnPhase == 2 && currentUnit.CompareTag("ordnanceWave")) {
            cancelOrdnanceMovement();
        } else if (turnPhase == 4) {
            cancelShooting();
        }
        else if(turnPhase == 666) {
            // Cancelling during deployment drops the ship and squadron being placed and hides
            // their controls, without moving any unit.
            deployingShip = null;
            currentSquadronDeployed = null;

            deployUI.SetActive(false);
            shipUI.gameObject.transform.Find("Sub_Turn").gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Each unit with needsDeployment must have a downward raycast, started 1 unit above it on
    /// deploymentLayer, hit a collider listed in its player's zones. Offline the ray length is 5
    /// and it checks player nb. Online the length is 2, it checks the local Photon player and
    /// ignores nb. Units not needing deployment are ignored, so an empty list returns true.
    /// </summary>
    private bool checkIfPlayerDeploymentOK(int nb) {
        if(PhotonNetwork.offlineMode) {
            foreach(GameObject s in players[nb].units) {
                if(s.GetComponent<ShipProfile>().needsDeployment) {
                    RaycastHit hitInfo = new RaycastHit();
                    bool hit = Physics.Raycast(s.transform.position + Vector3.up, Vector3.up * -1, out hitInfo, 5, deploymentLayer);
                    List<GameObject> deploymentZ = (nb == 0) ? mission.player1DeploymentZones : mission.player2DeploymentZones;
                    // A miss, or a hit on some other deploymentLayer collider such as the
                    // opponent's zone, fails at the first such unit.
                    if(!(hit && (deploymentZ.Contains(hitInfo.collider.gameObject)))) {
                        return false;                    
                    } 
                }
            }
            return true;
        } else {
            // The zone list is chosen by the local player's index in players: index 0 uses player
            // 1's zones and any other index uses player 2's.
            GCPlayer player = getPlayerByPhoton();
            int pIndex = players.IndexOf(player);
            List<GameObject> deploymentZ = (pIndex == 0) ? mission.player1DeploymentZones : mission.player2DeploymentZones;

            foreach(GameObject s in player.units) {
                if(s.GetComponent<ShipProfile>().needsDeployment) {
                    RaycastHit hitInfo = new RaycastHit();
                    bool hit = Physics.Raycast(s.transform.position + Vector3.up, Vector3.up * -1, out hitInfo, 2, deploymentLayer);
                    if(!(hit && (deploymentZ.Contains(hitInfo.collider.gameObject)))) {
                        return false;                    
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Whole-board variant of the zone check. Offline, it checks both players' units, and player 2
    /// is skipped entirely in examen mode. Online, it behaves like checkIfPlayerDeploymentOK and
    /// checks only the local player.
    /// </summary>
    private bool checkIfDeploymentOK() {
        if(PhotonNetwork.offlineMode) {
            // Destroyed units compare equal to null in Unity; RemoveAll deletes them from the
            // players' lists themselves, not just from this check, before GetComponent is called
            // on each entry.
            players[0].units.RemoveAll(s => s == null);
            players[1].units.RemoveAll(s => s == null);
            foreach(GameObject s in players[0].units) {
                if(s.GetComponent<ShipProfile>().needsDeployment) {
                    RaycastHit hitInfo = new RaycastHit();
                    bool hit = Physics.Raycast(s.transform.position + Vector3.up, Vector3.up * -1, out hitInfo, 5, deploymentLayer);
                    if(!(hit && (mission.player1DeploymentZones.Contains(hitInfo.collider.gameObject)))) {
                        return false;                    
                    }
                }
            }
            foreach(GameObject s in players[1].units) {
                if(s.GetComponent<ShipProfile>().needsDeployment && mode.gameModeVar != gameMode.EGameMode.examen) {
                    RaycastHit hitInfo = new RaycastHit();
                    bool hit = Physics.Raycast(s.transform.position + Vector3.up, Vector3.up * -1, out hitInfo, 5, deploymentLayer);
                    if(!(hit && (mission.player2DeploymentZones.Contains(hitInfo.collider.gameObject)))) { 
                        return false;                    
                    }
                }
            }
            return true;
        } else {
            GCPlayer player = getPlayerByPhoton();
            int pIndex = players.IndexOf(player);
            List<GameObject> deploymentZ = (pIndex == 0) ? mission.player1DeploymentZones : mission.player2DeploymentZones;

            foreach(GameObject s in player.units) {
                if(s.GetComponent<ShipProfile>().needsDeployment) {
                    RaycastHit hitInfo = new RaycastHit();
                    bool hit = Physics.Raycast(s.transform.position + Vector3.up, Vector3.up * -1, out hitInfo, 2, deploymentLayer);
                    if(!(hit && (deploymentZ.Contains(hitInfo.collider.gameObject)))) {
                        return false;                    
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Recentres the camera on the current unit only while input is allowed.
    /// </summary>
    public void focusCamera() {
        if(currentUnit != null && CanAct) updateCamPosition(currentUnit.transform.position);
    }

    public void displayCardUI() {
        displayCardUI(false);
    }
    /// <summary>
    /// Toggles the ship card. Closing restores the "selectedShip" and "squadronMode" visibility
    /// saved at opening and clears shipDetailled. Opening picks a ship when none is set, in this
    /// order: the targeted ship in phase 1, the current ship, the ship being deployed or
    /// originalP1's first unit during deployment, and finally currentPlayer's first unit.
    /// </summary>
    public void displayCardUI(bool force) {
        if(cardDisplayed) {
            cardDisplayed = false;
            shipDetailled = null;
            uiManager.transform.Find("Turn").gameObject.SetActive(true);
            uiManager.transform.Find("squadronMode").gameObject.SetActive(card_escadron);
            uiManager.transform.Find("selectedShip").gameObject.SetActive(card_selected);
            shipUI.transform.Find("LowBar").gameObject.SetActive(true);
            shipUI.transform.Find("Codex").gameObject.SetActive(true);
            shipUI.transform.Find("HelpSkull").gameObject.SetActive(true);
            shipUI.transform.Find("ShipCard").GetComponent<battleCardUI>().closeCardUI();
            uiManager.transform.Find("Buttons").Find("Focus").gameObject.SetActive(true);
            uiManager.transform.Find("Buttons").Find("FocusClose").gameObject.SetActive(false);
        } else {
            if(shipDetailled == null) {
                if(turnPhase == 1 && targettedShip != null && targettedShip.CompareTag("ship"))
                    shipDetailled = targettedShip;
                else if(currentUnit != null && currentUnit.CompareTag("ship"))
                    shipDetailled = currentUnit;
                else if(turnPhase == 666) {
                    if(deployingShip != null) shipDetailled = deployingShip;
                    else shipDetailled = originalP1.units[0];
                } else shipDetailled = currentPlayer.units[0];
            }    
            cardDisplayed = true;
            uiManager.transform.Find("Turn").gameObject.SetActive(false);
            shipUI.transform.Find("LowBar").gameObject.SetActive(false);
            shipUI.transform.Find("Codex").gameObject.SetActive(false);
            shipUI.transform.Find("HelpSkull").gameObject.SetActive(false);
            // Both flags are read before the two labels are hidden; reading them afterwards would
            // always save false and the labels would never come back on close.
            card_selected = uiManager.transform.Find("selectedShip").gameObject.activeSelf;
            card_escadron = uiManager.transform.Find("squadronMode").gameObject.activeSelf;
            uiManager.transform.Find("selectedShip").gameObject.SetActive(false);
            uiManager.transform.Find("squadronMode").gameObject.SetActive(false);
            shipUI.transform.Find("ShipCard").GetComponent<battleCardUI>().openCardUI(shipDetailled.GetComponent<ShipProfile>());
            uiManager.transform.Find("Buttons").Find("Focus").gameObject.SetActive(false);
            uiManager.transform.Find("Buttons").Find("FocusClose").gameObject.SetActive(true);
        }        
    }

    /// <summary>
    /// Returns currentPlayer's next unit after currentUnit, wrapping to the start and skipping
    /// units whose actionTaken is set. Example: with 3 units and currentUnit at index 2, where unit
    /// 0 has acted and unit 1 has not, index 0 is skipped and unit 1 is returned. Reaching
    /// currentUnit again during the skip returns null.
    /// </summary>
    public GameObject nextUnit() {
        if(currentUnit && currentPlayer.units.Count > 0 && currentPlayer.units.Contains(currentUnit)) {
            int cIndex = currentPlayer.units.IndexOf(currentUnit);
            cIndex = (cIndex >= currentPlayer.units.Count-1) ? 0 : cIndex+1;
            while(currentPlayer.units[cIndex].GetComponent<CurrentState>().actionTaken == true) {
            cIndex = (cIndex >= currentPlayer.units.Count-1) ? 0 : cIndex+1;
                if(currentPlayer.units[cIndex] == currentUnit)
                    return null;
            }
            return currentPlayer.units[cIndex];

        } else if(currentPlayer.units.Count > 0) {
            int cIndex = 0;
            // Without a usable currentUnit the scan starts at index 0, returns null once it wraps
            // back to 0, and stops at a null entry, returning that entry.
            while(currentPlayer.units.Count > 0 && currentPlayer.units[cIndex] != null && currentPlayer.units[cIndex].GetComponent<CurrentState>().actionTaken == true) {
                cIndex = (cIndex >= currentPlayer.units.Count-1) ? 0 : cIndex+1;
                if(cIndex == 0)
                    return null;
            }
            return currentPlayer.units[cIndex];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Ignores the press while a dialogue is showing, in phases 3, 5 and 6, and, outside
    /// deployment, when input is blocked or the current player is not human. During deployment it
    /// picks the next ship to place; otherwise an open card pages to the next ship, or the next
    /// unit is selected.
    /// </summary>
    public void nextButton() {
        if(dialogueUI.dialogueDisplaying || (!CanAct && turnPhase != 666) || turnPhase == 3 || turnPhase == 5 || turnPhase == 6 || (turnPhase != 666 && !currentPlayer.human))
            return;

        if(turnPhase == 666) {
            selectNextDeploy();
            currentSquadronDeployed = null;
        }
        else {
            if(cardDisplayed)
                shipUI.transform.Find("ShipCard").GetComponent<battleCardUI>().switchToNextShip();            
            else 
                selectNextShip();
        }
    }
    /// <summary>
    /// Zeroes the helm's rotation speed, then moves deployingShip to its owner's next unit with
    /// needsDeployment, wrapping around; if the loop comes back to the same ship it stays selected.
    /// </summary>
    void selectNextDeploy() {
        if(deployingShip != null) {
            if(helmUI.singleton != null) helmUI.singleton.rotationSpeed = 0;

            GCPlayer player = deployingShip.GetComponent<ShipProfile>().owner;
            int cIndex = player.units.IndexOf(deployingShip);
            cIndex = (cIndex >= player.units.Count-1) ? 0 : cIndex+1;
            while(!player.units[cIndex].GetComponent<ShipProfile>().needsDeployment) {
            cIndex = (cIndex >= player.units.Count-1) ? 0 : cIndex+1;
                if(player.units[cIndex] == deployingShip)
                    break;
            }
            deployingShip = player.units[cIndex];
            deployUI.transform.position = deployingShip.transform.position;
        }  else {
            // With no ship selected, originalP1 is served before originalP2. If no unit needs
            // deployment, the scan wraps to index 0 and selects that unit anyway.
            if(originalP1.deploymentDone == false && originalP1.units.Count > 0) {
                int cIndex = 0;
                while(!originalP1.units[cIndex].GetComponent<ShipProfile>().needsDeployment) {
                    cIndex = (cIndex >= originalP1.units.Count-1) ? 0 : cIndex+1;
                    if(cIndex == 0)
                        break;
                }
                deployingShip = originalP1.units[cIndex];
            } else if(originalP2.deploymentDone == false && originalP2.units.Count > 0) {
                int cIndex = 0;
                while(!originalP2.units[cIndex].GetComponent<ShipProfile>().needsDeployment) {
                    cIndex = (cIndex >= originalP2.units.Count-1) ? 0 : cIndex+1;
                    if(cIndex == 0)
                        break;
                }
                deployingShip = originalP2.units[cIndex];
            }

            // The deploy controls and helm are only shown when a ship was found, so both players
            // being done leaves the UI as it is.
            if(deployingShip != null) {
                deployUI.transform.position = deployingShip.transform.position;
                deployUI.SetActive(true);
                shipUI.showHelm(true);
            }
        }
    }
    /// <summary>
    /// A positive selectTimer drops the request; nothing queues it for later.
    /// </summary>
    public void selectNextShip() {
        if(selectTimer > 0) return;
        else selectNextShipResult();
    }
    /// <summary>
    /// Blocks input through CanAct. When selectTimer is positive it subtracts one frame's deltaTime
    /// and waits one frame, then zeroes the timer, selects the next ship and re-enables input.
    /// </summary>
    IEnumerator selectNextShipTimer() {
        CanAct = false;
        if(selectTimer > 0) {
            selectTimer -= Time.deltaTime;
            yield return null;
        }
        selectTimer = 0.0f;
        selectNextShipResult();
        CanAct = true;
    }
}
