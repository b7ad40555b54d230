/*
 * Resolves what happens when ordnance in motion meets a ship or another wave: torpedo hits,
 * attack-craft attacks and mine contact. When craft or a mine touches a ship, the client that
 * detects it halts running coroutines and broadcasts a Photon RPC. Every client then runs the same
 * resolution coroutine, with the wave counts copied into the shared stats array. Each resolution
 * may pause for the defending owner's brace decision. Turret and attack dice are rolled only
 * offline or on the current player's client, which then applies damage and restarts the active
 * unit's movement. Every client finally clears OrdnanceColliding and restores canAct.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class GameManager : Photon.MonoBehaviour {

    // The all-powerful game rules manager.

    IEnumerator resolveTorp(GameObject ordnance, GameObject targetShip)
    {
        // Positions are captured before any yield, so damage direction and dice placement use
        // where the wave and the ship stood at the moment of contact, even if they move later.
        Vector3 shipPosition = ordnance.transform.position;
        Vector3 targetPosition = targetShip.transform.position;
        OrdnanceWave ordProfile = ordnance.GetComponent<OrdnanceWave>();


        // Hides ship sub-menus and turns displayReactors off for both units for the whole
        // exchange.
        shipUI.hideAllSubs();
        displayReactors(ordnance, false);
        displayReactors(targetShip, false);
        if (ordnance != null)
        {
            // canAct stays false until the last lines of the coroutine, so player actions are
            // blocked during the whole resolution.
            canAct = false;


            // A brace prompt is possible only when the target has an owner and lacks the
            // sepulchreOrder critical damage. decisionBrace is cleared first so an earlier answer
            // cannot carry over.
            if (targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
            {
                targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;
                // No prompt for a KRAKEN class ship, a ship already on brace orders, a hulk, or a
                // ship that already failed to brace against this same wave. There is no yield
                // before the check below, so in those cases decisionBrace is still false there and
                // no pause follows.
                if (targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && targetShip.GetComponent<CurrentState>().failedBraceAgainst != ordnance && !targetShip.GetComponent<ShipProfile>().isHulk)
                {
                    // hasToTakeDecision is the handshake flag: the loop below spins until
                    // something outside this coroutine clears it.
                    targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;

                    braceShip = targetShip;
                    // The message shows the incoming count from stats[0] and the turret dice the
                    // ship will get. That is its Turret value if turrets are unused (state 0),
                    // already used against torpedoes (state 1), or the ship is tyranid. It is 0
                    // when turrets were spent on attack craft (state 2).
                    string braceMessage = stats[0] + " " + I2.Loc.ScriptLocalization.UI.torpedoesInc + (targetShip.GetComponent<CurrentState>().turretShooted == 0 || targetShip.GetComponent<CurrentState>().turretShooted == 1 || targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? targetShip.GetComponent<ShipProfile>().Turret : 0) + " " + I2.Loc.ScriptLocalization.UI.turretShoot;
                    // Offline, the local player answers. Online, only the owning client gets the
                    // prompt, and every other client shows a waiting panel instead.
                    if (PhotonNetwork.offlineMode)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        uiManager.switchWaiting(true);
                    }

                    // Yields one frame at a time, so a client goes on to the turret phase only
                    // after it sees the flag cleared.
                    while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision == true)
                    {
                        yield return null;
                    }
                    uiManager.switchWaiting(false);
                }

                // The extra 1.6 second pause happens only when bracing was chosen, before the
                // turret phase starts.
                if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace)
                {
                    yield return new WaitForSeconds(1.6f);
                }

            }
            int damage = 0;
            int turretSuccess = 0;
            // Because && binds tighter than ||, turrets fire when the ship has turrets and state
            // is 0, or state is already 1, or the ship is tyranid whatever its state.
            if ((targetShip.GetComponent<ShipProfile>().Turret > 0 && targetShip.GetComponent<CurrentState>().turretShooted == 0 || targetShip.GetComponent<CurrentState>().turretShooted == 1 || targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids))
            {
                // Marks the turrets as used against torpedoes. resolveCraft uses 2 for craft, so a
                // ship that fired at torpedoes can fire at torpedoes again but not at craft,
                // tyranids excepted.
                targetShip.GetComponent<CurrentState>().turretShooted = 1;
                if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[4]);
                }
                else
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[2]);
                }
                //fx
                string fx1;
                if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                {
                    fx1 = "fight_ord_tyranid";
                }
                else fx1 = "fight_ord";

                GameObject tempFX = Instantiate(Resources.Load<GameObject>("explosions/" + fx1));
                // The effect sits one unit above the midpoint between the wave and the target's
                // "modele3D" child, facing from that model toward the wave.
                Vector3 v = ordnance.transform.position - targetShip.transform.Find("modele3D").position;
                tempFX.transform.position = (ordnance.transform.position + targetShip.transform.Find("modele3D").position) / 2 + Vector3.up;
                tempFX.transform.forward = v;

                yield return new WaitForSeconds(1);


                // Only the offline game or the active player's client rolls and removes torpedoes
                // here; other clients skip straight to the pause.
                if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                {
                    // Dice are placed on the camera side of the target, flattened to the ground
                    // plane, baseSize/2 + 2 units out. For example, a target at the origin, a
                    // camera above (10, y, 0) and baseSize 4 give (4, 0, 0).
                    Vector3 basePos = targetPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - targetPosition).normalized * (targetShip.GetComponent<ShipProfile>().baseSize / 2 + 2);
                    if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                    {
                        // Each blast marker touching a tyranid ship degrades one turret die,
                        // capped at its Turret value. For example, Turret 3 with 2 markers rolls 1
                        // die against 4, then 2 dice against 6.
                        int turretDown = Mathf.Min(countBlastMarkersInContact(targetShip), targetShip.GetComponent<ShipProfile>().Turret);

                        turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret - turretDown, 4, true, basePos);
                        if (turretDown > 0)
                        {

                            // The degraded dice are rolled as a separate batch after a one second
                            // pause and a call to fadeAllDice(true); their successes add to the
                            // first batch.
                            yield return new WaitForSeconds(1);
                            DiceUI.singleton.fadeAllDice(true);
                            turretSuccess += Dice.multipleSingleTest(6, turretDown, 6, true, basePos);
                        }
                    }
                    else
                    {
                        // Non-tyranid turrets roll Turret dice against 4. In examen mode, half the
                        // Turret value, rounded down by integer division, is passed as an extra
                        // argument.
                        turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret, 4, false, true, mode.gameModeVar == gameMode.EGameMode.examen ? targetShip.GetComponent<ShipProfile>().Turret / 2 : 0, basePos);
                    }

                    // Successes beyond the wave size are dropped, so the loop never runs more
                    // times than there are torpedoes; for example, 3 successes against 2 torpedoes
                    // remove 2.
                    turretSuccess = Mathf.Min(turretSuccess, ordProfile.ordnances.Count);
                    for (int i = 0; i < turretSuccess; i++)
                    {
                        destroyOneOrdnance(ordProfile.ordnances[0], true);
                    }
                }

            }

            yield return new WaitForSeconds(1);
            DiceUI.singleton.fadeAllDice(false);

            yield return new WaitForSeconds(0.7f);

            // The wave is rechecked because turrets may have emptied it; with no torpedoes left,
            // damage stays 0.
            if (ordProfile != null && ordProfile.ordnances.Count > 0)
            {

                if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                {
                    // Hit dice are placed 6 units from the wave's contact position, toward the
                    // camera.
                    Vector3 basePos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * 6;

                    //recherche du côté touché
                    shipSide ss = sideShot(targetShip, ordnance);

                    // A side reported by sideShot as front uses FrontArmor; every other side uses
                    // Armor.
                    int armor = (ss == shipSide.front) ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor;
                    // One die per surviving torpedo is rolled against that armor, and the success
                    // count is the damage. In examen mode with a human wave owner, half the
                    // torpedo count is passed as an extra argument.
                    damage = Dice.multipleSingleTest(6, ordProfile.ordnances.Count, armor, false, true, mode.gameModeVar == gameMode.EGameMode.examen && ordProfile.owner.human ? ordProfile.ordnances.Count / 2 : 0, basePos);
                }
            }

            yield return new WaitForSeconds(1.5f);
            DiceUI.singleton.fadeAllDice(false);

            // damage is only nonzero on the client that rolled, so damage, stats and removals are
            // applied there alone.
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                if (ordProfile != null && ordProfile.ordnances.Count > 0)
                {
                    // The wave's kind is read from its first torpedo. Boarding torpedoes turn
                    // every hit into hit-and-run attacks. Plain torpedoes deal damage with a
                    // direction from the target toward the contact point. Any other type applies
                    // nothing.
                    switch (ordProfile.ordnances[0].GetComponent<OrdnanceProfile>().type)
                    {
                        case OrdnanceProfile.ordnanceType.boardingTorpedoe:
                            calculateHitAndRun(targetShip, damage);
                            break;
                        case OrdnanceProfile.ordnanceType.torpedoe:
                            calculateDamage(targetShip, damage, false, false, false, false, (shipPosition - targetPosition).normalized);
                            break;
                        default:
                            break;
                    }

                    //stats
                    int playerNum = (ordProfile.owner == originalP1) ? 0 : 1;
                    // Stats slot 0 belongs to originalP1 and slot 1 to any other owner; the local
                    // total is bumped, and the same increment is sent to the other clients.
                    statsData.playersData[playerNum].numberOfTorpedoesTouched += damage;
                    photonView.RPC("RPCShareTorpedoesTouchedStat", PhotonTargets.Others, playerNum, damage);

                    // Each torpedo that hit is spent, so the wave shrinks by the damage count.
                    for (int i = 0; i < damage; i++)
                    {
                        destroyOneOrdnance(ordProfile.ordnances[0], true);
                    }

                }
            }

            yield return new WaitForSeconds(1);
            DiceUI.singleton.fadeAllDice(false);
        }
        // Follow-up movement is started only by the controlling client.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // If the wave itself was the moving unit, it resumes with its unspent speed; for
            // example, speed 30 after moving 12 continues for 18.
            if (currentUnit != null && currentUnit == ordnance)
            {
                StartCoroutine(MoveOrdnance(ordProfile.speed - ordProfile.movedThisTurn));
            }
            else if (currentUnit != null && currentUnit == targetShip)
            {
                // When the struck ship was mid-move, provokedUncancellableEvent is set and the
                // movement UI redrawn before it resumes.
                currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
                shipUI.displayMvt();
                // A hulk resumes for allAheadDistance minus what it already moved, through the
                // human or AI routine depending on the current player.
                if (currentUnit.GetComponent<ShipProfile>().isHulk)
                {
                    if (currentPlayer.human)
                    {
                        StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
                    }
                    else
                    {
                        StartCoroutine(AI_MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
                    }
                }
                else if (currentUnit.GetComponent<ShipProfile>().allAheadDistance > 0 && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron && currentUnit.GetComponent<CurrentState>().movedThisTurn < currentUnit.GetComponent<ShipProfile>().Speed && currentUnit.GetComponent<ShipProfile>().owner.human)
                {
                    // Otherwise a human-owned, non-necron ship with allAheadDistance above zero
                    // and speed left resumes for Speed minus movedThisTurn.
                    StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn));
                }
                else if (!currentUnit.GetComponent<ShipProfile>().owner.human)
                {
                    // An AI-owned ship resumes with the movement value saved by AI_Behaviour.
                    StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
                }
            }
            else if (currentPlayer.human)
            {
                // With neither unit active, a human player moves on to the next ship. An AI player
                // with no current unit has its movement phase flagged over, with selectTimer set
                // to 2.
                selectNextShip();
            }
            else if (currentUnit == null)
            {
                movementOver = true;
                selectTimer = 2;
            }
        }
        //Resetting order state
        OrdnanceColliding = false;
        // These resets run on every client, whether or not the ordnance branch ran.
        shipUI.switchInteractionsMvt(true);
        canAct = true;
    }

    /// <summary>
    /// Chooses the resolution by the touched object's tag. Contact with a ship matters only when
    /// the wave carries assault boats, bombers or thunderhawks.
    /// </summary>
    public void craftCollide(GameObject ordTarget, GameObject wave)
    {

        if (ordTarget == null || wave == null) return;
        if (ordTarget.CompareTag("ship"))
        {
            // A wave with none of those, such as fighters alone, cannot attack a ship, so contact
            // is ignored and actions are re-enabled.
            if (wave.GetComponent<OrdnanceWave>().getAssaults().Count == 0 && wave.GetComponent<OrdnanceWave>().getBombers().Count == 0 && wave.GetComponent<OrdnanceWave>().getThunderhawks().Count == 0)
            {
                canAct = true;
                return;
            }
            // StopAllCoroutines halts every coroutine on this manager, including the one driving
            // the current move. OrdnanceColliding then stays true until the resolution coroutine
            // resets it.
            StopAllCoroutines();
            OrdnanceColliding = true;
            waveCollideWithShip(ordTarget, wave);
        }
        else if (ordTarget.CompareTag("ordnance"))
        {
            // An enemy torpedo wave met by a wave with fighters or thunderhawks is fought as
            // torpedoes against craft, and the method returns immediately.
            if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().owner != wave.GetComponent<OrdnanceWave>().owner && ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                if (wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0)
                {
                    StopAllCoroutines();
                    OrdnanceColliding = true;
                    StartCoroutine(torpedoeWaveCraftWaveCollide(ordTarget.GetComponent<OrdnanceProfile>().wave, wave));
                    return;
                }
            }

            // Otherwise contact becomes a craft-against-craft fight whenever either wave has
            // fighters or thunderhawks; this check looks only at those two kinds.
            if (wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0 || ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0)
            {
                StopAllCoroutines();
                OrdnanceColliding = true;
                StartCoroutine(twoCraftWavesCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
            }
        }
        else
        {
            // Tags other than ship and ordnance just restore canAct.
            canAct = true;
        }

    }

    /// <summary>
    /// Runs on the detecting client. It puts the bomber count in stats[0] and assault boats plus
    /// thunderhawks in stats[1], then broadcasts craftProcess.
    /// </summary>
    void waveCollideWithShip(GameObject ordTarget, GameObject wave)
    {
        OrdnanceWave ordProfile = wave.GetComponent<OrdnanceWave>();

        stats[0] = 0;
        stats[1] = 0;

        // Throttle goes to its midpoint and helm rotation to zero, so the moving ship's controls
        // are neutral during the attack. Either singleton may be absent, hence the null checks.
        if (throttleUI.singleton != null)
            throttleUI.singleton.throttleScrollBar.value = .5f;
        if (helmUI.singleton != null)
            helmUI.singleton.rotationSpeed = 0;

        stats[0] = ordProfile.getBombers().Count;
        stats[1] = ordProfile.getAssaults().Count + ordProfile.getThunderhawks().Count;

        // PhotonTargets.All includes the sender, so resolveCraft starts on every client through
        // this RPC, this one included. View IDs name the same objects on every client.
        photonView.RPC("craftProcess", PhotonTargets.All, wave.GetPhotonView().viewID, ordTarget.GetPhotonView().viewID, stats[0], stats[1]);
    }

    /// <summary>
    /// Receiver side of the craft broadcast: looks up both objects by view id and copies the
    /// sender's counts into stats, so the brace message matches on every client.
    /// </summary>
    [PunRPC]
    void craftProcess(int ordnanceViewID, int targetShipViewID, int stats0, int stats1)
    {
        displayNodes(false);
        GameObject ordnance = PhotonView.Find(ordnanceViewID).gameObject;
        GameObject targetShip = PhotonView.Find(targetShipViewID).gameObject;

        stats[0] = stats0;
        stats[1] = stats1;

        StartCoroutine(resolveCraft(ordnance, targetShip));

    }

    /// <summary>
    /// Follows the same brace, turret and follow-up flow as resolveTorp. Here, turret hits strip
    /// craft in a fixed order, bombers and assault craft then attack, and the whole wave is removed
    /// at the end.
    /// </summary>
    IEnumerator resolveCraft(GameObject ordnance, GameObject targetShip)
    {
        Vector3 shipPosition = ordnance.transform.position;
        Vector3 targetPosition = targetShip.transform.position;

        shipUI.hideAllSubs();
        displayReactors(ordnance, false);
        displayReactors(targetShip, false);
        if (ordnance != null)
        {
            canAct = false;
            if (targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
            {

                targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;
                if (targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && targetShip.GetComponent<CurrentState>().failedBraceAgainst != ordnance && !targetShip.GetComponent<ShipProfile>().isHulk)
                {
                    targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;

                    braceShip = targetShip;

                    // The bomber and assault lines appear only when their counts are above zero.
                    // The turret count uses states 0 or 2 here, mirroring the torpedo message.
                    string braceMessage = I2.Loc.ScriptLocalization.UI.waveInc + "\n" + (stats[0] > 0 ? stats[0] + " " + I2.Loc.ScriptLocalization.UI.bombers + "\n" : string.Empty) + (stats[1] > 0 ? stats[1] + " " + I2.Loc.ScriptLocalization.UI.assaults + "\n" : string.Empty) + (targetShip.GetComponent<CurrentState>().turretShooted == 0 || targetShip.GetComponent<CurrentState>().turretShooted == 2 || targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? targetShip.GetComponent<ShipProfile>().Turret : 0) + " " + I2.Loc.ScriptLocalization.UI.turretShoot;
                    if (PhotonNetwork.offlineMode)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        uiManager.switchWaiting(true);
                    }

                    while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision == true)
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
            OrdnanceWave waveProfile = ordnance.GetComponent<OrdnanceWave>();
            int numberOfFighters = waveProfile.getFighters().Count;
            int standardDamage = 0;
            int hitRunDamage = 0;
            int turretSuccess = 0;
            // Turrets fire when the ship has turrets and state is 0, or state is already 2, or the
            // ship is tyranid. Setting 2 below then blocks non-tyranid turrets against torpedoes
            // on this ship.
            if ((targetShip.GetComponent<ShipProfile>().Turret > 0 && targetShip.GetComponent<CurrentState>().turretShooted == 0 || targetShip.GetComponent<CurrentState>().turretShooted == 2 || targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids))
            {
                targetShip.GetComponent<CurrentState>().turretShooted = 2;
                if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[4]);
                }
                else
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[2]);
                }
                //fx
                string fx1;
                if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                {
                    fx1 = "fight_ord_tyranid";
                }
                else fx1 = "fight_ord";
                GameObject tempFX = Instantiate(Resources.Load<GameObject>("explosions/" + fx1));
                Vector3 v = ordnance.transform.position - targetShip.transform.Find("modele3D").position;
                tempFX.transform.position = (ordnance.transform.position + targetShip.transform.Find("modele3D").position) / 2 + Vector3.up;
                tempFX.transform.forward = v;

                yield return new WaitForSeconds(1);

                if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                {
                    // Dice sit baseSize/2 + 1 from the target toward the camera, one unit closer
                    // than for torpedoes.
                    Vector3 basePos = targetPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - targetPosition).normalized * (targetShip.GetComponent<ShipProfile>().baseSize / 2 + 1);
                    if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
                    {
                        int turretDown = Mathf.Min(countBlastMarkersInContact(targetShip), targetShip.GetComponent<ShipProfile>().Turret);

                        turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret - turretDown, 4, true, basePos);
                        if (turretDown > 0)
                        {

                            yield return new WaitForSeconds(1);
                            DiceUI.singleton.fadeAllDice(true);
                            turretSuccess += Dice.multipleSingleTest(6, turretDown, 6, true, basePos);
                        }
                    }
                    else
                    {
                        // examen mode with examID 7 passes 3 as the extra argument; every other
                        // case passes 0.
                        turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret, 4, false, true, mode.gameModeVar == gameMode.EGameMode.examen && examID == 7 ? 3 : 0, basePos);
                    }

                    // Turret kills go to fighters first, then bombers, then assault boats, and
                    // thunderhawks last, with a half-second pause each. For example, 3 successes
                    // against 1 fighter and 4 bombers remove the fighter and 2 bombers. The loop
                    // ends when kills run out or the wave is empty.
                    int ordToRemove = turretSuccess;
                    while (ordToRemove > 0 && waveProfile.ordnances.Count > 0)
                    {
                        if (waveProfile.getFighters().Count > 0)
                        {
                            ordToRemove--;
                            destroyOneOrdnance(waveProfile.getFighters()[0], true);
                            yield return new WaitForSeconds(0.5f);
                        }
                        else if (waveProfile.getBombers().Count > 0)
                        {
                            ordToRemove--;
                            destroyOneOrdnance(waveProfile.getBombers()[0], true);
                            yield return new WaitForSeconds(0.5f);
                        }
                        else if (waveProfile.getAssaults().Count > 0)
                        {
                            ordToRemove--;
                            destroyOneOrdnance(waveProfile.getAssaults()[0], true);
                            yield return new WaitForSeconds(0.5f);
                        }
                        else if (waveProfile.getThunderhawks().Count > 0)
                        {
                            ordToRemove--;
                            // Thunderhawks are flagged saved before being destroyed, unlike the
                            // other kinds.
                            waveProfile.getThunderhawks()[0].GetComponent<OrdnanceProfile>().saved = true;
                            destroyOneOrdnance(waveProfile.getThunderhawks()[0], true);
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                }

            }

            yield return new WaitForSeconds(1);
            DiceUI.singleton.fadeAllDice(false);

            if (waveProfile != null)
            {
                // One attack sound plays, chosen by priority: thunderhawks, then assault boats
                // (with a tyranid variant), then bombers.
                if (waveProfile.getThunderhawks().Count > 0)
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]);
                    yield return new WaitForSeconds(1);
                }
                else if (waveProfile.getAssaults().Count > 0)
                {
                    if (waveProfile.getAssaults()[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
                    {
                        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[6]);
                        yield return new WaitForSeconds(1);
                    }
                    else
                    {
                        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]);
                        yield return new WaitForSeconds(1);
                    }
                }
                else if (waveProfile.getBombers().Count > 0)
                {
                    SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[5]);
                    yield return new WaitForSeconds(1);
                }
                if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
                {
                    Vector3 basePos = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * 6;

                    // Fighters are recounted after turret losses. Below, each survivor adds one
                    // attack, capped at the bomber count.
                    numberOfFighters = waveProfile.getFighters().Count;
                    List<GameObject> ordnances = waveProfile.getBombers();
                    if (ordnances.Count > 0)
                    {
                        int boostedBonus = 0;
                        // Boosted status is read from the first bomber only. Each bomber makes one
                        // cumulatedDices(6, 1) roll, rerolled once if under 4, and adds the roll
                        // minus Turret, floored at 0. For example, Turret 2 with rolls 5 and 1
                        // (rerolled to 3) gives 3 + 1 = 4, plus 1 fighter, for 5 attacks.
                        if (ordnances[0].GetComponent<OrdnanceProfile>().bombersBoosted)
                        {
                            boostedBonus = 0;
                            for (int i = 0; i < ordnances.Count; i++)
                            {
                                int toHitRoll = Dice.cumulatedDices(6, 1, false, basePos);
                                if (toHitRoll < 4)
                                {
                                    toHitRoll = Dice.cumulatedDices(6, 1, false, basePos);
                                }

                                boostedBonus += Mathf.Max(0, toHitRoll + targetShip.GetComponent<ShipProfile>().Turret * -1);
                            }
                            boostedBonus += Mathf.Min(numberOfFighters, ordnances.Count);
                        }
                        else
                        {
                            // Unboosted bombers use a single cumulatedDices call over all bombers
                            // with minus Turret passed in, plus the same fighter bonus. In examen
                            // mode 1 is passed as an extra argument.
                            boostedBonus = Dice.cumulatedDices(6, ordnances.Count, targetShip.GetComponent<ShipProfile>().Turret * -1, false, mode.gameModeVar == gameMode.EGameMode.examen ? 1 : 0, basePos) + Mathf.Min(numberOfFighters, ordnances.Count);
                        }

                        // Bomber attacks always roll against Armor, never FrontArmor, so the side
                        // struck does not matter here.
                        int armor = targetShip.GetComponent<ShipProfile>().Armor;
                        // In examen mode the extra argument is half the attacks rounded up, at
                        // least 2; for example, 5 attacks give 3 and 1 attack gives 2.
                        standardDamage += Dice.multipleSingleTest(6, boostedBonus, armor, false, true, mode.gameModeVar == gameMode.EGameMode.examen ? Mathf.Max(boostedBonus / 2 + boostedBonus % 2, 2) : 0, basePos);
                    }


                    // Each surviving assault boat or thunderhawk makes one hit-and-run attack with
                    // no roll; for example, 2 assault boats and 1 thunderhawk give 3.
                    int numberOfAssaults = waveProfile.getAssaults().Count + waveProfile.getThunderhawks().Count;
                    if (numberOfAssaults > 0)
                    {
                        hitRunDamage += numberOfAssaults;
                    }
                }

                if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
                {
                    // Bomber damage is applied before hit-and-run attacks. Both values stay 0 on
                    // clients that did not roll.
                    if (standardDamage > 0)
                    {
                        calculateDamage(targetShip, standardDamage, false, false, false, false, (shipPosition - targetPosition).normalized);
                    }
                    if (hitRunDamage > 0)
                    {
                        calculateHitAndRun(targetShip, hitRunDamage);
                    }
                }
            }

            yield return new WaitForSeconds(1.5f);
            DiceUI.singleton.fadeAllDice(false);
            yield return new WaitForSeconds(0.5f);

            // The wave is removed after attacking, whether or not any craft survived.
            removeOrdnance(ordnance);
        }

        // Set on every client, before the controlling client decides on follow-up movement.
        ordnanceMovementOver = true;
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            if (currentUnit != null && currentUnit == targetShip)
            {
                currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
                shipUI.displayMvt();
            }
            // A hulk that is the current unit resumes its all-ahead move whether or not it was the
            // target.
            if (currentUnit != null && currentUnit.GetComponent<ShipProfile>() && currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                if (currentPlayer.human)
                {
                    StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
                }
                else
                {
                    StartCoroutine(AI_MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
                }
            }
            else if (currentUnit != null && currentUnit.GetComponent<ShipProfile>() && currentUnit == targetShip && currentUnit.GetComponent<ShipProfile>().allAheadDistance > 0 && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron && currentUnit.GetComponent<CurrentState>().movedThisTurn < currentUnit.GetComponent<ShipProfile>().Speed && currentUnit.GetComponent<ShipProfile>().owner.human)
            {
                // A human-owned, non-necron target with allAheadDistance above zero and speed left
                // resumes for Speed minus movedThisTurn.
                StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn));
            }
            else if (currentUnit != null && currentUnit == targetShip && currentUnit.GetComponent<ShipProfile>() && !currentUnit.GetComponent<ShipProfile>().owner.human && currentUnit.GetComponent<CurrentState>().movedThisTurn < currentUnit.GetComponent<ShipProfile>().Speed)
            {
                // An AI-owned target with speed left resumes with the saved AI movement value.
                StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
            }
            else if (currentUnit && currentUnit == targetShip && currentUnit.GetComponent<ShipProfile>() && currentUnit.GetComponent<CurrentState>().movedThisTurn >= currentUnit.GetComponent<ShipProfile>().Speed && !currentUnit.GetComponent<ShipProfile>().owner.human)
            {
                // An AI-owned target with no speed left ends the movement phase.
                movementOver = true;
            }
            else if (currentUnit == null)
            {
                //If it was a torpedo wave that launch its annihilation attack, we consider the phase is ended.
                movementOver = true;
                selectTimer = 2;
            }
            if (currentUnit == null && currentPlayer.human)
            {
                // With no current unit, a human player also selects the next ship after the phase
                // flags are set.
                selectNextShip();
            }
        }
        //Resetting order state
        OrdnanceColliding = false;
        shipUI.switchInteractionsMvt(true);
        canAct = true;
    }

    /// <summary>
    /// Dispatches mine contact by tag. A ship is attacked through the mineProcess broadcast. An
    /// enemy craft wave is fought as torpedoes against craft. Other tags restore canAct.
    /// </summary>
    public void mineCollide(GameObject ordTarget, GameObject wave)
    {

        if (ordTarget == null || wave == null) return;
        if (ordTarget.CompareTag("ship"))
        {
            StopAllCoroutines();

            if (throttleUI.singleton != null)
                throttleUI.singleton.throttleScrollBar.value = .5f;
            if (helmUI.singleton != null)
                helmUI.singleton.rotationSpeed = 0;

            // The mine attacks as a single unit, and that count is what the broadcast carries.
            stats[0] = 1;

            photonView.RPC("mineProcess", PhotonTargets.All, wave.GetPhotonView().viewID, ordTarget.GetPhotonView().viewID, stats[0]);
        }
        else if (ordTarget.CompareTag("ordnance"))
        {
            // Mines ignore torpedo waves, other mines and friendly waves. Only an enemy wave with
            // fighters or thunderhawks starts a fight.
            if (!ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().torpedoeWave && ordTarget.GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine && ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().owner != wave.GetComponent<OrdnanceWave>().owner)
            {
                if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0)
                {
                    StopAllCoroutines();
                    // The mine wave takes the first argument, the slot craftCollide fills with the
                    // torpedo wave.
                    StartCoroutine(torpedoeWaveCraftWaveCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
                }
            }
        }
        else
        {
            canAct = true;
        }

    }

    /// <summary>
    /// Receiver side of the mine broadcast: looks up both objects by view id, copies the
    /// single-mine count into stats and starts resolveMine on each client.
    /// </summary>
    [PunRPC]
    void mineProcess(int ordnanceViewID, int targetShipViewID, int stats0)
    {
        GameObject ordnance = PhotonView.Find(ordnanceViewID).gameObject;
        GameObject targetShip = PhotonView.Find(targetShipViewID).gameObject;

        stats[0] = stats0;

        StartCoroutine(resolveMine(ordnance, targetShip));
    }


}
