/*
 * Converts the deployment under this object to and from an ArmyDep record. saveArmyDep sorts the
 * children into ordnance waves and ships and gives each a numeric ID, with waves and ships counted
 * separately from 0. It records their transforms and flags, then stores the references held by
 * mission objectives, reinforcement groups, events and dialogue passes as those IDs plus a flag
 * telling whether the ID names a wave or a ship. loadArmyDep goes the other way: it spawns waves
 * and ships first, filling ID-to-object tables, and only then resolves the stored references
 * against objects found by name in the current scene. Positions and rotations travel as
 * three-float arrays through vector3ToFloat and floatToVector3.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ArmyDepGen : MonoBehaviour
{
    /// <summary>
    /// For Game Editor
    /// </summary>
    /// <remarks>
    /// If InEditor is true, instantiate = Resources.Load + Object.Instantiate
    /// Else instantiate = PhotonNetwork.Instantiate
    /// </remarks>
    public static bool InEditor = false;
    public string Name;

    public ArmyDepGen()
    {
    }

    /// <summary>
    /// Builds an ArmyDep from the current scene. It scans only this object's direct children for
    /// waves and ships, but it takes missions, reinforcements, events and dialogues from the whole
    /// scene. Any reference to an object that is not one of those children is dropped.
    /// </summary>
    public void saveArmyDep()
    {
        ArmyDep thisDep = new ArmyDep();
        // Ship and wave IDs are separate counters that both start at 0, so the same number can
        // name a ship and a wave. Every stored reference therefore carries a targetOrdnance flag
        // to tell them apart.
        int shipID = 0;
        Dictionary<GameObject, int> shipsRef = new Dictionary<GameObject, int>();
        int ordnanceID = 0;
        Dictionary<GameObject, int> ordnancesRef = new Dictionary<GameObject, int>();
        // Starts at 1 because squadron 0 means "no squadron", both here and in loadArmyDep.
        int squadID = 1;
        Dictionary<GameObject, int> squadsRef = new Dictionary<GameObject, int>();
        List<GameObject> ships = new List<GameObject>();
        List<GameObject> waves = new List<GameObject>();
        // Children are sorted by component in child order. For example, children [ShipA, WaveX,
        // ShipB] give WaveX wave ID 0, ShipA ship ID 0 and ShipB ship ID 1. A child with both
        // components counts only as a ship, and a child with neither is ignored.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject temp = transform.GetChild(i).gameObject;
            if (temp.GetComponent<ShipProfile>())
            {
                ships.Add(temp);
            }
            else if (temp.GetComponent<OrdnanceWave>())
            {
                waves.Add(temp);
            }
        }//for i

        foreach (GameObject thisWave in waves)
        {
            OrdnanceWave thisOrdnanceWave = thisWave.GetComponent<OrdnanceWave>();
            ArmyDep.WaveData tempWave = new ArmyDep.WaveData();

            tempWave.position = vector3ToFloat(thisWave.transform.position);
            tempWave.rotation = vector3ToFloat(thisWave.transform.eulerAngles);
            tempWave.waveID = ordnanceID;
            // The object-to-ID tables filled here and for ships are what every later section uses
            // to turn scene references into numbers.
            ordnancesRef.Add(thisWave, ordnanceID);
            ordnanceID++;

            tempWave.torpedoeWave = thisOrdnanceWave.torpedoeWave;
            tempWave.existForPlayer1 = thisOrdnanceWave.existForPlayer1;
            tempWave.reinforcement = thisOrdnanceWave.reinforcement;

            // The ordnances are stored as prefab names, not objects; loadArmyDep instantiates one
            // object per name.
            tempWave.ordnances.Clear();

            //on ne sauvegarde pas les mines placées sur la carte, c'est le joueur qui les place dans sa liste d'armées
            if (!thisOrdnanceWave.name.StartsWith("orbitalMine"))
            {
                foreach (GameObject thisOrd in thisOrdnanceWave.ordnances)
                {
                    tempWave.ordnances.Add(thisOrd.GetComponent<SavableAsset>().prefabName);
                }//foreach wave.ordnances
            }

            // An orbital mine wave is still recorded, but with an empty ordnance list, so
            // loadArmyDep skips it. Its ID is then never mapped, and references to it are not
            // restored.
            thisDep.waves.Add(tempWave);
        }//foreach waves

        foreach (GameObject thisShip in ships)
        {
            ShipProfile thisProfile = thisShip.GetComponent<ShipProfile>();
            CurrentState thisCurrentState = thisShip.GetComponent<CurrentState>();

            ArmyDep.ShipData tempShip = new ArmyDep.ShipData();

            // This prefab name is passed straight to Resources.Load or PhotonNetwork.Instantiate
            // on load, so it must name a loadable prefab.
            tempShip.resourceName = thisShip.GetComponent<SavableAsset>().prefabName;

            tempShip.shipName = thisProfile.shipName;
            tempShip.position = vector3ToFloat(thisShip.transform.position);
            tempShip.rotation = vector3ToFloat(thisShip.transform.eulerAngles);
            tempShip.shipID = shipID;
            shipsRef.Add(thisShip, shipID);
            shipID++;

            tempShip.needDeployment = thisProfile.needsDeployment;
            tempShip.startDown = thisProfile.startDown;
            tempShip.existForPlayer1 = thisProfile.preExistForPlayer1;
            tempShip.reinforcement = thisProfile.reinforcement;

            // Squadron objects are renumbered 1, 2, 3… in the order their first ship is met. For
            // example, ships whose squadrons are [none, S, S, T] get [0, 1, 1, 2].
            if (thisProfile.squadron == null)
            {
                tempShip.squadron = 0;
            }
            else
            {
                if (squadsRef.ContainsKey(thisProfile.squadron))
                {
                    tempShip.squadron = (int)squadsRef[thisProfile.squadron];
                }
                else
                {
                    squadsRef.Add(thisProfile.squadron, squadID);
                    tempShip.squadron = squadID;
                    squadID++;
                }
            }

            thisDep.ships.Add(tempShip);
        }//foreach ship

        // The mission objects are looked up by name, so saving runs the same whether or not a
        // mission is present; without one, the mission list is left alone.
        GameObject gameMissionGo = GameObject.Find("mission");
        if (gameMissionGo != null)
        {
            thisDep.missions.Clear();

            // Player one's and player two's objectives go into the same missions list. The loader
            // tells them apart only by the objective object's name.
            foreach (missionObjective thisMission in gameMissionGo.GetComponent<gameMission>().player1objectives)
            {
                ArmyDep.MissionData tempMission = new ArmyDep.MissionData();

                tempMission.targetsID = new List<int>();

                // Each target is resolved through the ship table first and then the wave table.
                // Null or unmapped targets are skipped. The single targetOrdnance flag is
                // overwritten per match, and the loader resolves every ID of the mission against
                // the table it selects.
                for (int j = 0; j < thisMission.objectiveTargets.Count; j++)
                {
                    if (thisMission.objectiveTargets[j] != null)
                    {
                        if (shipsRef.ContainsKey(thisMission.objectiveTargets[j]))
                        {
                            tempMission.targetsID.Add(shipsRef[(thisMission.objectiveTargets[j])]);
                            tempMission.targetOrdnance = false;
                        }
                        else if (ordnancesRef.ContainsKey(thisMission.objectiveTargets[j]))
                        {
                            tempMission.targetsID.Add(ordnancesRef[(thisMission.objectiveTargets[j])]);
                            tempMission.targetOrdnance = true;
                        }
                    }//null
                }//foreach target

                // An objective with no resolvable target is not saved. The stored name is what
                // loadArmyDep passes to GameObject.Find, which returns the first object of that
                // name.
                if (tempMission.targetsID.Count > 0)
                {
                    tempMission.missionName = thisMission.gameObject.name;
                    thisDep.missions.Add(tempMission);
                }
            }//foreach missions

            // Same conversion as above, for player two's objectives.
            foreach (missionObjective thisMission in gameMissionGo.GetComponent<gameMission>().player2objectives)
            {
                ArmyDep.MissionData tempMission = new ArmyDep.MissionData();

                tempMission.targetsID = new List<int>();

                for (int j = 0; j < thisMission.objectiveTargets.Count; j++)
                {
                    if (thisMission.objectiveTargets[j] != null)
                    {
                        if (shipsRef.ContainsKey(thisMission.objectiveTargets[j]))
                        {
                            tempMission.targetsID.Add(shipsRef[(thisMission.objectiveTargets[j])]);
                            tempMission.targetOrdnance = false;
                        }
                        else if (ordnancesRef.ContainsKey(thisMission.objectiveTargets[j]))
                        {
                            tempMission.targetsID.Add(ordnancesRef[(thisMission.objectiveTargets[j])]);
                            tempMission.targetOrdnance = true;
                        }
                    }//null
                }//foreach target

                if (tempMission.targetsID.Count > 0)
                {
                    tempMission.missionName = thisMission.gameObject.name;
                    thisDep.missions.Add(tempMission);
                }
            }//foreach missions
        }//if gameMission

        //on tenteg de trouver des renforts pour les sauvegarder
        renforts[] listRenforts = FindObjectsOfType<renforts>();
        // Unlike waves and ships, reinforcement groups are found anywhere in the scene, not just
        // under this object.
        if (listRenforts.Length > 0)
        {
            thisDep.renforts.Clear();

            foreach (renforts thisRenfort in listRenforts)
            {
                ArmyDep.RenfortData tempRenfort = new ArmyDep.RenfortData();

                tempRenfort.targetsID = new List<int>();

                for (int j = 0; j < thisRenfort.shipsRenforts.Count; j++)
                {
                    if (thisRenfort.shipsRenforts[j] != null)
                    {
                        if (shipsRef.ContainsKey(thisRenfort.shipsRenforts[j]))
                        {
                            tempRenfort.targetsID.Add(shipsRef[(thisRenfort.shipsRenforts[j])]);
                            tempRenfort.targetOrdnance = false;
                        }
                        else if (ordnancesRef.ContainsKey(thisRenfort.shipsRenforts[j]))
                        {
                            tempRenfort.targetsID.Add(ordnancesRef[(thisRenfort.shipsRenforts[j])]);
                            tempRenfort.targetOrdnance = true;
                        }
                    }//null
                }//foreach target

                // A group with no mapped target is not saved at all. A saved group keeps its
                // object name for lookup on load, along with its forTyranid setting.
                if (tempRenfort.targetsID.Count > 0)
                {
                    tempRenfort.renfortName = thisRenfort.gameObject.name;
                    tempRenfort.forTyranid = thisRenfort.forTyranid;
                    thisDep.renforts.Add(tempRenfort);
                }
            }//foreach renfort
        }//if renforts

        //on sauvegarde les eventsmanager du jeu
        GameObject eventsMangerGO = GameObject.Find("EventsManager");
        // Only the event's single target is stored; everything else about the event stays in the
        // scene's EventsManager.
        if (eventsMangerGO != null)
        {
            thisDep.events.Clear();
            foreach (EventsManager.BFGEvent BFGEvent in eventsMangerGO.GetComponent<EventsManager>().BFGEvents)
            {
                ArmyDep.EventData tempEvent = new ArmyDep.EventData();
                // -1 marks "no mapped target". Events that keep it are not saved.
                tempEvent.targetID = -1;

                if (BFGEvent.targetObject != null)
                {
                    if (shipsRef.ContainsKey(BFGEvent.targetObject))
                    {
                        tempEvent.targetID = shipsRef[(BFGEvent.targetObject)];
                        tempEvent.targetOrdnance = false;
                    }
                    else if (ordnancesRef.ContainsKey(BFGEvent.targetObject))
                    {
                        tempEvent.targetID = ordnancesRef[(BFGEvent.targetObject)];
                        tempEvent.targetOrdnance = true;
                    }
                }

                if (tempEvent.targetID > -1)
                {
                    // The event is identified by its position in BFGEvents. loadArmyDep indexes
                    // BFGEvents with this number directly, so the list order must match between
                    // save and load.
                    tempEvent.id_event = eventsMangerGO.GetComponent<EventsManager>().BFGEvents.IndexOf(BFGEvent);
                    thisDep.events.Add(tempEvent);
                }
            }
        }

        //cutscenes
        Dialogue[] listCutscenes = FindObjectsOfType<Dialogue>();
        // One record is produced per dialogue pass that has a mapped target, not one per dialogue.
        if (listCutscenes.Length > 0)
        {
            foreach (Dialogue thisDialogue in listCutscenes)
            {
                for (int i = 0; i < thisDialogue.dialoguePasses.Count; i++)
                {
                    ArmyDep.CutscenetData tempCutscene = new ArmyDep.CutscenetData();
                    tempCutscene.targetID = -1;

                    Dialogue.dialoguePass thisPass = thisDialogue.dialoguePasses[i];

                    // Only these three pass types use a target object. Passes of any other type
                    // keep -1 and are skipped.
                    if (thisPass.passType == Dialogue.IDialoguePassType.pointage
                        || thisPass.passType == Dialogue.IDialoguePassType.surbrillance
                        || thisPass.passType == Dialogue.IDialoguePassType.zoom)
                    {
                        if (thisPass.target != null)
                        {
                            if (shipsRef.ContainsKey(thisPass.target))
                            {
                                tempCutscene.targetID = shipsRef[(thisPass.target)];
                                tempCutscene.targetOrdnance = false;
                            }
                            else if (ordnancesRef.ContainsKey(thisPass.target))
                            {
                                tempCutscene.targetID = ordnancesRef[(thisPass.target)];
                                tempCutscene.targetOrdnance = true;
                            }
                        }
                    }

                    if (tempCutscene.targetID > -1)
                    {
                        tempCutscene.sceneName = thisDialogue.gameObject.name;
                        // The pass index is reused on load as a direct index into dialoguePasses
                        // of the dialogue found by sceneName.
                        tempCutscene.id_pass = i;
                        thisDep.cutscenes.Add(tempCutscene);
                    }
                }//for i < pass.count
            }//foreach cutscene
        }//cutscene
    }

    /// <summary>
    /// Rebuilds a deployment in the current scene. Waves and ships must be created before missions,
    /// reinforcements, events and cutscenes are wired, because those sections look up the ID tables
    /// the first two fill. InEditor chooses local instantiation or PhotonNetwork.Instantiate for
    /// every spawned object.
    /// </summary>
    static public void loadArmyDep(ArmyDep dep)
    {
        GameObject tempShip;
        GameObject tempShip2;
        // These map saved IDs to spawned objects. Ships and waves keep separate tables because
        // their IDs overlap.
        Dictionary<int, GameObject> shipfromID = new Dictionary<int, GameObject>();
        Dictionary<int, GameObject> squadfromID = new Dictionary<int, GameObject>();
        Dictionary<int, GameObject> ordnancefromID = new Dictionary<int, GameObject>();

        if (dep.waves != null && dep.waves.Count > 0)
        {
            foreach (ArmyDep.WaveData thisWave in dep.waves)
            {
                // A failure while building one wave is swallowed, so the remaining waves still
                // load. Objects spawned before the failure stay in the scene.
                try
                {
                    // A wave with no ordnance names, such as a saved orbital mine wave, is not
                    // spawned, and its ID stays unmapped.
                    if (thisWave.ordnances.Count > 0)
                    {
                        GameObject tempOrdnanceWave;
                        if (InEditor)
                        {
                            tempOrdnanceWave = Instantiate(Resources.Load("ordnanceWave"), Vector3.zero, Quaternion.identity) as GameObject;
                        }
                        else
                        {
                            tempOrdnanceWave = PhotonNetwork.Instantiate("ordnanceWave", Vector3.zero, Quaternion.identity, 0);
                        }
                        // The ID is registered as soon as the wave exists, before its ordnances
                        // are added.
                        ordnancefromID.Add(thisWave.waveID, tempOrdnanceWave);

                        OrdnanceWave waveProfile = tempOrdnanceWave.GetComponent<OrdnanceWave>();

                        waveProfile.torpedoeWave = thisWave.torpedoeWave;
                        waveProfile.existForPlayer1 = thisWave.existForPlayer1;
                        waveProfile.reinforcement = thisWave.reinforcement;

                        foreach (string thisOrd in thisWave.ordnances)
                        {
                            GameObject tempOrd;
                            if (InEditor)
                            {
                                tempOrd = Instantiate(Resources.Load(thisOrd), Vector3.zero, Quaternion.identity) as GameObject;
                            }
                            else
                            {
                                tempOrd = PhotonNetwork.Instantiate(thisOrd, Vector3.zero, Quaternion.identity, 0);
                            }
                            OrdnanceProfile ordProfile = tempOrd.GetComponent<OrdnanceProfile>();
                            // Each ordnance points back to its wave and becomes its child, so it
                            // follows the wave's transform.
                            ordProfile.wave = tempOrdnanceWave;
                            tempOrd.transform.SetParent(tempOrdnanceWave.transform);

                            waveProfile.ordnances.Add(tempOrd);
                        }//foreach prefab name

                        tempOrdnanceWave.transform.position = floatToVector3(thisWave.position);
                        tempOrdnanceWave.transform.eulerAngles = floatToVector3(thisWave.rotation);
                        // This runs after every ordnance is parented and the wave has its saved
                        // position and rotation.
                        waveProfile.resetOrdnancesPosition();
                    }//(Count > 0)
                }
                catch { }
            }//foreach dep.waves
        }//dep.waves

        //on charge tout les navires
        if (dep.ships != null && dep.ships.Count > 0)
        {
            foreach (ArmyDep.ShipData thisShip in dep.ships)
            {
                // Each ship is loaded inside its own try, so a missing prefab or component skips
                // only that ship.
                try
                {
                    if (InEditor)
                    {
                        tempShip = Instantiate(Resources.Load(thisShip.resourceName), Vector3.zero, Quaternion.identity) as GameObject;
                    }
                    else
                    {
                        tempShip = PhotonNetwork.Instantiate(thisShip.resourceName, Vector3.zero, Quaternion.identity, 0);
                    }
                    // The ship is spawned at the origin and then moved to its saved transform.
                    shipfromID.Add(thisShip.shipID, tempShip);

                    ShipProfile shipProfile = tempShip.GetComponent<ShipProfile>();
                    CurrentState shipState = tempShip.GetComponent<CurrentState>();

                    tempShip.transform.position = floatToVector3(thisShip.position);
                    tempShip.transform.eulerAngles = floatToVector3(thisShip.rotation);
                    shipProfile.shipName = thisShip.shipName;

                    shipProfile.needsDeployment = thisShip.needDeployment;
                    shipProfile.startDown = thisShip.startDown;
                    shipProfile.preExistForPlayer1 = thisShip.existForPlayer1;
                    shipProfile.reinforcement = thisShip.reinforcement;

                    // The first ship with a given squadron number spawns the squadron object, and
                    // later ships with that number join it. For example, squadrons [0, 2, 2, 1]
                    // leave ship 0 alone, make ship 1 create squadron 2, add ship 2 to it, and
                    // make ship 3 create squadron 1.
                    if (thisShip.squadron != 0)
                    {
                        if (squadfromID.ContainsKey(thisShip.squadron))
                        {
                            shipProfile.squadron = squadfromID[thisShip.squadron];
                            Squadron tempSquadP = squadfromID[thisShip.squadron].GetComponent<Squadron>();
                            tempSquadP.ships.Add(tempShip);
                        }
                        else
                        {
                            if (InEditor)
                            {
                                tempShip2 = Instantiate(Resources.Load("squadron"), Vector3.zero, Quaternion.identity) as GameObject;
                            }
                            else
                            {
                                tempShip2 = PhotonNetwork.Instantiate("squadron", Vector3.zero, Quaternion.identity, 0);
                            }
                            squadfromID.Add(thisShip.squadron, tempShip2);
                            shipProfile.squadron = tempShip2;

                            Squadron tempSquadP = tempShip2.GetComponent<Squadron>();
                            tempSquadP.ships.Add(tempShip);
                        }
                    }
                }
                catch { }
            }
        }//dep.ships

        //on charge les missions
        if (dep.missions != null && dep.missions.Count > 0)
        {
            // Missions are not spawned. The scene must already contain an objective object with
            // the saved name, and its target list is replaced.
            foreach (ArmyDep.MissionData thisMission in dep.missions)
            {
                GameObject thisMissionGo = GameObject.Find(thisMission.missionName);
                if (thisMissionGo && thisMission.targetsID.Count > 0)
                {
                    missionObjective thisMissionObObjective = thisMissionGo.GetComponent<missionObjective>();
                    // The existing targets are cleared only when the object is found and the
                    // record has targets, so unmatched objectives keep their scene setup.
                    thisMissionObObjective.objectiveTargets.Clear();
                    foreach (int targetID in thisMission.targetsID)
                    {
                        // The record's targetOrdnance flag picks one table for all its IDs. An ID
                        // missing from that table is skipped.
                        if (!thisMission.targetOrdnance && shipfromID.ContainsKey(targetID))
                        {
                            thisMissionObObjective.objectiveTargets.Add(shipfromID[targetID]);
                        }
                        else if (thisMission.targetOrdnance && ordnancefromID.ContainsKey(targetID))
                        {
                            thisMissionObObjective.objectiveTargets.Add(ordnancefromID[targetID]);
                        }
                    }//foreach Targets
                }//if mission gameobject found
            }//foreach mission
        }//if missions

        //on charge les renforts
        if (dep.renforts != null && dep.renforts.Count > 0)
        {
            // Reinforcement groups follow the same find-by-name, clear, then refill pattern as
            // missions.
            foreach (ArmyDep.RenfortData thisRenfort in dep.renforts)
            {
                GameObject thisRenfortGo = GameObject.Find(thisRenfort.renfortName);
                if (thisRenfortGo && thisRenfort.targetsID.Count > 0)
                {
                    renforts thisRenfortscript = thisRenfortGo.GetComponent<renforts>();
                    thisRenfortscript.shipsRenforts.Clear();
                    foreach (int targetID in thisRenfort.targetsID)
                    {
                        if (!thisRenfort.targetOrdnance && shipfromID.ContainsKey(targetID))
                        {
                            thisRenfortscript.shipsRenforts.Add(shipfromID[targetID]);
                        }
                        else if (thisRenfort.targetOrdnance && ordnancefromID.ContainsKey(targetID))
                        {
                            thisRenfortscript.shipsRenforts.Add(ordnancefromID[targetID]);
                        }
                    }//foreach Targets
                }//if renforts gameobject found
            }//foreach renforts
        }//if renforts

        //on charge les events
        GameObject eventManagerGo = GameObject.Find("EventsManager");
        // Events are wired only when an EventsManager object exists in the scene.
        if (eventManagerGo != null && dep.events != null && dep.events.Count > 0)
        {
            foreach (ArmyDep.EventData thisEventData in dep.events)
            {
                // id_event is the index saved by saveArmyDep. It is used without a bounds check
                // against the current BFGEvents list.
                EventsManager.BFGEvent targetedEvent = eventManagerGo.GetComponent<EventsManager>().BFGEvents[thisEventData.id_event];
                if (!thisEventData.targetOrdnance && shipfromID.ContainsKey(thisEventData.targetID))
                {
                    targetedEvent.targetObject = shipfromID[thisEventData.targetID];
                }
                else if (thisEventData.targetOrdnance && ordnancefromID.ContainsKey(thisEventData.targetID))
                {
                    targetedEvent.targetObject = ordnancefromID[thisEventData.targetID];
                }
            }//foreach Events
        }//if Events

        if (dep.cutscenes != null && dep.cutscenes.Count > 0)
        {
            foreach (ArmyDep.CutscenetData thisCutData in dep.cutscenes)
            {
                // sceneName holds the name of the object carrying the Dialogue, and the pass is
                // picked by its saved index.
                GameObject eventManagerChild = GameObject.Find(thisCutData.sceneName);
                if (eventManagerChild != null)
                {
                    Dialogue.dialoguePass targetPassCutscene = eventManagerChild.GetComponent<Dialogue>().dialoguePasses[thisCutData.id_pass];
                    if (!thisCutData.targetOrdnance && shipfromID.ContainsKey(thisCutData.targetID))
                    {
                        targetPassCutscene.target = shipfromID[thisCutData.targetID];
                    }
                    else if (thisCutData.targetOrdnance && ordnancefromID.ContainsKey(thisCutData.targetID))
                    {
                        targetPassCutscene.target = ordnancefromID[thisCutData.targetID];
                    }
                }
            }//foreach Cutscenes
        }//if Cutscenes
    }

    /// <summary>
    /// Convert a Vector table in a float table
    /// </summary>
    static public float[] vector3ToFloat(Vector3 vec)
    {
        // Lays out the components in x, y, z order, the order floatToVector3 reads them back.
        return new float[] { vec.x, vec.y, vec.z };
    }

    /// <summary>
    /// Convert a float table in a Vector table
    /// </summary>
    static public Vector3 floatToVector3(float[] floatTable)
    {
        // Any array whose length is not exactly 3 becomes Vector3.zero instead of a partial
        // vector.
        if (floatTable.Length != 3)
        {
            return Vector3.zero;
        }
        else
        {
            return new Vector3(floatTable[0], floatTable[1], floatTable[2]);
        }
    }
}
