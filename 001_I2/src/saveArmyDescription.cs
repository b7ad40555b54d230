using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The fleets saved from the fleet builder, all kept in one file under the persistent data
/// folder. Save writes the whole list, Load replaces it with the file's.
/// </summary>
public class saveArmyDescription : MonoBehaviour
{
    public static saveArmyDescription ArmyDescription;

    [Serializable]
    public class ArmiesSaved
    {
        [Serializable]
        public class armySavedData
        {
            public string armyName;
            // 1 imperium, 2 space marines, 3 tyranids, 4 flesh tearers, 5 necrons, 6 chaos
            public int armyIndex;
            public int armyPoints;
            // cardID of each ship card of the fleet.
            public List<string> cardPrefabNames = new List<string>();
        }

        public List<armySavedData> armySaved = new List<armySavedData>();
    }

    public ArmiesSaved armiesSaved;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        ArmyDescription = this;

        armiesSaved = new ArmiesSaved();
        // A new fleet is added to this list and the whole list is written, so it starts from the
        // fleets already in the file.
        Load();
    }

    public void Save()
    {
        string fileName = "/bfglarmies.dat";
        XmlSerializer serializer = new XmlSerializer(typeof(ArmiesSaved));
        // FileMode.Create overwrites the earlier list. The file is XML despite its .dat name.
        FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Create);
        serializer.Serialize(file, armiesSaved);
        file.Close();
    }

    /// <summary>
    /// Returns false with no changes when the file is missing or cannot be deserialized.
    /// </summary>
    public bool Load()
    {
        string fileName = "/bfglarmies.dat";
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            // read as Challenge reads its files (no DTD, no resolver)
            ArmiesSaved data = Challenge.ReadData<ArmiesSaved>(Application.persistentDataPath + fileName);

            if (data == null)
            {
                return false;
            }

            armiesSaved = data;
            return true;
        }

        return false;
    }
}
