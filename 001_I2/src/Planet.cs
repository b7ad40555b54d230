using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Classe Planet.
/// Permet de placer des objets sur la map (une planete ou une mission).
/// </summary>

public class Planet : MapObject
{    

    public string planetName;               //Nom de la planete
    
    public string details;                  //Detail de la planete
    
    public string description;              //Description de la planete

}
