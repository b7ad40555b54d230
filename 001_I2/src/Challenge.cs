/*
 * Keeps the state of a run of challenge battles in one object that survives scene loads: the
 * current battle, the turn count and the battles already drawn. GetNextChallenge draws a random
 * battle not yet played. Save and Load round-trip that state through an XML file in the persistent
 * data folder, and SaveArmy and LoadArmy do the same for player one's army list. Clear deletes
 * both files, and ReadData is the shared reader that turns a parse failure into null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class Challenge : MonoBehaviour
{
    public static Challenge singleton;

    [HideInInspector]
    public string CurrentChallenge;
    public List<string> ChallengeBattles = new List<string>();
    [HideInInspector]
    public int ChallengeTurn = 1;

    private List<string> challengeDone = new List<string>();

    /// <summary>
    /// The object is kept across scene loads, and the static singleton points to it. Each new Awake
    /// replaces the reference.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        singleton = this;
    }

    // Use this for initialization
    void Start()
    {
        Reset();
    }

    /// <summary>
    /// Clears only the in-memory progress; the saved files stay until Clear is called.
    /// </summary>
    public void Reset()
    {
        ChallengeTurn = 1;
        challengeDone.Clear();
    }

    /// <summary>
    /// Redraws at random until it hits a battle not in challengeDone, then records it as done and
    /// current. For example, with battles [A, B, C] and A done, draws repeat until B or C comes up.
    /// </summary>
    public string GetNextChallenge()
    {
        string result = ChallengeBattles[UnityEngine.Random.Range(0, ChallengeBattles.Count)];
        while (challengeDone.Contains(result))
        {
            result = ChallengeBattles[UnityEngine.Random.Range(0, ChallengeBattles.Count)];
        }
        challengeDone.Add(result);
        CurrentChallenge = result;
        return result;
    }

    /// <summary>
    /// Writes turn, current battle and done list as XML. FileMode.Create replaces any earlier save.
    /// </summary>
    public void Save()
    {
        string fileName = "/bfglchallenge.dat";
        ChallengeData data = new ChallengeData();

        data.ChallengeTurn = ChallengeTurn;
        data.CurrentChallenge = CurrentChallenge;
        data.ChallengeDone.Clear();
        data.ChallengeDone.AddRange(challengeDone);

        XmlSerializer serializer = new XmlSerializer(typeof(ChallengeData));
        FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Create);
        serializer.Serialize(file, data);
        file.Close();
    }

    /// <summary>
    /// Returns false when there is no file or it cannot be parsed, in which case the in-memory
    /// state is unchanged. On success the done list is replaced, not merged.
    /// </summary>
    public bool Load()
    {
        string fileName = "/bfglchallenge.dat";
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            ChallengeData data = ReadData<ChallengeData>(Application.persistentDataPath + fileName);
            if (data == null)
            {
                return false;
            }

            ChallengeTurn = data.ChallengeTurn;
            CurrentChallenge = data.CurrentChallenge;
            challengeDone.Clear();
            challengeDone.AddRange(data.ChallengeDone);
            return true;
        }

        return false;
    }

    public void Clear()
    {
        string fileName = "/bfglchallenge.dat";
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            File.Delete(Application.persistentDataPath + fileName);
        }

        fileName = "/bfglchallengeArmy.dat";
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            File.Delete(Application.persistentDataPath + fileName);
        }
    }

    /// <summary>
    /// When no ArmyListP1 object exists, the file is still written, holding zero values and empty
    /// lists.
    /// </summary>
    public void SaveArmy()
    {
        string fileName = "/bfglchallengeArmy.dat";
        ArmyListData data = new ArmyListData();

        if (GameObject.Find("ArmyListP1") != null)
        {
            ArmyList thisArmy = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
            data.FactionID = thisArmy.factionID;
            data.PointValue = thisArmy.pointValue;
            data.NumberOfShips = thisArmy.numberOfShips;

            data.ShipPrefabs.Clear();
            data.ShipPrefabs.AddRange(thisArmy.shipPrefabs);

            data.ShipNames.Clear();
            data.ShipNames.AddRange(thisArmy.shipNames);

            data.Squadrons.Clear();
            // Each squadron list is copied so the saved data does not share lists with the live
            // army.
            for (int i = 0; i < thisArmy.squadrons.Count; i++)
            {
                List<int> list = new List<int>();
                list.AddRange(thisArmy.squadrons[i]);
                data.Squadrons.Add(list);
            }
        }

        XmlSerializer serializer = new XmlSerializer(typeof(ArmyListData));
        FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Create);
        serializer.Serialize(file, data);
        file.Close();
    }

    /// <summary>
    /// Returns true once the file parses, even if no ArmyListP1 object is present to receive it.
    /// clearArmy runs first so the loaded lists replace the old contents instead of appending to
    /// them.
    /// </summary>
    public bool LoadArmy()
    {
        string fileName = "/bfglchallengeArmy.dat";
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            ArmyListData data = ReadData<ArmyListData>(Application.persistentDataPath + fileName);
            if (data == null)
            {
                return false;
            }

            GameObject armyListGo = GameObject.Find("ArmyListP1");

            if (armyListGo != null)
            {
                ArmyList thisArmy = armyListGo.GetComponent<ArmyList>();
                thisArmy.clearArmy();
                thisArmy.factionID = data.FactionID;
                thisArmy.pointValue = data.PointValue;
                thisArmy.numberOfShips = data.NumberOfShips;

                thisArmy.shipPrefabs.AddRange(data.ShipPrefabs);

                thisArmy.shipNames.AddRange(data.ShipNames);

                for (int i = 0; i < data.Squadrons.Count; i++)
                {
                    List<int> list = new List<int>();
                    list.AddRange(data.Squadrons[i]);
                    // Squadrons are keyed by their position in the saved list.
                    thisArmy.squadrons.Add(i, list);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Opens the file, deserializes it as T and always closes it. DTD processing is prohibited and
    /// no resolver is set. Errors that XmlSerializer reports as InvalidOperationException, such as
    /// malformed XML, yield null instead of throwing.
    /// </summary>
    internal static T ReadData<T>(string path) where T : class
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;

        FileStream file = File.Open(path, FileMode.Open);
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return serializer.Deserialize(XmlReader.Create(file, settings)) as T;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
        finally
        {
            file.Close();
        }
    }
}

/// <summary>
/// XmlSerializer writes these public fields as elements named after them, so renaming a field stops
/// older save files from restoring it.
/// </summary>
[Serializable]
public class ChallengeData
{
    public int ChallengeTurn;
    public string CurrentChallenge;
    public List<string> ChallengeDone = new List<string>();
}

/// <summary>
/// The lists start non-null so SaveArmy can clear and fill them. Squadrons is a list of lists that
/// mirrors the army's squadron groups by index.
/// </summary>
[Serializable]
public class ArmyListData
{
    public int FactionID;
    public int PointValue;
    public int NumberOfShips;
    public List<string> ShipPrefabs = new List<string>();
    public List<string> ShipNames = new List<string>();
    public List<List<int>> Squadrons = new List<List<int>>();
}
