using UnityEngine;

/// <summary>
/// Spins both planets about their z axis by one degree per second.
/// </summary>
public class planetRotation : MonoBehaviour {
public GameObject BigPlanet;
public GameObject SmallPlanet;
		// Use this for initialization
		void Start () {
				// Logs once if either planet is unset; Update will still use them and throw.
				if(BigPlanet == null || SmallPlanet ==null) {
Debug.LogError("Error in planetRotation.cs");
return;
		}
		}
		
		// Update is called once per frame
		void Update () {
				BigPlanet.transform.Rotate (0.0f, 0.0f, Time.deltaTime * 1f);
					SmallPlanet.transform.Rotate (0.0f, 0.0f, Time.deltaTime * 1f);
		}
}
