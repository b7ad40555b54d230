using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fleet deployment as ArmyDepGen writes and reads it: waves, ships, and the mission,
/// reinforcement, event and cutscene targets that point at them by ID. Loaded from
/// Resources "ArmyDep/&lt;name&gt;" by GameCreator.
/// </summary>
public class ArmyDep : ScriptableObject
{
    [System.Serializable]
    public class WaveData
    {
        public float[] position;
        public float[] rotation;
        public int waveID;
        public bool torpedoeWave;
        public bool existForPlayer1;
        public bool reinforcement;
        // Resources names of the wave's ordnances.
        public List<string> ordnances = new List<string>();
    }

    [System.Serializable]
    public class ShipData
    {
        public string resourceName;
        public string shipName;
        public float[] position;
        public float[] rotation;
        public int shipID;
        public bool needDeployment;
        public bool startDown;
        public bool existForPlayer1;
        public bool reinforcement;
        // 0 means no squadron.
        public int squadron;
    }

    [System.Serializable]
    public class MissionData
    {
        public string missionName;
        public List<int> targetsID = new List<int>();
        // True when targetsID are wave IDs, false for ship IDs.
        public bool targetOrdnance;
    }

    [System.Serializable]
    public class RenfortData
    {
        public string renfortName;
        public bool forTyranid;
        public List<int> targetsID = new List<int>();
        public bool targetOrdnance;
    }

    [System.Serializable]
    public class EventData
    {
        // Index in EventsManager.BFGEvents.
        public int id_event;
        public int targetID;
        public bool targetOrdnance;
    }

    [System.Serializable]
    public class CutscenetData
    {
        // Name of the Dialogue object.
        public string sceneName;
        // Index in Dialogue.dialoguePasses.
        public int id_pass;
        public int targetID;
        public bool targetOrdnance;
    }

    public List<WaveData> waves = new List<WaveData>();
    public List<ShipData> ships = new List<ShipData>();
    public List<MissionData> missions = new List<MissionData>();
    public List<RenfortData> renforts = new List<RenfortData>();
    public List<EventData> events = new List<EventData>();
    public List<CutscenetData> cutscenes = new List<CutscenetData>();
}
