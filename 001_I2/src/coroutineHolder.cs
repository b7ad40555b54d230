/*
 * A component with empty Start and Update; it adds no behaviour.
 */
using UnityEngine;

public class coroutineHolder : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
