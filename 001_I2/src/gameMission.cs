/*
 * Defines a mission through per-player objective lists, deployment and reserve zone objects,
 * predefined army lists, a turn limit that defaults to six and a rule for who plays first. On
 * Start it links each objective that has no mission yet back to this one; objectives already
 * linked elsewhere keep their link.
 */
using System.Collections.Generic;
using UnityEngine;

public class gameMission : MonoBehaviour {

    public enum whoPlayFirst { alwaysPlayerOne, alwaysPlayerTwo, playerOneDecide, playerTwoDecide, random }

    public string missionID;

    [SerializeField]
    public List<missionObjective> player1objectives = new List<missionObjective>();
    [SerializeField]
    public List<missionObjective> player2objectives = new List<missionObjective>();

    public List<GameObject> player1DeploymentZones;
    public List<GameObject> player2DeploymentZones;

    public List<GameObject> player1ReserveZones;
    public List<GameObject> player2ReserveZones;

    public List<ArmyList> player1PredefinedArmyLists = new List<ArmyList>();
    public List<ArmyList> player2PredefinedArmyLists = new List<ArmyList>();

    public int numberOfTurns = 6;

    public whoPlayFirst firstPlayer;

    private void Start()
    {
        foreach (missionObjective objective in player1objectives)
        {
            // Unity's null check skips unassigned or destroyed entries; an objective listed for
            // both players is linked once, since the second loop finds it already set.
            if (objective && !objective.linkedMission)
                objective.linkedMission = this;
        }
        foreach (missionObjective objective in player2objectives)
        {
            if (objective && !objective.linkedMission)
                objective.linkedMission = this;
        }
    }
}
