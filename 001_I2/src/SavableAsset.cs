/*
 * Attaches a prefab name string to a game object.
 */
using UnityEngine;

public class SavableAsset : MonoBehaviour {
	
	public string prefabName;
}
