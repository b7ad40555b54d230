/*
 * Browses the player's ship cards or bonus cards one at a time, with filter toggles and
 * wrap-around previous/next navigation. Each tab or filter button flips a flag in armies, filters
 * or bonusFilters and then rebuilds shipCardList or bonusCardList from
 * MapManager.singleton.player. The rebuild keeps the current card if it survives the filters and
 * otherwise takes the first match. showInfo draws a ship card from the ShipProfile of its first
 * linked prefab, fills up to four weapon panels and spawns a rotating preview model in front of
 * the preview camera, while showBonusInfo fills the bonus card from localized text. Navigation
 * blanks the card at once and redraws it a frame later, with CanAct false in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// All UI is reached by child-name lookups under this object (BaseCard, BaseBCard, Armies, Filters,
/// Filters_bonus and their children), so renaming any of those children in the scene breaks the
/// lookups below.
/// </summary>
public class cardManager : MonoBehaviour {

    /// <summary>
    /// Assigned to this instance in Awake, so if several instances wake, the last one to run Awake
    /// is the one other code reaches.
    /// </summary>
    public static cardManager singleton;

    /// <summary>
    /// Ordnance icons read by getOrdSpriteById: index 0 is the fallback, 1 to 3 go with the exact
    /// names matched there, 4 with the "torpedoe" prefix and 5 with the "boarding" prefix.
    /// </summary>
    public Sprite[] spritesOrdnance;
    /// <summary>
    /// Read by getArcSprite, which uses indices 0 to 3, so the array needs at least four entries.
    /// </summary>
    public Sprite[] spritesArcOfFire;
    /// <summary>
    /// Read by getSlotSprite: index 0 for front weapons, 1 for dorsal, 2 for starboard and any
    /// other slot number.
    /// </summary>
    public Sprite[] spritesSlot;
    /// <summary>
    /// Read by getWeaponSprite, which uses indices 0 to 14; indices 8 and 9 are the tyranid
    /// variants of the lance and default icons.
    /// </summary>
    public Sprite[] spritesWeap;
    /// <summary>
    /// Read by getBoostCategorySprite, with one entry per BoostCard type at indices 0 to 4.
    /// </summary>
    public Sprite[] spritesBoost;

    /// <summary>
    /// Instantiated once per ordnance name in displayOneWeapon and parented under the panel's
    /// OrdTypes child; the prefab needs an Image component.
    /// </summary>
    public GameObject prefabOrdnanceIcon;

    /// <summary>
    /// Profile of the ship being drawn. showInfo() sets it from the card's first prefab, and
    /// showInfo(string), getWeaponType and getWeaponSprite read it, so it must be set before any of
    /// them run.
    /// </summary>
    [HideInInspector] public ShipProfile profile;
    /// <summary>
    /// Ship card on display. A filter pass replaces it with the first match when it is no longer in
    /// shipCardList, and navigation steps it through that list.
    /// </summary>
    [HideInInspector] public GameObject shipCard;
    /// <summary>
    /// Bonus card on display, kept in step with bonusCardList the same way shipCard is with
    /// shipCardList.
    /// </summary>
    [HideInInspector] public GameObject bonusCard;

    /// <summary>
    /// BaseCard anchors cached in Awake and written back by changeCardToNext and
    /// changeCardToPrevious before each ship redraw.
    /// </summary>
    private Vector2 bigMinAnchor;
    private Vector2 bigMaxAnchor;

    /// <summary>
    /// Ship cards that passed the filters. It is cleared and refilled from the player's ship cards
    /// on every filter pass, and navigation cycles through it.
    /// </summary>
    [HideInInspector]
    public List<GameObject> shipCardList = new List<GameObject>();
    /// <summary>
    /// Bonus cards that passed the bonus filters, refilled from the player's boost cards on each
    /// bonus filter pass.
    /// </summary>
    [HideInInspector]
    public List<GameObject> bonusCardList = new List<GameObject>();   

    /// <summary>
    /// Tab selection: index 0 imperium, 1 blood, 2 bonus. The three army methods always set exactly
    /// one of them true; the panel starts on imperium.
    /// </summary>
    private List<bool> armies = new List<bool> {true, false, false};
    /// <summary>
    /// Ship filter toggles: index 0 favourites, then 1 to 5 for escort, light cruiser, cruiser,
    /// heavy cruiser and battleship. All start off, which removes nothing.
    /// </summary>
    private List<bool> filters = new List<bool> { false, false, false, false, false, false };
    /// <summary>
    /// Bonus filter toggles: index 0 favourites, then 1 to 5 for Leadership, Crew, Ship, Engine and
    /// Weaponry, used like filters.
    /// </summary>
    private List<bool> bonusFilters = new List<bool> { false, false, false, false, false, false };
    /// <summary>
    /// Spawned model of the ship on display; Update spins it, while hideInfo and closeCardUI
    /// destroy it.
    /// </summary>
    private GameObject shipPreview;

    private void Awake()
    {
        singleton = this;

        // Both anchors are cached here, before any redraw, so every later ship redraw can start
        // from these values.
        bigMinAnchor = gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin;
        bigMaxAnchor = gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax;

        // In campaign 2 the blood tab is relabelled, matching setShipCardListAccordingToFilters,
        // which filters on the fleshTearer faction instead of spaceMarines in that campaign.
        if (nextLevelName.campaign == 2)
        {
            transform.Find("Armies").Find("blood").Find("BLOOD").Find("Text").gameObject.GetComponent<Text>().text = "FLESH TEARERS";
        }
    }

    private void Update()
    {
        // Skips the spin when no preview exists; a destroyed Unity object also compares equal to
        // null, so a preview removed by hideInfo stops being rotated.
        if (shipPreview != null)
        {
            // Spins 20 degrees per second around world up; multiplying by deltaTime keeps the
            // speed independent of frame rate.
            shipPreview.transform.Rotate(Vector3.up, 20.0f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Redraws from shipCard alone: the profile comes from the first linked prefab, so for a card
    /// with several prefabs the first one's stats are the ones shown, and cardID is passed as the
    /// displayed name.
    /// </summary>
    public void showInfo()
    {
        profile = shipCard.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>();
        showInfo(shipCard.GetComponent<ShipCard>().cardID);
    }

    /// <summary>
    /// Draws the full ship card from profile; shipCard must be set as well, because the favourite
    /// star and squadron count read it. Weapons fill panels Weapon1 to Weapon4 in order: front
    /// weapons first, then dorsal and starboard, whose order depends on the hive ship rules below.
    /// </summary>
    public void showInfo(string cardName) 
    { 
        // Blanks the previous card and destroys its preview first, so repeated calls never leave
        // more than one preview model.
        hideInfo();

        shipPreview = Instantiate(profile.shipPreview);
        // Places the model 10 units ahead of the preview camera and 1 unit above it, so
        // MapManager.singleton.previewCam must be assigned.
        shipPreview.transform.position = MapManager.singleton.previewCam.transform.position + MapManager.singleton.previewCam.transform.forward * 10.0f + Vector3.up * 1.0f;
        shipPreview.transform.localEulerAngles = new Vector3(0, 90, -30);

        // Panel number, starting at 1; displayOneWeapon ignores numbers above 4, so extra weapons
        // are counted but not shown.
        int weapCount = 1;
        foreach (GameObject w in profile.frontWeapons)
        {
            displayOneWeapon(w, weapCount, 0);
            weapCount++;
        }

        // Dorsal weapons go second, except on a hive ship with more than one front weapon, whose
        // dorsal weapons are drawn after the starboard entry. Example: a hive ship with 2 front, 3
        // starboard and 1 dorsal weapon fills panels 1 and 2 with front weapons, panel 3 with the
        // first starboard weapon and panel 4 with the dorsal one.
        if (profile.ShipClass != ShipProfile.shipClass.HIVESHIP || profile.frontWeapons.Count == 1)
        {
            foreach (GameObject w in profile.dorsalWeapons)
            {
                displayOneWeapon(w, weapCount, 1);
                weapCount++;
            }
        }

        // A hive ship's starboard weapons collapse into one panel that shows the first weapon,
        // with the total on the weap3number label, e.g. three starboard weapons show "x3".
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.starboardWeapons.Count > 0)
        {
            displayOneWeapon(profile.starboardWeapons[0], weapCount, 2);
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + profile.starboardWeapons.Count;
            weapCount++;
        }
        else
        {
            // Other ships get one panel per starboard weapon, and the count label stays hidden.
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);
            foreach (GameObject w in profile.starboardWeapons)
            {
                displayOneWeapon(w, weapCount, 2);
                weapCount++;
            }
        }

        // Second half of the hive ship rule: this block runs exactly when the dorsal block above
        // was skipped, so dorsal weapons are drawn once in either case.
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.frontWeapons.Count > 1)
        {
            foreach (GameObject w in profile.dorsalWeapons)
            {
                displayOneWeapon(w, weapCount, 1);
                weapCount++;
            }
        }

        // The points line is filled only when a ship card is set, e.g. a pointValue of 150 shows
        // "150 points".
        if (shipCard != null)
        {
            gameObject.transform.Find("BaseCard").Find("Points").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = shipCard.GetComponent<ShipCard>().pointValue.ToString() + " points";
        }

        gameObject.transform.Find("BaseCard").Find("favorite").gameObject.SetActive(true);
        // The star is yellow when the card's ID is in MapManager's favourite list and white
        // otherwise; setCardFavorite flips between the same two colours.
        gameObject.transform.Find("BaseCard").Find("favorite").gameObject.GetComponent<Image>().color = (MapManager.singleton.favoriteCardsID.Contains(shipCard.GetComponent<ShipCard>().cardID) ? Color.yellow : Color.white);
        // The name comes in as given, and showInfo() passes the raw cardID, so that ID is the text
        // shown between the "+++" markers.
        gameObject.transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = "+++" + cardName + "+++";
        // Joins the ShipClass enum name with the localized "classes/" entry for the profile's
        // prettyCategory.
        gameObject.transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TextMeshProUGUI>().text = profile.ShipClass + " " + ScriptLocalization.Get("classes/" + profile.prettyCategory);
        // The squadron count shows only when the card links more than one prefab, e.g. three
        // prefabs show "x3"; the text is written either way.
        gameObject.transform.Find("BaseCard").Find("numberSquad").gameObject.SetActive(shipCard.GetComponent<ShipCard>().prefabLinks.Count > 1);
        gameObject.transform.Find("BaseCard").Find("numberSquad").gameObject.GetComponent<TextMeshProUGUI>().text ="x"+shipCard.GetComponent<ShipCard>().prefabLinks.Count.ToString();
        gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = profile.HullPoints.ToString();
        gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = profile.LeaderShip.ToString();
        // Speed is shown as BaseSpeed times ten, e.g. 1.5 shows "15"; ToTurn below uses the same
        // factor.
        gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseSpeed * 10).ToString();
        gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = profile.MaxRotation.ToString();
        gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = profile.Shield.ToString();
        // Shows one number when frontArmor equals armor, otherwise "front/other", e.g. 6 and 5
        // show "6/5".
        gameObject.transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.frontArmor == profile.armor ? profile.armor.ToString() : profile.frontArmor.ToString() + "/" + profile.armor.ToString());
        gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseTurret).ToString();
        gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.ToTurn * 10).ToString();

    }

    /// <summary>
    /// Fills panel "Weapon" plus weapID for one weapon, with slot choosing the slot sprite (0
    /// front, 1 dorsal, 2 starboard). Ordnance and torpedo weapons show ordnance icons in place of
    /// an arc and range; every other type shows an arc sprite and a range.
    /// </summary>
    void displayOneWeapon(GameObject weapon, int weapID, int slot)
    {
        // Only panels 1 to 4 exist, so later weapons return here without touching the UI.
        if (weapID > 4) return;  //max weapon reached for display

        ShipWeapon weap = weapon.GetComponent<ShipWeapon>();
        string weaponarea = "Weapon" + weapID.ToString();

        gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Force").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = weap.force.ToString();
        // Icon and label both come from weapon type and, for some types, from profile.faction, so
        // profile must be the ship being drawn.
        gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Icon").gameObject.GetComponent<Image>().sprite = getWeaponSprite(weap.type); 
        gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Type").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponType(weap.type);

        // Launched weapons: hide arc and range, show the no-arc marker and the ordnance icon row.
        if (weap.type == ShipWeapon.weaponType.ordnance || weap.type == ShipWeapon.weaponType.torpedoe)
        {
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Arc").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("NoArc").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Range").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("OrdTypes").gameObject.SetActive(true);

            // Clears icons left from an earlier card in this panel. Destroy is deferred to the end
            // of the frame, so childCount stays the same during the loop and index l reaches every
            // old child.
            for (int l = 0; l < gameObject.transform.Find("BaseCard").Find(weaponarea).Find("OrdTypes").childCount; l++)
            {
                Destroy(gameObject.transform.Find("BaseCard").Find(weaponarea).Find("OrdTypes").GetChild(l).gameObject);
            }

            // One icon per ordnance name; SetParent with false keeps the prefab's local layout
            // rather than its world position.
            foreach (string ord in weap.ordnances)
            {
                GameObject ordIcon = Instantiate(prefabOrdnanceIcon);
                ordIcon.GetComponent<Image>().sprite = getOrdSpriteById(ord);
                ordIcon.transform.SetParent(gameObject.transform.Find("BaseCard").Find(weaponarea).Find("OrdTypes"), false);
            }
        }
        else
        {
            // Direct-fire weapons: show the arc sprite and range, hide the ordnance row.
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("NoArc").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Arc").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Arc").gameObject.GetComponent<Image>().sprite = getArcSprite(weap);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("OrdTypes").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Range").gameObject.SetActive(true);
            // Nova, claws and tentacle weapons show the word "special"; others show range times
            // ten, e.g. range 3 shows "30".
            gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Range").gameObject.GetComponent<TextMeshProUGUI>().text = (weap.type == ShipWeapon.weaponType.nova || weap.type == ShipWeapon.weaponType.claws || weap.type== ShipWeapon.weaponType.tentacle ? "special" : (weap.range*10).ToString());
        }

        // The slot sprite is set in both branches.
        gameObject.transform.Find("BaseCard").Find(weaponarea).Find("Slot").gameObject.GetComponent<Image>().sprite = getSlotSprite(slot);
        // hideInfo deactivates all four panels, so only panels filled during this redraw become
        // visible.
        gameObject.transform.Find("BaseCard").Find(weaponarea).gameObject.SetActive(true);
    } 

    /// <summary>
    /// Maps arcOfFire to a sprite. Portside, starboard and bothSides share index 2, and any arc not
    /// listed falls back to index 0, the same as front.
    /// </summary>
    Sprite getArcSprite(ShipWeapon weap)
    {
        switch (weap.arcOfFire)
        {
            case GameManager.weaponArcs.front:
                {
                    return spritesArcOfFire[0];
                }
            case GameManager.weaponArcs.frontAndSides:
                {
                    return spritesArcOfFire[1];
                }
            case GameManager.weaponArcs.portside:
                {
                    return spritesArcOfFire[2];
                }
            case GameManager.weaponArcs.starboard:
                {
                    return spritesArcOfFire[2];
                }
            case GameManager.weaponArcs.bothSides:
                {
                    return spritesArcOfFire[2];
                }
            case GameManager.weaponArcs.full:
                {
                    return spritesArcOfFire[3];
                }
            default:
                {
                    return spritesArcOfFire[0];
                }
        }
    }
    /// <summary>
    /// Localized weapon label. The lance and default cases depend on profile.faction: tyranid ships
    /// get the "bioplasma" and "pyroacid" keys in place of "lance" and "battery".
    /// </summary>
    string getWeaponType(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                {
                    if (profile.faction == ArmyList.faction.tyranids)
                        return ScriptLocalization.Get("helpText/bioplasma");
                    return ScriptLocalization.Get("helpText/lance");
                }
            case ShipWeapon.weaponType.bombardment:
                {
                    return ScriptLocalization.Get("helpText/bombardment");
                }
            case ShipWeapon.weaponType.nova:
                {
                    return ScriptLocalization.Get("helpText/nova");
                }
            case ShipWeapon.weaponType.torpedoe:
                {
                    return ScriptLocalization.Get("helpText/torpedoe");
                }
            case ShipWeapon.weaponType.ordnance:
                {
                    return ScriptLocalization.Get("helpText/craft");
                }
            case ShipWeapon.weaponType.claws:
                {
                    return ScriptLocalization.Get("helpText/claws");
                }
            case ShipWeapon.weaponType.tentacle:
                {
                    return ScriptLocalization.Get("helpText/tentacles");
                }
            case ShipWeapon.weaponType.sepulchre:
                {
                    return ScriptLocalization.Get("helpText/sepulchre");
                }
            case ShipWeapon.weaponType.lightningarc:
                {
                    return ScriptLocalization.Get("helpText/lightningarc");
                }
            case ShipWeapon.weaponType.starpulse:
                {
                    return ScriptLocalization.Get("helpText/starpulse");
                }
            case ShipWeapon.weaponType.gauss:
                {
                    return ScriptLocalization.Get("helpText/gauss");
                }
            case ShipWeapon.weaponType.portal:
                {
                    return ScriptLocalization.Get("helpText/portal");
                }
            default:
                {
                    // Any type not listed above gets the battery label, or pyroacid for tyranids.
                    if (profile.faction == ArmyList.faction.tyranids)
                        return ScriptLocalization.Get("helpText/pyroacid");
                    return ScriptLocalization.Get("helpText/battery");
                }
        }
    }

    /// <summary>
    /// Chooses an ordnance icon by name. Prefix checks for "torpedoe" and "boarding" come first, so
    /// any name starting with either matches there; the four other names must match exactly, and
    /// any other name gets index 0.
    /// </summary>
    Sprite getOrdSpriteById(string ordnanceName)
    { 
        if (ordnanceName.StartsWith("torpedoe"))
        {
            return spritesOrdnance[4];
        }
        else if (ordnanceName.StartsWith("boarding"))
        {
            return spritesOrdnance[5];
        }
        else if (ordnanceName == "Starhawk")
        {
            return spritesOrdnance[1];
        }
        else if (ordnanceName == "Shark")
        {
            return spritesOrdnance[2];
        }
        else if (ordnanceName == "Thunderhawk")
        {
            return spritesOrdnance[3];
        }
        else if (ordnanceName == "Harridan")
        {
            // Harridan reuses index 2, the same icon as Shark.
            return spritesOrdnance[2];
        }
        return spritesOrdnance[0];
    }

    /// <summary>
    /// Slot 0 and 1 have their own sprites; 2 and any other number share index 2.
    /// </summary>
    Sprite getSlotSprite(int slot)
    {
        switch (slot)
        {
            case 0:
                {
                    return spritesSlot[0];
                }
            case 1:
                {
                    return spritesSlot[1];
                }
            default:
                {
                    return spritesSlot[2];
                }
        }
    }
    /// <summary>
    /// Follows the same faction rule as getWeaponType: a tyranid lance uses index 8 and a tyranid
    /// default uses index 9, so spritesWeap must be ordered to match these indices.
    /// </summary>
    Sprite getWeaponSprite(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                {
                    if (profile.faction == ArmyList.faction.tyranids)
                        return spritesWeap[8];
                    return spritesWeap[1];
                }
            case ShipWeapon.weaponType.bombardment:
                {
                    return spritesWeap[2];
                }
            case ShipWeapon.weaponType.nova:
                {
                    return spritesWeap[3];
                }
            case ShipWeapon.weaponType.torpedoe:
                {
                    return spritesWeap[4];
                }
            case ShipWeapon.weaponType.ordnance:
                {
                    return spritesWeap[5];
                }
            case ShipWeapon.weaponType.claws:
                {
                    return spritesWeap[6];
                }
            case ShipWeapon.weaponType.tentacle:
                {
                    return spritesWeap[7];
                }
            case ShipWeapon.weaponType.sepulchre:
                {
                    return spritesWeap[10];
                }
            case ShipWeapon.weaponType.lightningarc:
                {
                    return spritesWeap[11];
                }
            case ShipWeapon.weaponType.starpulse:
                {
                    return spritesWeap[12];
                }
            case ShipWeapon.weaponType.gauss:
                {
                    return spritesWeap[13];
                }
            case ShipWeapon.weaponType.portal:
                {
                    return spritesWeap[14];
                }
            default:
                {
                    if (profile.faction == ArmyList.faction.tyranids)
                        return spritesWeap[9];
                    return spritesWeap[0];
                }
        }
    }

    /// <summary>
    /// Blanks the ship card: clears its texts, hides the star, all four weapon panels and the hive
    /// count label, and destroys the preview. Ordnance icons are not removed here; displayOneWeapon
    /// clears them when a panel is refilled.
    /// </summary>
    void hideInfo()
    {
        // Only the text is cleared; the Points object keeps whatever active state it had.
        gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("numberSquad").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
        gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;

        gameObject.transform.Find("BaseCard").Find("favorite").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").Find("Weapon1").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").Find("Weapon2").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").Find("Weapon3").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").Find("Weapon4").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);

        // The check lets this run before any preview exists, as on the first draw.
        if (shipPreview != null)
        {
            Destroy(shipPreview);
        }
    }

    /// <summary>
    /// Hides the panel and preview camera and drops the model. The filter flags and lists are kept,
    /// so the next openCardUI shows the same tab and filters.
    /// </summary>
    public void closeCardUI()
    {
        Destroy(shipPreview);
        MapManager.singleton.previewCam.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the panel and camera, then rebuilds the list, which draws the current card again if it
    /// still passes the filters.
    /// </summary>
    public void openCardUI()
    {
        gameObject.SetActive(true);
        MapManager.singleton.previewCam.SetActive(true);
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// BaseCard's active state tells the ship view from the bonus view. When BaseCard is inactive,
    /// on the bonus tab or with an empty ship list, the bonus list is stepped if it holds any
    /// cards; otherwise nothing happens.
    /// </summary>
    public void switchToNext()
    {
        if (gameObject.transform.Find("BaseCard").gameObject.activeSelf && shipCardList.Count != 0)
        {
            switchToNextShip();
        }
        else if (bonusCardList.Count != 0)
        {
            switchToNextBonus();
        }
    }

    /// <summary>
    /// Uses the same dispatch as switchToNext, stepping backward.
    /// </summary>
    public void switchToPrevious()
    {
        if (gameObject.transform.Find("BaseCard").gameObject.activeSelf && shipCardList.Count != 0)
        {
            switchToPreviousShip();
        }
        else if (bonusCardList.Count != 0)
        {
            switchToPreviousBonus();
        }
    }

    /// <summary>
    /// Moves shipCard one place forward with wrap-around. The card is blanked now and redrawn on
    /// the next frame by changeCardToNext.
    /// </summary>
    private void switchToNextShip()
    {
        // If shipCard is not in the list, IndexOf returns -1 and the next index becomes 0, the
        // first card. Going to the previous card with -1 wraps to the last card.
        int current = shipCardList.IndexOf(shipCard);
        // Example: with 4 cards, index 3 wraps to 0, and index 1 moves to 2.
        if (current == shipCardList.Count - 1)
        {
            current = 0;
        }
        else
        {
            current = current + 1;
        }
        shipCard = shipCardList[current];

        hideInfo();
        StartCoroutine(changeCardToNext());
    }

    /// <summary>
    /// Blocks map input through CanAct, waits one frame, restores the cached BaseCard anchors, then
    /// redraws from shipCard. For that frame the card stays blank from the caller's hideInfo.
    /// </summary>
    IEnumerator changeCardToNext()
    {
        MapManager.singleton.CanAct = false;
        yield return null;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;
        showInfo();
        // Map input is enabled again only after showInfo has finished.
        MapManager.singleton.CanAct = true;
    }
    /// <summary>
    /// Moves shipCard one place back with wrap-around, then redraws it a frame later through
    /// changeCardToPrevious.
    /// </summary>
    private void switchToPreviousShip()
    {
        int current = shipCardList.IndexOf(shipCard);
        // Example: with 4 cards, index 0 wraps to 3, and index 2 moves to 1.
        if (current <= 0)
        {
            current = shipCardList.Count - 1;
        }
        else
        {
            current = current - 1;
        }
        shipCard = shipCardList[current];

        hideInfo();
        StartCoroutine(changeCardToPrevious());
    }

    /// <summary>
    /// Same sequence as changeCardToNext: input off, one frame, anchors restored, redraw, input on.
    /// </summary>
    IEnumerator changeCardToPrevious()
    {
        MapManager.singleton.CanAct = false;
        yield return null;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;
        showInfo();
        MapManager.singleton.CanAct = true;
    }


    #region FILTER PART

    //filters for ship card
    public void armyBlood()
    {
        //UI logic
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
        // Tab colours: the chosen tab gets a white button with black text, the other two get black
        // buttons with white text.
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").gameObject.GetComponent<Image>().color = Color.white;
        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").Find("Text").gameObject.GetComponent<Text>().color = Color.black;

        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").gameObject.GetComponent<Image>().color = Color.black;
        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        // Both army tabs show the ship filter row and the ship card and hide the bonus row and
        // card.
        gameObject.transform.Find("Filters").gameObject.SetActive(true);
        gameObject.transform.Find("Filters_bonus").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);

        // Only the blood flag is true; the rebuild then keeps only the campaign's marine faction.
        armies[0] = false;
        armies[1] = true;
        armies[2] = false;
        setCardListAccordingToFilters();
    }
    public void armyImp()
    {
        //UI logic
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").gameObject.GetComponent<Image>().color = Color.white;
        // Same colour scheme as armyBlood, with the imperium tab as the chosen one.
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.black;

        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").gameObject.GetComponent<Image>().color = Color.black;
        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").gameObject.GetComponent<Image>().color = Color.black;
        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        gameObject.transform.Find("Filters").gameObject.SetActive(true);
        gameObject.transform.Find("Filters_bonus").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);


        // Only the imperium flag is true; the rebuild then removes the campaign's marine faction.
        armies[0] = true;
        armies[1] = false;
        armies[2] = false;
        setCardListAccordingToFilters();
    }

    public void armyBonus()
    {
        //UI logic
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
        // armyBonus uses the same colour scheme with the bonus tab chosen.
        gameObject.transform.Find("Armies").Find("imperium").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").gameObject.GetComponent<Image>().color = Color.black;
        gameObject.transform.Find("Armies").Find("blood").Find("BLOOD").Find("Text").gameObject.GetComponent<Text>().color = Color.white;

        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").gameObject.GetComponent<Image>().color = Color.white;
        gameObject.transform.Find("Armies").Find("bonus").Find("BONUS").Find("Text").gameObject.GetComponent<Text>().color = Color.black;

        // Swaps to the bonus filter row and bonus card, hiding the ship ones.
        gameObject.transform.Find("Filters").gameObject.SetActive(false);
        gameObject.transform.Find("Filters_bonus").gameObject.SetActive(true);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(false);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(true);


        // With armies[2] true, setCardListAccordingToFilters builds the bonus list in place of the
        // ship list.
        armies[0] = false;
        armies[1] = false;
        armies[2] = true;
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// Refreshes tab visibility, then rebuilds the list for the chosen tab. The blood tab appears
    /// only from chapter 3 on, and the bonus tab only while the player holds boost cards; hiding a
    /// tab does not change armies.
    /// </summary>
    public void setCardListAccordingToFilters()
    {   
        //filters for ship card
        if (MapManager.singleton.chapter < 3 )
        {
            gameObject.transform.Find("Armies").Find("blood").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.Find("Armies").Find("blood").gameObject.SetActive(true);
        }

        if (MapManager.singleton.player.boostCards.Count == 0)
        {
            gameObject.transform.Find("Armies").Find("bonus").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.Find("Armies").Find("bonus").gameObject.SetActive(true);
        }
            
        // armies[2] alone decides between the bonus list and the ship list.
        if (!armies[2])
        {
            setShipCardListAccordingToFilters();
        }
        else
        {
            setBonusCardListAccordingToFilters();
        }
    }


    /// <summary>
    /// Rebuilds shipCardList in stages: copy the player's ship cards, apply the army filter, the
    /// favourite filter, then the category filter. Each card is judged by the ShipProfile of
    /// prefabLinks[0]. Every stage only removes cards, so the stages combine: favourites plus
    /// cruiser keeps only favourite cruisers.
    /// </summary>
    void setShipCardListAccordingToFilters()
    {
        shipCardList.Clear();
        shipCardList.AddRange(MapManager.singleton.player.shipCards);

        // On map 3 the army filter is skipped, so cards of both factions appear whichever army tab
        // is chosen.
        if (MapManager.singleton.CurrentMap != 3)
        {
            //filters per army
            if (armies[0])
            {
                //if in the wrong campaign , still show IMP only
                if (nextLevelName.campaign == 2)
                {
                    // Imperium tab: removes the campaign's marine faction (fleshTearer in campaign
                    // 2, spaceMarines otherwise) and keeps every other faction.
                    shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer);
                }
                else
                    shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines);
            }
            else if (armies[1])
            {
                //if in the wrong campaign , still show BLOOD only
                if (nextLevelName.campaign == 2)
                {
                    // Blood tab: keeps only the campaign's marine faction, the reverse of the
                    // imperium case.
                    shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().faction != ArmyList.faction.fleshTearer);
                }
                else
                    shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().faction != ArmyList.faction.spaceMarines);
            }
        }

        // Favourites: keeps only cards whose cardID is in MapManager.singleton.favoriteCardsID.
        if (filters[0])
            shipCardList.RemoveAll(card => !MapManager.singleton.favoriteCardsID.Contains(card.GetComponent<ShipCard>().cardID));
        // Category toggles select what to keep. With none on, nothing is removed; with any on,
        // each category whose toggle is off is removed. E.g. cruiser and battleship on removes
        // escorts, light cruisers and heavy cruisers. A category outside these five is never
        // removed here.
        if (filters[1] || filters[2] || filters[3] || filters[4] || filters[5])
        {
            if (!filters[1])
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.escort);
            if (!filters[2])
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.lightCruiser);
            if (!filters[3])
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.cruiser);
            if (!filters[4])
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.heavyCruiser);
            if (!filters[5])
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.battleship);
        }

        // With cards left, the current card is kept if still listed, otherwise the first is taken,
        // then it is drawn. With none left, the card is blanked and BaseCard hidden, which makes
        // switchToNext and switchToPrevious treat the panel as the bonus view.
        if (shipCardList.Count > 0)
        {
            gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
            // Contains compares GameObject references, so shipCard must be one of the player's
            // card objects to be kept.
            if (!shipCardList.Contains(shipCard))
            {
                shipCard = shipCardList[0];
            }
            showInfo();
        }
        else if (shipCardList.Count == 0)
        {
            hideInfo();
            gameObject.transform.Find("BaseCard").gameObject.SetActive(false);
        }
    }

    //functions for ship card tags
    public void filterFav()
    {
        // On, the favourite button is yellow with black text and icon; off, it is black with white
        // text and a yellow icon.
        filters[0] = !filters[0];
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").gameObject.GetComponent<Image>().color = (filters[0] ? Color.yellow : Color.black);
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[0] ? Color.black : Color.white);
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (filters[0] ? Color.black : Color.yellow);
        // Rebuilds through setCardListAccordingToFilters, so tab visibility is refreshed too.
        setCardListAccordingToFilters();
    }

    public void filterEscort()
    {
        // Each category toggle follows the same pattern: on shows a white button with black text,
        // off a black button with white text.
        filters[1] = !filters[1];
        gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = (filters[1] ? Color.white : Color.black);
        gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[1] ? Color.black : Color.white);
        setCardListAccordingToFilters();
    }
    public void filterLightCruiser()
    {
        // Light cruiser toggle, index 2 of filters.
        filters[2] = !filters[2];
        gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[2] ? Color.white : Color.black);
        gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[2] ? Color.black : Color.white);
        setCardListAccordingToFilters();
    }
    public void filterCruiser()
    {
        // Cruiser toggle, index 3 of filters.
        filters[3] = !filters[3];
        gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[3] ? Color.white : Color.black);
        gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[3] ? Color.black : Color.white);
        setCardListAccordingToFilters();
    }

    public void filterHeavyCruiser()
    {
        // Heavy cruiser toggle, index 4 of filters.
        filters[4] = !filters[4];
        gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[4] ? Color.white : Color.black);
        gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[4] ? Color.black : Color.white);
        setCardListAccordingToFilters();
    }
    public void filterBattleship()
    {
        // Battleship toggle, index 5 of filters.
        filters[5] = !filters[5];
        gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = (filters[5] ? Color.white : Color.black);
        gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[5] ? Color.black : Color.white);
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// Adds or removes the shown card's ID in MapManager.singleton.favoriteCardsID and recolours
    /// the star. The list is not rebuilt, so with the favourite filter on, an unmarked card stays
    /// in shipCardList until the next filter pass.
    /// </summary>
    public void setCardFavorite()
    {
        if (MapManager.singleton.favoriteCardsID.Contains(shipCard.GetComponent<ShipCard>().cardID))
        {
            MapManager.singleton.favoriteCardsID.Remove(shipCard.GetComponent<ShipCard>().cardID);
            gameObject.transform.Find("BaseCard").Find("favorite").gameObject.GetComponent<Image>().color = Color.white;
        }
        else
        {
            MapManager.singleton.favoriteCardsID.Add(shipCard.GetComponent<ShipCard>().cardID);
            gameObject.transform.Find("BaseCard").Find("favorite").gameObject.GetComponent<Image>().color = Color.yellow;
        }
    }
    #endregion

    #region BONUS CARD PART

    /// <summary>
    /// Rebuilds bonusCardList like the ship list but with no army stage: favourites are checked
    /// against favoriteBonusCardsID, and when any type toggle is on, only the toggled cardType
    /// values remain.
    /// </summary>
    void setBonusCardListAccordingToFilters()
    {
        bonusCardList.Clear();
        bonusCardList.AddRange(MapManager.singleton.player.boostCards);

        if (bonusFilters[0])
            bonusCardList.RemoveAll(card => !MapManager.singleton.favoriteBonusCardsID.Contains(card.GetComponent<BoostCard>().cardID));
        // Example: Crew and Engine on removes Leadership, Ship and Weaponry cards.
        if (bonusFilters[1] || bonusFilters[2] || bonusFilters[3] || bonusFilters[4] || bonusFilters[5])
        {
            if (!bonusFilters[1])
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Leadership);
            if (!bonusFilters[2])
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Crew);
            if (!bonusFilters[3])
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Ship);
            if (!bonusFilters[4])
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Engine);
            if (!bonusFilters[5])
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Weaponry);
        }

        // Same rule as for ships: keep the current bonus card if still listed, otherwise take the
        // first; an empty list blanks and hides BaseBCard.
        if (bonusCardList.Count > 0)
        {
            gameObject.transform.Find("BaseBCard").gameObject.SetActive(true);
            if (!bonusCardList.Contains(bonusCard))
            {
                bonusCard = bonusCardList[0];
            }
            showBonusInfo();
        }
        else if (bonusCardList.Count == 0)
        {
            hideBonusInfo();
            gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
        }
    }

    //functions for bonus card tags
    public void filterBonusFav()
    {
        // Bonus toggles call setBonusCardListAccordingToFilters directly, so tab visibility is not
        // refreshed by them.
        bonusFilters[0] = !bonusFilters[0];
        gameObject.transform.Find("Filters_bonus").Find("filter_fav").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[0] ? Color.yellow : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_fav").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[0] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_fav").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[0] ? Color.black : Color.yellow);
        setBonusCardListAccordingToFilters();
    }

    public void filterBonusLD()
    {
        // Bonus type toggles also recolour their icon: black when on, white when off.
        bonusFilters[1] = !bonusFilters[1];
        gameObject.transform.Find("Filters_bonus").Find("filter_ld").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[1] ? Color.white : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_ld").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[1] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_ld").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[1] ? Color.black : Color.white);
        setBonusCardListAccordingToFilters();
    }
    public void filterBonusCrew()
    {
        // Crew toggle, index 2 of bonusFilters.
        bonusFilters[2] = !bonusFilters[2];
        gameObject.transform.Find("Filters_bonus").Find("filter_crew").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[2] ? Color.white : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_crew").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[2] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_crew").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[2] ? Color.black : Color.white);
        setBonusCardListAccordingToFilters();
    }
    public void filterBonusShip()
    {
        // Ship toggle, index 3 of bonusFilters.
        bonusFilters[3] = !bonusFilters[3];
        gameObject.transform.Find("Filters_bonus").Find("filter_ship").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[3] ? Color.white : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_ship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[3] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_ship").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[3] ? Color.black : Color.white);
        setBonusCardListAccordingToFilters();
    }

    public void filterBonusEngine()
    {
        // Engine toggle, index 4 of bonusFilters.
        bonusFilters[4] = !bonusFilters[4];
        gameObject.transform.Find("Filters_bonus").Find("filter_engine").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[4] ? Color.white : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_engine").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[4] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_engine").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[4] ? Color.black : Color.white);
        setBonusCardListAccordingToFilters();
    }
    public void filterBonusWeapon()
    {
        // Weaponry toggle, index 5 of bonusFilters.
        bonusFilters[5] = !bonusFilters[5];
        gameObject.transform.Find("Filters_bonus").Find("filter_weapon").Find("IMP").gameObject.GetComponent<Image>().color = (bonusFilters[5] ? Color.white : Color.black);
        gameObject.transform.Find("Filters_bonus").Find("filter_weapon").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (bonusFilters[5] ? Color.black : Color.white);
        gameObject.transform.Find("Filters_bonus").Find("filter_weapon").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (bonusFilters[5] ? Color.black : Color.white);
        setBonusCardListAccordingToFilters();
    }

    /// <summary>
    /// Adds or removes the shown bonus card's ID in MapManager.singleton.favoriteBonusCardsID and
    /// recolours its star; like setCardFavorite, it does not rebuild the list.
    /// </summary>
    public void setBonusCardFavorite()
    {
        if (MapManager.singleton.favoriteBonusCardsID.Contains(bonusCard.GetComponent<BoostCard>().cardID))
        {
            MapManager.singleton.favoriteBonusCardsID.Remove(bonusCard.GetComponent<BoostCard>().cardID);
            gameObject.transform.Find("BaseBCard").Find("favorite").gameObject.GetComponent<Image>().color = Color.white;
        }
        else
        {
            MapManager.singleton.favoriteBonusCardsID.Add(bonusCard.GetComponent<BoostCard>().cardID);
            gameObject.transform.Find("BaseBCard").Find("favorite").gameObject.GetComponent<Image>().color = Color.yellow;
        }
    }

    /// <summary>
    /// Moves bonusCard one place forward with wrap-around; an ID not in the list gives index -1,
    /// which steps to 0.
    /// </summary>
    private void switchToNextBonus()
    {
        int current = bonusCardList.IndexOf(bonusCard);
        // Example: with 3 cards, index 2 wraps to 0.
        if (current == bonusCardList.Count - 1)
        {
            current = 0;
        }
        else
        {
            current = current + 1;
        }
        bonusCard = bonusCardList[current];

        hideBonusInfo();
        StartCoroutine(changeBonusToNext());
    }

    /// <summary>
    /// Same as changeCardToNext but with no anchor restore: input off, one frame, redraw, input on.
    /// </summary>
    IEnumerator changeBonusToNext()
    {
        MapManager.singleton.CanAct = false;
        yield return null;
        showBonusInfo();
        MapManager.singleton.CanAct = true;
    }
    /// <summary>
    /// Moves bonusCard one place back: index 0 wraps to the last card, e.g. with 3 cards 0 goes to
    /// 2, and other indices step back by one.
    /// </summary>
    private void switchToPreviousBonus()
    {
        int current = bonusCardList.IndexOf(bonusCard);
        if (current == 0)
        {
            current = bonusCardList.Count - 1;
        }
        else
        {
            current = current - 1;
        }
        bonusCard = bonusCardList[current];

        hideBonusInfo();
        StartCoroutine(changeBonusToPrevious());
    }

    /// <summary>
    /// Mirror of changeBonusToNext for the backward step.
    /// </summary>
    IEnumerator changeBonusToPrevious()
    {
        MapManager.singleton.CanAct = false;
        yield return null;
        showBonusInfo();
        MapManager.singleton.CanAct = true;
    }

    /// <summary>
    /// Blanks the bonus card's texts and hides its icon; BaseBCard itself stays active.
    /// </summary>
    void hideBonusInfo()
    {
        gameObject.transform.Find("BaseBCard").Find("Name").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseBCard").Find("Category").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.SetActive(false);
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
    }

    /// <summary>
    /// Draws bonusCard: name and description come from localization keys built from its cardID
    /// ("cardName/" and "cardDescription/"), category text and icon from its cardType. It clears
    /// the card first.
    /// </summary>
    public void showBonusInfo()
    {
        hideBonusInfo();

        gameObject.transform.Find("BaseBCard").Find("Name").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + bonusCard.GetComponent<BoostCard>().cardID);
        gameObject.transform.Find("BaseBCard").Find("Category").gameObject.GetComponent<Text>().text = getBoostCategoryType(bonusCard.GetComponent<BoostCard>().cardType);
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.SetActive(true);
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.GetComponent<Image>().sprite = getBoostCategorySprite(bonusCard.GetComponent<BoostCard>().cardType);
        // The description font size is set on every draw from fontSize.getFontSize(true), before
        // the text is written.
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(true);
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("cardDescription/" + bonusCard.GetComponent<BoostCard>().cardID);
    }

    /// <summary>
    /// Localized category label; Weaponry and any type not listed fall to the default key.
    /// </summary>
    public string getBoostCategoryType(BoostCard.boostCardType type)
    {
        switch (type)
        {
            case BoostCard.boostCardType.Leadership:
                {
                    return ScriptLocalization.Get("mapUI/ld");
                }
            case BoostCard.boostCardType.Crew:
                {
                    return ScriptLocalization.Get("mapUI/crew");
                }
            case BoostCard.boostCardType.Ship:
                {
                    return ScriptLocalization.Get("mapUI/ship");
                }
            case BoostCard.boostCardType.Engine:
                {
                    return ScriptLocalization.Get("mapUI/engine");
                }
            default:
                {
                    return ScriptLocalization.Get("mapUI/weaponry");
                }
        }
    }

    /// <summary>
    /// Category icon by type, using the same case order as getBoostCategoryType, so index 4 covers
    /// Weaponry and any other type.
    /// </summary>
    public Sprite getBoostCategorySprite(BoostCard.boostCardType type)
    {
        switch (type)
        {
            case BoostCard.boostCardType.Leadership:
                {
                    return spritesBoost[0];
                }
            case BoostCard.boostCardType.Crew:
                {
                    return spritesBoost[1];
                }
            case BoostCard.boostCardType.Ship:
                {
                    return spritesBoost[2];
                }
            case BoostCard.boostCardType.Engine:
                {
                    return spritesBoost[3];
                }
            default:
                {
                    return spritesBoost[4];
                }
        }
    }
    #endregion
}
