/*
 * Static geometric queries about a ship, read from GameObjects and their ShipProfile and
 * ShipWeapon components. The celestial checks sweep a sphere ahead and report any hit tagged
 * celestial. The enemy checks gather units of every player other than
 * GameManager.singleton.currentPlayer and test them by squared distance and by bearing in the
 * ship's local frame, where zero degrees is straight ahead. getNearestEnnemy supplies the object
 * the isNearestEnnemy tests compare against.
 */
using System.Collections.Generic;
using UnityEngine;

public class synapticChecks : MonoBehaviour {

    public static bool willEncounterCelestial(Vector3 pos, Vector3 dir, float size, float speed)
    {
        // The radius is half of size and the sweep length is speed; e.g. size 4 and speed 10 sweep
        // a radius-2 sphere 10 units along dir.
        RaycastHit[] hits = Physics.SphereCastAll(pos, size/2, dir, speed);

        foreach(RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.CompareTag("celestial"))
                return true;
        }
        return false;
    }

    public static bool willEncounterCelestial(GameObject ship)
    {
        // Same sweep as the overload above, with size from baseSize, distance from Speed and
        // direction from the ship's forward vector.
        RaycastHit[] hits = Physics.SphereCastAll(ship.transform.position, ship.GetComponent<ShipProfile>().baseSize / 2, ship.transform.forward, ship.GetComponent<ShipProfile>().Speed);

        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.CompareTag("celestial"))
                return true;
        }
        return false;
    }

    public static GameObject getNearestEnnemy(GameObject ship)
    {
        List<GameObject> listOfEnnemyUnits = new List<GameObject>();

        foreach (GCPlayer player in GameManager.singleton.players)
        {
            if (player != GameManager.singleton.currentPlayer)
            {
                foreach (GameObject enemyShip in player.units)
                {
                    // Destroyed units can leave null entries; those and hulks are skipped.
                    if (enemyShip && !enemyShip.GetComponent<ShipProfile>().isHulk)
                        listOfEnnemyUnits.Add(enemyShip);
                }
            }
        }

        // Sorts ascending by squared distance to ship, so index 0 is the closest; squared values
        // keep the same order as real distances without a square root.
        listOfEnnemyUnits.Sort(delegate (GameObject ship1, GameObject ship2) {
            var distance1 = ship1.transform.position - ship.transform.position;
            var distNum1 = distance1.sqrMagnitude;
            return distNum1.CompareTo((ship2.transform.position - ship.transform.position).sqrMagnitude);
        });

        // Null when no live, non-hulk enemy exists.
        if (listOfEnnemyUnits.Count > 0)
            return listOfEnnemyUnits[0];
        else
            return null;
    }

    public static bool isNearestEnnemyFrontAndFifteenRange(GameObject ship ,GameObject nearest)
    {
        // InverseTransformPoint puts the enemy in the ship's local space, and Atan2(x, z) gives
        // its bearing from the forward axis; e.g. local (1, 0, 1) gives 45 degrees, right on the
        // edge of the front arc.
        var relative = ship.transform.InverseTransformPoint(nearest.transform.position);
        var angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;

        if (angle >= -45 && angle <= 45)
        {
            // 225 is 15 squared, so this accepts a distance of at most 15 units, boundary
            // included.
            if ((ship.transform.position - nearest.transform.position).sqrMagnitude <= 225f)
            {
                return true;
            }
        }
        return false;
    }

    public static bool isNearestEnnemyFrontAndMoreThanNinety(GameObject ship, GameObject nearest)
    {
        var relative = ship.transform.InverseTransformPoint(nearest.transform.position);
        var angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;

        if (angle >= -45 && angle <= 45)
        {
            // 8100 is 90 squared, so this requires strictly more than 90 units.
            if ((ship.transform.position - nearest.transform.position).sqrMagnitude > 8100f)
            {
                return true;
            }
        }
        return false;
    }

    public static bool isNearestEnnemyRearArc(GameObject ship, GameObject nearest)
    {
        var relative = ship.transform.InverseTransformPoint(nearest.transform.position);
        var angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;

        // Atan2 yields -180 to 180, so this is the 90-degree wedge behind the ship; exactly ±135
        // is neither rear here nor front.
        if (angle < -135 || angle > 135)
        {
                return true;
        }
        return false;
    }

    public static bool ennemyPresentInFrontAndInRange(GameObject ship)
    {
        List<GameObject> listOfEnnemyUnits = new List<GameObject>();

        foreach (GCPlayer player in GameManager.singleton.players)
        {
            if (player != GameManager.singleton.currentPlayer)
            {
                // Unlike getNearestEnnemy, null entries and hulks are added here; nulls are
                // skipped in the loop below, but hulks still count.
                listOfEnnemyUnits.AddRange(player.units);
            }
        }

        // range becomes the largest range among front and dorsal weapons; a ship with neither
        // keeps 0, so only an enemy at the exact same position passes.
        int range = 0;

        foreach(GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().range > range)
                range = weapon.GetComponent<ShipWeapon>().range;
        }

        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().range > range)
                range = weapon.GetComponent<ShipWeapon>().range;
        }

        foreach (GameObject nearest in listOfEnnemyUnits)
        {
            if (nearest)
            {
                var relative = ship.transform.InverseTransformPoint(nearest.transform.position);
                var angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;

                if (angle >= -45 && angle <= 45)
                {
                    // Compares squared values, e.g. range 30 accepts up to 900; the first
                    // qualifying enemy ends the search.
                    if ((ship.transform.position - nearest.transform.position).sqrMagnitude <= range*range)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static bool ordnanceNeedsReload(GameObject ship)
    {
        // True only for a ship that is not Crippled and has hasToReload set.
        if(!ship.GetComponent<ShipProfile>().Crippled && ship.GetComponent<ShipProfile>().hasToReload == true)
        {
            return true;
        }
        else
            return false;
    }
}
