/*
 * Stores an origin and a destination point as public fields for other components.
 */
using UnityEngine;

public class lineTargetDestination : MonoBehaviour {
	public Vector3 destination;
	public Vector3 origin;
}
