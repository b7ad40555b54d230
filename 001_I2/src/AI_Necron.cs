/*
 * Drives the fleet of the second player (GameManager.originalP2) through a turn-based space
 * battle, with one coroutine per phase. CustomUpdate cancels any routine this component is still
 * running and starts the one for the current turnPhase. In movement, PhaseMovement pools ships
 * into CustomArmies aimed at enemy groups. It then sends each selected ship through
 * StepCustomOrder to the base class, whose ComputeMovements overrides here pick an order with
 * getCustomOrderSubroutine, test it with roll and turn it into speeds and turn angles for
 * MoveRotateShip. In shooting, each ship may fire a star pulse and then fires two volleys through
 * ShootShipCoroutine: first at ships only, then at ordnance as well. The fields canGetOrder and
 * numberOfReroll, with the inherited squadOrder, link the order checks of one ship to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;

public class AI_Necron : I_ArtificialIntelligence
{
    /// <summary>
    /// When true, ShootShipCoroutine leaves ordnance waves out of its targets. PhaseShooting sets
    /// it true for a ship's first volley and false for the second, so other targets are shot before
    /// ordnance.
    /// </summary>
    private bool ignoreOrdnances = true;
    /// <summary>
    /// Stays true until an order check fails in a movement phase. After that, orderCheck skips
    /// GameManager's test and roll fails at once, so later ships get no order. PhaseMovement and
    /// each reroll set it back to true.
    /// </summary>
    private bool canGetOrder = true;
    /// <summary>
    /// Rerolls left for failed order checks. Nothing in this class restores the count; it is only
    /// decremented, so the two rerolls are spent over the component's life, not per turn.
    /// </summary>
    private int numberOfReroll = 2;
    // Use this for initialization

    void Awake()
    {

    }

    void Start()
    {
        Init();
        CreateShipList();
        InitTableLimits();

    }



    public override void CreateShipList()
    {
        base.CreateShipList();
    }

    /// <summary>
    /// Applies CurrentOrder only while no check has failed. For a ship in a squadron it stores the
    /// order in squadOrder and clears firstInSquad, so the squadron's later ships take that order
    /// in ComputeMovementsEscort without rolling.
    /// </summary>
    public override void ApplyOrder()
    {
        if (canGetOrder)
        {
            base.ApplyOrder();
            try
            {
                // A failure here, such as a ship with no ShipProfile, is logged; the order applied
                // by the base call stays in force.
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron)
                {
                    squadOrder = CurrentOrder;
                    GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Asks GameManager to test the ship's order only while canGetOrder is true. One failure
    /// latches the flag false, and later calls leave it false without asking again.
    /// </summary>
    void orderCheck(GameObject ship)
    {
        if (canGetOrder)
        {
            canGetOrder = GameManager.singleton.orderCheck(ship, false);
        }
    }


	//__________________________________
	// Do steps, differs with gamemodes

    /// <summary>
    /// StepCustomOrders this instance.
    /// </summary>

    private IEnumerator StepCustomOrder(GameObject ship)
    {
        // The ship is made current before the base class computes its move, because each
        // ComputeMovements override in this class reads GameManager.singleton.currentUnit.
        GameManager.singleton.currentUnit = ship;
        CallComputeMovements(ship);
        yield return null;
    }



    //PhaseOrdnances

    public IEnumerator PhaseOrdnances()
    {
        // Waits out a pause, then the phase-change display; nothing else is done for ordnance in
        // this routine.
        while (IAIPaused)
        {
            yield return new WaitForEndOfFrame();
        }

        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }

    }
    //--------------------


    public IEnumerator PhaseShooting()
    {
        // Runs ship by ship while the phase is shooting (1), the AI is the current player and
        // hasShipToPlay is true.
        while (GameManager.singleton.turnPhase == 1 && GameManager.singleton.currentPlayer == AI && hasShipToPlay())
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }

            // A missing or hulked current unit is skipped: the next ship is selected, and after
            // half a second this pass goes on with whatever unit is now current.
            if (GameManager.singleton.currentUnit == null || GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(0.5f);
            }

            GameObject ship = GameManager.singleton.currentUnit;
            if (ship && ship.GetComponent<ShipProfile>().squadron)
            {
                // Records whether the ship's squadron is grouped; it is read at the end of the
                // ship's turn to set squadOrdnanceGroup.
                GameManager.singleton.squadronIsGrouped =
                    GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }




            if (ship)
            {


                // Only dorsal weapons are searched for a star pulse, and the pulse is used only
                // while its Force is above zero.
                GameObject pulse = ship.GetComponent<ShipProfile>().dorsalWeapons.Find(go => go.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.starpulse);

                if (
                    pulse != null &&
                    pulse.GetComponent<ShipWeapon>().Force > 0)
                {

                    bool hasTarget = false;
                    // The test is distance alone: any enemy unit within 20 units of the ship, on
                    // any side, is enough to fire the pulse.
                    foreach (GameObject enemy in Player.units)
                    {
                        float distance = Vector3.Distance(enemy.transform.position, ship.transform.position);
                        if (distance <= 20.0f)
                        {
                            hasTarget = true;
                        }

                    }

                    if (hasTarget)
                    {
                        // The pulse is selected with an empty target list and fired through
                        // GameManager. The routine waits for selectedWeapon to clear, then adds
                        // 1.5 seconds before the normal volleys.
                        GameManager.singleton.selectWeapon(pulse, new List<GameObject>());
                        GameManager.singleton.AI_starpulseShoot();

                        while (GameManager.singleton.selectedWeapon)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        yield return new WaitForSeconds(1.5f);
                    }
                }

				// Two volleys in a fixed order. The first, with ignoreOrdnances true, leaves
				// ordnance waves out; the second adds them. Each waits for FinishedShooting from
				// ShootShipCoroutine or for the unit to disappear.
				FinishedShooting = false;
				ignoreOrdnances = true;
				ShootShip();
				while (GameManager.singleton.currentUnit && !FinishedShooting)
				{
					yield return new WaitForSeconds(0.1f);
				}
				// If the unit was cleared during the volley, the rest of this ship's turn is
				// skipped and the outer loop selects another ship.
				if (GameManager.singleton.currentUnit == null)
				{
					continue;
				}
				FinishedShooting = false;
				ignoreOrdnances = false;
				ShootShip();
				while (GameManager.singleton.currentUnit && !FinishedShooting)
				{
					yield return new WaitForSeconds(0.1f);
				}
				if (GameManager.singleton.currentUnit == null)
				{
					continue;
				}
				// Grouped ordnance is flagged only for a ship in a squadron whose squadron was
				// grouped when this ship's turn began.
				GameManager.singleton.squadOrdnanceGroup = !ship.GetComponent<ShipProfile>().notInSquadron &&
					GameManager.singleton.squadronIsGrouped;

                // Ends the ship's shooting and deselects it, so the next pass starts with no
                // current unit and selects the next ship.
                GameManager.singleton.finishShooting();
                GameManager.singleton.AI_UnselectShip();
            }
        }

    }



    /// <summary>
    /// Picks the ship's preferred weapon. Dorsal and front weapons are pooled, portal and sepulchre
    /// weapons are removed, the rest are ordered by WeaponComparer and the first is returned. A
    /// null ship gives null. A ship with no weapon left makes the index throw; that is logged and
    /// gives null, which callers treat as having no weapon.
    /// </summary>
    public GameObject GetBestBestWeaponChoice(GameObject ship)
    {
        if (ship == null)
        {
            return null;
        }
        try
        {
            List<GameObject> _availableWeapons = new List<GameObject>();
            GameObject _target = getClosestObjectiveShip(ship) ? getClosestObjectiveShip(ship) : null;
            Vector3 _objective = _target ? _target.transform.position : Vector3.zero;
            Vector3 _vector = _objective - ship.transform.position;
            float _targetAngle = Vector3.Angle(ship.transform.forward, _vector);
            if (Vector3.Cross(ship.transform.forward, _vector).y < 0)
            {
                _targetAngle = -_targetAngle;
            }

            ShipProfile _profile = ship.GetComponent<ShipProfile>();

            _availableWeapons.AddRange(_profile.dorsalWeapons);
            _availableWeapons.AddRange(_profile.frontWeapons);


            for (int i = 0; i < _availableWeapons.Count; i++)
            {
                // After a removal, i becomes -1 so the loop restarts at index 0 and rechecks the
                // shifted list from the start.
                if (_availableWeapons[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.portal
                   || _availableWeapons[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.sepulchre)
                {
                    _availableWeapons.Remove(_availableWeapons[i]);
                    i = -1;
                }
            }



            _availableWeapons.Sort(new WeaponComparer());

            return _availableWeapons[0];
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            return null;
        }

    }

    /// <summary>
    /// Chooses the order a ship should try: a localized order name, or the plain strings "No Order"
    /// and "Collision". Checks run in a fixed order and the first match returns. The order is:
    /// bracing or the first turn of examen mode, no usable weapon, leaving the table, movement and
    /// mastering objectives, a celestial to avoid, an impossible turn, a lock-on, then range and
    /// angle cases that end in reload or no order. Any exception also gives "No Order".
    /// </summary>
    protected override string getCustomOrderSubroutine(GameObject ship)
    {
        if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact)
        {
            return "No Order";
        }

        if (ship == null || (GameManager.singleton.mode.gameModeVar == gameMode.EGameMode.examen && GameManager.singleton.turn == 1))
        {
            return "No Order";
        }
        else
        {
            try
            {
                GameObject _bestWpn = GetBestBestWeaponChoice(ship);

                if (_bestWpn == null)
                {
                    return "No Order";
                }



                // With no objective ship, the target point is the world origin.
                GameObject _target = getClosestObjectiveShip(ship);
                Vector3 _objective = _target ? _target.transform.position : Vector3.zero;
                Vector2 _forwardArcMinMax = getAngleReachable(_bestWpn);
                // Forward Arc
                float _distance = Vector3.Distance(ship.transform.position, _objective);
                Vector3 _vector = _objective - ship.transform.position;
                // Vector3.Angle is unsigned, 0 to 180. A negative cross product y flips the sign,
                // so with Unity's axes a target on the ship's left gives a negative angle and one
                // on the right a positive one.
                float _targetAngle = Vector3.Angle(ship.transform.forward, _vector);
                if (Vector3.Cross(ship.transform.forward, _vector).y < 0)
                {
                    _targetAngle = -_targetAngle;
                }

               



                // PAS DE MOVEMENT
                Vector3 _shipMandatorySpeedObjective = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().MandatorySpeed;

                Vector3 _shipSpeedObjective = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().Speed;
                float _distanceMandatory = Vector3.Distance(_shipMandatorySpeedObjective, _objective);
                float _distanceMax = Vector3.Distance(_shipSpeedObjective, _objective);

                // A 1 by 1 rect at the point reached by going straight at MandatorySpeed, on the
                // table's x/z plane. If it lies outside TableLimits, retros is chosen; the
                // movement code turns that into no advance and a full turn.
                Rect _shipMoveRect = new Rect(_shipMandatorySpeedObjective.x, _shipMandatorySpeedObjective.z, 1, 1);

                bool hasBlatantCollision = false;

                if (!TableLimits.Overlaps(_shipMoveRect) && !hasBlatantCollision)
                {
                    return ScriptLocalization.UI.instinctRetros;
                }

                //move to movementTarget


                if (isMovementObjective() && getMovementObjectiveGameObject(ship) &&
                    getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship))
                {
                    // A movement mission always returns inside this block. All ahead is chosen
                    // when the closest zone is over 50 units away and the inertial drive is
                    // intact. Retros is chosen when the zone is nearer than half Speed. Otherwise
                    // the ship reloads if needed, else gets no order. Example: with Speed 20, a
                    // zone 8 away gives retros and a zone 30 away gives reload or no order.
                    if (Vector3.Distance(ship.transform.position, getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) > 50
                        && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.inertialDriveDamaged))
                    {
                        return ScriptLocalization.UI.instinctAllAhead;
                    }
                    else if (Vector3.Distance(ship.transform.position, getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) < ship.GetComponent<ShipProfile>().Speed / 2)
                    {
                        return ScriptLocalization.UI.instinctRetros;
                    }
                    else if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    else
                    {
                        return "No Order";
                    }
                }



                // A mastering objective closer than half Speed also takes retros. With Speed 20,
                // that means any mastering point under 10 units away.
                if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship) &&
                    Vector3.Distance(ship.transform.position, getClosestMasteringObj(ship).transform.position) < ship.GetComponent<ShipProfile>().Speed / 2f)
                {
                    return ScriptLocalization.UI.instinctRetros;
                }


                // "Collision" is not a localized order. The movement methods steer around
                // getDangerousCelestial for it, and it is never rolled for.
                if (isDangerousCelestialInFront(ship) && canEscapedangerousCelestialinFront(ship))
                {
                    return "Collision";
                }




                //Turn not possible
                if (_targetAngle <= -90 || _targetAngle >= 90)
                {
                    // Only for targets 90 degrees or more off the bow. The ternary binds looser
                    // than '-' and '>', so the limit is 5 when Speed exceeds the number of blast
                    // markers touching the ship, else 0. Example: ToTurn 10, Speed 15 and one
                    // marker give 10 > 5, so a ship that cannotTurn takes retros.
                    if (ship.GetComponent<ShipProfile>().ToTurn > (ship.GetComponent<ShipProfile>().Speed - GameManager.singleton.countBlastMarkersInContact(ship) > 0 ? 5 : 0) && ship.GetComponent<ShipProfile>().cannotTurn)
                    {
                        return ScriptLocalization.UI.instinctRetros;
                    }
                }

                // Lock on is chosen when the target lies inside the weapon's arc and within its
                // range from the current position, from the MandatorySpeed point or from the full
                // Speed point.
                if (_bestWpn && _targetAngle >= _forwardArcMinMax.x && _targetAngle <= _forwardArcMinMax.y && (
                        (_distance <= _bestWpn.GetComponent<ShipWeapon>().range) ||
                        (_distanceMandatory <= _bestWpn.GetComponent<ShipWeapon>().range) ||
                        (_distanceMax <= _bestWpn.GetComponent<ShipWeapon>().range)))
                {
                    return ScriptLocalization.UI.instinctLockOn;
                }

                // Out of range even at full speed
                if (_bestWpn && _distanceMax > _bestWpn.GetComponent<ShipWeapon>().range)
                {
                    // The target is beyond range even at full speed; every path in this block
                    // gives reload if needed, else no order.
                    if (_bestWpn.GetComponent<ShipWeapon>().range <= 0 && _distanceMax < ship.GetComponent<ShipProfile>().Speed * 2f)
                    {
                        if (ship.GetComponent<ShipProfile>().hasToReload)
                        {
                            return ScriptLocalization.UI.instinctReload;
                        }
                        return "No Order";
                    }
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }

                // From here the full-Speed point is within range, so lock-on failed on angle
                // alone; the remaining checks handle a target in range but outside the arc. A
                // full-Speed point under 24 units from the target gives reload or no order.
                if (_distanceMax < 24f)
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }

                // If rotating would bring the weapon to bear, the ship only reloads if needed.
                if (_bestWpn && canShootEnemyAfterRotating(ship, _objective, _bestWpn))
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }

                // For a target almost astern, beyond 170 degrees and past MaxRotation: a cruiser
                // takes a new heading, a battleship only reloads if needed, and any other category
                // gets no order.
                if (Mathf.Abs(_targetAngle) > ship.GetComponent<ShipProfile>().MaxRotation && Mathf.Abs(_targetAngle) > 170f)
                {
                    if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                    {
                        return ScriptLocalization.UI.instinctNewHeading;
                    }
                    else if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship && ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    else
                    {
                        return "No Order";
                    }
                }
                // Any case not handled above reloads if needed, and otherwise falls through to "No
                // Order".
                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }

            }
            catch (Exception e)
            {
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
            return "No Order";
        }
    }
    /// <summary>
    /// Builds up to loopStop armies, one per enemy group. Each army starts from a random ship,
    /// claims the enemy group nearest it and takes more ships until its hull-point budget is used.
    /// availableShips is the caller's list and loses every ship placed, so the ships left
    /// afterwards go to the backup loop in PhaseMovement. An exception stops the building, and
    /// armies already added are kept.
    /// </summary>
    private void createArmies(int loopStop, List<GameObject> availableShips, int totalFleetValue, int totalEnemyValue)
    {
        try
        {
            for (int i = 0; i < loopStop; i++)
            {
                // Stops early when there are more enemy groups than ships.
                if (availableShips.Count <= 0)
                {
                    break;
                }
                CustomArmy _army = new CustomArmy();
                GameObject _chief = availableShips[UnityEngine.Random.Range(0, availableShips.Count)];
                availableShips.Remove(_chief);
                _army.chief = _chief;
                _army.ships.Add(_chief);
                _army.value += _chief.GetComponent<ShipProfile>().HullPoints;


                // Removing the group from GroupedEnemyShips keeps a later army from claiming it.
                List<GameObject> _objective = getClosestGroupedEnemies(_army.chief);
                GroupedEnemyShips.Remove(_objective);
                totalEnemyValue = Mathf.Max(1, totalEnemyValue); // try to avoid division by 0
                int _objValue = getFleetValue(_objective);
                // The budget is this group's share of all enemy value, applied to the fleet's hull
                // points. The first product uses integer division, so the percentage is rounded
                // down. Example: a group of 30 out of 90 gives 3000/90 = 33, and a fleet of 120
                // gets 120*33/100 = 39.6, cast to 39.
                float _ratio = _objValue * 100 / totalEnemyValue;
                int _availableHpForShips = (int)(totalFleetValue * _ratio / 100);
                // The chief's own hull points are not taken from the budget. Ships are added one
                // at a time by getLowestShip near the latest chief, and the last one may overshoot
                // the budget. Each added ship becomes the chief, so the next pick is measured from
                // it.
                while (_availableHpForShips > 0 && availableShips.Count > 0)
                {
                    GameObject _selectedShip = getLowestShip(availableShips, _army.chief.transform.position);
                    _availableHpForShips -= _selectedShip.GetComponent<ShipProfile>().HullPoints;
                    availableShips.Remove(_selectedShip);
                    _army.ships.Add(_selectedShip);
                    _army.value += _selectedShip.GetComponent<ShipProfile>().HullPoints;//add the ship to the army
                    _army.chief = _selectedShip;
                }
                GameObject _armyInterest;
                // The army's point of interest is a destruction target inside its enemy group,
                // else the closest zone of a movement objective, else the group's first ship.
                if (isDestroyObjective() && _objective.Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, _army.chief)))
                {
                    _armyInterest = getObjectiveGameObject(missionObjective.objectiveType.destruction, _army.chief);
                }
                else if (isMovementObjective() && getMovementObjectiveGameObject(_army.chief) && getClosestZone(getMovementObjectiveGameObject(_army.chief).objectiveZones, _army.chief))
                {
                    _armyInterest = getClosestZone(getMovementObjectiveGameObject(_army.chief).objectiveZones);
                }
                else
                {
                    _armyInterest = _objective[0];
                }

                // The objective and the interest's forward, left and right axes are stored as
                // Vector3 values, so they do not follow the object when it moves later.
                _army.objective = _armyInterest.transform.position;
                _army.forward = _armyInterest.transform.forward;
                _army.left = _armyInterest.transform.right * -1f;
                _army.right = _armyInterest.transform.right;

                CustomArmies.Add(_army);
            }

        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Reorders the current player's units. Ships with a movement objective that has a closest zone
    /// come first, all others after, and each part keeps its earlier relative order. The units list
    /// is replaced by a new list.
    /// </summary>
    private void sortObjectiveShips()
    {

        List<GameObject> _units = new List<GameObject>();
        List<GameObject> _objUnits = new List<GameObject>();
        try
        {





            foreach (GameObject unit in GameManager.singleton.currentPlayer.units)
            {
                if (getMovementObjectiveGameObject(unit) && getClosestZone(getMovementObjectiveGameObject(unit).objectiveZones, unit))

                {
                    _units.Add(unit);
                }
                else
                {
                    _objUnits.Add(unit);
                }
            }

            GameManager.singleton.currentPlayer.units = _units;
            GameManager.singleton.currentPlayer.units.AddRange(_objUnits);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }


    }

    //PhaseMovement
    public IEnumerator PhaseMovement()
    {
        // Waits out a pause and the phase-change display before planning the whole movement phase.
        while (IAIPaused)
        {
            yield return new WaitForEndOfFrame();
        }

        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // A new movement phase clears any failed order check from the last one.
        canGetOrder = true;

        if (isMovementObjective())
        {
            sortObjectiveShips();
        }
        // Armies are rebuilt from scratch in each movement phase.
        CustomArmies.Clear();


        List<GameObject> _availableShips = new List<GameObject>();


        foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
        {
            _availableShips.Add(ship);

            if (ship.GetComponent<ShipProfile>().squadron)
            {
                // Every squadron starts the phase with firstInSquad true, so its first ship to
                // move rolls the order for the rest.
                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = true;
            }
        }



        // Both totals come from getFleetValue; createArmies uses them to share the fleet's value
        // out between enemy groups.
        int _totalEnemyValue = getFleetValue(Player.units);
        int _totalFleetValue = getFleetValue(_availableShips);
        // Reversed, so the backup loop below visits ships from the end of the units list first.
        _availableShips.Reverse();
        // One army per enemy group; createArmies removes every ship it places from
        // _availableShips.
        createArmies(GroupedEnemyShips.Count, _availableShips, _totalFleetValue, _totalEnemyValue);
        //backupShips reamining
        if (_availableShips.Count > 0)
        {
            foreach (GameObject ship in _availableShips)
            {
                // Each left-over ship joins the army getLowestArmy returns. Only when that is null
                // is a new army made, led by this ship, and later left-over ships may then join
                // it.
                CustomArmy _army = getLowestArmy();
                if (_army == null)
                {

                    _army = new CustomArmy();
                    _army.chief = ship;
                    Vector3 _objTarget;
                    // The new army's objective is a destruction target in the first enemy group,
                    // else the closest movement zone, else the first ship of the first group, else
                    // the world origin.
                    if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && isDestroyObjective() && GroupedEnemyShips[0].Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, _army.chief)))
                    {
                        _objTarget = getObjectiveGameObject(missionObjective.objectiveType.destruction, _army.chief).transform.position;
                    }
                    else if (isMovementObjective() && getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones))
                    {
                        _objTarget = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones).transform.position;
                    }
                    else
                    if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && GroupedEnemyShips[0][0] != null)
                    {

                        _objTarget = GroupedEnemyShips[0][0].transform.position;
                    }
                    else
                    {
                        _objTarget = Vector3.zero;
                    }

                    _army.objective = _objTarget;
                    CustomArmies.Add(_army);
                }
                _army.value += ship.GetComponent<ShipProfile>().HullPoints;//add the ship to the army
                _army.ships.Add(ship);
            }
        }



        //start steps
        while (GameManager.singleton.turnPhase == 0 &&
               GameManager.singleton.currentPlayer == AI &&
               hasShipToPlay())
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }

            // With no current unit, the next ship is selected, and the rest of this pass works on
            // whatever unit is now current.
            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(0.1f);
            }

            // Any move coroutine left from the last pass is stopped before this ship is handled.
            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
            }
            moveRoutine = null;

            // Hulks are moved by GameManager, and the routine waits until movementOver is set or
            // the unit is cleared.
            if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.movementOver = false;
                GameManager.singleton.AI_moveHulk(GameManager.singleton.currentUnit);

                while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null)
                {

                    yield return null;
                }
            }
            else if (GameManager.singleton.currentUnit && !GameManager.singleton.currentUnit.GetComponent<CurrentState>().actionTaken)
            {
                // Started by name so it can be stopped by name below. The loop waits until the
                // move sets FinishedMoving or the unit is cleared.
                StartCoroutine("StepCustomOrder", GameManager.singleton.currentUnit);
                FinishedMoving = false;
                while (!FinishedMoving && GameManager.singleton.currentUnit != null)
                {
					if(GameManager.singleton.currentUnit == null){
						FinishedMoving = true;
					}
                    yield return new WaitForSeconds(0.1f);
                }
                StopCoroutine("StepCustomOrder");
            }
            moveRoutine = null;
            //Relache movement

			GameManager.singleton.validateMovement(true);
            // After the move is validated, a squadron whose movement has started goes straight on
            // to the next ship. Any other ship is deselected, and the next pass selects one.
            if(GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron != null
			    && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().movementStarted == true){
                GameManager.singleton.selectNextShip();
            }else{
				GameManager.singleton.AI_UnselectShip();
			}

            yield return new WaitForSeconds(0.1f);


        }
        yield return new WaitForSeconds(0.1f);

    }

    /// <summary>
    /// The volley runs as a coroutine, so callers poll FinishedShooting rather than waiting on this
    /// call.
    /// </summary>
    override protected void ShootShip()
    {
        StartCoroutine("ShootShipCoroutine");
    }

    /// <summary>
    /// Fires the current unit's weapons until no target remains. Targets come from
    /// GameManager.availableTargets with hulks dropped, and with ordnance waves also dropped while
    /// ignoreOrdnances is true. After each shootSubPhase it waits for the weapon to clear, selects
    /// the unit again and rebuilds the list; the loop ends only when the rebuilt list is empty.
    /// </summary>
    private IEnumerator ShootShipCoroutine()
    {
        FinishedShooting = false;
        // The lightning firepower count starts again at zero for each volley.
        GameManager.singleton.lightningFirepowerShootedThisShip = 0;
        // The unit is kept so that it can be selected again after each shot.
        GameObject _unit = GameManager.singleton.currentUnit;
        List<GameObject> _availableTargets = GameManager.singleton.availableTargets;
        _availableTargets.RemoveAll(ob => ob != null && ob.GetComponent<ShipProfile>() != null && ob.GetComponent<ShipProfile>().isHulk);
        List<GameObject> _targets = new List<GameObject>();
        foreach (GameObject go in _availableTargets)
        {
            if (go && ignoreOrdnances)
            {
                if (!go.CompareTag("ordnanceWave"))
                {
                    _targets.Add(go);
                }
            }
            else if (go)
            {
                _targets.Add(go);
            }
        }
        int _count = _targets.Count;
        if (_count > 0)
        {
            // One second of delay before the first shot, only when there is something to shoot.
            yield return new WaitForSeconds(1.0f);
        }

        while (_count > 0)
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }



            shootSubPhase(_targets);
            while (GameManager.singleton.selectedWeapon)
            {
                yield return new WaitForSeconds(0.1f);
            }

            GameManager.singleton.AI_SelectShip(_unit);

            _availableTargets = GameManager.singleton.availableTargets;
            _availableTargets.RemoveAll(ob => ob.GetComponent<ShipProfile>() != null && ob.GetComponent<ShipProfile>().isHulk);
            _targets = new List<GameObject>();
            foreach (GameObject go in _availableTargets)
            {
                if (ignoreOrdnances)
                {
                    if (!go.CompareTag("ordnanceWave"))
                    {
                        _targets.Add(go);
                    }
                }
                else
                {
                    _targets.Add(go);
                }
            }
            _count = _targets.Count;
            yield return new WaitForSeconds(1f);
        }
        FinishedShooting = true;
        yield break;
    }

    /// <summary>
    /// Starts the routine for the current phase: 0 movement, 1 shooting, 2 ordnance, 4 teleport; 3
    /// and 5 start nothing. StopAllCoroutines first cancels whatever this component was still
    /// running. Nothing starts once the turn count passes a positive maxTurns.
    /// </summary>
    public override void CustomUpdate()
    {
        StopAllCoroutines();


        try
        {


            // The AI always plays originalP2 and treats originalP1 as the enemy.
            AI = GameManager.singleton.originalP2;
            Player = GameManager.singleton.originalP1;

            if (GameManager.singleton.maxTurns > 0 && GameManager.singleton.turn > GameManager.singleton.maxTurns)
            {
                return;
            }

            switch (GameManager.singleton.turnPhase)
            {
                // Move Phase
                case 0:
                    if (AI.units.Count > 0)
                    {
                        // Enemy and own groupings and the ship list are rebuilt before
                        // PhaseMovement, which reads GroupedEnemyShips.
                        SetGroupedEnemyShips(60);
                        SetGroupedShips(60);
                        CreateShipList();
                        turnRoutine = StartCoroutine("PhaseMovement");
                    }
                    break;
                // Shooting Phase
                case 1:
                    if (AI.units.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseShooting");
                    }
                    break;
                // Ordnance Phase
                case 2:
                    // The ordnance phase starts only if the AI has ordnance waves; its ship count
                    // is not checked.
                    if (AI.ordnanceWaves.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseOrdnances");
                    }
                    break;
                case 3:
                    break;
                // Teleport Phase
                case 4:
                    if (AI.units.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseTeleport");
                    }
                    break;
                case 5:
                    break;


            }

        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

    }

    /// <summary>
    /// Makes one order test. On a pass, the order is applied and true is returned; on a fail,
    /// CurrentOrder becomes "No Order". While canGetOrder is already false, the test is skipped and
    /// roll fails at once.
    /// </summary>
    bool roll(GameObject ship)
    {
        orderCheck(ship);
        if (canGetOrder)
        {
            ApplyOrder();
            return true;
        }
        CurrentOrder = "No Order";
        return false;
    }

    /// <summary>
    /// Battleship movement. The order comes from getCustomOrder and is rolled unless the ship is
    /// bracing or the order is "No Order" or "Collision"; a failed roll with rerolls left resets
    /// canGetOrder and rolls once more. The aim point is then offset, or moved beside an obstacle.
    /// Finally the order becomes a speed, a turn and an extra speed for MoveRotateShip.
    /// </summary>
    override protected void ComputeMovementsBattleship()
    {
        try
        {
            GameObject _unit = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
            
            // roll runs inside the condition only after the other tests pass, since &&
            // short-circuits. A failed roll sets CurrentOrder to "No Order", and it stays so if
            // the reroll also fails.
            if (_unit.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(_unit) && numberOfReroll > 0)
            {
                Debug.Log("Rerolled");
                numberOfReroll--;
                canGetOrder = true;
                roll(_unit);
            }

            // Turn to 2D position
            GameObject _wpnBestChoice = GetBestBestWeaponChoice(_unit);
            GameObject _highPriorityTarget = getClosestObjectiveShip(_unit);
            if (_highPriorityTarget == null)
            {
                // With no objective ship, a new GameObject at the origin is used as the target, so
                // the steps below always have a transform to read.
                _highPriorityTarget = new GameObject();
                _highPriorityTarget.transform.position = Vector3.zero;
            }


            Vector3 _objective = _highPriorityTarget.transform.position;
            float _distance = Vector3.Distance(_unit.transform.position, _objective);

            // In a movement mission the offsets below are kept only when the ship has a movement
            // objective with no closest zone. In every case the battleship still aims at the
            // objective ship.
            bool _isTMPObj = true;
            if (isMovementObjective())
            {
                if (getMovementObjectiveGameObject(_unit) && getClosestZone(getMovementObjectiveGameObject(_unit).objectiveZones) == null)
                {
                    _objective = _highPriorityTarget.transform.position;
                }
                else
                {
                    _isTMPObj = false;
                }
            }

            if (_isTMPObj)
            {
                // Side offset, for a target closer than Speed when the ship has no front weapons
                // but has broadside ones. The aim moves 10 units along the target's right axis: to
                // its left for a side 1 weapon, to its right for side 2.
                if (_distance < _unit.GetComponent<ShipProfile>().Speed && !HasWeaponsInList(_unit.GetComponent<ShipProfile>().frontWeapons))
                {


                    if (HasWeaponsInList(_unit.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(_unit.GetComponent<ShipProfile>().portsideWeapons))
                    {
                        Vector3 _objectiveSidePosition;
                        if (_isTMPObj)
                        {
                            _objectiveSidePosition = _highPriorityTarget.transform.right.normalized;
                        }
                        else
                        {

                            _objectiveSidePosition = _highPriorityTarget.transform.right.normalized;
                        }
                        if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 1)
                        {
                            _objective += _objectiveSidePosition * -10;
                        }
                        else if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 2)
                        {
                            _objective += _objectiveSidePosition * 10;
                        }

                    }
                }

                // A target farther away than Speed is led: the aim moves 40 units ahead of it
                // along its forward axis.
                if (_distance > _unit.GetComponent<ShipProfile>().Speed)
                {
                    if (_isTMPObj)
                    {

                        _objective += _highPriorityTarget.transform.forward.normalized * 40;
                    }
                    else
                    {
                        _objective += _highPriorityTarget.transform.forward.normalized * 40;
                    }
                }
            }

            if (CurrentOrder == "Collision")
            {
                GameObject _obstacle = getDangerousCelestial(_unit);
                if (_obstacle != null)
                {
                    // Steers to the side of the obstacle nearer the ship. Each side is tested at
                    // the collider's x size plus baseSize along the obstacle's right axis, and the
                    // aim is set further out, at size plus four times baseSize. Example: size 10
                    // and baseSize 2 test points 12 units to either side and aim 18 units out.
                    _objective = Vector3.Distance(_unit.transform.position, _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize))) <
                Vector3.Distance(_unit.transform.position, _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize))) ? _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize * 4)) : _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize * 4));
                }
            }

            Vector3 _vector = _objective - _unit.transform.position;
            float _targetAngle = Vector3.Angle(_unit.transform.forward, _vector);
            if (Vector3.Cross(_unit.transform.forward, _vector).y < 0)
            {
                _targetAngle = -_targetAngle;
            }



            Debug.Log(CurrentOrder);

            Vector3 _shipMandatorySpeedObjective = _unit.transform.position + _unit.transform.forward * _unit.GetComponent<ShipProfile>().MandatorySpeed;

            float _distanceMandatory = Vector3.Distance(_shipMandatorySpeedObjective, _objective);


            float _speed = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float _trnAngle = 0;
            float _trnAngle2 = 0;
            float _extraSpeed = 0;
            ShipProfile _nProfile = _unit.GetComponent<ShipProfile>();
            // All ahead: the first leg is the larger of MandatorySpeed and twice ToTurn, then a
            // turn of at most MaxRotation toward the target, then the rest of Speed. Example:
            // Speed 20, MandatorySpeed 5 and ToTurn 5 give a leg of 10 and an extra 10; a 60
            // degree target with MaxRotation 45 gives a turn of 45.
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                float _modifSpeed = _nProfile.Speed;
                if (_nProfile.MandatorySpeed < (_nProfile.ToTurn * 2))
                {
                    _speed = _nProfile.ToTurn * 2;
                }
                else
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                _modifSpeed -= _speed;

                if (Mathf.Abs(_targetAngle) < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _modifSpeed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                // Retros: no advance, and a turn of MaxRotation with positive sign whichever side
                // the target is on.
                _speed = 0;
                _trnAngle = _nProfile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock on keeps its course: MandatorySpeed if that point is already within range,
                // else full Speed.
                if (_distanceMandatory < _wpnBestChoice.GetComponent<ShipWeapon>().range)
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                else
                {
                    _speed = _nProfile.Speed;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                // Reload, no order and collision: the leg is the larger of MandatorySpeed and
                // ToTurn, then a clamped turn. The rest of Speed is added only in movement
                // missions. Example: Speed 20, MandatorySpeed 5 and ToTurn 8 give a leg of 8, the
                // turn, then 12 more when there is a movement objective.
                float _modifSpeed = _nProfile.Speed;
                if (_nProfile.MandatorySpeed < _nProfile.ToTurn)
                {
                    _speed = _nProfile.ToTurn;
                }
                else
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                _modifSpeed -= _speed;

                if (Mathf.Abs(_targetAngle) < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _modifSpeed;

                if (!isMovementObjective())
                {
                    _extraSpeed = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // New heading: ToTurn straight ahead, then a full MaxRotation turn toward the
                // target's side, with no extra speed.
                _speed = _nProfile.ToTurn;
                _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctBoard)
            {
                // Boarding: ToTurn, a turn, then the smaller of the remaining Speed and the
                // distance from the MandatorySpeed point to the aim.
                float _modifSpeed = _nProfile.Speed;
                _speed = _nProfile.ToTurn;
                _modifSpeed -= _speed;
                if (_targetAngle < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _modifSpeed < _distanceMandatory ? _modifSpeed : _distanceMandatory;
            }

            // An order that matches none of the branches moves at full Speed with no turn. Speed,
            // turn, extra speed and second turn are passed in that order.
            MoveRotateShip(_speed, _trnAngle, _extraSpeed, _trnAngle2);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

    }

    /// <summary>
    /// Cruiser movement. Orders and rerolls work as for the battleship. The aim is the mission
    /// point when there is one: the closest movement zone, the nearest destruction target, the
    /// nearest mastering point or the keep-or-destroy object. The same offsets and obstacle
    /// steering then apply. Unlike the battleship, lock on closes to weapon range, all ahead goes
    /// straight and a new heading uses two turns.
    /// </summary>
    override protected void ComputeMovementsCruiser()
    {
        try
        {
            GameObject _unit = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
            if (_unit.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(_unit) && numberOfReroll > 0)
            {
                numberOfReroll--;
                canGetOrder = true;
                roll(_unit);
            }

            // Turn to 2D position

            GameObject _wpnBestChoice = GetBestBestWeaponChoice(_unit);
            GameObject _highPriorityTarget = getClosestObjectiveShip(_unit);
            if (_highPriorityTarget == null)
            {
                _highPriorityTarget = new GameObject();
                _highPriorityTarget.transform.position = Vector3.zero;
            }

            Vector3 _objective = _highPriorityTarget.transform.position;
            // _distance is measured to the objective ship even when the aim becomes a mission
            // point, and the offset tests below use it.
            float _distance = Vector3.Distance(_unit.transform.position, _objective);

            bool _isTMPObj = true;
            if (isMovementObjective() && getMovementObjectiveGameObject(_unit))
            {
                _objective = getClosestZone(getMovementObjectiveGameObject(_unit).objectiveZones, _unit).transform.position;
            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(_unit) && getClosestDestructionObj(getDestroyObjectiveGameObject(_unit).objectiveTargets, _unit))
            {
                _objective = getClosestDestructionObj(getDestroyObjectiveGameObject(_unit).objectiveTargets, _unit).transform.position;
            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(_unit))
            {

                _objective = getClosestMasteringObj(_unit).transform.position;
            }
            else if (isRecupObjective())
            {

                _objective = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;

            }

            // _target keeps the aim before any offset; the weapon-range speed below is measured to
            // it.
            Vector3 _target = _objective;
            // Offsets apply unless the ship is heading for a movement zone.
            if (!isMovementObjective() || getMovementObjectiveGameObject(_unit) == null)
            {
                if (_distance < _unit.GetComponent<ShipProfile>().Speed && !HasWeaponsInList(_unit.GetComponent<ShipProfile>().frontWeapons))
                {


                    if (_wpnBestChoice && (HasWeaponsInList(_unit.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(_unit.GetComponent<ShipProfile>().portsideWeapons)))
                    {
                        Vector3 _objectiveSidePosition;
                        if (_isTMPObj && getClosestEnemyShip(_unit))
                        {
                            _objectiveSidePosition = _highPriorityTarget.transform.right.normalized;
                        }
                        else
                        {

                            _objectiveSidePosition = _highPriorityTarget.transform.right.normalized;
                        }
                        if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 1)
                        {
                            _objective += _objectiveSidePosition * -10;
                        }
                        else if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 2)
                        {
                            _objective += _objectiveSidePosition * 10;
                        }

                    }


                }

                if (_distance > _unit.GetComponent<ShipProfile>().Speed)
                {
                    if (_isTMPObj && _highPriorityTarget)
                    {

                        _objective += _highPriorityTarget.transform.forward.normalized * 40;
                    }
                    else if (_highPriorityTarget != null)
                    {
                        _objective += _highPriorityTarget.transform.forward.normalized * 40;
                    }
                }
            }






            if (CurrentOrder == "Collision")
            {
                GameObject _obstacle = getDangerousCelestial(_unit);
                if (_obstacle != null)
                {
                    _objective = Vector3.Distance(_unit.transform.position, _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize))) <
                Vector3.Distance(_unit.transform.position, _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize))) ? _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize * 4)) : _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _unit.GetComponent<ShipProfile>().baseSize * 4));
                }
            }



            Vector3 _vector = _objective - _unit.transform.position;
            float _targetAngle = Vector3.Angle(_unit.transform.forward, _vector);
            if (Vector3.Cross(_unit.transform.forward, _vector).y < 0)
            {
                _targetAngle = -_targetAngle;
            }

            float _distanceWpn = Vector3.Distance(_unit.transform.position, _target);

            float _speed = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float _trnAngle = 0;
            float _trnAngle2 = 0;
            float _extraSpeed = 0;
            ShipProfile _nProfile = _unit.GetComponent<ShipProfile>();
            // The speed that stops the ship just inside weapon range, clamped to
            // MandatorySpeed..Speed. Example: 50 units away, range 30, MandatorySpeed 5 and Speed
            // 25 give 20. With no weapon chosen, the range counts as 0.
            float _modifSpeed = _distanceWpn - (_wpnBestChoice ? _wpnBestChoice.GetComponent<ShipWeapon>().range : 0f);
            if (_modifSpeed <= _nProfile.MandatorySpeed)
            {
                _modifSpeed = _nProfile.MandatorySpeed;
            }
            if (_modifSpeed >= _nProfile.Speed)
            {
                _modifSpeed = _nProfile.Speed;
            }

            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                // All ahead: full Speed straight ahead, with no turn.
                _speed = _nProfile.Speed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                _speed = 0;
                _trnAngle = _nProfile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                _speed = _modifSpeed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                float _modifSpeed2 = _nProfile.Speed;
                if (_nProfile.MandatorySpeed < _nProfile.ToTurn)
                {
                    _speed = _nProfile.ToTurn;
                }
                else
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                _modifSpeed2 -= _speed;

                if (Mathf.Abs(_targetAngle) < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _modifSpeed2;

                if (!isMovementObjective())
                {
                    _extraSpeed = 0;
                }

            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // New heading: ToTurn, a first turn of MaxRotation toward the target, an extra leg
                // of ToTurnBis minus ToTurn, then a second turn of the remaining angle capped at
                // MaxRotation. Examples with MaxRotation 45: -100 degrees gives -45 then -45; 70
                // gives 45 then 25; 30 gives 45 then -15, a net turn of 30.
                _speed = _nProfile.ToTurn;
                _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                _extraSpeed = _nProfile.ToTurnBis - _nProfile.ToTurn;
                if (Mathf.Abs(_targetAngle) - _nProfile.MaxRotation > _nProfile.MaxRotation)
                {
                    _trnAngle2 = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }
                else
                {
                    _trnAngle2 = (Mathf.Abs(_targetAngle) - _nProfile.MaxRotation) * (_targetAngle < 0 ? -1 : 1);
                }
            }


            MoveRotateShip(_speed, _trnAngle, _extraSpeed, _trnAngle2);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Escort movement. An escort closes on its objective the way a cruiser does, with its own
    /// profile: its speed, its distance before turning and its rotation. Like the battleship it
    /// uses the necron rule that all ahead does not stop the turn. In a squadron only the first
    /// ship rolls for the squadron's order; the ships still in formation were given that order
    /// with it, so they follow squadOrder without a roll of their own.
    /// </summary>
    override protected void ComputeMovementsEscort()
    {
        try
        {
            GameObject _unit = GameManager.singleton.currentUnit;
            ShipProfile _nProfile = _unit.GetComponent<ShipProfile>();

            // notInSquadron false means the ship has a squadron. Once an earlier ship of that
            // squadron has applied an order, firstInSquad is false and the stored squadOrder is
            // reused.
            if (!_nProfile.notInSquadron && !_nProfile.squadron.GetComponent<Squadron>().firstInSquad)
            {
                CurrentOrder = squadOrder;
            }
            else
            {
                CurrentOrder = getCustomOrder(_unit);
                if (_nProfile.currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(_unit) && numberOfReroll > 0)
                {
                    numberOfReroll--;
                    canGetOrder = true;
                    roll(_unit);
                }
            }

            // With no weapon chosen, the side offset below is skipped and the range speed closes
            // on the target itself.
            GameObject _wpnBestChoice = GetBestBestWeaponChoice(_unit);
            GameObject _highPriorityTarget = getClosestObjectiveShip(_unit);
            if (_highPriorityTarget == null)
            {
                _highPriorityTarget = new GameObject();
                _highPriorityTarget.transform.position = Vector3.zero;
            }

            Vector3 _objective = _highPriorityTarget.transform.position;
            float _distance = Vector3.Distance(_unit.transform.position, _objective);

            if (isMovementObjective() && getMovementObjectiveGameObject(_unit))
            {
                // The aim follows the same mission priority as in the cruiser: zone, destruction
                // target, mastering point, keep-or-destroy object.
                _objective = getClosestZone(getMovementObjectiveGameObject(_unit).objectiveZones, _unit).transform.position;
            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(_unit) && getClosestDestructionObj(getDestroyObjectiveGameObject(_unit).objectiveTargets, _unit))
            {
                _objective = getClosestDestructionObj(getDestroyObjectiveGameObject(_unit).objectiveTargets, _unit).transform.position;
            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(_unit))
            {
                _objective = getClosestMasteringObj(_unit).transform.position;
            }
            else if (isRecupObjective())
            {
                _objective = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;
            }

            // The aim before offsets, used below for the weapon-range speed.
            Vector3 _target = _objective;
            // The side and forward offsets apply only when the escort is not heading for a
            // movement zone.
            if (!isMovementObjective() || getMovementObjectiveGameObject(_unit) == null)
            {
                if (_distance < _nProfile.Speed && _wpnBestChoice && !HasWeaponsInList(_nProfile.frontWeapons))
                {
                    if (HasWeaponsInList(_nProfile.starboardWeapons) || HasWeaponsInList(_nProfile.portsideWeapons))
                    {
                        Vector3 _objectiveSidePosition = _highPriorityTarget.transform.right.normalized;
                        if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 1)
                        {
                            _objective += _objectiveSidePosition * -10;
                        }
                        else if (_wpnBestChoice.GetComponent<ShipWeapon>().side == 2)
                        {
                            _objective += _objectiveSidePosition * 10;
                        }
                    }
                }

                if (_distance > _nProfile.Speed)
                {
                    // A target farther away than Speed is led by 40 units along its forward axis.
                    _objective += _highPriorityTarget.transform.forward.normalized * 40;
                }
            }

            if (CurrentOrder == "Collision")
            {
                GameObject _obstacle = getDangerousCelestial(_unit);
                if (_obstacle != null)
                {
                    _objective = Vector3.Distance(_unit.transform.position, _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _nProfile.baseSize))) <
                Vector3.Distance(_unit.transform.position, _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _nProfile.baseSize))) ? _obstacle.transform.position + 1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _nProfile.baseSize * 4)) : _obstacle.transform.position + -1 * (_obstacle.transform.right * (_obstacle.GetComponent<BoxCollider>().size.x + _nProfile.baseSize * 4));
                }
            }

            Vector3 _vector = _objective - _unit.transform.position;
            float _targetAngle = Vector3.Angle(_unit.transform.forward, _vector);
            if (Vector3.Cross(_unit.transform.forward, _vector).y < 0)
            {
                _targetAngle = -_targetAngle;
            }

            float _distanceWpn = Vector3.Distance(_unit.transform.position, _target);

            float _speed = _nProfile.Speed;
            float _trnAngle = 0;
            float _trnAngle2 = 0;
            float _extraSpeed = 0;
            // Speed needed to bring the target just inside weapon range, clamped to
            // [MandatorySpeed, Speed]. An escort with no gun to choose closes on the target
            // itself.
            float _modifSpeed = _distanceWpn - (_wpnBestChoice ? _wpnBestChoice.GetComponent<ShipWeapon>().range : 0);
            if (_modifSpeed <= _nProfile.MandatorySpeed)
            {
                _modifSpeed = _nProfile.MandatorySpeed;
            }
            if (_modifSpeed >= _nProfile.Speed)
            {
                _modifSpeed = _nProfile.Speed;
            }

            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                // As for the battleship: the first leg is the larger of MandatorySpeed and twice
                // ToTurn, then the turn, then what is left of Speed.
                float _allAheadSpeed = _nProfile.Speed;
                if (_nProfile.MandatorySpeed < (_nProfile.ToTurn * 2))
                {
                    _speed = _nProfile.ToTurn * 2;
                }
                else
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                _allAheadSpeed -= _speed;

                if (Mathf.Abs(_targetAngle) < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _allAheadSpeed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                _speed = 0;
                _trnAngle = _nProfile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock on moves at the clamped range speed, with no turn.
                _speed = _modifSpeed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                float _modifSpeed2 = _nProfile.Speed;
                if (_nProfile.MandatorySpeed < _nProfile.ToTurn)
                {
                    _speed = _nProfile.ToTurn;
                }
                else
                {
                    _speed = _nProfile.MandatorySpeed;
                }
                _modifSpeed2 -= _speed;

                if (Mathf.Abs(_targetAngle) < _nProfile.MaxRotation)
                {
                    _trnAngle = _targetAngle;
                }
                else
                {
                    _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }

                _extraSpeed = _modifSpeed2;

                if (!isMovementObjective())
                {
                    _extraSpeed = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // New heading splits the turn in two, with ToTurnBis minus ToTurn between the
                // turns, as for the cruiser.
                _speed = _nProfile.ToTurn;
                _trnAngle = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                _extraSpeed = _nProfile.ToTurnBis - _nProfile.ToTurn;
                if (Mathf.Abs(_targetAngle) - _nProfile.MaxRotation > _nProfile.MaxRotation)
                {
                    _trnAngle2 = _nProfile.MaxRotation * (_targetAngle < 0 ? -1 : 1);
                }
                else
                {
                    _trnAngle2 = (Mathf.Abs(_targetAngle) - _nProfile.MaxRotation) * (_targetAngle < 0 ? -1 : 1);
                }
            }

            // An order that matches none of the branches moves at full Speed with no turn.
            MoveRotateShip(_speed, _trnAngle, _extraSpeed, _trnAngle2);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

}
