/*
 * Holds a per-object integer countdown that starts at four.
 */
using UnityEngine;

public class BlastCountDown : MonoBehaviour
{

    public int countDown = 4;

}
