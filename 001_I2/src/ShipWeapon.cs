/*
 * Holds one weapon's settings and works out the firepower it may use this turn from its base
 * force, the owning ship's state and that ship's current order. Force applies the crippled penalty
 * first, then passes the result to calculateForce, which applies the firepower-halved and order
 * rules. ForceNoOrder applies only the crippled step. Generated weapons skip all of it and report
 * the raw force. Halving rounds up throughout, so a force of 5 becomes 5 / 2 + 5 % 2 = 3.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipWeapon : MonoBehaviour {

	public enum weaponType {lance, battery, ordnance, nova, torpedoe, bombardment, tentacle, claws, sepulchre, lightningarc, starpulse, gauss, portal, armageddon};
	public weaponType type;
    [HideInInspector]
    public int side;
	public Sprite weaponSprite;
	public GameObject owningShip;

	public bool weaponShot;
    [HideInInspector]
    public bool generatedWeapon;
    [SerializeField]
    public int force;
    /// <summary>
    /// Reads owningShip's ShipProfile on every get, so owningShip must be set before Force is read
    /// unless generatedWeapon is true; the setter writes force directly.
    /// </summary>
    public int Force {
		get{
            if (!generatedWeapon) {
                int potentialForce = force;
                if (owningShip.GetComponent<ShipProfile> ().Crippled) {
                    switch (type) {
                    case ShipWeapon.weaponType.nova:
                        return 0;
                    case ShipWeapon.weaponType.armageddon:
                        return 0;
                    case ShipWeapon.weaponType.sepulchre:
                        return 0;
                    case ShipWeapon.weaponType.starpulse:
                        return 0;
                    case ShipWeapon.weaponType.ordnance:
                        // Ordnance and torpedoes are zeroed on a crippled tyranids ship but halved
                        // for any other faction.
                        if (owningShip.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
                            return 0;
                        } else {
                            potentialForce = potentialForce / 2 + potentialForce % 2;

                        }
                        break;
                    case ShipWeapon.weaponType.torpedoe:
                        if (owningShip.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
                            return 0;
                        } else {
                            potentialForce = potentialForce / 2 + potentialForce % 2;

                        }
                        break;
                    default:
                        potentialForce = potentialForce / 2 + potentialForce % 2;
                        break;
                    }
                }
                // The crippled result feeds calculateForce, so a battery on a ship that is both
                // crippled and firepower-halved is cut twice: 7 becomes 4, then 2.
                return calculateForce (potentialForce);
            } else {
                return force;
            }
		}
		set{ force = value;}
	}
    /// <summary>
    /// Applies only the crippled penalty, without the order or firepower-halved rules of
    /// calculateForce, and zeroes only nova and armageddon, so it can differ from Force for other
    /// types; generatedWeapon is not checked.
    /// </summary>
    public int ForceNoOrder {
        get {
            int potentialForce = force;
            if (owningShip.GetComponent<ShipProfile>().Crippled) {
                switch (type) {
                case ShipWeapon.weaponType.nova:
                    return 0;
                case ShipWeapon.weaponType.armageddon:
                    return 0;
                default:
                    potentialForce = potentialForce / 2 + potentialForce % 2;
                    break;
                }
            }
            return potentialForce;
        }
    }
    /// <summary>
    /// Firepower halved takes priority: when it is set, the order rules in the else branch are not
    /// applied at all.
    /// </summary>
    public int calculateForce(int originalForce) {
        int potentialForce = originalForce;
        if (owningShip.GetComponent<ShipProfile> ().FirepowerHalved ) {
            switch (type) {
            // Torpedoes and ordnance keep their full force when firepower is halved.
            case ShipWeapon.weaponType.torpedoe:
                break;
            case ShipWeapon.weaponType.ordnance:
                break;
            case ShipWeapon.weaponType.nova:
                return 0;
            case ShipWeapon.weaponType.armageddon:
                return 0;
            case ShipWeapon.weaponType.sepulchre:
                return 0;
            case ShipWeapon.weaponType.starpulse:
                return 0;
            default:
                // With the motion-tracking boost card and one of three movement orders, the cut is
                // to three quarters rounded up instead of half: 6 becomes 5 rather than 3.
                if (owningShip.GetComponent<ShipProfile> ().boostCards.Contains(ShipProfile.EBoostCard.weapon6_motionTracking)) {
                    if (owningShip.GetComponent<ShipProfile>().currentOrder == GameManager.orders.allAheadFull ||
                        owningShip.GetComponent<ShipProfile>().currentOrder == GameManager.orders.burnRetros ||
                        owningShip.GetComponent<ShipProfile>().currentOrder == GameManager.orders.comeToNewHeading) {
                        potentialForce = Mathf.CeilToInt(potentialForce * (3f / 4f));
                    } else {
                        potentialForce = potentialForce / 2 + potentialForce % 2;
                    }
                } else {
                    potentialForce = potentialForce / 2 + potentialForce % 2;
                }
                break;
            }
        }
        //if we re still able to fire
        else {
            // Brace for impact returns at once, halving (rounded up) every type except the four
            // zeroed ones, torpedoes and ordnance included.
            if (owningShip.GetComponent<ShipProfile>().currentOrder == GameManager.orders.braceForImpact) {
                switch (type) {
                case ShipWeapon.weaponType.nova:
                    return 0;
                case ShipWeapon.weaponType.armageddon:
                    return 0;
                case ShipWeapon.weaponType.sepulchre:
                    return 0;
                case ShipWeapon.weaponType.starpulse:
                    return 0;
                default:
                    return potentialForce / 2 + potentialForce % 2;
                }
            } else if (owningShip.GetComponent<ShipProfile>().currentOrder == GameManager.orders.lockOn) {
                if (type == ShipWeapon.weaponType.starpulse || type == ShipWeapon.weaponType.sepulchre) {
                    return 0;
                } 
            }
        }
        return potentialForce;
    }
    /// <summary>
    /// True for types whose range is not drawn; every other type, including lance and battery,
    /// returns false.
    /// </summary>
    public bool NoRangeDisplay {
        get {
            switch (type) {
            case ShipWeapon.weaponType.torpedoe:
                return true;
            case ShipWeapon.weaponType.ordnance:
                return true;
            case ShipWeapon.weaponType.nova:
                return true;
            case ShipWeapon.weaponType.armageddon:
                return true;
            case ShipWeapon.weaponType.claws:
                return true;
            case ShipWeapon.weaponType.tentacle:
                return true;
            case ShipWeapon.weaponType.portal:
                return true;
            default:
                return false;
            }
        }
    }
	public int range;

    [HideInInspector]
    public bool needReload;

    public GameManager.weaponArcs arcOfFire;

    public List<string> ordnances = new List<string>();

    //CALCULATION
    [HideInInspector]
	public int[] stats = new int[2];

    [HideInInspector]
    public Quaternion originalDirection;
    [HideInInspector]
    public Quaternion wantedDirection;

    [HideInInspector]
    public List<GameObject> weaponObjects = new List<GameObject>();



	// Use this for initialization
	public void Awake () {
        // Clears both turn flags when the component wakes, so a new weapon starts loaded and
        // unfired.
        needReload = false;
        weaponShot = false;
    }
}
