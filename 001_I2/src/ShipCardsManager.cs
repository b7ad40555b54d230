using UnityEngine;

/// <summary>
/// Empty handlers for the ship-card panel, with no behaviour yet.
/// </summary>
public class ShipCardsManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
