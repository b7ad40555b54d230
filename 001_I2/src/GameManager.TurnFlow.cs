/*
 * Advances a turn-based battle through numbered phases, players and turns, and keeps networked
 * clients in step through Photon RPCs. PlayerUpdate runs the phase's per-frame logic and checks
 * whether the current phase is finished; when it is, nextPhase clears per-phase unit flags, raises
 * turnPhase and calls initPhase to set up the new phase. When turnPhase passes numberOfPhases it
 * wraps to 0 and nextPlayer picks the next player, calling nextTurn once the last player has
 * played. In phases 2 and 5, players take turns through the setOrdnancePhaseDone and
 * setRepairPhaseDone RPCs, which call nextPlayer without starting a new turn. Work that must
 * happen on one machine only, such as dice rolls, mine fields and blast markers, is limited to the
 * client that owns currentPlayer, or to offline play.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class GameManager : Photon.MonoBehaviour
{
	#region Update
	/// <summary>
	/// Routes input to card mode or normal touch handling, then decides whether the current phase
	/// has finished and, if so, advances it locally and tells the other clients to do the same.
	/// </summary>
	void PlayerUpdate(){
        if (cardDisplayed)
            cardModeTouchInput();
        else
            touchInput();

        // Starts as true and each phase branch can clear it. A phase with no branch here, such as
        // phase 6, therefore ends on the first call that reaches it.
        bool phaseEnded = true;
        // check if all ships have done their action
        if (turnPhase == 0 || turnPhase == 1)
        {
            foreach (GameObject go in currentPlayer.units)
            {
                if (go)
                {
                    if (!go.GetComponent<CurrentState>().actionTaken)
                    {
                        phaseEnded = false;
                        break;
                    }
                }
            }
        }
        else if (turnPhase == 2)
        {
            // Pending mine fields keep the ordnance phase open. ordnanceSubPhase only runs once
            // the list is empty. After that, the phase ends only when every player has its
            // ordnancePhaseDone flag set.
            if (mineFieldsToCheck.Count > 0)
                phaseEnded = false;
            if(phaseEnded)
                ordnanceSubPhase();
            foreach (GCPlayer go in this.players)
            {
                if (!go.ordnancePhaseDone)
                {
                    phaseEnded = false;
                    break;
                }
            }
        }
        else if(turnPhase == 3)
        {
            // While a boarding is running, the phase cannot end. Otherwise it ends once every
            // boarding in the list has resolvedThisTurn set, which initPhase clears when phase 3
            // begins.
            if (boardingInProgress)
                phaseEnded = false;
            else
            {
                foreach (GameObject go in this.boardings)
                {
                    if(!go.GetComponent<boarding>().resolvedThisTurn)
                    {
                        phaseEnded = false;
                        break;
                    }
                }
            }
        }
        else if (turnPhase == 4)
        {
            // In examen mode, unless examID is 11 or at least 15, the unit check is skipped.
            // phaseEnded then stays true and the firing phase ends at once.
            if (mode.gameModeVar != gameMode.EGameMode.examen || examID == 11 || examID >= 15)
            {
                foreach (GameObject go in currentPlayer.units)
                {
                    if (go)
                    {
                        if (!go.GetComponent<CurrentState>().actionTaken)
                        {
                            phaseEnded = false;
                            break;
                        }
                    }
                }
            }
        }
        else if (turnPhase == 5)
        {
            // Each frame, repairs the selected unit and then tests whether the current player is
            // finished. The phase still waits until every player has repairPhaseDone set.
            updateRepairPhase();
            repairSubPhase();
            foreach (GCPlayer go in this.players)
            {
                if (!go.repairPhaseDone)
                {
                    phaseEnded = false;
                    break;
                }
            }
        }
        // nextPhase runs here first and then goes to the others through nextPhaseRPC, so every
        // client advances through the same sequence of phase changes.
        if (phaseEnded)
        {
            nextPhase();
            // In offline play there are no other clients, so no RPC is sent.
            if (!PhotonNetwork.offlineMode)
                gameObject.GetPhotonView().RPC("nextPhaseRPC", PhotonTargets.Others);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Marks the current player's ordnance phase as done once every wave it owns has acted. It
    /// returns early while any wave still has to act.
    /// </summary>
    void ordnanceSubPhase()
    {
        foreach (GameObject go in currentPlayer.ordnanceWaves)
        {
            // Destroyed waves leave null entries behind; these are skipped so they cannot hold the
            // phase open.
            if (go == null)
                continue;
            if (!go.GetComponent<OrdnanceWave>().actionTaken)
                return;
        }
        // Only the owning client sends the RPC, and it goes to All, including this client. canAct
        // is cleared first to block input until setOrdnancePhaseDone moves play to the next
        // player.
        if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
        {
            canAct = false;
            gameObject.GetPhotonView().RPC("setOrdnancePhaseDone", PhotonTargets.All, currentPlayer.gameObject.GetPhotonView().viewID);
        }
    }

    /// <summary>
    /// Works like ordnanceSubPhase for repairs: it returns while any living unit has not acted,
    /// then sends setRepairPhaseDone once from the owning client.
    /// </summary>
    void repairSubPhase()
    {
        foreach (GameObject go in currentPlayer.units)
        {
            if (go)
            {
                if (!go.GetComponent<CurrentState>().actionTaken)
                {
                    return;
                }
            }
        }
        if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
        {
            canAct = false;
            gameObject.GetPhotonView().RPC("setRepairPhaseDone", PhotonTargets.All, currentPlayer.gameObject.GetPhotonView().viewID);
        }
    }

    /// <summary>
    /// Handles one unit per pass. With nothing selected it tries selectNextShip; if nothing is
    /// selected after that, this pass does nothing.
    /// </summary>
    void updateRepairPhase()
    {
        if (currentUnit == null)
            selectNextShip();
        if (currentUnit != null)
        {
            // The repairing flag stops the repairDamage RPC from being sent again on every frame
            // while one repair is under way.
            if (!repairing)
            {
                if (currentUnit.GetComponent<ShipProfile>().repairableCritDamage().Count > 0)
                {
                    repairing = true;
                    // The repair count is capped by the number of repairable critical damages. For
                    // example, damageControl returning 3 for a unit with 2 repairable crits gives
                    // 2.
                    int livesToRepair = Mathf.Min(damageControl(currentUnit), currentUnit.GetComponent<ShipProfile>().repairableCritDamage().Count);
                    gameObject.GetPhotonView().RPC("repairDamage", PhotonTargets.All, currentUnit.GetPhotonView().viewID, livesToRepair);
                }
                else
                {
                    // A unit with nothing to repair is marked as done on every client and then
                    // deselected, so the next pass selects another unit.
                    gameObject.GetPhotonView().RPC("shipActionTaken", PhotonTargets.All, currentUnit.GetPhotonView().viewID);

                    UnselectShip();
                }
            }
        }
    }

    [PunRPC]
    void nextPhaseRPC()
    {
        nextPhase();
    }


    /// <summary>
    /// Clears per-phase state on every living unit of every player, applies end-of-phase rules for
    /// the phase being left (its index is checked before the increment), then moves on and runs
    /// initPhase.
    /// </summary>
    public void nextPhase()
    {
        DiceUI.singleton.fadeAllDice(false);
        shipUI.hideAllSubs();
        foreach (GCPlayer player in this.players)
        {
            foreach (GameObject go in player.units)
            {
                if (go)
                {
                    //ready for action
                    go.GetComponent<CurrentState>().actionTaken = false;
                    go.GetComponent<CurrentState>().setAvailable(true);
                    go.GetComponent<CurrentState>().failedBraceAgainst = null;
                    go.GetComponent<CurrentState>().turretShooted = 0;
                    go.GetComponent<CurrentState>().provokedUncancellableEvent = false;
                    // allAheadDistance goes back to 0 at every phase change, so it only ever
                    // counts distance within a single phase.
                    go.GetComponent<ShipProfile>().allAheadDistance = 0;
                    // Runs only when leaving the phase at index phasesNames.Count - 1. Here the
                    // list of ordnance each unit has already met is cleared.
                    if (turnPhase == phasesNames.Count - 1)
                    {
                        go.GetComponent<CurrentState>().ordnanceAlreadyEncountered.Clear();
                        if (player == currentPlayer)
                        {
                            // Brace for impact is removed in two steps for the current player's
                            // units. For example, the first end of turn with removeBraced false
                            // only sets it to true; the next end of turn then sets the order to
                            // none.
                            if (go.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact)
                            {
                                if (go.GetComponent<ShipProfile>().removeBraced)
                                {
                                    go.GetComponent<ShipProfile>().currentOrder = GameManager.orders.none;
                                }
                                else
                                {
                                    go.GetComponent<ShipProfile>().removeBraced = true;
                                }
                            }
                        }
                    }
                    go.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
                }
            }
            // When leaving the ordnance phase, each player's ordnance and repair flags are
            // cleared, orders are allowed again and all waves are reset before phase 3.
            if (turnPhase == 2)
            {
                player.canGiveOrder = true;
                player.ordnancePhaseDone = false;
                player.repairPhaseDone = false;
                foreach(GameObject go in player.ordnanceWaves)
                {
                    if(go)
                        go.GetComponent<OrdnanceWave>().resetOrdnances();
                }
                SFXManager.singleton.source.pitch = 1;
                
            }
        }
        
        // Mine fields owned by the current player are gathered on the owning client when leaving
        // movement. PlayerUpdate then holds phase 2 open until the list is empty.
        if (turnPhase == 1)
        {
            if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
            {
                mineFieldsToCheck.Clear();
                mineFieldsToCheck.AddRange(GameObject.FindGameObjectsWithTag("celestial"));
                mineFieldsToCheck.RemoveAll(cel => cel.GetComponent<celestian>().celestianType != celestian.EcelestianType.mineField || cel.GetComponent<celestian>().owner != currentPlayer);
                if (mineFieldsToCheck.Count > 0)
                    processMineFields();
            }
            
        }
        if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
        {
            UnselectShip();
        }
        removeAllReticules();
        // A wrap back to 0 sets turnPhase before nextPlayer is called, so nextPlayer sees phase 0.
        // That allows the victory check and lets nextTurn run after the last player.
        turnPhase++;
        if (turnPhase >= numberOfPhases)
        {
            //fin de tour
            turnPhase = 0;
            nextPlayer();
        }
        // initPhase runs after any change of player, so it sets up the phase for the player who
        // now acts.
        initPhase();


    }

    //set des elements du tour par tour
    void initPhase(bool save = true)
    {
        // Sets up the phase in turnPhase for currentPlayer. It saves the battle in campaign,
        // skirmish, hotseat battle and challenge modes, unless save is false or the battle has
        // ended.
        if (save && !battleEnded)
        {
            if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.skirmish || mode.gameModeVar == gameMode.EGameMode.hotseatbattle || mode.gameModeVar == gameMode.EGameMode.challenge)
                saveBattleData();

        }


        uiManager.switchToTargetButtons(false);
        //phase 0
        if (turnPhase == 0)
        {
            // The first unit's faction decides the ambient sound: it plays for non-tyranid players
            // and stops for tyranids or for a player with no units.
            if (currentPlayer.units.Count > 0 && currentPlayer.units[0].GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids)
                GameObject.Find("AmbianceSpatiale").GetComponent<AudioSource>().Play();
            else
                GameObject.Find("AmbianceSpatiale").GetComponent<AudioSource>().Stop();
            //musiques
            if ((mode.gameModeVar == gameMode.EGameMode.hotseatbattle || mode.gameModeVar == gameMode.EGameMode.networkbattle || mode.gameModeVar == gameMode.EGameMode.skirmish || mode.gameModeVar == gameMode.EGameMode.hotseatbattle) && GameObject.Find("musicHolder"))
            {
                // Tyranids get the third track. Other players get one of the first two, because
                // Random.Range with int bounds excludes the upper bound and returns 0 or 1.
                if(currentPlayer.units.Count > 0 && currentPlayer.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                    musicChanger.singleton.switchToMusic(GameObject.Find("musicHolder").GetComponent<musicHolder>().musics[2]);
                else
                    musicChanger.singleton.switchToMusic(GameObject.Find("musicHolder").GetComponent<musicHolder>().musics[UnityEngine.Random.Range(0, 2)]);
            }
            else
                musicChanger.singleton.switchToMusic(currentPlayer == originalP1 ? 0 : 1);
            //distance de mouvement des joueurs
            turnDistance = 0;
            turnDistanceBis = 0;


            //RESET UNITS
            foreach (GameObject go in currentPlayer.units)
            {
                //set distance parcourue
                if (go)//if not destructed
                {
                    // Per-turn movement state goes back to zero for the current player's units.
                    // The skip test further down reads as (no speed and not a hulk) or boarding,
                    // so a boarding unit is always skipped.
                    go.GetComponent<CurrentState>().movedThisTurn = 0;
                    go.GetComponent<CurrentState>().hasTurned = false;
                    go.GetComponent<CurrentState>().hasTurnedBis = false;
                    // Squadron instinctive-behaviour flags are cleared so that they are worked out
                    // again this turn.
                    if (go.GetComponent<ShipProfile>().squadron != null)
                    {
                        go.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveDone = false;
                        go.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().instinctiveCalculated = false;
                    }
                    //skip ships without speed or boarding
                    if (go.GetComponent<ShipProfile>().Speed <= 0 && !go.GetComponent<ShipProfile>().isHulk || go.GetComponent<CurrentState>().boarding)
                    {
                        //skip square units too
                        go.GetComponent<CurrentState>().actionTaken = true;

                        // Defenses stay selectable. Ships with a lost orbit drift toward their
                        // orbit body by 1d6 on the owning client, which syncs the move.
                        if(go.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
                            go.GetComponent<CurrentState>().setAvailable(false);
                        else if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                        {
                            if (go.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.orbitLost) || go.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.orbitLostBis))
                            {
                                int distance = Dice.cumulatedDices(6, 1);
                                go.transform.LookAt(go.GetComponent<ShipProfile>().orbitAround.transform.position);
                                StartCoroutine(MoveObjectWithSync(distance, go));
                            }
                        }
                    }
                }
            }
            // Records the player who opens the turn. In phase 2, nextPlayer uses it to avoid
            // processing this player's mine fields again, since nextPhase already gathered them
            // when phase 1 ended.
            originalTurnPlayer = currentPlayer;
        }


       //phase de mouvement
        else if (turnPhase == 1)
        {
            
            foreach (GameObject go in currentPlayer.units)
            {
                if (go)
                {
                    // Boarding units, hulks and units cut off from their squadron get no movement:
                    // their weapons are passed to SetShottWeapons and they are marked as acted and
                    // unavailable.
                    if (go.GetComponent<CurrentState>().boarding || go.GetComponent<ShipProfile>().isHulk || (go.GetComponent<ShipProfile>().squadron != null && go.GetComponent<ShipProfile>().outOfSquadron))
                    {
                        SetShottWeapons(go.GetComponent<ShipProfile>());
                        go.GetComponent<CurrentState>().actionTaken = true;
                        go.GetComponent<CurrentState>().setAvailable(false);
                    }
                    // Puts back the model offset that a BoxAvoider moved, and points the compass
                    // line at the model's height (its z is minus the model's local y).
                    if (go.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>() && go.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>().avoid)
                    {
                        go.transform.Find("modele3D").gameObject.transform.localPosition = go.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>().originalPos;
                        go.transform.Find("Compass").GetComponent<GCLineRenderer>().points[1] = new Vector3(0,0,go.transform.Find("modele3D").localPosition.y * -1);
                    }
                }
            }
            // Tyranid players are recognised by their first unit, which must not be null.
            if (currentPlayer.units.Count > 0 && currentPlayer.units[0] && currentPlayer.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
            {
                calculateNearVanguards();
            }
        }

        //phase des torpilles & miissiles
        else if (turnPhase == 2)
        {
            // Puts ordnance models moved by a BoxAvoider back in place. Each wave's ordnance list
            // is read without null checks.
            foreach (GameObject go in currentPlayer.ordnanceWaves)
            {
                foreach (GameObject torpilleOrMissile in go.GetComponent<OrdnanceWave>().ordnances)
                {
                    if (torpilleOrMissile.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>() && torpilleOrMissile.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>().avoid)
                    {
                        torpilleOrMissile.transform.Find("modele3D").gameObject.transform.localPosition = torpilleOrMissile.transform.Find("modele3D").gameObject.GetComponent<BoxAvoider>().originalPos;
                    }
                }
            }
        }
        //phase boarding
        else if (turnPhase == 3)
        {
            // Clears the boarding state so PlayerUpdate waits for every boarding to resolve again;
            // only the owning client starts the first one.
            boardingInProgress = false;
            foreach(GameObject go in boardings)
            {
                go.GetComponent<boarding>().resolvedThisTurn = false;
            }
            if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
            {
                checkNextBoarding();
            }
        }
        // tirs
        else if (turnPhase == 4)
        {
            shipsAbleToTeleport();
        }
        // reparation
        else if(turnPhase == 5)
        {
            // At the start of repairs, each of the current player's units has sepulchreOrder
            // removed from its critical damages if present.
            foreach(GameObject go in currentPlayer.units)
            {
                if (go.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
                    go.GetComponent<ShipProfile>().criticalDamages.Remove(criticalDamage.sepulchreOrder);
            }
        }
        else if (turnPhase == 6)
        {
            // Blast markers tick down once per turn on the owning client. For example, a marker at
            // 1 drops to 0 and is removed, unless checkShipInContact reports a ship touching it.
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                blastMarkers.Clear();
                List<GameObject> nearBlasts = new List<GameObject>();
                nearBlasts.AddRange(GameObject.FindGameObjectsWithTag("blast"));
                foreach(GameObject blast in nearBlasts)
                {
                    blast.GetComponent<BlastCountDown>().countDown--;
                    if(blast.GetComponent<BlastCountDown>().countDown <= 0)
                    {
                        if (!checkShipInContact(blast))
                        {
                            blastMarkers.Add(blast);
                        }
                    }
                }
                // Iterates backward over the collected markers, so if removeBlastMarker takes
                // entries out of blastMarkers, the indices still to be visited stay valid.
                for(int i = blastMarkers.Count - 1; i >= 0; i--)
                {
                    removeBlastMarker(blastMarkers[i]);
                }
            }

        }
        //UI
        if (maxTurns <= 0 || turn <= maxTurns)
            uiManager.setTurnPhase();
        // Reinforcements arrive only at phase 0 (ships) and phase 2 (ordnance), and only for the
        // player who is current when the phase starts; a non-human player counts as the tyranid
        // side.
        if (turnPhase == 0 || turnPhase == 2)
        {
            checkReinforcements(!currentPlayer.human);
            
        }
        // Scripted events are checked only once loading has finished.
        if(eventsManager != null && endedLoading)
                checkEventForTurnPhase();

        // The AI is started once per phase here; during phase 2, nextPlayer starts it again
        // whenever an AI player takes over.
        if (!currentPlayer.human)
        {
            GetComponent<I_ArtificialIntelligence>().CustomUpdate();
        }

        // The examen_12 scene skips movement entirely: it moves on to the next phase and returns
        // before any further setup.
        if(mode.gameModeVar == gameMode.EGameMode.examen && turnPhase == 1)
        {
            if (SceneManager.GetActiveScene().name == "examen_12")
            {
                nextPhase();
                return;
            }
        }
        if(mode.gameModeVar == gameMode.EGameMode.examen && currentPlayer.human)
        {
            // For human examen players this is true whenever the phase is not 2, or the turn is 1.
            // The camera moves to the first unit or wave and the method returns without setting
            // CanAct. For example, turn 3 in phase 2 falls through to normal play.
            if(turnPhase != 2 || (SceneManager.GetActiveScene().name == "examen_00" && turn == 1) || (turn == 1 || (SceneManager.GetActiveScene().name == "examen_00" && turn == 2 && (turnPhase == 0 || turnPhase == 1))))
            {
                if (turnPhase != 2 && currentPlayer.units.Count > 0)
                    updateCamPosition(currentPlayer.units[0].transform.position);
                else if (turnPhase == 2 && currentPlayer.ordnanceWaves.Count > 0)
                    updateCamPosition(currentPlayer.ordnanceWaves[0].transform.position);
                return;
            }
        }
        // Input opens here, after all setup. The early returns above leave it unchanged.
        CanAct = true;
        if (endedLoading)
        {
            // For human players in phases 0 to 4, the owning client selects a unit automatically.
            // Repairs select their own unit in updateRepairPhase.
            if (currentPlayer.human && turnPhase < 5)
            {
                if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
                    selectNextShip();
            }
        }
    }


    /// <summary>
    /// Starts a new turn. Any instant victory is checked first, then the turn number is raised and
    /// the per-turn state of every unit of every player is reset.
    /// </summary>
    public void nextTurn()
    {
        //check victoires instantanees VBDO
        updateDominationObjectives();
        GCPlayer victor = checkInstantVictory();
        if (victor != null)
        {
            // In this branch, the result of checkVictoryLastTurn is not used; the battle ends with
            // the instant victor.
            checkVictoryLastTurn();
            endBattle(victor);
            return;
        }

        // Once there is a turn limit (maxTurns above 0), going past it ends the battle. For
        // example, with maxTurns 5, turn becomes 6 and checkVictoryLastTurn picks the victor.
        turn++;
        turnPhase = 0;
        if(maxTurns > 0)
        {
            if(turn > maxTurns)
            {
                victor = checkVictoryLastTurn();
                endBattle(victor);
                return;
            }
        }
        // On turn 3 of the MS_7 scene, ships held in shipsToNoOne pass to currentPlayer. When
        // reached through nextPlayer, that is players[0]. The ships are then recoloured and the
        // list is emptied.
        if(turn == 3)
        {
            if(SceneManager.GetActiveScene().name == "MS_7")
            {
                foreach(GameObject go in shipsToNoOne)
                {
                    go.GetComponent<ShipProfile>().owner = currentPlayer;
                    currentPlayer.units.Add(go);
                    go.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = blueColor;
                    go.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
                    updateRecuperationObjective(go);
                }
                shipsToNoOne.Clear();
            }
        }
        // Every order except brace for impact is cleared here. Brace is instead removed in
        // nextPhase through removeBraced, so it can last beyond one turn.
        foreach (GCPlayer player in this.players)
        {
            foreach (GameObject go in player.units)
            {
                if (go)
                {
                    //order & morale
                    if (go.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact)
                    {
                    }
                    else
                    {
                        go.GetComponent<ShipProfile>().currentOrder = GameManager.orders.none;
                    }

                    if (go.GetComponent<ShipProfile>().squadron != null)
                        go.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = false;
                    //ready for action
                    go.GetComponent<CurrentState>().actionTaken = false;
                    go.GetComponent<CurrentState>().setAvailable(true);
                    go.GetComponent<CurrentState>().startedFire = false;
                    go.GetComponent<CurrentState>().shootAnywhere = true;
                    go.GetComponent<CurrentState>().moraleForTargetsDone = false;
                    go.GetComponent<CurrentState>().hasTurned = false;
                    go.GetComponent<CurrentState>().triedToRam = false;
                    go.GetComponent<CurrentState>().failedDisengage = false;
                    go.GetComponent<CurrentState>().instinctiveBehaviourBypassed = false;
                    go.GetComponent<CurrentState>().teleported = false;
                    go.GetComponent<CurrentState>().canUseSynapticControl = true;
                    go.GetComponent<CurrentState>().ramEncountered.Clear();
                    go.GetComponent<ShipProfile>().goneThroughBlastMarker = false;
                    go.GetComponent<ShipProfile>().encounteredAsteroids.Clear();
                    resetWeapons(go.GetComponent<ShipProfile>());
                    go.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
                }
            }
        }
        uiManager.setTurnPhase();
    }

    /// <summary>
    /// Passes play to the next player in list order, wrapping to the first.
    /// </summary>
    public void nextPlayer()
    {
        int index = players.IndexOf(currentPlayer);
        index++;
        // Instant victory is not checked while players take turns inside the ordnance or repair
        // phase.
        if (turnPhase != 2 && turnPhase != 5)
        {
            GCPlayer victor = checkInstantVictory();
            if (victor != null)
            {
                checkVictoryLastTurn();
                endBattle(victor);
                return;
            }
        }
        if (index < players.Count)
        {
            currentPlayer = players[index];
        }
        else
        {
            // Wrapping past the last player starts a new turn, except in phases 2 and 5, where
            // wrapping only gives the first player control again.
            currentPlayer = players[0];
            if (turnPhase != 2 && turnPhase != 5)
            {
                nextTurn();
            }
        }

        // radiationMalus is reset from turn 2 onward at phase 0, on the owning client.
        if (turn > 1 && turnPhase == 0)
        {
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                radiationMalus = 0;
            }
        }

        //ordnance phase diceRoll for mines
        if (turnPhase == 2 && currentPlayer != originalTurnPlayer)
        {
            // Each player after the one who opened the turn has its own mine fields gathered as it
            // takes over the ordnance phase. The change banner is shown only if that player has
            // waves.
            mineFieldsToCheck.Clear();
            mineFieldsToCheck.AddRange(GameObject.FindGameObjectsWithTag("celestial"));
            mineFieldsToCheck.RemoveAll(cel => cel.GetComponent<celestian>().celestianType != celestian.EcelestianType.mineField || cel.GetComponent<celestian>().owner != currentPlayer);
            if (mineFieldsToCheck.Count > 0)
                processMineFields();
            if (currentPlayer.ordnanceWaves.Count > 0)
                showTurnChange();
        }

        //turno change
        if (turnPhase == 0)
            showTurnChange();

        // IA reactor
        if (turnPhase == 2 && !currentPlayer.human)
        {
            // initPhase runs only once for the whole ordnance phase, so an AI player that takes
            // over mid-phase is started here.
            GetComponent<I_ArtificialIntelligence>().CustomUpdate();
        }

        // Input opens for an offline human or for the client that owns the new player; otherwise
        // canAct is left unchanged.
        if((PhotonNetwork.offlineMode && currentPlayer.human) || currentPlayer.externalID == PhotonNetwork.player.ID)
            canAct = true;
    }

    /// <summary>
    /// Shows the turn or ordnance banner. Offline campaign and examen show a localized "your turn"
    /// or "enemy turn", and all other cases show the player's prettyName.
    /// </summary>
    void showTurnChange()
    {
        string displayName;
        if (PhotonNetwork.offlineMode)
        {
            if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen)
            {
                if (currentPlayer.human)
                {
                    displayName = ScriptLocalization.Get("battleUI/yourTurn");
                }
                else
                {
                    displayName = ScriptLocalization.Get("battleUI/ennemyTurn");
                }
            }
            else{
                displayName = currentPlayer.prettyName;
            }
        }
        else
            displayName = currentPlayer.prettyName;
        chgtPhase.singleton.gameObject.SetActive(true);
        // The title is the localized Ordnance word in phase 2 and otherwise the localized Turn
        // word plus the number. On turn 4 that reads as the Turn word followed by " 4".
        chgtPhase.singleton.display(turnPhase == 2 ? ScriptLocalization.UI.Ordnance : ScriptLocalization.UI.Turn + " " + turn.ToString(), displayName);
    }

    [PunRPC]
    void shipActionTaken(int shipViewId)
    {
        // Finds the ship through its PhotonView id and marks it as having acted, so the same unit
        // is treated as done on all clients.
        GameObject go = PhotonView.Find(shipViewId).gameObject;
        go.GetComponent<CurrentState>().actionTaken = true;
    }

    [PunRPC]
    void ordnanceActionTaken(int ordnanceViewId)
    {
        GameObject go = PhotonView.Find(ordnanceViewId).gameObject;
        go.GetComponent<OrdnanceWave>().actionTaken = true;
    }

    [PunRPC]
    void setOrdnancePhaseDone(int playerViewID)
    {
        // Runs on every client: it marks the player as done and passes control on, so all clients
        // follow the same player order during the ordnance phase.
        GCPlayer player = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
        player.ordnancePhaseDone = true;
        nextPlayer();
    }

    [PunRPC]
    void setRepairPhaseDone(int playerViewID)
    {
        GCPlayer player = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
        player.repairPhaseDone = true;
        nextPlayer();
    }

    /// <summary>
    /// Activates the reinforcement groups whose turn matches the current turn and whose side
    /// matches the tyranid flag, handing them to currentPlayer. The first element decides the kind:
    /// ship groups arrive only in phase 0 and wave groups only in phase 2.
    /// </summary>
    bool checkReinforcements(bool tyranid)
    {
        renforts[] allReinforcements = FindObjectsOfType<renforts>();
        bool turned = false;
        foreach (renforts r in allReinforcements)
        {
            if (r.turn == turn && r.forTyranid == tyranid)
            {
                if (r.shipsRenforts[0].GetComponent<ShipProfile>() != null && turnPhase == 0)
                {
                    foreach (GameObject go in r.shipsRenforts)
                    {
                        if (go.GetComponent<ShipProfile>().squadron != null)
                            go.GetComponent<ShipProfile>().squadron.SetActive(true);
                        go.SetActive(true);
                        go.GetComponent<ShipProfile>().owner = currentPlayer;
                        go.GetComponent<ShipProfile>().reinforcement = false;
                        currentPlayer.units.Add(go);
                        // Ship reinforcements are coloured by side: yellow for the tyranid side,
                        // blue otherwise.
                        go.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = tyranid ? yellowColor : blueColor;
                        shipsToReinforcement.Remove(go);
                        if(go.transform.Find("squadronCircle") != null)
                        {
                            go.transform.Find("squadronCircle").gameObject.SetActive(true);
                        }

                    }
                    turned = true;
                }
                else if (r.shipsRenforts[0].GetComponent<OrdnanceWave>() != null && turnPhase == 2)
                {
                    foreach (GameObject go in r.shipsRenforts)
                    {
                        go.SetActive(true);
                        go.GetComponent<OrdnanceWave>().owner = currentPlayer;
                        go.GetComponent<OrdnanceWave>().reinforcement = false;
                        currentPlayer.ordnanceWaves.Add(go);
                        foreach (GameObject torpilleOrMissile in go.GetComponent<OrdnanceWave>().ordnances)
                        {
                            torpilleOrMissile.GetComponent<OrdnanceProfile>().owner = currentPlayer;
                            // Ordnance colour depends on whether the player is human. Torpedo
                            // waves colour the wave's own line, while other waves colour each
                            // ordnance's line.
                            Color newWaveColor = (currentPlayer.human ? blueColor : yellowColor);
                            if (go.GetComponent<OrdnanceWave>().torpedoeWave)
                            {
                                go.GetComponent<GCLineRenderer>().color = newWaveColor;
                            }
                            else
                            {
                                torpilleOrMissile.GetComponent<GCLineRenderer>().color = newWaveColor;
                            }
                        }
                        waveToReinforcement.Remove(go);
                        go.GetComponent<OrdnanceWave>().resetOrdnancesPosition();
                    }
                    turned = true;
                }
            }
        }
        // True when at least one group was activated; the call in initPhase ignores this value.
        return turned;
    }
    #endregion
}
