/*
 * Drives the computer-controlled side through each turn phase. CustomUpdate reads
 * GameManager.singleton.turnPhase and starts a named coroutine for movement, shooting, ordnance or
 * teleport. Each phase coroutine loops while the phase and current player stay unchanged, asks
 * GameManager to select the next unit, acts on it, and then polls a flag such as FinishedMoving,
 * FinishedShooting, movementOver or actionTaken until GameManager reports the action done. For
 * movement, getCustomOrderSubroutine picks an order string per ship, roll and orderCheck test
 * whether it is granted, and the ComputeMovements methods turn that string into speed and rotation
 * arguments for MoveRotateShip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;


public class AI_SpaceMarines : I_ArtificialIntelligence
{
    /// <summary>
    /// Read by ShootShipCoroutine: while true, targets tagged "ordnanceWave" are dropped from the
    /// candidate list. PhaseShooting sets it true for a ship's first shooting pass and false for
    /// the second, so ships are fired on before ordnance.
    /// </summary>
    bool ignoreOrdnances = true;
    /// <summary>
    /// Once orderCheck stores a failed check here, orderCheck stops calling GameManager and
    /// ApplyOrder does nothing. PhaseMovement sets it back to true at the start of each movement
    /// phase, and each reroll branch sets it true just before rolling again.
    /// </summary>
    bool canGetOrder = true;
    /// <summary>
    /// Decremented by each reroll in the ComputeMovements methods. The field is private and no code
    /// here ever raises it again, so it limits rerolls over this object's whole lifetime, not per
    /// turn or per ship.
    /// </summary>
    int numberOfReroll = 2;


    public AI_SpaceMarines()
    {
    }

    void Awake()
    {
        
    }

    //Use this for initialization
    void Start()
    {
        // Init runs before CreateShipList and InitTableLimits. TableLimits is read later by
        // getCustomOrderSubroutine for its board-edge test.
        Init();
        CreateShipList();

        InitTableLimits();
    }

    //==========================================================================================================================================
    //							ArtificialIntelligence METHODS
    //==========================================================================================================================================
    public override void CreateShipList()
    {
        base.CreateShipList();
    }

    /// <summary>
    /// Applies the base order only while canGetOrder holds. For a ship in a squadron, CurrentOrder
    /// is also copied to squadOrder and firstInSquad is cleared, so the squadron's later ships in
    /// ComputeMovementsEscort take squadOrder instead of rolling. Exceptions, including a missing
    /// ShipProfile or Squadron, are logged and swallowed.
    /// </summary>
    public override void ApplyOrder()
    {
        if(canGetOrder)
        { 
            base.ApplyOrder();
            try
            {
                // setting first boat of squadron able to give orders
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron)
                {
                    squadOrder = CurrentOrder;
                    GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = false;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// The flag only moves from true to false here. After one failed GameManager.orderCheck, later
    /// calls skip the check until something outside this method sets canGetOrder back to true.
    /// </summary>
    void orderCheck(GameObject ship)
    {
        if (canGetOrder)
        {
            canGetOrder = GameManager.singleton.orderCheck(ship, false);
        }
    }

    /// <summary>
    /// StartCoroutine runs this body synchronously up to its first yield, so CallComputeMovements
    /// runs at once inside PhaseMovement's StartCoroutine call. The single yield then ends the
    /// routine on the next frame. PhaseMovement itself waits on FinishedMoving, not on this
    /// coroutine.
    /// </summary>
    IEnumerator StepCustomOrder(GameObject ship)
    {
        GameManager.singleton.currentUnit = ship;                

        CallComputeMovements(ship);

        yield return null;
    }

    /// <summary>
    /// Plays every AI ordnance wave in phase 2. It first waits out the pause and the phase banner,
    /// stores a target distance on each torpedo wave, and sorts the waves. Then, one selected wave
    /// at a time, it steers torpedoes by rotating and moving them, or sends craft waves to a single
    /// movement node. Between steps it waits on GameManager flags.
    /// </summary>
    public IEnumerator PhaseOrdnances()
    {
        //Wait for intro
        while (IAIPaused)
        {

            yield return new WaitForEndOfFrame();
        }

        // Polls every 0.1 s until chgtPhase's object is inactive, so no ordnance acts while that
        // object is shown.
        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // For torpedo waves only, distanceToTarget becomes the smaller of the distances to the
        // nearest torpedo and the nearest enemy ship. float.MaxValue stands in when either is
        // absent. For example, a torpedo 30 away and a ship 50 away give 30. Other waves keep
        // whatever value they held.
        foreach (GameObject ord in GameManager.singleton.currentPlayer.ordnanceWaves)
        {
            while (IAIPaused)
            {

                yield return new WaitForEndOfFrame();
            }
            if (ord.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                GameObject closestShip = getClosestEnemyShip(ord);
                GameObject closestTorpedoe = getClosestTorpedoes(ord);
                float ordDist = closestTorpedoe ? Vector3.Distance(closestTorpedoe.transform.position, ord.transform.position) : float.MaxValue;
                float shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, ord.transform.position) : float.MaxValue;
                float dist = Mathf.Min(ordDist, shipDist);
                ord.GetComponent<OrdnanceWave>().distanceToTarget = dist;
            }
        }
        // Reorders the wave list with OrdnancesDistComparer, which can read the distances just
        // stored.
        GameManager.singleton.currentPlayer.ordnanceWaves.Sort(new OrdnancesDistComparer());

        // The loop ends when the phase leaves 2, the current player stops being this AI, or
        // hasOrdnanceToPlay reports nothing left. All three are rechecked on every pass.
        while (GameManager.singleton.turnPhase == 2
            && GameManager.singleton.currentPlayer == AI && hasOrdnanceToPlay()
        )
        {
            while (IAIPaused)
            {

                yield return new WaitForEndOfFrame();
            }

            // With nothing selected, GameManager picks the next unit and the loop waits a second.
            // If still nothing is selected, continue re-enters the loop and its exit checks.
            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(1f);
            }
            GameObject waves = GameManager.singleton.currentUnit;

            if (waves == null)
            {
                continue;
            }

            // Reads the type from the first craft only, so a wave is handled as torpedoes or as
            // craft based on that one entry.
            OrdnanceProfile.ordnanceType type = waves.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type; //get first type, they're all the same
            GameObject closestShip = getClosestEnemyShip(waves);
            GameObject closestOrdnances = getClosestTorpedoesInFront(waves);
            float ordnancesDist = closestOrdnances ? Vector3.Distance(closestOrdnances.transform.position, waves.transform.position) : float.MaxValue;
            float shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;

            if (type == OrdnanceProfile.ordnanceType.torpedoe || type == OrdnanceProfile.ordnanceType.boardingTorpedoe)
            {
                // The target is the nearer of the closest torpedo in front and the closest enemy
                // ship. Any result from getClosestTargetInFront overrides that choice.
                GameObject target = ordnancesDist < shipDist ? closestOrdnances : closestShip;
                if(getClosestTargetInFront(GameManager.singleton.currentUnit))
                {
                    target = getClosestTargetInFront(GameManager.singleton.currentUnit);
                }
                // A target farther than speed + 10 is led by aiming 20 units ahead along its
                // forward. With speed 30, a target 50 away is led (50 > 40), while one 35 away is
                // aimed at directly. With no target, the aim point is the world origin.
                Vector3 cible = target ? target.transform.position : Vector3.zero;
                if (waves && target && Vector3.Distance(target.transform.position, waves.transform.position) > waves.GetComponent<OrdnanceWave>().speed + 10f)
                {
                    cible = target.transform.position + target.transform.forward.normalized * 20;
                }


                // Vector3.Angle gives 0 to 180. This is clamped to 45 and then signed by the cross
                // product's y, which is negative when the aim point lies to the wave's left. For
                // example, an aim point 70 degrees to the left gives 70, then 45, then -45.
                Vector3 direction = cible - waves.transform.position;
                float angle = Vector3.Angle(waves.transform.forward, direction);
                angle = angle > 45 ? 45f : angle;
                Vector3 cross = Vector3.Cross(waves.transform.forward, direction);
                if (cross.y < 0)
                {
                    angle = -angle;
                }
                if (waves == null)
                {
                    continue;
                }
                // Rotation and movement wait until GameManager clears OrdnanceColliding.
                while (GameManager.singleton.OrdnanceColliding)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // Only turnable waves rotate. All GameManager coroutines are stopped,
                // ordnanceMovementOver is reset, and AI_RotateOrdnance is started with the angle.
                // The loop then polls until the flag is set or the wave object is destroyed.
                if (waves.GetComponent<OrdnanceWave>().canTurn)
                {
                    GameManager.singleton.StopAllCoroutines();
                    GameManager.singleton.ordnanceMovementOver = false;
                    GameManager.singleton.StartCoroutine("AI_RotateOrdnance", angle);
                    while (waves != null && !GameManager.singleton.ordnanceMovementOver)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }


                // The flag is cleared again, and the wave is rechecked because it can be destroyed
                // while rotating or colliding.
                GameManager.singleton.ordnanceMovementOver = false;
                if (waves == null)
                {
                    continue;
                }
                while (GameManager.singleton.OrdnanceColliding)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // moveRoutine keeps a second MoveOrdnance from starting while one is tracked. The
                // wave moves at its own speed, and the loop polls actionTaken before releasing
                // moveRoutine.
                if (waves && moveRoutine == null)
                {
                    GameManager.singleton.StopAllCoroutines();
                    moveRoutine = GameManager.singleton.StartCoroutine("MoveOrdnance", waves.GetComponent<OrdnanceWave>().speed);
                    while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    moveRoutine = null;
                }
            }
            else if (type == OrdnanceProfile.ordnanceType.assault || type == OrdnanceProfile.ordnanceType.bomber || type == OrdnanceProfile.ordnanceType.fighter || type == OrdnanceProfile.ordnanceType.thunderhawk)
            {
                //assault boat, bombers or fighter wave
                int assault = 0;
                int bomber = 0;
                int fighter = 0;
                int thunderhawk = 0;

                // Counts the craft in the wave by type. Only the thunderhawk count steers target
                // choice below.
                foreach (GameObject g in waves.GetComponent<OrdnanceWave>().ordnances)
                {
                    if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.assault)
                    {
                        assault++;
                    }
                    else if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.bomber)
                    {
                        bomber++;
                    }
                    else if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.fighter)
                    {
                        fighter++;
                    }
                    else if (g.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.thunderhawk)
                    {
                        thunderhawk++;
                    }
                }
                // A lone thunderhawk goes for the nearest torpedo, then the nearest enemy ship,
                // and otherwise returns to the ship that launched the wave.
                if (thunderhawk == 1)
                {
                    GameObject closestTorpedoe = getClosestTorpedoes(waves);
                    if (closestTorpedoe)
                    {
                        closestShip = closestTorpedoe;
                    }
                    else
                    {
                        GameObject enemyShip = getClosestEnemyShip(waves);
                        if (enemyShip)
                        {
                            closestShip = enemyShip;
                        }
                        else
                        {
                            closestShip = waves.GetComponent<OrdnanceWave>().creator;
                        }
                    }
                }
                else if (thunderhawk > 1)
                {
                    // Two or more thunderhawks prefer the nearest enemy ship, then the nearest
                    // ordnance, then the launching ship.
                    GameObject enemyShip = getClosestEnemyShip(waves);
                    if (enemyShip)
                    {
                        closestShip = enemyShip;
                    }
                    else
                    {

                        enemyShip = getClosestOrdnances(waves);
                        if (enemyShip)
                        {

                            closestShip = enemyShip;
                        }
                        else
                        {

                            closestShip = waves.GetComponent<OrdnanceWave>().creator;
                        }
                    }
                }
                // A reachable movement-objective zone overrides every target picked above.
                if(isMovementObjective() && getMovementObjectiveGameObject(GameManager.singleton.currentUnit) && getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit))
                {
                    closestShip = getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit);
                }
                // If no target was found, the first unit of the current player is used.
                if(closestShip == null && GameManager.singleton.currentPlayer.units.Count>0)
                {
                    closestShip = GameManager.singleton.currentPlayer.units[0];
                }
                // The node is placed by Lerp with ratio speed/distance, and Vector3.Lerp clamps
                // the ratio to 1. With speed 20 and distance 80, the ratio 0.25 puts the node 20
                // units out. At distance 10 the ratio is 2, so the node sits on the target.
                shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;
                float ratio = waves.GetComponent<OrdnanceWave>().speed / shipDist;
                GameManager.singleton.AI_AddOrdnanceNode(Vector3.Lerp(waves.transform.position, closestShip.transform.position, ratio), true);
                // Commits the single node, then polls actionTaken until GameManager marks the wave
                // done or it is destroyed.
                GameManager.singleton.validateOrdnanceMovement();

                while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            // Deselecting makes the next pass call selectNextShip.
            GameManager.singleton.AI_UnselectShip();
        }
    }

    /// <summary>
    /// Scans frontWeapons only and returns true at the first nova weapon. A null ship gives false,
    /// and a lookup error is logged and also gives false.
    /// </summary>
    bool hasNova(GameObject ship)
    {
        if (ship == null)
        {
            return false;
        }
        try
        {
            foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
                {
                    return true;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return false;
    }

    /// <summary>
    /// Same front-weapon scan as hasNova, but returns the nova weapon object itself, or null.
    /// </summary>
    GameObject getNovaWeapon(GameObject ship)
    {
        if (ship == null)
        {
            return null;
        }
        try
        {
            foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
                {
                    return weapon;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return null;
    }

    /// <summary>
    /// Picks a target in three tiers. First comes the first battleship whose distance is between 30
    /// and 45 inclusive. Next comes the cruiser with the most other targets of any category within
    /// 30, where ties keep the earlier one because the test is strict and the start value of -1
    /// lets the first cruiser qualify. Last comes a random entry, or null on an empty list.
    /// </summary>
    GameObject getBestNovaTarget(GameObject ship, List<GameObject> targets)
    {
        if (ship == null)
        {
            return null;
        }
        try
        {
            foreach (GameObject target in targets)
            {
                float dist = Vector3.Distance(ship.transform.position, target.transform.position);
                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship && dist >= 30f && dist <= 45f)
                {
                    return target;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        GameObject res = null;
        int resCount = -1;
        try
        {
            foreach (GameObject target in targets)
            {
                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                {
                    int cruisersNearby = 0;
                    foreach (GameObject c in targets)
                    {
                        if (target != c && Vector3.Distance(target.transform.position, c.transform.position) < 30f) { cruisersNearby++; }
                    }
                    if (cruisersNearby > resCount)
                    {
                        res = target;
                        resCount = cruisersNearby;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        if (res)
        {
            return res;
        }
        // Random.Range with integer arguments excludes the upper bound, so the index stays inside
        // the list.
        return targets.Count > 0 ? targets[Random.Range(0, targets.Count)] : null;
    }

    /// <summary>
    /// Runs shooting in phase 1. Every unit first gets a fresh squadron-grouping result and
    /// willTouchAnAlly flag. Then each selected ship shoots twice, once ignoring ordnance and once
    /// including it, may launch craft and torpedoes, and is finished and deselected.
    /// </summary>
    public IEnumerator PhaseShooting()
    {

        foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
        {
            if (ship.GetComponent<ShipProfile>().squadron)
            {
                // squadronIsGrouped is one GameManager field, so after this loop it holds the
                // result for the last squadron ship in the list.
                GameManager.singleton.squadronIsGrouped = GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }
            ship.GetComponent<CurrentState>().willTouchAnAlly = false;
            ship.GetComponent<CurrentState>().willTouchAnAlly = willTouchAllyWithTorpedoes(ship);
        }

        while (GameManager.singleton.turnPhase == 1
            && GameManager.singleton.currentPlayer == AI && hasShipToPlay()
        )
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }

            // Hulks are skipped by selecting the next unit, followed by a half-second wait.
            if (GameManager.singleton.currentUnit == null || GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(0.5f);
            }

            GameObject ship = GameManager.singleton.currentUnit;
            if (ship)
            {
                // First pass against ships only. The loop waits for ShootShipCoroutine to set
                // FinishedShooting, and also stops waiting if the current unit becomes null.
                FinishedShooting = false;
                ignoreOrdnances = true;
                ShootShip();
                while (GameManager.singleton.currentUnit && !FinishedShooting)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                if (GameManager.singleton.currentUnit == null)
                {
                    continue;
                }

                // Second pass with ordnance targets allowed, run only if the ship is still
                // selected after the first pass.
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
                
                // True only for a ship that belongs to a squadron while squadronIsGrouped holds.
                // It decides below whether torpedoes fire ship by ship or for the whole squadron.
                GameManager.singleton.squadOrdnanceGroup = !ship.GetComponent<ShipProfile>().notInSquadron && GameManager.singleton.squadronIsGrouped;

                // Launching needs room under the player's ordnance limit and an ordnance weapon
                // that does not need reloading.
                if (GameManager.singleton.currentPlayer.ordnanceCount() < GameManager.singleton.currentPlayer.ordnanceLimit() &&
                    !shipNeedsReloading(ship, ShipWeapon.weaponType.ordnance)
                )
                {
                    GameObject closestShip = getClosestEnemyShip(ship);
                    GameObject closestOrdnances = getClosestOrdnances(ship);
                    float ordnancesDist = closestOrdnances ? Vector3.Distance(closestOrdnances.transform.position, ship.transform.position) : float.MaxValue;
                    float shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, ship.transform.position) : float.MaxValue;
                    float dist = Mathf.Min(ordnancesDist, shipDist);

                    // Acts only when the nearer of the closest enemy ordnance and the closest ship
                    // is inside ORDNANCE_RANGE_OF_ACTION. A missing object counts as
                    // float.MaxValue.
                    if (dist < I_ArtificialIntelligence.ORDNANCE_RANGE_OF_ACTION)
                    {
                        if (ordnancesDist < shipDist)
                        {
                            // When enemy ordnance is nearer, one wave is launched per ordnance
                            // closer than the ship, sized to match that wave's craft count. The
                            // loop bound is recomputed on every pass. The last entry of
                            // ordnanceWaves is taken as the wave just launched and is given its
                            // target and creator.
                            List<GameObject> ordnances = getOrdnancesCloserThanShip(ship, closestShip);
                            for (int i = 0; i < numberOfOrdnancesCloserThanShip(ship, closestShip); i++)
                            {
                                int ordnancesNbr = ordnances[i].GetComponent<OrdnanceWave>().ordnances.Count;

                                if (sendOrdnanceWave(ship, ordnancesNbr, 0))
                                {
                                    if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0)
                                    {
                                        GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().target = ordnances[i];
                                        GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().creator = ship;
                                    }
                                    yield return new WaitForSeconds(1);
                                }
                            }
                        }
                        // Big targets such as battleships and cruisers get a second launch of 2
                        // craft; smaller ones get 1. No second launch happens when only ordnance
                        // was in range.
                        if (closestShip && (closestShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship ||
                            closestShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser))
                        {
                            // send assault boats using 2
                            if (sendOrdnanceWave(ship, 2, 0))
                            {
                                // Same bookkeeping as above. A one-second pause follows every
                                // successful launch.
                                if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0)
                                {
                                    GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().target = closestShip;
                                    GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().creator = ship;
                                }
                                yield return new WaitForSeconds(1);
                            }
                        }
                        else if (closestShip)
                        {
                            //send assault boats using only 1
                            if (sendOrdnanceWave(ship, 1, 0))
                            {
                                if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0)
                                {
                                    GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().target = closestShip;
                                    GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().creator = ship;
                                }
                                yield return new WaitForSeconds(1);
                            }
                        }
                    }
                }
                // Torpedoes need the torpedo weapon not to need reloading, an enemy in torpedo
                // range, and two clear celestial checks: one on the ship itself, and one along the
                // line to the target using the ship's baseSize and Speed.
                if (!shipNeedsReloading(ship, ShipWeapon.weaponType.torpedoe)
                )
                {
                    GameObject closestShip = getClosestEnemyShipInTorpedoeRange(ship);
                    if (closestShip
                        && !synapticChecks.willEncounterCelestial(ship)
                        && !synapticChecks.willEncounterCelestial(ship.transform.position, closestShip.transform.position - ship.transform.position, ship.GetComponent<ShipProfile>().baseSize, ship.GetComponent<ShipProfile>().Speed)
                    )
                    {
                        bool willTouchAnAlly = ship.GetComponent<CurrentState>().willTouchAnAlly;
                        // A lone ship, or a ship in a grouped squadron, fires on its own unless
                        // its precomputed willTouchAnAlly is set.
                        if (ship.GetComponent<ShipProfile>().squadron == null || (ship.GetComponent<ShipProfile>().squadron && GameManager.singleton.squadOrdnanceGroup))
                        {
                            if (!willTouchAnAlly && sendTorpedoesWave(ship, 0))
                            {
                                yield return new WaitForSeconds(1);
                            }
                        }
                        else
                        {
                            // An ungrouped squadron fires as a whole, but only if no member has
                            // willTouchAnAlly set. Each member then calls sendTorpedoesWave, with
                            // no pause and with its result ignored.
                            bool shootApprovedBySuperiors = true;
                            if (ship.GetComponent<ShipProfile>().squadron)
                            {
                                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.ForEach(delegate (GameObject obj)
                                {
                                    if (obj.GetComponent<CurrentState>().willTouchAnAlly)
                                    {
                                        shootApprovedBySuperiors = false;
                                    }
                                });
                            }
                            if (shootApprovedBySuperiors)
                            {
                                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.ForEach(delegate (GameObject obj)
                                {
                                    if (sendTorpedoesWave(obj, 0))
                                    {
                                    }
                                });
                            }
                        }
                    }
                }
                // Ends the ship's shooting in GameManager and deselects it so the next pass picks
                // another unit.
                GameManager.singleton.finishShooting();
                GameManager.singleton.AI_UnselectShip();

            }
        }
    }

    /// <summary>
    /// Chooses a weapon from the arc that faces the closest objective ship, using the signed angle.
    /// From -45 to 45 gives front (the boundaries land here because it is tested first), from -135
    /// to -45 gives portside (negative means left), and from 45 to 135 gives starboard. Beyond
    /// that, all three side groups are used, and dorsal weapons are added in every case. For
    /// example, -100 gives portside plus dorsal. The first entry after sorting with WeaponComparer
    /// is returned.
    /// </summary>
    public GameObject GetBestBestWeaponChoice(GameObject ship)
    {
        if (ship == null)
        {
            return null;
        }
        try
        {
            List<GameObject> weaponList = new List<GameObject>();
            // With no objective ship, the world origin is used as the aim point.
            Vector3 dest = getClosestObjectiveShip(ship) ? getClosestObjectiveShip(ship).transform.position : Vector3.zero;
            Vector3 direction = dest - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);

            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }

            ShipProfile profile = ship.GetComponent<ShipProfile>();

            if (angle >= -45 && angle <= 45)
            {
                weaponList.AddRange(profile.frontWeapons);
            }
            else if (angle >= -135 && angle <= -45)
            {
                weaponList.AddRange(profile.portsideWeapons);
            }
            else if (angle >= 45 && angle <= 135)
            {
                weaponList.AddRange(profile.starboardWeapons);
            }
            else
            {
                weaponList.AddRange(profile.frontWeapons);
                weaponList.AddRange(profile.starboardWeapons);
                weaponList.AddRange(profile.portsideWeapons);
            }
            weaponList.AddRange(profile.dorsalWeapons);

            weaponList.Sort(new WeaponComparer());
            return weaponList.Count > 0 ? weaponList[0] : null;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return null;
    }

    /// <summary>
    /// Returns the order string for a ship by running prioritized tests. Localized strings from
    /// ScriptLocalization.UI name real orders, "Collision" makes the ComputeMovements methods steer
    /// around a celestial body, and "No Order" means a plain move. Most fallbacks return the reload
    /// order when the ship hasToReload. Any exception yields "No Order".
    /// </summary>
    protected override string getCustomOrderSubroutine(GameObject ship)
    {
        // A ship already bracing, or any ship in examen mode on turn 1, gets no order.
        if(ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact)
        {
            return "No Order";
        }
        if (ship == null || (GameManager.singleton.mode.gameModeVar == gameMode.EGameMode.examen && GameManager.singleton.turn == 1))
        {
            return "No Order";
        }
        try
        {
            GameObject weapon = GetBestBestWeaponChoice(ship);

            if (weapon == null)
            {
                return "No Order";
            }
            GameObject closestObjectiveShip = getClosestObjectiveShip(ship);
            if (closestObjectiveShip == null)
            {
                return "No Order";
            }
            Vector3 dest = closestObjectiveShip.transform.position;
            Vector2 weaponAngles = getAngleReachable(weapon);
            // Under a movement objective with no zone found, the aim point switches to the nearest
            // enemy ship.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones) == null)
            {
                dest = getClosestEnemyShip(ship).transform.position;
            }

            float distBestWeapon = Vector3.Distance(ship.transform.position, dest);

            Vector3 direction = dest - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }

            // Three distances to the aim point are compared with weapon range later: from the
            // current position, from the position after MandatorySpeed forward (backRotationPos),
            // and from the position after full Speed forward (allAheadPos).
            Vector3 backRotationPos = ship.transform.position + ship.transform.forward.normalized * (ship.GetComponent<ShipProfile>().MandatorySpeed);
            float distBRBestWeapon = Vector3.Distance(backRotationPos, dest);

            Vector3 allAheadPos = ship.transform.position + ship.transform.forward.normalized * (ship.GetComponent<ShipProfile>().Speed);
            float distAABestWeapon = Vector3.Distance(allAheadPos, dest);

            // A 1 by 1 rectangle at backRotationPos, using x and z, is tested against TableLimits.
            // If it falls outside, the order is instinctRetros.
            Rect simulatedRect = new Rect(backRotationPos.x, backRotationPos.z, 1, 1);
            bool willBorderTouch = false;
            if (!TableLimits.Overlaps(simulatedRect) && !willBorderTouch)
            {
                return ScriptLocalization.UI.instinctRetros; // maneuver to preserve from border
            }
            // With a zone to reach, distance alone decides. With Speed 20: a zone 35 away gives
            // instinctAllAhead, one 8 away (under 10) gives instinctRetros, and one 25 away gives
            // reload or "No Order". No later test runs in this case.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship))
            {
                float dist = Vector3.Distance(ship.transform.position, getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position);
                if (dist > 30)
                {
                    return ScriptLocalization.UI.instinctAllAhead;
                }
                if (dist < (ship.GetComponent<ShipProfile>().Speed / 2))
                {
                    return ScriptLocalization.UI.instinctRetros;
                }

                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                return "No Order";
            }

            // Being within half of Speed from the nearest mastering objective gives
            // instinctRetros. Otherwise the tests continue.
            if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship))
            {
                float dist = Vector3.Distance(ship.transform.position, getClosestMasteringObj(ship).transform.position);
                if (dist < (ship.GetComponent<ShipProfile>().Speed / 2))
                {
                    return ScriptLocalization.UI.instinctRetros;
                }
            }

            // A dangerous celestial ahead that can be escaped returns "Collision", which the
            // movement methods handle by steering to one side of it.
            if (isDangerousCelestialInFront(ship) && canEscapedangerousCelestialinFront(ship))
            {
                return "Collision";
            }
            if (angle <= -90 || angle >= 90)
            {
                // For an aim point behind the ship (90 degrees or more either way), instinctRetros
                // is returned when cannotTurn holds and ToTurn exceeds a threshold. The threshold
                // is 5 while Speed minus the blast markers in contact is above 0, and 0 otherwise.
                // For example, Speed 15 with one marker gives a threshold of 5, so ToTurn 10
                // qualifies.
                if (ship.GetComponent<ShipProfile>().ToTurn > ((ship.GetComponent<ShipProfile>().Speed - GameManager.singleton.countBlastMarkersInContact(ship) > 0) ? 5 : 0) && ship.GetComponent<ShipProfile>().cannotTurn)
                {
                    return ScriptLocalization.UI.instinctRetros;
                }
            }

            // Lock-on needs the signed angle inside the weapon's reachable range from
            // getAngleReachable (x to y), plus the aim point within range from at least one of the
            // three positions.
            if ((angle >= weaponAngles.x && angle <= weaponAngles.y) &&
                (distBestWeapon <= weapon.GetComponent<ShipWeapon>().range || distBRBestWeapon <= weapon.GetComponent<ShipWeapon>().range || distAABestWeapon <= weapon.GetComponent<ShipWeapon>().range))
            {
                return ScriptLocalization.UI.instinctLockOn;
            }

            // Out of range even after a full-speed move: both inner branches give reload or "No
            // Order".
            if (distAABestWeapon > weapon.GetComponent<ShipWeapon>().range)
            {
                if (weapon.GetComponent<ShipWeapon>().range <= 0 && distAABestWeapon < (ship.GetComponent<ShipProfile>().Speed * 2))
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }
                else
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }
            }

            // An aim point under 24 from the all-ahead position gives reload or "No Order".
            if (distAABestWeapon < 24)
            {

                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                return "No Order";
            }

            // If a rotation alone would bring the weapon to bear, no movement order is issued
            // beyond reloading.
            if (canShootEnemyAfterRotating(ship, dest, weapon))
            {

                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                return "No Order";
            }

            // A turn larger than MaxRotation and above 170 degrees gives cruisers
            // instinctNewHeading. Every other category gets reload or "No Order".
            if (Mathf.Abs(angle) > ship.GetComponent<ShipProfile>().MaxRotation && Mathf.Abs(angle) > 170)
            {
                if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                {
                    return ScriptLocalization.UI.instinctNewHeading;
                }
                else if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship)
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    return "No Order";
                }
                return "No Order";
            }
            if (ship.GetComponent<ShipProfile>().hasToReload)
            {
                return ScriptLocalization.UI.instinctReload;
            }
            return "No Order";

        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return "No Order";
    }

    /// <summary>
    /// Builds up to loopStop armies. Each army takes a random chief, claims the closest enemy group
    /// and removes it from GroupedEnemyShips so the next army faces another group, then adds ships
    /// by hull-point budget and sets an objective. The whole loop sits in one try, so an exception
    /// stops army building where it is and leaves the remaining ships in availableShips.
    /// </summary>
    void createArmies(int loopStop, List<GameObject> availableShips, int totalFleetValue, int totalEnemyValue)
    {
        try
        {
            for (int i = 0; i < loopStop; i++)
            {
                if (availableShips.Count <= 0)
                {
                    break;
                }
                CustomArmy army = new CustomArmy();

                GameObject chief = availableShips[Random.Range(0, availableShips.Count)];
                availableShips.Remove(chief);

                army.chief = chief;
                army.ships.Add(chief);
                army.value += chief.GetComponent<ShipProfile>().HullPoints;

                // The budget uses the share of total enemy value held by this enemy group. Any
                // empty or missing group is left to fail into the catch below.
                List<GameObject> enemySquad = getClosestGroupedEnemies(army.chief);

                GroupedEnemyShips.Remove(enemySquad);

                int enemyFleetValue = getFleetValue(enemySquad);
                // Clamping the total to at least 1 keeps the division from being by zero.
                totalEnemyValue = Mathf.Max(1, totalEnemyValue);
                // The product and quotient are integer arithmetic and are truncated before being
                // stored as float. For example, an enemy group worth 7 out of 30 gives 700/30 =
                // 23, not 23.33.
                float rapportEnemy = enemyFleetValue * 100 / totalEnemyValue;
                // The budget is that percentage of our fleet value. With share 30 and fleet value
                // 40, nbShips is 12, so three ships of 4 hull points each take it to 8, 4 and 0
                // and the loop stops. The chief's own hull points are not subtracted.
                int nbShips = (int)(totalFleetValue * rapportEnemy / 100);

                while (nbShips > 0 && availableShips.Count > 0)
                {
                    GameObject ship = getLowestShip(availableShips, army.chief.transform.position);
                    nbShips -= ship.GetComponent<ShipProfile>().HullPoints;
                    availableShips.Remove(ship);
                    army.ships.Add(ship);
                    army.value += ship.GetComponent<ShipProfile>().HullPoints;
                    // Each added ship becomes the new chief, so the next getLowestShip call is
                    // measured from the most recently added ship's position.
                    army.chief = ship;
                }

                GameObject objectiveObj;
                // Objective priority: the destruction target if it belongs to the claimed enemy
                // group, then the chief's closest movement zone, then the first ship of the group.
                if (isDestroyObjective() && enemySquad.Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief)))
                {
                    objectiveObj = getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief);
                }
                else if(isMovementObjective() && getMovementObjectiveGameObject(army.chief) && getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones, army.chief))
                {
                    objectiveObj = getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones);
                }
                else
                {
                    objectiveObj = enemySquad[0];
                }
                army.objective = objectiveObj.transform.position;

                // Forward, left and right are taken from the objective object's transform, with
                // left being its right axis negated.
                army.forward = objectiveObj.transform.forward;
                army.left = objectiveObj.transform.right * -1;
                army.right = objectiveObj.transform.right;

                CustomArmies.Add(army);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

    }
    /// <summary>
    /// Moves ships that have a reachable objective zone to the front of the unit list and keeps the
    /// relative order inside each half. Because the list is only replaced after the loop, an
    /// exception during the scan leaves the original list untouched.
    /// </summary>
    void sortObjectiveShips()
    {
        List<GameObject> objTarget = new List<GameObject>();
        List<GameObject> notObjTarget = new List<GameObject>();
        try
        {
            foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
            {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship))
                {
                    objTarget.Add(ship);
                }
                else
                {
                    notObjTarget.Add(ship);
                }
            }

            GameManager.singleton.currentPlayer.units = objTarget;
            GameManager.singleton.currentPlayer.units.AddRange(notObjTarget);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Movement phase. It waits out the pause and the phase banner, resets canGetOrder, reorders
    /// ships for movement objectives, rebuilds CustomArmies, then moves each selected ship or hulk.
    /// Each move is validated before the next unit is chosen.
    /// </summary>
    public IEnumerator PhaseMovement()
    {
        //Wait for intro
        while (IAIPaused)
        {

            yield return new WaitForEndOfFrame();
        }
        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }
        canGetOrder = true;
        if (isMovementObjective())
        {
            sortObjectiveShips();
        }
        // Armies are rebuilt from scratch every movement phase.
        CustomArmies.Clear();
        List<GameObject> availableShips = new List<GameObject>();
        foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
        {
            availableShips.Add(ship);
            // setting first boats of squadron able to give orders
            if (ship.GetComponent<ShipProfile>().squadron)
            {
                // Marking every squadron firstInSquad lets its first ship to move roll the order.
                // ApplyOrder clears the mark once that order is granted.
                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = true;
            }
        }
        // Enemy value comes from Player's units, and our value from a copy of our units, so
        // removing ships from availableShips leaves the real unit list unchanged.
        int totalEnemyValue = getFleetValue(Player.units);


        int totalFleetValue = getFleetValue(availableShips);
        // createArmies and the leftover handout below both work on this reversed order.
        availableShips.Reverse();

        // One army is attempted per grouped enemy set.
        createArmies(GroupedEnemyShips.Count, availableShips, totalFleetValue, totalEnemyValue);

        if (availableShips.Count > 0)
        {
            foreach (GameObject availableShip in availableShips)
            {
                // Each leftover ship joins getLowestArmy's result. If no army exists, a new one is
                // created with the same objective priority as createArmies, then the first ship of
                // the first enemy group, then the world origin.
                CustomArmy lowestArmy = getLowestArmy();
                if (lowestArmy == null)
                {
                    lowestArmy = new CustomArmy();
                    lowestArmy.chief = availableShip;
                    Vector3 obj;
                    if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && isDestroyObjective() && GroupedEnemyShips[0].Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, lowestArmy.chief)))
                    {
                        obj = getObjectiveGameObject(missionObjective.objectiveType.destruction, lowestArmy.chief).transform.position;
                    }
                    else if (isMovementObjective() && getMovementObjectiveGameObject(availableShip) && getClosestZone(getMovementObjectiveGameObject(availableShip).objectiveZones))
                    {
                        obj = getClosestZone(getMovementObjectiveGameObject(availableShip).objectiveZones).transform.position;
                    }
                    else if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && GroupedEnemyShips[0][0] != null)
                    {
                        obj = GroupedEnemyShips[0][0].transform.position;
                    }
                    else
                    {
                        obj = Vector3.zero;
                    }
                    lowestArmy.objective = obj;
                    CustomArmies.Add(lowestArmy);
                }
                lowestArmy.value += availableShip.GetComponent<ShipProfile>().HullPoints;
                lowestArmy.ships.Add(availableShip);
            }
        }

        // The loop runs while it is phase 0, the current player is this AI, and hasShipToPlay
        // holds.
        while (GameManager.singleton.turnPhase == 0
            && GameManager.singleton.currentPlayer == AI && hasShipToPlay()
        )
        {
            while (IAIPaused)
            {

                yield return new WaitForEndOfFrame();
            }

            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(0.1f);
            }
            // Hulks are moved by GameManager, and the loop waits for movementOver or for the unit
            // to be cleared.
            if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.movementOver = false;
                GameManager.singleton.AI_moveHulk(GameManager.singleton.currentUnit);
                while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null)
                {
                    yield return null;
                }
            }
            else if (GameManager.singleton.currentUnit)
            {
                // The ship's own movement is computed through StepCustomOrder, then FinishedMoving
                // is polled every 0.1 s. The loop exits early if GameManager clears the current
                // unit.
                this.StartCoroutine("StepCustomOrder", GameManager.singleton.currentUnit);

                FinishedMoving = false;

                while (!FinishedMoving && GameManager.singleton.currentUnit != null)
                {
                    if(GameManager.singleton.currentUnit == null)
                    {
                        FinishedMoving = true;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
                base.StopCoroutine("StepCustomOrder");
            }
            this.moveRoutine = null;
            // Validation runs after every unit, including hulks and passes where no unit was
            // selected.
            GameManager.singleton.validateMovement(true);
            // While a squadron's movement is under way, the next ship is selected directly so the
            // squadron keeps moving. Otherwise the ship is deselected and the next pass selects a
            // unit.
            if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().movementStarted)
            {
                GameManager.singleton.selectNextShip();
            }
            else
            {
                GameManager.singleton.AI_UnselectShip();
            }

            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Started by name, so the shooting runs as a coroutine on this component. CustomUpdate's
    /// StopAllCoroutines ends it together with the phase routine.
    /// </summary>
    protected override void ShootShip()
    {
        StartCoroutine("ShootShipCoroutine");
    }
    
    /// <summary>
    /// Repeats one shot at a time while valid targets remain. After each shot it waits for
    /// GameManager to drop selectedWeapon, reselects the ship captured at the start to refresh
    /// availableTargets, and filters again. FinishedShooting is set at the end for PhaseShooting to
    /// see.
    /// </summary>
    IEnumerator ShootShipCoroutine()
    {
        FinishedShooting = false;
        GameObject ship = GameManager.singleton.currentUnit;
        List<GameObject> shootTargets = GameManager.singleton.availableTargets;
        List<GameObject> validTargets = new List<GameObject>();
        foreach (GameObject e in shootTargets)
        {
            if (ignoreOrdnances)
            {
                if (!e.CompareTag("ordnanceWave"))
                {
                    validTargets.Add(e);
                }
            }
            else
            {
                validTargets.Add(e);
            }
        }

        int nb = validTargets.Count;

        // The one-second delay before the first shot happens only when there is something to
        // shoot.
        if (nb > 0)
        {
            yield return new WaitForSeconds(1);
        }
        while (nb > 0)
        {
            while (IAIPaused)
            {

                yield return new WaitForEndOfFrame();
            }

            shootSubPhase(validTargets);

            while (GameManager.singleton.selectedWeapon)
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Reselecting the ship is what makes availableTargets reflect the shot just fired.
            GameManager.singleton.AI_SelectShip(ship);
            shootTargets = GameManager.singleton.availableTargets;
            validTargets = new List<GameObject>();
            foreach (GameObject e in shootTargets)
            {
                if (ignoreOrdnances)
                {
                    if (!e.CompareTag("ordnanceWave"))
                    {
                        validTargets.Add(e);
                    }
                }
                else
                {
                    validTargets.Add(e);
                }
            }

            nb = validTargets.Count;
            yield return new WaitForSeconds(1);
        }
        FinishedShooting = true;
        yield break;
    }



    /// <summary>
    /// Called per phase. It stops this component's coroutines, including the previous phase
    /// routine, reassigns AI to originalP2 and Player to originalP1, and starts the routine for the
    /// current phase when there are units or waves to play. Phases 3 and 5 start nothing here.
    /// </summary>
    public override void CustomUpdate()
    {
        base.StopAllCoroutines();
        try
        {
            AI = GameManager.singleton.originalP2;
            Player = GameManager.singleton.originalP1;
            // With maxTurns above 0, no routine starts once turn goes past it.
            if (GameManager.singleton.maxTurns > 0 && GameManager.singleton.turn > GameManager.singleton.maxTurns)
            {
                return;
            }

            switch (GameManager.singleton.turnPhase)
            {
                case 0: //movement
                    if (AI.units.Count > 0)
                    {
                        // Grouping both fleets with the argument 60 and rebuilding the ship list
                        // happen before PhaseMovement, which relies on GroupedEnemyShips.
                        SetGroupedEnemyShips(60);
                        SetGroupedShips(60);
                        CreateShipList();
                        turnRoutine = StartCoroutine("PhaseMovement");
                    }
                    break;
                case 1: //shooting
                    if (AI.units.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseShooting");
                    }
                    break;
                case 2: //ordnances
                    if (AI.ordnanceWaves.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseOrdnances");
                    }
                    break;
                case 3: //reload
                    break; 
                case 4: //Teleportation
                    if (AI.units.Count > 0)
                    {
                        turnRoutine = StartCoroutine("PhaseTeleport");
                    }
                    break;
                case 5: //clean
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

        /// <summary>
        /// Returns whether the order is granted. On failure, CurrentOrder becomes "No Order", so
        /// the movement methods fall into their plain-move branch.
        /// </summary>
        bool roll(GameObject ship)
    {
        orderCheck(ship);
        if (canGetOrder)
        {
            ApplyOrder();
            return true;
        }
        else
        {
            CurrentOrder = "No Order";
            return false;
        }

    }
    /// <summary>
    /// Turns the battleship's order into a move. It rolls for the order (with one reroll if any
    /// remain), picks an aim point from the closest objective ship with broadside, lead and
    /// celestial-avoidance offsets, converts that point to a signed angle, and chooses speed and up
    /// to three rotation values per order for MoveRotateShip.
    /// </summary>
    protected override void ComputeMovementsBattleship()
    {
        try
        {
            GameObject ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);

            // Because of short-circuit evaluation, roll runs only for a ship that is not bracing
            // and has a real order. It runs even when numberOfReroll is 0. With rerolls left, a
            // failed roll uses one, resets canGetOrder and rolls again. A second failure leaves
            // CurrentOrder as "No Order".
            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact
                && CurrentOrder != "No Order"
                && CurrentOrder != "Collision"
                && roll(ship) == false && numberOfReroll > 0)
            {
                numberOfReroll--;
                canGetOrder = true;
                roll(ship);
            }
                     

            GameObject weapon = GetBestBestWeaponChoice(ship);
            GameObject closestObjectiveShip = getClosestObjectiveShip(GameManager.singleton.currentUnit);
            
            // Without an objective ship, a new empty GameObject at the world origin is created so
            // later steps have a transform to read.
            if (closestObjectiveShip == null)
            {
                closestObjectiveShip = new GameObject();
                closestObjectiveShip.transform.position = Vector3.zero;
            }
            Vector3 target = closestObjectiveShip.transform.position;

            float objShipDist = Vector3.Distance(ship.transform.position, target);
            bool followShip = true;
            // Under a movement objective, followShip is cleared unless no zone was found, so the
            // offsets below are skipped when a zone exists.
            if (isMovementObjective())
            {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones) == null)
                {
                    target = closestObjectiveShip.transform.position;
                }
                else
                {
                    followShip = false;
                }
            }

            if (followShip)
            {
                // A ship within one move of its objective, with no front weapons but some side
                // weapons, aims 10 units along the objective's right axis. Side 1 offsets by -10
                // and side 2 by +10.
                if (objShipDist < ship.GetComponent<ShipProfile>().Speed && HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons) == false)
                {
                    if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons))
                    {
                        Vector3 vect = closestObjectiveShip.transform.right.normalized;

                        if (weapon.GetComponent<ShipWeapon>().side == 1)
                        {
                            target += vect * -10;
                        }
                        else if (weapon.GetComponent<ShipWeapon>().side == 2)
                        {
                            target += vect * 10;
                        }
                    }
                }

                // Beyond one move, the aim point is pushed 40 units ahead along the objective
                // ship's forward.
                if (objShipDist > ship.GetComponent<ShipProfile>().Speed)
                {
                    target += closestObjectiveShip.transform.forward.normalized * 40;
                }
            }

            if (CurrentOrder == "Collision")
            {

                GameObject celestial = getDangerousCelestial(ship);
                if (celestial != null)
                {
                    // Two points beside the celestial body along its right axis, at collider
                    // size.x + baseSize, are compared, and the ship heads to the side whose point
                    // is nearer, pushed out to size.x + 4 * baseSize. With size.x 10 and baseSize
                    // 2, the points at 12 are compared and the target lies 18 out on the nearer
                    // side.
                    target = Vector3.Distance(ship.transform.position, celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) <
                        Vector3.Distance(ship.transform.position, celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) ?
                    celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4)) :
                    celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4));

                }
            }

            // The same signed-angle rule as elsewhere: negative when the target is to the left.
            Vector3 direction = target - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }
            Vector3 backRotationPos = ship.transform.position + ship.transform.forward * (ship.GetComponent<ShipProfile>().MandatorySpeed);
            float distBRWeapon = Vector3.Distance(backRotationPos, target);

            float speed = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float toRotate = 0f;
            float toRotateBis = 0f;
            float toRotateBisBis = 0f;
            ShipProfile profile = ship.GetComponent<ShipProfile>();
            // Each order sets speed and rotations. Orders that match no branch keep full Speed
            // with no rotation.
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                speed = profile.Speed;
                toRotate = 0;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                speed = 0;
                toRotate = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock-on slows to MandatorySpeed when the aim point is already in weapon range
                // from backRotationPos, and otherwise moves at full Speed.
                if (distBRWeapon < weapon.GetComponent<ShipWeapon>().range)
                {
                    speed = profile.MandatorySpeed;
                }
                else
                {
                    speed = profile.Speed;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //Speed =  MandatorySpeed + Reload
                float reloadSpeed = profile.Speed;
                // Speed is the larger of MandatorySpeed and ToTurn. The rest of Speed goes to
                // toRotateBis, but only under a movement objective. For example, Speed 20,
                // MandatorySpeed 10 and ToTurn 15 give speed 15 and toRotateBis 5.
                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    speed = profile.ToTurn;
                }
                else
                {
                    speed = profile.MandatorySpeed;
                }
                reloadSpeed -= speed;
                // Turns straight at the aim point when within MaxRotation, and otherwise by
                // MaxRotation with the angle's sign. With MaxRotation 45, -60 becomes -45.
                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    toRotate = angle;

                }
                else
                {
                    toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);

                }
                toRotateBis = reloadSpeed;
                if (!isMovementObjective())
                {
                    toRotateBis = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                speed = profile.ToTurn;
                toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctBoard)
            {
                // Boarding moves ToTurn, turns as in the reload branch, and sets toRotateBis to
                // the smaller of the speed left over and the distance from backRotationPos.
                float boardSpeed = profile.Speed;
                speed = profile.ToTurn;
                boardSpeed -= speed;
                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    toRotate = angle;
                }
                else
                {
                    toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                toRotateBis = boardSpeed < distBRWeapon ? boardSpeed : distBRWeapon;
            }

            // MoveRotateShip receives the four values as computed. toRotateBisBis stays 0 for
            // battleships.
            MoveRotateShip(speed, toRotate, toRotateBis, toRotateBisBis);

        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

    }
    /// <summary>
    /// Cruiser movement. It rolls for the order like the battleship version, but its aim point
    /// comes from the nearest movement zone, destruction target or mastering objective. A
    /// keepOrDestroy objective overrides everything, and lock-on speed is sized to reach weapon
    /// range. instinctNewHeading splits the turn into two rotations.
    /// </summary>
    protected override void ComputeMovementsCruiser()
    {
        try
        {
            GameObject ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);

            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact 
                && CurrentOrder != "No Order" 
                && CurrentOrder != "Collision" 
                && roll(ship) == false && numberOfReroll > 0)
            {
                numberOfReroll--;
                canGetOrder = true;
                roll(ship);
            }

            GameObject weapon = GetBestBestWeaponChoice(ship);
            GameObject closestObjectiveShip = getClosestObjectiveShip(GameManager.singleton.currentUnit);
            if (closestObjectiveShip == null)
            {
                closestObjectiveShip = new GameObject();
                closestObjectiveShip.transform.position = Vector3.zero;
            }
            Vector3 objective = closestObjectiveShip.transform.position;
            float objShipDist = Vector3.Distance(ship.transform.position, objective);
            bool fromLeft = true;
            if (isMovementObjective() && getMovementObjectiveGameObject(ship))
            {
                objective = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position;
            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) && getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship))
            {
                objective = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship).transform.position;
            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship))
            {
                objective = getClosestMasteringObj(ship).transform.position;
            }
            // objec keeps the objective before the offsets below, and the lock-on distance is
            // measured against it.
            Vector3 objec = objective;

            // Broadside and lead offsets apply only when there is no movement objective for this
            // ship.
            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null)
            {
                if (objShipDist < ship.GetComponent<ShipProfile>().Speed && HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons) == false)
                {
                    if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons))
                    {
                        Vector3 vect;
                        if (fromLeft)
                        {
                            vect = closestObjectiveShip.gameObject.transform.right.normalized;
                        }
                        else
                        {
                            vect = closestObjectiveShip.transform.right.normalized;
                        }

                        if (weapon.GetComponent<ShipWeapon>().side == 1)
                        {
                            objective += vect * -10;
                        }
                        else if (weapon.GetComponent<ShipWeapon>().side == 2)
                        {
                            objective += vect * 10;
                        }
                    }
                }

                if (objShipDist > ship.GetComponent<ShipProfile>().Speed)
                {

                    if (fromLeft)
                    {
                        objective += closestObjectiveShip.transform.forward.normalized * 40;
                    }
                    else
                    {
                        objective += closestObjectiveShip.transform.forward.normalized * 40;
                    }
                }
            }

            // A keepOrDestroy objective replaces every aim point chosen above.
            if(isRecupObjective())
            {
                objective = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;
            }

            if (CurrentOrder == "Collision")
            {

                GameObject celestial = getDangerousCelestial(ship);
                if (celestial != null)
                {
                    objective = Vector3.Distance(ship.transform.position, celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) <
                        Vector3.Distance(ship.transform.position, celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) ?
                    celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4)) :
                    celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4));

                }
            }

            Vector3 direction = objective - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }

            float distBRWeapon = Vector3.Distance(ship.transform.position, objec);

            float speed = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float toRotate = 0f;
            float toRotateBis = 0f;
            float toRotateBisBis = 0f;
            ShipProfile profile = ship.GetComponent<ShipProfile>();

            // optimalSpeed is the distance to objec minus weapon range, clamped to MandatorySpeed
            // and then to Speed, with the Speed clamp applied last. With distance 50, range 30,
            // MandatorySpeed 10 and Speed 25 the result is 20. At distance 35 it would be 5,
            // raised to 10.
            float optimalSpeed = distBRWeapon - (weapon ? weapon.GetComponent<ShipWeapon>().range : 0f);
            if (optimalSpeed <= profile.MandatorySpeed)
            {
                optimalSpeed = profile.MandatorySpeed;
            }
            if (optimalSpeed >= profile.Speed)
            {
                optimalSpeed = profile.Speed;
            }
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                speed = profile.Speed;
                toRotate = 0;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                speed = 0;
                toRotate = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock-on moves exactly optimalSpeed.
                speed = optimalSpeed;

            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //Speed =  MandatorySpeed + Reload
                float reloadSpeed = profile.Speed;
                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    speed = profile.ToTurn;
                }
                else
                {
                    speed = profile.MandatorySpeed;
                }

                reloadSpeed -= speed;
                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    toRotate = angle;

                }
                else
                {
                    toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);


                }
                toRotateBis = reloadSpeed;
                if (!isMovementObjective())
                {

                    toRotateBis = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {

                // A new heading moves ToTurn and turns MaxRotation toward the target. toRotateBis
                // is ToTurnBis minus ToTurn, and toRotateBisBis is what remains of the angle,
                // capped at MaxRotation.
                speed = profile.ToTurn;
                toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);
                toRotateBis = profile.ToTurnBis - profile.ToTurn;
                // With MaxRotation 45: an angle of 120 leaves 75, capped to 45, while -70 leaves
                // 25, giving -25.
                if (Mathf.Abs(angle) - profile.MaxRotation > profile.MaxRotation)
                {
                    toRotateBisBis = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                else
                {
                    toRotateBisBis = (Mathf.Abs(angle) - profile.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }

            MoveRotateShip(speed, toRotate, toRotateBis, toRotateBisBis);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Escort movement. An escort closes on its objective the way a cruiser does, with its own
    /// profile: its speed, its distance before turning and its rotation. In a squadron only the
    /// first ship rolls for the squadron's order; the ships still in formation were given that
    /// order with it, so they follow squadOrder without a roll of their own.
    /// </summary>
    protected override void ComputeMovementsEscort()
    {
        try
        {
            GameObject ship = GameManager.singleton.currentUnit;
            ShipProfile profile = ship.GetComponent<ShipProfile>();

            if (!profile.notInSquadron && !profile.squadron.GetComponent<Squadron>().firstInSquad)
            {
                CurrentOrder = squadOrder;
            }
            else
            {
                // Only the first ship of a squadron, or a ship outside one, reaches this branch.
                // When its order is granted, ApplyOrder stores it in squadOrder for the ships that
                // follow.
                CurrentOrder = getCustomOrder(ship);

                if (profile.currentOrder != GameManager.orders.braceForImpact
                    && CurrentOrder != "No Order"
                    && CurrentOrder != "Collision"
                    && roll(ship) == false && numberOfReroll > 0)
                {
                    numberOfReroll--;
                    canGetOrder = true;
                    roll(ship);
                }
            }

            GameObject weapon = GetBestBestWeaponChoice(ship);
            GameObject closestObjectiveShip = getClosestObjectiveShip(ship);
            if (closestObjectiveShip == null)
            {
                closestObjectiveShip = new GameObject();
                closestObjectiveShip.transform.position = Vector3.zero;
            }
            Vector3 objective = closestObjectiveShip.transform.position;
            float objShipDist = Vector3.Distance(ship.transform.position, objective);
            // The aim point comes from the nearest movement zone, destruction target or mastering
            // objective, in that order, with the closest objective ship as the default.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship))
            {
                objective = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position;
            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) && getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship))
            {
                objective = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship).transform.position;
            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship))
            {
                objective = getClosestMasteringObj(ship).transform.position;
            }
            // objec keeps the aim point before the offsets, for the lock-on distance below.
            Vector3 objec = objective;

            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null)
            {
                // A broadside-only escort within one move aims 10 units to the side of its target.
                if (objShipDist < profile.Speed && weapon && HasWeaponsInList(profile.frontWeapons) == false)
                {
                    if (HasWeaponsInList(profile.starboardWeapons) || HasWeaponsInList(profile.portsideWeapons))
                    {
                        Vector3 vect = closestObjectiveShip.transform.right.normalized;

                        if (weapon.GetComponent<ShipWeapon>().side == 1)
                        {
                            objective += vect * -10;
                        }
                        else if (weapon.GetComponent<ShipWeapon>().side == 2)
                        {
                            objective += vect * 10;
                        }
                    }
                }

                // Beyond one full move, the aim point is pushed 40 units along the objective
                // ship's forward.
                if (objShipDist > profile.Speed)
                {
                    objective += closestObjectiveShip.transform.forward.normalized * 40;
                }
            }

            // A keepOrDestroy objective overrides every earlier aim point, including the offsets.
            if (isRecupObjective())
            {
                objective = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;
            }

            if (CurrentOrder == "Collision")
            {

                // Steers to the nearer side of the dangerous celestial body, at collider size.x
                // plus four times this escort's baseSize.
                GameObject celestial = getDangerousCelestial(ship);
                if (celestial != null)
                {
                    objective = Vector3.Distance(ship.transform.position, celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + profile.baseSize))) <
                        Vector3.Distance(ship.transform.position, celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + profile.baseSize))) ?
                    celestial.transform.position + 1 * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + profile.baseSize * 4)) :
                    celestial.transform.position + -1f * (celestial.transform.right * (celestial.GetComponent<BoxCollider>().size.x + profile.baseSize * 4));

                }
            }

            Vector3 direction = objective - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }

            // Measured from the current position to objec, not from a projected position.
            float distBRWeapon = Vector3.Distance(ship.transform.position, objec);

            float speed = profile.Speed;
            float toRotate = 0f;
            float toRotateBis = 0f;
            float toRotateBisBis = 0f;

            // Lock-on moves just far enough to bring the target into weapon range, clamped between
            // MandatorySpeed and Speed. An escort with no gun to choose (a fireship) closes on the
            // target itself.
            float optimalSpeed = distBRWeapon - (weapon ? weapon.GetComponent<ShipWeapon>().range : 0);
            if (optimalSpeed <= profile.MandatorySpeed)
            {
                optimalSpeed = profile.MandatorySpeed;
            }
            if (optimalSpeed >= profile.Speed)
            {
                optimalSpeed = profile.Speed;
            }
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                speed = profile.Speed;
                toRotate = 0;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                speed = 0;
                toRotate = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                speed = optimalSpeed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //Speed =  MandatorySpeed + Reload
                float reloadSpeed = profile.Speed;
                // Speed is the larger of MandatorySpeed and ToTurn. The leftover Speed is passed
                // as toRotateBis only under a movement objective.
                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    speed = profile.ToTurn;
                }
                else
                {
                    speed = profile.MandatorySpeed;
                }

                reloadSpeed -= speed;
                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    toRotate = angle;
                }
                else
                {
                    toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                toRotateBis = reloadSpeed;
                if (!isMovementObjective())
                {
                    toRotateBis = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // The turn is split: MaxRotation first, then ToTurnBis minus ToTurn of movement,
                // then the rest of the angle capped at MaxRotation.
                speed = profile.ToTurn;
                toRotate = profile.MaxRotation * (angle < 0 ? -1 : 1);
                toRotateBis = profile.ToTurnBis - profile.ToTurn;
                if (Mathf.Abs(angle) - profile.MaxRotation > profile.MaxRotation)
                {
                    toRotateBisBis = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                else
                {
                    toRotateBisBis = (Mathf.Abs(angle) - profile.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }

            // Any exception above is logged and no move is sent for this escort.
            MoveRotateShip(speed, toRotate, toRotateBis, toRotateBisBis);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }
}
