/*
 * A component with empty Start and Update; it adds no behaviour.
 */
using UnityEngine;

public class fadeSound : MonoBehaviour {

	void Start () {
	    
	}
	
	void Update () {
	
	}
}
