/*
 * Runs the campaign army-building screen. The player browses owned ship cards and boost cards on
 * one card panel, adds ships to an army within a point budget, and equips at most one boost per
 * slot on each chosen ship; the result is then handed to battle setup. Browsing, filtering and
 * adding all work on shared lists (shipCardList, bonusCardList, selectedCards, selectedBonus) and
 * on the shown shipCard and bonusCard, so each UI handler changes those and then calls
 * setCardListAccordingToFilters or showInfo to redraw. The armies flags decide whether a list
 * rebuild works on ships or on boosts. At launch, setArmy flattens the chosen cards into ArmyList
 * records, and for a computer opponent createAIArmy first fills AI_selectedCards from the cards of
 * the scene object named Tyranid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;
using UnityEngine.EventSystems;

//manage the sorting of cards in the campaign
public class armyCardsCreator : MonoBehaviour
{
    /// <summary>
    /// Number of cruisers the duel AI takes. The first index comes from AI_maxArmy (200 gives 0,
    /// 350 gives 1, any other budget 2) and the second from Random.Range(0, 3). For example, a
    /// 350-point duel rolls 0, 1 or 2 and takes 0, 1 or 1 cruisers, so two rolls in three bring one
    /// cruiser.
    /// </summary>
    private static int[,] cruiserProbabilities = new int[,] { { 0, 0, 1 }, { 0, 1, 1 }, { 1, 1, 2 } };

    /// <summary>
    /// Destination for the player's army in setArmyAndLaunchBattle. Awake takes it from the scene
    /// object named ArmyListP1 when that object exists; otherwise a reference set in the Inspector
    /// is kept.
    /// </summary>
    [HideInInspector]
    public ArmyList armyP1;
    /// <summary>
    /// Receives the computer army built by createAIArmy. It is written only when AI_maxArmy is
    /// above zero.
    /// </summary>
    [HideInInspector]
    public ArmyList armyP2;

    /// <summary>
    /// Decides where setArmyAndLaunchBattle sends the player. Awake always leaves it set, creating
    /// a campaign-mode gameMode when the scene has none.
    /// </summary>
    gameMode mode;

    /// <summary>
    /// Points at the most recently awakened instance; Awake overwrites it without checking for an
    /// earlier one.
    /// </summary>
    public static armyCardsCreator singleton;

    /// <summary>
    /// Read by getOrdSpriteById at indices 0 to 5; torpedo and boarding names use 4 and 5, so all
    /// six slots must be filled in the Inspector.
    /// </summary>
    public Sprite[] spritesOrdnance;
    /// <summary>
    /// Read by getArcSprite at indices 0 to 3; the portside, starboard and both-sides arcs share
    /// index 2.
    /// </summary>
    public Sprite[] spritesArcOfFire;
    /// <summary>
    /// Mount icons: index 0 for front weapons, 1 for dorsal and 2 for starboard, chosen by
    /// getSlotSprite from the slot argument of displayOneWeapon.
    /// </summary>
    public Sprite[] spritesSlot;
    /// <summary>
    /// Read by getWeaponSprite at indices 0 to 14. Tyranid ships use 8 and 9 in place of 1 and 0
    /// for lances and the fallback weapon.
    /// </summary>
    public Sprite[] spritesWeap;
    /// <summary>
    /// One icon per boost category, indices 0 to 4 in the order Leadership, Crew, Ship, Engine,
    /// then any other type.
    /// </summary>
    public Sprite[] spritesBoost;
    /// <summary>
    /// Instantiated once for each ordnance name of an ordnance or torpedo weapon and parented under
    /// that weapon row's OrdTypes container.
    /// </summary>
    public GameObject prefabOrdnanceIcon;

    /// <summary>
    /// ShipProfile of the first prefab of the shown card. showInfo() resets it before each redraw,
    /// and the weapon label and sprite lookups read its faction.
    /// </summary>
    [HideInInspector]
    public ShipProfile profile;
    /// <summary>
    /// The ship card being shown or equipped. Browsing, filtering, adding and all boost operations
    /// read it, and most of them dereference it without a null check. It must therefore be set
    /// whenever the card panel or the slot buttons are visible.
    /// </summary>
    [HideInInspector]
    public GameObject shipCard;
    [HideInInspector]
    public GameObject AI_shipCard;
    /// <summary>
    /// Boost card shown on the BaseBCard panel; addBonusToCard equips exactly this card and returns
    /// at once while it is null.
    /// </summary>
    [HideInInspector]
    public GameObject bonusCard;
    /// <summary>
    /// The boost that sat in the slot just opened or just unequipped. While it is set,
    /// setBonusCardListAccordingToFilters shows it first instead of the first list entry, so the
    /// player sees the card being replaced.
    /// </summary>
    [HideInInspector]
    public GameObject bonusCardRemoved;

    /// <summary>
    /// Point budget of the player's army. It also picks the row of the category limit tables:
    /// maxArmy / 600 in integer division, capped at 3.
    /// </summary>
    [HideInInspector]
    public int maxArmy;
    /// <summary>
    /// Sum of pointValue over selectedCards. IEaddCardToArmy raises it only after the slide
    /// animation ends, and removeArmyLine lowers it.
    /// </summary>
    [HideInInspector]
    public int currentArmy;
    /// <summary>
    /// Budget of the computer army. Zero or less skips AI army creation. The exact values 200 and
    /// 350 also pick the duel strategy row.
    /// </summary>
    [HideInInspector]
    public int AI_maxArmy;
    [HideInInspector]
    public int AI_currentArmy;

    /// <summary>
    /// Blue marks stats raised by a boost, filled slots and remaining category allowance. Orange
    /// marks an unaffordable card, speed lowered by a boost and an exhausted allowance.
    /// </summary>
    [HideInInspector]
    public Color blueColor = new Color(0, 0.8f, .88f, 1);
    [HideInInspector]
    public Color redColor = new Color(0.76f, 0.15f, 0.18f, 1);
    [HideInInspector]
    public Color yellowColor = new Color(1, 0.95f, 0, 1);
    [HideInInspector]
    public Color orangeColor = new Color(0.95f, 0.3f, 0.01f, 1);

    /// <summary>
    /// Ship cards in the player army, in the order they were added. The recap pages through this
    /// order, and setArmy assigns ship indices in it.
    /// </summary>
    [HideInInspector]
    public List<GameObject> selectedCards = new List<GameObject>();
    /// <summary>
    /// Cards chosen by createAIArmy, appended in pick order and passed to setArmy for armyP2.
    /// </summary>
    [HideInInspector]
    public List<GameObject> AI_selectedCards = new List<GameObject>();
    /// <summary>
    /// Boost cards equipped on any selected ship. The boost list rebuild excludes these, so one
    /// boost card sits on at most one ship at a time.
    /// </summary>
    [HideInInspector]
    public List<GameObject> selectedBonus = new List<GameObject>();

    /// <summary>
    /// Index in selectedCards of the first of the four recap rows. The UP and DOWN handlers keep it
    /// between 0 and selectedCards.Count - 4, and it resets to 0 when a ship is removed or the
    /// builder closes.
    /// </summary>
    private int startIndexSelectedCard;

    /// <summary>
    /// Ships that can be browsed: the player's ship cards minus selectedCards, narrowed by filters.
    /// Each filter change rebuilds it from scratch.
    /// </summary>
    [HideInInspector]
    public List<GameObject> shipCardList = new List<GameObject>();
    /// <summary>
    /// Boosts that can be browsed: the player's boost cards minus selectedBonus, narrowed by
    /// bonusFilters, rebuilt on each change.
    /// </summary>
    [HideInInspector]
    public List<GameObject> bonusCardList = new List<GameObject>();

    /// <summary>
    /// Mode flags for the list rebuild. Only index 2 is read: true makes
    /// setCardListAccordingToFilters work on boost cards, false on ship cards. armyImp sets ship
    /// mode and showBonusCards sets boost mode.
    /// </summary>
    [HideInInspector]
    public List<bool> armies = new List<bool>() { true, false, false };

    /// <summary>
    /// Index 0 is the favorites filter. Indices 1 to 5 are escort, light cruiser, cruiser, heavy
    /// cruiser and battleship, each one higher than the matching lockSelection and locked index.
    /// </summary>
    private List<bool> filters = new List<bool>() { false, false, false, false, false, false };

    /// <summary>
    /// Index 0 is favorites, then 1 Leadership, 2 Crew, 3 Ship, 4 Engine and 5 Weaponry.
    /// showBonusCards replaces the whole list so that exactly one category is on.
    /// </summary>
    private List<bool> bonusFilters = new List<bool>() { false, false, false, false, false, false };

    /// <summary>
    /// Local input gate. It is false while a ship change or add coroutine runs, and addCardToArmy
    /// will not start a new add while it is false.
    /// </summary>
    private bool canAct = true;

    /// <summary>
    /// Lock state per category, indexed like lockSelection and recomputed by updateLockedFilters.
    /// </summary>
    private List<bool> locked = new List<bool>() { false, false, false, false, false };

    /// <summary>
    /// Caps on selected ships per category, one row per 600 points of maxArmy (row = min(maxArmy /
    /// 600, 3)). The columns are escort, light cruiser, cruiser, heavy cruiser and battleship. A
    /// category locks once its selected count reaches the cap, and the remaining-allowance badge
    /// appears only for caps other than 666 and 0.
    /// </summary>
    private List<int[]> armyLimitation = new List<int[]>()
    {
        new int[] {666, 666, 666, 1, 0 },
        new int[] {666, 666, 666, 1, 1},
        new int[] {666, 666, 666, 2, 1},
        new int[] {666, 666, 666, 3, 2}
    };

    /// <summary>
    /// Replaces armyLimitation when MapManager.singleton.CurrentMap is 3. Its heavy cruiser cap is
    /// 0 in every row, so that filter is locked from the start; the first row also locks
    /// battleships with none selected.
    /// </summary>
    private List<int[]> armyLimitationNecron = new List<int[]>()
    {
        new int[] {666, 666, 666, 0, 0 },
        new int[] {666, 666, 666, 0, 1},
        new int[] {666, 666, 666, 0, 1},
        new int[] {666, 666, 666, 0, 2}
    };

    /// <summary>
    /// Count of selected ships per category, from index 0 for escorts to 4 for battleships.
    /// updateLockedFilters rebuilds it on each ship list refresh.
    /// </summary>
    private int[] lockSelection = new int[5];

    /// <summary>
    /// 3D model of the shown ship placed in front of previewCam. hideInfo destroys it before a new
    /// one is made, so only one exists, and Update spins it.
    /// </summary>
    private GameObject shipPreview;

    /// <summary>
    /// BaseCard anchors as laid out in the scene, captured in Awake before armyImp or armyBonus
    /// change them; the ship change coroutines restore them.
    /// </summary>
    private Vector2 bigMinAnchor;
    private Vector2 bigMaxAnchor;

    /// <summary>
    /// Runs before Start and before any layout handler, so the anchors read below still come from
    /// the untouched scene layout.
    /// </summary>
    void Awake()
    {
        singleton = this;

        // When the object is missing, a reference already assigned in the Inspector is kept,
        // because only a null field is set to null.
        if (GameObject.Find("ArmyListP1") != null)
        {
            armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
        }
        else if (armyP1 == null)
        {
            armyP1 = null;
        }

        if (GameObject.Find("ArmyListP2") != null)
        {
            armyP2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();
        }
        else if (armyP2 == null)
        {
            armyP2 = null;
        }

        // Without a GameMode object in the scene, a new one is made in campaign mode, so
        // setArmyAndLaunchBattle always has a mode to read.
        if (GameObject.Find("GameMode") != null)
        {
            mode = GameObject.Find("GameMode").GetComponent<gameMode>();
        }
        else
        {
            GameObject gMode = new GameObject();
            gMode.AddComponent<gameMode>();
            mode = gMode.GetComponent<gameMode>();
            mode.gameModeVar = gameMode.EGameMode.campaign;
        }

        bigMinAnchor = gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin;
        bigMaxAnchor = gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax;
    }

    // Use this for initialization
    void Start()
    {
        // Fills the Total and RECAP labels with the starting currentArmy and maxArmy.
        updatePointValue();
    }

    // Update is called once per frame
    void Update()
    {
        // Spins the preview about the world up axis at 20 degrees per second; scaling by deltaTime
        // keeps the speed the same at any frame rate.
        if (shipPreview != null)
        {
            shipPreview.transform.Rotate(Vector3.up, 20*Time.deltaTime);
        }
    }

    /// <summary>
    /// Redraws the panel for shipCard, taking stats from the profile of its first prefab. A
    /// squadron card therefore shows its first ship's stats plus an xN count. It throws when
    /// shipCard is null, so callers set it first.
    /// </summary>
    public void showInfo()
    {
        profile = shipCard.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>();
        showInfo(shipCard.GetComponent<ShipCard>().cardID);
    }

    /// <summary>
    /// Fills every BaseCard field from profile and shows the visible effect of the ship's equipped
    /// boosts. profile must already be set; the name argument only feeds the title.
    /// </summary>
    public void showInfo(string cardName)
    {
        // Clears stale text, hides all four weapon rows and destroys the old preview before
        // drawing, so rows this ship does not use stay hidden.
        hideInfo();

        shipPreview = Instantiate(profile.shipPreview);
        // Places the model 10 units along the preview camera's view direction and 1 unit up,
        // tilted so the camera sees it at an angle.
        shipPreview.transform.position = MapManager.singleton.previewCam.transform.position + MapManager.singleton.previewCam.transform.forward * 10 + Vector3.up;
        shipPreview.transform.localEulerAngles = new Vector3(0, 90, -30);

        // weapID is the next free row, 1 to 4, shared by all weapon groups. displayOneWeapon drops
        // rows past 4, so the order of the groups below decides which weapons appear.
        int weapID = 1;
        foreach (GameObject weap in profile.frontWeapons)
        {
            displayOneWeapon(weap, weapID, 0);
            weapID++;
        }
        // Dorsal weapons follow the front weapons, except on a hiveship with several front
        // weapons, which gets them after its starboard row further down.
        if (profile.ShipClass != ShipProfile.shipClass.HIVESHIP || profile.frontWeapons.Count == 1)
        {
            foreach (GameObject weap in profile.dorsalWeapons)
            {
                displayOneWeapon(weap, weapID, 1);
                weapID++;
            }
        }
        // A hiveship's starboard weapons collapse into one row: the first weapon plus an xN count.
        // Example: 2 front, 3 starboard and 1 dorsal weapon fill rows 1 and 2 with front weapons,
        // row 3 with starboard[0] marked x3, and row 4 with the dorsal weapon.
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.starboardWeapons.Count > 0)
        {
            displayOneWeapon(profile.starboardWeapons[0], weapID, 2);
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + profile.starboardWeapons.Count;
            weapID++;
        }
        else
        {
            // Other ships list each starboard weapon in its own row and hide the count.
            gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);
            foreach (GameObject weap in profile.starboardWeapons)
            {
                displayOneWeapon(weap, weapID, 2);
                weapID++;
            }
        }
        // Deferred dorsal rows for hiveships with more than one front weapon, matching the skip
        // above.
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.frontWeapons.Count > 1)
        {
            foreach (GameObject weap in profile.dorsalWeapons)
            {
                displayOneWeapon(weap, weapID, 1);
                weapID++;
            }
        }

        // The point text turns orange when the card costs more than the remaining budget. Example:
        // maxArmy 1000, currentArmy 850 and a 200-point card give 200 > 150, so orange.
        if (shipCard != null)
        {
            gameObject.transform.Find("BaseCard").Find("Points").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = shipCard.GetComponent<ShipCard>().pointValue.ToString() + " points";
            Color c = (shipCard.GetComponent<ShipCard>().pointValue > maxArmy - currentArmy) ? orangeColor : blueColor;
            gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().color = c;

        }
        gameObject.transform.Find("BaseCard").Find("favorite").gameObject.SetActive(true);
        // The star is yellow when the card ID is in the shared MapManager favorites, white
        // otherwise.
        gameObject.transform.Find("BaseCard").Find("favorite").gameObject.GetComponent<Image>().color = MapManager.singleton.favoriteCardsID.Contains(shipCard.GetComponent<ShipCard>().cardID) ? Color.yellow : Color.white;



        gameObject.transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = "+++" + cardName + "+++";
        // The class line joins the raw ShipClass enum name and the localized category from the
        // classes/ key.
        gameObject.transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TextMeshProUGUI>().text = profile.ShipClass + " " + ScriptLocalization.Get("classes/" + profile.prettyCategory.ToString());
        // The squadron count shows only when the card links more than one prefab.
        gameObject.transform.Find("BaseCard").Find("numberSquad").gameObject.SetActive(shipCard.GetComponent<ShipCard>().prefabLinks.Count > 1);
        gameObject.transform.Find("BaseCard").Find("numberSquad").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + shipCard.GetComponent<ShipCard>().prefabLinks.Count.ToString();
        // Reinforced hull adds a quarter of the hull points, rounded up, shown in blue. Example: 6
        // hull points show 6 + ceil(1.5) = 8.
        if (shipCard.GetComponent<ShipCard>().boostCardShip != null && shipCard.GetComponent<ShipCard>().boostCardShip.cardEffect == ShipProfile.EBoostCard.ship4_reinforcedHull)
        {
            gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.HullPoints + Mathf.CeilToInt((float)profile.HullPoints / 4)).ToString();
            gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = profile.HullPoints.ToString();
            gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }

        if (shipCard.GetComponent<ShipCard>().boostCardLeadership != null)
        {
            // Any leadership boost raises the shown value: ld3 by 3, ld2 by 2 and every other
            // leadership card by 1.
            int bonus = (shipCard.GetComponent<ShipCard>().boostCardLeadership.cardEffect == ShipProfile.EBoostCard.ld3) ? 3 : (shipCard.GetComponent<ShipCard>().boostCardLeadership.cardEffect == ShipProfile.EBoostCard.ld2) ? 2 : 1;
            gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.LeaderShip + bonus).ToString();
            gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = profile.LeaderShip.ToString();
            gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // Speed is shown as BaseSpeed × 10. Reinforced hull lowers it by 50 and power relays raise
        // it by 50; with both they cancel and the value stays white. Example: BaseSpeed 20 shows
        // 200, 150 in orange with the hull only, and 250 in blue with relays only.
        if (shipCard.GetComponent<ShipCard>().boostCardEngine != null && shipCard.GetComponent<ShipCard>().boostCardEngine.cardEffect == ShipProfile.EBoostCard.engine5_powerRelays && shipCard.GetComponent<ShipCard>().boostCardShip != null && shipCard.GetComponent<ShipCard>().boostCardShip.cardEffect == ShipProfile.EBoostCard.ship4_reinforcedHull)
        {
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseSpeed * 10).ToString();
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        else if (shipCard.GetComponent<ShipCard>().boostCardShip != null && shipCard.GetComponent<ShipCard>().boostCardShip.cardEffect == ShipProfile.EBoostCard.ship4_reinforcedHull)
        {
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseSpeed * 10 - 50).ToString();
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().color = orangeColor;
        }
        else if (shipCard.GetComponent<ShipCard>().boostCardEngine != null && shipCard.GetComponent<ShipCard>().boostCardEngine.cardEffect == ShipProfile.EBoostCard.engine5_powerRelays)
        {
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseSpeed * 10 + 50).ToString();
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseSpeed * 10).ToString();
            gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // Evasive jets add 15 to the shown maximum rotation.
        if (shipCard.GetComponent<ShipCard>().boostCardEngine != null && shipCard.GetComponent<ShipCard>().boostCardEngine.cardEffect == ShipProfile.EBoostCard.engine2_evasiveJets)
        {
            gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.MaxRotation + 15).ToString();
            gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.MaxRotation).ToString();
            gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // The add-shield ship boost shows one extra shield point.
        if (shipCard.GetComponent<ShipCard>().boostCardShip != null && shipCard.GetComponent<ShipCard>().boostCardShip.cardEffect == ShipProfile.EBoostCard.ship2_addShield)
        {
            gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.Shield + 1).ToString();
            gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.Shield).ToString();
            gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // Armor shows one number when front and general armor match, otherwise front/general, for
        // example 6/5.
        gameObject.transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.frontArmor == profile.armor) ? profile.armor.ToString() : profile.frontArmor.ToString() + "/" + profile.armor.ToString();
        // The turret boost only colors the value blue; both branches show BaseTurret unchanged.
        if (shipCard.GetComponent<ShipCard>().boostCardWeaponry != null && shipCard.GetComponent<ShipCard>().boostCardWeaponry.cardEffect == ShipProfile.EBoostCard.weapon1_turrets)
        {
            gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseTurret).ToString();
            gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.BaseTurret).ToString();
            gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // ToTurn uses the same × 10 display scale as speed.
        gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.ToTurn * 10).ToString();
    }

    /// <summary>
    /// Fills row Weapon{weapID} under BaseCard for one weapon and makes it visible. slot picks the
    /// mount icon: 0 front, 1 dorsal, any other value starboard.
    /// </summary>
    private void displayOneWeapon(GameObject weapon, int weapID, int slot)
    {
        // Callers keep counting past 4 and rely on this early return to drop the extra weapons
        // quietly.
        if (weapID > 4) //only 4 weapons can be displayed
        {
            return;
        }

        ShipWeapon weap = weapon.GetComponent<ShipWeapon>();
        string tx = "Weapon" + weapID.ToString();
        gameObject.transform.Find("BaseCard").Find(tx).Find("Force").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = weap.force.ToString();
        gameObject.transform.Find("BaseCard").Find(tx).Find("Icon").gameObject.GetComponent<Image>().sprite = getWeaponSprite(weap.type);
        gameObject.transform.Find("BaseCard").Find(tx).Find("Type").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponType(weap.type);
        // Ordnance and torpedo weapons have no arc or range; they show one icon per ordnance name
        // instead.
        if (weap.type == ShipWeapon.weaponType.ordnance || weap.type == ShipWeapon.weaponType.torpedoe)
        {
            gameObject.transform.Find("BaseCard").Find(tx).Find("Arc").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(tx).Find("NoArc").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find(tx).Find("Range").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(tx).Find("OrdTypes").gameObject.SetActive(true);
            // Clears icons left in this row by the previously shown ship. Destroy takes effect at
            // the end of the frame, so childCount and GetChild(i) stay valid while the loop runs.
            for (int i = 0; i < gameObject.transform.Find("BaseCard").Find(tx).Find("OrdTypes").childCount; i++)
            {
                Destroy(gameObject.transform.Find("BaseCard").Find(tx).Find("OrdTypes").GetChild(i).gameObject);
            }
            foreach (string ordn in weap.ordnances)
            {
                GameObject ord = Instantiate(prefabOrdnanceIcon);
                ord.GetComponent<Image>().sprite = getOrdSpriteById(ordn);
                // With worldPositionStays false the icon keeps the prefab's local layout, so it
                // fits the row.
                ord.transform.SetParent(gameObject.transform.Find("BaseCard").Find(tx).Find("OrdTypes"), false);
            }
        }
        else
        {
            gameObject.transform.Find("BaseCard").Find(tx).Find("NoArc").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(tx).Find("Arc").gameObject.SetActive(true);
            gameObject.transform.Find("BaseCard").Find(tx).Find("Arc").gameObject.GetComponent<Image>().sprite = getArcSprite(weap);
            gameObject.transform.Find("BaseCard").Find(tx).Find("OrdTypes").gameObject.SetActive(false);
            gameObject.transform.Find("BaseCard").Find(tx).Find("Range").gameObject.SetActive(true);
            // Nova, claws and tentacle weapons show the word special; others show range × 10, so a
            // range of 3 displays 30.
            gameObject.transform.Find("BaseCard").Find(tx).Find("Range").gameObject.GetComponent<TextMeshProUGUI>().text = ((weap.type == ShipWeapon.weaponType.nova || weap.type == ShipWeapon.weaponType.claws || weap.type == ShipWeapon.weaponType.tentacle) ? "special" : (weap.range * 10).ToString());
        }

        gameObject.transform.Find("BaseCard").Find(tx).Find("Slot").gameObject.GetComponent<Image>().sprite = getSlotSprite(slot);
        gameObject.transform.Find("BaseCard").Find(tx).gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps the arc to its icon. The three side arcs share index 2, and any arc not listed falls
    /// back to the front icon.
    /// </summary>
    private Sprite getArcSprite(ShipWeapon weap)
    {
        switch (weap.arcOfFire)
        {
            case GameManager.weaponArcs.front:
                return spritesArcOfFire[0];
            case GameManager.weaponArcs.frontAndSides:
                return spritesArcOfFire[1];
            case GameManager.weaponArcs.portside:
                return spritesArcOfFire[2];
            case GameManager.weaponArcs.starboard:
                return spritesArcOfFire[2];
            case GameManager.weaponArcs.bothSides:
                return spritesArcOfFire[2];
            case GameManager.weaponArcs.full:
                return spritesArcOfFire[3];
        }

        return spritesArcOfFire[0];
    }

    /// <summary>
    /// Returns the localized helpText label for a weapon type. On tyranid ships the lance becomes
    /// bioplasma, and every type not listed becomes pyroacid instead of battery.
    /// </summary>
    private string getWeaponType(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                return ((profile.faction == ArmyList.faction.tyranids) ? ScriptLocalization.Get("helpText/bioplasma") : ScriptLocalization.Get("helpText/lance"));
            case ShipWeapon.weaponType.bombardment:
                return ScriptLocalization.Get("helpText/bombardment");
            case ShipWeapon.weaponType.nova:
                return ScriptLocalization.Get("helpText/nova");
            case ShipWeapon.weaponType.torpedoe:
                return ScriptLocalization.Get("helpText/torpedoe");
            case ShipWeapon.weaponType.ordnance:
                return ScriptLocalization.Get("helpText/craft");
            case ShipWeapon.weaponType.claws:
                return ScriptLocalization.Get("helpText/claws");
            case ShipWeapon.weaponType.tentacle:
                return ScriptLocalization.Get("helpText/tentacles");
            case ShipWeapon.weaponType.sepulchre:
                return ScriptLocalization.Get("helpText/sepulchre");
            case ShipWeapon.weaponType.lightningarc:
                return ScriptLocalization.Get("helpText/lightningarc");
            case ShipWeapon.weaponType.starpulse:
                return ScriptLocalization.Get("helpText/starpulse");
            case ShipWeapon.weaponType.gauss:
                return ScriptLocalization.Get("helpText/gauss");
            case ShipWeapon.weaponType.portal:
                return ScriptLocalization.Get("helpText/portal");
        }
        return ((profile.faction == ArmyList.faction.tyranids) ? ScriptLocalization.Get("helpText/pyroacid") : ScriptLocalization.Get("helpText/battery"));
    }

    /// <summary>
    /// Prefix matches come first, so any name starting with torpedoe or boarding gets index 4 or 5.
    /// Four named craft get 1 to 3, with Shark and Harridan sharing 2, and every other name gets
    /// index 0. Matching is case-sensitive.
    /// </summary>
    private Sprite getOrdSpriteById(string ordnanceName)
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
            return spritesOrdnance[2];
        }
        else
        {
            return spritesOrdnance[0];
        }
    }

    private Sprite getSlotSprite(int slot)
    {
        // Negative or larger slot values also fall through to the starboard icon.
        switch (slot)
        {
            case 0:
                return spritesSlot[0];
            case 1:
                return spritesSlot[1];
            default:
                return spritesSlot[2];
        }
    }

    /// <summary>
    /// Sprite counterpart of getWeaponType with the same tyranid substitutions: lances use 8 and
    /// the fallback uses 9 for tyranids.
    /// </summary>
    private Sprite getWeaponSprite(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                return ((profile.faction == ArmyList.faction.tyranids) ? spritesWeap[8] : spritesWeap[1]);
            case ShipWeapon.weaponType.bombardment:
                return spritesWeap[2];
            case ShipWeapon.weaponType.nova:
                return spritesWeap[3];
            case ShipWeapon.weaponType.torpedoe:
                return spritesWeap[4];
            case ShipWeapon.weaponType.ordnance:
                return spritesWeap[5];
            case ShipWeapon.weaponType.claws:
                return spritesWeap[6];
            case ShipWeapon.weaponType.tentacle:
                return spritesWeap[7];
            case ShipWeapon.weaponType.sepulchre:
                return spritesWeap[10];
            case ShipWeapon.weaponType.lightningarc:
                return spritesWeap[11];
            case ShipWeapon.weaponType.starpulse:
                return spritesWeap[12];
            case ShipWeapon.weaponType.gauss:
                return spritesWeap[13];
            case ShipWeapon.weaponType.portal:
                return spritesWeap[14];
        }

        return ((profile.faction == ArmyList.faction.tyranids) ? spritesWeap[9] : spritesWeap[0]);
    }

    /// <summary>
    /// Blanks every text and hides the favorite star, the four weapon rows and the hiveship count,
    /// so a later showInfo reveals only what the next ship uses. It also destroys the preview
    /// model.
    /// </summary>
    private void hideInfo()
    {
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

        if (shipPreview != null)
        {
            Destroy(shipPreview);
        }
    }

    //next ship or bonus card
    public void switchToNext()
    {
        // The bonus panel being active decides which list is browsed. When the bonus list is empty
        // the buttons fall through to ship browsing, and when both lists are empty nothing
        // happens.
        if (gameObject.transform.Find("BaseBCard").gameObject.activeSelf && bonusCardList.Count != 0)
        {
            switchToNextBonus();
        }
        else if (shipCardList.Count != 0)
        {
            switchToNextShip();
        }
    }

    //previous ship or bonus card
    public void switchToPrevious()
    {
        if (gameObject.transform.Find("BaseBCard").gameObject.activeSelf && bonusCardList.Count != 0)
        {
            switchToPreviousBonus();
        }
        else if (shipCardList.Count != 0)
        {
            switchToPreviousShip();
        }
    }

    //next ship
    private void switchToNextShip()
    {
        // IndexOf gives -1 when shipCard is not in the list, for example right after it joined the
        // army; -1 + 1 then starts at the first card. The last index wraps to 0.
        int index = shipCardList.IndexOf(shipCard);
        if (index == shipCardList.Count - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
        shipCard = shipCardList[index];

        // Fields are cleared now and filled again one frame later by the coroutine.
        hideInfo();
        StartCoroutine(changeCardToNext());
    }

    private IEnumerator changeCardToNext()
    {
        // Both the map input gate and the local canAct close for one frame, so no add can start
        // against a card that is being redrawn.
        MapManager.singleton.CanAct = false;
        canAct = false;
        yield return null;

        // Restores the scene-layout card size that armyImp and armyBonus may have changed.
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;

        showInfo();

        MapManager.singleton.CanAct = true;
        canAct = true;
    }

    //previous ship
    private void switchToPreviousShip()
    {
        // Both 0 and -1 wrap to the last card, so a card missing from the list leads to the end of
        // the list.
        int index = shipCardList.IndexOf(shipCard);
        if (index <= 0)
        {
            index = shipCardList.Count - 1;
        }
        else
        {
            index -= 1;
        }
        shipCard = shipCardList[index];
        hideInfo();
        StartCoroutine(changeCardToPrevious());
    }

    private IEnumerator changeCardToPrevious()
    {
        MapManager.singleton.CanAct = false;
        canAct = false;
        yield return null;

        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;

        showInfo();

        MapManager.singleton.CanAct = true;
        canAct = true;
    }

    //go to ship selection
    public void armyImp()
    {
        //menu
        gameObject.transform.Find("EquipButton").gameObject.SetActive(false);
        // Switches to ship selection. The card panel is narrowed to the 0.2 to 0.7 horizontal
        // anchors, the bonus panel and its arrows are hidden, and armies is set to ship mode
        // before the list is rebuilt.
        gameObject.transform.Find("Total").gameObject.SetActive(true);
        gameObject.transform.Find("Filters").gameObject.SetActive(true);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
        gameObject.transform.Find("addButton").gameObject.SetActive(true);

        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.2f, 0.11f);
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.7f, 0.89f);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
        gameObject.transform.Find("previous").gameObject.SetActive(true);
        gameObject.transform.Find("next").gameObject.SetActive(true);
        gameObject.transform.Find("previousBonus").gameObject.SetActive(false);
        gameObject.transform.Find("nextBonus").gameObject.SetActive(false);


        //menu filters
        armies[0] = true;
        armies[1] = false;
        armies[2] = false;

        // Rebuilding the ship list also refreshes category locks and shows either the current ship
        // or the first one left.
        setCardListAccordingToFilters();
    }

    //hide/show ship to select and bonus to select
    public void equipButton()
    {
        // With the boost panel open, this closes it and its arrows and goes back to the slot
        // buttons. Otherwise it hides the equip button and opens the army recap.
        if (gameObject.transform.Find("BaseBCard").gameObject.activeSelf)
        {
            gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
            gameObject.transform.Find("nextBonus").gameObject.SetActive(false);
            gameObject.transform.Find("previousBonus").gameObject.SetActive(false);
            gameObject.transform.Find("equipBoost").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.Find("EquipButton").gameObject.SetActive(false);
            showArmyRecap();
        }
    }

    //reload ship/bonus cards data according to set filters
    public void setCardListAccordingToFilters()
    {
        // Only armies[2] is read here; it selects boost mode.
        if (!armies[2])
        {
            setShipCardListAccordingToFilters();
        }
        else
        {
            setBonusCardListAccordingToFilters();
        }
    }


    public void closeArmyBuilder()
    {
        // hideArmyRecap already calls armyImp, so ship mode is set up twice here. Boosts are
        // stripped from every ship card the player owns, not only the selected ones, and
        // selectedBonus is cleared, so equipment does not carry over to the next opening.
        startIndexSelectedCard = 0;
        hideArmyRecap();
        selectedCards.Clear();
        selectedBonus.Clear();
        armyImp();
        foreach (GameObject gb in MapManager.singleton.player.shipCards)
        {
            ShipCard sh = gb.GetComponent<ShipCard>();
            sh.boostCardCrew = null;
            sh.boostCardEngine = null;
            sh.boostCardLeadership = null;
            sh.boostCardShip = null;
            sh.boostCardWeaponry = null;
        }
        MapManager.singleton.mainUI.SetActive(true);
        // If the map was processing the end of a turn, MapManager.battleAuto is called so that
        // processing continues.
        if (MapManager.singleton.processingEndOfTurn)
        {
            MapManager.singleton.battleAuto();
        }

        // The preview camera and this panel are turned off last. Deactivating the object also
        // stops any coroutine this component is running.
        Destroy(shipPreview);
        MapManager.singleton.previewCam.SetActive(false);
        gameObject.SetActive(false);
    }


    public void openCardUI()
    {
        // Opens the builder with the current filters and budget text; the list rebuild also picks
        // which shipCard to show.
        gameObject.SetActive(true);
        MapManager.singleton.previewCam.SetActive(true);

        setCardListAccordingToFilters();
        updatePointValue();
    }

    //load and filter list of ship
    private void setShipCardListAccordingToFilters()
    {
        // Counts and locks are refreshed before filtering, so a category that just reached its cap
        // has its filter turned off for this rebuild.
        shipCardList.Clear();
        updateLockedFilters();

        //take all the card of the given faction
        shipCardList.AddRange(MapManager.singleton.player.shipCards);

        //remove the ships that are already in the army
        foreach (GameObject g in selectedCards)
        {
            shipCardList.Remove(g);
        }

        //if favorite filter is true, remove ship that are not favorite
        if (filters[0] == true)
        {
            shipCardList.RemoveAll(card => !MapManager.singleton.favoriteCardsID.Contains(card.GetComponent<ShipCard>().cardID));
        }

        //filters by category
        if (filters[1] || filters[2] || filters[3] || filters[4] || filters[5])
        {
            //remove ship that don't match the category filters
            if (filters[1] == false)
            {
                // Category filters work as an inclusion set: with none on, every category stays;
                // with any on, only the checked ones stay. Example: with only filters[3] on,
                // escorts, light cruisers, heavy cruisers and battleships are removed, leaving
                // cruisers.
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.escort);
            }
            if (filters[2] == false)
            {
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.lightCruiser);
            }
            if (filters[3] == false)
            {
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.cruiser);
            }
            if (filters[4] == false)
            {
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.heavyCruiser);
            }
            if (filters[5] == false)
            {
                shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.battleship);
            }
        }
        //can't find any ship with given filters, show blanck instead
        if (shipCardList.Count > 0)
        {
            gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
            // The shown ship is kept when it survives the filters, so toggling a filter does not
            // jump away from it; otherwise the first remaining card is shown.
            if (!shipCardList.Contains(shipCard))
            {
                shipCard = shipCardList[0];
            }
            showInfo();
        }
        else if (shipCardList.Count == 0)
        {
            // With nothing to show, shipCard is cleared and the panel hidden; addCardToArmy then
            // returns at once.
            hideInfo();
            shipCard = null;

            gameObject.transform.Find("BaseCard").gameObject.SetActive(false);
        }
    }

    //click on specific ship category filter
    public void filterFav()
    {
        // Each filter button toggles its flag, recolors itself with inverted colors while on, and
        // rebuilds whichever list armies selects.
        filters[0] = !filters[0];
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").gameObject.GetComponent<Image>().color = (filters[0]) ? Color.yellow : Color.black;
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[0]) ? Color.black : Color.white;
        gameObject.transform.Find("Filters").Find("filter_fav").Find("IMP").Find("Image").gameObject.GetComponent<Image>().color = (filters[0]) ? Color.black : Color.yellow;
        setCardListAccordingToFilters();
    }
    public void filterEscort()
    {
        filters[1] = !filters[1];
        gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = (filters[1]) ? Color.white : Color.black;
        gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[1]) ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }
    public void filterLightCruiser()
    {
        filters[2] = !filters[2];
        gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[2]) ? Color.white : Color.black;
        gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[2]) ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }
    public void filterCruiser()
    {
        filters[3] = !filters[3];
        gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[3]) ? Color.white : Color.black;
        gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[3]) ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }
    public void filterHeavyCruiser()
    {
        filters[4] = !filters[4];
        gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = (filters[4]) ? Color.white : Color.black;
        gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[4]) ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }
    public void filterBattleship()
    {
        filters[5] = !filters[5];
        gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = (filters[5]) ? Color.white : Color.black;
        gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = (filters[5]) ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }

    public void setCardFavorite()
    {
        // Toggles the shown card's ID in the shared MapManager favorites, which the favorites
        // filter also reads. The list is not rebuilt here, so with that filter on an unfavorited
        // card stays visible until the next rebuild.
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

    /// <summary>
    /// Counts selected ships per category. Each category whose count has reached its cap has its
    /// filter turned off and its button disabled and greyed; every other category has its button
    /// enabled and recolored from its filter flag.
    /// </summary>
    private void updateLockedFilters()
    {
        int[] limit;
        // MapManager.singleton may be null here; the standard table is then used.
        if (MapManager.singleton != null && MapManager.singleton.CurrentMap == 3)
        {
            // Integer division picks the row. Example: maxArmy 1300 gives 1300 / 600 = 2, so row
            // {666, 666, 666, 2, 1}; maxArmy 2500 gives 4, capped to row 3.
            limit = armyLimitationNecron[Mathf.Min(Mathf.FloorToInt(maxArmy / 600), 3)];
        }
        else
        {
            limit = armyLimitation[Mathf.Min(Mathf.FloorToInt(maxArmy / 600), 3)];
        }


        //count number of current ship/escort
        lockSelection = new int[] { 0, 0, 0, 0, 0 };

        // Ships whose category is none of the five are not counted.
        foreach (GameObject g in selectedCards)
        {
            if (g.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.escort)
            {
                lockSelection[0]++;
            }
            else if (g.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.lightCruiser)
            {
                lockSelection[1]++;
            }
            else if (g.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.cruiser)
            {
                lockSelection[2]++;
            }
            else if (g.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.heavyCruiser)
            {
                lockSelection[3]++;
            }
            else if (g.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.battleship)
            {
                lockSelection[4]++;
            }
        }

        //determine what filter should be lock
        if (lockSelection[0] >= limit[0])
        {
            locked[0] = true;
            filters[1] = false;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[0] = false;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = filters[1] ? Color.white : Color.black;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[1] ? Color.black : Color.white;
            gameObject.transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }
        if (lockSelection[1] >= limit[1])
        {
            locked[1] = true;
            filters[2] = false;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[1] = false;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[2] ? Color.white : Color.black;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[2] ? Color.black : Color.white;
            gameObject.transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }
        if (lockSelection[2] >= limit[2])
        {
            locked[2] = true;
            filters[3] = false;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[2] = false;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[3] ? Color.white : Color.black;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[3] ? Color.black : Color.white;
            gameObject.transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }
        if (lockSelection[3] >= limit[3])
        {
            locked[3] = true;
            filters[4] = false;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
            // The allowance badge shows only for caps other than 666 and 0. Example with row {666,
            // 666, 666, 2, 1}: no heavy cruisers selected shows x2 in blue, and two selected lock
            // the filter and show x0 in orange.
            if ((limit[3] != 666) && (limit[3] != 0))
            {
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(true);
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + (limit[3] - lockSelection[3]);
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TextMeshProUGUI>().color = orangeColor;
            }
            else
            {
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(false);
            }
        }
        else
        {
            locked[3] = false;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[4] ? Color.white : Color.black;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[4] ? Color.black : Color.white;
            gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
            if ((limit[3] != 666) && (limit[3] != 0))
            {
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(true);
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + (limit[3] - lockSelection[3]);
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
            }
            else
            {
                gameObject.transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(false);
            }
        }
        if (lockSelection[4] >= limit[4])
        {
            locked[4] = true;
            filters[5] = false;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
            // With a battleship cap of 1, one battleship selected locks the filter and shows x0 in
            // orange; a cap of 0 locks it with no badge.
            if ((limit[4] != 666) && (limit[4] != 0))
            {
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(true);
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + (limit[4] - lockSelection[4]);
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TextMeshProUGUI>().color = orangeColor;
            }
            else
            {
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(false);
            }
        }
        else
        {
            locked[4] = false;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = filters[5] ? Color.white : Color.black;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[5] ? Color.black : Color.white;
            gameObject.transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
            if ((limit[4] != 666) && (limit[4] != 0))
            {
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(true);
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TextMeshProUGUI>().text = "x" + (limit[4] - lockSelection[4]);
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
            }
            else
            {
                gameObject.transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(false);
            }
        }
    }

    private void setBonusCardListAccordingToFilters()
    {
        // Boost version of the ship list rebuild, with the same favorites and inclusion-set
        // filtering; boosts equipped on any selected ship are left out.
        bonusCardList.Clear();

        bonusCardList.AddRange(MapManager.singleton.player.boostCards);

        foreach (GameObject g in selectedBonus)
        {
            bonusCardList.Remove(g);
        }

        if (bonusFilters[0] == true)
        {
            bonusCardList.RemoveAll(card => !MapManager.singleton.favoriteBonusCardsID.Contains(card.GetComponent<BoostCard>().cardID));
        }
        if (bonusFilters[1] || bonusFilters[2] || bonusFilters[3] || bonusFilters[4] || bonusFilters[5])
        {
            if (bonusFilters[1] == false)
            {
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Leadership);
            }
            if (bonusFilters[2] == false)
            {
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Crew);
            }
            if (bonusFilters[3] == false)
            {
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Ship);
            }
            if (bonusFilters[4] == false)
            {
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Engine);
            }
            if (bonusFilters[5] == false)
            {
                bonusCardList.RemoveAll(card => card.GetComponent<BoostCard>().cardType == BoostCard.boostCardType.Weaponry);
            }
        }
        if (bonusCardList.Count > 0)
        {
            gameObject.transform.Find("BaseBCard").gameObject.SetActive(true);
            // Prefers the boost just taken out of the slot being edited, so the player sees it
            // first. It has left selectedBonus, so it normally survives the exclusions above.
            if (bonusCardRemoved != null)
            {
                bonusCard = bonusCardRemoved;
            }
            else
            {
                bonusCard = bonusCardList[0];
            }
            showBonusInfo();
        }
        else if (bonusCardList.Count == 0)
        {
            // With no boost of this category, the boost panel closes and armyBonus redraws the
            // slot buttons.
            hideBonusInfo();
            gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
            bonusCard = null;
            armyBonus();
        }
    }

    public void armyBonus()
    {
        // Shows the slot editor for shipCard, which must be non-null. The ship card moves to the
        // left half, the browsing arrows hide, and each of the five slot rows shows either none or
        // the localized name of the equipped boost, with its button turned blue when filled.
        gameObject.transform.Find("RECAP").gameObject.SetActive(false);
        gameObject.transform.Find("EquipButton").gameObject.SetActive(true);
        gameObject.transform.Find("Total").gameObject.SetActive(false);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(true);
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.11f);
        gameObject.transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.89f);

        gameObject.transform.Find("previous").gameObject.SetActive(false);
        gameObject.transform.Find("next").gameObject.SetActive(false);
        gameObject.transform.Find("previousBonus").gameObject.SetActive(false);
        gameObject.transform.Find("nextBonus").gameObject.SetActive(false);
        gameObject.transform.Find("bonusButtons").gameObject.SetActive(true);
        gameObject.transform.Find("equipBoost").gameObject.SetActive(false);

        ShipCard card = shipCard.GetComponent<ShipCard>();
        if (card.boostCardLeadership != null)
        {
            gameObject.transform.Find("bonusButtons").Find("LD").gameObject.GetComponent<Image>().color = blueColor;
            gameObject.transform.Find("bonusButtons").Find("lineLD").Find("none").gameObject.SetActive(false);
            gameObject.transform.Find("bonusButtons").Find("lineLD").Find("equiped").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineLD").Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + card.boostCardLeadership.cardID);
        }
        else
        {
            gameObject.transform.Find("bonusButtons").Find("LD").gameObject.GetComponent<Image>().color = Color.white;
            gameObject.transform.Find("bonusButtons").Find("lineLD").Find("none").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineLD").Find("equiped").gameObject.SetActive(false);
        }
        if (card.boostCardCrew != null)
        {
            gameObject.transform.Find("bonusButtons").Find("CREW").gameObject.GetComponent<Image>().color = blueColor;
            gameObject.transform.Find("bonusButtons").Find("lineCrew").Find("none").gameObject.SetActive(false);
            gameObject.transform.Find("bonusButtons").Find("lineCrew").Find("equiped").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineCrew").Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + card.boostCardCrew.cardID);
        }
        else
        {
            gameObject.transform.Find("bonusButtons").Find("CREW").gameObject.GetComponent<Image>().color = Color.white;
            gameObject.transform.Find("bonusButtons").Find("lineCrew").Find("none").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineCrew").Find("equiped").gameObject.SetActive(false);
        }
        if (card.boostCardShip != null)
        {
            gameObject.transform.Find("bonusButtons").Find("SHIP").gameObject.GetComponent<Image>().color = blueColor;
            gameObject.transform.Find("bonusButtons").Find("lineShip").Find("none").gameObject.SetActive(false);
            gameObject.transform.Find("bonusButtons").Find("lineShip").Find("equiped").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineShip").Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + card.boostCardShip.cardID);
        }
        else
        {
            gameObject.transform.Find("bonusButtons").Find("SHIP").gameObject.GetComponent<Image>().color = Color.white;
            gameObject.transform.Find("bonusButtons").Find("lineShip").Find("none").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineShip").Find("equiped").gameObject.SetActive(false);
        }
        if (card.boostCardEngine != null)
        {
            gameObject.transform.Find("bonusButtons").Find("ENGINE").gameObject.GetComponent<Image>().color = blueColor;
            gameObject.transform.Find("bonusButtons").Find("lineEngine").Find("none").gameObject.SetActive(false);
            gameObject.transform.Find("bonusButtons").Find("lineEngine").Find("equiped").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineEngine").Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + card.boostCardEngine.cardID);
        }
        else
        {
            gameObject.transform.Find("bonusButtons").Find("ENGINE").gameObject.GetComponent<Image>().color = Color.white;
            gameObject.transform.Find("bonusButtons").Find("lineEngine").Find("none").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineEngine").Find("equiped").gameObject.SetActive(false);
        }
        if (card.boostCardWeaponry != null)
        {
            gameObject.transform.Find("bonusButtons").Find("WEAPON").gameObject.GetComponent<Image>().color = blueColor;
            gameObject.transform.Find("bonusButtons").Find("lineWeapon").Find("none").gameObject.SetActive(false);
            gameObject.transform.Find("bonusButtons").Find("lineWeapon").Find("equiped").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineWeapon").Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + card.boostCardWeaponry.cardID);
        }
        else
        {
            gameObject.transform.Find("bonusButtons").Find("WEAPON").gameObject.GetComponent<Image>().color = Color.white;
            gameObject.transform.Find("bonusButtons").Find("lineWeapon").Find("none").gameObject.SetActive(true);
            gameObject.transform.Find("bonusButtons").Find("lineWeapon").Find("equiped").gameObject.SetActive(false);
        }
    }

    public void showBonusCards(int filter)
    {
        // Opens boost browsing for one slot. filter is both the bonusFilters index and the slot: 1
        // Leadership, 2 Crew, 3 Ship, 4 Engine, 5 Weaponry. A value outside 0 to 5 makes the index
        // assignment below throw.
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(true);
        gameObject.transform.Find("equipBoost").gameObject.SetActive(true);
        gameObject.transform.Find("previousBonus").gameObject.SetActive(true);
        gameObject.transform.Find("nextBonus").gameObject.SetActive(true);

        //menu filters
        armies[0] = false;
        armies[1] = false;
        armies[2] = true;
        bonusFilters = new List<bool>() { false, false, false, false, false, false };
        bonusFilters[filter] = true;
        // The boost already in that slot, if any, becomes bonusCardRemoved and leaves
        // selectedBonus, so it comes back into the list and is shown first. The ship keeps its
        // reference until another card is equipped or the slot is cleared.
        switch (filter)
        {
            case 2:
                if (shipCard.GetComponent<ShipCard>().boostCardCrew == null)
                {
                    bonusCardRemoved = null;
                }
                else
                {
                    bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardCrew.gameObject;
                }
                break;
            case 4:
                if (shipCard.GetComponent<ShipCard>().boostCardEngine == null)
                {
                    bonusCardRemoved = null;
                }
                else
                {
                    bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardEngine.gameObject;
                }
                break;
            case 1:
                if (shipCard.GetComponent<ShipCard>().boostCardLeadership == null)
                {
                    bonusCardRemoved = null;
                }
                else
                {
                    bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardLeadership.gameObject;
                }
                break;
            case 3:
                if (shipCard.GetComponent<ShipCard>().boostCardShip == null)
                {
                    bonusCardRemoved = null;
                }
                else
                {
                    bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardShip.gameObject;
                }
                break;
            case 5:
                if (shipCard.GetComponent<ShipCard>().boostCardWeaponry == null)
                {
                    bonusCardRemoved = null;
                }
                else
                {
                    bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardWeaponry.gameObject;
                }
                break;
            default:
                break;
        }
        if (bonusCardRemoved != null)
        {
            selectedBonus.Remove(bonusCardRemoved);
        }

        setCardListAccordingToFilters();
    }

    private void switchToNextBonus()
    {
        // Same wraparound as ship browsing; a bonusCard missing from the list gives -1 + 1 = 0.
        int index = bonusCardList.IndexOf(bonusCard);
        if (index == bonusCardList.Count - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
        bonusCard = bonusCardList[index];

        hideBonusInfo();
        StartCoroutine(changeBonusToNext());
    }

    private IEnumerator changeBonusToNext()
    {
        // Unlike the ship version, this leaves canAct and the card anchors untouched.
        MapManager.singleton.CanAct = false;
        yield return null;
        showBonusInfo();

        MapManager.singleton.CanAct = true;
    }

    private void switchToPreviousBonus()
    {
        int index = bonusCardList.IndexOf(bonusCard);
        // Only index 0 wraps to the last card.
        if (index == 0)
        {
            index = bonusCardList.Count - 1;
        }
        else
        {
            index -= 1;
        }
        bonusCard = bonusCardList[index];

        hideBonusInfo();
        StartCoroutine(changeBonusToPrevious());
    }

    private IEnumerator changeBonusToPrevious()
    {
        MapManager.singleton.CanAct = false;
        yield return null;
        showBonusInfo();

        MapManager.singleton.CanAct = true;
    }

    private void hideBonusInfo()
    {
        gameObject.transform.Find("BaseBCard").Find("Name").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseBCard").Find("Category").gameObject.GetComponent<Text>().text = string.Empty;
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.SetActive(false);
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
    }

    public void showBonusInfo()
    {
        // bonusCard must be set. The name and description come from the cardName/ and
        // cardDescription/ localization keys of its cardID, and the font size from
        // fontSize.getFontSize(true).
        hideBonusInfo();

        //add infos on the card
        gameObject.transform.Find("BaseBCard").Find("Name").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/" + bonusCard.GetComponent<BoostCard>().cardID);
        gameObject.transform.Find("BaseBCard").Find("Category").gameObject.GetComponent<Text>().text = getBoostCategoryType(bonusCard.GetComponent<BoostCard>().cardType);
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.SetActive(true);
        gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.GetComponent<Image>().sprite = getBoostCategorySprite(bonusCard.GetComponent<BoostCard>().cardType);
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(true);
        gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("cardDescription/" + bonusCard.GetComponent<BoostCard>().cardID);
    }

    public string getBoostCategoryType(BoostCard.boostCardType type)
    {
        // Any type other than the four listed, Weaponry included, gets the weaponry label.
        switch (type)
        {
            case BoostCard.boostCardType.Leadership:
                return ScriptLocalization.Get("mapUI/ld");
            case BoostCard.boostCardType.Crew:
                return ScriptLocalization.Get("mapUI/crew");
            case BoostCard.boostCardType.Ship:
                return ScriptLocalization.Get("mapUI/ship");
            case BoostCard.boostCardType.Engine:
                return ScriptLocalization.Get("mapUI/engine");
            default:
                return ScriptLocalization.Get("mapUI/weaponry");
        }
    }
    public Sprite getBoostCategorySprite(BoostCard.boostCardType type)
    {
        // Same fallback as getBoostCategoryType: any unlisted type gets index 4.
        switch (type)
        {
            case BoostCard.boostCardType.Leadership:
                return spritesBoost[0];
            case BoostCard.boostCardType.Crew:
                return spritesBoost[1];
            case BoostCard.boostCardType.Ship:
                return spritesBoost[2];
            case BoostCard.boostCardType.Engine:
                return spritesBoost[3];
            default:
                return spritesBoost[4];
        }
    }


    public void addCardToArmy()
    {
        // Shared add-button handler; in boost mode the shown boost is equipped on shipCard first.
        if (armies[2])
        {
            addBonusToCard();
        }
        // No card to add, or an add animation still running, ends the handler here.
        if (shipCard == null || !canAct)
        {
            return;
        }
        StartCoroutine(IEaddCardToArmy());
    }

    private IEnumerator IEaddCardToArmy()
    {
        // Adds the shown ship if affordable, slides the card off to the right, then updates the
        // points and rebuilds the list. Both input gates stay closed for the whole animation.
        canAct = false;
        MapManager.singleton.CanAct = false;

        // Kept in a local because shipCard can change before the animation ends.
        GameObject card = shipCard;
        // A card costing more than maxArmy - currentArmy is refused with no change. Example: a
        // 1000-point budget with 900 used refuses a 150-point card.
        if (card.GetComponent<ShipCard>().pointValue > this.maxArmy - currentArmy)
        {
            MapManager.singleton.CanAct = true;
            canAct = true;
            yield break;
        }

        // List membership changes at once, but currentArmy only after the animation.
        shipCardList.Remove(card);
        selectedCards.Add(card);
        float targetWidth = 0;
        // The card travels 40% of the screen width at twice that distance per second, so the slide
        // lasts about half a second at any frame rate. Example: on a 1920-pixel screen, rate is
        // 768 and the card moves 1536 pixels per second.
        float rate = Screen.width * 0.4f;

        while (targetWidth < rate)
        {
            targetWidth += Time.deltaTime * rate * 2;
            transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(Time.deltaTime * rate * 2, 0);
            yield return null;
        }
        // The panel snaps back to its origin, ready for the card the rebuild picks next.
        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        currentArmy += card.GetComponent<ShipCard>().pointValue;
        updatePointValue();
        setCardListAccordingToFilters();

        MapManager.singleton.CanAct = true;
        canAct = true;
    }

    private void updatePointValue()
    {
        // Writes current / max, such as 450 / 1000, to both the Total label and the recap panel.
        gameObject.transform.Find("Total").Find("Value").gameObject.GetComponent<Text>().text = currentArmy.ToString() + " / " + maxArmy.ToString();
        gameObject.transform.Find("RECAP").Find("points2").gameObject.GetComponent<Text>().text = currentArmy.ToString() + " / " + maxArmy.ToString();
    }

    public void removeArmyLine(GameObject card)
    {
        // Removes a ship from the army. Each equipped boost is released from selectedBonus and
        // cleared on the card, so it can go on another ship; the card leaves selectedCards, the
        // list rebuild makes it browsable again, the recap scroll resets and its points are given
        // back.
        if (card.GetComponent<ShipCard>().boostCardCrew != null)
        {
            selectedBonus.Remove(card.GetComponent<ShipCard>().boostCardCrew.gameObject);
            card.GetComponent<ShipCard>().boostCardCrew = null;
        }
        if (card.GetComponent<ShipCard>().boostCardEngine != null)
        {
            selectedBonus.Remove(card.GetComponent<ShipCard>().boostCardEngine.gameObject);
            card.GetComponent<ShipCard>().boostCardEngine = null;
        }
        if (card.GetComponent<ShipCard>().boostCardLeadership != null)
        {
            selectedBonus.Remove(card.GetComponent<ShipCard>().boostCardLeadership.gameObject);
            card.GetComponent<ShipCard>().boostCardLeadership = null;
        }
        if (card.GetComponent<ShipCard>().boostCardShip != null)
        {
            selectedBonus.Remove(card.GetComponent<ShipCard>().boostCardShip.gameObject);
            card.GetComponent<ShipCard>().boostCardShip = null;
        }
        if (card.GetComponent<ShipCard>().boostCardWeaponry != null)
        {
            selectedBonus.Remove(card.GetComponent<ShipCard>().boostCardWeaponry.gameObject);
            card.GetComponent<ShipCard>().boostCardWeaponry = null;
        }
        selectedCards.Remove(card);
        // The rebuild runs while the recap is open; showArmyRecap below hides the card panels
        // again.
        setCardListAccordingToFilters();

        startIndexSelectedCard = 0;

        currentArmy -= card.GetComponent<ShipCard>().pointValue;
        updatePointValue();
        showArmyRecap();
    }

    public void showArmyRecap()
    {
        // Hides every browsing control and shows up to four rows of selectedCards, starting at
        // startIndexSelectedCard. Example: 6 ships with start 2 show ships 2 to 5, with UP visible
        // and DOWN hidden since 6 > 6 is false.
        gameObject.transform.Find("Filters").gameObject.SetActive(false);
        gameObject.transform.Find("Return").gameObject.SetActive(false);
        gameObject.transform.Find("RECAP").gameObject.SetActive(true);
        gameObject.transform.Find("BaseCard").gameObject.SetActive(false);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
        gameObject.transform.Find("addButton").gameObject.SetActive(false);
        gameObject.transform.Find("previous").gameObject.SetActive(false);
        gameObject.transform.Find("next").gameObject.SetActive(false);
        gameObject.transform.Find("previousBonus").gameObject.SetActive(false);
        gameObject.transform.Find("nextBonus").gameObject.SetActive(false);
        gameObject.transform.Find("bonusButtons").gameObject.SetActive(false);
        gameObject.transform.Find("EquipButton").gameObject.SetActive(false);
        gameObject.transform.Find("Total").gameObject.SetActive(false);
        gameObject.transform.Find("equipBoost").gameObject.SetActive(false);

        // Each row appears when the count exceeds its offset, but reads start + offset, so start
        // must not exceed Count - 4 once more than four ships are selected.
        if (selectedCards.Count > 0)
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject.SetActive(true);
            showOneArmyLine(gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject, selectedCards[startIndexSelectedCard]);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject.SetActive(false);
        }
        if (selectedCards.Count > 1)
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject.SetActive(true);
            showOneArmyLine(gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject, selectedCards[startIndexSelectedCard + 1]);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject.SetActive(false);
        }
        if (selectedCards.Count > 2)
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject.SetActive(true);
            showOneArmyLine(gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject, selectedCards[startIndexSelectedCard + 2]);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject.SetActive(false);
        }
        if (selectedCards.Count > 3)
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject.SetActive(true);
            showOneArmyLine(gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject, selectedCards[startIndexSelectedCard + 3]);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject.SetActive(false);
        }

        if (startIndexSelectedCard > 0)
        {
            gameObject.transform.Find("RECAP").Find("UP").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("UP").gameObject.SetActive(false);
        }
        // DOWN appears while ships remain beyond the fourth visible row.
        if (selectedCards.Count > startIndexSelectedCard + 4)
        {
            gameObject.transform.Find("RECAP").Find("DOWN").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("RECAP").Find("DOWN").gameObject.SetActive(false);
        }
    }

    public void startIndexRecapDOWN()
    {
        // Scrolling down stops when the last ship sits in the fourth row, at start = Count - 4;
        // with four ships or fewer it never moves.
        if (startIndexSelectedCard < selectedCards.Count - 4)
        {
            startIndexSelectedCard++;
            showArmyRecap();
        }
    }
    public void startIndexRecapUP()
    {
        if (startIndexSelectedCard > 0)
        {
            startIndexSelectedCard--;
            showArmyRecap();
        }
    }

    private void showOneArmyLine(GameObject armyLine, GameObject card)
    {
        // Binds one recap row to its card through the row's armyLine component and fills name,
        // points and localized category. Ships carrying any boost are drawn blue and show the
        // Image child instead of the Text child.
        bool hasOptions = (card.GetComponent<ShipCard>().boostCardCrew != null)
                      || (card.GetComponent<ShipCard>().boostCardEngine != null)
                      || (card.GetComponent<ShipCard>().boostCardLeadership != null)
                      || (card.GetComponent<ShipCard>().boostCardShip != null)
                      || (card.GetComponent<ShipCard>().boostCardWeaponry != null);

        armyLine.GetComponent<armyLine>().card = card;
        armyLine.transform.Find("Image").Find("Image").gameObject.SetActive(hasOptions);
        armyLine.transform.Find("Image").Find("Text").gameObject.SetActive(!hasOptions);
        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().cardID;
        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<Text>().color = hasOptions ? blueColor : Color.white;
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().pointValue.ToString();
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<Text>().color = hasOptions ? blueColor : Color.white;
        armyLine.transform.Find("Image").Find("Class").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("classes/" + card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory.ToString());
        armyLine.transform.Find("Image").Find("Class").gameObject.GetComponent<Text>().color = hasOptions ? blueColor : Color.white;
    }

    public void equipOneShipFromRecap(GameObject card)
    {
        // Makes card the shown ship, redraws its stats and opens the slot editor for it.
        shipCard = card;
        showInfo();
        armyBonus();
    }

    public void hideArmyRecap()
    {
        // Leaves the recap for ship selection; armyImp rebuilds the list.
        gameObject.transform.Find("RECAP").gameObject.SetActive(false);
        gameObject.transform.Find("Return").gameObject.SetActive(true);
        armyImp();
    }

    public void addBonusToCard()
    {
        // Equips bonusCard in the matching slot of shipCard, replacing whatever was there, records
        // it in selectedBonus and returns to the slot editor with the stats redrawn. A replaced
        // card was already released from selectedBonus by showBonusCards.
        if (bonusCard == null)
        {
            return;
        }
        GameObject card = bonusCard;
        ShipCard shipToUpgrade = shipCard.GetComponent<ShipCard>();
        switch (card.GetComponent<BoostCard>().cardType)
        {
            case BoostCard.boostCardType.Crew:
                shipToUpgrade.boostCardCrew = card.GetComponent<BoostCard>();
                break;
            case BoostCard.boostCardType.Engine:
                shipToUpgrade.boostCardEngine = card.GetComponent<BoostCard>();
                break;
            case BoostCard.boostCardType.Leadership:
                shipToUpgrade.boostCardLeadership = card.GetComponent<BoostCard>();
                break;
            case BoostCard.boostCardType.Ship:
                shipToUpgrade.boostCardShip = card.GetComponent<BoostCard>();
                break;
            case BoostCard.boostCardType.Weaponry:
                shipToUpgrade.boostCardWeaponry = card.GetComponent<BoostCard>();
                break;
        }

        selectedBonus.Add(card);
        gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
        gameObject.transform.Find("equipBoost").gameObject.SetActive(false);
        gameObject.transform.Find("previousBonus").gameObject.SetActive(false);
        gameObject.transform.Find("nextBonus").gameObject.SetActive(false);
        showInfo();
        armyBonus();
    }

    public void removeOneBonus(int category)
    {
        // Unequips the boost in one slot, numbered as in showBonusCards, keeps it in
        // bonusCardRemoved and releases it from selectedBonus. The slot must hold a boost, since
        // its gameObject is read before the slot is cleared.
        switch (category)
        {
            case 2:
                bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardCrew.gameObject;
                shipCard.GetComponent<ShipCard>().boostCardCrew = null;
                break;
            case 4:
                bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardEngine.gameObject;
                shipCard.GetComponent<ShipCard>().boostCardEngine = null;
                break;
            case 1:
                bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardLeadership.gameObject;
                shipCard.GetComponent<ShipCard>().boostCardLeadership = null;
                break;
            case 3:
                bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardShip.gameObject;
                shipCard.GetComponent<ShipCard>().boostCardShip = null;
                break;
            case 5:
                bonusCardRemoved = shipCard.GetComponent<ShipCard>().boostCardWeaponry.gameObject;
                shipCard.GetComponent<ShipCard>().boostCardWeaponry = null;
                break;
            default:
                break;
        }
        selectedBonus.Remove(bonusCardRemoved);
        showInfo();
        armyBonus();
    }

    private void createAIArmy()
    {

        // Builds AI_selectedCards from the ship cards of the MapPlayer on the scene object named
        // Tyranid. Cards are shuffled, sorted with CardsComparer and split by ShipCategory,
        // keeping only those within budget, then handed to the duel builder or to the secondary
        // mission builder.
        GameObject Tyranids;
        Tyranids = GameObject.Find("Tyranid");

        bool canUsePDF = false;

        // canUsePDF is true only when the level to load is exactly battle; it selects the duel
        // builder and drops the 100-point margin below.
        if (MapManager.singleton.levelToLoad == "battle")
        {
            canUsePDF = true;
        }
        List<GameObject> cardList = new List<GameObject>();
        List<GameObject> battleshipCards = new List<GameObject>();
        List<GameObject> cruiserCards = new List<GameObject>();
        List<GameObject> escortCards = new List<GameObject>();

        cardList.AddRange(Tyranids.GetComponent<MapPlayer>().shipCards);

        //randomize all ship card
        List<GameObject> randomList = new List<GameObject>();
        // Shuffles by repeatedly moving a random remaining element to a new list, which empties
        // cardList and gives every order the same chance.
        while (cardList.Count > 0)
        {
            int r = Random.Range(0, cardList.Count);
            randomList.Add(cardList[r]);
            cardList.Remove(cardList[r]);
        }
        cardList = randomList;

        //order by cost card
        cardList.Sort(new CardsComparer());

        //sort by category
        foreach (GameObject card in cardList)
        {
            ShipCard shipCard = card.GetComponent<ShipCard>();
            // Outside duels a card must leave at least 100 points spare. Example: AI_maxArmy 500
            // admits cards up to 400 points for secondary missions and up to 500 in duels.
            if (shipCard.pointValue + (canUsePDF ? 0 : 100) <= AI_maxArmy)
            {
                // A card in none of the three categories is dropped.
                if (shipCard.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship)
                {
                    battleshipCards.Add(card);
                }
                if (shipCard.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                {
                    cruiserCards.Add(card);
                }
                if (shipCard.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                {
                    escortCards.Add(card);
                }
            }
        }


        if (canUsePDF)
        {
            createAIArmyForDuals(cruiserCards, escortCards);
        }
        else
        {
            createAIArmyForSecondaryMissions(battleshipCards, cruiserCards, escortCards);
        }
    }

    //index of the first ship with the given speciality, or 0
    private int getShipOfType(List<GameObject> ships, ShipWeapon.weaponType weaponType)
    {
        // Linear scan on speciality. The fallback 0 means the first card in list order, which
        // follows the sorted cardList.
        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i].GetComponent<ShipCard>().speciality == weaponType)
            {
                return i;
            }
        }
        return 0;
    }

    //create an army for secondary missions tournament battle
    private void createAIArmyForSecondaryMissions(List<GameObject> battleshipCards, List<GameObject> cruiserCards, List<GameObject> escortCards)
    {

        // Spends the budget in three phases: battleships with their escort groups, then one more
        // cruiser with escorts, then escorts in sorted order. Each battleship grants 2 cruiser and
        // 12 escort allowances, and the later phases spend only these, so with no battleship
        // picked they add nothing.
        int pointsAvailable = AI_maxArmy;
        // A budget of 900 or more allows two battleships.
        int battleshipAlowed = AI_maxArmy >= 900 ? 2 : 1;

        int cruisersAvailable = 0;
        int escortsAvailable = 0;

        //pick battleships
        while ((battleshipAlowed > 0) && (battleshipCards.Count > 0))
        {
            // Battleships are picked at random and paid for without a budget check;
            // pointsAvailable can go negative, and every later cost check then fails.
            GameObject cardToAdd = battleshipCards[Random.Range(0, battleshipCards.Count)];
            AI_selectedCards.Add(cardToAdd);
            pointsAvailable -= cardToAdd.GetComponent<ShipCard>().pointValue;
            // The battleship's speciality steers the cruiser and escort picks that follow it.
            ShipWeapon.weaponType weapTypeUsed = cardToAdd.GetComponent<ShipCard>().speciality;
            battleshipCards.Remove(cardToAdd);
            battleshipAlowed--;
            cruisersAvailable += 2;
            escortsAvailable += 12;

            bool cruiserCanBeUsed = true;
            if (cruiserCards.Count <= 0)
            {
                cruiserCanBeUsed = false;
            }
            if (cruiserCanBeUsed)
            {
                while (cruiserCanBeUsed)
                {
                    //cruiser de type preferé
                    int sh = getShipOfType(cruiserCards, weapTypeUsed);

                    // An unaffordable cruiser is dropped from the pool and the search repeats; the
                    // first affordable one ends the loop, so at most one cruiser joins per
                    // battleship here.
                    if (cruiserCards[sh].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                    {
                        AI_selectedCards.Add(cruiserCards[sh]);
                        pointsAvailable -= cruiserCards[sh].GetComponent<ShipCard>().pointValue;
                        cruiserCards.Remove(cruiserCards[sh]);
                        cruiserCanBeUsed = false;
                        cruisersAvailable -= 1;

                        bool escortCanBeUsed = true;
                        // escOfType caps this battleship's group at 12 escort ships, counting each
                        // squadron card by its prefab count. Example: squadrons of 4, 4 and 3 fit
                        // with 11 used, and a following squadron of 2 ends the group.
                        int escOfType = 12;
                        if (escortCards.Count <= 0)
                        {
                            escortCanBeUsed = false;
                        }
                        while (escortCanBeUsed)
                        {
                            int esc = getShipOfType(escortCards, weapTypeUsed);

                            //if the ship is not too expensive
                            if (escortCards[esc].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                            {
                                //if enougth space for multiple ship
                                if (escOfType - escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count >= 0)
                                {
                                    // A pick spends both this group's cap and the army-wide escort
                                    // allowance.
                                    escOfType -= escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count;
                                    escortsAvailable -= escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count;
                                    AI_selectedCards.Add(escortCards[esc]);
                                    pointsAvailable -= escortCards[esc].GetComponent<ShipCard>().pointValue;
                                    escortCards.Remove(escortCards[esc]);
                                }
                                //if there is not enought space, stop
                                else
                                {
                                    escortCanBeUsed = false;
                                }
                            }
                            //if the ship is too expensive
                            else
                            {
                                escortCards.Remove(escortCards[esc]);
                                if (escortCards.Count <= 0)
                                {
                                    escortCanBeUsed = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        cruiserCards.Remove(cruiserCards[sh]);
                        if (cruiserCards.Count <= 0)
                        {
                            cruiserCanBeUsed = false;
                        }
                    }
                }
            }
            //si plus possible de prendre de cruiser, prendre des escorts pour rester dans la taille max
            else
            {
                // Same escort loop, run when the cruiser pool was already empty; the battleship
                // still gets its group under the 12-ship cap.
                bool escortCanBeUsed = true;
                int escOfType = 12;
                if (escortCards.Count <= 0)
                {
                    escortCanBeUsed = false;
                }
                while (escortCanBeUsed)
                {
                    int esc = getShipOfType(escortCards, weapTypeUsed);

                    //if the ship is not too expensive
                    if (escortCards[esc].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                    {
                        //if enougth space for multiple ship
                        if (escOfType - escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count >= 0)
                        {
                            escOfType -= escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count;
                            escortsAvailable -= escortCards[esc].GetComponent<ShipCard>().prefabLinks.Count;
                            AI_selectedCards.Add(escortCards[esc]);
                            pointsAvailable -= escortCards[esc].GetComponent<ShipCard>().pointValue;
                            escortCards.Remove(escortCards[esc]);
                        }
                        //if there is not enought space, stop
                        else
                        {
                            escortCanBeUsed = false;
                        }
                    }
                    //if the ship is too expensive
                    else
                    {
                        escortCards.Remove(escortCards[esc]);
                        if (escortCards.Count <= 0)
                        {
                            escortCanBeUsed = false;
                        }
                    }
                }
            }
        }

        //pick a cruiser
        if (pointsAvailable > 0)
        {
            bool cruiserCanBeUsed = true;
            // Filtering by cost first leaves only affordable cruisers. cruiserCanBeUsed turns
            // false after the first add, so this phase adds at most one cruiser even with an
            // allowance of 2 or more.
            cruiserCards.RemoveAll(cc => cc.GetComponent<ShipCard>().pointValue > pointsAvailable);
            if (cruiserCards.Count <= 0)
            {
                cruiserCanBeUsed = false;
            }
            while ((cruiserCanBeUsed) && (cruisersAvailable > 0))
            {
                //if ship cost is okay
                GameObject cardToAdd = cruiserCards[Random.Range(0, cruiserCards.Count)];
                if (cardToAdd.GetComponent<ShipCard>().pointValue <= pointsAvailable)
                {
                    AI_selectedCards.Add(cardToAdd);
                    pointsAvailable -= cardToAdd.GetComponent<ShipCard>().pointValue;
                    cruiserCards.Remove(cardToAdd);
                    cruiserCanBeUsed = false;
                    cruisersAvailable -= 1;

                    bool escortCanBeUsed = true;
                    if (escortCards.Count <= 0)
                    {
                        escortCanBeUsed = false;
                    }
                    while (escortCanBeUsed)
                    {
                        // Escorts here are picked at random until one does not fit the remaining
                        // allowance; that ends the phase even if smaller squadrons remain.
                        GameObject escCardToAdd = escortCards[Random.Range(0, escortCards.Count)];
                        //if the ship is not too expensive
                        if (escCardToAdd.GetComponent<ShipCard>().pointValue <= pointsAvailable)
                        {
                            //if enough space for multiple ship
                            if (escortsAvailable - escCardToAdd.GetComponent<ShipCard>().prefabLinks.Count >= 0)
                            {
                                escortsAvailable -= escCardToAdd.GetComponent<ShipCard>().prefabLinks.Count;
                                AI_selectedCards.Add(escCardToAdd);
                                pointsAvailable -= escCardToAdd.GetComponent<ShipCard>().pointValue;
                                escortCards.Remove(escCardToAdd);
                            }
                            //if there is not enought space, stop
                            else
                            {
                                escortCanBeUsed = false;
                            }
                        }
                        //if the ship is too expensive
                        else
                        {
                            escortCards.Remove(escCardToAdd);
                            if (escortCards.Count <= 0)
                            {
                                escortCanBeUsed = false;
                            }
                        }
                    }
                }
                else
                {
                    cruiserCards.Remove(cardToAdd);
                    if (cruiserCards.Count <= 0)
                    {
                        cruiserCanBeUsed = false;
                    }
                }
            }
        }

        //if there is still points to share, escorts
        if (pointsAvailable > 0)
        {
            bool escortCanBeUsed = true;

            // The final top-up takes escorts from the front of the sorted list, dropping
            // unaffordable ones, until the escort allowance runs out.
            escortCards.RemoveAll(cc => cc.GetComponent<ShipCard>().pointValue > pointsAvailable);
            if (escortCards.Count <= 0)
            {
                escortCanBeUsed = false;
            }
            while (escortCanBeUsed)
            {
                GameObject escCardToAdd = escortCards[0];

                //if the ship is not too expensive
                if (escCardToAdd.GetComponent<ShipCard>().pointValue <= pointsAvailable)
                {
                    //if enough space for multiple ship
                    if (escortsAvailable - escCardToAdd.GetComponent<ShipCard>().prefabLinks.Count >= 0)
                    {
                        escortsAvailable -= escCardToAdd.GetComponent<ShipCard>().prefabLinks.Count;
                        AI_selectedCards.Add(escCardToAdd);
                        pointsAvailable -= escCardToAdd.GetComponent<ShipCard>().pointValue;

                        escortCards.Remove(escCardToAdd);
                    }
                    else
                    {
                        escortCanBeUsed = false;
                    }
                }
                else
                {
                    escortCards.Remove(escCardToAdd);
                    if (escortCards.Count <= 0)
                    {
                        escortCanBeUsed = false;
                    }
                }
            }
        }
    }

    //create an army for duals tournament battle
    private void createAIArmyForDuals(List<GameObject> cruiserCards, List<GameObject> escortCards)
    {
        // Duel armies use no battleships: a number of cruisers taken from cruiserProbabilities,
        // then escorts in sorted order while affordable.
        int pointsAvailable = AI_maxArmy;

        //calcul strategy
        int colStrat = AI_maxArmy == 200 ? 0 : AI_maxArmy == 350 ? 1 : 2;
        int lineStrat = Random.Range(0, 3);

        //put cruisers
        for (int cruisersToPick = cruiserProbabilities[colStrat, lineStrat]; cruisersToPick > 0 && cruiserCards.Count > 0; cruisersToPick--)
        {
            // Cruisers are picked at random and paid for without a budget check; one dearer than
            // the budget pushes pointsAvailable below zero, and then no escort follows.
            int r = Random.Range(0, cruiserCards.Count);
            AI_selectedCards.Add(cruiserCards[r]);
            pointsAvailable -= cruiserCards[r].GetComponent<ShipCard>().pointValue;
            cruiserCards.Remove(cruiserCards[r]);
        }

        //build the rest of the army with escorts
        bool escortCanBeUsed = true;
        if (escortCards.Count <= 0)
        {
            escortCanBeUsed = false;
        }
        while (escortCanBeUsed)
        {
            // Escorts are tried from the front of the sorted list, and each one either joins or is
            // discarded, so the loop ends once the list is empty.
            if (escortCards.Count > 0 && escortCards[0].GetComponent<ShipCard>().pointValue <= pointsAvailable)
            {
                AI_selectedCards.Add(escortCards[0]);
                pointsAvailable -= escortCards[0].GetComponent<ShipCard>().pointValue;
                escortCards.Remove(escortCards[0]);
            }
            else
            {
                //ship is too expensive or can't be picked
                if (escortCards.Count > 0)
                {
                    escortCards.Remove(escortCards[0]);
                    if (escortCards.Count <= 0)
                    {
                        escortCanBeUsed = false;
                    }
                }
                else
                {
                    escortCanBeUsed = false;
                }
            }
        }
    }


    //set the army attribute with a gameObject list
    public void setArmy(ArmyList army, List<GameObject> selectedCardsList)
    {
        // Flattens cards into army. Every ship gets a running index in shipPrefabs and shipNames;
        // a single-ship card is a plain entry, and each multi-prefab card becomes squadrons[k]
        // listing its ship indices. Boost IDs are stored per ship index, and every ship of a
        // squadron gets all of its card's boosts. Example: single A, squadron B of 3 and single C
        // give indices 0, 1 to 3 and 4, with squadrons {0: [1, 2, 3]}.
        army.clearArmy();
        // pointValue is set from currentArmy, the player's total, for whichever army is passed in.
        army.pointValue = currentArmy;

        int shipCount = 0;
        int squadCount = 0;
        // cardSc.shipNames must hold at least as many names as prefabLinks, since both are read at
        // the same index.
        foreach (GameObject card in selectedCardsList)
        {
            var cardSc = card.GetComponent<ShipCard>();
            if (cardSc.prefabLinks.Count == 1)
            {
                army.shipPrefabs.Add(cardSc.prefabLinks[0].name);
                army.shipNames.Add(cardSc.shipNames[0]);
                if (cardSc.boostCardCrew != null)
                {
                    // A ship's option list is made on first use; IDs are added in the order crew,
                    // engine, leadership, ship, weaponry.
                    if (!army.shipOptions.ContainsKey(shipCount))
                    {
                        army.shipOptions[shipCount] = new List<string>();
                    }
                    army.shipOptions[shipCount].Add(cardSc.boostCardCrew.cardID);
                }
                if (cardSc.boostCardEngine != null)
                {
                    if (!army.shipOptions.ContainsKey(shipCount))
                    {
                        army.shipOptions[shipCount] = new List<string>();
                    }
                    army.shipOptions[shipCount].Add(cardSc.boostCardEngine.cardID);
                }
                if (cardSc.boostCardLeadership != null)
                {
                    if (!army.shipOptions.ContainsKey(shipCount))
                    {
                        army.shipOptions[shipCount] = new List<string>();
                    }
                    army.shipOptions[shipCount].Add(cardSc.boostCardLeadership.cardID);
                }
                if (cardSc.boostCardShip != null)
                {
                    if (!army.shipOptions.ContainsKey(shipCount))
                    {
                        army.shipOptions[shipCount] = new List<string>();
                    }
                    army.shipOptions[shipCount].Add(cardSc.boostCardShip.cardID);
                }
                if (cardSc.boostCardWeaponry != null)
                {
                    if (!army.shipOptions.ContainsKey(shipCount))
                    {
                        army.shipOptions[shipCount] = new List<string>();
                    }
                    army.shipOptions[shipCount].Add(cardSc.boostCardWeaponry.cardID);
                }
                army.numberOfShips++;
                shipCount++;
            }
            else
            {
                // Dictionary.Add throws on a duplicate key and squadCount restarts at 0 on each
                // call, so this relies on squadrons being empty once clearArmy has run.
                army.squadrons.Add(squadCount, new List<int>());
                army.squadrons[squadCount].Clear();
                for (int i = 0; i < cardSc.prefabLinks.Count; i++)
                {
                    army.shipPrefabs.Add(cardSc.prefabLinks[i].name);
                    army.shipNames.Add(cardSc.shipNames[i]);
                    army.squadrons[squadCount].Add(shipCount);
                    if (cardSc.boostCardCrew != null)
                    {
                        if (!army.shipOptions.ContainsKey(shipCount))
                        {
                            army.shipOptions[shipCount] = new List<string>();
                        }
                        army.shipOptions[shipCount].Add(cardSc.boostCardCrew.cardID);
                    }
                    if (cardSc.boostCardEngine != null)
                    {
                        if (!army.shipOptions.ContainsKey(shipCount))
                        {
                            army.shipOptions[shipCount] = new List<string>();
                        }
                        army.shipOptions[shipCount].Add(cardSc.boostCardEngine.cardID);
                    }
                    if (cardSc.boostCardLeadership != null)
                    {
                        if (!army.shipOptions.ContainsKey(shipCount))
                        {
                            army.shipOptions[shipCount] = new List<string>();
                        }
                        army.shipOptions[shipCount].Add(cardSc.boostCardLeadership.cardID);
                    }
                    if (cardSc.boostCardShip != null)
                    {
                        if (!army.shipOptions.ContainsKey(shipCount))
                        {
                            army.shipOptions[shipCount] = new List<string>();
                        }
                        army.shipOptions[shipCount].Add(cardSc.boostCardShip.cardID);
                    }
                    if (cardSc.boostCardWeaponry != null)
                    {
                        if (!army.shipOptions.ContainsKey(shipCount))
                        {
                            army.shipOptions[shipCount] = new List<string>();
                        }
                        army.shipOptions[shipCount].Add(cardSc.boostCardWeaponry.cardID);
                    }
                    army.numberOfShips++;
                    shipCount++;
                }
                squadCount++;
            }
        }
    }

    /// <summary>
    /// Does nothing when no ship is selected. Otherwise it writes the player army and, when
    /// AI_maxArmy is positive, builds and writes the AI army, then routes by game mode: hotseat and
    /// network battles load the loading scene with battle or room as the next level, and campaign
    /// hands over to MapManager. Other modes leave the armies written but load nothing.
    /// </summary>
    public void setArmyAndLaunchBattle()
    {

        if (selectedCards.Count == 0)
        {
            return;
        }

        setArmy(armyP1, selectedCards);
        if (AI_maxArmy > 0)
        {
            createAIArmy();
            setArmy(armyP2, AI_selectedCards);
        }
        if (mode.gameModeVar == gameMode.EGameMode.hotseatbattle)
        {
            nextLevelName.levelName = "battle";
            SceneManager.LoadScene("loading");
        }
        else if (mode.gameModeVar == gameMode.EGameMode.networkbattle)
        {
            nextLevelName.levelName = "room";
            SceneManager.LoadScene("loading");
        }
        else if (mode.gameModeVar == gameMode.EGameMode.campaign)
        {
            MapManager.singleton.setArmyAndLaunchBattle();
        }
    }
}
