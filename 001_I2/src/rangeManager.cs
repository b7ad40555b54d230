/*
 * Shows the weapon ranges of one selected ship as four arc displays, a full-circle Necron display
 * and sixteen animated diagonal line segments. setShip drives everything. It stops any running
 * animation, clears every arc's tier flags and hides all displays. Unless the ship is a hulk, it
 * then places the manager on the ship and passes each usable weapon to addOneWeapon, which ORs
 * range tiers and colour flags into the rangeLine components and switches their objects on. Those
 * flags are the shared state that the showStraightLines coroutine reads to decide which diagonal
 * segments grow and in which colour, and Awake must run first because every other method uses the
 * components it caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Manages the display of the rang of all ship weapons
/// </summary>
public class rangeManager : MonoBehaviour
{
    /// <summary>
    /// The ship currently selected to display its range
    /// </summary>
    [HideInInspector]
    public GameObject ship;
    /// <summary>
    /// The rangeLine (circular) in the front arc of the ship
    /// </summary>
    private rangeLine rangesProw;
    /// <summary>
    /// The rangeLine (circular) in the starboard arc of the ship
    /// </summary>
    private rangeLine rangesStarboard;
    /// <summary>
    /// The rangeLine (circular) in the protside arc of the ship
    /// </summary>
    private rangeLine rangesPortside;
    /// <summary>
    /// The rangeLine (circular) in the back arc of the ship
    /// </summary>
    private rangeLine rangesBack;
    /// <summary>
    /// The rangeLine (circular) in the all arc of the Necron Ship, when its weapon is on full
    /// </summary>
    private rangeLine rangeNecron;
    /// <summary>
    /// The line of ranges displayed in the North East arc
    /// </summary>
    private GCLineRenderer NE01, NE02, NE03, NE04;
    /// <summary>
    /// The line of ranges displayed in the North West arc
    /// </summary>
    private GCLineRenderer NO01, NO02, NO03, NO04;
    /// <summary>
    /// The line of ranges displayed in the South East arc
    /// </summary>
    private GCLineRenderer SE01, SE02, SE03, SE04;
    /// <summary>
    /// The line of ranges displayed in South West arc
    /// </summary>
    private GCLineRenderer SO01, SO02, SO03, SO04;


    /// <summary>
    /// Caches the five arc components and the sixteen straight-line renderers by fixed child names;
    /// the lines sit under a child called straightLines, four per diagonal, numbered 01 to 04 by
    /// how far out their end point reaches. If any named child is absent, transform.Find returns
    /// null and the following .gameObject access throws, so the object's hierarchy must match these
    /// names exactly.
    /// </summary>
    void Awake()
    {
        rangesProw = transform.Find("prowArc").gameObject.GetComponent<rangeLine>();
        rangesStarboard = transform.Find("starboardArc").gameObject.GetComponent<rangeLine>();
        rangesPortside = transform.Find("portsideArc").gameObject.GetComponent<rangeLine>();
        rangesBack = transform.Find("backArc").gameObject.GetComponent<rangeLine>();
        rangeNecron = transform.Find("fullNecronArc").gameObject.GetComponent<rangeLine>();

        // Each diagonal name pairs N or S with E or O; showStraightLines places NE at positive x
        // and z, NO at negative x and positive z, SE at positive x and negative z, and SO at
        // negative x and z.
        NE01 = transform.Find("straightLines").Find("NE01").gameObject.GetComponent<GCLineRenderer>();
        NE02 = transform.Find("straightLines").Find("NE02").gameObject.GetComponent<GCLineRenderer>();
        NE03 = transform.Find("straightLines").Find("NE03").gameObject.GetComponent<GCLineRenderer>();
        NE04 = transform.Find("straightLines").Find("NE04").gameObject.GetComponent<GCLineRenderer>();

        NO01 = transform.Find("straightLines").Find("NO01").gameObject.GetComponent<GCLineRenderer>();
        NO02 = transform.Find("straightLines").Find("NO02").gameObject.GetComponent<GCLineRenderer>();
        NO03 = transform.Find("straightLines").Find("NO03").gameObject.GetComponent<GCLineRenderer>();
        NO04 = transform.Find("straightLines").Find("NO04").gameObject.GetComponent<GCLineRenderer>();

        SE01 = transform.Find("straightLines").Find("SE01").gameObject.GetComponent<GCLineRenderer>();
        SE02 = transform.Find("straightLines").Find("SE02").gameObject.GetComponent<GCLineRenderer>();
        SE03 = transform.Find("straightLines").Find("SE03").gameObject.GetComponent<GCLineRenderer>();
        SE04 = transform.Find("straightLines").Find("SE04").gameObject.GetComponent<GCLineRenderer>();

        SO01 = transform.Find("straightLines").Find("SO01").gameObject.GetComponent<GCLineRenderer>();
        SO02 = transform.Find("straightLines").Find("SO02").gameObject.GetComponent<GCLineRenderer>();
        SO03 = transform.Find("straightLines").Find("SO03").gameObject.GetComponent<GCLineRenderer>();
        SO04 = transform.Find("straightLines").Find("SO04").gameObject.GetComponent<GCLineRenderer>();
    }

    /// <summary>
    /// Change the current ship selected and display its ranges
    /// </summary>
    /// <param name="selectedShip"></param>
    public void setShip(GameObject selectedShip)
    {
        // Stopping the previous showStraightLines run first keeps an old animation from writing
        // line points after they are reset below. The ranges arrays are replaced with fresh
        // all-false arrays and the battery flags are cleared because addOneWeapon only ORs flags
        // on and never off, so without this reset the previous ship's tiers would carry over.
        StopAllCoroutines();

        //reset ranges and deactivate all ranges
        rangesProw.ranges = new bool[4];
        rangesStarboard.ranges = new bool[4];
        rangesPortside.ranges = new bool[4];
        rangesBack.ranges = new bool[4];

        rangesProw.battery15 = false;
        rangesStarboard.battery15 = false;
        rangesPortside.battery15 = false;
        rangesBack.battery15 = false;

        rangesProw.battery45 = false;
        rangesStarboard.battery45 = false;
        rangesPortside.battery45 = false;
        rangesBack.battery45 = false;

        rangesProw.battery60 = false;
        rangesStarboard.battery60 = false;
        rangesPortside.battery60 = false;
        rangesBack.battery60 = false;

        // Every arc object is hidden here, and addOneWeapon turns back on only the arcs that some
        // remaining weapon covers; later steps use activeSelf as the record of which arcs are in
        // use. The Necron display has no flags here, so hiding it is its whole reset.
        transform.Find("prowArc").gameObject.SetActive(false);
        transform.Find("starboardArc").gameObject.SetActive(false);
        transform.Find("portsideArc").gameObject.SetActive(false);
        transform.Find("backArc").gameObject.SetActive(false);
        transform.Find("fullNecronArc").gameObject.SetActive(false);

        // Each segment's end point goes back to the origin so that no line keeps the length it had
        // for the previous ship.
        NE01.points[1] = Vector3.zero;
        NE02.points[1] = Vector3.zero;
        NE03.points[1] = Vector3.zero;
        NE04.points[1] = Vector3.zero;

        NO01.points[1] = Vector3.zero;
        NO02.points[1] = Vector3.zero;
        NO03.points[1] = Vector3.zero;
        NO04.points[1] = Vector3.zero;

        SE01.points[1] = Vector3.zero;
        SE02.points[1] = Vector3.zero;
        SE03.points[1] = Vector3.zero;
        SE04.points[1] = Vector3.zero;

        SO01.points[1] = Vector3.zero;
        SO02.points[1] = Vector3.zero;
        SO03.points[1] = Vector3.zero;
        SO04.points[1] = Vector3.zero;

        NE01.gameObject.SetActive(false);
        NE02.gameObject.SetActive(false);
        NE03.gameObject.SetActive(false);
        NE04.gameObject.SetActive(false);
        NO01.gameObject.SetActive(false);
        NO02.gameObject.SetActive(false);
        NO03.gameObject.SetActive(false);
        NO04.gameObject.SetActive(false);
        SE01.gameObject.SetActive(false);
        SE02.gameObject.SetActive(false);
        SE03.gameObject.SetActive(false);
        SE04.gameObject.SetActive(false);
        SO01.gameObject.SetActive(false);
        SO02.gameObject.SetActive(false);
        SO03.gameObject.SetActive(false);
        SO04.gameObject.SetActive(false);

        // The ship is stored even when it is a hulk, but updatePosition checks isHulk again, so
        // the manager does not follow a hulk.
        ship = selectedShip;

        // A hulk ends here with all arcs and lines hidden and no animation started.
        if (ship.GetComponent<ShipProfile>().isHulk)
            return;

        // This runs before the arc updates at the end of this method, so those updates find the
        // manager already at the ship's position and rotation.
        updatePosition();

        //enable range displayer in concern with weapons on ship
        ShipProfile profile = ship.GetComponent<ShipProfile>();
        // The list a weapon sits in only decides which critical damages can disable it; the arcs
        // it lights come from the weapon's own arcOfFire in addOneWeapon. A whole list is skipped
        // when either of its two armament criticals is present, and within a list batteries are
        // dropped on batteryWeaponsDamaged, lances on either lance critical, and any weapon
        // flagged NoRangeDisplay. For example, a lance in frontWeapons with arcOfFire full still
        // lights all four arcs on a ship whose only critical is portsideArmamentDamaged.
        if (!profile.criticalDamages.Contains(GameManager.criticalDamage.prowArmamentDamaged) && !profile.criticalDamages.Contains(GameManager.criticalDamage.prowArmamentWounded))
            foreach (GameObject weapon in profile.frontWeapons)
            {
                ShipWeapon weaponProfile = weapon.GetComponent<ShipWeapon>();
                if (weaponProfile.type == ShipWeapon.weaponType.battery && profile.criticalDamages.Contains(GameManager.criticalDamage.batteryWeaponsDamaged))
                    continue;
                if (weaponProfile.type == ShipWeapon.weaponType.lance && (profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamaged) || profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamagedBis)))
                    continue;
                if (weaponProfile.NoRangeDisplay)
                    continue;
                addOneWeapon(weaponProfile);
            }

        // Same filtering as the front list, gated by the two portside criticals.
        if (!profile.criticalDamages.Contains(GameManager.criticalDamage.portsideArmamentDamaged) && !profile.criticalDamages.Contains(GameManager.criticalDamage.portArmamentWounded))
            foreach (GameObject weapon in profile.portsideWeapons)
            {
                ShipWeapon weaponProfile = weapon.GetComponent<ShipWeapon>();
                if (weaponProfile.type == ShipWeapon.weaponType.battery && profile.criticalDamages.Contains(GameManager.criticalDamage.batteryWeaponsDamaged))
                    continue;
                if (weaponProfile.type == ShipWeapon.weaponType.lance && (profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamaged) || profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamagedBis)))
                    continue;
                if (weaponProfile.NoRangeDisplay)
                    continue;
                addOneWeapon(weaponProfile);
            }

        // Same filtering again, gated by the two starboard criticals.
        if (!profile.criticalDamages.Contains(GameManager.criticalDamage.starboardArmamentDamaged) && !profile.criticalDamages.Contains(GameManager.criticalDamage.starBoardArmamentWounded))
            foreach (GameObject weapon in profile.starboardWeapons)
            {
                ShipWeapon weaponProfile = weapon.GetComponent<ShipWeapon>();
                if (weaponProfile.type == ShipWeapon.weaponType.battery && profile.criticalDamages.Contains(GameManager.criticalDamage.batteryWeaponsDamaged))
                    continue;
                if (weaponProfile.type == ShipWeapon.weaponType.lance && (profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamaged) || profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamagedBis)))
                    continue;
                if (weaponProfile.NoRangeDisplay)
                    continue;
                addOneWeapon(weaponProfile);
            }

        // The dorsal list has no arc of its own: its weapons reach the display only through their
        // arcOfFire values, gated here by the dorsal and thorax criticals.
        if (!profile.criticalDamages.Contains(GameManager.criticalDamage.dorsalArmamentDamaged) && !profile.criticalDamages.Contains(GameManager.criticalDamage.thoraxArmamentWounded))
            foreach (GameObject weapon in profile.dorsalWeapons)
            {
                ShipWeapon weaponProfile = weapon.GetComponent<ShipWeapon>();
                if (weaponProfile.type == ShipWeapon.weaponType.battery && profile.criticalDamages.Contains(GameManager.criticalDamage.batteryWeaponsDamaged))
                    continue;
                if (weaponProfile.type == ShipWeapon.weaponType.lance && (profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamaged) || profile.criticalDamages.Contains(GameManager.criticalDamage.lancesDamagedBis)))
                    continue;
                if (weaponProfile.NoRangeDisplay)
                    continue;
                addOneWeapon(weaponProfile);
            }

        // At this point an arc object is active only if addOneWeapon accepted at least one weapon
        // for it, so activeSelf serves as the has-weapons test and arcs without weapons are not
        // updated. The Necron arc is active only when a starpulse or sepulchre weapon has
        // arcOfFire full.
        if (transform.Find("prowArc").gameObject.activeSelf)
            rangesProw.updatePosition();
        if (transform.Find("starboardArc").gameObject.activeSelf)
            rangesStarboard.updatePosition();
        if (transform.Find("portsideArc").gameObject.activeSelf)
            rangesPortside.updatePosition();
        if (transform.Find("backArc").gameObject.activeSelf)
            rangesBack.updatePosition();
        if (transform.Find("fullNecronArc").gameObject.activeSelf)
            rangeNecron.updatePosition();

        // The animation starts only after all flags are final, because the coroutine reads them at
        // the start of each phase. The StopAllCoroutines call at the top of this method ends it
        // early when another ship is chosen.
        StartCoroutine(showStraightLines());
    }

    /// <summary>
    /// Add one weapon to the rangeManager
    /// </summary>
    /// <param name="weapon"></param>
    void addOneWeapon(ShipWeapon weapon)
    {
        // Flags are only ORed on, so calling this once per weapon builds the union over all the
        // ship's weapons. Battery, bombardment and lightningarc weapons always set tiers 0 and 1
        // and battery15, whatever their range. Any other type sets only the tier whose value
        // equals its range exactly, so a range other than 15, 30, 45 or 60 sets no tier, though
        // the arc object is still switched on. For example, a front battery of range 45 sets prow
        // tiers 0, 1 and 2 plus battery15 and battery45, while a front lance of range 30 sets only
        // tier 1.
        if (weapon.arcOfFire == GameManager.weaponArcs.front || weapon.arcOfFire == GameManager.weaponArcs.frontAndSides || weapon.arcOfFire == GameManager.weaponArcs.full)
        {
            transform.Find("prowArc").gameObject.SetActive(true);
            rangesProw.ranges[0] = rangesProw.ranges[0] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 15;
            rangesProw.ranges[1] = rangesProw.ranges[1] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 30;
            rangesProw.ranges[2] = rangesProw.ranges[2] || weapon.range == 45;
            rangesProw.ranges[3] = rangesProw.ranges[3] || weapon.range == 60;
            rangesProw.battery15 = rangesProw.battery15 || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc;
            // Because && binds tighter than ||, battery45 becomes true only for a battery-like
            // weapon whose range is exactly 45; battery60 on the next line follows the same rule
            // for 60.
            rangesProw.battery45 = rangesProw.battery45 || weapon.range == 45 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
            rangesProw.battery60 = rangesProw.battery60 || weapon.range == 60 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
        }

        // Starboard is covered by starboard, frontAndSides, full and bothSides, so a bothSides
        // weapon lights both side arcs but not the prow.
        if (weapon.arcOfFire == GameManager.weaponArcs.starboard || weapon.arcOfFire == GameManager.weaponArcs.frontAndSides || weapon.arcOfFire == GameManager.weaponArcs.full || weapon.arcOfFire == GameManager.weaponArcs.bothSides)
        {
            transform.Find("starboardArc").gameObject.SetActive(true);
            rangesStarboard.ranges[0] = rangesStarboard.ranges[0] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 15;
            rangesStarboard.ranges[1] = rangesStarboard.ranges[1] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 30;
            rangesStarboard.ranges[2] = rangesStarboard.ranges[2] || weapon.range == 45;
            rangesStarboard.ranges[3] = rangesStarboard.ranges[3] || weapon.range == 60;
            rangesStarboard.battery15 = rangesStarboard.battery15 || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc;
            rangesStarboard.battery45 = rangesStarboard.battery45 || weapon.range == 45 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
            rangesStarboard.battery60 = rangesStarboard.battery60 || weapon.range == 60 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
        }

        // Portside uses the same four arc values as starboard, with portside in place of
        // starboard.
        if (weapon.arcOfFire == GameManager.weaponArcs.portside || weapon.arcOfFire == GameManager.weaponArcs.frontAndSides || weapon.arcOfFire == GameManager.weaponArcs.full || weapon.arcOfFire == GameManager.weaponArcs.bothSides)
        {
            transform.Find("portsideArc").gameObject.SetActive(true);
            rangesPortside.ranges[0] = rangesPortside.ranges[0] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 15;
            rangesPortside.ranges[1] = rangesPortside.ranges[1] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 30;
            rangesPortside.ranges[2] = rangesPortside.ranges[2] || weapon.range == 45;
            rangesPortside.ranges[3] = rangesPortside.ranges[3] || weapon.range == 60;
            rangesPortside.battery15 = rangesPortside.battery15 || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc;
            rangesPortside.battery45 = rangesPortside.battery45 || weapon.range == 45 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
            rangesPortside.battery60 = rangesPortside.battery60 || weapon.range == 60 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
        }

        // Only a full arc reaches the back, and only inside this block can the Necron display be
        // switched on, by a starpulse or sepulchre weapon. Such a weapon also activates the other
        // three arcs through the blocks above, even if its range matches no tier.
        if (weapon.arcOfFire == GameManager.weaponArcs.full)
        {
            transform.Find("backArc").gameObject.SetActive(true);
            rangesBack.ranges[0] = rangesBack.ranges[0] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 15;
            rangesBack.ranges[1] = rangesBack.ranges[1] || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc || weapon.range == 30;
            rangesBack.ranges[2] = rangesBack.ranges[2] || weapon.range == 45;
            rangesBack.ranges[3] = rangesBack.ranges[3] || weapon.range == 60;
            rangesBack.battery15 = rangesBack.battery15 || weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc;
            rangesBack.battery45 = rangesBack.battery45 || weapon.range == 45 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);
            rangesBack.battery60 = rangesBack.battery60 || weapon.range == 60 && (weapon.type == ShipWeapon.weaponType.battery || weapon.type == ShipWeapon.weaponType.bombardment || weapon.type == ShipWeapon.weaponType.lightningarc);

            if (weapon.type == ShipWeapon.weaponType.starpulse || weapon.type == ShipWeapon.weaponType.sepulchre)
                transform.Find("fullNecronArc").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Move the rangeManager at the same place of the current ship
    /// </summary>
    public void updatePosition()
    {
        // Copies the ship's world position and rotation onto the manager, so the arc and line
        // objects, being its children, line up with the ship's heading. It does nothing before a
        // ship has been set or when the ship is a hulk, and the manager then stays where it was.
        if (ship == null || ship.GetComponent<ShipProfile>().isHulk)
            return;
        transform.position = ship.transform.position;
        transform.rotation = ship.transform.rotation;
    }

    /// <summary>
    /// Show the straight lines indicating ranges
    /// </summary>
    /// <returns></returns>
    IEnumerator showStraightLines()
    {
        // Grows the four diagonals in four phases of 0.25 seconds each, one segment tier per
        // phase, with timer accumulating frame time across all phases. Each diagonal borders two
        // arcs: NE lies between prow and starboard, NO between prow and portside, SE between back
        // and starboard, and SO between back and portside. A segment is therefore shown when
        // either neighbouring arc has its tier or any higher tier.
        float timer = 0;

        // Segment 01 shows if either neighbouring arc has any tier at all. It is blue when either
        // carries a battery-like weapon, since battery15 marks those, and white otherwise.
        NE01.gameObject.SetActive(rangesProw.ranges[0] || rangesStarboard.ranges[0] || rangesProw.ranges[1] || rangesStarboard.ranges[1] || rangesProw.ranges[2] || rangesStarboard.ranges[2] || rangesProw.ranges[3] || rangesStarboard.ranges[3]);
        Color color;
        if (rangesProw.battery15 || rangesStarboard.battery15)
            color = GameManager.singleton.blueColor;
        else
            color = Color.white;
        NE01.color = color;

        NO01.gameObject.SetActive(rangesProw.ranges[0] || rangesPortside.ranges[0] || rangesProw.ranges[1] || rangesPortside.ranges[1] || rangesProw.ranges[2] || rangesPortside.ranges[2] || rangesProw.ranges[3] || rangesPortside.ranges[3]);
        if (rangesProw.battery15 || rangesPortside.battery15)
            color = GameManager.singleton.blueColor;
        else
            color = Color.white;
        NO01.color = color;

        SE01.gameObject.SetActive(rangesBack.ranges[0] || rangesStarboard.ranges[0] || rangesBack.ranges[1] || rangesStarboard.ranges[1] || rangesBack.ranges[2] || rangesStarboard.ranges[2] || rangesBack.ranges[3] || rangesStarboard.ranges[3]);
        if (rangesBack.battery15 || rangesStarboard.battery15)
            color = GameManager.singleton.blueColor;
        else
            color = Color.white;
        SE01.color = color;

        SO01.gameObject.SetActive(rangesBack.ranges[0] || rangesPortside.ranges[0] || rangesBack.ranges[1] || rangesPortside.ranges[1] || rangesBack.ranges[2] || rangesPortside.ranges[2] || rangesBack.ranges[3] || rangesPortside.ranges[3]);
        if (rangesBack.battery15 || rangesPortside.battery15)
            color = GameManager.singleton.blueColor;
        else
            color = Color.white;
        SO01.color = color;

        // Mathf.Lerp clamps its fraction to 0..1, so timer * 4 maps 0 to 0.25 seconds onto 0 to
        // 10.61 units; at timer 0.1 the end point is 0.4 × 10.61 ≈ 4.24 on both x and z. The point
        // (10.61, 0, 10.61) lies sqrt(2 × 10.61²) ≈ 15.0 from the origin, the distance of tier 0.
        // The later ends of 21.21, 31.82 and 42.43 likewise lie about 30, 45 and 60 away.
        while (timer <= 0.25f)
        {
            float range = Mathf.Lerp(0, 10.61f, timer * 4);
            NE01.points[1] = new Vector3(range, 0, range);
            NO01.points[1] = new Vector3(-range, 0, range);
            SE01.points[1] = new Vector3(range, 0, -range);
            SO01.points[1] = new Vector3(-range, 0, -range);

            // timer keeps any overshoot past 0.25, so the next phase starts slightly advanced
            // rather than exactly at its beginning.
            timer += Time.deltaTime * 1;
            yield return null;
        }

        // The loop can end one frame short of full length; a last frame at timer 0.24 draws 0.96 ×
        // 10.61 ≈ 10.19. These assignments snap each end to the full 10.61.
        NE01.points[1] = new Vector3(10.61f, 0, 10.61f);
        NO01.points[1] = new Vector3(-10.61f, 0, 10.61f);
        SE01.points[1] = new Vector3(10.61f, 0, -10.61f);
        SO01.points[1] = new Vector3(-10.61f, 0, -10.61f);

        // Segment 02 needs tier 1 or higher on a neighbouring arc and is always white, because no
        // battery flag exists for this tier.
        NE02.gameObject.SetActive(rangesProw.ranges[1] || rangesStarboard.ranges[1] || rangesProw.ranges[2] || rangesStarboard.ranges[2] || rangesProw.ranges[3] || rangesStarboard.ranges[3]);
        color = Color.white;
        NE02.color = color;

        NO02.gameObject.SetActive(rangesProw.ranges[1] || rangesPortside.ranges[1] || rangesProw.ranges[2] || rangesPortside.ranges[2] || rangesProw.ranges[3] || rangesPortside.ranges[3]);
        color = Color.white;
        NO02.color = color;

        SE02.gameObject.SetActive(rangesBack.ranges[1] || rangesStarboard.ranges[1] || rangesBack.ranges[2] || rangesStarboard.ranges[2] || rangesBack.ranges[3] || rangesStarboard.ranges[3]);
        color = Color.white;
        SE02.color = color;

        SO02.gameObject.SetActive(rangesBack.ranges[1] || rangesPortside.ranges[1] || rangesBack.ranges[2] || rangesPortside.ranges[2] || rangesBack.ranges[3] || rangesPortside.ranges[3]);
        color = Color.white;
        SO02.color = color;

        // This phase runs from timer 0.25 to 0.5. Subtracting 0.25 before scaling by 4 restarts
        // the fraction at 0, so at timer 0.375 the end is halfway, about 15.91.
        while (timer <= 0.5f)
        {
            float range = Mathf.Lerp(10.61f, 21.21f, (timer - 0.25f) * 4);
            NE02.points[1] = new Vector3(range, 0, range);
            NO02.points[1] = new Vector3(-range, 0, range);
            SE02.points[1] = new Vector3(range, 0, -range);
            SO02.points[1] = new Vector3(-range, 0, -range);

            timer += Time.deltaTime * 1;
            yield return null;
        }

        // Snaps the second segments to their full end at 21.21, as after the first phase.
        NE02.points[1] = new Vector3(21.21f, 0, 21.21f);
        NO02.points[1] = new Vector3(-21.21f, 0, 21.21f);
        SE02.points[1] = new Vector3(21.21f, 0, -21.21f);
        SO02.points[1] = new Vector3(-21.21f, 0, -21.21f);

        // Segment 03 shows for tier 2 or 3. It is orange when either neighbouring arc has a
        // battery-like weapon of range 45 or 60, so a range-60 battery colours both outer
        // segments.
        NE03.gameObject.SetActive(rangesProw.ranges[2] || rangesStarboard.ranges[2] || rangesProw.ranges[3] || rangesStarboard.ranges[3]);
        if (rangesProw.battery45 || rangesStarboard.battery45 || rangesProw.battery60 || rangesStarboard.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        NE03.color = color;

        NO03.gameObject.SetActive(rangesProw.ranges[2] || rangesPortside.ranges[2] || rangesProw.ranges[3] || rangesPortside.ranges[3]);
        if (rangesProw.battery45 || rangesPortside.battery45 || rangesProw.battery60 || rangesPortside.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        NO03.color = color;

        SE03.gameObject.SetActive(rangesBack.ranges[2] || rangesStarboard.ranges[2] || rangesBack.ranges[3] || rangesStarboard.ranges[3]);
        if (rangesBack.battery45 || rangesStarboard.battery45 || rangesBack.battery60 || rangesStarboard.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        SE03.color = color;

        SO03.gameObject.SetActive(rangesBack.ranges[2] || rangesPortside.ranges[2] || rangesBack.ranges[3] || rangesPortside.ranges[3]);
        if (rangesBack.battery45 || rangesPortside.battery45 || rangesBack.battery60 || rangesPortside.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        SO03.color = color;


        // Third phase: timer 0.5 to 0.75, with end points moving from 21.21 to 31.82.
        while (timer <= 0.75f)
        {
            float range = Mathf.Lerp(21.21f, 31.82f, (timer - 0.5f) * 4);
            NE03.points[1] = new Vector3(range, 0, range);
            NO03.points[1] = new Vector3(-range, 0, range);
            SE03.points[1] = new Vector3(range, 0, -range);
            SO03.points[1] = new Vector3(-range, 0, -range);

            timer += Time.deltaTime * 1;
            yield return null;
        }

        // Snaps the third segments to 31.82 before the outermost tier is decided.
        NE03.points[1] = new Vector3(31.82f, 0, 31.82f);
        NO03.points[1] = new Vector3(-31.82f, 0, 31.82f);
        SE03.points[1] = new Vector3(31.82f, 0, -31.82f);
        SO03.points[1] = new Vector3(-31.82f, 0, -31.82f);

        // The outermost segment needs tier 3 itself on a neighbouring arc, and it turns orange
        // only for battery60.
        NE04.gameObject.SetActive(rangesProw.ranges[3] || rangesStarboard.ranges[3]);
        if (rangesProw.battery60 || rangesStarboard.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        NE04.color = color;

        NO04.gameObject.SetActive(rangesProw.ranges[3] || rangesPortside.ranges[3]);
        if (rangesProw.battery60 || rangesPortside.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        NO04.color = color;

        SE04.gameObject.SetActive(rangesBack.ranges[3] || rangesStarboard.ranges[3]);
        if (rangesBack.battery60 || rangesStarboard.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        SE04.color = color;

        SO04.gameObject.SetActive(rangesBack.ranges[3] || rangesPortside.ranges[3]);
        if (rangesBack.battery60 || rangesPortside.battery60)
            color = GameManager.singleton.orangeColor;
        else
            color = Color.white;
        SO04.color = color;

        // Last phase: it ends once timer passes 1, roughly one second after setShip started the
        // coroutine.
        while (timer <= 1f)
        {
            float range = Mathf.Lerp(31.82f, 42.43f, (timer - 0.75f) * 4);
            NE04.points[1] = new Vector3(range, 0, range);
            NO04.points[1] = new Vector3(-range, 0, range);
            SE04.points[1] = new Vector3(range, 0, -range);
            SO04.points[1] = new Vector3(-range, 0, -range);

            timer += Time.deltaTime * 1;
            yield return null;
        }

        // Final snap to 42.43, after which the coroutine ends; only setShip starts it again.
        NE04.points[1] = new Vector3(42.43f, 0, 42.43f);
        NO04.points[1] = new Vector3(-42.43f, 0, 42.43f);
        SE04.points[1] = new Vector3(42.43f, 0, -42.43f);
        SO04.points[1] = new Vector3(-42.43f, 0, -42.43f);
    }
}
