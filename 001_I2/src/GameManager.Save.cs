/*
 * Snapshots the running battle into the shared BattleSave.BattleData object and writes it out. It
 * also copies per-player statistics back from that object, and clears ships, squadrons and waves
 * from the scene before a saved battle is rebuilt. saveBattleData turns GameObject references into
 * integer IDs held in dictionaries that live only for one call. Waves are numbered first and ships
 * second, so that ship records, objectives, boardings, reinforcements and cutscenes can refer to
 * either by ID. LoadStats reverses the statistics copy. initSavedBattle destroys the tagged
 * objects, then calls loadBattleData and initPhase(false), and raises endedLoading only once both
 * return.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class GameManager : Photon.MonoBehaviour
{
    #region Session Saving
    /// <summary>
    /// Overwrites the fields of the shared saved-data object in place, so every list is cleared
    /// before it is refilled, and any field not assigned here keeps its earlier value. The order of
    /// the steps matters: objectives, boardings, reinforcements and cutscenes look up shipToInt and
    /// waveToInt, so both maps must be complete first. Ship records look up waveToInt, so waves are
    /// processed before ships. Save is called last, once all fields are filled.
    /// </summary>
    private void saveBattleData()
    {
        ContainedBattleData data = BattleSave.BattleData.savedBattleData;
        data.sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        data.solarDirection = (int)solarDirection;
        data.maxTurns = maxTurns;
        data.turn = turn;
        data.turnPhase = turnPhase;
        // Players are stored as positions in the players list, so the same list order is needed to
        // read them back. List.IndexOf returns -1 when the player is not in the list, for example
        // when the reference is null.
        data.currentPlayerID = players.IndexOf(currentPlayer);
        data.originalTurnPlayerID = players.IndexOf(originalTurnPlayer);
        data.originalP1 = players.IndexOf(originalP1);
        data.originalP2 = players.IndexOf(originalP2);
        data.originalP1Faction = (int)originalP1Faction;
        // Only armyP1's caseBattle is recorded, and the int casts truncate toward zero, so a
        // coordinate of 3.7 is stored as 3 and -2.5 as -2.
        data.battleCase = new int[] { (int)armyP1.caseBattle.x, (int)armyP1.caseBattle.y };
        // Index 0 holds armyP1's point value and index 1 holds armyP2's.
        data.initialArmyValue = new int[] { armyP1.pointValue, armyP2.pointValue };
        // Clearing instead of allocating keeps the same list objects held by the shared data.
        data.players.Clear();
        data.ships.Clear();
        data.ordnanceWaves.Clear();
        // ownerID tracks the player's position because it is incremented once per player in list
        // order. waveID and shipID are separate running counters, each unique among saved entries
        // of its kind. squadronID starts at 1 because 0 means a ship has no squadron.
        int ownerID = 0;
        int shipID = 0;
        Dictionary<GameObject, int> shipToInt = new Dictionary<GameObject, int>();
        int waveID = 0;
        Dictionary<GameObject, int> waveToInt = new Dictionary<GameObject, int>();
        int squadronID = 1;
        Dictionary<GameObject, int> squadronToInt = new Dictionary<GameObject, int>();
        foreach (GCPlayer p in players)
        {
            ContainedBattleData.PlayerData playerData = new ContainedBattleData.PlayerData();
            playerData.prettyName = p.prettyName;
            playerData.human = p.human;
            playerData.color = colorToFloat(p.color);
            playerData.secondus = p.secondus;
            playerData.playerNumberOfShips = p.playerNumberOfShips;
            playerData.score = p.score;
            playerData.successfulObjectives = p.successfulObjectives;
            playerData.orderReroll = p.orderReroll;
            playerData.ordnancePhaseDone = p.ordnancePhaseDone;
            playerData.repairPhaseDone = p.repairPhaseDone;
            data.players.Add(playerData);
            // Wave IDs run across players in order. If player 0 has two waves and player 1 has
            // one, they get IDs 0 and 1, then 2, and reinforcement waves continue from 3.
            foreach (GameObject o in p.ordnanceWaves)
            {
                OrdnanceWave wave = o.GetComponent<OrdnanceWave>();
                ContainedBattleData.OrdnanceWaveData waveData = new ContainedBattleData.OrdnanceWaveData();
                waveData.position = vector3ToFloat(o.transform.position);
                waveData.rotation = vector3ToFloat(o.transform.eulerAngles);
                waveData.waveID = waveID;
                // Dictionary.Add throws ArgumentException on a repeated key, so each wave object
                // may appear only once across all players' lists and waveToReinforcement.
                waveToInt.Add(o, waveID);
                waveID++;
                waveData.ownerID = ownerID;
                waveData.torpedoeWave = wave.torpedoeWave;
                waveData.speed = wave.speed;
                waveData.canTurn = wave.canTurn;
                waveData.hasTurned = wave.hasTurned;
                waveData.existForPlayer1 = wave.existForPlayer1;
                waveData.reinforcement = wave.reinforcement;
                waveData.ordnances = new List<ContainedBattleData.OrdnanceData>();
                // Waves whose name starts with "orbitalMine" are saved with an empty ordnances
                // list, so their contents are not recorded.
                if (!(wave.name.StartsWith("orbitalMine")))
                {
                    foreach (GameObject ordn in wave.ordnances)
                    {
                        OrdnanceProfile ordnProfile = ordn.GetComponent<OrdnanceProfile>();
                        ContainedBattleData.OrdnanceData ordnData = new ContainedBattleData.OrdnanceData();
                        // prefabName names the resource to instantiate again on load. Every
                        // ordnance object therefore needs a SavableAsset component, or reading
                        // prefabName fails.
                        ordnData.resourceName = ordn.GetComponent<SavableAsset>().prefabName;
                        ordnData.resilient = ordnProfile.resilient;
                        ordnData.bombersBoosted = ordnProfile.bombersBoosted;
                        ordnData.saved = ordnProfile.saved;
                        waveData.ordnances.Add(ordnData);
                    }
                }
                data.ordnanceWaves.Add(waveData);
            }
            ownerID++;
        }
        // Waves waiting as reinforcements are not in any player's list. They continue the same
        // waveID counter, so their IDs follow all player waves.
        foreach (GameObject o in waveToReinforcement)
        {
            OrdnanceWave wave = o.GetComponent<OrdnanceWave>();
            ContainedBattleData.OrdnanceWaveData waveData = new ContainedBattleData.OrdnanceWaveData();
            waveData.position = vector3ToFloat(o.transform.position);
            waveData.rotation = vector3ToFloat(o.transform.eulerAngles);
            waveData.waveID = waveID;
            waveToInt.Add(o, waveID);
            waveID++;
            // The same value 666 is used as ownerID for every wave or ship that comes from one of
            // the separate lists, not from a player.
            waveData.ownerID = 666;
            waveData.torpedoeWave = wave.torpedoeWave;
            waveData.speed = wave.speed;
            waveData.canTurn = wave.canTurn;
            waveData.hasTurned = wave.hasTurned;
            waveData.existForPlayer1 = wave.existForPlayer1;
            waveData.reinforcement = wave.reinforcement;
            waveData.ordnances = new List<ContainedBattleData.OrdnanceData>();
            if (!(wave.name.StartsWith("orbitalMine")))
            {
                foreach (GameObject ordn in wave.ordnances)
                {
                    OrdnanceProfile ordnProfile = ordn.GetComponent<OrdnanceProfile>();
                    ContainedBattleData.OrdnanceData ordnData = new ContainedBattleData.OrdnanceData();
                    ordnData.resourceName = ordn.GetComponent<SavableAsset>().prefabName;
                    ordnData.resilient = ordnProfile.resilient;
                    ordnData.bombersBoosted = ordnProfile.bombersBoosted;
                    ordnData.saved = ordnProfile.saved;
                    waveData.ordnances.Add(ordnData);
                }
            }
            data.ordnanceWaves.Add(waveData);
        }

        // Reset so that ships get the same player-position owner numbering as waves did.
        ownerID = 0;
        foreach (GCPlayer p in players)
        {
            foreach (GameObject o in p.units)
            {
                ShipProfile ship = o.GetComponent<ShipProfile>();
                CurrentState state = o.GetComponent<CurrentState>();
                ContainedBattleData.ShipData shipData = new ContainedBattleData.ShipData();
                shipData.resourceName = o.GetComponent<SavableAsset>().prefabName;
                shipData.position = vector3ToFloat(o.transform.position);
                shipData.rotation = vector3ToFloat(o.transform.eulerAngles);
                shipData.shipID = shipID;
                shipToInt.Add(o, shipID);
                shipID++;
                shipData.ownerID = ownerID;
                shipData.baseLD = ship.baseLeadership;
                shipData.startDown = ship.startDown;
                shipData.existForPlayer1 = ship.preExistForPlayer1;
                shipData.reinforcement = ship.reinforcement;
                shipData.currentOrder = (int)ship.currentOrder;
                shipData.removeBraced = ship.removeBraced;
                shipData.currentHP = ship.currentHP;
                shipData.shipName = ship.shipName;
                shipData.hasToReload = ship.hasToReload;
                // The torpedo and craft reload checks are only queried when the ship still has to
                // reload; otherwise both flags are stored as false.
                if (ship.hasToReload)
                {
                    shipData.torpReload = hasTorpToReload(o);
                    shipData.craftReload = hasCraftToReload(o);
                }
                else
                {
                    shipData.torpReload = false;
                    shipData.craftReload = false;
                }
                // Enum lists are stored as their integer values, so reading them back requires the
                // same enum ordering.
                int[] ia = new int[ship.criticalDamages.Count];
                for (int i = 0; i < ship.criticalDamages.Count; i++)
                {
                    ia[i] = (int)ship.criticalDamages[i];
                }
                shipData.criticalDamages = ia;
                int[] ib = new int[ship.boostCards.Count];
                for (int i = 0; i < ship.boostCards.Count; i++)
                {
                    ib[i] = (int)ship.boostCards[i];
                }
                shipData.boostCards = ib;
                // Squadrons are numbered when first met, and the numbering is shared by all three
                // ship loops. Example: ships with squadrons X, none, X, Y get 1, 0, 1, 2.
                if (ship.squadron == null)
                {
                    shipData.squadron = 0;
                }
                else if (squadronToInt.ContainsKey(ship.squadron))
                {
                    shipData.squadron = squadronToInt[ship.squadron];
                }
                else
                {
                    squadronToInt.Add(ship.squadron, squadronID);
                    shipData.squadron = squadronID;
                    squadronID++;
                }
                shipData.numberOfShipsKilled = ship.numberOfShipsKilled;
                shipData.category = (int)ship.ShipCategory;
                shipData.movedThisTurn = state.movedThisTurn;
                shipData.turretShooted = state.turretShooted;
                shipData.instinctiveBehaviourBypassed = state.instinctiveBehaviourBypassed;
                shipData.ordnanceEncountered = new List<int>();
                // Only waves saved in this call are recorded. Destroyed objects compare equal to
                // null under Unity's overloaded operator and are skipped, as are objects missing
                // from waveToInt.
                foreach (GameObject g in state.ordnanceAlreadyEncountered)
                {
                    if (g != null)
                    {
                        if (waveToInt.ContainsKey(g))
                        {
                            shipData.ordnanceEncountered.Add(waveToInt[g]);
                        }
                    }
                }
                data.ships.Add(shipData);
            }
            ownerID++;
        }
        // Reinforcement ships continue the shipID counter after all player ships, and like player
        // ships they must not repeat a key already in shipToInt.
        foreach (GameObject o in shipsToReinforcement)
        {
            ShipProfile ship = o.GetComponent<ShipProfile>();
            CurrentState state = o.GetComponent<CurrentState>();
            ContainedBattleData.ShipData shipData = new ContainedBattleData.ShipData();
            shipData.resourceName = o.GetComponent<SavableAsset>().prefabName;
            shipData.position = vector3ToFloat(o.transform.position);
            shipData.rotation = vector3ToFloat(o.transform.eulerAngles);
            shipData.shipID = shipID;
            shipToInt.Add(o, shipID);
            shipID++;

            shipData.ownerID = 666;

            shipData.baseLD = ship.baseLeadership;
            shipData.startDown = ship.startDown;
            shipData.existForPlayer1 = ship.preExistForPlayer1;
            shipData.reinforcement = ship.reinforcement;
            shipData.currentOrder = (int)ship.currentOrder;
            shipData.removeBraced = ship.removeBraced;
            shipData.currentHP = ship.currentHP;
            shipData.shipName = ship.shipName;
            shipData.hasToReload = ship.hasToReload;
            if (ship.hasToReload)
            {
                shipData.torpReload = hasTorpToReload(o);
                shipData.craftReload = hasCraftToReload(o);
            }
            else
            {
                shipData.torpReload = false;
                shipData.craftReload = false;
            }
            int[] ia = new int[ship.criticalDamages.Count];
            for (int i = 0; i < ship.criticalDamages.Count; i++)
            {
                ia[i] = (int)ship.criticalDamages[i];
            }
            shipData.criticalDamages = ia;
            int[] ib = new int[ship.boostCards.Count];
            for (int i = 0; i < ship.boostCards.Count; i++)
            {
                ib[i] = (int)ship.boostCards[i];
            }
            shipData.boostCards = ib;
            if (ship.squadron == null)
            {
                shipData.squadron = 0;
            }
            else if (squadronToInt.ContainsKey(ship.squadron))
            {
                shipData.squadron = squadronToInt[ship.squadron];
            }
            else
            {
                squadronToInt.Add(ship.squadron, squadronID);
                shipData.squadron = squadronID;
                squadronID++;
            }
            shipData.numberOfShipsKilled = ship.numberOfShipsKilled;
            shipData.category = (int)ship.ShipCategory;
            shipData.movedThisTurn = state.movedThisTurn;
            shipData.turretShooted = state.turretShooted;
            shipData.instinctiveBehaviourBypassed = state.instinctiveBehaviourBypassed;
            shipData.ordnanceEncountered = new List<int>();
            foreach (GameObject g in state.ordnanceAlreadyEncountered)
            {
                if (g != null)
                {
                    if (waveToInt.ContainsKey(g))
                    {
                        shipData.ordnanceEncountered.Add(waveToInt[g]);
                    }
                }
            }
            data.ships.Add(shipData);
        }
        // Ships in shipsToNoOne are saved like reinforcement ships, with ownerID 666 and IDs
        // following the reinforcement ships.
        foreach (GameObject o in shipsToNoOne)
        {
            ShipProfile ship = o.GetComponent<ShipProfile>();
            CurrentState state = o.GetComponent<CurrentState>();
            ContainedBattleData.ShipData shipData = new ContainedBattleData.ShipData();
            shipData.resourceName = o.GetComponent<SavableAsset>().prefabName;
            shipData.position = vector3ToFloat(o.transform.position);
            shipData.rotation = vector3ToFloat(o.transform.eulerAngles);
            shipData.shipID = shipID;
            shipToInt.Add(o, shipID);
            shipID++;

            shipData.ownerID = 666;

            shipData.baseLD = ship.baseLeadership;
            shipData.startDown = ship.startDown;
            shipData.existForPlayer1 = ship.preExistForPlayer1;
            shipData.reinforcement = ship.reinforcement;
            shipData.currentOrder = (int)ship.currentOrder;
            shipData.removeBraced = ship.removeBraced;
            shipData.currentHP = ship.currentHP;
            shipData.shipName = ship.shipName;
            shipData.hasToReload = ship.hasToReload;
            if (ship.hasToReload)
            {
                shipData.torpReload = hasTorpToReload(o);
                shipData.craftReload = hasCraftToReload(o);
            }
            else
            {
                shipData.torpReload = false;
                shipData.craftReload = false;
            }
            int[] ia = new int[ship.criticalDamages.Count];
            for (int i = 0; i < ship.criticalDamages.Count; i++)
            {
                ia[i] = (int)ship.criticalDamages[i];
            }
            shipData.criticalDamages = ia;
            int[] ib = new int[ship.boostCards.Count];
            for (int i = 0; i < ship.boostCards.Count; i++)
            {
                ib[i] = (int)ship.boostCards[i];
            }
            shipData.boostCards = ib;
            if (ship.squadron == null)
            {
                shipData.squadron = 0;
            }
            else if (squadronToInt.ContainsKey(ship.squadron))
            {
                shipData.squadron = squadronToInt[ship.squadron];
            }
            else
            {
                squadronToInt.Add(ship.squadron, squadronID);
                shipData.squadron = squadronID;
                squadronID++;
            }
            shipData.numberOfShipsKilled = ship.numberOfShipsKilled;
            shipData.category = (int)ship.ShipCategory;
            shipData.movedThisTurn = state.movedThisTurn;
            shipData.turretShooted = state.turretShooted;
            shipData.instinctiveBehaviourBypassed = state.instinctiveBehaviourBypassed;
            shipData.ordnanceEncountered = new List<int>();
            foreach (GameObject g in state.ordnanceAlreadyEncountered)
            {
                if (g != null)
                {
                    if (waveToInt.ContainsKey(g))
                    {
                        shipData.ordnanceEncountered.Add(waveToInt[g]);
                    }
                }
            }
            data.ships.Add(shipData);
        }

        data.decorums.Clear();
        // Scenery is saved in every mode except campaign and challenge. In those two modes it is
        // still saved when the active scene is "battle".
        if (((mode.gameModeVar != gameMode.EGameMode.campaign) && (mode.gameModeVar != gameMode.EGameMode.challenge)) || (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "battle"))
        {
            // FindGameObjectsWithTag returns only active objects. Each celestial found needs a
            // SavableAsset for its prefab name.
            GameObject[] celestials = GameObject.FindGameObjectsWithTag("celestial");
            foreach (GameObject o in celestials)
            {
                ContainedBattleData.DecorumData decData = new ContainedBattleData.DecorumData();
                decData.resourceName = o.GetComponent<SavableAsset>().prefabName;
                decData.position = vector3ToFloat(o.transform.position);
                decData.rotation = vector3ToFloat(o.transform.eulerAngles);
                data.decorums.Add(decData);
            }
        }
        // Blast markers are saved in every mode. They use a fixed resource name instead of a
        // SavableAsset prefab name.
        GameObject[] blastMarkers = GameObject.FindGameObjectsWithTag("blast");
        foreach (GameObject o in blastMarkers)
        {
            ContainedBattleData.DecorumData decData = new ContainedBattleData.DecorumData();
            decData.resourceName = "blast_marker";
            decData.position = vector3ToFloat(o.transform.position);
            decData.rotation = vector3ToFloat(o.transform.eulerAngles);
            data.decorums.Add(decData);
        }
        data.missionObjs.Clear();
        // Each target becomes a ship ID if it is in shipToInt, otherwise a wave ID if it is in
        // waveToInt; any other target is dropped, so the targets list can be shorter than
        // objectiveTargets. targettingOrdnance is overwritten on each match, so it records the
        // kind of the last target found, and it keeps its default when nothing matches.
        foreach (missionObjective o in mission.GetComponent<gameMission>().player1objectives)
        {
            ContainedBattleData.MissionObjData missData = new ContainedBattleData.MissionObjData();
            // Gives -1 if the objective's player is not in the players list.
            missData.playerID = players.IndexOf(o.player);
            missData.successful = o.succeeded;
            missData.targetCount = o.targetCount;
            missData.targets = new List<int>();
            for (int i = 0; i < o.objectiveTargets.Count; i++)
            {
                if (o.objectiveTargets[i] != null)
                {
                    if (shipToInt.ContainsKey(o.objectiveTargets[i]))
                    {
                        missData.targets.Add(shipToInt[o.objectiveTargets[i]]);
                        missData.targettingOrdnance = false;
                    }
                    else if (waveToInt.ContainsKey(o.objectiveTargets[i]))
                    {
                        missData.targets.Add(waveToInt[o.objectiveTargets[i]]);
                        missData.targettingOrdnance = true;
                    }
                }
            }
            data.missionObjs.Add(missData);
        }
        // Both players' objectives go into the single missionObjs list, player 1's first. playerID
        // is what separates them.
        foreach (missionObjective o in mission.GetComponent<gameMission>().player2objectives)
        {
            ContainedBattleData.MissionObjData missData = new ContainedBattleData.MissionObjData();
            missData.playerID = players.IndexOf(o.player);
            missData.successful = o.succeeded;
            missData.targetCount = o.targetCount;
            missData.targets = new List<int>();
            for (int i = 0; i < o.objectiveTargets.Count; i++)
            {
                if (o.objectiveTargets[i] != null)
                {
                    if (shipToInt.ContainsKey(o.objectiveTargets[i]))
                    {
                        missData.targets.Add(shipToInt[o.objectiveTargets[i]]);
                        missData.targettingOrdnance = false;
                    }
                    else if (waveToInt.ContainsKey(o.objectiveTargets[i]))
                    {
                        missData.targets.Add(waveToInt[o.objectiveTargets[i]]);
                        missData.targettingOrdnance = true;
                    }
                }
            }
            data.missionObjs.Add(missData);
        }
        data.boardings.Clear();
        foreach (GameObject o in boardings)
        {
            ContainedBattleData.BoardingData boardingData = new ContainedBattleData.BoardingData();
            boarding b = o.GetComponent<boarding>();
            // A boarding is kept only when both ships were saved above; otherwise it is dropped
            // without notice.
            if (shipToInt.ContainsKey(b.ship1) && shipToInt.ContainsKey(b.ship2))
            {
                boardingData.ship1 = shipToInt[b.ship1];
                boardingData.ship2 = shipToInt[b.ship2];
                data.boardings.Add(boardingData);
            }
        }

        data.reinforcements.Clear();
        // FindObjectsOfType returns only active loaded objects. Entries are mapped to IDs with the
        // same ship-first rule as objectives, and the ordnance flag is likewise overwritten per
        // match. A component whose entries all fail to resolve is still saved, with an empty list.
        renforts[] reinforcements = GameObject.FindObjectsOfType<renforts>();
        foreach (renforts r in reinforcements)
        {
            ContainedBattleData.ReinforcementData reinforcementData = new ContainedBattleData.ReinforcementData();
            reinforcementData.shipsRenforts = new List<int>();
            for (int i = 0; i < r.shipsRenforts.Count; i++)
            {
                if (r.shipsRenforts[i] != null)
                {
                    if (shipToInt.ContainsKey(r.shipsRenforts[i]))
                    {
                        reinforcementData.shipsRenforts.Add(shipToInt[r.shipsRenforts[i]]);
                        reinforcementData.ordnance = false;
                    }
                    else if (waveToInt.ContainsKey(r.shipsRenforts[i]))
                    {
                        reinforcementData.shipsRenforts.Add(waveToInt[r.shipsRenforts[i]]);
                        reinforcementData.ordnance = true;
                    }
                }
            }
            data.reinforcements.Add(reinforcementData);
        }

        data.cutscenes.Clear();
        // Only pointing, highlight and zoom passes add an entry, so each saved entry lines up with
        // those passes in order. A target with a ShipProfile is treated as a ship even if it also
        // has an OrdnanceWave. It must have been saved above, because the dictionary indexer
        // throws KeyNotFoundException on a missing key, and the same holds for wave targets.
        Dialogue[] cutscenes = UnityEngine.GameObject.FindObjectsOfType<Dialogue>();
        foreach (Dialogue d in cutscenes)
        {
            ContainedBattleData.CutsceneData cutsceneData = new ContainedBattleData.CutsceneData();
            // The dialogue is identified in the save only by its GameObject name.
            cutsceneData.name = d.name;
            cutsceneData.ordnance = new List<bool>();
            cutsceneData.mapIndex = new List<int> ();
            foreach (Dialogue.dialoguePass dp in d.dialoguePasses)
            {
                if (dp.passType == Dialogue.IDialoguePassType.pointage || dp.passType == Dialogue.IDialoguePassType.surbrillance || dp.passType == Dialogue.IDialoguePassType.zoom)
                {
                    if ((dp.target != null)&&(dp.target.GetComponent<ShipProfile>() != null))
                    {
                        cutsceneData.ordnance.Add(false);
                        cutsceneData.mapIndex.Add(shipToInt[dp.target]);
                    }
                    else if ((dp.target != null) && (dp.target.GetComponent<OrdnanceWave>() != null))
                    {
                        cutsceneData.ordnance.Add(true);
                        cutsceneData.mapIndex.Add(waveToInt[dp.target]);
                    }
                    else
                    {
                        // A missing target, or one with neither component, still adds an entry,
                        // marked 6666 with the ordnance flag false, so the list stays aligned with
                        // the passes.
                        cutsceneData.ordnance.Add(false);
                        cutsceneData.mapIndex.Add(6666);
                    }
                }
            }
            data.cutscenes.Add(cutsceneData);
        }

        // Copies live statistics into the saved copy for exactly two players and four dice entries
        // each. Both sides' arrays must be at least that large.
        StatsBattleData stats = BattleSave.BattleData.savedBattleStats;
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                stats.playersData[i].diceSuccesses[j] = statsData.playersData[i].diceSuccesses[j];
                stats.playersData[i].diceThrown[j] = statsData.playersData[i].diceThrown[j];
            }
            stats.playersData[i].numberOfOrders = statsData.playersData[i].numberOfOrders;
            stats.playersData[i].numberOfOrdersPassed = statsData.playersData[i].numberOfOrdersPassed;
            stats.playersData[i].numberOfShipDestroyed = statsData.playersData[i].numberOfShipDestroyed;
            stats.playersData[i].numberOfTorpedoesLaunched = statsData.playersData[i].numberOfTorpedoesLaunched;
            stats.playersData[i].numberOfTorpedoesTouched = statsData.playersData[i].numberOfTorpedoesTouched;
        }

        // The only point where the data is written out, after every field has been filled.
        BattleSave.BattleData.Save(mode.gameModeVar, nextLevelName.campaign);
    }

    /// <summary>
    /// The inverse of the statistics copy in saveBattleData. A fresh StatsBattleData replaces the
    /// live one, and the loop assumes its constructor allocates two player entries with four-entry
    /// dice arrays.
    /// </summary>
    private void LoadStats()
    {
        statsData = new StatsBattleData();

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                statsData.playersData[i].diceSuccesses[j] = BattleSave.BattleData.savedBattleStats.playersData[i].diceSuccesses[j];
                statsData.playersData[i].diceThrown[j] = BattleSave.BattleData.savedBattleStats.playersData[i].diceThrown[j];
            }
            statsData.playersData[i].numberOfOrders = BattleSave.BattleData.savedBattleStats.playersData[i].numberOfOrders;
            statsData.playersData[i].numberOfOrdersPassed = BattleSave.BattleData.savedBattleStats.playersData[i].numberOfOrdersPassed;
            statsData.playersData[i].numberOfShipDestroyed = BattleSave.BattleData.savedBattleStats.playersData[i].numberOfShipDestroyed;
            statsData.playersData[i].numberOfTorpedoesLaunched = BattleSave.BattleData.savedBattleStats.playersData[i].numberOfTorpedoesLaunched;
            statsData.playersData[i].numberOfTorpedoesTouched = BattleSave.BattleData.savedBattleStats.playersData[i].numberOfTorpedoesTouched;
        }
    }

    /// <summary>
    /// endedLoading stays false while the scene is rebuilt. If loadBattleData or initPhase throws,
    /// it is never set back to true.
    /// </summary>
    private void initSavedBattle()
    {
        endedLoading = false;
        // Transform.Find returns null when no child has that name, and the SetActive call would
        // then fail.
        uiManager.transform.Find("deploymentState").gameObject.SetActive(false);
        List<GameObject> ships = new List<GameObject>();
        // Results are copied into lists before destroying. Unity's Destroy is deferred until after
        // the current frame's update, so these objects still exist, with their tags, while
        // loadBattleData runs in this same call.
        ships.AddRange(GameObject.FindGameObjectsWithTag("ship"));
        for (int i = 0; i < ships.Count; i++)
        {
            Destroy(ships[i]);
        }
        List<GameObject> squads = new List<GameObject>();
        squads.AddRange(GameObject.FindGameObjectsWithTag("squadron"));
        for (int i = 0; i < squads.Count; i++)
        {
            Destroy(squads[i]);
        }
        List<GameObject> waves = new List<GameObject>();
        waves.AddRange(GameObject.FindGameObjectsWithTag("ordnanceWave"));
        for (int i = 0; i < waves.Count; i++)
        {
            Destroy(waves[i]);
        }
        // Runs after the old objects are marked for destruction, and before initPhase(false) so
        // that phase setup sees the restored battle.
        loadBattleData();
        initPhase(false);
        endedLoading = true;
    }
    #endregion
}
