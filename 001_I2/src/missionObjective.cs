/*
 * Describes one mission objective: its type, target objects, zones, numeric target, auto-win flag
 * and hidden success, mission and player links. On Start it resets targetCount, unless
 * nextLevelName.battleLoaded is true. Protection objectives count their targets that are not
 * flagged startDown in ShipProfile; every other type gets zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class missionObjective : MonoBehaviour {

    public enum objectiveType {movement, destruction, mastering, recuperation, protection, bestPoints, antiObj, disengage, domination, getAndKeep, cripple, movementAnyCapital, keepOrDestroy, destroyCompare, occupation, preventEnemyPoints, pointsThreshold}

    public objectiveType objType;

    public List<GameObject> objectiveTargets = new List<GameObject>();

    public List<GameObject> objectiveZones = new List<GameObject>();

    public int targetNumber;

    public bool autoWin;

    [HideInInspector]
    public bool succeeded = false;

    public int targetCount;

    [HideInInspector]
    public gameMission linkedMission;

    [HideInInspector]
    public GCPlayer player;

	// Use this for initialization
	void Start () {
        // When battleLoaded is true, targetCount keeps its serialized value instead of being
        // recomputed.
        if (nextLevelName.battleLoaded == true)
        {
            return;
        }
        if (objType == objectiveType.protection)
        {
            targetCount = 0;
            foreach (GameObject potentialTMissionShip in objectiveTargets)
            {
                // Targets with no ShipProfile are counted too; e.g. three targets with one
                // startDown ship give targetCount 2.
                if(potentialTMissionShip.GetComponent<ShipProfile>() != null && potentialTMissionShip.GetComponent<ShipProfile>().startDown)
                {
                    continue;//ship cannot complete objectives because it is reserved, we do not take into account
                }
                else
                {
                    targetCount += 1;
                }
            }
        }
        else
            targetCount = 0;
	}
}
