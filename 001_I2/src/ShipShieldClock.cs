/*
 * Feeds the seconds elapsed since Start into the _base_timer float of the MeshRenderer's material
 * each frame, and destroys its GameObject after delay seconds.
 */
using UnityEngine;

public class ShipShieldClock : MonoBehaviour {

    float clock;
    public int delay;
	// Use this for initialization
	void Start () {
        if(GetComponent<MeshRenderer>() != null)
            GetComponent<MeshRenderer>().material.SetFloat("_base_timer", 0);

        clock = 0;
        // delay is an int, so lifetimes are whole seconds.
        Destroy(gameObject,(float)delay);
	}
	
	// Update is called once per frame
	void Update () {
        clock += Time.deltaTime;
        if (GetComponent<MeshRenderer>() != null)
            GetComponent<MeshRenderer>().material.SetFloat("_base_timer",clock);
    }
}
