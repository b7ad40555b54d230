using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classe ShipCard.
/// Contient la définition d'une carte spaceship classique
/// </summary>

public class ShipCard : Card
{
    public int pointValue; //value of the card

    [SerializeField]
    public ShipWeapon.weaponType speciality; //specialty of the spaceship

    [HideInInspector]
    public BoostCard boostCardEngine;

    [HideInInspector]
    public BoostCard boostCardLeadership;

    [HideInInspector]
    public BoostCard boostCardShip;

    [HideInInspector]
    public BoostCard boostCardWeaponry;

    [HideInInspector]
    public BoostCard boostCardCrew;

    [SerializeField]
    public List<GameObject> prefabLinks = new List<GameObject>(); //Objet link to the prefab of the spaceship

    [SerializeField]
    public List<string> shipNames = new List<string>(); //Names of the spaceships
}
