/*
 * Keeps the player's chosen fleet and campaign progress in a component that survives scene loads,
 * so later scenes can read the army built earlier. Ship choices sit in parallel string lists plus
 * int-keyed dictionaries. clearArmy empties these and resets points, ship count, objective flags
 * and fleet counters, while faction, turns, campaign mission ID, return flag and caseBattle keep
 * their values.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyList : MonoBehaviour
{
    public enum faction {
        imperium,
        spaceMarines,
        tyranids,
        inquisition,
        fleshTearer,
        necron,
        chaos
    };

    [HideInInspector]
    public string currentCampaignMissionID;
    [HideInInspector]
    public bool currentMissionFirstObjectiveDone;
    [HideInInspector]
    public bool currentMissionSecondObjectiveDone;
    [HideInInspector]
    public bool backFromCampaignMission;

    public int factionID;
    public int pointValue;
    public int numberOfShips;
    [HideInInspector]
    public int Turns; // Pour le mode campagne
    [HideInInspector]
    public int[] mapFleetsToDestroy=new int[2];
    // 0 : Flotte a detruire dans nebuleuse

    [HideInInspector]
    public Vector2 caseBattle = Vector2.zero;
    public List<string> selectedShipCards = new List<string>();
    public List<string> shipPrefabs = new List<string>();
    public List<string> shipNames = new List<string>();
    public Dictionary<int, List<string>> shipOptions = new Dictionary<int, List<string>>();

    public Dictionary<int, List<int>> squadrons = new Dictionary<int, List<int>>();

	// Use this for initialization
	public void Start ()
    {
        // Marks the object to survive scene changes before clearing it, so the fleet begins empty
        // and then persists from scene to scene.
        DontDestroyOnLoad(this.gameObject);
        clearArmy();
    }

    //pour effacer un armée sans détruire l'objet
    public void clearArmy()
    {
        pointValue = 0;
        numberOfShips = 0;
        selectedShipCards.Clear();
        shipPrefabs.Clear();
        shipNames.Clear();
        shipOptions.Clear();
        squadrons.Clear();
        currentMissionFirstObjectiveDone = false;
        currentMissionSecondObjectiveDone = false;
        // The array has exactly two slots, so both are reset here.
        mapFleetsToDestroy[0] = 0;
        mapFleetsToDestroy[1] = 0;
    }
}
