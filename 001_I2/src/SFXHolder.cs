/*
 * Holds one group of sound clips assigned in the inspector.
 */
using UnityEngine;

public class SFXHolder : MonoBehaviour {

    public AudioClip[] SFXclips;

}
