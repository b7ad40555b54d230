/*
 * Base behaviour for a computer-controlled fleet, attached as a MonoBehaviour. It binds to
 * GameManager's second player as AI and its first player as Player, and leaves CustomUpdate and
 * the per-category movement and shooting hooks to subclasses. Most helpers read shared game state
 * through GameManager.singleton, above all currentUnit, so they expect the unit being played to be
 * selected already. Moves go through MoveRotateShip, which starts one coroutine that drives
 * GameManager's move and rotate coroutines step by step and then tries a boarding. Shots go
 * through shoot, which builds a weapon selection and calls shootOnTarget; the other helpers are
 * distance and sphere-cast queries, objective lookups on player2objectives, order choice by
 * localized label, and brace decisions. Many helpers catch and log their own errors, so callers
 * get a default such as null, false or zero instead of an exception.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// The abstract members are the three category movement planners, ShootShip and CustomUpdate;
/// everything else is virtual so a subclass can replace single steps. Per-turn state such as
/// FinishedMoving, moveRoutine, SavedMovementValue, inBracePhase and CurrentOrder is written by the
/// coroutines here and read across frames.
/// </summary>
public abstract class I_ArtificialIntelligence : MonoBehaviour
{
    ////////////////////////////////////////////////////////
    //ACTIONS CONSTANTS

    protected static float ORDNANCE_RANGE_OF_ACTION =  160;

    ////////////////////////////
    //ROUTINE
    public Coroutine turnRoutine;


    //////////////////////////////////////////////
    //MOVEMENTS
    WaitForSeconds waitZeroOne = new WaitForSeconds(0.1f);


    /// <summary>
    /// Distance of the move step that MoveRotateShipCoroutine is running. It is set before each
    /// move, and the wait loops also stop once it is zero or below, so setting it to zero from
    /// outside ends the wait early.
    /// </summary>
    public float SavedMovementValue;

    /// <summary>
    /// Handle of the running MoveRotateShipCoroutine, or null when none runs. MoveRotateShip starts
    /// a new one only when this is null, and the coroutine clears it as its very last step, so a
    /// call made while a move is still playing is ignored.
    /// </summary>
    public Coroutine moveRoutine;

    /// <summary>
    /// Set when CheckBraceForImpact orders a brace during turn phase 3; while it is true the
    /// phase-3 branch is skipped, so that decision is not taken again. Nothing in this class resets
    /// it.
    /// </summary>
    public bool inBracePhase = false;

    protected bool FinishedShooting = true;

    private bool IOrdnanceCollided = false;

    /// <summary>
    /// While true, IErepairOneShip and PhaseTeleport stop at the top of their loops and wait one
    /// frame at a time, then resume where they were once it is cleared.
    /// </summary>
    public bool IAIPaused = false;

    protected bool OrdnanceCollided = false;

    /// <summary>
    /// AI is the side this component plays and Player its opponent; Init fills both. Enemy queries
    /// below read Player.units and Player.ordnanceWaves, while friendly checks use
    /// GameManager.singleton.currentPlayer instead.
    /// </summary>
    [HideInInspector]
    public GCPlayer AI;

    [HideInInspector]
    public GCPlayer Player;

    /// <summary>
    /// Cleared when a move or rotation step begins and set again when MoveRotateShipCoroutine ends;
    /// CallComputeMovements sets it directly for defense units, which have no movement to plan.
    /// </summary>
    [HideInInspector]
    public bool FinishedMoving;

    [HideInInspector]
    public bool FinishedRotating;

    /// <summary>
    /// Holds the localized label of a special order, not an enum value. ApplyOrder and
    /// MoveRotateShip compare it with ScriptLocalization.UI strings, and orderToString produces the
    /// same strings.
    /// </summary>
    [HideInInspector]
    public string CurrentOrder;

    [HideInInspector]
    public bool Objective;

    //Squadrons
    protected Vector3 squadObj = new Vector3(0, 0, 0);

    protected string squadOrder = "";


    //List of all ships from the AI
    public List<GameObject> ships = new List<GameObject>();

    ////////////////////////////////////////////////////////
    //Create grouped ships
    [HideInInspector]
    public List<List<GameObject>> GroupedShips = new List<List<GameObject>>();

    /// <summary>
    /// Both cluster lists are rebuilt from scratch by SetGroupedShips and SetGroupedEnemyShips;
    /// each inner list is one cluster, and getClosestGroupedEnemies measures a cluster by its first
    /// element only.
    /// </summary>
    [HideInInspector]
    public List<List<GameObject>> GroupedEnemyShips = new List<List<GameObject>>();

    ////////////////////////////////////////////////////////
    //AI Objective

    [HideInInspector]
    public Vector3 ObjectivePosition = Vector3.zero;

    [HideInInspector]
    public float DistanceBeforeObjective = 60; //Battleship shoot range

    /// <summary>
    /// Playable area on the XZ plane, centred on the origin and trimmed from the largest TableLimit
    /// colliders; the Rect's y axis stands for world z. Filled by InitTableLimits.
    /// </summary>
    [HideInInspector]
    public Rect TableLimits;

    /// <summary>
    /// Searched by GetArmy and getLowestArmy; nothing in this class fills it, so both return null
    /// while it is empty.
    /// </summary>
    [HideInInspector]
    public List<CustomArmy> CustomArmies = new List<CustomArmy>();

    public abstract void CustomUpdate();

    //***** ***** ABSTRACT METHOD TO BE IMPLEMENTED ***** ***** 

    //****** Movement Virtual Methods ******
    //Compute movements method from different categories of ships 
    protected abstract void ComputeMovementsBattleship();
    protected abstract void ComputeMovementsCruiser();
    protected abstract void ComputeMovementsEscort();

    //Shoot testing method
    protected abstract void ShootShip();

    
    /// <summary>
    /// Binds AI to GameManager's originalP2 and Player to originalP1, so this component plays the
    /// second side, matching the objective helpers that read mission.player2objectives. Call it
    /// before any helper that touches AI or Player, because both fields start null.
    /// </summary>
    protected virtual void Init()
    {
        AI = GameManager.singleton.originalP2;
        Player = GameManager.singleton.originalP1;
    }

    /// <summary>
    /// Takes the largest x and z sizes among all BoxColliders on the object named TableLimit, trims
    /// 10 units, halves them and builds a rectangle centred on the origin. Example: colliders of
    /// 410 by 250 give 400 and 240, halves 200 and 120, so Rect(-200, -120, 400, 240). Sizes are
    /// truncated to int and the shift halves by rounding down, so a trimmed size of 401 ends as a
    /// full width of 400. If no object named TableLimit exists, the component lookup throws.
    /// </summary>
    protected virtual void InitTableLimits()
    {
        GameObject table = GameObject.Find("TableLimit");
        int height = 0, width = 0;
        foreach(BoxCollider col in table.GetComponents<BoxCollider>())
        {
            if(col.size.x > width)
            {
                width = (int)col.size.x;
            }
            if(col.size.z > height)
            {
                height = (int)col.size.z;
            }
        }
        width -= 10;
        height -= 10;
        width = width >> 1;
        height = height >> 1;

        TableLimits = new Rect(-width, -height, width << 1, height << 1);
        
    }

    /// <summary>
    /// Draws the four edges as scene-view debug lines lying on y = 0, reading the rect's x range as
    /// world x and its y range as world z, the same mapping TableLimits uses.
    /// </summary>
    protected virtual void DebugDrawRect(Rect rect, Color color, float time)
    {
        Debug.DrawLine(new Vector3(rect.xMin, 0, rect.yMin), new Vector3(rect.xMax, 0, rect.yMin), color, time);
        Debug.DrawLine(new Vector3(rect.xMin, 0, rect.yMin), new Vector3(rect.xMin, 0, rect.yMax), color, time);
        Debug.DrawLine(new Vector3(rect.xMax, 0, rect.yMin), new Vector3(rect.xMax, 0, rect.yMax), color, time);
        Debug.DrawLine(new Vector3(rect.xMin, 0, rect.yMax), new Vector3(rect.xMax, 0, rect.yMax), color, time);
    }

    //****** Create Ship List ******
    //Contains all ships from Player 1 and 2 in two lists by size category
    //This way we can have groups of ships by size categories and attack them accordingly
    //Attack Battleships with battleships, cruisers with cruisers and so on
    public virtual void CreateShipList()
    {
        // Rebuilds ships as a sorted copy of AI.units; clearing first keeps repeated calls from
        // adding duplicates. The order comes from ShipComparer, and the list is a snapshot that
        // does not follow later changes to AI.units.
        try
        {
            ships.Clear();

            //Copy every unit from player 2 to the ships list
            foreach (GameObject ship in this.AI.units)
            {
              ships.Add(ship);
            }
            IComparer<GameObject> comparer = new ShipComparer();
            ships.Sort(comparer);


        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    //*****Order Virtual Methods*****
    //Apply the order that has been attributed to an ship
    public virtual void ApplyOrder()
    {
        //Always success to prevent new heading
        GameManager.singleton.SetOrderSuccess(true);
        // Success has already been reported as true at this point, so every call counts as a
        // successful order even when CurrentOrder matches none of the labels. Matching is by
        // string equality with the localized labels; the board label starts nothing, and an
        // unknown string or null falls through every branch.
        if(this.CurrentOrder == ScriptLocalization.UI.instinctRetros)
        {
            StartCoroutine(GameManager.singleton.routineBurnRetros());
        }
        else if(this.CurrentOrder == ScriptLocalization.UI.instinctBoard)
        {
        }
        else if(this.CurrentOrder == ScriptLocalization.UI.instinctAllAhead)
        {
            StartCoroutine(GameManager.singleton.routineAllAhead());
        }
        else if (this.CurrentOrder == ScriptLocalization.UI.instinctNewHeading)
        {
            StartCoroutine(GameManager.singleton.routineNewHeading());
        }
        else if (this.CurrentOrder == ScriptLocalization.UI.instinctLockOn)
        {
            StartCoroutine(GameManager.singleton.routineLockOn());
        }
        else if (this.CurrentOrder == ScriptLocalization.UI.instinctReload)
        {
            StartCoroutine(GameManager.singleton.routineReload());
        }
    }

    //Set the order, then apply it
    public virtual void ApplyOrder(string order)
    {
        // Stores the label before dispatching, so it stays in CurrentOrder afterwards;
        // MoveRotateShip reads it later to allow a zero-distance plan under burn retros.
        this.CurrentOrder = order;
        this.ApplyOrder();
    }  

    //Call the right compute movements method according to the unit category
    protected virtual void CallComputeMovements(GameObject ship)
    {
        // The ship is used only to pick which planner runs; the planners take no ship argument.
        // Defense units are marked as finished moving at once, and a null ship or an unlisted
        // category does nothing and leaves FinishedMoving as it was. A ship without a ShipProfile
        // throws here.
        if(ship)
        {
            switch (ship.GetComponent<ShipProfile>().ShipCategory)
            {
                case ShipProfile.shipCategory.battleship:
                    this.ComputeMovementsBattleship();
                    break;
                case ShipProfile.shipCategory.cruiser:
                    this.ComputeMovementsCruiser();
                    break;
                case ShipProfile.shipCategory.escorter:
                    this.ComputeMovementsEscort();
                    break;
                case ShipProfile.shipCategory.defense:
                    this.FinishedMoving = true;
                    break;
                default:
                    break;
            }
        }
        
    }

    /// <summary>
    /// Base version only waits 0.2 seconds and ends, so a caller that yields on it gets a short
    /// pause and nothing else.
    /// </summary>
    public virtual IEnumerator PhaseBlastRemoval()
    {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Ranks each damage and returns the first entry of the highest rank: synapseSevered 9,
    /// dischargeVentWounded 8, sporeCystsInjured 7, heavyWound 6, fire or fireDefense 5, anything
    /// else 4. n holds the best rank so far and only a strictly higher rank replaces result.
    /// Example: [fire, heavyWound, fire] gives heavyWound. An empty list returns the enum cast from
    /// -1, which the positive check in IErepairOneShip turns away.
    /// </summary>
    protected virtual GameManager.criticalDamage getMostCriticalDamage(List<GameManager.criticalDamage> damages)
    {
        GameManager.criticalDamage result = (GameManager.criticalDamage)(-1);
        int n = 0;
        foreach (GameManager.criticalDamage dam in damages)
        {
            if (dam == GameManager.criticalDamage.synapseSevered)
            {
                if (n < 9)
                {
                    result = dam;
                    n = 9;
                }
                continue;
            }
            if (dam == GameManager.criticalDamage.dischargeVentWounded)
            {
                if (n < 8)
                {
                    result = dam;
                    n = 8;
                }
                continue;
            }
            if (dam == GameManager.criticalDamage.sporeCystsInjured)
            {
                if (n < 7)
                {
                    result = dam;
                    n = 7;
                }
                continue;
            }
            if (dam == GameManager.criticalDamage.heavyWound)
            {
                if (n < 6)
                {
                    result = dam;
                    n = 6;
                }
                continue;
            }
            if (dam == GameManager.criticalDamage.fire || dam == GameManager.criticalDamage.fireDefense)
            {
                if (n < 5)
                {
                    result = dam;
                    n = 5;
                }
                continue;
            }
            if (n < 4)
            {
                result = dam;
                n = 4;
            }
        }
        return result;
    }

    /// <summary>
    /// Runs the repair as a coroutine on this component, so disabling this MonoBehaviour or
    /// stopping its coroutines ends the repairs.
    /// </summary>
    public virtual void repairOneShip(GameObject ship)
    {
        StartCoroutine(IErepairOneShip(ship));
    }

    /// <summary>
    /// After a one second pause, repeatedly asks the current unit for its repairable critical
    /// damages, removes the worst one chosen by getMostCriticalDamage, spends one of
    /// repairedDamages, refreshes the damage buttons and waits another second. The loop ends when
    /// the ship is destroyed, another unit becomes current, or repairedDamages reaches zero.
    /// Example: 2 repairs and damages [fire, heavyWound] clear heavyWound first and fire one second
    /// later.
    /// </summary>
    public virtual IEnumerator IErepairOneShip(GameObject ship)
    {
        yield return new WaitForSeconds(1f);
        var repairable = new List<GameManager.criticalDamage>();
        while (ship && GameManager.singleton.currentUnit == ship
            && GameManager.singleton.repairedDamages > 0)
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }
            repairable = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().repairableCritDamage();
            GameManager.criticalDamage dam = getMostCriticalDamage(repairable);
            if ((int)dam > 0)
            {
                GameManager.singleton.repairedDamages--;
                GameManager.singleton.removeCritical(dam);
                GameManager.singleton.uiManager.refreshDamageButtonUI();
                yield return new WaitForSeconds(1f);
            }
        }
        yield break;
    }

    //Teleport phase routine
    public virtual IEnumerator PhaseTeleport()
    {
        // Plays the teleport phase: while turnPhase is 4, the AI is the current player and some AI
        // unit has not acted, each pass handles one unit. A pass selects a unit if none is
        // current, drops hulks from the targets and attacks the first remaining target with a
        // teleport attack, then with terminator and portal attacks when the unit has them. A unit
        // left with no target is marked as having acted, which is what lets hasShipToPlay end the
        // loop, and AI_UnselectShip closes every pass.
        while (GameManager.singleton.turnPhase == 4
            && GameManager.singleton.currentPlayer == this.AI
            && hasShipToPlay())
        {
            while (IAIPaused)
            {
                yield return new WaitForEndOfFrame();
            }
            if (GameManager.singleton.currentUnit == null)
            {
                GameManager.singleton.selectNextShip();
                yield return new WaitForSeconds(1f);
            }
            // targets is GameManager's availableTargets list itself, not a copy, so removing hulks
            // here also removes them from GameManager's list.
            List<GameObject> targets = GameManager.singleton.availableTargets;
            // After a removal n is set to 0 and then incremented, so the scan resumes at index 1;
            // the b_len scan below walks past any hulk still at the front.
            for (int n = 0; n < targets.Count; n++)
            {
                if (targets[n].GetComponent<ShipProfile>().isHulk)
                {
                    targets.Remove(targets[n]);
                    n = 0;
                }
            }
            if (targets.Count > 0)
            {
                int b_len = 0;
                while (b_len < targets.Count 
                    && targets[b_len].GetComponent<ShipProfile>().isHulk)
                {
                    b_len++;
                }
                if (b_len < targets.Count && targets[b_len])
                {
                    GameManager.singleton.showTeleportTargets();
                    GameManager.singleton.targetTeleport(targets[b_len]);
                    GameManager.singleton.teleportAttack();
                    // Polling teleporting every 0.1 seconds makes each later attack wait until
                    // GameManager has finished the previous one.
                    while (GameManager.singleton.teleporting)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    // The target is checked again because the attack just made may have destroyed
                    // it; a destroyed GameObject compares as false in Unity.
                    if (b_len < targets.Count && targets[b_len]
                        && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().hasTerminator)
                    {
                        GameManager.singleton.showTeleportTargets();
                        GameManager.singleton.targetTeleport(targets[b_len]);
                        GameManager.singleton.teleportTerminatorAttack();
                        while (GameManager.singleton.teleporting)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                    if (b_len < targets.Count && targets[b_len]
                        && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().hasPortals)
                    {
                        GameManager.singleton.targetTeleport(targets[b_len]);
                        GameManager.singleton.teleportPortalAttack();
                        while (GameManager.singleton.teleporting)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                }
                else
                {
                    // The remaining targets are all hulks, so the unit is marked as acted instead
                    // of being handled again on the next pass.
                    GameManager.singleton.currentUnit.GetComponent<CurrentState>().actionTaken = true;
                }
            }
            else if (GameManager.singleton.currentUnit != null)
            {
                GameManager.singleton.currentUnit.GetComponent<CurrentState>().actionTaken = true;
            }
            GameManager.singleton.AI_UnselectShip();
        }
        yield break;
    }


    //*****Ordnance action routines*****
    //Take the closest ordnance wave from the AI ship that must take an action
    protected virtual GameObject ordnancesGetNewTarget(GameObject waves)
    {
        // Chooses what a friendly ordnance wave goes after: when every ordnance in it is a
        // fighter, the nearest enemy wave, otherwise the nearest non-hulk enemy ship, both
        // measured from the wave. An empty wave counts as all fighters, and so does one whose scan
        // threw before a non-fighter was met, because onlyFighters starts true and only a
        // non-fighter clears it.
        bool onlyFighters = true;

        if (waves == null)
            return null;

        try
        {
            foreach (GameObject ord in waves.GetComponent<OrdnanceWave>().ordnances)
            {
                if (ord.GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.fighter)
                {
                    onlyFighters = false;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }


        if (onlyFighters)
        {
            return this.getClosestOrdnances(waves);
        }
        else
        {
            return this.getClosestEnemyShip(waves);
        }
    }

    //***** TARGETING METHODS *****
    //Recupere la premiere arme fonctionnelle et dont les missiles sont de la bonne categorie dans l'arborescence du vaisseau
    protected virtual GameObject getOrdnancesTorpedoes(GameObject ship, ShipWeapon.weaponType type)
    {
        // Returns the first weapon of the given type that is loaded and has Force above zero,
        // searched front, portside, dorsal, then starboard, or null if none qualifies.
        // getOrdnancesLaunchBay and getTorpedoesLaunchBay are this call with the type fixed.
        if (ship == null)
            return null;

        List<GameObject> weapons = new List<GameObject>();
        weapons.AddRange(ship.GetComponent<ShipProfile>().frontWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().portsideWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().dorsalWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().starboardWeapons);
        try
        {
            foreach (GameObject weapon in weapons)
            {
                if (!weapon.GetComponent<ShipWeapon>().needReload && weapon.GetComponent<ShipWeapon>().type == type && weapon.GetComponent<ShipWeapon>().Force > 0)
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
    /// Appends loaded weapons of the type until their summed force exceeds forceRequired; the test
    /// runs before each weapon, so the last one added can overshoot. Example: required 3 and forces
    /// 2, 2, 2 add two weapons (totals 2 then 4) and stop at the third. The order here is front,
    /// portside, starboard, dorsal, and weapons with zero force are still accepted.
    /// </summary>
    protected virtual void addWeaps(GameObject ship, ShipWeapon.weaponType type, List<GameObject> weapons, int forceRequired)
    {
        if (ship == null)
            return;

        int forceTotal = 0;
        List<GameObject> availWeapons = new List<GameObject>();
        ShipProfile prof = ship.GetComponent<ShipProfile>();
        availWeapons.AddRange(prof.frontWeapons);
        availWeapons.AddRange(prof.portsideWeapons);
        availWeapons.AddRange(prof.starboardWeapons);
        availWeapons.AddRange(prof.dorsalWeapons);
        try
        {
            foreach (var w in availWeapons)
            {
                if (forceTotal > forceRequired)
                    return;
                if (!w.GetComponent<ShipWeapon>().needReload && w.GetComponent<ShipWeapon>().type == type)
                {
                    forceTotal += w.GetComponent<ShipWeapon>().force;
                    weapons.Add(w);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    protected virtual GameObject getOrdnancesLaunchBay(GameObject ship)
    {
        return getOrdnancesTorpedoes(ship, ShipWeapon.weaponType.ordnance);
    }

    protected virtual GameObject getTorpedoesLaunchBay(GameObject ship)
    {
        return getOrdnancesTorpedoes(ship, ShipWeapon.weaponType.torpedoe);
    }

    /// <summary>
    /// True when no weapon of the type is loaded, which includes a ship that carries none of that
    /// type at all; false for a null ship or as soon as one loaded weapon of the type is found.
    /// </summary>
    protected virtual bool shipNeedsReloading(GameObject ship, ShipWeapon.weaponType type)
    {
        if (ship == null)
            return false;

        List<GameObject> weapons = new List<GameObject>();
        weapons.AddRange(ship.GetComponent<ShipProfile>().frontWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().portsideWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().dorsalWeapons);
        weapons.AddRange(ship.GetComponent<ShipProfile>().starboardWeapons);
        try
        {
            foreach (GameObject weapon in weapons)
            {
                if (!weapon.GetComponent<ShipWeapon>().needReload && weapon.GetComponent<ShipWeapon>().type == type)
                {
                    return false;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return true;
    }

    /// <summary>
    /// Adds each loaded torpedo weapon from the front arc to weapons; only frontWeapons is scanned
    /// when choosing what to add.
    /// </summary>
    protected virtual void addTorpedoesInList(GameObject ship, List<GameObject> weapons)
    {
        if (ship == null)
            return;

        List<GameObject> ships = new List<GameObject>();
        ships.AddRange(ship.GetComponent<ShipProfile>().frontWeapons);
        ships.AddRange(ship.GetComponent<ShipProfile>().portsideWeapons);
        ships.AddRange(ship.GetComponent<ShipProfile>().dorsalWeapons);
        ships.AddRange(ship.GetComponent<ShipProfile>().starboardWeapons);

        try
        {
            foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
            {
                if (!weapon.GetComponent<ShipWeapon>().needReload && weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
                {
                    weapons.Add(weapon);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    /// <summary>
    /// Prepares a torpedo salvo through GameManager: finds a loaded torpedo launcher, caps
    /// ordnancesMax at 1, selects that launcher alone, writes the available torpedo count into the
    /// ship UI, then clears the ordnance setup and adds one ordnance with argument 0. The count is
    /// the squadron's combined ordnance force for a squadron ship while squadronIsGrouped is set,
    /// otherwise the launcher's Force. It returns false for a null ship, no current unit or no
    /// loaded launcher.
    /// </summary>
    protected virtual bool sendTorpedoesWave(GameObject ship, int tNeeded)
    {
        if (ship == null || GameManager.singleton.currentUnit == null)
            return false;

        try
        {
            GameObject launchBay = getTorpedoesLaunchBay(ship);
            List<GameObject> weapons = new List<GameObject>();
            if (launchBay == null)
                return false;
            GameManager.singleton.ordnancesMax = 1;
            GameManager.singleton.selectWeapon(launchBay, new List<GameObject> { launchBay });

            addTorpedoesInList(ship, weapons);
            //Get number of torpedoes that can be sent
            int availableTorpedoes;


            if (!GameManager.singleton.currentUnit.GetComponent<ShipProfile>().notInSquadron && GameManager.singleton.squadronIsGrouped)
            {
                availableTorpedoes = GameManager.singleton.getSquadronOrdnanceForce(GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron);

            }
            else
            {
                availableTorpedoes = launchBay.GetComponent<ShipWeapon>().Force;
            }

            // The count is written by walking a fixed chain of child names under the object named
            // ShipUI, so renaming any of them makes this lookup throw, which the catch only logs.
            GameObject shipUI = GameObject.Find("ShipUI").gameObject;
            shipUI.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe_pannel").Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>()
                .text = availableTorpedoes.ToString();
            GameManager.singleton.clearAndPrepareOrdnances();
            GameManager.singleton.addOneOrdnance(0);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return true;
    }

    //The squadron sends the wave 
    protected virtual bool sendOrdnanceWave(GameObject ship, int cNeeded, int aNeeded)
    {
        // Builds and launches a wave from ship: gathers loaded ordnance launchers until their
        // force exceeds cNeeded + aNeeded, selects them, and adds ordnances within the player's
        // remaining allowance before launchWaveGenerated. It returns false with no wave for a null
        // ship or current unit, no loaded launcher, a player already at ordnanceLimit, or any
        // exception.
        if (ship == null || GameManager.singleton.currentUnit == null)
            return false;
        try
        {
            List<GameObject> w = new List<GameObject>();
            GameObject launchBay = getOrdnancesLaunchBay(ship);
            addWeaps(ship, ShipWeapon.weaponType.ordnance, w, cNeeded + aNeeded);
            if (launchBay == null)
                return false;
            GameManager.singleton.selectWeapon(launchBay, w);

            //Get the wave status
            GameManager.singleton.clearAndPrepareOrdnances();
            int maxOrdnances = GameManager.singleton.currentPlayer.ordnanceLimit();
            int numberOrds = GameManager.singleton.currentPlayer.ordnanceCount();
            // Example: ordnanceLimit 6 and ordnanceCount 4 leave 2; launchers summing to force 5
            // then give ordnancesMax = min(5, 2) = 2.
            int ordnancesLeft = maxOrdnances - numberOrds;
            int forceTotal = 0;
            if (numberOrds >= maxOrdnances)
                return false; //Do nothing and go to shooting phase
            foreach (var got in w)
            {
                forceTotal += got.GetComponent<ShipWeapon>().force;
            }
            int topCanBeGenerated = Mathf.Min(forceTotal, ordnancesLeft);


            //Get the number of fighters and the number of assault ordnances needed
            GameManager.singleton.ordnancesMax = topCanBeGenerated;

            // Each loop stops at its own requested count or when numberOrds plus its own counter
            // reaches the limit.
            for (int n = 0; n < aNeeded && (numberOrds + n) < maxOrdnances; n++)
            {
                // spaceMarines and fleshTearer ships pass 0 here, the same argument the cNeeded
                // loop uses; every other faction passes 1.
                GameManager.singleton.addOneOrdnance(ship.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines ||
                    ship.GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer ? 0 : 1);
            }
            for (int n = 0; n < cNeeded && (numberOrds + n) < maxOrdnances; n++)
            {
                GameManager.singleton.addOneOrdnance(0);
            }

            //Launch the wave
            GameManager.singleton.launchWaveGenerated();


            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Lists enemy ordnance waves nearer to ship than closestShip is, by straight-line distance
    /// from ship. numberOfOrdnancesCloserThanShip applies the same test but only counts, and also
    /// returns 0 when closestShip is null.
    /// </summary>
    protected virtual List<GameObject> getOrdnancesCloserThanShip(GameObject ship, GameObject closestShip)
    {
        List<GameObject> ordnanceWaves = new List<GameObject>();
        

        if(ship == null)
            return ordnanceWaves;

        try
        {
            float distanceClosestShip = Vector3.Distance(ship.transform.position, closestShip.transform.position);
            foreach (GameObject curWave in Player.ordnanceWaves)
            {
                if(Vector3.Distance(curWave.transform.position, ship.transform.position) < distanceClosestShip)
                {
                    ordnanceWaves.Add(curWave);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return ordnanceWaves;
    }

    protected virtual int numberOfOrdnancesCloserThanShip(GameObject ship, GameObject closestShip)
    {
        int ordnanceWavesNum = 0;

        if (ship == null || closestShip == null)
            return 0;

        try
        {
            float distanceClosestShip = Vector3.Distance(ship.transform.position, closestShip.transform.position);
            foreach (GameObject curWave in Player.ordnanceWaves)
            {
                if (Vector3.Distance(curWave.transform.position, ship.transform.position) < distanceClosestShip)
                {
                    ordnanceWavesNum++;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return ordnanceWavesNum;
    }

    /// <summary>
    /// Nearest enemy ordnance wave to the given object, or null when Player has none; on equal
    /// distance the earlier wave stays, since only a strictly smaller distance replaces it.
    /// </summary>
    protected virtual GameObject getClosestOrdnances(GameObject ship)
    {
        if (ship == null)
            return null;

        GameObject closestOrdnance = null;
        float currentMinDistance = float.MaxValue;
        try
        {
            foreach (GameObject ordnance in Player.ordnanceWaves)
            {
                float dist = (ordnance.transform.position - ship.transform.position).magnitude;
                if (dist < currentMinDistance)
                {
                    closestOrdnance = ordnance;
                    currentMinDistance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closestOrdnance;
    }


    //CELESTIAN   ///////////////////////////////////

    protected virtual bool canEscapedangerousCelestialinFront(GameObject ship)
    {
        // Sweeps a sphere of half the base size straight ahead over MandatorySpeed and returns
        // false when it meets a celestial-tagged object that is an asteroid, mine or mine field;
        // true means that stretch meets none of them. The two methods below sweep over Speed
        // instead and do not count single mines.
        RaycastHit[] celestianHits;
        celestianHits = Physics.SphereCastAll(ship.transform.position, ship.GetComponent<ShipProfile>().baseSize / 2, ship.transform.forward.normalized, ship.GetComponent<ShipProfile>().MandatorySpeed);
        foreach (RaycastHit hit in celestianHits)
        {
            if (hit.collider.gameObject.CompareTag("celestial"))
            {
                if (hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mine || hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField)
                {
                    return false;
                }
            }
        }
        return true;
    }




    /// <summary>
    /// True when the sweep over the full Speed meets an asteroid or mine field; single mines and
    /// other celestial types don't count.
    /// </summary>
    protected virtual bool isDangerousCelestialInFront(GameObject ship)
    {
        RaycastHit[] celestianHits;
        celestianHits = Physics.SphereCastAll(ship.transform.position, ship.GetComponent<ShipProfile>().baseSize / 2, ship.transform.forward, ship.GetComponent<ShipProfile>().Speed);
        foreach (RaycastHit hit in celestianHits)
        {
            if (hit.collider.gameObject.CompareTag("celestial"))
            {
                if (hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same sweep as isDangerousCelestialInFront but returns the first matching object;
    /// SphereCastAll does not sort its hits by distance, so this is not necessarily the nearest
    /// one.
    /// </summary>
    protected virtual GameObject getDangerousCelestial(GameObject ship)
    {
        RaycastHit[] celestianHits;
        celestianHits = Physics.SphereCastAll(ship.transform.position, ship.GetComponent<ShipProfile>().baseSize / 2, ship.transform.forward, ship.GetComponent<ShipProfile>().Speed);
        foreach (RaycastHit hit in celestianHits)
        {
            if (hit.collider.gameObject.CompareTag("celestial"))
            {
                if (hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || hit.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField)
                {
                    return hit.collider.gameObject;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Returns enemy torpedo waves whose projected path touches a unit of the current player. Each
    /// wave sweeps a sphere of radius (ordnance count × first ordnance's size) / 2 along its
    /// forward axis for four times that ordnance's speed. Example: 4 torpedoes of size 3 and speed
    /// 10 sweep radius 6 over 40 units. A wave is listed once even when it hits several units; a
    /// wave with no ordnances throws on ordnances[0] and the catch ends the scan.
    /// </summary>
    protected virtual List<GameObject> getDangerousTorpedoes()
    {
        List<GameObject> torpedoes = new List<GameObject>();

        try
        {
            foreach (GameObject wave in Player.ordnanceWaves)
            {
                if (wave.GetComponent<OrdnanceWave>().torpedoeWave)
                {
                    RaycastHit[] waveHits;
                    waveHits = Physics.SphereCastAll(wave.transform.position, (wave.GetComponent<OrdnanceWave>().ordnances.Count * wave.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().size) / 2, wave.transform.forward, wave.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().speed * 4);
                    foreach (RaycastHit hit in waveHits)
                    {
                        if (GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject) && !torpedoes.Contains(wave))
                        {
                            torpedoes.Add(wave);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return torpedoes;
    }

    /// <summary>
    /// Nearest torpedo wave to ship from a prepared list such as the result of
    /// getDangerousTorpedoes; non-torpedo entries are skipped and null comes back when none remain.
    /// </summary>
    protected virtual GameObject getClosestTorpedoesDangerous(GameObject ship, List<GameObject> torpedoes)
    {
        if (ship == null)
            return null;

        GameObject closestOrdnance = null;
        float currentMinDistance = float.MaxValue;

        try
        {
            foreach (GameObject wave in torpedoes)
            {
                if (wave.GetComponent<OrdnanceWave>().torpedoeWave)
                {
                    float dist = (wave.transform.position - ship.transform.position).magnitude;
                    if (dist < currentMinDistance)
                    {
                        closestOrdnance = wave;
                        currentMinDistance = dist;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closestOrdnance;
    }

    /// <summary>
    /// Same search as the method above, but over every enemy wave instead of a given list.
    /// </summary>
    protected virtual GameObject getClosestTorpedoes(GameObject ship)
    {
        if (ship == null)
            return null;

        GameObject closestOrdnance = null;
        float currentMinDistance = float.MaxValue;
        try
        {
            foreach (GameObject wave in Player.ordnanceWaves)
            {
                if (wave.GetComponent<OrdnanceWave>().torpedoeWave)
                {
                    float dist = (wave.transform.position - ship.transform.position).magnitude;
                    if (dist < currentMinDistance)
                    {
                        closestOrdnance = wave;
                        currentMinDistance = dist;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closestOrdnance;
    }

    /// <summary>
    /// Picks the nearest object within 45 degrees either side of ship's heading, drawn from enemy
    /// units plus enemy torpedo waves whose sweep reaches a current-player unit. A wave that
    /// reaches several units is added once per hit, which does not change the nearest result. The
    /// sweep loop sits outside the try, so a torpedo wave with no ordnances throws to the caller.
    /// </summary>
    protected virtual GameObject getClosestTargetInFront(GameObject ship)
    {
        if (ship == null)
            return null;
        GameObject closestOrdnance = null;
        float currentMinDistance = float.MaxValue;
        List<GameObject> ordnanceWaves = new List<GameObject>();
        ordnanceWaves.AddRange(Player.units);
        foreach (var wave in Player.ordnanceWaves)
        {
            if (wave.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                RaycastHit[] waveHits;
                waveHits = Physics.SphereCastAll(wave.transform.position, (wave.GetComponent<OrdnanceWave>().ordnances.Count * wave.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().size) / 2, wave.transform.forward, wave.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().speed * 4);
                foreach (var hit in waveHits)
                {
                    if (GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject))
                    {
                        ordnanceWaves.Add(wave);
                    }
                }
            }
        }
        try
        {
            foreach (GameObject wave in ordnanceWaves)
            {
                if (wave == null)
                    continue;

                if (ship == null)
                    return null;
                
                Vector3 dist = wave.transform.position - ship.transform.position;

                // Calculating the signed angle with enemy ship in relation to ship's forward move axis
                float angle = Vector3.Angle(ship.transform.forward, dist);
                // Vector3.Angle has no sign; the sign comes from the cross product's y, negative
                // for targets left of the heading. Example: forward (0,0,1) and a target offset
                // (-1,0,1) give 45 degrees with cross y = -1, so the angle becomes -45.
                if (Vector3.Cross(ship.transform.forward, dist).y < 0)
                {
                    angle = -angle;
                }

                // The open range (-45, 45) leaves out a target sitting exactly on ±45 degrees.
                if (angle > -45 && angle < 45)
                {
                    float curDist = (wave.transform.position - ship.transform.position).magnitude;
                    if (curDist < currentMinDistance)
                    {
                        closestOrdnance = wave;
                        currentMinDistance = curDist;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closestOrdnance;
    }

    /// <summary>
    /// Same signed-angle test as getClosestTargetInFront, but only over enemy torpedo waves and
    /// with a 90 degree half-width, so it keeps anything strictly ahead of the line across the
    /// ship's sides.
    /// </summary>
    protected virtual GameObject getClosestTorpedoesInFront(GameObject ship)
    {
        if (ship == null)
            return null;
        GameObject closestOrdnance = null;
        float currentMinDistance = float.MaxValue;
        try
        {
            foreach (GameObject wave in Player.ordnanceWaves)
            {
                if (wave.GetComponent<OrdnanceWave>().torpedoeWave)
                {
                    Vector3 dist = wave.transform.position - ship.transform.position;

                    // Calculating the signed angle with enemy ship in relation to ship's forward move axis
                    float angle = Vector3.Angle(ship.transform.forward, dist);
                    if (Vector3.Cross(ship.transform.forward, dist).y < 0)
                    {
                        angle = -angle;
                    }

                    if (angle > -90 && angle < 90)
                    {
                        float curDist = (wave.transform.position - ship.transform.position).magnitude;
                        if (curDist < currentMinDistance)
                        {
                            closestOrdnance = wave;
                            currentMinDistance = curDist;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closestOrdnance;
    }

    //Return true if there is an ally ship between the unit and an enemy ship
    public virtual bool allyBetweenUnitAndEnemyShip(GameObject ship, GameObject enemyShip)
    {
        // Sweeps a sphere of half the ship's base size from the ship toward the enemy, over
        // BaseSpeed units rather than the full distance to the enemy, and reports whether a
        // current-player unit other than the ship lies on it. For a squadron ship while
        // squadronIsGrouped, its own squadron's ships don't block; in an ungrouped squadron they
        // block like any other ally.
        RaycastHit[] shipHits;
        Vector3 line = enemyShip.transform.position - ship.transform.position;
        shipHits = Physics.SphereCastAll(ship.transform.position, (ship.GetComponent<ShipProfile>().baseSize / 2), line, ship.GetComponent<ShipProfile>().BaseSpeed);
        if (ship.GetComponent<ShipProfile>().squadron == null)
        {
            foreach (RaycastHit hit in shipHits)
            {
                if (ship != hit.collider.gameObject && GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject))
                {
                    return true;
                }
            }
        }
        else if (ship.GetComponent<ShipProfile>().squadron && GameManager.singleton.squadronIsGrouped)
        {
            foreach (RaycastHit hit in shipHits)
            {
                if (ship != hit.collider.gameObject && GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject) && !ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Contains(hit.collider.gameObject))
                {
                    return true;
                }
            }
        }
        else if (ship.GetComponent<ShipProfile>().squadron && !GameManager.singleton.squadronIsGrouped)
        {
            foreach (RaycastHit hit in shipHits)
            {
                if (ship != hit.collider.gameObject && GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject))
                {
                    return true;
                }
            }
        }
        return false;
    }

    //Return the closest enemy ship in a cone in front of the ship in an range of 60 degrees
    public virtual GameObject getClosestEnemyShipInTorpedoeRange(GameObject ship)
    {
        // Collects non-hulk enemy ships within 60 degrees either side of ship's heading, 120
        // degrees in all, that no ally blocks according to allyBetweenUnitAndEnemyShip, then
        // returns the nearest of those, or null when none passes.
        if (ship == null)
            return null;

        List<GameObject> closeShips = new List<GameObject>();
        GameObject closest = null;
        try
        {
            foreach (GameObject enemyShip in Player.units)
            {
                if (enemyShip == null)
                    continue;

                if (enemyShip.GetComponent<ShipProfile>().isHulk)
                    continue;

                if (ship == null)
                    return null;

                Vector3 dist = enemyShip.transform.position - ship.transform.position;

                // Calculating the signed angle with enemy ship in relation to ship's forward move axis
                float angle = Vector3.Angle(ship.transform.forward, dist);
                if (Vector3.Cross(ship.transform.forward, dist).y < 0)
                {
                    angle = -angle;
                }

                if (angle > -60 && angle < 60
                    && !allyBetweenUnitAndEnemyShip(ship, enemyShip))
                {
                    closeShips.Add(enemyShip);
                }
            }

            //Look for the closest, echo put it in the attack array
            float currentMinDistance = float.MaxValue;
            foreach (GameObject closeShip in closeShips)
            {
                if (closeShip.GetComponent<ShipProfile>().isHulk)
                    continue;
                float dist = (closeShip.transform.position - ship.transform.position).magnitude;
                if (dist < currentMinDistance)
                {
                    closest = closeShip;
                    currentMinDistance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return closest;
    }

    //Return the closest enemy ship objective
    public virtual GameObject getClosestObjectiveShip(GameObject ship)
    {
        // Chooses a goal for ship: the nearest destruction target under a destruction-type
        // objective, the nearest zone of a movement objective, otherwise the nearest enemy ship. A
        // squadron member uses its squadron's first ship as reference for the objective lookups.
        // isDestroyObjective, isMovementObjective and getClosestZone(zones) all work from the
        // current unit, so ship should be the current unit or one of its squadron.
        if (ship == null)
            return null;

        //If it is a destroy objective, return the closest from the list with a destroy objective
        if (this.isDestroyObjective())
        {
            return this.getObjectiveGameObject(missionObjective.objectiveType.destruction, ship.GetComponent<ShipProfile>().squadron ? ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships[0] : ship);
        }
        else if (this.isMovementObjective())
        {
            //Else return the closest movement objective zone
            return this.getClosestZone(this.getMovementObjectiveGameObject(ship.GetComponent<ShipProfile>().squadron ? ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships[0] : ship).objectiveZones);
        }
        return this.getClosestEnemyShip(ship);
    }

    //Return the closest enemy ship from the current unit
    public virtual GameObject getClosestEnemyShip(GameObject ship)
    {
        // Nearest enemy ship that still exists and is not a hulk, by straight-line distance, or
        // null; on ties the earlier ship in Player.units stays.
        if (ship == null)
            return null;

        GameObject closest = null;
        float currentMinDistance = float.MaxValue;
        try
        {
            foreach (GameObject enemyShip in Player.units)
            {
                if (enemyShip == null)
                    continue;
                if (ship == null)
                    return null;
                if (enemyShip.GetComponent<ShipProfile>().isHulk)
                    continue;
                float dist = (enemyShip.transform.position - ship.transform.position).magnitude;
                if (dist < currentMinDistance)
                {
                    closest = enemyShip;
                    currentMinDistance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return closest;
    }

    //*****Shooting subroutines*****

    //Retourne la portee en degres des armes repetes
    public virtual Vector2 getAngleReachable(GameObject weapon)
    {
        // Returns a weapon's arc as (min, max) signed degrees from the heading, negative to port:
        // front (-45, 45), portside (-135, -45), starboard (45, 135), front and sides (-135, 135).
        // Ordnance launchers get the full (-180, 180) whatever their arc. An arc matched by none
        // of the branches, or a null weapon, yields (0, 0).
        if (weapon == null)
            return Vector2.zero;

        //Check if ordnance
        try
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                return new Vector2(-180, 180);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        Vector2 angleReached = new Vector2(0, 0);

        try
        {
            if (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.front)
            {
                angleReached.x = -45;
                angleReached.y = 45;
            }
            else if (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.portside)
            {
                angleReached.x = -135;
                angleReached.y = -45;
            }
            else if (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.starboard)
            {
                angleReached.x = +45;
                angleReached.y = 135;
            }
            else if (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.frontAndSides)
            {
                angleReached.x = -135;
                angleReached.y = 135;
            }
            else if(weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.bothSides)
            {
                angleReached.x = +45;
                angleReached.y = 135;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return angleReached;
    }

    //*****Squadron Methods*****
    //Gestion de l'ordre personnalise

    protected virtual string getCustomOrderSubroutine(GameObject ship)
    {
        // Base version returns null; mostRequestedOrder needs an override that returns one of the
        // keys it seeds, and getCustomOrder passes this value through unchanged for ships outside
        // a squadron.
        return null;
    }

    /// <summary>
    /// Asks getCustomOrderSubroutine for every ship of ship's squadron and returns the label
    /// requested most often among the seven seeded keys, the five order labels plus "Collision" and
    /// "No Order". A result outside those keys, or null, makes the increment throw, and the catch
    /// returns "No Order", as it does for a ship with no squadron. Only a strictly higher count
    /// replaces the pick, so a tie goes to whichever key the Dictionary enumerates first, an order
    /// Dictionary does not promise. Example: votes lockOn, reload, lockOn give the lockOn label.
    /// </summary>
    protected string mostRequestedOrder(GameObject ship)
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        //Initialise values
        map[ScriptLocalization.UI.instinctAllAhead] = 0;
        map[ScriptLocalization.UI.instinctRetros] = 0;
        map[ScriptLocalization.UI.instinctNewHeading] = 0;
        map[ScriptLocalization.UI.instinctLockOn] = 0;
        map[ScriptLocalization.UI.instinctReload] = 0;
        map["Collision"] = 0;
        map["No Order"] = 0;

        try
        {
            //Map iteration
            foreach (GameObject g in ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                string str = this.getCustomOrderSubroutine(g);

                map[this.getCustomOrderSubroutine(g)]++;
            }

            string mostRequested = "No Order";
            int max = -1;

            //Get the most requested order
            foreach (KeyValuePair<string, int> p in map)
            {
                if (p.Value > max)
                {
                    mostRequested = p.Key;
                    max = p.Value;
                }
            }

            return mostRequested;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return "No Order";
    }

    /// <summary>
    /// Single ships choose alone; a squadron ship takes the squadron's majority vote, so all
    /// members of a squadron get the same order.
    /// </summary>
    protected string getCustomOrder(GameObject ship)
    {
        return ship.GetComponent<ShipProfile>().squadron == null ? this.getCustomOrderSubroutine(ship) : this.mostRequestedOrder(ship);
    }

    /// <summary>
    /// Simulates the move on the real transform: pushes the ship forward by MandatorySpeed,
    /// measures the signed angle to the enemy position and, when that is within MaxRotation, turns
    /// to face it and compares the distance with the weapon's range. Example: MandatorySpeed 15,
    /// then an angle of 30 with MaxRotation 45 and 25 units left against range 30 gives true; an
    /// angle of 50 gives false with no turn.
    /// </summary>
    protected virtual bool canShootEnemyAfterRotating(GameObject ship, Vector3 enemyShip, GameObject priorityWeapon)
    {
        if (ship == null || priorityWeapon == null)
            return false;
        bool result = false;

        try
        {
            Vector3 savedPosition = ship.transform.position;
            Quaternion savedRotation = ship.transform.rotation;

            //Move ship forward and turn forward onto enemy
            ship.transform.position += ship.transform.forward * ship.GetComponent<ShipProfile>().MandatorySpeed;
            Vector3 dist = (enemyShip) - ship.transform.position;

            // Calculating the signed angle with enemy ship in relation to ship's forward move axis
            float angle = Vector3.Angle(ship.transform.forward, dist);
            if (Vector3.Cross(ship.transform.forward, dist).y < 0)
            {
                angle = -angle;
            }

            //Snap the ship on the position. If not it won't  rotate
            if (Mathf.Abs(angle) > ship.GetComponent<ShipProfile>().MaxRotation)
                result = false;
            else
            {
                //Rotate the ship on itself
                ship.transform.Rotate(0, angle, 0);

                //Check if it can hit the target
                float distanceFinal = Vector3.Distance(ship.transform.position, enemyShip);
                if (distanceFinal <= priorityWeapon.GetComponent<ShipWeapon>().range)
                {
                    result = true;
                }
                else
                {
                    float modifiedRange = distanceFinal - priorityWeapon.GetComponent<ShipWeapon>().range;
                    if (modifiedRange > 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }


            // Position and rotation are put back after either outcome of the test, so the ship is
            // left where the simulation found it.
            ship.transform.position = savedPosition;
            ship.transform.rotation = savedRotation;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return result;
    }

    /// <summary>
    /// True when at least one weapon is neither an ordnance launcher nor a torpedo tube; an empty
    /// list gives false.
    /// </summary>
    protected virtual bool HasWeaponsInList(List<GameObject> weapons)
    {
        bool hasGuns = false;

        try
        {

            foreach (GameObject weapon in weapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.ordnance
                    && weapon.GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.torpedoe)
                {
                    hasGuns = true;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return hasGuns;
    }

    //EscortLead

    //Donne la valeur d'une flotte
    protected virtual int getFleetValue(List<GameObject> fleet)
    {
        // Sums HullPoints, not currentHP, over the fleet's ships that still exist; destroyed
        // entries are skipped and an empty fleet is 0.
        int value = 0;

        if (fleet.Count <= 0)
        {
            return 0;
        }
        else
        {
            try
            {
                foreach (GameObject ship in fleet)
                {
                    if (ship)
                    {
                        value += ship.GetComponent<ShipProfile>().HullPoints;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
            }
            return value;
        }
    }

    /// <summary>
    /// Walks fleet once and replaces the pick only when a ship has hull points no higher than the
    /// pick's and is strictly closer to position, so both tests must pass together. Example: A (HP
    /// 4, 30 away) is taken first, B (HP 3, 40 away) is rejected for being farther, then C (HP 4,
    /// 10 away) replaces A. An empty fleet gives null.
    /// </summary>
    protected virtual GameObject getLowestShip(List<GameObject> fleet, Vector3 position)
    {
        int lowestHP = int.MaxValue;
        GameObject lowest = null;
        float dist = float.MaxValue;
        try
        {
            foreach (GameObject toBeCmp in fleet)
            {
                if (toBeCmp.GetComponent<ShipProfile>().HullPoints <= lowestHP && Vector3.Distance(toBeCmp.transform.position, position) < dist)
                {
                    dist = Vector3.Distance(toBeCmp.transform.position, position);
                    lowestHP = toBeCmp.GetComponent<ShipProfile>().HullPoints;
                    lowest = toBeCmp;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return lowest;
    }


    //Get the lowest army value
    protected virtual CustomArmy getLowestArmy()
    {
        // Returns the CustomArmy with the smallest value, keeping the first one on ties, or null
        // when CustomArmies is empty.
        CustomArmy result = null;
        int lowestValue = int.MaxValue;
        try
        {
            foreach (CustomArmy ca in CustomArmies)
            {

                if (lowestValue > ca.value)
                {
                    lowestValue = ca.value;
                    result = ca;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return result;
    }


    /// <summary>
    /// Returns the cluster from GroupedEnemyShips whose first ship is nearest chief, so
    /// SetGroupedEnemyShips has to run first. Empty clusters and those whose first ship is
    /// destroyed are skipped, and an empty list comes back when nothing qualifies. The returned
    /// list is the stored cluster itself, not a copy.
    /// </summary>
    protected virtual List<GameObject> getClosestGroupedEnemies(GameObject chief)
    {
        //The AI must try to attack the biggest squadron first with the threatest ship
        //For better decision make, this method must be implemented
        List<GameObject> closestGroup = new List<GameObject>();

        float closestDist = float.MaxValue;

        if (chief == null)
            return closestGroup;
        //Get the closest enemy group
        try
        {
            foreach (List<GameObject> lGo in GroupedEnemyShips)
            {
                if (lGo != null && lGo.Count > 0 && lGo[0] && chief
                    && Vector3.Distance(lGo[0].transform.position, chief.transform.position) < closestDist)
                {
                    closestDist = Vector3.Distance(lGo[0].transform.position, chief.transform.position);
                    closestGroup = lGo;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return closestGroup;
    }


    /// <summary>
    /// Returns the first CustomArmy whose ships contain ship, or null when none does.
    /// </summary>
    public virtual CustomArmy GetArmy(GameObject ship)
    {
        if (ship == null)
            return null;

        try
        {
            foreach (CustomArmy ca in CustomArmies)
            {
                if (ca.ships.Contains(ship))
                {
                    return ca;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return null;
    }


    //Return true if a unit have allies on it's original path or it's moved path
    protected virtual bool willTouchAllyWithTorpedoes(GameObject unit)
    {
        // Sweeps ahead over Speed from the unit alone, or from every member of its squadron, and
        // returns true when a path meets a current-player unit. In a grouped squadron the
        // squadron's own ships are ignored; in an ungrouped one only the sweeping ship itself is,
        // so a squadron mate ahead counts.
        if (unit.GetComponent<ShipProfile>().squadron == null)
        {
            RaycastHit[] shipHits;
            shipHits = Physics.SphereCastAll(unit.transform.position, (unit.GetComponent<ShipProfile>().baseSize / 2), unit.transform.forward, unit.GetComponent<ShipProfile>().Speed);
            foreach (RaycastHit hit in shipHits)
            {
                if (unit != hit.collider.gameObject && GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject))
                {
                    return true;
                }
            }
        }
        else if (unit.GetComponent<ShipProfile>().squadron && GameManager.singleton.squadronIsGrouped)
        {
            foreach (GameObject ship in unit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                RaycastHit[] shipHits;
                shipHits = Physics.SphereCastAll(ship.transform.position, (ship.GetComponent<ShipProfile>().baseSize / 2), ship.transform.forward, ship.GetComponent<ShipProfile>().Speed);
                foreach (RaycastHit hit in shipHits)
                {
                    if (GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject) && !unit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Contains(hit.collider.gameObject))
                    {
                        return true;
                    }
                }
            }
        }
        else if (unit.GetComponent<ShipProfile>().squadron && !GameManager.singleton.squadronIsGrouped)
        {
            foreach (GameObject ship in unit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                RaycastHit[] shipHits;
                shipHits = Physics.SphereCastAll(ship.transform.position, (ship.GetComponent<ShipProfile>().baseSize / 2), ship.transform.forward, ship.GetComponent<ShipProfile>().Speed);
                foreach (RaycastHit hit in shipHits)
                {
                    if (ship != hit.collider.gameObject && GameManager.singleton.currentPlayer.units.Contains(hit.collider.gameObject))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //Return true if a unit meet ennemy torpedoes
    protected virtual bool willEncounterTorpedoes(GameObject unit, Vector3 direction)
    {
        // Sweeps the unit's base-size sphere along direction over its Speed and returns true when
        // it hits an ordnance-tagged collider that belongs to one of Player's waves and is a
        // torpedo or boarding torpedo.
        RaycastHit[] shipHits;
        shipHits = Physics.SphereCastAll(unit.transform.position, (unit.GetComponent<ShipProfile>().baseSize / 2), direction, unit.GetComponent<ShipProfile>().Speed);
        foreach (RaycastHit hit in shipHits)
        {
            if (hit.collider.gameObject.CompareTag("ordnance") &&
                Player.ordnanceWaves.Contains(hit.collider.gameObject.GetComponent<OrdnanceProfile>().wave))
            {
                if (hit.collider.gameObject.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe ||
                    hit.collider.gameObject.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same sweep as willEncounterTorpedoes, returning the nearest matching wave, measured from the
    /// wave's position rather than the hit ordnance's; because of the &lt;= test, on equal distance
    /// the later hit wins.
    /// </summary>
    protected virtual GameObject encounterTorpedoe(GameObject unit, Vector3 direction)
    {
        GameObject ret = null;
        float minDistance = float.MaxValue;
        RaycastHit[] shipHits = Physics.SphereCastAll(unit.transform.position, (unit.GetComponent<ShipProfile>().baseSize / 2), direction, unit.GetComponent<ShipProfile>().Speed);
        foreach (RaycastHit hit in shipHits)
        {
            if (hit.collider.gameObject.CompareTag("ordnance") &&
                Player.ordnanceWaves.Contains(hit.collider.gameObject.GetComponent<OrdnanceProfile>().wave))
            {
                if (hit.collider.gameObject.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe ||
                   hit.collider.gameObject.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe)
                {
                    if (Vector3.Distance(hit.collider.gameObject.GetComponent<OrdnanceProfile>().wave.transform.position, unit.transform.position) <= minDistance)
                    {
                        minDistance = Vector3.Distance(hit.collider.gameObject.GetComponent<OrdnanceProfile>().wave.transform.position, unit.transform.position);
                        ret = hit.collider.gameObject.GetComponent<OrdnanceProfile>().wave;
                    }
                }
            }
        }
        return ret;
    }


    /// <summary>
    /// Fires the current unit at target through GameManager: targets it, takes the weapons recorded
    /// as able to hit it, builds a selection and calls shootOnTarget. Leading weapons with no force
    /// are flagged weaponShot and passed over; if none is left, selectedWeapon is cleared and
    /// nothing fires. A null target does nothing.
    /// </summary>
    protected virtual void shoot(GameObject target)
    {
        try
        {
            if (target)
            {
                GameManager.singleton.targetShip(target);

                //Get all possible shooter
                List<GameObject> weaponList = new List<GameObject>();
                // targettedBy comes from whichever component the target has, a ship's CurrentState
                // or an OrdnanceWave; with neither the list stays empty and the method returns
                // after clearing selectedWeapon.
                if (target.GetComponent<CurrentState>())
                {
                    weaponList = target.GetComponent<CurrentState>().targettedBy;
                }
                else if (target.GetComponent<OrdnanceWave>())
                {
                    weaponList = target.GetComponent<OrdnanceWave>().targettedBy;
                }


                //sort it by force, register all weapons with same type with the highest force
                int i = 0;
                // Only the weapons before the first usable one are flagged and passed over; a
                // zero-force weapon later in the list stays in it.
                while (weaponList.Count > 0 && i < weaponList.Count && weaponList[i] && weaponList[i].GetComponent<ShipWeapon>().Force <= 0)
                {
                    weaponList[i].GetComponent<ShipWeapon>().weaponShot = true;
                    i++;
                }
                if (i >= weaponList.Count)
                {
                    GameManager.singleton.selectedWeapon = null;
                    return;
                }

                GameObject weapon = weaponList[i];

                // For a single ship: if the first usable weapon is a battery, every battery in the
                // list merges into one generated weapon with their summed Force, range 100 and the
                // first battery's side; otherwise that weapon fires alone and theSelection stays
                // empty. Example: batteries of Force 4, 2 and 0 give a generated battery of force
                // 6.
                if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron == null)
                {
                    //The tricky part :D
                    //if shooter is battery, register all battery type and make a tempWeapon with full forces
                    List<GameObject> theSelection = new List<GameObject>();
                    int theForce = 0;
                    if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                    {
                        foreach (GameObject w in weaponList)
                        {
                            if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                            {
                                theSelection.Add(w);
                                theForce += w.GetComponent<ShipWeapon>().Force;
                            }
                        }
                        GameObject tempWeapon = new GameObject("tempBattery");

                        tempWeapon.AddComponent<ShipWeapon>();
                        ShipWeapon tempWpScript = tempWeapon.GetComponent<ShipWeapon>();
                        tempWpScript.generatedWeapon = true;
                        tempWpScript.force = theForce;
                        tempWpScript.range = 100;
                        tempWpScript.type = ShipWeapon.weaponType.battery;
                        tempWpScript.owningShip = GameManager.singleton.currentUnit;
                        tempWpScript.side = theSelection[0].GetComponent<ShipWeapon>().side;

                        weapon = tempWeapon;
                        GameManager.singleton.getWeaponStats(target, tempWeapon);
                    }
                    else
                    {
                        if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                        {
                            // Lightning arcs share a per-ship budget: lightningFirepowerMax is the
                            // weapon's Force minus what this ship already used, and the amount
                            // fired is the smaller of that and a base taken from the target. The
                            // base is the whole budget when only one target is available, four per
                            // current HP of a lone ship, four per ship of a squadron, and 6 for an
                            // ordnance wave. Example: Force 8 with 3 used and a lone 1 HP ship
                            // among several targets gives max 5, base 4, firepower 4.
                            GameManager.singleton.lightningFirepowerMax = weapon.GetComponent<ShipWeapon>().Force - GameManager.singleton.lightningFirepowerShootedThisShip;

                            int baseFirepower = 0;
                            if (target.GetComponent<ShipProfile>())
                            {
                                if (GameManager.singleton.availableTargets.Count == 1)
                                {
                                    baseFirepower = GameManager.singleton.lightningFirepowerMax;
                                }
                                else if (target.GetComponent<ShipProfile>().squadron == null)
                                {
                                    baseFirepower = target.GetComponent<ShipProfile>().currentHP * 4;
                                }
                                else
                                {
                                    baseFirepower = target.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count * 4;
                                }
                            }
                            else if (target.GetComponent<OrdnanceWave>())
                            {
                                baseFirepower = 6;
                            }
                            GameManager.singleton.lightningFirepower = Mathf.Min(GameManager.singleton.lightningFirepowerMax, baseFirepower);
                        }
                        GameManager.singleton.getWeaponStats(target, weapon);
                    }

                    if (weapon)
                    {

                        GameManager.singleton.selectWeapon(weapon, theSelection);
                        GameManager.singleton.shootOnTarget();
                    }
                }
                else if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron)
                {
                    //Create 4 temp weapons than register all same type and make temp weapon,
                    //Shoot the target with the first

                    //Create the 4 temp weapons
                    GameObject tempLance = new GameObject("tempLance");
                    // For a squadron, one generated weapon per type (lance, battery, bombardment,
                    // lightning arc) gathers the listed weapons of that type: ForceNoOrder values
                    // add up, and the range falls to the shortest member's range, never above the
                    // starting 100. Example: lances with ranges 30 and 45 give range 30. Each
                    // total then goes through calculateForce, and the generated objects carry the
                    // tempWeapon tag.
                    tempLance.tag = "tempWeapon";
                    tempLance.AddComponent<ShipWeapon>();
                    ShipWeapon tempWpLance = tempLance.GetComponent<ShipWeapon>();
                    tempWpLance.generatedWeapon = true;
                    tempWpLance.force = 0;
                    tempWpLance.range = 100;
                    tempWpLance.type = ShipWeapon.weaponType.lance;
                    tempWpLance.owningShip = GameManager.singleton.currentUnit;
                    List<GameObject> theSelectionLance = new List<GameObject>();
                    theSelectionLance.Clear();

                    GameObject tempBattery = new GameObject("tempBattery");
                    tempBattery.tag = "tempWeapon";
                    tempBattery.AddComponent<ShipWeapon>();
                    ShipWeapon tempWpBattery = tempBattery.GetComponent<ShipWeapon>();
                    tempWpBattery.generatedWeapon = true;
                    tempWpBattery.force = 0;
                    tempWpBattery.range = 100;
                    tempWpBattery.type = ShipWeapon.weaponType.battery;
                    tempWpBattery.owningShip = GameManager.singleton.currentUnit;
                    List<GameObject> theSelectionBattery = new List<GameObject>();
                    theSelectionBattery.Clear();

                    GameObject tempBombardment = new GameObject("tempBombardment");
                    tempBombardment.tag = "tempWeapon";
                    tempBombardment.AddComponent<ShipWeapon>();
                    ShipWeapon tempWpBombardment = tempBombardment.GetComponent<ShipWeapon>();
                    tempWpBombardment.generatedWeapon = true;
                    tempWpBombardment.force = 0;
                    tempWpBombardment.range = 100;
                    tempWpBombardment.type = ShipWeapon.weaponType.bombardment;
                    tempWpBombardment.owningShip = GameManager.singleton.currentUnit;
                    List<GameObject> theSelectionBombardment = new List<GameObject>();
                    theSelectionBombardment.Clear();

                    GameObject tempLightning = new GameObject("tempLightning");
                    tempLightning.tag = "tempWeapon";
                    tempLightning.AddComponent<ShipWeapon>();
                    ShipWeapon tempWpLightning = tempLightning.GetComponent<ShipWeapon>();
                    tempWpLightning.generatedWeapon = true;
                    tempWpLightning.force = 0;
                    tempWpLightning.range = 100;
                    tempWpLightning.type = ShipWeapon.weaponType.lightningarc;
                    tempWpLightning.owningShip = GameManager.singleton.currentUnit;
                    List<GameObject> theSelectionLightning = new List<GameObject>();
                    theSelectionLightning.Clear();

                    foreach (GameObject w in weaponList)
                    {
                        if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                        {
                            tempWpLance.force += w.GetComponent<ShipWeapon>().ForceNoOrder;

                            if (tempWpLance.range > w.GetComponent<ShipWeapon>().range)
                                tempWpLance.range = w.GetComponent<ShipWeapon>().range;

                            theSelectionLance.Add(w);
                        }
                        else if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                        {
                            tempWpBattery.force += w.GetComponent<ShipWeapon>().ForceNoOrder;

                            if (tempWpBattery.range > w.GetComponent<ShipWeapon>().range)
                                tempWpBattery.range = w.GetComponent<ShipWeapon>().range;

                            theSelectionBattery.Add(w);
                        }
                        else if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.bombardment)
                        {
                            tempWpBombardment.force += w.GetComponent<ShipWeapon>().ForceNoOrder;

                            if (tempWpBombardment.range > w.GetComponent<ShipWeapon>().range)
                                tempWpBombardment.range = w.GetComponent<ShipWeapon>().range;

                            theSelectionBombardment.Add(w);
                        }
                        else if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                        {
                            tempWpLightning.force += w.GetComponent<ShipWeapon>().ForceNoOrder;

                            if (tempWpLightning.range > w.GetComponent<ShipWeapon>().range)
                                tempWpLightning.range = w.GetComponent<ShipWeapon>().range;

                            theSelectionLightning.Add(w);
                        }
                    }

                    //Get the right force
                    tempWpLance.force = tempWpLance.calculateForce(tempWpLance.force);
                    tempWpBattery.force = tempWpBattery.calculateForce(tempWpBattery.force);
                    tempWpBombardment.force = tempWpBombardment.calculateForce(tempWpBombardment.force);
                    tempWpLightning.force = tempWpLightning.calculateForce(tempWpLightning.force);

                    //Signal GameManager wich type of attack it is
                    GameObject w2 = null;
                    List<GameObject> GOList = new List<GameObject>();
                    // Only one type fires, the first with force above zero in the order lance,
                    // battery, bombardment, lightning arc. Example: a lance total of 0 after
                    // calculateForce and a battery total of 3 fire the battery group. For
                    // lightning, both firepower and its maximum are set to the group's force
                    // before the stats are requested.
                    if (tempWpLance.force > 0)
                    {
                        GameManager.singleton.getWeaponStats(target, tempLance);
                        w2 = tempLance;
                        GOList = theSelectionLance;
                    }
                    else if (tempWpBattery.force > 0)
                    {
                        GameManager.singleton.getWeaponStats(target, tempBattery);
                        w2 = tempBattery;
                        GOList = theSelectionBattery;
                    }
                    else if (tempWpBombardment.force > 0)
                    {
                        GameManager.singleton.getWeaponStats(target, tempBombardment);
                        w2 = tempBombardment;
                        GOList = theSelectionBombardment;
                    }
                    else if (tempWpLightning.force > 0)
                    {
                        GameManager.singleton.lightningFirepower = GameManager.singleton.lightningFirepowerMax = tempWpLightning.force;

                        GameManager.singleton.getWeaponStats(target, tempLightning);

                        w2 = tempLightning;
                        GOList = theSelectionLightning;
                    }

                    if (w2)
                    {
                        GameManager.singleton.selectWeapon(w2, GOList);
                        GameManager.singleton.shootOnTarget();
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }


    //*****Move routine*****

    //Warning the distance can be negative, if so, try to move forward with the other movement
    //Ex. If 12 and 2 become 4 and 5. it is due to the fact that retro'ing 2 is impossible
    public virtual void MoveRotateShip(float distance1, float angle1, float distance2, float angle2)
    {
        // Normalises a two-step plan (move, turn, move, turn) and starts MoveRotateShipCoroutine
        // unless one is already running. A negative second distance is taken off the first, and a
        // first distance below zero becomes zero. Example: 8 and -2 become 6 and 0; 3 and -5
        // become 0 and 0. When nothing is left to move and the order is not burn retros, the first
        // step becomes the current unit's MandatorySpeed.
        if (distance2 < 0)
        {
            distance1 += distance2;
            distance2 = 0;
        }

        if (distance1 < 0)
        {
            distance1 = 0;
        }

        if (distance1 + distance2 <= 0 && CurrentOrder != ScriptLocalization.UI.instinctRetros)
        {
            distance1 = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().MandatorySpeed;
        }


        if (moveRoutine == null)
        {
            moveRoutine = StartCoroutine(MoveRotateShipCoroutine(distance1, angle1, distance2, angle2));
        }
    }


    /// <summary>
    /// Runs the plan against GameManager: each move or turn starts AI_MoveShip or
    /// AI_RotateShipCoroutine on GameManager and polls every 0.1 seconds until movementOver is set
    /// or the current unit goes away. Each step first checks that the unit current at the start
    /// still is, so a unit change skips the rest. After each move, an aborted or short move zeroes
    /// every later step. The end tries a boarding, then sets FinishedMoving and clears moveRoutine.
    /// </summary>
    protected virtual IEnumerator MoveRotateShipCoroutine(float distance1, float angle1, float distance2, float angle2)
    {

        // Captured once so later steps can tell whether GameManager moved on to another unit while
        // this coroutine was waiting.
        GameObject savedCurrentShip = GameManager.singleton.currentUnit;

        ///////MOVING///////
        GameManager.singleton.abortMove = false;
        SavedMovementValue = distance1;
        if(distance1 > 0 && savedCurrentShip == GameManager.singleton.currentUnit)
        {
            FinishedMoving = false;
            GameManager.singleton.movementOver = false;
            // Started by string name, so GameManager has to keep a coroutine method named
            // AI_MoveShip that takes the distance; a rename is not caught at compile time.
            GameManager.singleton.StartCoroutine("AI_MoveShip", distance1);

            while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null
                && SavedMovementValue > 0)
            {
                yield return waitZeroOne;
            }
        }

        //If impossible to do this fully or if it did something bug, cancel all movements
        yield return waitZeroOne;
        // After the first move, the rest is cancelled when the move was aborted, the ship is gone,
        // or it has moved less than its ToTurn value this turn. Example: ToTurn 10 and
        // movedThisTurn 8 zero every distance and angle, so no turn follows.
        if (GameManager.singleton.abortMove || savedCurrentShip == null 
            || savedCurrentShip.GetComponent<CurrentState>().movedThisTurn < savedCurrentShip.GetComponent<ShipProfile>().ToTurn)
        {
            distance1 = 0;
            distance2 = 0;
            angle1 = 0;
            angle2 = 0;
        }

        ///////First Rotation///////
        if (Mathf.Abs(angle1) > 0 && savedCurrentShip == GameManager.singleton.currentUnit)
        {
            FinishedMoving = false;
            GameManager.singleton.movementOver = false;
            GameManager.singleton.StartCoroutine("AI_RotateShipCoroutine", angle1);

            while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null)
            {
                yield return waitZeroOne;
            }

        }

        yield return waitZeroOne;
        // Set only now, after the first turn, so the second move's wait loop watches the second
        // distance.
        SavedMovementValue = distance2;

        ///////Second MOVING///////
        if (distance2 > 0 && savedCurrentShip == GameManager.singleton.currentUnit)
        {
            FinishedMoving = false;
            GameManager.singleton.movementOver = false;
            GameManager.singleton.StartCoroutine("AI_MoveShip", distance2);

            while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null
                && SavedMovementValue > 0)
            {
                yield return waitZeroOne;
            }
        }

        //If impossible to do this fully or if it did something bug, cancel all movements
        yield return waitZeroOne;
        // This uses distance1 + distance2 as they stand after any zeroing above. Example: moves of
        // 6 and 4 need movedThisTurn of at least 10 for the second turn to go ahead.
        if (GameManager.singleton.abortMove || savedCurrentShip == null || savedCurrentShip.GetComponent<CurrentState>().movedThisTurn < distance1 + distance2)
        {
            distance1 = 0;
            distance2 = 0;
            angle1 = 0;
            angle2 = 0;
        }

        ///////Second Rotation///////
        if (Mathf.Abs(angle2) > 0 && savedCurrentShip == GameManager.singleton.currentUnit)
        {
            FinishedMoving = false;
            GameManager.singleton.movementOver = false;
            GameManager.singleton.StartCoroutine("AI_RotateShipCoroutine", angle2);

            while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null)
            {
                yield return waitZeroOne;
            }
        }

        yield return waitZeroOne;


        ///////Create Board///////
        if (savedCurrentShip && savedCurrentShip == GameManager.singleton.currentUnit)
        {
            GameManager.singleton.calculateBoards();

            //Show close targets, the function set the boolean to false so we need to recreate this list locally
            List<GameObject> closeTargets = GameManager.singleton.closeTargets;

            //Show targets
            GameManager.singleton.showTargets();

            // Only the first close target is weighed, and a hulk in that slot means no boarding.
            if (closeTargets.Count > 0 && !closeTargets[0].GetComponent<ShipProfile>().isHulk)
            {
                GameObject target = closeTargets[0];
                GameManager.singleton.targettedShip = target;

                //Board depends on the power of the actual ship and the power of the other one
                if (GameManager.singleton.currentUnit.GetComponent<CurrentState>().movedThisTurn >= GameManager.singleton.currentUnit.GetComponent<ShipProfile>().MandatorySpeed)
                {
                    // Boarding is tried only after the ship moved at least MandatorySpeed. A
                    // non-escort ship boards when its current HP is at least the target's current
                    // HP plus its Turret value, and boards an escort target only while
                    // availableTargets is empty. Example: 6 HP against a 4 HP target with Turret 2
                    // qualifies; 5 HP does not.
                    if (savedCurrentShip.GetComponent<ShipProfile>().currentHP >= target.GetComponent<ShipProfile>().currentHP + target.GetComponent<ShipProfile>().Turret
                        && savedCurrentShip.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                    {

                        if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && GameManager.singleton.availableTargets.Count <= 0)
                        {
                            GameManager.singleton.createOneBoarding();
                        }
                        else if (target.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                        {
                            GameManager.singleton.createOneBoarding();
                        }

                    }
                    else if (savedCurrentShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                    {

                        // Every escort ship lands in this branch: a squadron escort boards another
                        // escort, and boards a larger ship only while its squadron still has three
                        // or more ships.
                        if (target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter && savedCurrentShip.GetComponent<ShipProfile>().squadron)
                        {
                            GameManager.singleton.createOneBoarding();
                        }
                        else if (target.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter && savedCurrentShip.GetComponent<ShipProfile>().squadron && savedCurrentShip.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count >= 3)
                        {
                            GameManager.singleton.createOneBoarding();
                        }
                    }
                }

            }
        }

        yield return waitZeroOne;

        // moveRoutine is cleared last, so MoveRotateShip accepts a new plan only after boarding is
        // settled and FinishedMoving is already true.
        FinishedMoving = true;
        moveRoutine = null;
    }


    //*****Shooting methods*****

    protected virtual void shootSubPhase(List<GameObject> targets)
    {
        // Shoots one target from targets. With a destruction objective it prefers the destruction
        // target nearest the current unit when that is in the list, else the first entry, so the
        // list must not be empty there; otherwise it takes the first entry, or null for an empty
        // list, which shoot ignores.
        GameObject tempTarget = null;

        if (this.isDestroyObjective())
        {
            //Shoot the destruction objective if it is a target
            GameObject destObj = this.getObjectiveGameObject(missionObjective.objectiveType.destruction);

            if (targets.Contains(destObj))
                tempTarget = destObj;
            else
                tempTarget = targets[0];
        }
        else
        {
            //Else shoot the first target
            tempTarget = targets.Count > 0 ? targets[0] : null;
        }

        this.shoot(tempTarget);

    }


    //*****Create Array of grouped ships*****

    //Create an array of squads with ships nearby
    protected virtual void SetGroupedEnemyShips(int range = 60)
    {
        // Clusters enemy ships greedily in Player.units order: a ship joins every existing cluster
        // holding any ship closer than range, and starts a new cluster when none does. Clusters
        // are never merged, so the result depends on order and a ship can sit in several. Example
        // with range 60 and ships on a line at 0, 100 and 50: 0 starts cluster 1, 100 starts
        // cluster 2, and 50 joins both; in the order 0, 50, 100 there is a single cluster. Hulks
        // are included.
        GroupedEnemyShips = new List<List<GameObject>>();

        //Get enemy group ships
        try
        {
            foreach (GameObject go in this.Player.units)
            {
                int i = 0;
                bool isLonely = true;

                //Check if the ship is close enough of a group
                foreach (List<GameObject> lGo in GroupedEnemyShips)
                {
                    bool nearby = false;
                    foreach (GameObject tempGo in lGo)
                    {
                        //The the distance is < range, add in the group
                        if (Vector3.Distance(tempGo.transform.position, go.transform.position) < range)
                        {
                            nearby = true;
                        }
                    }

                    if (nearby)
                    {
                        GroupedEnemyShips[i].Add(go);
                        isLonely = false;
                    }

                    i++;
                }


                // This ship is lonely, create a new group and add it
                if (isLonely)
                {
                    GroupedEnemyShips.Add(new List<GameObject>());
                    GroupedEnemyShips[GroupedEnemyShips.Count - 1].Add(go);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    //Create an array of squads with ships nearby
    protected virtual void SetGroupedShips(int range = 60)
    {
        // Same clustering as SetGroupedEnemyShips over GameManager.currentPlayer's units, which
        // are this AI's ships only while the AI is the current player.
        GroupedShips = new List<List<GameObject>>();

        //Get friendly group ships
        try
        {
            foreach (GameObject go in GameManager.singleton.currentPlayer.units)
            {
                int i = 0;
                bool isLonely = true;

                //Check if the ship is close enough of a group
                foreach (List<GameObject> lGo in GroupedShips)
                {
                    bool nearby = false;
                    foreach (GameObject tempGo in lGo)
                    {
                        //The the distance is < range, add in the group
                        if (Vector3.Distance(tempGo.transform.position, go.transform.position) < range)
                        {
                            nearby = true;
                        }
                    }

                    if (nearby)
                    {
                        GroupedShips[i].Add(go);
                        isLonely = false;
                    }

                    i++;
                }


                // This ship is lonely, create a new group and add it
                if (isLonely)
                {
                    GroupedShips.Add(new List<GameObject>());
                    GroupedShips[GroupedShips.Count - 1].Add(go);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }

    //*****Objectives*****

    protected virtual GameObject getClosestZone(List<GameObject> zones, GameObject ship)
    {
        // Nearest zone to ship, or null for a null ship or an empty list; the overload below
        // measures from GameManager.currentUnit instead.
        GameObject closest = null;
        float currentMinDistance = float.MaxValue;

        if (ship == null)
            return null;

        try
        {
            foreach (GameObject go in zones)
            {
                float dist = Vector3.Distance(go.transform.position, ship.transform.position);
                if (dist < currentMinDistance)
                {
                    closest = go;
                    currentMinDistance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return closest;
    }

    protected virtual GameObject getClosestZone(List<GameObject> zones)
    {
        GameObject closest = null;
        float currentMinDistance = float.MaxValue;

        GameObject ship = GameManager.singleton.currentUnit;
        if (ship == null)
            return null;

        try
        {
            foreach (GameObject go in zones)
            {
                float dist = Vector3.Distance(go.transform.position, ship.transform.position);
                if (dist < currentMinDistance)
                {
                    closest = go;
                    currentMinDistance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return closest;
    }

    //Objectives*****
    public virtual bool isMovementObjective()
    {
        // True when a player-2 objective is a movement objective that names the current unit, or a
        // movementAnyCapital objective while the current unit is a ship-tagged capital ship. With
        // no current unit, a movementAnyCapital objective throws and the catch makes the result
        // false.
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if ((obj.objType == missionObjective.objectiveType.movement && obj.objectiveTargets.Contains(GameManager.singleton.currentUnit))
                    || (obj.objType == missionObjective.objectiveType.movementAnyCapital && GameManager.singleton.currentUnit.CompareTag("ship")
                    && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().capitalShip))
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
    /// True for any destruction or destroyCompare objective, and for keepOrDestroy only when its
    /// first target is owned by Player; &amp;&amp; binds tighter than ||, so the ownership test
    /// applies to keepOrDestroy alone. The result does not depend on the current unit.
    /// </summary>
    public virtual bool isDestroyObjective()
    {
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if (obj.objType == missionObjective.objectiveType.destruction
                    || obj.objType == missionObjective.objectiveType.destroyCompare
                    || obj.objType ==  missionObjective.objectiveType.keepOrDestroy && this.hasToDestroyKeepedObj(obj))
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
    /// True for a recuperation objective, or for a keepOrDestroy objective whose target from
    /// getObjectiveGameObject has no owner. A null target from that lookup throws in
    /// hasToCaptureObj, which the catch turns into false.
    /// </summary>
    public virtual bool isRecupObjective()
    {
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if (obj.objType == missionObjective.objectiveType.recuperation ||
                    obj.objType == missionObjective.objectiveType.keepOrDestroy
                    && hasToCaptureObj(this.getObjectiveGameObject(missionObjective.objectiveType.keepOrDestroy)))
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
    /// True as soon as any player-2 objective is of the mastering type.
    /// </summary>
    public virtual bool isMasterObjective()
    {
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if(obj.objType == missionObjective.objectiveType.mastering)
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
    /// Nearest entry of badShips that still exists and is in Player.units; other entries are
    /// skipped, and null comes back when none is left.
    /// </summary>
    public virtual GameObject getClosestDestructionObj(List<GameObject> badShips, GameObject ship)
    {
        if (ship == null)
            return null;
        GameObject ret = null;
        float distance = float.MaxValue;
        try
        {
            foreach (GameObject unit in badShips)
            {
                if (unit == null || !Player.units.Contains(unit))
                    continue;
                float dist = Vector3.Distance(unit.transform.position, ship.transform.position);
                if (dist < distance)
                {
                    ret = unit;
                    distance = dist;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return ret;
    }

    /// <summary>
    /// Nearest zone across every mastering objective, not only the first one; with a null ship the
    /// first zone throws and the catch returns null.
    /// </summary>
    public virtual GameObject getClosestMasteringObj(GameObject ship)
    {
        GameObject ret = null;
        float distance = float.MaxValue;
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if (obj.objType == missionObjective.objectiveType.mastering)
                {
                    foreach (GameObject zone in obj.objectiveZones)
                    {
                        float dist = Vector3.Distance(zone.transform.position, ship.transform.position);
                        if (dist < distance)
                        {
                            ret = zone;
                            distance = dist;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
        return ret;
    }

    /// <summary>
    /// True when the objective's first target has a ShipProfile owned by Player, the side the AI
    /// plays against; only objectiveTargets[0] is examined, and an empty target list throws to the
    /// caller.
    /// </summary>
    public virtual bool hasToDestroyKeepedObj(missionObjective obj)
    {
        if (obj.objectiveTargets[0].GetComponent<ShipProfile>() 
            && obj.objectiveTargets[0].GetComponent<ShipProfile>().owner == Player)
        {
            return true;
        }
        return false;
    }

    //Check if the ship has to be captured
    public virtual bool hasToCaptureObj(GameObject ship)
    {
        // True when ship has a ShipProfile and that profile has no owner.
        if (ship.GetComponent<ShipProfile>() && ship.GetComponent<ShipProfile>().owner == null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first mastering objective itself rather than a GameObject, or null when there is
    /// none.
    /// </summary>
    public virtual missionObjective getMasterObjectiveGameObject()
    {
        try
        {
            foreach(missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if(obj.objType == missionObjective.objectiveType.mastering)
                {
                    return obj;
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
    /// Returns the first objective passing the same test as isDestroyObjective, or null; a null
    /// ship gives null at once.
    /// </summary>
    public virtual missionObjective getDestroyObjectiveGameObject(GameObject ship)
    {
        if (ship == null)
            return null;

        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if (obj.objType == missionObjective.objectiveType.destruction
                    || obj.objType == missionObjective.objectiveType.destroyCompare
                    || obj.objType == missionObjective.objectiveType.keepOrDestroy && this.hasToDestroyKeepedObj(obj))
                {
                    return obj;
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
    /// Returns the first objective that applies to ship as a movement goal: a movement objective
    /// naming it, or a movementAnyCapital objective when ship is a ship-tagged capital ship. The
    /// overload below does the same for the current unit.
    /// </summary>
    public virtual missionObjective getMovementObjectiveGameObject(GameObject ship)
    {

        if (ship == null)
            return null;

        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if ((obj.objType == missionObjective.objectiveType.movement && obj.objectiveTargets.Contains(ship))
                    || (obj.objType == missionObjective.objectiveType.movementAnyCapital && ship.CompareTag("ship")
                    && ship.GetComponent<ShipProfile>().capitalShip) )
                {
                    return obj;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return null;
    }

    public virtual missionObjective getMovementObjectiveGameObject()
    {
        if (GameManager.singleton.currentUnit == null)
            return null;
        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if ((obj.objType == missionObjective.objectiveType.movement && obj.objectiveTargets.Contains(GameManager.singleton.currentUnit))
                    || (obj.objType == missionObjective.objectiveType.movementAnyCapital 
                    && GameManager.singleton.currentUnit.CompareTag("ship")
                    && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().capitalShip))
                {
                    return obj;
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
    /// Looks up a target of the given objective type for ship, or for the current unit when ship is
    /// null. Destruction-type matches give the nearest existing target across all matching
    /// objectives; recuperation, and keepOrDestroy whose target Player does not own, return the
    /// first matching objective's first target at once; movement types give the nearest zone. The
    /// first test reads objType == type &amp;&amp; (type is destruction || objType is
    /// destroyCompare || (type is keepOrDestroy &amp;&amp; owned by Player)).
    /// </summary>
    public virtual GameObject getObjectiveGameObject(missionObjective.objectiveType type, GameObject ship = null)
    {
        GameObject ret = null;
        float dist = float.MaxValue;

        GameObject thatShip = ship ? ship : GameManager.singleton.currentUnit;

        if (thatShip == null)
            return null;

        try
        {
            foreach (missionObjective obj in GameManager.singleton.mission.player2objectives)
            {
                if (obj.objType == type && (type == missionObjective.objectiveType.destruction
                    || obj.objType == missionObjective.objectiveType.destroyCompare 
                    || type == missionObjective.objectiveType.keepOrDestroy 
                    && this.hasToDestroyKeepedObj(obj)))
                {
                    foreach (GameObject targ in obj.objectiveTargets)
                    {
                        if (targ && dist > Vector3.Distance(targ.transform.position, thatShip.transform.position))
                        {
                            ret = targ;
                            dist = Vector3.Distance(targ.transform.position, thatShip.transform.position);
                        }
                    }
                }
                else if (obj.objType == type && (type == missionObjective.objectiveType.recuperation || type == missionObjective.objectiveType.keepOrDestroy))
                {
                    return obj.objectiveTargets[0];
                }
                else if (obj.objType == type && (type == missionObjective.objectiveType.movement || type == missionObjective.objectiveType.movementAnyCapital))
                {
                    foreach (GameObject targ in obj.objectiveZones)
                    {
                        if (targ && dist > Vector3.Distance(targ.transform.position, thatShip.transform.position))
                        {
                            ret = targ;
                            dist = Vector3.Distance(targ.transform.position, thatShip.transform.position);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }

        return ret;
    }

    //*****BracePart
    //For ships with weak orders and brace on
    //This method make AI unbrace if it can deal more damage than the ship. 
    //But it won't unbrace if the ship can't take another blast
    public virtual void CheckBraceForImpact()
    {
        // Outside turn phase 3 it decides whether GameManager.braceShip, when it is an AI unit,
        // braces. An escort squadron braces once the ships left are at most half the original
        // count, a third for necron; the expression reduces to ships.Count <= original / 2 (or /
        // 3). Example: 6 originally and 3 left gives 3 <= 3, so brace; 4 left does not. Other
        // ships brace only when blast markers in contact reach their Shield and current HP is at
        // most HullPoints / 2 + 1 in integer maths, so 8 HullPoints brace at 5 HP or less.
        try
        {
            if (GameManager.singleton.turnPhase != 3)
            {

                if (AI.units != null && AI.units.Count > 0 && GameManager.singleton.braceShip)
                {

                    ShipProfile braceProfile = GameManager.singleton.braceShip.GetComponent<ShipProfile>();
                    if (AI.units.Contains(GameManager.singleton.braceShip))
                    {
                        if (braceProfile.squadron && braceProfile.ShipCategory == ShipProfile.shipCategory.escorter)
                        {
                            //If more than half of the squadron is dead


                            bool unbrace = (braceProfile.squadron.GetComponent<Squadron>().originalNumberOfShips -
                                (braceProfile.squadron.GetComponent<Squadron>().originalNumberOfShips - braceProfile.squadron.GetComponent<Squadron>().ships.Count)) <=
                              (braceProfile.squadron.GetComponent<Squadron>().originalNumberOfShips / (braceProfile.faction == ArmyList.faction.necron ? 3 : 2));
                            if (unbrace)
                            {
                                GameManager.singleton.orderBrace();
                            }
                            else
                            {
                                GameManager.singleton.orderDontBrace();
                            }
                        }
                        else if (braceProfile.Shield - GameManager.singleton.countBlastMarkersInContact(GameManager.singleton.braceShip) <= 0)
                        {
                            if (braceProfile.currentHP <= ((braceProfile.HullPoints / 2) + 1))
                            {
                                GameManager.singleton.orderBrace();
                            }
                            else
                            {
                                GameManager.singleton.orderDontBrace();
                            }
                        }
                        else
                        {
                            GameManager.singleton.orderDontBrace();
                        }
                    }
                }
            }
            else if (GameManager.singleton.turnPhase == 3 && AI.units != null && AI.units.Count > 0 && GameManager.singleton.braceShip != null
                && inBracePhase == false)
            {
                // In phase 3 the ship braces when stats[0] minus stats[1] is at least its current
                // HP, and inBracePhase then keeps this branch from running again. Example: stats 5
                // and 2 against 3 HP brace; against 4 HP the order is not to brace.
                if (AI.units.Contains(GameManager.singleton.braceShip))
                {
                    if (GameManager.singleton.stats[0] - GameManager.singleton.stats[1] >= GameManager.singleton.braceShip.GetComponent<ShipProfile>().currentHP)
                    {
                        inBracePhase = true;
                        GameManager.singleton.orderBrace();
                    }
                    else
                    {
                        GameManager.singleton.orderDontBrace();
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
        }
    }


    /// <summary>
    /// Maps an order enum to the same localized labels ApplyOrder matches; any other value becomes
    /// "No Order", which ApplyOrder matches to nothing beyond reporting success.
    /// </summary>
    protected virtual string orderToString(GameManager.orders order)
    {
        switch (order)
        {
            case GameManager.orders.allAheadFull:
                return ScriptLocalization.UI.instinctAllAhead;
            case GameManager.orders.burnRetros:
                return ScriptLocalization.UI.instinctRetros;
            case GameManager.orders.comeToNewHeading:
                return ScriptLocalization.UI.instinctNewHeading;
            case GameManager.orders.lockOn:
                return ScriptLocalization.UI.instinctLockOn;
            case GameManager.orders.reloadOrdnance:
                return ScriptLocalization.UI.instinctReload;
            default:
                return "No Order";
        }
    }

    /// <summary>
    /// True while some AI unit still has actionTaken false; PhaseTeleport loops on this. An error
    /// such as a unit without CurrentState is logged and gives false.
    /// </summary>
    protected virtual bool hasShipToPlay()
    {
        try
        {
            foreach(GameObject go in AI.units)
            {
                if(!go.GetComponent<CurrentState>().actionTaken)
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
    /// Same test over AI.ordnanceWaves, using each wave's own actionTaken flag.
    /// </summary>
    protected virtual bool hasOrdnanceToPlay()
    {
        try
        {
            foreach (GameObject go in AI.ordnanceWaves)
            {
                if (!go.GetComponent<OrdnanceWave>().actionTaken)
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

}
