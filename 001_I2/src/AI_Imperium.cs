/*
 * Drives one computer-controlled fleet through a turn, with one coroutine per phase. CustomUpdate
 * stops this component's coroutines, refreshes the AI and Player references from GameManager, and
 * starts PhaseMovement, PhaseShooting, PhaseOrdnances or PhaseTeleport by name for the current
 * turnPhase. Each phase loops while that phase lasts and AI is the current player: it selects a
 * unit through GameManager, issues a move, shot or launch, and polls GameManager flags until that
 * action ends. Movement takes a command order from getCustomOrder, rolls for it through roll, and
 * turns it into distances and angles for MoveRotateShip. Squadrons share their first ship's order
 * through squadOrder and firstInSquad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;

public class AI_Imperium : I_ArtificialIntelligence
{
    /// <summary>
    /// Built once and yielded over and over by PhaseMovement. A WaitForSeconds instance can be
    /// yielded many times, so these polling waits do not allocate a new object on each pass.
    /// </summary>
    private WaitForSeconds waitZeroOne = new WaitForSeconds(0.1f);

    /// <summary>
    /// Read by ShootShipCoroutine to drop targets tagged ordnanceWave. PhaseShooting sets it to
    /// true for the first ShootShip pass and to false for the second, so each ship fires at ships
    /// before it fires at ordnance waves.
    /// </summary>
    bool ignoreOrdnances = true;
    /// <summary>
    /// Gate for order rolls. orderCheck stores GameManager.orderCheck's result here and stops
    /// asking once the result is false, and ApplyOrder does nothing while it is false.
    /// PhaseMovement sets it back to true at the start of each movement phase, and the reroll paths
    /// set it to true before they roll again.
    /// </summary>
    bool canGetOrder = true;


    /// <summary>
    /// Rerolls left for this component. The three ComputeMovements methods share this one count,
    /// and each failed roll that still has a reroll available takes one. The shown code only ever
    /// decrements it, starting from 2.
    /// </summary>
    int numberOfReroll = 2;

    void Awake()
    {
    }





    // Use this for initialization
    void Start()
    {
        // Init runs first, then CreateShipList, then InitTableLimits. getCustomOrderSubroutine
        // later reads TableLimits to detect a landing point off the table.
        Init();
        CreateShipList();
        InitTableLimits();
    }


    /// <summary>
    /// Defers entirely to the base list building. CustomUpdate calls it again at the start of each
    /// movement phase, after the enemy and own ship groupings have been refreshed.
    /// </summary>
    public override void CreateShipList()
    {

        base.CreateShipList();
    }

    public override void ApplyOrder()
    {
        // A ship whose order check failed gets no order applied. For a ship in a squadron, the
        // applied order is also stored in squadOrder and the squadron's firstInSquad is cleared,
        // so the squadron's later ships copy that order in ComputeMovementsEscort instead of
        // rolling.
        if (canGetOrder)
        {
            base.ApplyOrder();
            
            try
            {
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron)
                {
                    squadOrder = CurrentOrder;
                    GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = false;
                }
            }
            catch (Exception e)
            {
                // base.ApplyOrder runs outside the try, so an exception here only means squadOrder
                // and firstInSquad are left unchanged; the order itself has already been applied.
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Once a check fails, canGetOrder stays false and later calls skip GameManager.orderCheck
    /// until something sets canGetOrder back to true.
    /// </summary>
    void orderCheck(GameObject ship)
    {
        if (canGetOrder)
        {
            canGetOrder = GameManager.singleton.orderCheck(ship, false);
        }
    }

    /// <summary>
    /// PhaseMovement starts this through StartCoroutine by name, so renaming it breaks that call
    /// without any compiler error. It makes the ship the current unit before CallComputeMovements,
    /// then yields one frame. Waiting for FinishedMoving is left to PhaseMovement.
    /// </summary>
    IEnumerator StepCustomOrder(GameObject ship)
    {
        GameManager.singleton.currentUnit = ship;
        CallComputeMovements(ship);
        yield return null;
    }

    public IEnumerator PhaseOrdnances()
    {
        
        // Nothing happens while IAIPaused is set or while chgtPhase's GameObject is active. Every
        // later wait in the loop checks IAIPaused again, so a pause holds the phase between waves.
        while (IAIPaused)
        {
            yield return new WaitForEndOfFrame();
        }
        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Gives each torpedo wave a distanceToTarget equal to the smaller of its distances to the
        // closest enemy ship and to the closest torpedoes; with neither present the value is
        // float.MaxValue. Other waves keep their previous value. The Sort below then orders the
        // whole list with OrdnancesDistComparer.
        foreach (GameObject ord in GameManager.singleton.currentPlayer.ordnanceWaves)
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }
            if (ord.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                GameObject target1 = getClosestEnemyShip(ord);
                GameObject target2 = getClosestTorpedoes(ord);
                float d1 = target2 ? Vector3.Distance(target2.transform.position, ord.transform.position) : float.MaxValue;
                float d2 = target1 ? Vector3.Distance(target1.transform.position, ord.transform.position) : float.MaxValue;
                float d = Mathf.Min(d1, d2);
                ord.GetComponent<OrdnanceWave>().distanceToTarget = d;
            }
        }
        GameManager.singleton.currentPlayer.ordnanceWaves.Sort(new OrdnancesDistComparer());
        // One pass per selected wave. The loop ends when turnPhase leaves 2, when another player
        // becomes current, or when hasOrdnanceToPlay reports nothing left.
        while (GameManager.singleton.turnPhase == 2 && GameManager.singleton.currentPlayer == AI && hasOrdnanceToPlay())
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }
            // Any move coroutine kept from the previous wave is stopped and cleared, so the
            // moveRoutine == null tests below can start a fresh one.
            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
            }
            moveRoutine = null;
            // With no current unit, GameManager selects the next one and the loop gives it one
            // second. If nothing gets selected, continue starts the pass over.
            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(1f);
            }
            // waves is read once per pass. Because a destroyed GameObject compares equal to null
            // under Unity's overloaded equality, it is rechecked after waits before use.
            GameObject waves = GameManager.singleton.currentUnit;
            if (waves == null)
            {
                continue;
            }

            // The wave's kind comes from its first ordnance, so ordnances[0] must exist. Aircraft
            // waves are counted ship by ship further down.
            OrdnanceProfile.ordnanceType ordType = waves.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type;
            GameObject closestShip = getClosestEnemyShip(waves);
            GameObject closestOrdnances = getClosestTorpedoesInFront(waves);
            float ordnancesDist = closestOrdnances ? Vector3.Distance(closestOrdnances.transform.position, waves.transform.position) : float.MaxValue;
            float shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;
            switch (ordType)
            {
                case OrdnanceProfile.ordnanceType.torpedoe:
                case OrdnanceProfile.ordnanceType.boardingTorpedoe:
                    {
                        // Torpedoes aim at whichever is nearer: torpedoes in front or the closest
                        // enemy ship. Any target returned by getClosestTargetInFront overrides
                        // both.
                        GameObject target = ordnancesDist < shipDist ? closestOrdnances : closestShip;
                        if (getClosestTargetInFront(GameManager.singleton.currentUnit) != null)
                        {
                            target = getClosestTargetInFront(GameManager.singleton.currentUnit);
                        }
                        // With no target at all, the aim point is the world origin.
                        Vector3 cible = target ? target.transform.position : Vector3.zero;
                        if (waves == null)
                        {
                            continue;
                        }
                        // A target farther away than the wave's speed plus 10 is led: the aim
                        // point moves 20 units along the target's forward. Example: speed 15 and a
                        // target 40 away give 40 > 25, so the wave steers for a point 20 units
                        // ahead of the target.
                        if (target && waves && Vector3.Distance(target.transform.position, waves.transform.position) > waves.GetComponent<OrdnanceWave>().speed + 10)
                            cible = target.transform.position + target.transform.forward.normalized * 20;
                        Vector3 direction = cible - waves.transform.position;
                        // The unsigned angle between the wave's heading and the aim point is
                        // capped at 45 degrees for one move, then signed with the y of the cross
                        // product. With the wave facing +z and the aim point toward +x, cross.y is
                        // positive and the angle stays positive; toward -x it becomes negative.
                        float angle = Vector3.Angle(waves.transform.forward, direction);
                        //                with obligation to turn and move 
                        angle = angle > 45f ? 45f : angle;
                        Vector3 cross = Vector3.Cross(waves.transform.forward, direction);
                        if (cross.y < 0)
                        {
                            angle = -angle;
                        }
                        if (waves == null)
                        {
                            continue;
                        }
                        // Neither rotation nor movement starts while GameManager reports an
                        // ordnance collision in progress.
                        while (GameManager.singleton.OrdnanceColliding)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        // The wave turns only if its OrdnanceWave allows turning. All of
                        // GameManager's coroutines are stopped first, then AI_RotateOrdnance is
                        // started there by name with the signed angle. The loop polls
                        // ordnanceMovementOver until it becomes true or the wave disappears.
                        if (waves.GetComponent<OrdnanceWave>().canTurn && moveRoutine == null)
                        {
                            GameManager.singleton.StopAllCoroutines();
                            GameManager.singleton.ordnanceMovementOver = false;
                            moveRoutine = GameManager.singleton.StartCoroutine("AI_RotateOrdnance", angle);
                            while (waves != null && !GameManager.singleton.ordnanceMovementOver)
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                            moveRoutine = null;
                        }
                        GameManager.singleton.ordnanceMovementOver = false;
                        // Rechecked after the rotation wait, because the wave may have been
                        // destroyed while turning. continue skips both the move and the unselect
                        // step.
                        if (waves == null)
                        {
                            continue;
                        }
                        while (GameManager.singleton.OrdnanceColliding)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        if (waves && moveRoutine == null)
                        {
                            GameManager.singleton.StopAllCoroutines();
                            // MoveOrdnance is started by name on GameManager with the wave's full
                            // speed. The wave counts as done when its actionTaken becomes true or
                            // it is destroyed.
                            moveRoutine = GameManager.singleton.StartCoroutine("MoveOrdnance", waves.GetComponent<OrdnanceWave>().speed);
                            while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken)
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                            moveRoutine = null;
                        }
                    }
                    break;

                case OrdnanceProfile.ordnanceType.mine:
                    {
                        // Mines get no command here. The loop only waits until the wave's
                        // actionTaken is set or the wave is gone.
                        while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                    break;
                case OrdnanceProfile.ordnanceType.assault:
                case OrdnanceProfile.ordnanceType.bomber:
                case OrdnanceProfile.ordnanceType.fighter:
                case OrdnanceProfile.ordnanceType.thunderhawk:
                    {
                        // Counts the wave's assault boats, bombers and fighters; thunderhawks fall
                        // into none of the counts. The counts choose the destination. A lone
                        // fighter without assault boats hunts torpedoes, then other ordnance, then
                        // falls back to its creator. Several fighters without bombers hunt
                        // ordnance, then fall back to the creator. Any other mix with bombers or
                        // fighters goes for the closest enemy ship, falling back to the creator.
                        int assault = 0, bomber = 0, fighter = 0;
                        foreach (GameObject ord in waves.GetComponent<OrdnanceWave>().ordnances)
                        {
                            if (ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.assault)
                                assault++;
                            else if (ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.bomber)
                                bomber++;
                            else if (ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.fighter)
                                fighter++;
                        }
                        GameObject creator = waves.GetComponent<OrdnanceWave>().creator;
                        if (fighter == 1 && assault <= 0)
                        {
                            // Only this branch replaces a missing creator with the current
                            // player's first unit.
                            if (creator == null)
                            {
                                creator = GameManager.singleton.currentPlayer.units[0];
                            }
                            GameObject target = getClosestTorpedoes(waves);
                            if (target)
                            {
                                closestShip = target;
                            }
                            else
                            {
                                GameObject ordnances = getClosestOrdnances(waves);
                                if (ordnances)
                                {
                                    closestShip = ordnances;
                                }
                                else
                                {
                                    closestShip = creator;
                                }
                            }

                        }
                        else if (fighter > 1 && bomber <= 0)
                        {
                            GameObject ordnances = getClosestOrdnances(waves);
                            if (ordnances)
                            {
                                closestShip = ordnances;
                            }
                            else
                            {
                                closestShip = creator;
                            }
                        }
                        else if (bomber > 0 || fighter > 0)
                        {
                            GameObject ship = getClosestEnemyShip(waves);
                            if (ship)
                            {
                                closestShip = ship;
                            }
                            else
                            {
                                closestShip = creator;
                            }
                        }

                        // A wave with no fighters and no bombers keeps the closest enemy ship
                        // found earlier. A movement objective overrides every choice: the wave
                        // then heads for the objective zone closest to the current unit.
                        if (isMovementObjective() && getMovementObjectiveGameObject(GameManager.singleton.currentUnit) && getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit))
                        {
                            closestShip = getClosestZone(getMovementObjectiveGameObject(GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit);
                        }

                        // Final fallback: the current player's first unit, when the player has
                        // any.
                        if (closestShip == null && GameManager.singleton.currentPlayer.units.Count > 0)
                        {
                            closestShip = GameManager.singleton.currentPlayer.units[0];
                        }
                        shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, waves.transform.position) : float.MaxValue;


                        // The fraction of the way to the destination this move can cover.
                        // Vector3.Lerp clamps it to 1, so a destination within reach is reached
                        // exactly. Example: speed 20 and distance 80 give 0.25, so the single node
                        // is placed a quarter of the way there.
                        float ratio = waves.GetComponent<OrdnanceWave>().speed / shipDist;

                        if (moveRoutine == null)
                        {
                            // One waypoint is added and the movement validated straight away. The
                            // wave finishes when its actionTaken becomes true.
                            GameManager.singleton.AI_AddOrdnanceNode(Vector3.Lerp(waves.transform.position, closestShip.transform.position, ratio), true);
                            GameManager.singleton.AI_validateOrdnanceMovement();
                            while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken)
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                            moveRoutine = null;
                        }

                    }
                    break;
            }
            // The wave is unselected after its action, so the next pass selects a new unit through
            // selectNextShip.
            GameManager.singleton.AI_UnselectShip();
        }
    }

    /// <summary>
    /// Only front weapons are searched for a nova cannon. An exception from a missing component is
    /// logged, and the method then returns false.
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
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return false;
    }

    /// <summary>
    /// Same search as hasNova, but returns the first nova weapon among the front weapons, or null.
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
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return null;
    }

    /// <summary>
    /// Preference order: first, the first battleship between 30 and 45 units away, inclusive.
    /// Otherwise, the cruiser with the most other candidates within 30 units of it. Otherwise, a
    /// random candidate. An empty list gives null.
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
                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship && (dist >= 30 && dist <= 45))
                {
                    return target;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        GameObject secondChoice = null;
        int maxcount = -1;
        try
        {
            foreach (GameObject target in targets)
            {
                if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                {
                    //look for cruisers with neighborgs
                    int count = 0;
                    // Neighbours are counted among all candidates, whatever their category. Since
                    // the test is strictly greater, the first cruiser wins a tie. Example:
                    // cruisers A and B both have 2 neighbours, so A, seen first, stays
                    // secondChoice.
                    foreach (GameObject target2 in targets)
                    {
                        if (target != target2 && Vector3.Distance(target.transform.position, target2.transform.position) < 30)
                        {
                            count++;
                        }
                    }
                    if (count > maxcount)
                    {
                        maxcount = count;
                        secondChoice = target;
                    }
                }

            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }


        //other cruiser has no neighbors
        if (secondChoice)
        {
            return secondChoice;
        }

        // Random.Range with int bounds excludes the upper bound, so the index is always inside the
        // list.
        return targets.Count > 0 ? targets[UnityEngine.Random.Range(0, targets.Count)] : null;

    }

    public IEnumerator PhaseShooting()
    {
        // Before any ship fires, every unit's willTouchAnAlly is reset and recomputed with
        // willTouchAllyWithTorpedoes. The squadron torpedo rule further down reads these flags for
        // every squadron member, so they must all be set first.
        foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
        {
            if (ship.GetComponent<ShipProfile>().squadron)
            {
                GameManager.singleton.squadronIsGrouped = GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }
            ship.GetComponent<CurrentState>().willTouchAnAlly = false;
            ship.GetComponent<CurrentState>().willTouchAnAlly = willTouchAllyWithTorpedoes(ship);
        }
        // Each pass handles one ship. A new ship is selected when none is current or the current
        // one is a hulk, followed by a half-second wait.
        while (GameManager.singleton.turnPhase == 1 && GameManager.singleton.currentPlayer == AI && hasShipToPlay())
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }
            if (GameManager.singleton.currentUnit == null || GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(.5f);
            }
            GameObject ship = GameManager.singleton.currentUnit;

            if (ship && ship.GetComponent<ShipProfile>().squadron)
            {
                GameManager.singleton.squadronIsGrouped = GameManager.singleton.squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
            }
            if (ship)
            {
                // A ship armed with a nova cannon tries it before its other guns. Candidates are
                // enemy units 30 to 150 units away, within 45 degrees either side of the bow, and
                // not reported by outOfView for a range of 150.
                bool shipHasNova = hasNova(ship);
                if (shipHasNova)
                {
                    GameManager.singleton.novaShip = ship;
                    GameManager.singleton.prepareNovaCannon();
                    List<GameObject> potentialTargets = new List<GameObject>();
                    foreach (GameObject target in Player.units)
                    {
                        float distance = Vector3.Distance(target.transform.position, ship.transform.position);
                        Vector3 direction = target.transform.position - ship.transform.position;

                        float angle = Vector3.Angle(ship.transform.forward, direction);
                        Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
                        if (cross.y < 0)
                        {
                            angle = -angle;
                        }

                        if (distance >= 30f && distance <= 150 && angle <= 45 && angle >= -45 && !GameManager.singleton.outOfView(GameManager.singleton.currentUnit, target, 150))
                            potentialTargets.Add(target);
                    }
                    GameObject novaTarget = getBestNovaTarget(ship, potentialTargets);
                    if (novaTarget)
                    {
                        GameObject weap = getNovaWeapon(ship);
                        GameManager.singleton.selectWeapon(weap, new List<GameObject>());
                        GCLineRenderer tempLine = GameManager.singleton.novaTemplate.transform.Find("LineForbidden").gameObject.GetComponent<GCLineRenderer>();

                        // Without shootAnywhere, the template is placed on
                        // GameManager.targettedShip rather than on novaTarget. With it, the
                        // template sits on novaTarget.
                        if (!GameManager.singleton.currentUnit.GetComponent<CurrentState>().shootAnywhere)
                        {
                            GameManager.singleton.novaTemplate.transform.position = GameManager.singleton.targettedShip.transform.position;
                        }
                        else
                        {
                            GameManager.singleton.novaTemplate.transform.position = novaTarget.transform.position;
                        }

                        // The LineForbidden renderer under the template is redrawn as a single
                        // blueColor segment from the ship to the template before AI_novaShoot
                        // fires.
                        tempLine.points.Clear();
                        tempLine.points.Add(ship.transform.position);
                        tempLine.points.Add(GameManager.singleton.novaTemplate.transform.position);
                        tempLine.color = GameManager.singleton.blueColor;
                        GameManager.singleton.AI_novaShoot();
                        // The nova shot counts as over once GameManager clears selectedWeapon.
                        // Another 1.5 seconds pass before regular fire.
                        while (GameManager.singleton.selectedWeapon)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                        yield return new WaitForSeconds(1.5f);
                    }
                }

                // FinishedShooting is cleared before each ShootShip, so the wait cannot pass on a
                // true left over from the previous pass. If the current unit is lost while firing,
                // continue ends the ship's turn and skips launches, torpedoes and finishShooting.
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

                // Launches from a squadron ship count as grouped only while GameManager reports
                // the squadron as grouped.
                GameManager.singleton.squadOrdnanceGroup = !ship.GetComponent<ShipProfile>().notInSquadron&&GameManager.singleton.squadronIsGrouped;

                // Launch bays are used only while the player is under its ordnance limit and the
                // ship's ordnance weapons need no reload. Even then, something must be in reach:
                // the nearer of the closest enemy ship and the closest ordnance has to lie within
                // ORDNANCE_RANGE_OF_ACTION.
                if (GameManager.singleton.currentPlayer.ordnanceCount() < GameManager.singleton.currentPlayer.ordnanceLimit() && !shipNeedsReloading(ship, ShipWeapon.weaponType.ordnance))
                {
                    GameObject closestShip = getClosestEnemyShip(ship);
                    GameObject closestOrdnances = getClosestOrdnances(ship);
                    float ordnancesDist = closestOrdnances ? Vector3.Distance(closestOrdnances.transform.position, ship.transform.position) : float.MaxValue;
                    float shipDist = closestShip ? Vector3.Distance(closestShip.transform.position, ship.transform.position) : float.MaxValue;
                    float dist = Mathf.Min(ordnancesDist, shipDist);
                    if (dist < ORDNANCE_RANGE_OF_ACTION)
                    {
                        // When ordnance is nearer than the closest ship, one wave is sent against
                        // each ordnance wave closer than that ship. Each launch matches the size
                        // of the wave it targets, with ordnancesNbr as second argument and 0 as
                        // third.
                        if (ordnancesDist < shipDist)
                        {
                            List<GameObject> ordnances = getOrdnancesCloserThanShip(ship, closestShip);
                            for (int i = 0; i < numberOfOrdnancesCloserThanShip(ship, closestShip); i++)
                            {

                                int ordnancesNbr = ordnances[i].GetComponent<OrdnanceWave>().ordnances.Count;
                                if (sendOrdnanceWave(ship, ordnancesNbr, 0))
                                {
                                    if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0)
                                    {
                                        // After a successful launch, the target and creator are
                                        // written onto the last entry of ordnanceWaves, taken as
                                        // the wave just added.
                                        GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().target = ordnances[i];
                                        GameManager.singleton.currentPlayer.ordnanceWaves[GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave>().creator = ship;
                                    }
                                    yield return new WaitForSeconds(1);
                                }
                            }
                        }
                        // Bigger waves (the 2 and 4 arguments) go against battleships and
                        // cruisers, and smaller ones (1 and 2) against other ships. No second
                        // launch happens when only ordnance was in range.
                        if (closestShip && (closestShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship || closestShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser))
                        {
                            if (sendOrdnanceWave(ship, 2, 4))
                            {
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
                            if (sendOrdnanceWave(ship, 1, 2))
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

                // Torpedoes are fired only at a ship in torpedo range. willEncounterCelestial must
                // also report no celestial body, both for the ship itself and along the line to
                // that target, using the ship's baseSize and Speed.
                if (!shipNeedsReloading(ship, ShipWeapon.weaponType.torpedoe))
                {
                    GameObject closestShip = getClosestEnemyShipInTorpedoeRange(ship);
                    if (closestShip && !synapticChecks.willEncounterCelestial(ship) && !synapticChecks.willEncounterCelestial(ship.transform.position,
                                                                                                    closestShip.transform.position - ship.transform.position,
                                                                                                    ship.GetComponent<ShipProfile>().baseSize,
                                                                                                    ship.GetComponent<ShipProfile>().Speed))
                    {
                        // A lone ship, or a squadron ship whose launches are grouped, fires its
                        // own salvo unless its willTouchAnAlly is set. A squadron that is not
                        // grouped fires as a whole, with every member calling sendTorpedoesWave,
                        // but only when no member has willTouchAnAlly set; one member at risk
                        // holds back the whole squadron.
                        bool willTouchAnAlly = ship.GetComponent<CurrentState>().willTouchAnAlly;

                        //squadron setup
                        if (ship.GetComponent<ShipProfile>().squadron == null || ship.GetComponent<ShipProfile>().squadron && GameManager.singleton.squadOrdnanceGroup)
                        {
                            if (!willTouchAnAlly)
                            {
                                if (sendTorpedoesWave(ship, 0))
                                {
                                    yield return new WaitForSeconds(1);
                                }
                            }
                        }
                        else
                        {
                            bool shootApprovedBySuperiors = true;
                            if (ship.GetComponent<ShipProfile>().squadron)
                            {
                                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.ForEach((GameObject obj) =>
                                  {
                                      if (obj.GetComponent<CurrentState>().willTouchAnAlly)
                                      {
                                          shootApprovedBySuperiors = false;
                                      }
                                  });
                            }
                            if (shootApprovedBySuperiors)
                            {
                                // Members launch back to back with no wait between them, and each
                                // call's result is ignored.
                                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.ForEach((GameObject obj) =>
                                  {
                                      if (sendTorpedoesWave(obj, 0))
                                      {

                                      }
                                  });
                            }

                        }
                    }
                }
                // After finishShooting the ship is unselected, so the next pass selects a new one.
                GameManager.singleton.finishShooting();
                GameManager.singleton.AI_UnselectShip();
            }
        }
    }

    /// <summary>
    /// Picks the gun that movement is planned around. The arc facing the closest objective ship, or
    /// the origin when there is none, decides which lists are searched: front within ±45 degrees
    /// (±45 included), port from -135 to -45, starboard from 45 to 135, and all four lists astern.
    /// Torpedoes, ordnance and nova are dropped. If nothing is left, all four lists are searched
    /// again with the same filter. The first weapon after sorting with WeaponComparer is returned,
    /// or null.
    /// </summary>
    public GameObject GetBestBestWeaponChoice(GameObject ship)
    {
        if (ship == null)
        {
            return null;
        }
        try
        {
            List<GameObject> frontNsister = new List<GameObject>();

            Vector3 forwardTarget = getClosestObjectiveShip(ship) ? getClosestObjectiveShip(ship).transform.position : Vector3.zero;

            Vector3 direction = forwardTarget - ship.transform.position;

            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }
            ShipProfile profile = ship.GetComponent<ShipProfile>();
            if (angle >= -45 && angle <= 45)
            {
                frontNsister.AddRange(profile.frontWeapons);
            }
            else if (angle >= -135 && angle <= -45)
            {
                //port
                frontNsister.AddRange(profile.portsideWeapons);
            }
            else if (angle >= 45 && angle <= 135)
            {
                frontNsister.AddRange(profile.starboardWeapons);
            }
            else
            {
                frontNsister.AddRange(profile.frontWeapons);
                frontNsister.AddRange(profile.starboardWeapons);
                frontNsister.AddRange(profile.dorsalWeapons);
                frontNsister.AddRange(profile.portsideWeapons);
            }
            for (int i = 0; i < frontNsister.Count; i++)
            {
                // i is decremented after each removal so that the element moving down into slot i
                // is still checked.
                if (frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe || frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance || frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
                {
                    frontNsister.Remove(frontNsister[i]);
                    i--;
                }
            }
            if (frontNsister.Count <= 0)
            {
                frontNsister.AddRange(profile.frontWeapons);
                frontNsister.AddRange(profile.starboardWeapons);
                frontNsister.AddRange(profile.dorsalWeapons);
                frontNsister.AddRange(profile.portsideWeapons);
            }
            for (int i = 0; i < frontNsister.Count; i++)
            {
                if (frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe || frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance || frontNsister[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
                {
                    frontNsister.Remove(frontNsister[i]);
                    i--;
                }
            }
            frontNsister.Sort(new WeaponComparer());
            return frontNsister.Count > 0 ? frontNsister[0] : null;
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Returns an order string: either the literal No Order or Collision, or a localized order from
    /// ScriptLocalization.UI. The ComputeMovements methods compare CurrentOrder against the same
    /// ScriptLocalization values, so both sides must read the same localization. Rules are tried in
    /// a fixed sequence and the first match wins, so moving a test changes which order a ship gets.
    /// </summary>
    protected override string getCustomOrderSubroutine(GameObject ship)
    {
        if (ship.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact)
        {
            return "No Order";
        }
        // In the examen game mode, no ship gets an order on turn 1.
        if (ship == null || GameManager.singleton.mode.gameModeVar == gameMode.EGameMode.examen && GameManager.singleton.turn == 1)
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

            GameObject target = getClosestObjectiveShip(ship);
            Vector3 cible = target ? target.transform.position : Vector3.zero;
            Vector2 angleReachable = getAngleReachable(weapon);//max direction of the weapon
            float dist = Vector3.Distance(ship.transform.position, cible);//ennemy distance

            // Two probe points follow: straightDistPos after the mandatory distance straight
            // ahead, and forwardDistPos after a full-speed move straight ahead. The lock-on and
            // range tests below measure from one or both of them.
            Vector3 direction = cible - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }

            //straightDist up
            Vector3 straightDistPos = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().MandatorySpeed;
            float straightDist = Vector3.Distance(straightDistPos, cible);

            //forwardDist
            Vector3 forwardDistPos = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile>().Speed;
            float forwardDist = Vector3.Distance(forwardDistPos, cible);




            //too close from border
            Rect landingPlace = new Rect(straightDistPos.x, straightDistPos.z, 1, 1);
            bool celestialHit = false;

            // The landing point counts as on the table when a 1 by 1 rect at its x and z overlaps
            // TableLimits, which InitTableLimits sets in Start. When it is off the table, the ship
            // burns retros.
            if (!TableLimits.Overlaps(landingPlace) && !celestialHit)
            {
                return ScriptLocalization.UI.instinctRetros;
            }
            // Under a movement objective, the distance to the closest zone decides everything.
            // Example with Speed 20: a zone 40 away gives instinctAllAhead; one 8 away, under 10,
            // gives instinctRetros; one 25 away gives instinctReload when hasToReload is set,
            // otherwise No Order.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship))
            {
                if (Vector3.Distance(ship.transform.position, getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) > 30)
                {
                    //cruising speed
                    return ScriptLocalization.UI.instinctAllAhead;
                }
                if (Vector3.Distance(ship.transform.position, getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position) < ship.GetComponent<ShipProfile>().Speed / 2)
                {
                    return ScriptLocalization.UI.instinctRetros;
                }
                //not up to current target and close from it
                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                else
                {
                    return "No Order";
                }
            }
            // Near a mastering objective, closer than half the ship's Speed, the ship also burns
            // retros.
            if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship) && Vector3.Distance(ship.transform.position, getClosestMasteringObj(ship).transform.position) < ship.GetComponent<ShipProfile>().Speed / 2)
            {
                return ScriptLocalization.UI.instinctRetros;

            }
            //revert
            if (isDangerousCelestialInFront(ship))
            {
                if (canEscapedangerousCelestialinFront(ship))
                {
                    //full turn
                    return "Collision";
                }
            }
            // For a target at 90 degrees or more off the bow, a ship with cannotTurn set takes
            // retros when ToTurn exceeds a threshold. The ternary inside the parentheses yields
            // that threshold: 5 while Speed minus the blast markers in contact is above zero, 0
            // once they reach Speed.
            if (angle <= -90 || angle >= 90)
            {
                //can turn
                if (ship.GetComponent<ShipProfile>().ToTurn > (ship.GetComponent<ShipProfile>().Speed - GameManager.singleton.countBlastMarkersInContact(ship) > 0f ? 5 : 0) && ship.GetComponent<ShipProfile>().cannotTurn)
                {
                    return ScriptLocalization.UI.instinctRetros;
                }
            }

            //can shoot immediatly
            if (weapon && angle >= angleReachable.x && angle <= angleReachable.y)
            {
                if (straightDist <= weapon.GetComponent<ShipWeapon>().range || forwardDist <= weapon.GetComponent<ShipWeapon>().range)
                {
                    return ScriptLocalization.UI.instinctLockOn;
                }
            }

            // A target still out of range after a full move gives instinctReload when hasToReload
            // is set, otherwise No Order, whichever inner branch runs.
            if (weapon && forwardDist > weapon.GetComponent<ShipWeapon>().range)
            {
                //forward mode to accelerate is possible
                if (weapon.GetComponent<ShipWeapon>().range <= 0 && forwardDist < ship.GetComponent<ShipProfile>().Speed * 2)
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    else
                    {
                        return "No Order";
                    }
                }
                else
                {
                    if (ship.GetComponent<ShipProfile>().hasToReload)
                    {
                        return ScriptLocalization.UI.instinctReload;
                    }
                    else
                    {
                        return "No Order";
                    }
                }
            }
            // Within 24 units after a full move, or when canShootEnemyAfterRotating says the
            // weapon reaches after turning, the ship also reloads or takes No Order.
            if (forwardDist < 24)
            {
                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                else
                {
                    return "No Order";
                }
            }

            //choose focus on forward target or side target
            if (weapon && canShootEnemyAfterRotating(ship, cible, weapon))
            {
                if (ship.GetComponent<ShipProfile>().hasToReload)
                {
                    return ScriptLocalization.UI.instinctReload;
                }
                else
                {
                    return "No Order";
                }
            }

            // For a target nearly dead astern, over 170 degrees and past MaxRotation, cruisers
            // take a new heading, battleships reload or take No Order, and other categories take
            // No Order.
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
                    else
                    {
                        return "No Order";
                    }
                }
                return "No Order";

            }
            // Final rule: reload when needed. Anything else, including an exception logged by the
            // catch, ends in No Order.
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

    /// <summary>
    /// Builds up to loopStop armies, one per enemy group when called from PhaseMovement. Each army
    /// starts from a random chief and claims the enemy group getClosestGroupedEnemies returns,
    /// removing it from GroupedEnemyShips so later armies take another. It then takes ships from
    /// availableShips until its share of hull points is spent. Ships taken leave availableShips,
    /// and the caller shares out whatever remains.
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
                GameObject chief = availableShips[UnityEngine.Random.Range(0, availableShips.Count)];
                availableShips.Remove(chief);
                army.chief = chief;
                army.ships.Add(chief);
                army.value += chief.GetComponent<ShipProfile>().HullPoints;

                List<GameObject> enemyArmy = getClosestGroupedEnemies(army.chief);
                GroupedEnemyShips.Remove(enemyArmy);

                // Kept at least 1, so the division below cannot be by zero when the enemy has no
                // hull points.
                totalEnemyValue = Mathf.Max(1, totalEnemyValue);

                int enemyArmyValue = getFleetValue(enemyArmy);
                // The enemy group's percentage of all enemy hull points is computed in integer
                // arithmetic, then applied to the own fleet. Example: a group worth 7 out of 20
                // gives 700 / 20 = 35, and a fleet worth 24 then gives 24 * 35 / 100 = 8.4, cast
                // to 8 hull points to fill.
                float ratio = (enemyArmyValue * 100 / totalEnemyValue);
                int proprotionalFleetValue = (int)(totalFleetValue * ratio / 100);
                // Ships are added until the share is used up, so the last one may overshoot it.
                // Each added ship becomes the chief, so the next getLowestShip call measures from
                // the newest ship's position, and the objective below is chosen for the last ship
                // added.
                while (proprotionalFleetValue > 0 && availableShips.Count > 0)
                {

                    GameObject lowestShip = getLowestShip(availableShips, army.chief.transform.position);
                    proprotionalFleetValue -= lowestShip.GetComponent<ShipProfile>().HullPoints;

                    availableShips.Remove(lowestShip);
                    army.ships.Add(lowestShip);
                    army.value += lowestShip.GetComponent<ShipProfile>().HullPoints;
                    army.chief = lowestShip;
                }

                // Objective: the mission's destruction target when it belongs to this enemy group,
                // else the closest movement zone, else the group's first ship. forward, left and
                // right all come from the objective's transform. If enemyArmy is empty, indexing
                // it throws; the catch logs it and no further armies are built in this call.
                GameObject objective;
                if (isDestroyObjective() && enemyArmy.Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief)))
                {
                    objective = getObjectiveGameObject(missionObjective.objectiveType.destruction, army.chief);
                }
                else if (isMovementObjective() && getMovementObjectiveGameObject(army.chief) && getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones, army.chief))
                {
                    //still and forever seek the nearest zone
                    objective = getClosestZone(getMovementObjectiveGameObject(army.chief).objectiveZones);
                }
                else
                {
                    objective = enemyArmy[0];
                }
                army.objective = objective.transform.position;
                army.forward = objective.transform.forward;
                army.left = objective.transform.right * -1;
                army.right = objective.transform.right;
                CustomArmies.Add(army);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Stable partition of the current player's units: ships that have a movement objective with a
    /// closest zone come first, the rest after, each group keeping its original order. units is
    /// replaced by a new list rather than reordered in place. If an exception is thrown during the
    /// loop, units is left as it was.
    /// </summary>
    void sortObjectiveShips()
    {
        List<GameObject> noObj = new List<GameObject>();
        List<GameObject> Obj = new List<GameObject>();
        try
        {
            foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
            {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship))
                {
                    Obj.Add(ship);
                }
                else
                {
                    noObj.Add(ship);
                }
            }
            GameManager.singleton.currentPlayer.units = Obj;
            GameManager.singleton.currentPlayer.units.AddRange(noObj);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    public IEnumerator PhaseMovement()
    {
        while (IAIPaused)
        {
            yield return waitZeroOne;
        }
        while (chgtPhase.singleton.gameObject.activeSelf)
        {
            yield return waitZeroOne;
        }

        // Every movement phase starts with order checks allowed again.
        canGetOrder = true;

        if (isMovementObjective())
        {
            sortObjectiveShips();
        }
        //divide ship into armies
        CustomArmies.Clear();
        // availableShips is a separate list, so createArmies removes ships from it without
        // touching units. Every squadron is marked firstInSquad here, so the first of its ships to
        // move rolls for the squadron's order.
        List<GameObject> availableShips = new List<GameObject>();
        foreach (GameObject ship in GameManager.singleton.currentPlayer.units)
        {
            availableShips.Add(ship);
            if (ship.GetComponent<ShipProfile>().squadron)
            {
                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad = true;
            }
        }
        // The hull-point totals of both fleets feed the proportional split in createArmies.
        int totalEnemyValue = getFleetValue(Player.units);
        int totalFleetValue = getFleetValue(availableShips);
        // Reversed, so under a movement objective the ships that sortObjectiveShips put first come
        // last when leftovers are handed out below.
        availableShips.Reverse();
        createArmies(GroupedEnemyShips.Count, availableShips, totalFleetValue, totalEnemyValue);

        // Ships left over after createArmies go one by one to the army getLowestArmy returns. When
        // it returns none, a new army is opened under this ship. It aims at the destruction target
        // when that is in the first enemy group, else the closest movement zone, else the first
        // ship of the first enemy group, else the origin.
        if (availableShips.Count > 0)
        {
            foreach (GameObject ship in availableShips)
            {
                CustomArmy smallArmy = getLowestArmy();
                if (smallArmy == null)
                {
                    smallArmy = new CustomArmy();
                    smallArmy.chief = ship;
                    Vector3 rssh;
                    if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && isDestroyObjective() && GroupedEnemyShips[0].Contains(getObjectiveGameObject(missionObjective.objectiveType.destruction, smallArmy.chief)))
                    {
                        rssh = getObjectiveGameObject(missionObjective.objectiveType.destruction, smallArmy.chief).transform.position;
                    }
                    else if (isMovementObjective() && getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones))
                    {
                        rssh = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones).transform.position;
                    }
                    else if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips[0] != null && GroupedEnemyShips[0][0] != null)
                    {
                        rssh = GroupedEnemyShips[0][0].transform.position;
                    }
                    else
                    {
                        rssh = Vector3.zero;
                    }
                    smallArmy.objective = rssh;
                    CustomArmies.Add(smallArmy);
                }
                smallArmy.value += ship.GetComponent<ShipProfile>().HullPoints;
                smallArmy.ships.Add(ship);
            }
        }

        // One ship per pass while turnPhase is 0 and AI is the current player.
        while (GameManager.singleton.turnPhase == 0 && GameManager.singleton.currentPlayer == AI && hasShipToPlay())
        {
            while (IAIPaused)
            {
                yield return waitZeroOne;
            }
            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return waitZeroOne;
            }

            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
            }
            moveRoutine = null;
            // Hulks are moved by AI_moveHulk, and the pass waits until movementOver is set or the
            // unit is removed.
            if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().isHulk)
            {
                GameManager.singleton.movementOver = false;
                GameManager.singleton.AI_moveHulk(GameManager.singleton.currentUnit);
                while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null)
                {
                    yield return waitZeroOne;
                }
            }
            else if (GameManager.singleton.currentUnit && !GameManager.singleton.currentUnit.GetComponent<CurrentState>().actionTaken)
            {
                // StartCoroutine runs StepCustomOrder up to its first yield immediately, so
                // CallComputeMovements has already run by the time FinishedMoving is cleared. The
                // wait ends on FinishedMoving or when the current unit is gone.
                StartCoroutine("StepCustomOrder", GameManager.singleton.currentUnit);
                FinishedMoving = false;
                while (!FinishedMoving && GameManager.singleton.currentUnit != null)
                {
                    if (GameManager.singleton.currentUnit == null)
                    {
                        FinishedMoving = true;
                    }
                    yield return waitZeroOne;
                }
                // Stopping by name works because the coroutine was started by name. A coroutine
                // that has already finished is not affected.
                StopCoroutine("StepCustomOrder");
            }

            moveRoutine = null;
            // A fireship within 11 units of the closest enemy ship (a squared distance of 121)
            // explodes through brulotExplosion, and the phase then waits six seconds.
            if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.FIRESHIP)
            {
                GameObject target = getClosestEnemyShip(GameManager.singleton.currentUnit);
                if (target != null)
                {
                    if ((target.transform.position - GameManager.singleton.currentUnit.transform.position).sqrMagnitude <= 121f)
                    {
                        GameManager.singleton.brulotExplosion(GameManager.singleton.currentUnit);
                        yield return new WaitForSeconds(6);
                    }
                }
            }
            // Every pass ends by validating the movement. When the squadron's movementStarted is
            // set, the next squadron ship is selected straight away; otherwise the unit is
            // unselected.
            GameManager.singleton.validateMovement(true);

            if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().movementStarted)
            {
                GameManager.singleton.selectNextShip();
            }
            else
            {
                GameManager.singleton.AI_UnselectShip();
            }
            yield return waitZeroOne;
        }
        yield return waitZeroOne;

    }


    /// <summary>
    /// Starts ShootShipCoroutine by name. Callers poll FinishedShooting, which the coroutine sets
    /// to true at its end.
    /// </summary>
    protected override void ShootShip()
    {
        StartCoroutine("ShootShipCoroutine");
    }

    /// <summary>
    /// Fires the current unit at its targets until GameManager offers none that pass the filter.
    /// After each shootSubPhase it waits while selectedWeapon is set, reselects the unit with
    /// AI_SelectShip, and rebuilds the list from availableTargets, one second apart.
    /// ignoreOrdnances is read at each rebuild, so a change takes effect there.
    /// </summary>
    IEnumerator ShootShipCoroutine()
    {
        FinishedShooting = false;
        // unit is captured once, so each reselect after a shot applies to the same ship even if
        // currentUnit changes in between.
        GameObject unit = GameManager.singleton.currentUnit;
        List<GameObject> availableTargets = GameManager.singleton.availableTargets;
        List<GameObject> targets = new List<GameObject>();

        foreach (GameObject t in availableTargets)
        {
            if (t && ignoreOrdnances)
            {
                if (!t.CompareTag("ordnanceWave"))
                {
                    targets.Add(t);
                }
            }
            else if (t)
            {
                targets.Add(t);
            }
        }

        int count = targets.Count;

        // The one-second pause before the first shot happens only when there is something to
        // shoot.
        if (count > 0)
        {
            yield return new WaitForSeconds(1);
        }

        while (count > 0)
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }

            shootSubPhase(targets);
            while (GameManager.singleton.selectedWeapon)
            {
                yield return new WaitForSeconds(0.1F);
            }
            GameManager.singleton.AI_SelectShip(unit);
            availableTargets = GameManager.singleton.availableTargets;
            targets = new List<GameObject>();
            foreach (GameObject t in availableTargets)
            {
                if (ignoreOrdnances)
                {
                    if (!t.CompareTag("ordnanceWave"))
                    {
                        targets.Add(t);
                    }
                }
                else
                {
                    targets.Add(t);
                }
            }
            count = targets.Count;
            yield return new WaitForSeconds(1);

        }

        FinishedShooting = true;
        yield break;
    }

    /// <summary>
    /// Starts the AI's work for the current turnPhase. StopAllCoroutines ends this component's
    /// running phase coroutines first; coroutines started on GameManager, such as those held in
    /// moveRoutine, are not affected. No phase starts once a positive maxTurns has been passed.
    /// Phases are started by name, so the phase methods must keep these exact names.
    /// </summary>
    public override void CustomUpdate()
    {
        StopAllCoroutines();
        try
        {
            // AI and Player are refreshed from originalP2 and originalP1 before each phase.
            AI = GameManager.singleton.originalP2;
            Player = GameManager.singleton.originalP1;
            if (GameManager.singleton.maxTurns > 0 && GameManager.singleton.turn > GameManager.singleton.maxTurns)
            {
                return;
            }
            switch (GameManager.singleton.turnPhase)
            {
                case 0:
                    {
                        if (AI.units.Count > 0)
                        {
                            // Movement phase: enemy and own groupings are rebuilt with argument 60
                            // and the ship list is recreated before PhaseMovement runs, since
                            // createArmies reads GroupedEnemyShips.
                            SetGroupedEnemyShips(60);
                            SetGroupedShips(60);
                            CreateShipList();
                            turnRoutine = StartCoroutine("PhaseMovement");
                        }
                        break;

                    }
                case 1:
                    {
                        if (AI.units.Count > 0)
                        {
                            turnRoutine = StartCoroutine("PhaseShooting");
                        }
                        break;
                    }
                case 2:
                    {
                        // The ordnance phase starts only when AI has waves in play. Phases 3 and 5
                        // start nothing.
                        if (AI.ordnanceWaves.Count > 0)
                        {
                            turnRoutine = StartCoroutine("PhaseOrdnances");
                        }
                        break;
                    }
                case 3:
                    {

                        break;
                    }
                case 4:
                    {
                        if (AI.units.Count > 0)
                        {
                            turnRoutine = StartCoroutine("PhaseTeleport");
                        }
                        break;
                    }
                case 5:
                    {

                        break;
                    }
            }

        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Returns whether the order was granted. A granted order is applied. A refused one sets
    /// CurrentOrder to No Order, so the ship then moves under the No Order rules. Because
    /// orderCheck skips the check while canGetOrder is false, a reroll must set it back to true
    /// first.
    /// </summary>
    bool roll(GameObject ship)
    {
        orderCheck(ship);
        if (canGetOrder)
        {
            ApplyOrder();
            return true;
        }

        CurrentOrder ="No Order";
        return false;
    }



    /// <summary>
    /// Turns the current order into the four values passed to MoveRotateShip: forward distance,
    /// first turn, diagonal distance and second turn. The battleship always aims at its objective
    /// ship, with a side offset or a forward lead, and only steers away from it for a Collision
    /// order.
    /// </summary>
    protected override void ComputeMovementsBattleship()
    {
        try
        {
            GameObject ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
            // The && chain short-circuits, so roll runs only for a real order on a ship not
            // bracing for impact. No Order and Collision never change canGetOrder.
            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(ship))
            {
                if (numberOfReroll > 0)
                {
                    Debug.Log("Rerolled");
                    numberOfReroll--;
                    canGetOrder = true;
                    roll(ship);
                }
            }


            GameObject weapon = GetBestBestWeaponChoice(ship);
            GameObject target = getClosestObjectiveShip(ship);
            // With no objective ship, an empty GameObject is created at the origin so that the
            // code below always has a transform to read.
            if (target == null)
            {
                target = new GameObject();
                target.transform.position = Vector3.zero;
            }
            Vector3 cible = target.transform.position;


            float dist = Vector3.Distance(ship.transform.position, cible);
            //determine destination

            bool isForwardCible = true;
            // Under a movement objective, the offsets below run only when the objective exists and
            // getClosestZone, called without a ship, returns null. A missing objective or a found
            // zone clears isForwardCible, and the ship aims straight at target.
            if (isMovementObjective())
            {
                if (getMovementObjectiveGameObject(ship) && getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones) == null)
                {
                    //still far from closest zone
                    cible = target.transform.position;
                }
                else
                {
                    //close or into the zone 
                    //free movement
                    isForwardCible = false;
                }
            }
            if (isForwardCible)
            {
                // Within one move of the target, a ship with no front weapons but with side
                // weapons aims 10 units off the target along the target's right axis: -10 for a
                // weapon with side 1, +10 for side 2.
                if (dist < ship.GetComponent<ShipProfile>().Speed)
                {

                    if (!HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons))
                    {
                        if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons))
                        {
                            Vector3 forward;
                            if (isForwardCible)
                            {
                                forward = target.transform.right.normalized;
                            }
                            else
                            {
                                forward = target.transform.right.normalized;
                            }
                            if (weapon.GetComponent<ShipWeapon>().side == 1)
                            {
                                cible += forward * -10;
                            }
                            else if (weapon.GetComponent<ShipWeapon>().side == 2)
                            {
                                cible += forward * 10;
                            }
                        }
                    }
                }

                //if ennemy far away then go in a foward line
                if (dist > ship.GetComponent<ShipProfile>().Speed)
                {
                    if (isForwardCible)
                    {
                        // The lead is 40 units along the target's forward in either branch. dist
                        // is measured to the target itself, before any offset.
                        cible += target.transform.forward.normalized * 40;
                    }
                    else
                    {
                        cible += target.transform.forward.normalized * 40;
                    }
                }
            }

            if (CurrentOrder == "Collision")
            {
                GameObject dangerousCelestial = getDangerousCelestial(ship);
                if (dangerousCelestial != null)
                {
                    // Collision steering: two points lie on the celestial body's right axis, one
                    // on each side, at size.x plus baseSize from its centre. The side with the
                    // nearer point wins, and the ship aims size.x plus baseSize * 4 out on that
                    // side. Example: size.x 10 and baseSize 2 compare points 12 out and aim 18
                    // out. The body must have a BoxCollider.
                    cible = Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) < Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize)))
                               ? dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4))
                               : dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4));
                }

            }

            // Signed as elsewhere: positive toward the ship's right, negative toward its left.
            Vector3 direction = cible - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }
            Debug.Log(CurrentOrder);
            Vector3 straightDistPos = ship.transform.position + ship.transform.forward * ship.GetComponent<ShipProfile>().MandatorySpeed;
            float straightDist = Vector3.Distance(straightDistPos, cible);
            // The defaults are full Speed forward and no turn or diagonal, and they stand for any
            // order not matched below.
            float weaponTargetDist = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float lateralDistanceTarg = 0;
            float lateralDistanceToTarg = 0;
            float diagonalForwardLateral = 0;
            ShipProfile profile = ship.GetComponent<ShipProfile>();
            //return to route orders
            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                weaponTargetDist = profile.Speed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                // Retros: no forward distance and a turn of MaxRotation, always with a positive
                // sign whatever the angle.
                weaponTargetDist = 0;
                lateralDistanceTarg = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock-on: only the mandatory distance when the weapon already reaches from the
                // straight probe point, otherwise full Speed.
                if (straightDist < weapon.GetComponent<ShipWeapon>().range)
                {
                    weaponTargetDist = profile.MandatorySpeed;
                }
                else
                {
                    //max speed
                    weaponTargetDist = profile.Speed;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //full speed +/ mandatorySpeed
                //full angle on all forward weapons
                float speedDiagonal = profile.Speed;

                // Forward distance is the larger of MandatorySpeed and ToTurn. The rest of Speed
                // becomes the diagonal under a movement objective and 0 otherwise. The turn is the
                // signed angle capped at ±MaxRotation. Example: Speed 20, MandatorySpeed 5, ToTurn
                // 10, MaxRotation 45 and angle -70 give forward 10, turn -45, and a diagonal of 10
                // or 0.
                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    weaponTargetDist = profile.ToTurn;
                }
                else
                {
                    weaponTargetDist = profile.MandatorySpeed;
                }
                speedDiagonal -= weaponTargetDist;

                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    lateralDistanceTarg = angle;
                }
                else
                {
                    lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                diagonalForwardLateral = speedDiagonal;
                if (!isMovementObjective())
                {
                    diagonalForwardLateral = 0;
                }
                //diagnoal movement
                //place closer to the desired angle
                //lateral is the remaining speed
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // New heading: move ToTurn, then turn a full MaxRotation toward the target's side.
                weaponTargetDist = profile.ToTurn;
                lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctBoard)
            {
                // Boarding: move ToTurn, then use the leftover speed, capped at straightDist, as
                // the diagonal.
                float speedDiagonal = profile.Speed;
                weaponTargetDist = profile.ToTurn;
                speedDiagonal -= weaponTargetDist;

                if (angle < profile.MaxRotation)
                {
                    lateralDistanceTarg = angle;
                }
                else
                {
                    lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                diagonalForwardLateral = speedDiagonal < straightDist ? speedDiagonal : straightDist;
            }
            // Every order ends in this one call. For a battleship, the last argument is always 0.
            MoveRotateShip(weaponTargetDist, lateralDistanceTarg, diagonalForwardLateral, lateralDistanceToTarg);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Cruiser planner. Unlike the battleship, it aims at the mission objective when there is one:
    /// the closest movement zone, else the closest destruction target, else the closest mastering
    /// object, else the objective ship. Lock-on advances by advanceInWeaponRange, and a new heading
    /// splits the turn into two parts.
    /// </summary>
    protected override void ComputeMovementsCruiser()
    {
        try
        {
            GameObject ship = GameManager.singleton.currentUnit;
            CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);

            if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(ship))
            {
                if (numberOfReroll > 0)
                {
                    numberOfReroll--;
                    canGetOrder = true;
                    roll(ship);
                }
            }

            GameObject weapon = GetBestBestWeaponChoice(ship);

            GameObject target = getClosestObjectiveShip(ship);
            if (target == null)
            {
                target = new GameObject();
                target.transform.position = Vector3.zero;
            }
            Vector3 cible = target.transform.position;


            float dist = Vector3.Distance(ship.transform.position, cible);


            bool isForwardCible = true;
            if (isMovementObjective() && getMovementObjectiveGameObject(ship))
            {
                //still pretty far from the closest
                cible = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position;

            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) && getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship))
            {

                //still close
                cible = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship).transform.position;

            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship))
            {
                cible = getClosestMasteringObj(ship).transform.position;
            }

            // ajusted keeps the aim point from before the side offset and forward lead;
            // remainingDistance, and so advanceInWeaponRange, are measured to it.
            Vector3 ajusted = cible;


            // The side offset and forward lead apply only when no movement objective exists for
            // this ship. dist still comes from the objective ship found above.
            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null)
            {
                if (dist < ship.GetComponent<ShipProfile>().Speed)
                {
                    //if no frontward, site ward for non square cater
                    //go ahead if ennemy weapon aren't facing out
                    if (!HasWeaponsInList(ship.GetComponent<ShipProfile>().frontWeapons))
                    {
                        if (HasWeaponsInList(ship.GetComponent<ShipProfile>().starboardWeapons) || HasWeaponsInList(ship.GetComponent<ShipProfile>().portsideWeapons))
                        {

                            Vector3 forward;
                            if (isForwardCible && getClosestEnemyShip(ship))
                            {
                                forward = target.transform.right.normalized;
                            }
                            else
                            {
                                forward = target.transform.right.normalized;
                            }
                            if (weapon.GetComponent<ShipWeapon>().side == 1)
                            {
                                cible += forward * -10;
                            }
                            else if (weapon.GetComponent<ShipWeapon>().side == 2)
                            {
                                cible += forward * 10;
                            }
                        }
                    }
                }

                //if ennemy far away then go in a foward line
                if (dist > ship.GetComponent<ShipProfile>().Speed)
                {
                    if (isForwardCible && target)
                    {
                        cible += target.transform.forward.normalized * 40;
                    }
                    else if (target != null)
                    {
                        cible += target.transform.forward.normalized * 40;
                    }
                }
            }

            //objective recup
            if (isRecupObjective())
            {
                //target the cible itself not aroung
                cible = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;
            }


            if (CurrentOrder == "Collision")
            {
                GameObject dangerousCelestial = getDangerousCelestial(ship);
                if (dangerousCelestial != null)
                {
                    cible = Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize))) < Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize)))
                               ? dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4))
                               : dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + ship.GetComponent<ShipProfile>().baseSize * 4));
                }

            }


            Vector3 direction = cible - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }


            float remainingDistance = Vector3.Distance(ship.transform.position, ajusted);
            float weaponTargetDist = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
            float lateralDistanceTarg = 0;
            float lateralDistanceToTarg = 0;
            float diagonalForwardLateral = 0;
            ShipProfile profile = ship.GetComponent<ShipProfile>();
            // Distance left to close before the chosen weapon reaches, clamped to [MandatorySpeed,
            // Speed]. Example: remaining 50, range 30, MandatorySpeed 5, Speed 15 gives 20,
            // clamped to 15. With no weapon found, the range counts as 0.
            float advanceInWeaponRange = remainingDistance - (weapon ? weapon.GetComponent<ShipWeapon>().range : 0f);
            if (advanceInWeaponRange <= profile.MandatorySpeed)
            {
                advanceInWeaponRange = profile.MandatorySpeed;
            }
            if (advanceInWeaponRange >= profile.Speed)
            {
                advanceInWeaponRange = profile.Speed;
            }


            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                weaponTargetDist = profile.Speed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                weaponTargetDist = 0;
                lateralDistanceTarg = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock-on advances by the clamped advanceInWeaponRange.
                weaponTargetDist = advanceInWeaponRange;

            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //full speed +/ mandatorySpeed
                //full angle on all forward weapons
                float speedDiagonal = profile.Speed;

                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    weaponTargetDist = profile.ToTurn;
                }
                else
                {
                    weaponTargetDist = profile.MandatorySpeed;
                }
                speedDiagonal -= weaponTargetDist;

                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    lateralDistanceTarg = angle;
                }
                else
                {
                    lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                //place on an imaginary line that points in the direction of the destination
                diagonalForwardLateral = speedDiagonal;
                if (!isMovementObjective())
                {
                    diagonalForwardLateral = 0;
                }
                //diagnoal movement
                //place closer to the desired angle
                //lateral is the remaining speed
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // New heading: move ToTurn, make a first turn of MaxRotation toward the target,
                // use ToTurnBis minus ToTurn as the diagonal, then turn by whatever angle is left,
                // capped at MaxRotation. Example: MaxRotation 45 and angle 120 leave 75, capped to
                // 45; angle -70 leaves 25, so the second turn is -25.
                weaponTargetDist = profile.ToTurn;
                lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                diagonalForwardLateral = profile.ToTurnBis - profile.ToTurn;
                //rotate 

                if (Mathf.Abs(angle) - profile.MaxRotation > profile.MaxRotation)
                {
                    lateralDistanceToTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                else
                {
                    lateralDistanceToTarg = (Mathf.Abs(angle) - profile.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }
            MoveRotateShip(weaponTargetDist, lateralDistanceTarg, diagonalForwardLateral, lateralDistanceToTarg);
        }
        catch (Exception e)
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

            // ApplyOrder clears firstInSquad when it stores squadOrder, and PhaseMovement sets it
            // back to true for every squadron each movement phase. If the first ship's roll fails,
            // ApplyOrder does nothing, firstInSquad stays true, and the next squadron ship rolls
            // for itself.
            if (!profile.notInSquadron && !profile.squadron.GetComponent<Squadron>().firstInSquad)
            {
                CurrentOrder = squadOrder;
            }
            else
            {
                CurrentOrder = getCustomOrder(ship);

                if (profile.currentOrder != GameManager.orders.braceForImpact && CurrentOrder != "No Order" && CurrentOrder != "Collision" && !roll(ship))
                {
                    if (numberOfReroll > 0)
                    {
                        numberOfReroll--;
                        canGetOrder = true;
                        roll(ship);
                    }
                }
            }

            GameObject weapon = GetBestBestWeaponChoice(ship);

            GameObject target = getClosestObjectiveShip(ship);
            if (target == null)
            {
                target = new GameObject();
                target.transform.position = Vector3.zero;
            }
            Vector3 cible = target.transform.position;


            float dist = Vector3.Distance(ship.transform.position, cible);

            // The aim point follows the same objective order as for the cruiser.
            if (isMovementObjective() && getMovementObjectiveGameObject(ship))
            {
                cible = getClosestZone(getMovementObjectiveGameObject(ship).objectiveZones, ship).transform.position;
            }
            else if (isDestroyObjective() && getDestroyObjectiveGameObject(ship) && getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship))
            {
                cible = getClosestDestructionObj(getDestroyObjectiveGameObject(ship).objectiveTargets, ship).transform.position;
            }
            else if (isMasterObjective() && getMasterObjectiveGameObject() && getClosestMasteringObj(ship))
            {
                cible = getClosestMasteringObj(ship).transform.position;
            }

            Vector3 ajusted = cible;


            // Offset and lead apply only without a movement objective. The side offset also
            // requires a chosen weapon, no front weapons and a side weapon, and uses -10 for side
            // 1 and +10 for side 2 along the target's right axis.
            if (!isMovementObjective() || getMovementObjectiveGameObject(ship) == null)
            {
                //broadside only escorts come side ward
                if (dist < profile.Speed && weapon && !HasWeaponsInList(profile.frontWeapons))
                {
                    if (HasWeaponsInList(profile.starboardWeapons) || HasWeaponsInList(profile.portsideWeapons))
                    {
                        if (weapon.GetComponent<ShipWeapon>().side == 1)
                        {
                            cible += target.transform.right.normalized * -10;
                        }
                        else if (weapon.GetComponent<ShipWeapon>().side == 2)
                        {
                            cible += target.transform.right.normalized * 10;
                        }
                    }
                }

                //if ennemy far away then go in a foward line
                if (dist > profile.Speed)
                {
                    cible += target.transform.forward.normalized * 40;
                }
            }

            //objective recup
            if (isRecupObjective())
            {
                cible = getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy, null).transform.position;
            }


            if (CurrentOrder == "Collision")
            {
                GameObject dangerousCelestial = getDangerousCelestial(ship);
                if (dangerousCelestial != null)
                {
                    // Same side choice as the cruiser: the nearer side of the celestial body, then
                    // a target pushed baseSize * 4 past its edge on that side.
                    cible = Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + profile.baseSize))) < Vector3.Distance(ship.transform.position, dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + profile.baseSize)))
                               ? dangerousCelestial.transform.position + 1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + profile.baseSize * 4))
                               : dangerousCelestial.transform.position + -1 * (dangerousCelestial.transform.right * (dangerousCelestial.GetComponent<BoxCollider>().size.x + profile.baseSize * 4));
                }

            }


            Vector3 direction = cible - ship.transform.position;
            float angle = Vector3.Angle(ship.transform.forward, direction);
            Vector3 cross = Vector3.Cross(ship.transform.forward, direction);
            if (cross.y < 0)
            {
                angle = -angle;
            }


            float remainingDistance = Vector3.Distance(ship.transform.position, ajusted);
            float weaponTargetDist = profile.Speed;
            float lateralDistanceTarg = 0;
            float lateralDistanceToTarg = 0;
            float diagonalForwardLateral = 0;
            // Distance left to close before the chosen weapon reaches, clamped to [MandatorySpeed,
            // Speed]. An escort with no gun to choose (a fireship) closes on the target itself.
            float advanceInWeaponRange = remainingDistance - (weapon ? weapon.GetComponent<ShipWeapon>().range : 0);
            if (advanceInWeaponRange <= profile.MandatorySpeed)
            {
                advanceInWeaponRange = profile.MandatorySpeed;
            }
            if (advanceInWeaponRange >= profile.Speed)
            {
                advanceInWeaponRange = profile.Speed;
            }


            if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
            {
                weaponTargetDist = profile.Speed;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctRetros)
            {
                weaponTargetDist = 0;
                lateralDistanceTarg = profile.MaxRotation;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn)
            {
                // Lock-on advances by the clamped advanceInWeaponRange.
                weaponTargetDist = advanceInWeaponRange;
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == "Collision")
            {
                //move at least up to the turn, then turn onto the destination
                float speedDiagonal = profile.Speed;

                if (profile.MandatorySpeed < profile.ToTurn)
                {
                    weaponTargetDist = profile.ToTurn;
                }
                else
                {
                    weaponTargetDist = profile.MandatorySpeed;
                }
                speedDiagonal -= weaponTargetDist;

                if (Mathf.Abs(angle) < profile.MaxRotation)
                {
                    lateralDistanceTarg = angle;
                }
                else
                {
                    lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                //the remaining speed only goes to a movement objective
                diagonalForwardLateral = speedDiagonal;
                if (!isMovementObjective())
                {
                    diagonalForwardLateral = 0;
                }
            }
            else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
            {
                // Two-part turn as for the cruiser: the first turn is MaxRotation, the second is
                // the remaining angle capped at MaxRotation.
                weaponTargetDist = profile.ToTurn;
                lateralDistanceTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                diagonalForwardLateral = profile.ToTurnBis - profile.ToTurn;

                if (Mathf.Abs(angle) - profile.MaxRotation > profile.MaxRotation)
                {
                    lateralDistanceToTarg = profile.MaxRotation * (angle < 0 ? -1 : 1);
                }
                else
                {
                    lateralDistanceToTarg = (Mathf.Abs(angle) - profile.MaxRotation) * (angle < 0 ? -1 : 1);
                }
            }
            MoveRotateShip(weaponTargetDist, lateralDistanceTarg, diagonalForwardLateral, lateralDistanceToTarg);
        }
        catch (Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }
}
