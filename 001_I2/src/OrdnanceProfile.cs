using UnityEngine;

/// <summary>
/// OrdnanceProfile : profile of one ordnance element of a wave ( wave is the gameobject containing the ordnance)
/// </summary>
public class OrdnanceProfile : MonoBehaviour
{
    public enum ordnanceType { torpedoe, boardingTorpedoe, fighter, bomber, assault, thunderhawk, mine };
    public ordnanceType type; // Type of ordnance
    public ArmyList.faction faction; // faction fielding them

    public float size;  // size of the ordnance

    public int speed; // speed of the ordnance
    public bool resilient; // used for some units specifics
    public bool bombersBoosted; // used for some units specifics

    [HideInInspector]
    public bool goneThroughBlastMarker;
    [HideInInspector]
    public bool saved;

    [HideInInspector]
    public GCPlayer owner;
    public GameObject wave;


    /// <summary>
    /// OnTriggerEnter used by the physics engine when an object enters the collider
    /// </summary>
    /// <param name="target"> targeted object during the trigger enter</param>
    public void OnTriggerEnter(Collider target)
    {
        // Collision only count if it's the wave owner's turn and only corresponds to the wave that has the turn
        if (GameManager.singleton.turnPhase != 2 || GameManager.singleton.currentPlayer != owner || GameManager.singleton.currentUnit != gameObject.GetComponent<OrdnanceProfile>().wave || (!PhotonNetwork.offlineMode && owner.externalID != PhotonNetwork.player.ID))
        {
            return;
        }

        // Contact between elements of the same wave is ignored.
        if (target.gameObject.CompareTag("ordnance"))
        {
            if (gameObject.GetComponent<OrdnanceProfile>().wave == target.gameObject.GetComponent<OrdnanceProfile>().wave)
            {
                return;
            }
        }

        // Leaving the table ends the wave before any other effect is checked.
        if (target.gameObject.name == "TableLimit")
        {
            wave.GetComponent<OrdnanceWave>().goOutOfTable();
            return;
        }
        // A blast marker or a cloud counts once per element per turn; after that the contact falls
        // through to the checks below.
        if (target.gameObject.CompareTag("blast") || (target.gameObject.CompareTag("celestial") && target.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.cloud))
        {
            if (!goneThroughBlastMarker)
            {
                goneThroughBlastMarker = true;
                wave.GetComponent<OrdnanceWave>().encounterBlast();
                return;
            }
        }
        if (target.gameObject.CompareTag("celestial"))
        {
            if (target.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid ||
                target.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField)
            {

                // Each asteroid field or minefield counts only once per wave per turn, because the
                // list is cleared in resetOrdnances.
                if (!wave.GetComponent<OrdnanceWave>().objectAlreadyEncountered.Contains(target.gameObject))
                {
                    wave.GetComponent<OrdnanceWave>().objectAlreadyEncountered.Add(target.gameObject);
                    wave.GetComponent<OrdnanceWave>().encounterAsteroid();
                    return;
                }
            }
        }
        // Ships are checked before ordnance, so a target carrying both components is treated as a
        // ship.
        if (target.gameObject.GetComponent<ShipProfile>() != null)
        {
            encounterShip(target.gameObject);
            return;
        }
        if (target.gameObject.GetComponent<OrdnanceProfile>() != null)
        {
            encounterOrdnance(target.gameObject);
        }
    }

    /// <summary>
    /// Collision with another ordnance; only torpedoes also hit those of their own player
    /// </summary>
    /// <param name="target"></param>
    public void encounterOrdnance(GameObject target)
    {
        // Only torpedoes hit their own player's ordnance; other types pass through friendly waves.
        if (type != ordnanceType.torpedoe && target.GetComponent<OrdnanceProfile>().owner == owner)
        {
            return;
        }

        // The record is kept on the target wave, so each pair of waves collides only once,
        // whichever of its elements touch.
        if (target.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().objectAlreadyEncountered.Contains(wave))
        {
            return;
        }

        target.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().objectAlreadyEncountered.Add(wave);
        wave.GetComponent<OrdnanceWave>().encounterObject(target);

    }

    /// <summary>
    /// Collision with a ship; only torpedoes also hit those of their own player
    /// </summary>
    /// <param name="target"></param>
    public void encounterShip(GameObject target)
    {

        // Only torpedoes hit their own player's ships.
        if (type != ordnanceType.torpedoe && target.GetComponent<ShipProfile>().owner == owner)
        {
            return;
        }

        // The ship records which waves already hit it, so a wave with many elements still hits it
        // once.
        if (target.GetComponent<CurrentState>().ordnanceAlreadyEncountered.Contains(wave))
        {
            return;
        }

        target.gameObject.GetComponent<CurrentState>().ordnanceAlreadyEncountered.Add(wave);
        wave.GetComponent<OrdnanceWave>().encounterObject(target);


    }

    /// <summary>
    /// OnTriggerStay used by the physics engine while an object stays in the collider
    /// </summary>
    /// <param name="collision"></param>

    public void OnTriggerStay(Collider collision)
    {
        // Staying contacts go through the same checks, so a wave already overlapping when its turn
        // begins still collides; the encounter lists stop repeat effects.
        OnTriggerEnter(collision);
    }



}
