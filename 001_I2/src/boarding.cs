/*
 * Records two ship objects and two flags; initialize sets both ships and resets both flags to
 * false.
 */
using UnityEngine;

public class boarding : MonoBehaviour
{

    public GameObject ship1;
    public GameObject ship2;
    public bool draw;

    public bool resolvedThisTurn;

    public void initialize(GameObject ship1, GameObject ship2)
    {
        this.ship1 = ship1;
        this.ship2 = ship2;
        draw = false;
        resolvedThisTurn = false;
    }
}
