/*
 * Spawns one copy of the effect prefab on Awake as a child at this object's local origin,
 * unrotated.
 */
using UnityEngine;

public class weaponFXHolder : MonoBehaviour
{
    public GameObject fxPrefab;

    private void Awake() {
        GameObject newFXPrefab = Instantiate(fxPrefab);
        newFXPrefab.transform.SetParent(this.transform);
        newFXPrefab.transform.localPosition = Vector3.zero;
        newFXPrefab.transform.localRotation = Quaternion.identity;
    }
}
