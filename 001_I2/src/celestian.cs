/*
 * Tags an object with a celestial kind and a hidden owning player.
 */
using UnityEngine;

public class celestian : MonoBehaviour {

	public enum EcelestianType { asteroid, cloud, mineField, mine, planet, radiation, eruption};

    public EcelestianType celestianType;

    [HideInInspector]
    public GCPlayer owner;
}
