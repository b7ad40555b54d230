/*
 * Holds one player's per-game state as a Unity component: identity, colour, ships, score, decision
 * and phase flags, and ordnance bookkeeping. Other components read these fields directly, as
 * OrdnanceProfile does with externalID. Two counters are computed from the fleet. ordnanceCount
 * sums the elements of launched waves held in ordnanceWaves. ordnanceLimit sums the force of
 * ordnance weapons across every ship's four weapon arcs. hasAShroud reports whether a SHROUD-class
 * ship is still uncrippled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GCPlayer : MonoBehaviour {

	public string prettyName = string.Empty;
	/// <summary>
	/// OrdnanceProfile.OnTriggerEnter compares this with PhotonNetwork.player.ID when not in
	/// offline mode, so a wave's collisions are only processed on the machine whose network ID
	/// matches its owner.
	/// </summary>
	public int externalID; // so other people can find the players
	public bool human = true;
    public bool secondus;

    public Color color = Color.white;

    public List<GameObject> units = new List<GameObject>();
    public int playerNumberOfShips;
	public int score; // So we can keep track of the current game score
	[HideInInspector]
	public bool deploymentDone; // For story missions, it can be one specific player or the other doing the deployment
    public bool hasToTakeDecision;  //nui = needs user input
    public bool decisionBrace;

    public bool canGiveOrder = true;
    public int orderReroll = 2;

    [HideInInspector]
    public int successfulObjectives;

    public gameMission mission;

    [HideInInspector]
    public int ordnancesFieldable;
    [HideInInspector]
    public bool ordnancePhaseDone;
    public List<GameObject> ordnanceWaves = new List<GameObject>();

    [HideInInspector]
    public bool repairPhaseDone;

    public bool getNameFromExternalID()
    {
        if (externalID != 0)
        {
            try
            {
            }
            catch { return false; }
        }
        return false;
    }

    /// <summary>
    /// Counts individual ordnance elements, not waves. The first ordnance of a wave is only read
    /// once the wave is known not to be a torpedo wave, so any other wave in the list must have at
    /// least one element. Mine waves and reinforcement waves are skipped. Example: fighter waves of
    /// 3 and 2 plus a torpedo wave of 4 give 5.
    /// </summary>
    public int ordnanceCount()
    {
        int total = 0;

        foreach (GameObject wave in ordnanceWaves)
        {

            if (!wave.GetComponent<OrdnanceWave>().torpedoeWave && wave.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine && ! wave.GetComponent<OrdnanceWave>().reinforcement)
            {
                total += wave.GetComponent<OrdnanceWave>().ordnances.Count;
            }
        }
        return total;
    }

    /// <summary>
    /// Requires a non-empty units list whose first entry has a ShipProfile. That first ship's
    /// faction alone decides whether the tyranid rule is applied to the whole fleet.
    /// </summary>
    public int ordnanceLimit()
    {
        int total = 0;
        bool tyranid = false;
        if (units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
        {
            tyranid = true;
        }
        foreach (GameObject u in units)
        {
            // Each arc is checked separately. An arc adds nothing if either of its two matching
            // critical damages is present, while the ship's other arcs still count.
            if (!u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.prowArmamentDamaged) && !u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.prowArmamentWounded))
            {
                foreach (GameObject w in u.GetComponent<ShipProfile>().frontWeapons)
                {
                    if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
                    {
                        if (tyranid)
                        {
                            // Tyranid rule: a crippled ship contributes 0, otherwise the weapon's
                            // force is doubled, so force 3 adds 6.
                            total += (u.GetComponent<ShipProfile>().Crippled ? 0 : ((w.GetComponent<ShipWeapon>().force * 2)));
                        }
                        else
                        {
                            // Other factions: a crippled ship contributes half the force rounded
                            // up through the division plus the remainder. Force 3 gives 1 + 1 = 2,
                            // force 4 gives 2 + 0 = 2. An uncrippled ship adds the full force.
                            total += (u.GetComponent<ShipProfile>().Crippled ? ((w.GetComponent<ShipWeapon>().force / 2) + (w.GetComponent<ShipWeapon>().force % 2)) : (w.GetComponent<ShipWeapon>().force));
                        }
                    }
                }
            }
            // Same per-weapon rule as the prow arc, gated by the portside damage pair.
            if (!u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.portsideArmamentDamaged) && !u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.portArmamentWounded))
            {
                foreach (GameObject w in u.GetComponent<ShipProfile>().portsideWeapons)
                {
                    if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
                    {
                        if (tyranid)
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? 0 : ((w.GetComponent<ShipWeapon>().force * 2)));
                        }
                        else
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? ((w.GetComponent<ShipWeapon>().force / 2) + (w.GetComponent<ShipWeapon>().force % 2)) : (w.GetComponent<ShipWeapon>().force));
                        }
                    }
                }
            }
            // Same per-weapon rule, gated by the starboard damage pair.
            if (!u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.starboardArmamentDamaged) && !u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.starBoardArmamentWounded))
            {
                foreach (GameObject w in u.GetComponent<ShipProfile>().starboardWeapons)
                {
                    if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
                    {
                        if (tyranid)
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? 0 : ((w.GetComponent<ShipWeapon>().force * 2)));
                        }
                        else
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? ((w.GetComponent<ShipWeapon>().force / 2) + (w.GetComponent<ShipWeapon>().force % 2)) : (w.GetComponent<ShipWeapon>().force));
                        }
                    }
                }
            }
            // Same per-weapon rule, gated by the dorsal damage pair.
            if (!u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.dorsalArmamentDamaged) && !u.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.thoraxArmamentWounded))
            {
                foreach (GameObject w in u.GetComponent<ShipProfile>().dorsalWeapons)
                {
                    if (w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
                    {
                        if (tyranid)
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? 0 : ((w.GetComponent<ShipWeapon>().force * 2)));
                        }
                        else
                        {
                            total += (u.GetComponent<ShipProfile>().Crippled ? ((w.GetComponent<ShipWeapon>().force / 2) + (w.GetComponent<ShipWeapon>().force % 2)) : (w.GetComponent<ShipWeapon>().force));
                        }
                    }
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Only a SHROUD-class ship that is not crippled counts, and the first such ship ends the
    /// search. An empty units list returns false.
    /// </summary>
    public bool hasAShroud()
    {
        foreach(GameObject u in units)
        {
            if(u.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.SHROUD && !u.GetComponent<ShipProfile>().Crippled)
            {
                return true;
            }
        }
        return false;
    }
}
