/*
 * Drives a computer-controlled side through each turn with one coroutine per turn phase.
 * CustomUpdate stops whatever is running and starts PhaseMovement, PhaseShooting, PhaseOrdnances
 * or PhaseTeleport according to GameManager.turnPhase. Every phase loop has GameManager select a
 * unit, starts an action, then polls shared flags in short waits until the action completes:
 * movementOver, selectedWeapon, actionTaken, FinishedShooting and FinishedMoving. Movement takes
 * an order string from getCustomOrderSubroutine, rolls for it through GameManager.orderCheck, and
 * turns it into the four values handed to MoveRotateShip. Shooting fires an armageddon weapon when
 * it has a clear line, then runs two gunnery passes, then launches attack craft and torpedoes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Overrides the base AI's order application, shooting and per-class movement. CurrentOrder,
/// squadOrder, moveRoutine, FinishedShooting, FinishedMoving, AI and Player are inherited, not
/// declared here, and the coroutines below share them. A phase coroutine and the routines it starts
/// communicate through those fields and through GameManager flags rather than through return
/// values.
/// </summary>
public class AI_Chaos : I_ArtificialIntelligence {
    /// <summary>
    /// A single cached wait that PhaseMovement reuses for every 0.1 second poll, so each poll does
    /// not allocate a new WaitForSeconds.
    /// </summary>
    private WaitForSeconds waitZeroOne = new WaitForSeconds(0.1f);
    /// <summary>
    /// When true, ShootShipCoroutine drops every target tagged ordnanceWave. PhaseShooting sets it
    /// to true for the first ShootShip pass and to false for the second, so a ship fires on
    /// non-ordnance targets before any ordnance.
    /// </summary>
    private bool ignoreOrdnances = true;
    /// <summary>
    /// Holds the result of the latest order roll. Once orderCheck stores false here, ApplyOrder
    /// does nothing and orderCheck stops asking GameManager again, until PhaseMovement or a reroll
    /// sets it back to true.
    /// </summary>
    private bool canGetOrder = true;
    /// <summary>
    /// Rerolls left after failed order rolls. Each ComputeMovements method takes one off on a
    /// failed roll, and nothing in this class refills it.
    /// </summary>
    private int numberOfReroll = 2;

    /*
         * ==================================================
         * ==================================================
         * GAMEOBJECT
         * ==================================================
         * ==================================================
         */

    private void Awake() {
    }

    /// <summary>
    /// Runs the base setup once, when the component starts: Init first, then the ship list, then
    /// the table limits. getCustomOrderSubroutine later tests the mandatory move against
    /// TableLimits.
    /// </summary>
    private void Start() {
        Init();
        CreateShipList();
        InitTableLimits();
    }

    /// <summary>
    /// Adds nothing to the base behaviour. CustomUpdate calls it again at the start of every
    /// movement phase, so the list is rebuilt each turn.
    /// </summary>
    public override void CreateShipList() {
        base.CreateShipList();
    }

    /// <summary>
    /// Applies the rolled order only while canGetOrder holds. For a ship in a squadron, the order
    /// is also stored in squadOrder and firstInSquad is cleared. Later members of that squadron
    /// reaching ComputeMovementsEscort therefore copy squadOrder instead of choosing and rolling
    /// their own. Any exception here, for example a squadron object without a Squadron component,
    /// is logged and not rethrown.
    /// </summary>
    public override void ApplyOrder() {
        if (canGetOrder) {
            base.ApplyOrder();
            try {
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron) {
                    squadOrder = CurrentOrder;
                    GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron
                        .GetComponent<Squadron>().firstInSquad = false;
                }
            } catch (Exception e) {
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Once canGetOrder is false it stays false without another GameManager.orderCheck call. A
    /// single failed roll therefore blocks every later roll until a caller sets the flag to true
    /// again.
    /// </summary>
    private void orderCheck(GameObject ship) {
        if (canGetOrder) {
            canGetOrder = GameManager.singleton.orderCheck(ship, false);
        }
    }

    /*
         * ==================================================
         * ==================================================
         * COROUTINES
         * ==================================================
         * ==================================================
         */
    private IEnumerator StepCustomOrder(GameObject ship) {
        // Makes the ship the current unit before computing its movement, because the
        // ComputeMovements methods read GameManager.currentUnit and take no parameter.
        // PhaseMovement starts this coroutine by name, and stops it by name once FinishedMoving is
        // set or the unit clears.
        GameManager.singleton.currentUnit = ship;
        CallComputeMovements(ship);
        yield return null;
    }

    /// <summary>
    /// Waits out any AI pause and the phase-change banner. It then stores, for each torpedo wave,
    /// the distance to its nearest enemy ship or torpedo, so the list can be sorted before any wave
    /// moves.
    /// </summary>
    public IEnumerator PhaseOrdnances() {
        while (IAIPaused) {
            yield return new WaitForEndOfFrame();
        }

        while (chgtPhase.singleton.gameObject.activeSelf) {
            yield return new WaitForSeconds(0.1f);
        }

        // Only torpedo waves get a fresh distanceToTarget here. Other waves go into the sort with
        // whatever value they already held.
        foreach (var ord in GameManager.singleton.currentPlayer.ordnanceWaves) {
            while (IAIPaused) {
                yield return new WaitForEndOfFrame();
            }

            if (ord.GetComponent<OrdnanceWave>().torpedoeWave) {
                var closestShip = getClosestEnemyShip(ord);
                var closestOrdnances = getClosestTorpedoes(ord);
                // A missing target counts as float.MaxValue so that Mathf.Min picks the other one.
                // Example: nearest torpedo 30 away and nearest ship 50 away store 30. With neither
                // present, the stored distance is float.MaxValue.
                var ordnanceDist = closestOrdnances
                    ? Vector3.Distance(closestOrdnances.transform.position, ord.transform.position)
                    : float.MaxValue;
                var shipDist =
                    closestShip ? Vector3.Distance(closestShip.transform.position, ord.transform.position) : float.MaxValue;

                var dist = Mathf.Min(ordnanceDist, shipDist);
                ord.GetComponent<OrdnanceWave>().distanceToTarget = dist;
            }
        }

        // The wave list is sorted with OrdnancesDistComparer only after every torpedo wave has its
        // distance written, so the comparer sees this turn's values.
        GameManager.singleton.currentPlayer.ordnanceWaves.Sort(new OrdnancesDistComparer());
        // Handles one wave per pass while it is still phase 2, still this AI's turn, and
        // hasOrdnanceToPlay reports waves left. Each pass ends with AI_UnselectShip, so the next
        // pass starts with nothing selected.
        while (GameManager.singleton.turnPhase == 2 && GameManager.singleton.currentPlayer == AI &&
               hasOrdnanceToPlay()) {
            while (IAIPaused) {
                yield return new WaitForEndOfFrame();
            }

            // A movement coroutine left over from the previous wave is stopped and forgotten here.
            // The moveRoutine == null tests below can then start a new one.
            if (moveRoutine != null) {
                StopCoroutine(moveRoutine);
            }

            moveRoutine = null;

            // With nothing selected, GameManager is asked for the next unit, followed by a
            // one-second wait. If still nothing is selected, the pass is skipped and the loop
            // condition is tested again.
            if (GameManager.singleton.currentUnit == null) {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(1f);
            }

            var waves = GameManager.singleton.currentUnit;
            if (waves == null) {
                continue;
            }

            // The kind of the whole wave is read from its first ordnance only, so a wave reaching
            // this point must hold at least one.
            var type = waves.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type;
            var closestShip = getClosestEnemyShip(waves);
            // Unlike the distances used for sorting, only torpedoes in front of the wave count
            // here.
            var closestOrdnances = getClosestTorpedoesInFront(waves);
            var ordnancesDist = closestOrdnances
                ? Vector3.Distance(closestOrdnances.transform.position, waves.transform.position)
                : float.MaxValue;
            var shipDist =
                closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;

            if (type == OrdnanceProfile.ordnanceType.torpedoe || type == OrdnanceProfile.ordnanceType.boardingTorpedoe) {
                // Torpedoes aim at whichever is nearer, an enemy torpedo or an enemy ship.
                // Anything getClosestTargetInFront returns takes precedence over both. With no
                // target at all, the aim point is the world origin.
                var target = ordnancesDist < shipDist ? closestOrdnances : closestShip;
                if (getClosestTargetInFront(GameManager.singleton.currentUnit)) {
                    target = getClosestTargetInFront(GameManager.singleton.currentUnit);
                }

                var cible = target ? target.transform.position : Vector3.zero;

                if (waves == null) {
                    continue;
                }

                // A target farther away than the wave's speed plus 10 is led: the aim moves 20
                // units ahead along the target's facing. Example: speed 30 and distance 45 exceed
                // 40, so the aim is the target position plus forward times 20. At distance 38, the
                // target's own position is used.
                if (target && waves &&
                    Vector3.Distance(target.transform.position, waves.transform.position) >
                    waves.GetComponent<OrdnanceWave>().speed + 10) {
                    cible = target.transform.position + target.transform.forward.normalized * 20;
                }

                // The turn is the unsigned angle to the aim point, capped at 45 degrees. It is
                // then negated when the cross product's y is below zero, which in Unity's
                // left-handed axes means the aim lies to the left. Example: 70 degrees to the left
                // becomes -45.
                var direction = cible - waves.transform.position;
                var angle = Vector3.Angle(waves.transform.forward, direction);
                angle = angle > 45 ? 45 : angle;

                var cross = Vector3.Cross(waves.transform.forward, direction);
                if (cross.y < 0) {
                    angle = -angle;
                }

                if (waves == null) {
                    continue;
                }

                // Nothing moves while GameManager's OrdnanceColliding flag is set. The same wait
                // is repeated before the forward move.
                while (GameManager.singleton.OrdnanceColliding) {
                    yield return new WaitForSeconds(0.1f);
                }

                // The rotation runs as a GameManager coroutine started by name with the signed
                // angle. GameManager.StopAllCoroutines first ends any other coroutine GameManager
                // is running. The loop then polls until ordnanceMovementOver is set or the wave
                // has been destroyed.
                if (waves.GetComponent<OrdnanceWave>().canTurn && moveRoutine == null) {
                    GameManager.singleton.StopAllCoroutines();
                    GameManager.singleton.ordnanceMovementOver = false;
                    moveRoutine = GameManager.singleton.StartCoroutine("AI_RotateOrdnance", angle);
                    while (waves != null && !GameManager.singleton.ordnanceMovementOver) {
                        yield return new WaitForSeconds(0.1f);
                    }

                    moveRoutine = null;
                }

                // Cleared whether or not a rotation ran, so the flag starts false for the next
                // rotation.
                GameManager.singleton.ordnanceMovementOver = false;
                if (waves == null) {
                    continue;
                }

                while (GameManager.singleton.OrdnanceColliding) {
                    yield return new WaitForSeconds(0.1f);
                }

                // MoveOrdnance gets the wave's full speed. The loop waits for the wave's
                // actionTaken, so the next wave is handled only after this one has acted or been
                // destroyed.
                if (waves && moveRoutine == null) {
                    GameManager.singleton.StopAllCoroutines();
                    moveRoutine = GameManager.singleton.StartCoroutine("MoveOrdnance", waves.GetComponent<OrdnanceWave>().speed);
                    while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken) {
                        yield return new WaitForSeconds(0.1f);
                    }

                    moveRoutine = null;
                }
            } else if (type == OrdnanceProfile.ordnanceType.mine) {
                // Mines are not steered. The AI only waits until the wave is marked as having
                // acted, or disappears.
                while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken) {
                    yield return new WaitForSeconds(0.1f);
                }
            } else if (type == OrdnanceProfile.ordnanceType.assault || type == OrdnanceProfile.ordnanceType.bomber ||
                       type == OrdnanceProfile.ordnanceType.fighter || type == OrdnanceProfile.ordnanceType.thunderhawk) {
                // Counts the craft in the wave by type. Thunderhawks do not fall into any of the
                // three tallies, so they affect none of the rules below.
                var assault = 0;
                var bomber = 0;
                var fighter = 0;
                foreach (var g in waves.GetComponent<OrdnanceWave>().ordnances) {
                    if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.assault) {
                        assault++;
                    } else if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.bomber) {
                        bomber++;
                    } else if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.fighter) {
                        fighter++;
                    }
                }

                var creator = waves.GetComponent<OrdnanceWave>().creator;
                // The target depends on the wave's make-up. A single fighter with no assault craft
                // goes after the nearest torpedo, else the nearest ordnance, else its creator;
                // when the creator is gone, the player's first unit stands as creator. Several
                // fighters with no bombers chase the nearest ordnance or the creator. Any other
                // wave holding a bomber or fighter attacks the nearest enemy ship, or falls back
                // to the creator. A wave matching none of these keeps the enemy ship found before
                // the type check.
                if (fighter == 1 && assault <= 0) {
                    if (creator == null) {
                        creator = GameManager.singleton.currentPlayer.units[0];
                    }

                    var torpedoesClosest = getClosestTorpedoes(waves);
                    if (torpedoesClosest) {
                        closestShip = torpedoesClosest;
                    } else {
                        var closestOrdnancesBis = getClosestOrdnances(waves);
                        closestShip = closestOrdnancesBis ? closestOrdnancesBis : creator;
                    }
                } else if (fighter > 1 && bomber <= 0) {
                    var closestOrdnancesBis = getClosestOrdnances(waves);
                    closestShip = closestOrdnancesBis ? closestOrdnancesBis : creator;
                } else if (bomber > 0 || fighter > 0) {
                    var closestShipBis = getClosestEnemyShip(waves);
                    closestShip = closestShipBis ? closestShipBis : creator;
                }

                // A movement objective overrides all of the above: the wave heads for the zone
                // that getClosestZone returns for the current unit.
                if (isMovementObjective() && getMovementObjectiveGameObject(GameManager.singleton.currentUnit) &&
                    getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit)
                        .objectiveZones, GameManager.singleton.currentUnit)) {
                    closestShip = getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit)
                        .objectiveZones, GameManager.singleton.currentUnit);
                }

                // As a last resort the wave heads to the current player's first unit, so
                // closestShip stays null only when that list is empty.
                if (closestShip == null && GameManager.singleton.currentPlayer.units.Count > 0) {
                    closestShip = GameManager.singleton.currentPlayer.units[0];
                }

                // The wave's speed divided by the distance is the fraction of the way it can cover
                // this turn. Vector3.Lerp clamps that fraction to 1, so the node never lies past
                // the target. Example: speed 20 and distance 80 give 0.25, a node a quarter of the
                // way there. At distance 10 the ratio of 2 is clamped, and the node lands on the
                // target itself.
                shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;

                var ratio = waves.GetComponent<OrdnanceWave>().speed / shipDist;

                if (moveRoutine == null) {
                    // The node is added and validated in one step, with no separate rotation. The
                    // loop then waits for the wave's actionTaken, or for the wave to be destroyed.
                    GameManager.singleton.AI_AddOrdnanceNode(Vector3.Lerp(waves.transform.position,
                        closestShip.transform.position, ratio), true);
                    GameManager.singleton.AI_validateOrdnanceMovement();

                    while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken) {
                        yield return new WaitForSeconds(0.1f);
                    }

                    moveRoutine = null;
                }
            }

            // Unselecting ends this wave's turn, so the next pass finds no current unit and asks
            // GameManager for another.
            GameManager.singleton.AI_UnselectShip();
        }
    }

    /// <summary>
    /// Returns true when any front weapon has type armageddon. Only frontWeapons are searched, and
    /// a failing lookup is logged and reported as false.
    /// </summary>
    private bool hasArmaggedon(GameObject ship) {
        if (ship == null) {
            return false;
        }

        try {
            foreach (var t in ship.GetComponent<ShipProfile>().frontWeapons) {
                if (t.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.armageddon) {
                    return true;
                }
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return false;
    }

    /// <summary>
    /// Uses the same search as hasArmaggedon, but returns the first matching front weapon, or null
    /// when there is none or the lookup fails.
    /// </summary>
    private GameObject getArmaggedonWeapon(GameObject ship) {
        if (ship == null) {
            return null;
        }

        try {
            foreach (var t in ship.GetComponent<ShipProfile>().frontWeapons) {
                if (t.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.armageddon) {
                    return t;
                }
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return null;
    }

    /// <summary>
    /// Sweeps a sphere of radius 2.5 that starts 9 units ahead of the ship and travels 90 units
    /// along its facing. Any friendly ship in the hits, even one listed after an enemy, returns
    /// false at once. Otherwise the result is true when at least one enemy ship was hit. Hits that
    /// are not tagged ship are ignored.
    /// </summary>
    private bool getArmaggedonTarget(GameObject ship) {
        if (ship == null) {
            return false;
        }

        var targetFound = false;

        try {
            var hits = Physics.SphereCastAll(ship.transform.position + ship.transform.forward * 9,
                2.5f,
                ship.transform.forward, 90);
            foreach (var h in hits) {
                if (h.collider.gameObject.CompareTag("ship") && h.collider.gameObject.GetComponent<ShipProfile>().owner !=
                    ship.GetComponent<ShipProfile>().owner) {
                    targetFound = true;
                } else if (h.collider.gameObject.CompareTag("ship") &&
                           h.collider.gameObject.GetComponent<ShipProfile>().owner ==
                           ship.GetComponent<ShipProfile>().owner) {
                    return false;
                }
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return targetFound;
    }

    /// <summary>
    /// Before the loop, records for every unit whether its squadron is grouped and whether its
    /// torpedoes would touch an ally. GameManager.squadronIsGrouped is left holding the value for
    /// the last squadron unit, and is recomputed for each ship in the loop. willTouchAnAlly is read
    /// later, when torpedo launches are chosen.
    /// </summary>
    public IEnumerator PhaseShooting() {
        foreach (var ship in GameManager.singleton.currentPlayer.units) {
            if (ship.GetComponent<ShipProfile>().squadron) {
                GameManager.singleton.squadronIsGrouped =
                    GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }

            ship.GetComponent<CurrentState>().willTouchAnAlly = false;
            ship.GetComponent<CurrentState>().willTouchAnAlly = willTouchAllyWithTorpedoes(ship);
        }

        // Handles one ship per pass while it is phase 1, this AI's turn, and hasShipToPlay reports
        // ships left.
        while (GameManager.singleton.turnPhase == 1 && GameManager.singleton.currentPlayer == AI &&
               hasShipToPlay()) {
            while (IAIPaused) {
                yield return new WaitForEndOfFrame();
            }

            // A missing or hulked current unit makes GameManager select the next ship, followed by
            // a half-second wait before this pass continues with whatever is now selected.
            if (GameManager.singleton.currentUnit == null || GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk) {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(0.5f);
            }

            var ship = GameManager.singleton.currentUnit;
            if (ship && ship.GetComponent<ShipProfile>().squadron) {
                GameManager.singleton.squadronIsGrouped =
                    GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }

            if (ship) {
                // The armageddon shot comes first. The weapon is used when the sweep found a clear
                // enemy line, it needs no reload, and its Force is above zero. It is selected with
                // an empty target list and fired through AI_armageddonShoot. The loop then waits
                // until GameManager clears selectedWeapon, plus another 1.5 seconds.
                var hasArma = hasArmaggedon(ship);
                if (hasArma) {
                    var armaTarget = getArmaggedonTarget(ship);

                    // novaShip is set for every ship carrying an armageddon weapon, even when no
                    // shot follows.
                    GameManager.singleton.novaShip = ship;
                    if (armaTarget) {
                        var weap = getArmaggedonWeapon(ship);

                        if (!weap.GetComponent<ShipWeapon>().needReload && weap.GetComponent<ShipWeapon>().Force > 0) {
                            GameManager.singleton.selectWeapon(weap, new List<GameObject>());
                            GameManager.singleton.AI_armageddonShoot();
                            while (GameManager.singleton.selectedWeapon) {
                                yield return new WaitForSeconds(0.1f);
                            }

                            yield return new WaitForSeconds(1.5f);
                        }
                    }
                }

                // Gunnery runs as two ShootShipCoroutine passes: first with ordnance targets
                // excluded, then with them allowed. Each pass waits for FinishedShooting. If the
                // current unit is cleared meanwhile, the rest of this ship's turn is skipped.
                FinishedShooting = false;
                ignoreOrdnances = true;
                ShootShip();
                while (GameManager.singleton.currentUnit && !FinishedShooting) {
                    yield return new WaitForSeconds(0.1f);
                }

                if (GameManager.singleton.currentUnit == null) {
                    continue;
                }

                FinishedShooting = false;
                ignoreOrdnances = false;
                ShootShip();
                while (GameManager.singleton.currentUnit && !FinishedShooting) {
                    yield return new WaitForSeconds(0.1f);
                }

                if (GameManager.singleton.currentUnit == null) {
                    continue;
                }

                // A squadron member launches as part of a group only when its squadron is grouped.
                // Ships outside a squadron always set the flag to false. The torpedo step below
                // reads this flag to choose between a single launch and a launch by the whole
                // squadron.
                if (!ship.GetComponent<ShipProfile>().notInSquadron && GameManager.singleton.squadronIsGrouped) {
                    GameManager.singleton.squadOrdnanceGroup = true;
                } else {
                    GameManager.singleton.squadOrdnanceGroup = false;
                }

                // Attack craft launch only while the side is under its ordnance limit and the
                // ship's ordnance weapons need no reload. An enemy ship or enemy ordnance must
                // also lie within ORDNANCE_RANGE_OF_ACTION.
                if (GameManager.singleton.currentPlayer.ordnanceCount() <
                    GameManager.singleton.currentPlayer.ordnanceLimit() &&
                    !shipNeedsReloading(ship, ShipWeapon.weaponType.ordnance)) {
                    var closestShip = getClosestEnemyShip(ship);
                    var closestOrdnances = getClosestOrdnances(ship);
                    var ordnancesDist = closestOrdnances
                        ? Vector3.Distance(closestOrdnances.transform.position, ship.transform.position)
                        : float.MaxValue;
                    var shipDist =
                        closestShip ? Vector3.Distance(closestShip.transform.position, ship.transform.position) : float.MaxValue;
                    var dist = Mathf.Min(ordnancesDist, shipDist);
                    if (dist < ORDNANCE_RANGE_OF_ACTION) {
                        // When enemy ordnance is nearer than the nearest enemy ship, one wave is
                        // launched for each enemy wave closer than that ship. Each launch is sized
                        // to that enemy wave's craft count. The newest wave in the list gets that
                        // enemy wave as target and this ship as creator.
                        if (ordnancesDist < shipDist) {
                            var ordnances = getOrdnancesCloserThanShip(ship, closestShip);
                            for (var i = 0; i < numberOfOrdnancesCloserThanShip(ship, closestShip); i++) {
                                var ordnancesNbr = ordnances[i].GetComponent<OrdnanceWave>().ordnances.Count;
                                if (sendOrdnanceWave(ship, ordnancesNbr, 0)) {
                                    //Choix de la target
                                    if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
                                        // The wave just launched is taken to be the last entry of
                                        // ordnanceWaves, so target and creator are written there.
                                        GameManager.singleton
                                            .currentPlayer
                                            .ordnanceWaves[
                                                GameManager.singleton.currentPlayer.ordnanceWaves
                                                    .Count - 1].GetComponent<OrdnanceWave>().target = ordnances[i];
                                        GameManager.singleton
                                            .currentPlayer
                                            .ordnanceWaves[
                                                GameManager.singleton.currentPlayer.ordnanceWaves
                                                    .Count - 1].GetComponent<OrdnanceWave>().creator = ship;
                                    }

                                    yield return new WaitForSeconds(1f);
                                }
                            }
                        }

                        // Capital ships draw a bigger strike than smaller ones; the two numbers
                        // passed are the wave sizes handed to sendOrdnanceWave. No second launch
                        // happens when only ordnance was in range.
                        if (closestShip && (closestShip.GetComponent<ShipProfile>().ShipCategory ==
                            ShipProfile.shipCategory.battleship ||
                            closestShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)) {
                            if (sendOrdnanceWave(ship, 2, 4)) {
                                if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
                                    GameManager.singleton
                                        .currentPlayer.ordnanceWaves[
                                            GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1]
                                        .GetComponent<OrdnanceWave>().target = closestShip;
                                    GameManager.singleton
                                        .currentPlayer.ordnanceWaves[
                                            GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1]
                                        .GetComponent<OrdnanceWave>().creator = ship;
                                }

                                yield return new WaitForSeconds(1f);
                            }
                        } else if (closestShip) {
                            if (sendOrdnanceWave(ship, 1, 2)) {
                                if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
                                    GameManager.singleton
                                        .currentPlayer.ordnanceWaves[
                                            GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1]
                                        .GetComponent<OrdnanceWave>().target = closestShip;
                                    GameManager.singleton
                                        .currentPlayer.ordnanceWaves[
                                            GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1]
                                        .GetComponent<OrdnanceWave>().creator = ship;
                                }

                                yield return new WaitForSeconds(1f);
                            }
                        }
                    }
                }

                // Torpedoes are considered only when they need no reload and an enemy ship is in
                // torpedo range. Neither the ship's own path nor the straight run toward that
                // enemy may meet a celestial body; the second check uses the ship's baseSize and
                // Speed.
                if (!shipNeedsReloading(ship, ShipWeapon.weaponType.torpedoe)) {
                    var closestShip = getClosestEnemyShipInTorpedoeRange(ship);
                    if (closestShip != null) {
                        if (!synapticChecks.willEncounterCelestial(ship)) {
                            if (!synapticChecks.willEncounterCelestial(ship.transform.position,
                                closestShip.transform.position - ship.transform.position,
                                ship.GetComponent<ShipProfile>().baseSize,
                                ship.GetComponent<ShipProfile>().Speed)) {
                                var willTouchAnAlly = ship.GetComponent<CurrentState>().willTouchAnAlly;
                                // A lone ship, or a squadron member whose squadron launches as a
                                // group, fires only when its own willTouchAnAlly is false. An
                                // ungrouped squadron member instead fires torpedoes from every
                                // ship of its squadron at once, and only when no member is
                                // flagged.
                                if (ship.GetComponent<ShipProfile>().squadron == null ||
                                    (ship.GetComponent<ShipProfile>().squadron &&
                                     GameManager.singleton.squadOrdnanceGroup)) {
                                    if (!willTouchAnAlly && sendTorpedoesWave(ship, 0)) {
                                        yield return new WaitForSeconds(1f);
                                    }
                                } else {
                                    var shootApprovedBySuperiors = true;
                                    if (ship.GetComponent<ShipProfile>().squadron) {
                                        ship.GetComponent<ShipProfile>()
                                            .squadron.GetComponent<Squadron>().ships.ForEach(obj => {
                                                if (obj.GetComponent<CurrentState>().willTouchAnAlly) {
                                                    shootApprovedBySuperiors = false;
                                                }
                                            });
                                    }

                                    if (shootApprovedBySuperiors) {
                                        ship.GetComponent<ShipProfile>()
                                            .squadron.GetComponent<Squadron>().ships.ForEach(obj => {
                                                if (sendTorpedoesWave(obj, 0)) {
                                                }
                                            });
                                    }
                                }
                            }
                        }
                    }
                }

                // Closes this ship's shooting and unselects it, so the next pass begins with no
                // current unit.
                GameManager.singleton.finishShooting();
                GameManager.singleton.AI_UnselectShip();
            }
        }

    }

    /// <summary>
    /// Picks a direct-fire weapon facing the closest objective. The signed angle to that objective
    /// chooses an arc: front within ±45 degrees, portside from -135 to -45, starboard from 45 to
    /// 135, and all four arcs for anything behind. Torpedo, ordnance and nova weapons are removed.
    /// If nothing is left, all arcs are gathered and filtered again the same way. WeaponComparer
    /// sets the order and the first entry is returned; the result is null when there is none or on
    /// error.
    /// </summary>
    public GameObject GetBestBestWeaponChoice(GameObject ship) {
        if (ship == null) {
            return null;
        }

        try {
            var guns = new List<GameObject>();
            // Without an objective, the angle is measured toward the world origin.
            var target = getClosestObjectiveShip(ship) ? getClosestObjectiveShip(ship).transform.position : Vector3.zero;

            var direction = target - ship.transform.position;
            var angle = Vector3.Angle(ship.transform.forward, direction);
            if (Vector3.Cross(ship.transform.forward, direction).y < 0) {
                angle = -angle;
            }

            var prof = ship.GetComponent<ShipProfile>();

            // The ±45 boundary counts as front because it is tested first. Example: -60 selects
            // portside, while 150 selects front, starboard, dorsal and portside together.
            if (angle >= -45 && angle <= 45) {
                guns.AddRange(prof.frontWeapons);
            } else if (angle >= -135 && angle <= -45) {
                guns.AddRange(prof.portsideWeapons);
            } else if (angle >= 45 && angle <= 135) {
                guns.AddRange(prof.starboardWeapons);
            } else {
                guns.AddRange(prof.frontWeapons);
                guns.AddRange(prof.starboardWeapons);
                guns.AddRange(prof.dorsalWeapons);
                guns.AddRange(prof.portsideWeapons);
            }

            // The index steps back after each removal, so the element that slides into slot i is
            // still checked.
            for (var i = 0; i < guns.Count; i++) {
                if (guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe ||
                    guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance ||
                    guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova) {
                    guns.Remove(guns[i]);
                    i--;
                }
            }

            if (guns.Count <= 0) {
                guns.AddRange(prof.frontWeapons);
                guns.AddRange(prof.starboardWeapons);
                guns.AddRange(prof.dorsalWeapons);
                guns.AddRange(prof.portsideWeapons);
            }

            for (var i = 0; i < guns.Count; i++) {
                if (guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe ||
                    guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance ||
                    guns[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova) {
                    guns.Remove(guns[i]);
                    i--;
                }
            }

            guns.Sort(new WeaponComparer());

            if (guns.Count > 0) {
                return guns[0];
            }

            return null;
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Returns either a localized order string from ScriptLocalization.UI, the plain "No Order", or
    /// "Collision". The first rule that matches decides, so the order of the checks below sets the
    /// priority between orders.
    /// </summary>
    protected override string getCustomOrderSubroutine(GameObject ship) {
        if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact) {
            return "No Order";
        }

        // On the first turn of the examen game mode, no order is given at all.
        if (ship == null || (GameManager.singleton.mode.gameModeVar == gameMode.EGameMode.examen && GameManager.singleton.turn == 1)) {
            return "No Order";
        }

        try {
            // Without a usable weapon, nothing else is evaluated.
            var target = GetBestBestWeaponChoice(ship);
            if (target == null) {
                return "No Order";
            }

            var closestObjective = getClosestObjectiveShip(ship);
            // Distances to the objective are measured from three points: the ship now, the ship
            // after its mandatory move straight ahead, and the ship after a full-speed move.
            // Example: at the origin facing +z, with MandatorySpeed 10, Speed 20 and the objective
            // at z 50, the distances are 50, 40 and 30.
            var validtarget = closestObjective ? closestObjective.transform.position : Vector3.zero;
            // The weapon's firing window comes back as x and y and is later tested as angle ≥ x
            // and angle ≤ y against the signed angle.
            var angleReachable = getAngleReachable(target);
            var distFromTarget = 0f;
            var distFromTarget2 = 0f;
            var distFromTarget3 = 0f;

            distFromTarget = Vector3.Distance(ship.transform.position, validtarget);
            var direction = validtarget - ship.transform.position;
            var angle = Vector3.Angle(ship.transform.forward, direction);
            if (Vector3.Cross(ship.transform.forward, direction).y < 0) {
                angle = -angle;
            }

            var mandatoryPos = ship.transform.position +
                               ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().MandatorySpeed;
            distFromTarget2 = Vector3.Distance(mandatoryPos, validtarget);
            var speedPos = ship.transform.position +
                           ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().Speed;
            distFromTarget3 = Vector3.Distance(speedPos, validtarget);


            // Only the point reached by the mandatory move is tested, as a 1 by 1 rectangle in x
            // and z. If it does not overlap TableLimits, the ship brakes with retros before any
            // other rule applies.
            var speedRect = new Rect(mandatoryPos.x, mandatoryPos.z, 1f, 1f);

            var colliding = false;

            if (!TableLimits.Overlaps(speedRect) && !colliding) {
                return ScriptLocalization.UI.instinctRetros;
            }

            // Under a movement objective: more than 30 units from the zone orders all ahead, and
            // less than half the speed orders retros. Otherwise the ship reloads when it must, or
            // gets no order. Example: with Speed 20, a zone 8 units away gives retros, and one 25
            // away gives reload or no order.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship) &&
                getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship)) {
                if (Vector3.Distance(ship.transform.position,
                    getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) > 30f) {
                    return ScriptLocalization.UI.instinctAllAhead;
                }

                if (Vector3.Distance(ship.transform.position,
                    getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) <
                    (ship.GetComponent<ShipProfile>().Speed / 2f)) {
                    return ScriptLocalization.UI.instinctRetros;
                }

                if (ship.GetComponent<ShipProfile>().hasToReload) {
                    return ScriptLocalization.UI.instinctReload;
                }

                return "No Order";
            }

            // A ship within half its speed of a mastering objective also brakes with retros.
            if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship) &&
                Vector3.Distance(ship.transform.position, getClosestMasteringObj(ship).transform.position) <
                (ship.GetComponent<ShipProfile>().Speed / 2f)) {
                return ScriptLocalization.UI.instinctRetros;
            }

            // "Collision" is a plain string, not a localized one. The ComputeMovements methods
            // match it and steer around the body that getDangerousCelestial returns.
            if (isDangerousCelestialInFront(ship) && canEscapedangerousCelestialinFront(ship)) {
                return "Collision";
            }

            // Retros is ordered when the objective is 90 degrees or more to either side and ToTurn
            // exceeds a threshold, with cannotTurn set. The threshold is 5 while Speed exceeds the
            // blast markers in contact, and 0 otherwise. Example: Speed 15 with 2 markers gives a
            // threshold of 5.
            if ((angle <= -90 || angle >= 90) && ship.GetComponent<ShipProfile>().ToTurn > (
                ship.GetComponent<ShipProfile>().Speed - GameManager.singleton.countBlastMarkersInContact(ship) > 0 ? 5 : 0) &&
                ship.GetComponent<ShipProfile>().cannotTurn) {
                return ScriptLocalization.UI.instinctRetros;
            }

            // Lock on is chosen when the signed angle falls inside the weapon's window and either
            // the mandatory position or the full-speed position is within weapon range.
            if (target && angle >= angleReachable.x && angle <= angleReachable.y) {
                if (distFromTarget2 <= target.GetComponent<ShipWeapon>().range || distFromTarget3 <= target.GetComponent<ShipWeapon>().range) {
                    return ScriptLocalization.UI.instinctLockOn;
                }
            }

            // Out of range even after a full-speed move: the ship reloads when it needs to, and
            // otherwise gets no order.
            if (target && distFromTarget3 > target.GetComponent<ShipWeapon>().range) {
                if (target.GetComponent<ShipWeapon>().range <= 0 &&
                    distFromTarget3 < ship.GetComponent<ShipProfile>().Speed * 2) {
                    if (ship.GetComponent<ShipProfile>().hasToReload) {
                        return ScriptLocalization.UI.instinctReload;
                    }

                    return "No Order";
                }

                if (ship.GetComponent<ShipProfile>().hasToReload) {
                    return ScriptLocalization.UI.instinctReload;
                }

                return "No Order";
            }

            // Within 24 units after a full-speed move, the ship only reloads or keeps no order.
            if (distFromTarget3 < 24) {
                if (ship.GetComponent<ShipProfile>().hasToReload) {
                    return ScriptLocalization.UI.instinctReload;
                }

                return "No Order";
            }

            // The same applies when a turn in place would bring the weapon to bear, as judged by
            // canShootEnemyAfterRotating.
            if (target && canShootEnemyAfterRotating(ship, validtarget, target)) {
                if (ship.GetComponent<ShipProfile>().hasToReload) {
                    return ScriptLocalization.UI.instinctReload;
                }

                return "No Order";
            }

            // For an objective nearly straight behind, more than 170 degrees away and beyond
            // MaxRotation, a cruiser comes to a new heading. A battleship reloads if it needs to,
            // and anything else gets no order.
            if (Mathf.Abs(angle) > ship.GetComponent<ShipProfile>().MaxRotation && Mathf.Abs(angle) > 170) {
                if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser) {
                    return ScriptLocalization.UI.instinctNewHeading;
                }

                if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship &&
                    ship.GetComponent<ShipProfile>().hasToReload) {
                    return ScriptLocalization.UI.instinctReload;
                }

                return "No Order";
            }

            if (ship.GetComponent<ShipProfile>().hasToReload) {
                return ScriptLocalization.UI.instinctReload;
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        // Any case left unmatched, and any exception, ends with no order.
        return "No Order";
    }

    /*
         * This method is to create all subroups in GroupedEnemyShips (way easier)
         */
    private void createArmies(int loopStop, List<GameObject> availableShips, int totalFleetValue,
        int totalEnemyValue) {
        // Builds up to loopStop armies from availableShips, removing ships from that list as they
        // are taken. Each army starts from a randomly picked chief and claims the enemy group that
        // getClosestGroupedEnemies returns. That group is removed from GroupedEnemyShips, so the
        // next army claims another. The army then takes more ships until it matches the group's
        // share of the total fleet value. An exception is logged and ends the building early.
        try {
            for (var i = 0; i < loopStop; i++) {
                if (availableShips.Count <= 0) {
                    break;
                }

                var army = new CustomArmy();
                var notAssigned = availableShips[Random.Range(0, availableShips.Count)];
                availableShips.Remove(notAssigned);
                army.chief = notAssigned;
                army.ships.Add(notAssigned);

                army.value += notAssigned.GetComponent<ShipProfile>().HullPoints;
                var targetedSquad = getClosestGroupedEnemies(army.chief);
                GroupedEnemyShips.Remove(targetedSquad);
                // Keeps the divisor at least 1 when the enemy has no value left.
                totalEnemyValue = Mathf.Max(1, totalEnemyValue);
                var squadValue = getFleetValue(targetedSquad);
                // proportion is the integer percent of enemy hull value held by the claimed group.
                // shiftValue is the same share of the AI's own value. Example: a group worth 30
                // out of 120 gives 25, and a fleet worth 200 gives a quota of 50 hull points. The
                // chief's own hull points are not counted against the quota.
                var proportion = squadValue * 100 / totalEnemyValue;
                var shiftValue = (int) (totalFleetValue * proportion / 100f);
                // Ships come from getLowestShip, searched around the current chief, until the
                // quota is used up or no ships remain. Each added ship becomes the new chief, so
                // the search point moves along the chain. The last ship taken can push the army
                // past its quota.
                while (shiftValue > 0 && availableShips.Count > 0) {
                    var selectedShip = getLowestShip(availableShips, army.chief.transform.position);
                    shiftValue -= selectedShip.GetComponent<ShipProfile>().HullPoints;
                    availableShips.Remove(selectedShip);
                    army.ships.Add(selectedShip);
                    army.value += selectedShip.GetComponent<ShipProfile>().HullPoints;
                    army.chief = selectedShip;
                }

                // The objective is the destruction target when it belongs to the claimed group,
                // else the nearest movement zone, else the group's first ship. forward, left and
                // right are copied from that object's transform.
                GameObject objective;
                if (isDestroyObjective() && targetedSquad.Contains(
                    getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief))) {
                    objective = getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief);
                } else if (isMovementObjective() && getMovementObjectiveGameObject(army.chief) &&
                           getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones,
                               army.chief)) {
                    objective = getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones);
                } else {
                    objective = targetedSquad[0];
                }

                army.objective = objective.transform.position;
                army.forward = objective.transform.forward;
                army.left = objective.transform.right * -1f;
                army.right = objective.transform.right;

                CustomArmies.Add(army);
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Reorders the player's units so ships that have a movement objective with a closest zone come
    /// first, each part keeping its relative order. The units list is replaced by a new list rather
    /// than sorted in place. An exception is logged and leaves the list as it was.
    /// </summary>
    private void sortObjectiveShips() {
        var havingObjective = new List<GameObject>();
        var notHavingObjective = new List<GameObject>();
        try {
            foreach (var ship in GameManager.singleton.currentPlayer.units) {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship)) {
                    havingObjective.Add(ship);
                } else {
                    notHavingObjective.Add(ship);
                }
            }

            GameManager.singleton.currentPlayer.units = havingObjective;
            GameManager.singleton.currentPlayer.units.AddRange(notHavingObjective);
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    public IEnumerator PhaseMovement() {
        while (IAIPaused) {
            yield return waitZeroOne;
        }

        while (chgtPhase.singleton.gameObject.activeSelf) {
            yield return waitZeroOne;
        }

        // Each movement phase starts with rolling allowed again.
        canGetOrder = true;
        if (isMovementObjective()) {
            sortObjectiveShips();
        }

        CustomArmies.Clear();
        List<GameObject> availableShips = new List<GameObject>();

        // firstInSquad is set on every squadron. The first member to move therefore rolls the
        // order, and ApplyOrder shares it with the rest. If that roll fails, the flag stays set
        // and the next member rolls for itself.
        foreach (var obj in GameManager.singleton.currentPlayer.units) {
            availableShips.Add(obj);
            if (obj.GetComponent<ShipProfile>().squadron) {
                obj.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = true;
            }
        }

        // Player is the opposing side that CustomUpdate set before starting this coroutine.
        var totalEnemyValue = getFleetValue(Player.units);
        var totalFleetValue = getFleetValue(availableShips);

        // Reversing the list changes the order in which leftover ships are handed to armies below.
        availableShips.Reverse();

        // Asks for one army per enemy group. Fewer are built when ships run out first.
        createArmies(GroupedEnemyShips.Count, availableShips, totalFleetValue, totalEnemyValue);

        // Ships that createArmies left over join the army getLowestArmy returns. When it returns
        // none, a new army is made with that ship as chief. Its objective is the destruction
        // target in the first enemy group, else the nearest movement zone, else the first enemy
        // group's first ship, else the world origin.
        if (availableShips.Count > 0) {
            foreach (var y in availableShips) {
                var tmp = getLowestArmy();
                if (tmp == null) {
                    tmp = new CustomArmy();
                    tmp.chief = y;

                    Vector3 objective;
                    if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null &&
                        isDestroyObjective() &&
                        GroupedEnemyShips[0].Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction,
                            tmp.chief))) {
                        objective = getObjectiveGameObject(missionObjective.objectiveType.destruction, tmp.chief).transform
                            .position;
                    } else if (isMovementObjective() && getMovementObjectiveGameObject(y) && getClosestZone(getMovementObjectiveGameObject(y).objectiveZones)) {
                        objective = getClosestZone(getMovementObjectiveGameObject(y).objectiveZones).transform
                            .position;
                    } else if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null &&
                               GroupedEnemyShips[0][0] != null) {
                        objective = GroupedEnemyShips[0][0].transform.position;
                    } else {
                        objective = Vector3.zero;
                    }

                    tmp.objective = objective;
                    CustomArmies.Add(tmp);
                }

                tmp.value += y.GetComponent<ShipProfile>().HullPoints;
                tmp.ships.Add(y);
            }
        }

        // Moves one ship per pass while it is phase 0, this AI's turn, and hasShipToPlay reports
        // ships left.
        while (GameManager.singleton.turnPhase == 0 && GameManager.singleton.currentPlayer == AI &&
               hasShipToPlay()) {
            while (IAIPaused) {
                yield return waitZeroOne;
            }

            if (GameManager.singleton.currentUnit == null) {
                GameManager.singleton.selectNextShip();
                yield return waitZeroOne;
            }

            if (moveRoutine != null) {
                StopCoroutine(moveRoutine);
            }

            moveRoutine = null;
            // Hulks drift through AI_moveHulk while the loop waits on movementOver. Other ships
            // that have not yet acted run StepCustomOrder, and the loop waits on FinishedMoving or
            // for the unit to clear.
            if (GameManager.singleton.currentUnit &&
                GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk) {
                GameManager.singleton.movementOver = false;
                GameManager.singleton.AI_moveHulk(GameManager.singleton.currentUnit);

                while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null) {
                    yield return waitZeroOne;
                }
            } else if (GameManager.singleton.currentUnit &&
                       !GameManager.singleton.currentUnit.GetComponent<CurrentState>().actionTaken) {
                StartCoroutine("StepCustomOrder", GameManager.singleton.currentUnit);
                FinishedMoving = false;

                while (!FinishedMoving && GameManager.singleton.currentUnit != null) {
                    if (GameManager.singleton.currentUnit == null) {
                        FinishedMoving = true;
                    }

                    yield return waitZeroOne;
                }

                StopCoroutine("StepCustomOrder");
            }

            moveRoutine = null;
            // A fire ship within 11 units of the nearest enemy explodes through brulotExplosion;
            // the test compares the squared distance with 121. The loop then waits six seconds.
            // Example: an offset of (6, 0, 9) gives 117 and triggers the explosion.
            if (GameManager.singleton.currentUnit != null &&
                GameManager.singleton.currentUnit.GetComponent<ShipProfile>().ShipClass ==
                ShipProfile.shipClass.FIRESHIP) {
                var target = getClosestEnemyShip(GameManager.singleton.currentUnit);
                if (target != null) {
                    var distFromTarget =
                        (target.transform.position - GameManager.singleton.currentUnit.transform.position);
                    if (distFromTarget.sqrMagnitude <= 121) {
                        GameManager.singleton.brulotExplosion(GameManager.singleton.currentUnit);
                        yield return new WaitForSeconds(6f);
                    }
                }
            }

            // Movement is validated on every pass. While a squadron's movement has started,
            // selectNextShip is called instead of unselecting.
            GameManager.singleton.validateMovement(true);

            if (GameManager.singleton.currentUnit != null &&
                GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron != null &&
                GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>()
                    .movementStarted) {
                GameManager.singleton.selectNextShip();
            } else {
                GameManager.singleton.AI_UnselectShip();
            }

            yield return waitZeroOne;
        }

        yield return waitZeroOne;
    }

    /*
         * ==================================================
         * ==================================================
         * MECHANISM
         * ==================================================
         * ==================================================
         */
    protected override void ShootShip() {
        // Starts the shooting loop by name. Callers detect its end through FinishedShooting.
        StartCoroutine("ShootShipCoroutine");
    }

    /// <summary>
    /// Keeps firing with the unit selected at the start while GameManager lists targets for it.
    /// Each round calls shootSubPhase, waits for selectedWeapon to clear, and reselects the unit to
    /// refresh availableTargets. Ordnance waves are filtered out again while ignoreOrdnances is
    /// set. The coroutine sets FinishedShooting once a round leaves no targets.
    /// </summary>
    private IEnumerator ShootShipCoroutine() {
        FinishedShooting = false;
        var unit = GameManager.singleton.currentUnit;
        var availableTargets = GameManager.singleton.availableTargets;
        var targets = new List<GameObject>();
        foreach (var availableTarget in availableTargets) {
            if (availableTarget && ignoreOrdnances) {
                if (!availableTarget.CompareTag("ordnanceWave")) {
                    targets.Add(availableTarget);
                }
            } else if (availableTarget) {
                targets.Add(availableTarget);
            }
        }

        var count = targets.Count;
        // The first one-second wait happens only when there is something to shoot.
        if (count > 0)
            yield return new WaitForSeconds(1f);

        while (count > 0) {
            while (IAIPaused) {
                yield return new WaitForEndOfFrame();
            }

            shootSubPhase(targets);
            while (GameManager.singleton.selectedWeapon) {
                yield return new WaitForSeconds(0.1f);
            }

            GameManager.singleton.AI_SelectShip(unit);
            availableTargets = GameManager.singleton.availableTargets;
            targets = new List<GameObject>();
            foreach (var availableTarget in availableTargets) {
                if (ignoreOrdnances) {
                    if (!availableTarget.CompareTag("ordnanceWave")) {
                        targets.Add(availableTarget);
                    }
                } else {
                    targets.Add(availableTarget);
                }
            }

            count = targets.Count;
            yield return new WaitForSeconds(1f);
        }

        FinishedShooting = true;
    }

    /// <summary>
    /// Stops every coroutine on this component, including a phase already running. It then
    /// refreshes AI and Player from the original sides and starts the coroutine for the current
    /// phase. Nothing starts once the turn count passes a positive maxTurns. Phases 3 and 5 start
    /// nothing, and phase 2 starts only when the AI has ordnance waves.
    /// </summary>
    public override void CustomUpdate() {
        StopAllCoroutines();
        try {
            AI = GameManager.singleton.originalP2;
            Player = GameManager.singleton.originalP1;
            if (GameManager.singleton.maxTurns > 0 && GameManager.singleton.turn > GameManager.singleton.maxTurns) {
                return;
            }

            switch (GameManager.singleton.turnPhase) {
                case 0:
                    if (AI.units.Count > 0) {
                        // Before each movement phase, the ship and enemy groupings are rebuilt
                        // with 60 as argument and the ship list is recreated, so createArmies
                        // works from this turn's state.
                        SetGroupedEnemyShips(60);
                        SetGroupedShips(60);
                        CreateShipList();
                        turnRoutine = StartCoroutine("PhaseMovement");
                    }

                    break;
                case 1:
                    if (AI.units.Count > 0) {
                        turnRoutine = StartCoroutine("PhaseShooting");
                    }

                    break;
                case 2:
                    if (AI.ordnanceWaves.Count > 0) {
                        turnRoutine = StartCoroutine("PhaseOrdnances");
                    }

                    break;
                case 3:
                    break;
                case 4:
                    if (AI.units.Count > 0) {
                        turnRoutine = StartCoroutine("PhaseTeleport");
                    }

                    break;
                case 5:
                    break;
            }
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Rolls through orderCheck and applies the order on success. On failure CurrentOrder becomes
    /// "No Order", so movement takes the default branch. canGetOrder stays false after a failure,
    /// so a caller must set it true before rolling again.
    /// </summary>
    private bool roll(GameObject ship) {
        orderCheck(ship);
        if (canGetOrder) {
            ApplyOrder();
            return true;
        }

        CurrentOrder = "No Order";
        return false;
    }

    /// <summary>
    /// Battleship movement. It rolls for the chosen order, with one reroll while rerolls remain. It
    /// then works out an aim point and turns CurrentOrder into the four values passed to
    /// MoveRotateShip. Any exception is logged and no move is made.
    /// </summary>
    protected override void ComputeMovementsBattleship() {
        try {
            var ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);

            // Short-circuit evaluation means the first roll happens only for real orders: not
            // while bracing, and not for "No Order" or "Collision". Example: with 2 rerolls left,
            // a failed roll leaves 1 and rolls once more, and the second result stands.
            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact &&
                CurrentOrder != "No Order" &&
                CurrentOrder != "Collision" && !roll(ship) && numberOfReroll > 0) {
                Debug.Log("Rerolled");
                numberOfReroll--;
                canGetOrder = true;
                roll(ship);
            }

            var target = GetBestBestWeaponChoice(ship);
            var closestObjective = getClosestObjectiveShip(ship);
            // Without an objective, a new GameObject is created at the origin and used as the
            // objective.
            if (closestObjective == null) {
                closestObjective = new GameObject();
                closestObjective.transform.position = Vector3.zero;
            }

            var validTarget = closestObjective.transform.position;
            var dist = Vector3.Distance(ship.transform.position, validTarget);
            var isthetravel = true;

            // Under a movement objective, the offsets below apply only when the ship has a
            // movement objective but no closest zone. In every other movement-objective case
            // isthetravel is false, and the aim stays on the objective.
            if (isMovementObjective()) {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones) == null) {
                    validTarget = closestObjective.transform.position;
                } else {
                    isthetravel = false;
                }
            }

            if (isthetravel) {
                // A ship already within one move of the objective, with no front weapons but guns
                // on a side, aims 10 units off along the objective's right axis. A weapon with
                // side 1 shifts the aim by -10, and one with side 2 by +10.
                if (dist < ship.GetComponent<ShipProfile>().Speed && !HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons)) {
                    if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) ||
                        HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons)) {
                        Vector3 rotator;
                        if (isthetravel) {
                            rotator = closestObjective.transform.right.normalized;
                        } else {
                            rotator = closestObjective.transform.right.normalized;
                        }

                        if (target.GetComponent<ShipWeapon>().side == 1) {
                            validTarget = validTarget + rotator * -10f;
                        } else if (target.GetComponent<ShipWeapon>().side == 2) {
                            validTarget = validTarget + rotator * 10f;
                        }
                    }
                }

                // Farther than one move away, the aim is pushed 40 units past the objective along
                // its forward axis.
                if (dist > ship.GetComponent<ShipProfile>().Speed) {
                    if (isthetravel) {
                        validTarget = validTarget + closestObjective.transform.forward.normalized * 40f;
                    } else {
                        validTarget = validTarget + closestObjective.transform.forward.normalized * 40f;
                    }
                }
            }

            // For Collision, the aim moves to the side of the celestial body nearer the ship. The
            // two candidate points are the body's centre plus or minus its right axis times box
            // width plus baseSize. The chosen side is then widened to box width plus 4 times
            // baseSize. Example: size.x 10 and baseSize 2 compare points 12 units out and aim 18
            // units out.
            if (CurrentOrder == "Collision") {
                var celest = getDangerousCelestial(ship);
                if (celest != null) {
                    validTarget =
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + 1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) <
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + -1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize)))
                            ? celest.transform.position + 1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                ship.GetComponent<ShipProfile>().baseSize *
                                4f))
                            : celest.transform.position + -1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                ship.GetComponent<ShipProfile>().baseSize *
                                4f));
                }
            }

            // Signed angle to the final aim point, negative when the aim lies to the left.
            var direction = validTarget - ship.transform.position;
            var angle = Vector3.Angle(ship.transform.forward, direction);
            if (Vector3.Cross(ship.transform.forward, direction).y < 0) {
                angle = -angle;
            }

            Debug.Log(CurrentOrder);


            // distFromTarget2 is measured from the point the mandatory move reaches, and decides
            // how far lock on goes.
            var mandatoryPos = ship.transform.position + ship.transform.forward * ship.GetComponent<ShipProfile>().MandatorySpeed;
            var distFromTarget2 = Vector3.Distance(mandatoryPos, validTarget);

            var toGo = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            var executedAngle = 0f;
            var forwardMovement = 0f;
            var toDeduce = 0f;
            var prof = ship.GetComponent<ShipProfile>();
            // Each order sets the four values passed to MoveRotateShip. All ahead uses full speed
            // with no turn. Retros uses zero and a positive MaxRotation turn. Lock on uses only
            // MandatorySpeed when that position is already within weapon range, and full speed
            // otherwise.
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
                toGo = prof.Speed;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
                toGo = 0;
                executedAngle = prof.MaxRotation;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
                if (distFromTarget2 < target.GetComponent<ShipWeapon>().range) {
                    toGo = prof.MandatorySpeed;
                } else {
                    toGo = prof.Speed;
                }
            } else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision") {
                // For reload, no order and collision, toGo is the larger of MandatorySpeed and
                // ToTurn. The turn is the signed angle capped at ±MaxRotation, and the rest of the
                // speed is kept only under a movement objective. Example: Speed 20, MandatorySpeed
                // 10, ToTurn 15, angle -60 and MaxRotation 45 give 15, -45, and 5 or 0.
                var toGoBis = prof.Speed;
                if (prof.MandatorySpeed < prof.ToTurn) {
                    toGo = prof.ToTurn;
                } else {
                    toGo = prof.MandatorySpeed;
                }

                toGoBis -= toGo;

                if (Mathf.Abs(angle) < prof.MaxRotation) {
                    executedAngle = angle;
                } else {
                    executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                }

                forwardMovement = toGoBis;
                if (!isMovementObjective()) {
                    forwardMovement = 0;
                }
            } else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
                // New heading moves ToTurn and turns a full MaxRotation toward the aim.
                toGo = prof.ToTurn;
                executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
            } else if (CurrentOrder == ScriptLocalization.UI.instinctBoard) {
                var toGoBis = prof.Speed;
                toGo = prof.ToTurn;
                toGoBis -= toGo;

                if (angle < prof.MaxRotation) {
                    executedAngle = angle;
                } else {
                    executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                }

                forwardMovement = toGoBis < distFromTarget2 ? toGoBis : distFromTarget2;
            }

            MoveRotateShip(toGo, executedAngle, forwardMovement, toDeduce);
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Cruiser movement uses the same roll and reroll as battleships. It aims directly at a mission
    /// point when one exists: the nearest movement zone, then the destruction target, then the
    /// mastering objective. That point is kept for the lock-on distance, a keep-or-destroy
    /// objective can override the aim, and new heading carries a remainder of the turn.
    /// </summary>
    protected override void ComputeMovementsCruiser() {
        try {
            var ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact &&
                CurrentOrder != "No Order" &&
                CurrentOrder != "Collision" && !roll(ship) && numberOfReroll > 0) {
                numberOfReroll--;
                canGetOrder = true;
                roll(ship);
            }

            var target = GetBestBestWeaponChoice(ship);
            var oC = getClosestObjectiveShip(ship);
            if (oC == null) {
                oC = new GameObject();
                oC.transform.position = Vector3.zero;
            }

            var validTarget = oC.transform.position;
            var dist = Vector3.Distance(ship.transform.position, validTarget);
            var isthetravel = true;

            if (isMovementObjective() && getMovementObjectiveGameObject(ship)) {
                validTarget = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform
                    .position;
            } else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) &&
                       getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship)) {
                validTarget = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship)
                    .transform.position;
            } else if (isMasterObjective() && getMasterObjectiveGameObject() &&
                       getClosestMasteringObj(ship)) {
                validTarget = getClosestMasteringObj(ship).transform.position;
            }

            // objective keeps the mission point before any offset, so dist2 and the lock-on
            // distance are measured to the unshifted target.
            var objective = validTarget;


            // Offsets apply only when this ship has no movement objective. dist is still the
            // distance to the closest objective ship, not to the mission point.
            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null) {
                if (dist < ship.GetComponent<ShipProfile>().Speed && !HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons)) {
                    if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) ||
                        HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons)) {
                        Vector3 rotator;
                        if (isthetravel && getClosestEnemyShip(ship)) {
                            rotator = oC.transform.right.normalized;
                        } else {
                            rotator = oC.transform.right.normalized;
                        }

                        if (target.GetComponent<ShipWeapon>().side == 1) {
                            validTarget = validTarget + rotator * -10f;
                        } else if (target.GetComponent<ShipWeapon>().side == 2) {
                            validTarget = validTarget + rotator * 10f;
                        }
                    }
                }

                if (dist > ship.GetComponent<ShipProfile>().Speed) {
                    if (isthetravel && oC) {
                        validTarget = validTarget + oC.transform.forward.normalized * 40f;
                    } else if (oC != null) {
                        validTarget = validTarget + oC.transform.forward.normalized * 40f;
                    }
                }
            }


            // A keep-or-destroy objective overrides every earlier aim point, though a Collision
            // order below can still replace it.
            if (isRecupObjective()) {
                validTarget = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform
                    .position;
            }

            if (CurrentOrder == "Collision") {
                var celest = getDangerousCelestial(ship);
                if (celest != null) {
                    validTarget =
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + 1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) <
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + -1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize)))
                            ? celest.transform.position + 1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                ship.GetComponent<ShipProfile>().baseSize *
                                4f))
                            : celest.transform.position + -1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                ship.GetComponent<ShipProfile>().baseSize *
                                4f));
                }
            }

            var direction = validTarget - ship.transform.position;
            var angle = Vector3.Angle(ship.transform.forward, direction);
            if (Vector3.Cross(ship.transform.forward, direction).y < 0) {
                angle = -angle;
            }

            var dist2 = Vector3.Distance(ship.transform.position, objective);

            var toGo = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            var executedAngle = 0f;
            var forwardMovement = 0f;
            var toDeduce = 0f;

            var prof = ship.GetComponent<ShipProfile>();
            // Lock on advances to weapon range short of the objective, kept between MandatorySpeed
            // and Speed. Example: MandatorySpeed 10, Speed 25 and range 30. An objective 50 away
            // gives 20, one 70 away gives 40 and is cut to 25, and one 35 away gives 5 and is
            // raised to 10.
            var distFromObjective = dist2 - (target ? target.GetComponent<ShipWeapon>().range : 0f);
            if (distFromObjective <= prof.MandatorySpeed) {
                distFromObjective = prof.MandatorySpeed;
            }

            if (distFromObjective >= prof.Speed) {
                distFromObjective = prof.Speed;
            }

            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
                toGo = prof.Speed;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
                toGo = 0;
                executedAngle = prof.MaxRotation;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
                toGo = distFromObjective;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision") {
                var toGoBis = prof.Speed;
                if (prof.MandatorySpeed < prof.ToTurn) {
                    toGo = prof.ToTurn;
                } else {
                    toGo = prof.MandatorySpeed;
                }

                toGoBis -= toGo;

                if (Mathf.Abs(angle) < prof.MaxRotation) {
                    executedAngle = angle;
                } else {
                    executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                }

                forwardMovement = toGoBis;
                if (!isMovementObjective()) {
                    forwardMovement = 0;
                }
            } else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
                toGo = prof.ToTurn;
                executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                // New heading also adds ToTurnBis minus ToTurn as forwardMovement. toDeduce holds
                // the part of the angle beyond MaxRotation, itself capped at MaxRotation, with the
                // angle's sign. Example: MaxRotation 45 with angle 120 turns 45, and the remainder
                // of 75 is capped to 45. An angle of -70 gives -45 and -25.
                forwardMovement = prof.ToTurnBis - prof.ToTurn;
                if ((Mathf.Abs(angle) - prof.MaxRotation) > prof.MaxRotation) {
                    toDeduce = prof.MaxRotation * (angle < 0 ? -1 : 1);
                } else {
                    toDeduce = (Mathf.Abs(angle) - prof.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }


            MoveRotateShip(toGo, executedAngle, forwardMovement, toDeduce);
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Escort movement. An escort closes on its objective the way a cruiser does, with its own
    /// profile: its speed, its distance before turning and its rotation. In a squadron only the
    /// first ship rolls for the squadron's order; the ships still in formation were given that
    /// order with it, so they follow squadOrder without a roll of their own.
    /// </summary>
    protected override void ComputeMovementsEscort() {
        try {
            var ship = GameManager.singleton.currentUnit;
            var prof = ship.GetComponent<ShipProfile>();

            // firstInSquad is set again on every squadron at the start of PhaseMovement.
            // ApplyOrder clears it after the first successful roll, so the members after that ship
            // follow squadOrder.
            if (!prof.notInSquadron && !prof.squadron.GetComponent<Squadron>().firstInSquad) {
                CurrentOrder = squadOrder;
            } else {
                CurrentOrder = getCustomOrder(ship);
                if (prof.currentOrder != GameManager.orders.braceForImpact &&
                    CurrentOrder != "No Order" &&
                    CurrentOrder != "Collision" && !roll(ship) && numberOfReroll > 0) {
                    numberOfReroll--;
                    canGetOrder = true;
                    roll(ship);
                }
            }

            var target = GetBestBestWeaponChoice(ship);
            var oC = getClosestObjectiveShip(ship);
            if (oC == null) {
                oC = new GameObject();
                oC.transform.position = Vector3.zero;
            }

            var validTarget = oC.transform.position;
            var dist = Vector3.Distance(ship.transform.position, validTarget);

            // The aim goes straight to a mission point when one exists: movement zone, then
            // destruction target, then mastering objective. objective keeps that point unshifted
            // for dist2.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship)) {
                validTarget = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform
                    .position;
            } else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) &&
                       getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship)) {
                validTarget = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship)
                    .transform.position;
            } else if (isMasterObjective() && getMasterObjectiveGameObject() &&
                       getClosestMasteringObj(ship)) {
                validTarget = getClosestMasteringObj(ship).transform.position;
            }

            var objective = validTarget;

            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null) {
                // A broadside-only escort within one move aims 10 units to the side of its target.
                if (dist < prof.Speed && target && !HasWeaponsInList(prof.frontWeapons)) {
                    if (HasWeaponsInList(prof.starboardWeapons) ||
                        HasWeaponsInList(prof.portsideWeapons)) {
                        var rotator = oC.transform.right.normalized;

                        if (target.GetComponent<ShipWeapon>().side == 1) {
                            validTarget = validTarget + rotator * -10f;
                        } else if (target.GetComponent<ShipWeapon>().side == 2) {
                            validTarget = validTarget + rotator * 10f;
                        }
                    }
                }

                // Farther than one move away, the aim is pushed 40 units past the objective ship
                // along its forward axis.
                if (dist > prof.Speed) {
                    validTarget = validTarget + oC.transform.forward.normalized * 40f;
                }
            }

            // A keep-or-destroy objective overrides the aim chosen so far.
            if (isRecupObjective()) {
                validTarget = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform
                    .position;
            }

            // The side choice around the celestial body uses the same formula as the battleship
            // and cruiser, with this escort's baseSize.
            if (CurrentOrder == "Collision") {
                var celest = getDangerousCelestial(ship);
                if (celest != null) {
                    validTarget =
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + 1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + prof.baseSize))) <
                        Vector3.Distance(ship.transform.position,
                            celest.transform.position + -1f *
                            (celest.transform.right *
                             (celest.GetComponent<BoxCollider>().size.x + prof.baseSize)))
                            ? celest.transform.position + 1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                prof.baseSize *
                                4f))
                            : celest.transform.position + -1f *
                              (celest.transform.right *
                               (celest.GetComponent<BoxCollider>().size.x +
                                prof.baseSize *
                                4f));
                }
            }

            var direction = validTarget - ship.transform.position;
            var angle = Vector3.Angle(ship.transform.forward, direction);
            if (Vector3.Cross(ship.transform.forward, direction).y < 0) {
                angle = -angle;
            }

            var dist2 = Vector3.Distance(ship.transform.position, objective);

            var toGo = prof.Speed;
            var executedAngle = 0f;
            var forwardMovement = 0f;
            var toDeduce = 0f;

            // Lock on advances to just inside weapon range, clamped between mandatory and full
            // speed. An escort with no gun to choose (a fire ship) closes on the target itself.
            var distFromObjective = dist2 - (target ? target.GetComponent<ShipWeapon>().range : 0);
            if (distFromObjective <= prof.MandatorySpeed) {
                distFromObjective = prof.MandatorySpeed;
            }

            if (distFromObjective >= prof.Speed) {
                distFromObjective = prof.Speed;
            }

            // The orders map to MoveRotateShip values exactly as for cruisers: retros turns a
            // positive MaxRotation in place, and reload, no order and collision move the larger of
            // MandatorySpeed and ToTurn before a capped turn.
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
                toGo = prof.Speed;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
                toGo = 0;
                executedAngle = prof.MaxRotation;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
                toGo = distFromObjective;
            } else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision") {
                var toGoBis = prof.Speed;
                if (prof.MandatorySpeed < prof.ToTurn) {
                    toGo = prof.ToTurn;
                } else {
                    toGo = prof.MandatorySpeed;
                }

                toGoBis -= toGo;

                if (Mathf.Abs(angle) < prof.MaxRotation) {
                    executedAngle = angle;
                } else {
                    executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                }

                forwardMovement = toGoBis;
                if (!isMovementObjective()) {
                    forwardMovement = 0;
                }
            } else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
                toGo = prof.ToTurn;
                executedAngle = prof.MaxRotation * (angle < 0 ? -1 : 1);
                // As for cruisers, new heading adds ToTurnBis minus ToTurn as forwardMovement, and
                // toDeduce keeps the signed part of the angle beyond MaxRotation, capped at
                // MaxRotation.
                forwardMovement = prof.ToTurnBis - prof.ToTurn;
                if ((Mathf.Abs(angle) - prof.MaxRotation) > prof.MaxRotation) {
                    toDeduce = prof.MaxRotation * (angle < 0 ? -1 : 1);
                } else {
                    toDeduce = (Mathf.Abs(angle) - prof.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }

            // The four values go to MoveRotateShip in this order: toGo, executedAngle,
            // forwardMovement, toDeduce.
            MoveRotateShip(toGo, executedAngle, forwardMovement, toDeduce);
        } catch (Exception e) {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }
}
