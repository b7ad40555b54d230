using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using static Dialogue;

/// <summary>
/// Classe Mission.
/// Permet de placer des objets sur la map (une planete ou une mission).
/// </summary>

public class Mission : MapObject, IPointerDownHandler
{    

    public string missionID;                //ID identifiant une mission. 

    public bool mainMission;                //Doit on aller a cette mission pour progresser dans l'histoire

    /// <summary>
    /// Compared against the map turn, so zero lets the mission appear from the first turn.
    /// </summary>
    public int minimumTurnToPop;            //Apparait à partir de ce tour

    public int turnToStay;                  //Temps d'attente avant de pouvoir lancer la mission

    public int pointsAvailable;             //Points engagés par le joueur lors de la mission

    /// <summary>
    /// Passed as the second budget to armyCreator alongside pointsAvailable when the fleet is
    /// player-built.
    /// </summary>
    public int pointsAvailableTyty;             //Points engagés par le joueur lors de la mission pour la mb5 seulement


    [HideInInspector]public bool missionDone;               //Est ce que la mission est terminée

    public ICharacters giver;                                   //Personnage donnant la mission

    public ICharacters receiver;                                //Personnage recevant le rapport de la mission

    public GameObject reward1;                              //Carte principale du mission

    /// <summary>
    /// Hidden from the inspector because it is runtime state rather than authoring data.
    /// </summary>
    [HideInInspector]public bool objective1rewarded;                //Mission obtenu ?

    [HideInInspector]public bool bonusRewardObtained;               //Carte bonus obtenu ?

    public GameObject bonusReward;                          //Carte bonus

    [HideInInspector]public int turnPoped;                          //Tour de la map ou la mission a été popé

    //Ajout pour enrichissement rapport de mission
    public string cassandraDialog = string.Empty;           //Dialog de fin de mission

    //Un tap sur la mission ouvre son panneau de détail
    public void OnPointerDown(PointerEventData data)
    {
        if (MapManager.singleton.CanAct)
            MapManager.singleton.objectDetailUI.displayDetail(gameObject);
    }
}
