using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Classe MapPlayer.
/// Objet permettant de repérer faciliment l'objet joueur sur la map.
/// </summary>

public class MapPlayer : MonoBehaviour
{
    public List<GameObject> fleets = new List<GameObject>();

    public List<GameObject> shipCards = new List<GameObject>();

    public List<GameObject> boostCards = new List<GameObject>();

    /// <summary>
    /// Replaces each list entry with a fresh clone, so later changes touch the copies and not the
    /// assigned originals; only runs when a map manager exists.
    /// </summary>
    void Start()
    {
        if(MapManager.singleton != null)
        {
            //On se prépare à la génération de missions aléatoire
            for (int i = 0; i < shipCards.Count; ++i)
            {
                // The list slot is overwritten with the clone, so the original reference is lost
                // after Start.
                shipCards[i] = Instantiate(shipCards[i]);
            }
            for (int i = 0; i < boostCards.Count; ++i)
            {
                boostCards[i] = Instantiate(boostCards[i]);
            }
        }
    }
}
