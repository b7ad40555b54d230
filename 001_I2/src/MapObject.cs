using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Classe Map Object.
/// Permet de placer des objets sur la map (une planete ou une mission).
/// </summary>

public class MapObject : MonoBehaviour
{    
    /// <summary>
    /// Cast to int and used as child indices into the map manager's grid, so both components must
    /// be whole, in-range numbers.
    /// </summary>
    [SerializeField]
    public Vector2 mapPosition;       //Position en matrice
}
