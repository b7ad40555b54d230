/*
 * Holds a ship's game statistics and works out the values the rest of the game reads, by applying
 * critical damages, boost cards, the current order and the crippled state on top of serialized
 * base numbers. The capitalized properties such as Speed, Shield, Turret and LeaderShip are
 * recomputed from private base fields on every read, while the base-prefixed ones return the raw
 * values, and setters write only those raw fields. Awake replaces each weapon list entry with an
 * instantiated copy, binds it to this ship and to matching child objects of the model, then sets
 * currentHP from HullPoints. During the owner's movement phase, the trigger callbacks report table
 * exits, blast markers, asteroids and ordnance to GameManager.singleton. The criticalDamages and
 * boostCards lists are the shared state that most derived properties consult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipProfile : MonoBehaviour
{
    /// <summary>
    /// Kept apart from shipCategory; in this class it is only stored in prettyCategory and takes no
    /// part in any calculation.
    /// </summary>
    public enum EprettyCategory
    {
        escort,
        lightCruiser,
        cruiser,
        heavyCruiser,
        grandCruiser,
        battleship,
        defense
    }

    public bool needsDeployment = true;

    public int pointValue;

    public GameObject shipPreview;


    public ShipProfile.EprettyCategory prettyCategory;

    public bool preExistForPlayer1;

    /// <summary>
    /// Compared against GameManager.singleton.currentPlayer, and through its externalID against the
    /// local network player, to decide whether this client handles the ship's movement contacts.
    /// </summary>
    [HideInInspector]
    public GCPlayer owner;

    /// <summary>
    /// Read by FirepowerHalved, Braced, Speed, MandatorySpeed, ToTurn, Armor, FrontArmor and
    /// cannotTurn. Start resets it to none unless a battle is being loaded.
    /// </summary>
    [HideInInspector]
    public GameManager.orders currentOrder;

    [HideInInspector]
    public bool removeBraced;

    /// <summary>
    /// While positive it is added to Speed. For hulks it replaces the computed speed entirely, and
    /// for necron ships it fixes ToTurn at 20.
    /// </summary>
    [HideInInspector]
    public int allAheadDistance;

    public bool startDown;

    public bool reinforcement;

    public ArmyList.faction faction;

    public string shipName = "placeholder";

    [HideInInspector]
    public bool FirepowerHalved
    {
        get
        {
            // True under any of the three movement orders, or when insideAsteroid finds an
            // asteroid or minefield at the ship's position. That check runs a physics overlap on
            // every read.
            return this.currentOrder == GameManager.orders.allAheadFull || this.currentOrder == GameManager.orders.burnRetros || this.currentOrder == GameManager.orders.comeToNewHeading || this.insideAsteroid() != null;
        }
    }

    [HideInInspector]
    public bool Braced
    {
        get
        {
            return this.currentOrder == GameManager.orders.braceForImpact;
        }
    }

    [HideInInspector]
    public bool Crippled
    {
        get
        {
            // Compares against the raw HP, not HullPoints, so the reinforced hull bonus does not
            // raise the threshold. Integer division rounds down: HP 7 gives a threshold of 3, so
            // the ship is crippled at currentHP 3 or less. Returns false whenever no GameManager
            // singleton exists.
            return GameManager.singleton != null && this.currentHP <= this.HP / 2;
        }
    }

    public bool capitalShip
    {
        get
        {
            // Escorts, defenses and both hulk categories are not capital ships.
            return this.ShipCategory == ShipProfile.shipCategory.battleship || this.ShipCategory == ShipProfile.shipCategory.cruiser;
        }
    }

    public int HullPoints
    {
        get
        {
            // The reinforced hull card adds a quarter of base HP, rounded up: HP 8 gives 8 + 2 =
            // 10, and HP 6 gives 6 + ceil(1.5) = 8.
            int num = this.HP;
            if (this.boostCards.Contains(ShipProfile.EBoostCard.ship4_reinforcedHull))
            {
                num += Mathf.CeilToInt((float)num / 4f);
            }
            return num;
        }
        set
        {
            // Writes the base value, so the card bonus is applied again on the next read.
            this.HP = value;
        }
    }

    public int BaseHP
    {
        get
        {
            return this.HP;
        }
    }

    public float BaseSpeed
    {
        get
        {
            return this.speed;
        }
    }

    public float Speed
    {
        get
        {
            // Each modifier is a flat 5 applied to the base, and the branch at the end acts on
            // that running total. Example: base 20, crippled, power relays: 20 - 5 + 5 = 20, and
            // under burnRetros this halves to 10.
            float num = this.speed;
            if (this.Crippled)
            {
                num -= 5f;
            }
            // The blast marker penalty does not apply with the navigation shields card or for
            // necron ships.
            if (this.goneThroughBlastMarker && !this.boostCards.Contains(ShipProfile.EBoostCard.engine6_naviShields) && this.faction != ArmyList.faction.necron)
            {
                num -= 5f;
            }
            if (this.boostCards.Contains(ShipProfile.EBoostCard.engine5_powerRelays))
            {
                num += 5f;
            }
            if (this.boostCards.Contains(ShipProfile.EBoostCard.ship4_reinforcedHull))
            {
                num -= 5f;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.driveDamagedMove))
            {
                num -= 5f;
            }
            if (this.isHulk)
            {
                // Hulks discard every earlier modifier: speed becomes allAheadDistance, minus 5 if
                // the ship went through a blast marker, so a hulk with allAheadDistance 0 gets 0.
                num = (float)this.allAheadDistance - ((!this.goneThroughBlastMarker) ? 0f : 5f);
            }
            else if (this.currentOrder == GameManager.orders.burnRetros)
            {
                num /= 2f;
            }
            else if (this.allAheadDistance > 0)
            {
                num += (float)this.allAheadDistance;
            }
            // Clamped so that stacked penalties never give a negative speed, e.g. base 10 with
            // three 5-point penalties returns 0, not -5.
            return Mathf.Max(0f, num);
        }
        set
        {
            this.speed = value;
        }
    }

    [HideInInspector]
    public float MandatorySpeed
    {
        get
        {
            // Returns 0 under burnRetros, the full Speed under allAheadFull, and half the Speed
            // otherwise, e.g. Speed 20 gives 10.
            switch (this.currentOrder)
            {
                case GameManager.orders.burnRetros:
                    return 0f;
                case GameManager.orders.allAheadFull:
                    return this.Speed;
                default:
                    return this.Speed / 2f;
            }
        }
    }

    public float ToTurn
    {
        get
        {
            // burnRetros wins over every other rule. Necron ships with a positive allAheadDistance
            // get a fixed 20 that ignores the thrusters card. Otherwise the thrusters card takes 5
            // off the base, e.g. 15 becomes 10.
            if (this.currentOrder == GameManager.orders.burnRetros)
            {
                return 0f;
            }
            if (this.faction == ArmyList.faction.necron && (float)this.allAheadDistance > 0f)
            {
                return 20f;
            }
            return this.toTurn - (float)((!this.boostCards.Contains(ShipProfile.EBoostCard.engine3_thrusters)) ? 0 : 5);
        }
        set
        {
            this.toTurn = value;
        }
    }

    public float baseToTurn
    {
        get
        {
            return this.toTurn;
        }
    }

    public float MaxRotation
    {
        get
        {
            // Evasive jets add 15 to the base. The setter stores only the base, so the bonus is
            // never saved into the field.
            return this.maxRotation + (float)((!this.boostCards.Contains(ShipProfile.EBoostCard.engine2_evasiveJets)) ? 0 : 15);
        }
        set
        {
            this.maxRotation = value;
        }
    }

    public float baseMaxRotation
    {
        get
        {
            return this.maxRotation;
        }
    }

    public int Shield
    {
        get
        {
            // Any of these criticals, or a hulk category, forces 0 before the boost card or any
            // halving is considered.
            if (this.criticalDamages.Contains(GameManager.criticalDamage.shieldsCollapse) || this.criticalDamages.Contains(GameManager.criticalDamage.shieldsDestroyed) || this.criticalDamages.Contains(GameManager.criticalDamage.sporeCystsInjured) || this.criticalDamages.Contains(GameManager.criticalDamage.sporeCystsRuptured) || this.ShipCategory == ShipProfile.shipCategory.driftingHulk || this.ShipCategory == ShipProfile.shipCategory.blazingHulk)
            {
                return 0;
            }
            int num = this.shield;
            if (this.boostCards.Contains(ShipProfile.EBoostCard.ship2_addShield))
            {
                num++;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.reactorsDamaged))
            {
                // num / 2 + num % 2 halves and rounds up: 3 becomes 2, 4 becomes 2, and 1 stays 1.
                num = num / 2 + num % 2;
            }
            // Halving for a crippled ship stacks with halving for reactor damage, except for
            // tyranids. Example: base 4 plus the added shield card is 5, reactorsDamaged makes it
            // 3, and crippled makes it 2.
            return (!this.Crippled || this.faction == ArmyList.faction.tyranids) ? num : (num / 2 + num % 2);
        }
        set
        {
            this.shield = value;
        }
    }

    public int BaseShield
    {
        get
        {
            return this.shield;
        }
    }

    public int Armor
    {
        get
        {
            // Necron ships under braceForImpact report a fixed 4 in place of the stored value,
            // whether that value is higher or lower. FrontArmor uses the same rule.
            if (this.faction == ArmyList.faction.necron && this.currentOrder == GameManager.orders.braceForImpact)
            {
                return 4;
            }
            return this.armor;
        }
    }

    public int FrontArmor
    {
        get
        {
            if (this.faction == ArmyList.faction.necron && this.currentOrder == GameManager.orders.braceForImpact)
            {
                return 4;
            }
            return this.frontArmor;
        }
    }

    public int BaseTurret
    {
        get
        {
            return this.turret;
        }
    }

    public int Turret
    {
        get
        {
            // Same structure as Shield: 0 for the spore cyst criticals or for hulks, then +1 from
            // the turrets card, then round-up halving for reactor damage and again when crippled
            // unless the ship is tyranid. Shield criticals do not zero turrets.
            if (this.criticalDamages.Contains(GameManager.criticalDamage.sporeCystsInjured) || this.criticalDamages.Contains(GameManager.criticalDamage.sporeCystsRuptured) || this.ShipCategory == ShipProfile.shipCategory.driftingHulk || this.ShipCategory == ShipProfile.shipCategory.blazingHulk)
            {
                return 0;
            }
            int num = this.turret;
            if (this.boostCards.Contains(ShipProfile.EBoostCard.weapon1_turrets))
            {
                num++;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.reactorsDamaged))
            {
                num = num / 2 + num % 2;
            }
            return (!this.Crippled || this.faction == ArmyList.faction.tyranids) ? num : (num / 2 + num % 2);
        }
        set
        {
            this.turret = value;
        }
    }

    public int LeaderShip
    {
        get
        {
            // Each matching critical takes off its penalty once, because Contains ignores extra
            // copies of the same entry in the list.
            int num = this.leaderShip;
            if (this.criticalDamages.Contains(GameManager.criticalDamage.bridgeSmashed))
            {
                num -= 3;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.sepulchreLD))
            {
                num--;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.rupturedPowerCore))
            {
                num -= 2;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.powerSurge))
            {
                num -= 2;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.commandCoreDamaged))
            {
                num -= 3;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.inertialDriveDamaged))
            {
                num--;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.driveDamagedMove))
            {
                num--;
            }
            if (this.criticalDamages.Contains(GameManager.criticalDamage.driveDamagedTurn))
            {
                num--;
            }
            // Only the first card present among ld1, ld2 and ld3 counts, so a ship holding both
            // ld1 and ld3 gets +1, not +4.
            if (this.boostCards.Contains(ShipProfile.EBoostCard.ld1))
            {
                num++;
            }
            else if (this.boostCards.Contains(ShipProfile.EBoostCard.ld2))
            {
                num += 2;
            }
            else if (this.boostCards.Contains(ShipProfile.EBoostCard.ld3))
            {
                num += 3;
            }
            // Clamped to the range 2 to 10: base 8 with bridgeSmashed and powerSurge gives 3, and
            // base 3 with bridgeSmashed gives 2 rather than 0.
            return Mathf.Clamp(num, 2, 10);
        }
        set
        {
            this.leaderShip = value;
        }
    }

    public int baseLeadership
    {
        get
        {
            return this.leaderShip;
        }
    }

    public bool cannotTurn
    {
        get
        {
            // Necron ships may still turn under allAheadFull. lockOn and the three listed
            // criticals block turning for every faction.
            return (this.currentOrder == GameManager.orders.allAheadFull && this.faction != ArmyList.faction.necron) || this.currentOrder == GameManager.orders.lockOn || this.criticalDamages.Contains(GameManager.criticalDamage.engineRoomDamaged) || this.criticalDamages.Contains(GameManager.criticalDamage.dischargeVentWounded) || this.criticalDamages.Contains(GameManager.criticalDamage.driveDamagedTurn);
        }
    }

    [HideInInspector]
    public bool isHulk
    {
        get
        {
            return this.ShipCategory == ShipProfile.shipCategory.driftingHulk || this.ShipCategory == ShipProfile.shipCategory.blazingHulk;
        }
    }

    public bool hasBioPlasma
    {
        get
        {
            // Scans all four arcs and returns at the first lance-type weapon. Unlike hasPortals,
            // it does not check weaponShot.
            foreach (GameObject weapon in this.frontWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    return true;
                }
            }
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    return true;
                }
            }
            foreach (GameObject weapon in this.portsideWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    return true;
                }
            }
            foreach (GameObject weapon in this.starboardWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool hasPortals
    {
        get
        {
            // Only dorsal weapons are scanned, and a portal counts only while it has not fired.
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.portal && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [HideInInspector]
    public bool notInSquadron
    {
        get
        {
            // True when no squadron object is assigned or the ship has been flagged out of it.
            // Start clears that flag when a battle is not being loaded.
            return this.squadron == null || this.outOfSquadron;
        }
    }

    public bool specialCloseAttack()
    {
        // Only uncrippled tyranid ships qualify, and only with an unfired claws or tentacle weapon
        // in the front or dorsal list. The side arcs are not checked.
        if (this.faction == ArmyList.faction.tyranids && !this.Crippled)
        {
            foreach (GameObject weapon in this.frontWeapons)
            {
                if ((weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle) && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    return true;
                }
            }
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                if ((weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle) && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool defenseHasLance
    {
        get
        {
            // This and the two checks below scan only dorsal weapons, and each returns at the
            // first match.
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool defenseHasBattery
    {
        get
        {
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool defenseHasOrdnance
    {
        get
        {
            foreach (GameObject weapon in this.dorsalWeapons)
            {
                // Torpedoes count as ordnance for this check.
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void Awake()
    {
        // The lists start out holding prefabs. Each entry is overwritten in place by its instance,
        // so the prefab name is read first and used to match model children whose names start with
        // it.
        for (int i = 0; i < this.frontWeapons.Count; i++)
        {
            string weaponName = this.frontWeapons[i].name;
            this.frontWeapons[i] = UnityEngine.Object.Instantiate<GameObject>(this.frontWeapons[i]);
            this.frontWeapons[i].GetComponent<ShipWeapon>().owningShip = base.gameObject;
            // Side codes follow the source list: 0 front, 1 starboard, 2 portside, 3 dorsal.
            this.frontWeapons[i].GetComponent<ShipWeapon>().side = 0;
            // Claws and tentacles bind to direct children of modele3D instead of the weapons
            // group, and they do not set hasLongRangeWeapon.
            if (this.frontWeapons[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle || this.frontWeapons[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws)
            {
                for (int j = 0; j < base.gameObject.transform.Find("modele3D").childCount; j++)
                {
                    // Besides prefix matches, a hive ship also binds a child named FRONT_claws,
                    // and a cruiser-class claws weapon binds every child whose name contains
                    // claws.
                    if (base.gameObject.transform.Find("modele3D").GetChild(j).gameObject.name.StartsWith(weaponName) || (this.ShipClass == ShipProfile.shipClass.HIVESHIP && base.gameObject.transform.Find("modele3D").GetChild(j).gameObject.name == "FRONT_claws") || (this.ShipClass == ShipProfile.shipClass.CRUISER && this.frontWeapons[i].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && base.gameObject.transform.Find("modele3D").GetChild(j).gameObject.name.Contains("claws")))
                    {
                        this.frontWeapons[i].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").GetChild(j).gameObject);
                    }
                }
            }
            else
            {
                this.hasLongRangeWeapon = true;
                for (int k = 0; k < base.gameObject.transform.Find("modele3D").Find("weapons").childCount; k++)
                {
                    if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(k).gameObject.name.StartsWith(weaponName))
                    {
                        this.frontWeapons[i].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(k).gameObject);
                        // For matches tagged tourelle only the first child is hidden and the
                        // object itself stays active. Any other match is hidden whole.
                        if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(k).gameObject.CompareTag("tourelle"))
                        {
                            base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(k).GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(k).gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        // Starboard and portside have no claw or tentacle branch: any weapon here sets
        // hasLongRangeWeapon and binds through the weapons group.
        for (int l = 0; l < this.starboardWeapons.Count; l++)
        {
            this.hasLongRangeWeapon = true;
            string weaponName = this.starboardWeapons[l].name;
            this.starboardWeapons[l] = UnityEngine.Object.Instantiate<GameObject>(this.starboardWeapons[l]);
            this.starboardWeapons[l].GetComponent<ShipWeapon>().owningShip = base.gameObject;
            this.starboardWeapons[l].GetComponent<ShipWeapon>().side = 1;
            for (int m = 0; m < base.gameObject.transform.Find("modele3D").Find("weapons").childCount; m++)
            {
                if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(m).gameObject.name.StartsWith(weaponName))
                {
                    this.starboardWeapons[l].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(m).gameObject);
                    if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(m).gameObject.CompareTag("tourelle"))
                    {
                        base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(m).GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(m).gameObject.SetActive(false);
                    }
                }
            }
        }
        for (int n = 0; n < this.portsideWeapons.Count; n++)
        {
            this.hasLongRangeWeapon = true;
            string weaponName = this.portsideWeapons[n].name;
            this.portsideWeapons[n] = UnityEngine.Object.Instantiate<GameObject>(this.portsideWeapons[n]);
            this.portsideWeapons[n].GetComponent<ShipWeapon>().owningShip = base.gameObject;
            this.portsideWeapons[n].GetComponent<ShipWeapon>().side = 2;
            for (int num = 0; num < base.gameObject.transform.Find("modele3D").Find("weapons").childCount; num++)
            {
                if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num).gameObject.name.StartsWith(weaponName))
                {
                    this.portsideWeapons[n].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num).gameObject);
                    if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num).gameObject.CompareTag("tourelle"))
                    {
                        base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num).GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num).gameObject.SetActive(false);
                    }
                }
            }
        }
        for (int num2 = 0; num2 < this.dorsalWeapons.Count; num2++)
        {
            string weaponName = this.dorsalWeapons[num2].name;
            this.dorsalWeapons[num2] = UnityEngine.Object.Instantiate<GameObject>(this.dorsalWeapons[num2]);
            this.dorsalWeapons[num2].GetComponent<ShipWeapon>().owningShip = base.gameObject;
            this.dorsalWeapons[num2].GetComponent<ShipWeapon>().side = 3;
            if (this.dorsalWeapons[num2].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle || this.dorsalWeapons[num2].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws)
            {
                for (int num3 = 0; num3 < base.gameObject.transform.Find("modele3D").childCount; num3++)
                {
                    if (base.gameObject.transform.Find("modele3D").GetChild(num3).gameObject.name.StartsWith(weaponName) || (this.ShipClass == ShipProfile.shipClass.HIVESHIP && base.gameObject.transform.Find("modele3D").GetChild(num3).gameObject.name == "FRONT_claws") || (this.ShipClass == ShipProfile.shipClass.CRUISER && this.dorsalWeapons[num2].GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && base.gameObject.transform.Find("modele3D").GetChild(num3).gameObject.name.Contains("claws")))
                    {
                        this.dorsalWeapons[num2].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").GetChild(num3).gameObject);
                    }
                }
            }
            else
            {
                this.hasLongRangeWeapon = true;
                for (int num4 = 0; num4 < base.gameObject.transform.Find("modele3D").Find("weapons").childCount; num4++)
                {
                    if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num4).gameObject.name.StartsWith(weaponName))
                    {
                        this.dorsalWeapons[num2].GetComponent<ShipWeapon>().weaponObjects.Add(base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num4).gameObject);
                        if (base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num4).gameObject.CompareTag("tourelle"))
                        {
                            base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num4).GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            base.gameObject.transform.Find("modele3D").Find("weapons").GetChild(num4).gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        // Every child of the motors group is hidden when that group exists. Models without one
        // skip this step.
        if (base.gameObject.transform.Find("modele3D").Find("motors") != null)
        {
            for (int num5 = 0; num5 < base.gameObject.transform.Find("modele3D").Find("motors").childCount; num5++)
            {
                base.gameObject.transform.Find("modele3D").Find("motors").GetChild(num5).gameObject.SetActive(false);
            }
        }
        // Set from HullPoints, so boost cards already present when Awake runs are included in the
        // starting hull.
        this.currentHP = this.HullPoints;
    }

    public void Start()
    {
        // When a battle is being loaded, the per-battle state is kept as it stands. Otherwise it
        // is reset so the ship starts with no order, no criticals, no blast penalty and full
        // HullPoints.
        if (!nextLevelName.battleLoaded)
        {
            this.currentOrder = GameManager.orders.none;
            this.criticalDamages.Clear();
            this.goneThroughBlastMarker = false;
            this.outOfSquadron = false;
            this.hasToReload = false;
            this.currentHP = this.HullPoints;
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        // Contacts are handled only in turn phase 0, only for the unit currently being moved by
        // its owner, and only on the client whose player ID matches the owner's externalID or in
        // offline mode. Every other client ignores the contact.
        if (GameManager.singleton.turnPhase == 0 && GameManager.singleton.currentPlayer == this.owner && GameManager.singleton.currentUnit == base.gameObject && (PhotonNetwork.offlineMode || this.owner.externalID == PhotonNetwork.player.ID))
        {
            if (collider.gameObject.name == "TableLimit")
            {
                // Leaving the table hands the ship to outOfTable and skips the other checks.
                GameManager.singleton.outOfTable(base.gameObject);
                return;
            }
            if (collider.gameObject.CompareTag("blast") || (collider.gameObject.CompareTag("celestial") && collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.cloud))
            {
                // The flag makes the blast penalty apply once: the first blast marker or cloud
                // sets it, and later contacts do nothing until Start clears it. A non-necron ship
                // with zero Shield also triggers a collision calculation.
                if (!this.goneThroughBlastMarker)
                {
                    this.goneThroughBlastMarker = true;
                    if (this.Shield == 0 && this.faction != ArmyList.faction.necron)
                    {
                        GameManager.singleton.calculateCollision(base.gameObject);
                    }
                    // The compass UI and the movement display are refreshed because Speed now
                    // includes the blast penalty.
                    base.gameObject.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
                    if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit == base.gameObject && (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == GameManager.singleton.currentPlayer.externalID))
                    {
                        GameManager.singleton.ShowMovement(base.gameObject);
                    }
                }
            }
            else if (base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f && collider.gameObject.CompareTag("celestial") && (collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField) && base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f && !this.encounteredAsteroids.Contains(collider.gameObject))
            {
                // Each asteroid or minefield is recorded, so collisionWithAsteroid runs once per
                // object and only after the ship has moved this turn.
                this.encounteredAsteroids.Add(collider.gameObject);
                GameManager.singleton.collisionWithAsteroid(base.gameObject, collider.gameObject);
            }
            // Checked separately from the blast and asteroid branches, so ordnance contact can be
            // reported in the same callback.
            if (collider.gameObject.CompareTag("ordnance") && base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f)
            {
                collider.gameObject.GetComponent<OrdnanceProfile>().encounterShip(base.gameObject);
            }
        }
    }

    public void OnTriggerStay(Collider collider)
    {
        // Repeats the enter logic on each physics step while the overlap lasts, except for the
        // table limit check, so contacts that already existed when the ship started moving are
        // still handled. The blast flag and encounteredAsteroids keep those events to one each,
        // while ordnance contact calls encounterShip on every step it persists.
        if (GameManager.singleton.turnPhase == 0 && GameManager.singleton.currentPlayer == this.owner && GameManager.singleton.currentUnit == base.gameObject && (PhotonNetwork.offlineMode || this.owner.externalID == PhotonNetwork.player.ID))
        {
            if (collider.gameObject.CompareTag("blast") || (collider.gameObject.CompareTag("celestial") && collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.cloud))
            {
                if (!this.goneThroughBlastMarker)
                {
                    this.goneThroughBlastMarker = true;
                    if (this.Shield == 0 && this.faction != ArmyList.faction.necron)
                    {
                        GameManager.singleton.calculateCollision(base.gameObject);
                    }
                    base.gameObject.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
                    if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit == base.gameObject && (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == GameManager.singleton.currentPlayer.externalID))
                    {
                        GameManager.singleton.ShowMovement(base.gameObject);
                    }
                }
            }
            else if (base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f && collider.gameObject.CompareTag("celestial") && (collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField) && base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f && !this.encounteredAsteroids.Contains(collider.gameObject))
            {
                this.encounteredAsteroids.Add(collider.gameObject);
                GameManager.singleton.collisionWithAsteroid(base.gameObject, collider.gameObject);
            }
            if (collider.gameObject.CompareTag("ordnance") && base.gameObject.GetComponent<CurrentState>().movedThisTurn > 0f)
            {
                collider.gameObject.GetComponent<OrdnanceProfile>().encounterShip(base.gameObject);
            }
        }
    }

    public List<GameManager.criticalDamage> repairableCritDamage()
    {
        // Returns a new list, so callers can change it without touching criticalDamages. The
        // predicate removes the listed criticals and keeps any repeated entries of the others.
        List<GameManager.criticalDamage> list = new List<GameManager.criticalDamage>();
        list.Clear();
        list.AddRange(this.criticalDamages);
        list.RemoveAll((GameManager.criticalDamage crit) => crit == GameManager.criticalDamage.bridgeSmashed || crit == GameManager.criticalDamage.shieldsCollapse || crit == GameManager.criticalDamage.sporeCystsRuptured || crit == GameManager.criticalDamage.shieldsDestroyed || crit == GameManager.criticalDamage.sepulchreLD || crit == GameManager.criticalDamage.sepulchreOrder || crit == GameManager.criticalDamage.commandCoreDamaged || crit == GameManager.criticalDamage.powerSurge || crit == GameManager.criticalDamage.rupturedPowerCore);
        return list;
    }

    public GameObject insideAsteroid()
    {
        List<Collider> list = new List<Collider>();
        // A 0.1-unit sphere at the ship's pivot tests the centre point rather than the whole hull.
        // The method returns the first asteroid or minefield in the order the overlap reports, or
        // null.
        list.AddRange(Physics.OverlapSphere(base.gameObject.transform.position, 0.1f));
        foreach (Collider current in list)
        {
            if (current.gameObject.CompareTag("celestial") && (current.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || current.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField))
            {
                return current.gameObject;
            }
        }
        return null;
    }

    public void Update()
    {
        // Checked every frame. achiv latches after the first unlock, so each ShipProfile requests
        // the achievement once, as soon as numberOfShipsKilled reaches 3.
        if (!this.achiv && this.numberOfShipsKilled >= 3)
        {
            GameManager.singleton.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
            this.achiv = true;
        }
    }

    public enum shipCategory
    {
        defense,
        battleship,
        cruiser,
        escorter,
        driftingHulk,
        blazingHulk
    }

    public enum shipClass
    {
        EMPEROR,
        RETRIBUTION,
        MARS,
        OVERLORD,
        LUNAR,
        TYRANT,
        DOMINATOR,
        GOTHIC,
        DICTATOR,
        DAUNTLESS,
        SWORD,
        FIRESTORM,
        COBRA,
        BATTLEBARGE,
        STRIKE,
        HUNTER,
        GLADIUS,
        NOVA,
        HIVESHIP,
        CRUISER,
        KRAKEN,
        VANGUARD,
        ESCORT,
        STATION,
        DOCK,
        DEFENSE,
        TRANSPORT,
        FIRESHIP,
        SYSTEM,
        MONITOR,
        RETALIATION,
        DOMINION,
        TOMBSHIP,
        SCYTHE,
        SHROUD,
        JACKAL,
        DIRGE,
        MOON,
        DESPOILER,
        DESOLATOR,
        REPULSIVE,
        STYX,
        HADES,
        ACHERON,
        DEVASTATION,
        MURDER,
        CARNAGE,
        SLAUGHTER,
        IDOLATOR,
        INFIDEL,
        ICONOCLAST,
        PLANET_KILLER
    }

    public enum EBoostCard
    {
        ld1,
        ld2,
        ld3,
        crew1_gunnery,
        crew2_engines,
        crew3_trimsman,
        crew4_pilots,
        crew5_discipline,
        crew6_elitCommand,
        engine1_secReactors,
        engine2_evasiveJets,
        engine3_thrusters,
        engine4_arrester,
        engine5_powerRelays,
        engine6_naviShields,
        ship1_sensor,
        ship2_addShield,
        ship3_damageControl,
        ship4_reinforcedHull,
        ship5_logicEngine,
        ship6_overloadShield,
        weapon1_turrets,
        weapon2_turboWeapons,
        weapon3_targetingMatrix,
        weapon4_autoLoaders,
        weapon5_fireControl,
        weapon6_motionTracking
    }

    /// <summary>
    /// Read by capitalShip and isHulk. A hulk category also zeroes Shield and Turret and switches
    /// Speed to the allAheadDistance rule.
    /// </summary>
    public ShipProfile.shipCategory ShipCategory;

    public ShipProfile.shipClass ShipClass;

    public float baseSize;

    /// <summary>
    /// Base hull value. HullPoints reads it with the card bonus, while Crippled and BaseHP use it
    /// raw.
    /// </summary>
    [SerializeField]
    private int HP;

    /// <summary>
    /// Initialized from HullPoints in Awake, and again in Start when a battle is not being loaded.
    /// </summary>
    public int currentHP;

    [SerializeField]
    private float speed;

    /// <summary>
    /// Set by the trigger callbacks and cleared by Start. It costs 5 speed unless exempted, and for
    /// hulks it lowers the allAheadDistance-based speed.
    /// </summary>
    [HideInInspector]
    public bool goneThroughBlastMarker;

    [SerializeField]
    private float toTurn;

    [HideInInspector]
    public float ToTurnBis;

    [SerializeField]
    private float maxRotation;

    [SerializeField]
    private int shield;

    public int armor;

    public int frontArmor;

    [SerializeField]
    private int turret;

    [SerializeField]
    private int leaderShip;

    public bool hasTerminator;

    [HideInInspector]
    public bool hasToReload;

    public GameObject squadron;

    [HideInInspector]
    public bool outOfSquadron;

    [HideInInspector]
    public GameObject nearestSquadShip;

    public GameObject orbitAround;

    [HideInInspector]
    public bool willEncounterDanger;

    [SerializeField]
    public List<GameObject> frontWeapons = new List<GameObject>();

    [SerializeField]
    public List<GameObject> starboardWeapons = new List<GameObject>();

    [SerializeField]
    public List<GameObject> portsideWeapons = new List<GameObject>();

    [SerializeField]
    public List<GameObject> dorsalWeapons = new List<GameObject>();

    /// <summary>
    /// Set in Awake whenever any weapon outside the claw and tentacle branch is bound. Nothing in
    /// this class clears it.
    /// </summary>
    [HideInInspector]
    public bool hasLongRangeWeapon;

    /// <summary>
    /// Every reader in this class tests it with Contains, so only presence matters, not the count
    /// or order of entries.
    /// </summary>
    public List<GameManager.criticalDamage> criticalDamages = new List<GameManager.criticalDamage>();

    public List<ShipProfile.EBoostCard> boostCards = new List<ShipProfile.EBoostCard>();

    /// <summary>
    /// Lets each asteroid or minefield trigger collisionWithAsteroid once. Nothing in this class
    /// clears it.
    /// </summary>
    [HideInInspector]
    public List<GameObject> encounteredAsteroids = new List<GameObject>();

    /// <summary>
    /// Not changed in this class. Update reads it for the kill achievement.
    /// </summary>
    [HideInInspector]
    public int numberOfShipsKilled;

    private bool achiv;
}
