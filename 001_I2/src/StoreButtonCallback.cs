/*
 * Wires the first Button on this object or its children to start buying one fixed product id.
 */
using UnityEngine;

public class StoreButtonCallback : MonoBehaviour {

    // Use this for initialization
    void Start() {
        UnityEngine.UI.Button showCoffeeButton = gameObject.GetComponentInChildren<UnityEngine.UI.Button>();
        showCoffeeButton.onClick.AddListener(delegate { StoreManager.singleton.OnPurchaseClicked("xgt78gh_57obl=="); });
    }
}
