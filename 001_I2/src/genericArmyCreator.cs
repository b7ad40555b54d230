/*
 * Runs a fleet-building screen. The player pages through one faction's ship cards, filters them by
 * category and adds cards until the point budget is spent, then the selection goes to an ArmyList
 * before a battle scene loads. The faction's cards come from a MapPlayer object found by name.
 * setShipCardListAccordingToFilters trims them using the player's filter toggles and the
 * per-category caps in armyLimitation, and showInfo draws the current card onto the BaseCard UI.
 * selectedCards, currentArmy and maxArmy are shared state that adding, removing, loading and
 * switching fleets all update, and canAct blocks input while a card coroutine runs. In skirmish
 * games createAIArmy builds the opposing fleet from the same card pools, and saved fleets are
 * stored as card IDs through saveArmyDescription.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class genericArmyCreator : MonoBehaviour
{
    /// <summary>
    /// Receives player one's fleet in setArmy. Awake looks it up by object name, so a scene without
    /// ArmyListP1 keeps whatever value the field already holds.
    /// </summary>
    [HideInInspector]
    public ArmyList armyP1;

    [HideInInspector]
    public ArmyList armyP2;

    /// <summary>
    /// Faction icons. The switch methods and showOneSaveLine read indices 0 to 5 (armyChosen minus
    /// one), so the serialized array must hold at least six sprites in faction order.
    /// </summary>
    public Sprite[] armySprite = new Sprite[4];

    /// <summary>
    /// blueColor marks values that are within budget and the remaining count under a cap.
    /// </summary>
    [HideInInspector]
    public Color blueColor = new Color(0, 0.8f, 0.88f, 1);

    [HideInInspector]
    public Color redColor = new Color(0.76f, 0.15f, 0.18f, 1);

    [HideInInspector]
    public Color yellowColor = new Color(1f, 0.95f, 0f, 1);

    /// <summary>
    /// orangeColor marks a card that costs more than the points left, a saved army above maxArmy,
    /// and a capped category that is full.
    /// </summary>
    [HideInInspector]
    public Color orangeColor = new Color(0.95f, 0.3f, 0.01f, 1);

 /// <summary>
 /// Cards picked by the player, in pick order. addCardToArmy does not check for duplicates, so one
 /// card object can appear several times; removeArmyLine uses List.Remove, which takes out only the
 /// first match.
 /// </summary>
 [HideInInspector]
    public List<GameObject> selectedCards = new List<GameObject>();

    /// <summary>
    /// Filled by createAIArmy and its helpers, then passed to setArmy for armyP2 in skirmish mode.
    /// </summary>
    [HideInInspector]
    public List<GameObject> AI_selectedCards = new List<GameObject>();

    /// <summary>
    /// The pool the player browses: the chosen faction's cards minus every category excluded by a
    /// toggle or a cap. It is cleared and refilled on every call to
    /// setShipCardListAccordingToFilters and loadSavedArmy.
    /// </summary>
    [HideInInspector]
    public List<GameObject> shipCardList = new List<GameObject>();

    /// <summary>
    /// Toggle state per category. Indices 1 to 5 stand for escort, light cruiser, cruiser, heavy or
    /// grand cruiser, and battleship. This is one higher than the matching index in locked and
    /// lockSelection, so filters[i + 1] pairs with locked[i].
    /// </summary>
    private List<bool> filters = new List<bool>() { false, false, false, false, false, false };

    /// <summary>
    /// True while the first player builds. setArmyAndLaunchBattle uses it to choose armyP1 or
    /// armyP2, and sets it to false in hotseat and skirmish modes.
    /// </summary>
    private bool player1 = true;

    /// <summary>
    /// Decides which branch setArmyAndLaunchBattle takes once the selection is stored.
    /// </summary>
    private gameMode mode;

    /// <summary>
    /// False while a card-change or add-card coroutine runs. Update and addCardToArmy return early
    /// while it is false, so keys and swipes cannot start a second transition in the middle of an
    /// animation.
    /// </summary>
    private bool canAct = true;

    public GameObject ftLocked;
    public GameObject ncLocked;
    public GameObject chLocked;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened builder wins if more than one exists.
    /// </summary>
    public static genericArmyCreator singleton;

    /// <summary>
    /// Faction number from 1 to 6. It selects the pool object impCards, smCards, tyCards, ftCards,
    /// necronCards or chaosCards, and it is the key into armyLimitation. It is always one more than
    /// the 0-based P1Fleet or P2Fleet setting.
    /// </summary>
    private int armyChosen = 1;

    /// <summary>
    /// These tables are read by fixed index: getOrdSpriteById uses 0 to 5, getArcSprite 0 to 3,
    /// getSlotSprite 0 to 2 and getWeaponSprite 0 to 15. Each serialized array must be at least
    /// that long and ordered to match those switches.
    /// </summary>
    public Sprite[] spritesOrdnance;
    public Sprite[] spritesArcOfFire;
    public Sprite[] spritesSlot;
    public Sprite[] spritesWeap;
    public Sprite[] spritesBoost;

    /// <summary>
    /// One instance is created per ordnance ID under a weapon's OrdTypes container, and its Image
    /// sprite is replaced, so the prefab needs an Image component.
    /// </summary>
    public GameObject prefabOrdnanceIcon;

    /// <summary>
    /// ShipProfile of the first prefab of the card on display. showInfo(string), getLdValue,
    /// getWeaponType and getWeaponSprite all read it, so it must be set before they run, which the
    /// parameterless showInfo does.
    /// </summary>
    [HideInInspector]
    public ShipProfile profile;
    /// <summary>
    /// The card on display. setShipCardListAccordingToFilters keeps it while it is still in the
    /// pool and otherwise replaces it with the first card.
    /// </summary>
    [HideInInspector]
    public GameObject shipCard;
    [HideInInspector]
    public GameObject AI_shipCard;

    [HideInInspector]
    public GameObject bonusCard;
    [HideInInspector]
    public GameObject bonusCardRemoved;

    /// <summary>
    /// Cap flags for escort to battleship (indices 0 to 4), written by updateLockedFilters. A true
    /// entry removes that whole category from the pool whatever the toggles say.
    /// </summary>
    private List<bool> locked = new List<bool>() { false, false, false, false, false };

    /// <summary>
    /// Scroll offset shared by the recap list, which shows four rows, and the load list, which
    /// shows five. Each panel resets it only when opened with init, so switching panels without
    /// init carries the other panel's offset over.
    /// </summary>
    private int startIndexSelectedCard = 0;

    /// <summary>
    /// BaseCard's anchors as set up in the scene, captured in Awake. The card-change coroutines
    /// write them back before drawing the next card.
    /// </summary>
    private Vector2 bigMinAnchor;
    private Vector2 bigMaxAnchor;

    [HideInInspector]
    public int maxArmy = 0;

    [HideInInspector]
    public int currentArmy = 0;

    /// <summary>
    /// Screen position where the current touch began. It is zeroed on release and after a swipe
    /// fires. Because x is then 0, it fails the 20 percent width test in updateTouchArmyUI, so one
    /// drag triggers at most one action.
    /// </summary>
    private Vector2 tempSwipe;

    /// <summary>
    /// Rotating 3D model of the card on display. showInfo creates it and hideInfo destroys it, so
    /// at most one exists at a time.
    /// </summary>
    private GameObject shipPreview;

    private GameObject previewCam;

    /// <summary>
    /// Caps per faction, keyed by armyChosen from 1 to 6. Each list holds four rows, chosen by
    /// maxArmy / 500 - 1, and each row gives the caps in the order of the comment below. For
    /// example, faction 1 at 1500 points uses row 2, {666, 666, 666, 2, 1}, so a third heavy
    /// cruiser or a second battleship is locked out. maxArmy must be between 500 and 2499 for the
    /// row index to stay within 0 to 3.
    /// </summary>
    private Dictionary<int, List<int[]>> armyLimitation = new Dictionary<int, List<int[]>>()
    {
        //FEET,FC,CR,HV,BB
        { 1,new List<int[]>() {new int[] { 666, 666, 666, 0, 0},new int[] { 666, 666, 666, 1, 1} ,new int[] { 666, 666, 666, 2, 1}, new int[] { 666, 666, 666, 3, 2} } },
        { 2,new List<int[]>() {new int[] { 666, 0, 666, 0, 0},new int[] { 666, 0, 666, 0, 1} ,new int[] { 666, 0, 666, 0, 1}, new int[] { 666, 0, 666, 0, 2} } },
        { 3,new List<int[]>() {new int[] { 666, 0, 666, 0, 0},new int[] { 666, 0, 666, 0, 666} ,new int[] { 666, 0, 666, 0, 666}, new int[] { 666, 0, 666, 0, 666} } },
        { 4,new List<int[]>() {new int[] { 666, 0, 666, 0, 0},new int[] { 666, 0, 666, 0, 1} ,new int[] { 666, 0, 666, 0, 1}, new int[] { 666, 0, 666, 0, 2} } },
        { 5,new List<int[]>() {new int[] { 666, 666, 666, 0, 0},new int[] { 666, 666, 666, 0, 1} ,new int[] { 666, 666, 666, 0, 1}, new int[] { 666, 666, 666, 0, 2} } },
        { 6,new List<int[]>() {new int[] { 666, 666, 666, 0, 0},new int[] { 666, 666, 666, 1, 1} ,new int[] { 666, 666, 666, 2, 1}, new int[] { 666, 666, 666, 3, 2} } },
    };

    /// <summary>
    /// How many selected cards fall in each category, escort to battleship. updateLockedFilters
    /// recounts it from selectedCards each time.
    /// </summary>
    private int[] lockSelection = new int[5];

    /// <summary>
    /// The row is chosen by duel size and the column by a roll of 0 to 2; each entry is how many
    /// cruisers the duel AI takes. At 350 points the row is {0, 1, 1}, so two rolls out of three
    /// give one cruiser.
    /// </summary>
    private static int[,] cruiserProbabilities = new int[,] { { 0, 0, 1 }, { 0, 1, 1 }, { 1, 1, 2 } };

    /// <summary>
    /// Resolves scene references before Start. It finds both ArmyList objects and the gameMode by
    /// name, and records BaseCard's anchors for later card changes.
    /// </summary>
    void Awake()
    {
        singleton = this;

        if (GameObject.Find("ArmyListP1") != null)
            armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
        else if (armyP1 == null)
            armyP1 = null;

        if (GameObject.Find("ArmyListP2") != null)
            armyP2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();
        else if (armyP2 == null)
            armyP2 = null;

        if (GameObject.Find("GameMode") != null)
        {
            mode = GameObject.Find("GameMode").GetComponent<gameMode>();
        }
        else
        {
            // With no GameMode object in the scene, a new one is created and set to campaign, so
            // mode is never null when setArmyAndLaunchBattle branches on it.
            GameObject gm = new GameObject();
            gm.AddComponent<gameMode>();
            mode = gm.GetComponent<gameMode>();
            mode.gameModeVar = gameMode.EGameMode.campaign;
        }

        // Both anchors are read from the scene layout here. IEaddCardToArmy moves only
        // anchoredPosition, so these values stay valid as the rest state.
        bigMinAnchor = transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin;
        bigMaxAnchor = transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax;

        // previewCam must exist in the scene, because showInfo places every ship preview relative
        // to this camera.
        previewCam = GameObject.Find("previewCam");
    }

    /// <summary>
    /// Reads the point budget and player one's faction from GameSettings, then selects that
    /// faction. maxArmy must be set before the switch call, because the switch rebuilds the pool
    /// and updateLockedFilters divides maxArmy to choose the armyLimitation row.
    /// </summary>
    void Start()
    {
        // Lock overlays are set before the faction switch. Switches to a locked faction start the
        // purchase flow instead of changing the fleet.
        SetDLCSPrites();
        SkirmishCreation settings = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
        maxArmy = settings.ArmyPoints;

        // Fleet indices 0 to 5 map to the six switch methods. Any other value leaves shipCardList
        // empty and no card shown until a fleet is picked by hand.
        if (settings.P1Fleet == 0)
            switchImp();
        else if (settings.P1Fleet == 1)
            switchSM();
        else if (settings.P1Fleet == 2)
            switchTy();
        else if (settings.P1Fleet == 3)
            switchFT();
        else if (settings.P1Fleet == 4)
            switchNecron();
        else if (settings.P1Fleet == 5)
            switchChaos();

        updatePointValue();

        // In an online session without a room manager the player label is hidden. switchOthers
        // applies the same rule whenever the main controls are shown again.
        if (!PhotonNetwork.offlineMode && roomMaking.singleton == null)
            transform.Find("player").gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs every frame. It refreshes the lock overlays after a purchase and spins the preview,
    /// then, while canAct allows input, maps keys a, q and w and touch swipes to next card,
    /// previous card and add card.
    /// </summary>
    void Update()
    {
        // The flag is cleared here so the overlays refresh once per purchase, not every frame.
        if (StoreManager.singleton.justBought)
        {
            StoreManager.singleton.justBought = false;
            SetDLCSPrites();
        }

        if (shipPreview != null)
        {
            // 20 degrees per second around world up, scaled by deltaTime so the speed does not
            // depend on frame rate.
            shipPreview.transform.Rotate(Vector3.up, 20 * Time.deltaTime);
        }

        // The preview keeps spinning during a transition, but keys and swipes wait until the
        // coroutine sets canAct back.
        if (!canAct)
            return;
        
        #region keys
        // Each key returns at once, so at most one action fires per frame.
        if (Input.GetKeyDown("a"))
        {
            switchToNext();
            return;
        }

        if (Input.GetKeyDown("q"))
        {
            switchToPrevious();
            return;
        }

        if (Input.GetKeyDown("w"))
        {
            addCardToArmy();
            return;
        }
        #endregion

        // A finished press clears the start point, so a later hold without a new start cannot
        // trigger a swipe.
        if (InputManager.endClick())
            tempSwipe = Vector2.zero;

        // A press without a touch, such as a mouse click, stores zero. Zero fails the x range test
        // in updateTouchArmyUI, so mouse drags never count as swipes.
        if (InputManager.startClick())
            {
            if (Input.touchCount > 0)
                tempSwipe = Input.touches[0].position;
            else
                tempSwipe = Vector3.zero;
        }
        else if (InputManager.maintainClick())
        {
            // Only a single finger that actually moved this frame is tested. The vector runs from
            // the current position back to the start, so it points opposite to the finger's
            // motion.
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].deltaPosition != Vector2.zero)
                {
                    Vector3 tempDir = (tempSwipe - Input.touches[0].position);
                    float swipeDist = tempDir.magnitude;
                    updateTouchArmyUI(swipeDist, tempDir);
                }
            }
        }
    }

    private void SetDLCSPrites()
    {
        ftLocked.SetActive(!(StoreManager.singleton.IAP_Bought.Contains("bzh4po_99appl==")));
        ncLocked.SetActive(!(StoreManager.singleton.IAP_Bought.Contains("xgt78gh_57obl==")));
        chLocked.SetActive(!(StoreManager.singleton.IAP_Bought.Contains("cpm12fd_45ds==")));
    }

    /// <summary>
    /// The drag must start between 20 and 70 percent of screen width. A vertical drag of at least a
    /// tenth of screen height, within 30 degrees of vertical, changes card; a horizontal drag of at
    /// least a twentieth of screen width adds the card. On a 1920x1080 screen, a touch starting at
    /// x 600 that moves down 120 px gives a vector pointing up, and 120 is at least 108, so the
    /// next card shows.
    /// </summary>
    private void updateTouchArmyUI(float swipeDist, Vector2 swipeDir)
    {
        // The vector points down when the finger moves up, so an upward drag goes to the previous
        // card.
        if (tempSwipe.x > Screen.width * 0.2f && tempSwipe.x < Screen.width * 0.7f && swipeDist >= Screen.height / 10f && Vector2.Angle(swipeDir, Vector2.up * -1) < 30)
        {
            tempSwipe = Vector2.zero;
            switchToPrevious();
            return;
        }

        // The vector points up when the finger moves down, so a downward drag goes to the next
        // card.
        if (tempSwipe.x > Screen.width * 0.2f && tempSwipe.x < Screen.width * 0.7f && swipeDist >= Screen.height / 10f && Vector2.Angle(swipeDir, Vector2.up) < 30)
        {
            tempSwipe = Vector2.zero;
            switchToNext();
            return;
        }

        // The vector points left when the finger moves right, so a rightward drag adds the card.
        // The Count check stops it from acting when the filters leave nothing to add.
        if (tempSwipe.x > Screen.width * 0.2f && tempSwipe.x < Screen.width * 0.7f && shipCardList.Count > 0 && swipeDist >= Screen.width/20f && Vector2.Angle(swipeDir, Vector2.right * -1) < 30)
        {
            tempSwipe = Vector2.zero;
            addCardToArmy();
            return;
        }
    }

    /// <summary>
    /// A squadron card lists several prefabs, and the first one's profile stands in for the whole
    /// card on the display.
    /// </summary>
    public void showInfo()
    {
        profile = shipCard.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>();
        showInfo(shipCard.GetComponent<ShipCard>().cardID);
    }

    /// <summary>
    /// Rebuilds the card view. It clears the old content, spawns a preview, fills up to four weapon
    /// slots in a fixed order, then writes the stats. cardName is used only for the title; every
    /// other value comes from profile and shipCard.
    /// </summary>
    public void showInfo(string cardName)
    {
        hideInfo();
        #region 3D Preview
        // The preview goes 7 units in front of the camera for escorters and 10 for other
        // categories, 1.5 units up, tilted by the fixed Euler angles below.
        shipPreview = Instantiate(profile.shipPreview);
        shipPreview.transform.position = previewCam.transform.position + previewCam.transform.forward * (profile.ShipCategory == ShipProfile.shipCategory.escorter ? 7 : 10) + Vector3.up * 1.5f;
        shipPreview.transform.localEulerAngles = new Vector3(0, 90, -30);
        #endregion

        #region weapons display
        // Slot numbers start at 1 and climb with each weapon placed. displayOneWeapon ignores
        // numbers above 4, so a ship with more than four weapons shows only the first four in this
        // order.
        int indexWeap = 1;
        foreach (GameObject gw in profile.frontWeapons)
        {
            displayOneWeapon(gw, indexWeap, 0);
            indexWeap++;
        }

        // Most ships list front, dorsal, then starboard weapons. A hiveship with more than one
        // front weapon shows starboard before dorsal, so a hiveship with 2 front, 1 dorsal and 3
        // starboard weapons fills slots 1 and 2 with front weapons, slot 3 with starboard and slot
        // 4 with dorsal.
        if (profile.ShipClass != ShipProfile.shipClass.HIVESHIP || profile.frontWeapons.Count == 1)
        {
            foreach (GameObject gw in profile.dorsalWeapons)
            {
                displayOneWeapon(gw, indexWeap, 1);
                indexWeap++;
            }
        }

        // For a hiveship only the first starboard weapon is drawn, and the weap3number badge shows
        // the total, such as "x3".
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.starboardWeapons.Count > 0)
        {
            displayOneWeapon(profile.starboardWeapons[0], indexWeap, 2);
            transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(true);
            transform.Find("BaseCard").Find("weap3number").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + profile.starboardWeapons.Count;
            indexWeap++;
        }
        else
        {
            // The badge is hidden for every other layout, so it never stays visible from a
            // previous card.
            transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);
            foreach (GameObject gw in profile.starboardWeapons)
            {
                displayOneWeapon(gw, indexWeap, 2);
                indexWeap++;
            }
        }

        // The hiveship case skipped at the top: dorsal weapons come after the starboard slot.
        if (profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.frontWeapons.Count > 1)
        {
            foreach (GameObject gw in profile.dorsalWeapons)
            {
                displayOneWeapon(gw, indexWeap, 1);
                indexWeap++;
            }
        }
        #endregion

        #region base card display
        // The text colour compares the card's cost with the points left. With maxArmy 1000,
        // currentArmy 850 and a card of 200, 200 > 150 gives orange.
        transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = shipCard.GetComponent<ShipCard>().pointValue.ToString() + "\npoints";
        Color tempColor = shipCard.GetComponent<ShipCard>().pointValue > (maxArmy - currentArmy) ? orangeColor : blueColor;
        transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().color = tempColor;
        transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = "+++" + cardName + "+++";
        // The class line joins the ShipClass enum name with a localized category taken from I2
        // Localization under the classes/ key prefix.
        transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.ShipClass + " " + I2.Loc.ScriptLocalization.Get("classes/" + profile.prettyCategory);
        // The squad count badge appears only for cards that link more than one prefab; its text is
        // always written, even while it is hidden.
        transform.Find("BaseCard").Find("numberSquad").gameObject.SetActive(shipCard.GetComponent<ShipCard>().prefabLinks.Count > 1);
        transform.Find("BaseCard").Find("numberSquad").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + shipCard.GetComponent<ShipCard>().prefabLinks.Count;
        transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.HullPoints.ToString();
        transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = getLdValue().ToString();
        transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        // Speed is shown multiplied by 10; ToTurn below and weapon range in displayOneWeapon use
        // the same scale.
        transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = (profile.BaseSpeed * 10).ToString();
        transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.MaxRotation.ToString();
        transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.Shield.ToString();
        transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        // Armor shows one value when front and other armor match, and "front/other" when they
        // differ.
        transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.frontArmor == profile.armor ? profile.armor.ToString() : profile.frontArmor.ToString() + "/" + profile.armor.ToString(); ;
        transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = profile.BaseTurret.ToString();
        transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = (profile.ToTurn * 10).ToString();
        #endregion
    }

    /// <summary>
    /// Leadership comes from faction and category alone. Space marines get 10 for a battleship, 9
    /// for a cruiser, 8 otherwise. Tyranids get 9 for a battleship, 7 otherwise. Every other
    /// faction gets 8 for a cruiser and 7 otherwise, and for a battleship 10 when ShipClass holds
    /// the enum's default value and 9 for any other class.
    /// </summary>
    private int getLdValue()
    {
        if (profile.faction == ArmyList.faction.spaceMarines)
        {
            return profile.ShipCategory == ShipProfile.shipCategory.battleship ? 10 : (profile.ShipCategory == ShipProfile.shipCategory.cruiser ? 9 : 8);
        }
        else if (profile.faction == ArmyList.faction.tyranids)
        {
            return profile.ShipCategory == ShipProfile.shipCategory.battleship ? 9 : 7;
        }
        else
        {
            return profile.ShipCategory == ShipProfile.shipCategory.battleship ? (profile.ShipClass == default(ShipProfile.shipClass) ? 10 : 9) : (profile.ShipCategory == ShipProfile.shipCategory.cruiser ? 8 : 7);
        }
    }

    /// <summary>
    /// Fills weapon slot weapID (1 to 4) and makes it visible. slot is 0 for front, 1 for dorsal, 2
    /// for starboard, and picks the slot icon. Ordnance and torpedo weapons show launch icons in
    /// place of an arc and a range.
    /// </summary>
    private void displayOneWeapon(GameObject weapon, int weapID, int slot)
    {
        if (weapID > 4)
            return;

        ShipWeapon weap = weapon.GetComponent<ShipWeapon>();
        string weapLocation = "Weapon" + weapID;
        transform.Find("BaseCard").Find(weapLocation).Find("Force").Find("Text").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = weap.force.ToString();
        transform.Find("BaseCard").Find(weapLocation).Find("Icon").gameObject.GetComponent<Image>().sprite = getWeaponSprite(weap.type);
        transform.Find("BaseCard").Find(weapLocation).Find("Type").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = getWeaponType(weap.type);
        if (weap.type == ShipWeapon.weaponType.ordnance || weap.type == ShipWeapon.weaponType.torpedoe)
        {
            transform.Find("BaseCard").Find(weapLocation).Find("Arc").gameObject.SetActive(false);
            transform.Find("BaseCard").Find(weapLocation).Find("NoArc").gameObject.SetActive(true);
            transform.Find("BaseCard").Find(weapLocation).Find("Range").gameObject.SetActive(false);
            transform.Find("BaseCard").Find(weapLocation).Find("OrdTypes").gameObject.SetActive(true);

            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old icon is removed. The icons added just below are not in the
            // loop, because it finishes first.
            for (int i =0; i < transform.Find("BaseCard").Find(weapLocation).Find("OrdTypes").childCount;i++)
            {
                Destroy(transform.Find("BaseCard").Find(weapLocation).Find("OrdTypes").GetChild(i).gameObject);
            }

            foreach(string id in weap.ordnances)
            {
                GameObject temp = Instantiate(prefabOrdnanceIcon);
                temp.GetComponent<Image>().sprite = getOrdSpriteById(id);
                // Passing false keeps the prefab's local layout inside the container instead of
                // its world position.
                temp.transform.SetParent(transform.Find("BaseCard").Find(weapLocation).Find("OrdTypes"), false);
            }
        }
        else
        {
            transform.Find("BaseCard").Find(weapLocation).Find("NoArc").gameObject.SetActive(false);
            transform.Find("BaseCard").Find(weapLocation).Find("Arc").gameObject.SetActive(true);
            transform.Find("BaseCard").Find(weapLocation).Find("Arc").gameObject.GetComponent<Image>().sprite = getArcSprite(weap);
            transform.Find("BaseCard").Find(weapLocation).Find("OrdTypes").gameObject.SetActive(false);
            transform.Find("BaseCard").Find(weapLocation).Find("Range").gameObject.SetActive(true);
            // Nova, claws and tentacle weapons show the word "special" where other weapons show
            // their range times 10.
            transform.Find("BaseCard").Find(weapLocation).Find("Range").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = (weap.type == ShipWeapon.weaponType.nova || weap.type == ShipWeapon.weaponType.claws || weap.type == ShipWeapon.weaponType.tentacle) ? "special" : (weap.range*10).ToString();
        }

        transform.Find("BaseCard").Find(weapLocation).Find("Slot").gameObject.GetComponent<Image>().sprite = getSlotSprite(slot);
        transform.Find("BaseCard").Find(weapLocation).gameObject.SetActive(true);
    }

    /// <summary>
    /// Port, starboard and both-sides arcs share sprite 2. Any arc not listed falls back to the
    /// front sprite.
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
            default:
                return spritesArcOfFire[0];
        }
    }

    /// <summary>
    /// Returns the localized weapon name. Lances and the default case switch to a different key for
    /// tyranid ships, so profile must belong to the card being drawn.
    /// </summary>
    private string getWeaponType(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                return profile.faction == ArmyList.faction.tyranids ? I2.Loc.ScriptLocalization.Get("helpText/bioplasma") : I2.Loc.ScriptLocalization.Get("helpText/lance");
            case ShipWeapon.weaponType.bombardment:
                return I2.Loc.ScriptLocalization.Get("helpText/bombardment");
            case ShipWeapon.weaponType.nova:
                return I2.Loc.ScriptLocalization.Get("helpText/nova");
            case ShipWeapon.weaponType.torpedoe:
                return I2.Loc.ScriptLocalization.Get("helpText/torpedoe");
            case ShipWeapon.weaponType.ordnance:
                return I2.Loc.ScriptLocalization.Get("helpText/craft");
            case ShipWeapon.weaponType.claws:
                return I2.Loc.ScriptLocalization.Get("helpText/claws");
            case ShipWeapon.weaponType.tentacle:
                return I2.Loc.ScriptLocalization.Get("helpText/tentacles");
            case ShipWeapon.weaponType.sepulchre:
                return I2.Loc.ScriptLocalization.Get("helpText/sepulchre");
            case ShipWeapon.weaponType.lightningarc:
                return I2.Loc.ScriptLocalization.Get("helpText/lightningarc");
            case ShipWeapon.weaponType.starpulse:
                return I2.Loc.ScriptLocalization.Get("helpText/starpulse");
            case ShipWeapon.weaponType.gauss:
                return I2.Loc.ScriptLocalization.Get("helpText/gauss");
            case ShipWeapon.weaponType.portal:
                return I2.Loc.ScriptLocalization.Get("helpText/portal");
            case ShipWeapon.weaponType.armageddon:
                return I2.Loc.ScriptLocalization.Get("helpText/armageddon");
            default:
                return profile.faction == ArmyList.faction.tyranids ? I2.Loc.ScriptLocalization.Get("helpText/pyroacid") : I2.Loc.ScriptLocalization.Get("helpText/battery");
        }
    }

    /// <summary>
    /// Prefix tests run first, so any ID beginning with "torpedoe" or "boarding" gets its icon
    /// before the exact names are checked. Shark, CH_Dreadclaw and Harridan share sprite 2, and
    /// every unmatched ID gets sprite 0.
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
        else if (ordnanceName == "Starhawk" || ordnanceName == "CH_Doomfire")
        {
            return spritesOrdnance[1];
        }
        else if (ordnanceName == "Shark" || ordnanceName == "CH_Dreadclaw")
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

        return spritesOrdnance[0];
    }

    /// <summary>
    /// Values other than 0 and 1 all map to the third slot sprite.
    /// </summary>
    private Sprite getSlotSprite(int slot)
    {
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
    /// Same case layout as getWeaponType. Tyranid ships use sprite 8 instead of 1 for lances and
    /// sprite 9 instead of 0 for the default case.
    /// </summary>
    private Sprite getWeaponSprite(ShipWeapon.weaponType weap)
    {
        switch (weap)
        {
            case ShipWeapon.weaponType.lance:
                return profile.faction == ArmyList.faction.tyranids ? spritesWeap[8] : spritesWeap[1];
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
            case ShipWeapon.weaponType.armageddon:
                return spritesWeap[15];
            default:
                return profile.faction == ArmyList.faction.tyranids ? spritesWeap[9] : spritesWeap[0];
        }
    }

    /// <summary>
    /// Blanks every text and hides all four weapon slots, so displayOneWeapon turns back on only
    /// the slots the next ship uses. It resets text but not colours or sprites; showInfo sets those
    /// again.
    /// </summary>
    private void hideInfo()
    {
        transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = string.Empty;
        transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = string.Empty;
        transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("numberSquad").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        transform.Find("BaseCard").Find("Weapon1").gameObject.SetActive(false);
        transform.Find("BaseCard").Find("Weapon2").gameObject.SetActive(false);
        transform.Find("BaseCard").Find("Weapon3").gameObject.SetActive(false);
        transform.Find("BaseCard").Find("Weapon4").gameObject.SetActive(false);
        transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);

        // Destroying the old preview here keeps showInfo from leaving a spinning model behind each
        // time the card changes.
        if (shipPreview != null)
        {
            Destroy(shipPreview);
        }
    }

    public void switchToNext()
    {
        switchToNextShip();
    }

    public void switchToPrevious()
    {
        switchToPreviousShip();
    }
    
    /// <summary>
    /// Moves one step forward and wraps from the last card to the first. If shipCard is not in the
    /// pool, IndexOf returns -1, so the step lands on index 0.
    /// </summary>
    private void switchToNextShip()
    {
        int index = shipCardList.IndexOf(shipCard);

        if (index == shipCardList.Count-1)
            index = 0;
        else
            index++;

        shipCard = shipCardList[index];
        // The old content is cleared at once, and the coroutine draws the new card a frame later.
        hideInfo();
        StartCoroutine(changeCardToNext());
    }

    /// <summary>
    /// Blocks input, waits one frame, puts BaseCard's anchors back to their scene values, draws the
    /// card, then allows input again.
    /// </summary>
    IEnumerator changeCardToNext()
    {
        canAct = false;
        yield return null;
        
        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;                     

        showInfo();

        canAct = true;
    }

    /// <summary>
    /// Moves one step back and wraps from the first card to the last.
    /// </summary>
    private void switchToPreviousShip()
    {
        int index = shipCardList.IndexOf(shipCard);

        if (index == 0)
            index = shipCardList.Count-1;
        else
            index--;

        shipCard = shipCardList[index];
        hideInfo();
        StartCoroutine(changeCardToPrevious());
    }

    IEnumerator changeCardToPrevious()
    {
        canAct = false;
        yield return null;

        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMin = bigMinAnchor;
        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchorMax = bigMaxAnchor;

        showInfo();

        canAct = true;
    }

    public void setCardListAccordingToFilters()
    {
        setShipCardListAccordingToFilters();
    }

    /// <summary>
    /// Clears the selection and recap. In the room scene control goes back to roomMaking; anywhere
    /// else "menu" is set as the next level and the loading scene is opened.
    /// </summary>
    public void closeArmyBuilder()
    {
        startIndexSelectedCard = 0;
        hideArmyRecap();
        selectedCards.Clear();

        if (SceneManager.GetActiveScene().name == "room")
        {
            roomMaking.singleton.switchArmy(false);
        }
        else
        {
            nextLevelName.levelName = "menu";
            SceneManager.LoadScene("loading");
        }
    }

    /// <summary>
    /// Rebuild order matters. updateLockedFilters runs first because it sets locked and may switch
    /// off toggles that the removal steps below read.
    /// </summary>
    private void setShipCardListAccordingToFilters()
    {
        shipCardList.Clear();
        updateLockedFilters();

        if (armyChosen == 1)
            shipCardList.AddRange(GameObject.Find("impCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 2)
            shipCardList.AddRange(GameObject.Find("smCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 3)
            shipCardList.AddRange(GameObject.Find("tyCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 4)
            shipCardList.AddRange(GameObject.Find("ftCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 5)
            shipCardList.AddRange(GameObject.Find("necronCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 6)
            shipCardList.AddRange(GameObject.Find("chaosCards").GetComponent<MapPlayer>().shipCards);
        
        // True when any category toggle is on; with none on, toggles remove nothing.
        bool filtering = filters[1] || filters[2] || filters[3] || filters[4] || filters[5];

        // && binds tighter than ||, so a category is removed when filtering is on and its own
        // toggle is off, or when it is locked. With only the cruiser toggle on, escorts are
        // removed and cruisers kept; with the escort cap reached, escorts are removed even with
        // every toggle off.
        if (filtering && !filters[1] || locked[0])
        {
            shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.escort);
        }

        if (filtering && !filters[2] || locked[1])
        {
            shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.lightCruiser);
        }

        if (filtering && !filters[3] || locked[2])
        {
            shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.cruiser);
        }

        // Heavy and grand cruisers share one toggle and one cap, matching the way
        // updateLockedFilters counts them.
        if (filtering && !filters[4] || locked[3])
        {
            shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.heavyCruiser || card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.grandCruiser);
        }

        if (filtering && !filters[5] || locked[4])
        {
            shipCardList.RemoveAll(card => card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.battleship);
        }
        
        // The card on display is kept if it survived the filters, otherwise the first remaining
        // card is shown.
        if (shipCardList.Count > 0)
        {
            transform.Find("BaseCard").gameObject.SetActive(true);

            if (!shipCardList.Contains(shipCard))
                shipCard = shipCardList[0];

            showInfo();
        }
        else if (shipCardList.Count == 0)
        {
            // An empty pool blanks and hides the card panel, which the swipe-to-add check then
            // treats as nothing to add.
            hideInfo();
            transform.Find("BaseCard").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the escort toggle, swaps its colours (white background and black text when on), and
    /// rebuilds the pool. A locked category's button is set non-interactable, so a click can only
    /// reach unlocked toggles.
    /// </summary>
    public void filterEscort()
    {
        filters[1] = !filters[1];
        transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = filters[1] ? Color.white : Color.black;
        transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[1] ? Color.black : Color.white;

        setCardListAccordingToFilters();
    }

    public void filterLightCruiser()
    {
        filters[2] = !filters[2];
        transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[2] ? Color.white : Color.black;
        transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[2] ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }

    public void filterCruiser()
    {
        filters[3] = !filters[3];
        transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[3] ? Color.white : Color.black;
        transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[3] ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }

    public void filterHeavyCruiser()
    {
        filters[4] = !filters[4];
        transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[4] ? Color.white : Color.black;
        transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[4] ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }

    public void filterBattleship()
    {
        filters[5] = !filters[5];
        transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = filters[5] ? Color.white : Color.black;
        transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[5] ? Color.black : Color.white;
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// Counts the selection per category and compares it with the caps row for the current faction
    /// and budget. At or over a cap the category is locked, its toggle is cleared, and its button
    /// is greyed and disabled; under the cap the button is restored to match its toggle.
    /// </summary>
    public void updateLockedFilters()
    {
        #region lock selection
        // Row index is maxArmy / 500 - 1 by integer division, so 1000 points gives row 1 and 1499
        // points gives row 1 as well.
        int[] lockLimit = armyLimitation[armyChosen][(maxArmy / 500) - 1];
        lockSelection = new int[] { 0, 0, 0, 0, 0 };
        foreach (GameObject card in selectedCards)
        {
            // The null check skips entries left empty.
            if (card && card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.escort)
                lockSelection[0]++;
            else if (card && card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.lightCruiser)
                lockSelection[1]++;
            else if (card && card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.cruiser)
                lockSelection[2]++;
            else if (card && (card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.heavyCruiser || card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.grandCruiser))
                lockSelection[3]++;
            else if (card && card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory == ShipProfile.EprettyCategory.battleship)
                lockSelection[4]++;
        }

        // Reaching the cap also sets the toggle to false, so a category the player had selected
        // cannot stay active once it is full.
        if (lockSelection[0] >= lockLimit[0])
        {
            locked[0] = true;
            filters[1] = false;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[0] = false;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Image>().color = filters[1] ? Color.white : Color.black;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[1] ? Color.black : Color.white;
            transform.Find("Filters").Find("filter_frigates").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }

        if (lockSelection[1] >= lockLimit[1])
        {
            locked[1] = true;
            filters[2] = false;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[1] = false;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[2] ? Color.white : Color.black;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[2] ? Color.black : Color.white;
            transform.Find("Filters").Find("filter_light_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }

        if (lockSelection[2] >= lockLimit[2])
        {
            locked[2] = true;
            filters[3] = false;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            locked[2] = false;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[3] ? Color.white : Color.black;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[3] ? Color.black : Color.white;
            transform.Find("Filters").Find("filter_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
        }

        if (lockSelection[3] >= lockLimit[3])
        {
            locked[3] = true;
            filters[4] = false;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
            // The remaining-count badge appears only when the cap is neither 666 nor 0. With a cap
            // of 2, one selected heavy cruiser shows a blue "x1"; a second locks the category and
            // shows an orange "x0".
            if (lockLimit[3] != 666 && lockLimit[3] != 0)
            {
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(true);
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + (lockLimit[3] - lockSelection[3]);
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = orangeColor;
            }
            else
            {
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(false);
            }
        }
        else
        {
            locked[3] = false;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Image>().color = filters[4] ? Color.white : Color.black;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[4] ? Color.black : Color.white;
            transform.Find("Filters").Find("filter_heavy_cruiser").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
            if (lockLimit[3] != 666 && lockLimit[3] != 0)
            {
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(true);
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + (lockLimit[3] - lockSelection[3]);
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = blueColor;
            }
            else
            {
                transform.Find("Filters").Find("filter_heavy_cruiser").Find("count").gameObject.SetActive(false);
            }
        }

        // Same rules as the heavy cruiser block, applied to battleships.
        if (lockSelection[4] >= lockLimit[4])
        {
            locked[4] = true;
            filters[5] = false;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = Color.black;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = Color.grey;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Button>().interactable = false;
            if (lockLimit[4] != 666 && lockLimit[4] != 0)
            {
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(true);
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + (lockLimit[4] - lockSelection[4]);
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = orangeColor;
            }
            else
            {
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(false);
            }
        }
        else
        {
            locked[4] = false;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Image>().color = filters[5] ? Color.white : Color.black;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").Find("Text").gameObject.GetComponent<Text>().color = filters[5] ? Color.black : Color.white;
            transform.Find("Filters").Find("filter_battleship").Find("IMP").gameObject.GetComponent<Button>().interactable = true;
            if (lockLimit[4] != 666 && lockLimit[4] != 0)
            {
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(true);
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "x" + (lockLimit[4] - lockSelection[4]);
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = blueColor;
            }
            else
            {
                transform.Find("Filters").Find("filter_battleship").Find("count").gameObject.SetActive(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Opens the faction picker and hides the main controls so they cannot be used behind it.
    /// </summary>
    public void showArmyChoice()
    {
        transform.Find("fleetChoice").gameObject.SetActive(true);
        switchOthers(false);
    }

    public void hideArmyChoice()
    {
        transform.Find("fleetChoice").gameObject.SetActive(false);
        switchOthers(true);
    }

    /// <summary>
    /// Resets the selection and the points used before setting armyChosen. armyChosen must be
    /// assigned before the rebuild, because it chooses both the card pool and the caps row.
    /// </summary>
    public void switchImp()
    {
        transform.Find("fleetChoice").gameObject.SetActive(false);
        switchOthers(true);
        transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[0];
        selectedCards.Clear();
        currentArmy = 0;
        updatePointValue();
        armyChosen = 1;
        setCardListAccordingToFilters();
    }

    public void switchSM()
    {
        transform.Find("fleetChoice").gameObject.SetActive(false);
        switchOthers(true);
        transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[1];
        selectedCards.Clear();
        currentArmy = 0;
        updatePointValue();
        armyChosen = 2;
        setCardListAccordingToFilters();
    }

    public void switchTy()
    {
        transform.Find("fleetChoice").gameObject.SetActive(false);
        switchOthers(true);
        transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[2];
        selectedCards.Clear();
        currentArmy = 0;
        updatePointValue();
        armyChosen = 3;
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// If the content is not owned, the store purchase flow starts and the current fleet stays as
    /// it is. Update refreshes the lock overlays once the store reports a purchase.
    /// </summary>
    public void switchNecron()
    {
        if (!(StoreManager.singleton.IAP_Bought.Contains("xgt78gh_57obl==")))
        {
            StoreManager.singleton.OnPurchaseClicked("xgt78gh_57obl==");
        }
        else
        {
            transform.Find("fleetChoice").gameObject.SetActive(false);
            switchOthers(true);
            transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[4];
            selectedCards.Clear();
            currentArmy = 0;
            updatePointValue();
            armyChosen = 5;
            setCardListAccordingToFilters();
        }
    }

    public void switchChaos()
    {
        if (!(StoreManager.singleton.IAP_Bought.Contains("cpm12fd_45ds==")))
        {
            StoreManager.singleton.OnPurchaseClicked("cpm12fd_45ds==");
        }
        else
        {
            transform.Find("fleetChoice").gameObject.SetActive(false);
            switchOthers(true);
            transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[5];
            selectedCards.Clear();
            currentArmy = 0;
            updatePointValue();
            armyChosen = 6;
            setCardListAccordingToFilters();
        }
    }

    public void switchFT()
    {
        if (!(StoreManager.singleton.IAP_Bought.Contains("bzh4po_99appl==")))
        {
            StoreManager.singleton.OnPurchaseClicked("bzh4po_99appl==");
        }
        else
        {
            transform.Find("fleetChoice").gameObject.SetActive(false);
            switchOthers(true);
            transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[3];
            selectedCards.Clear();
            currentArmy = 0;
            updatePointValue();
            armyChosen = 4;
            setCardListAccordingToFilters();
        }
    }

    /// <summary>
    /// Shows or hides the main controls together. Outside a room the player label follows display
    /// only offline and stays hidden online; in a room the 500, 1000 and 1500 budget buttons follow
    /// display instead.
    /// </summary>
    private void switchOthers(bool display)
    {
        transform.Find("BaseCard").gameObject.SetActive(display);
        transform.Find("Filters").gameObject.SetActive(display);
        transform.Find("Total").gameObject.SetActive(display);
        transform.Find("Return").gameObject.SetActive(display);

        if (roomMaking.singleton == null)
            transform.Find("player").gameObject.SetActive(PhotonNetwork.offlineMode ? display : false);
        else
        {
            transform.Find("500").gameObject.SetActive(display);
            transform.Find("1000").gameObject.SetActive(display);
            transform.Find("1500").gameObject.SetActive(display);
        }

        transform.Find("changeFleet").gameObject.SetActive(display);
        transform.Find("next").gameObject.SetActive(display);
        transform.Find("previous").gameObject.SetActive(display);
        transform.Find("save").gameObject.SetActive(display);
        transform.Find("load").gameObject.SetActive(display);
    }

    /// <summary>
    /// Ignored when there is no card or a transition is running; the budget check happens inside
    /// the coroutine.
    /// </summary>
    public void addCardToArmy()
    {
        if (shipCard == null || !canAct)
        {
            return;
        }

        StartCoroutine(IEaddCardToArmy());
    }

    /// <summary>
    /// A card costing more than the points left is refused before input is blocked, so nothing
    /// moves. Otherwise the card slides right and then snaps back, the points are added, and the
    /// pool is rebuilt so caps take effect.
    /// </summary>
    IEnumerator IEaddCardToArmy()
    {
        GameObject card = shipCard;
        if (card.GetComponent<ShipCard>().pointValue > maxArmy - currentArmy)
            yield break;
        canAct = false;

        // The card joins the selection before the animation, and its points are added after it.
        // canAct stays false for that time, so no second add can start.
        selectedCards.Add(card);

        float targetWidth = 0;
        // Each frame moves the card by deltaTime times twice the rate. The loop ends after 0.4 of
        // screen width, which takes about half a second whatever the screen size.
        float rate = Screen.width * 0.4f;
        while (targetWidth < rate)
        {
            targetWidth += Time.deltaTime * rate * 2;
            transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(Time.deltaTime * rate * 2, 0);
            yield return null;
        }
        
        // anchoredPosition goes back to zero, so the next card appears at its rest position.
        transform.Find("BaseCard").gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        currentArmy += card.GetComponent<ShipCard>().pointValue;
        updatePointValue();

        // The rebuild runs after currentArmy is updated, so the next card's cost colour uses the
        // new total.
        setCardListAccordingToFilters();

        canAct = true;
    }

    /// <summary>
    /// Writes the same "used / max" text to both the main total and the recap header.
    /// </summary>
    public void updatePointValue()
    {
        transform.Find("Total").Find("Value").gameObject.GetComponent<Text>().text = currentArmy.ToString() + " / " + maxArmy.ToString();
        transform.Find("RECAP").Find("points2").gameObject.GetComponent<Text>().text = currentArmy.ToString() + " / " + maxArmy.ToString();
    }

    /// <summary>
    /// Removes one occurrence of the card, rebuilds the pool so caps can unlock, subtracts the
    /// card's points, and reopens the recap from the top.
    /// </summary>
    public void removeArmyLine(GameObject card)
    {
        selectedCards.Remove(card);
        setCardListAccordingToFilters();

        startIndexSelectedCard = 0;

        currentArmy -= card.GetComponent<ShipCard>().pointValue;
        updatePointValue();

        showArmyRecap(true);
    }

    /// <summary>
    /// Shows up to four selected cards starting at the scroll offset, with UP and DOWN arrows when
    /// more lie above or below. With six cards and offset 2, rows show cards 2 to 5, UP is on, and
    /// DOWN is off because 6 is not greater than 6.
    /// </summary>
    public void showArmyRecap(bool init)
    {
        switchOthers(false);

        if (init)
            startIndexSelectedCard = 0;

        transform.Find("RECAP").gameObject.SetActive(true);

        if (selectedCards.Count > 0)
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject.SetActive(true);
            showOneArmyLine(transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject, selectedCards[startIndexSelectedCard]);
        }
        else
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine1").gameObject.SetActive(false);
        }

        if (selectedCards.Count > 1)
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject.SetActive(true);
            showOneArmyLine(transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject, selectedCards[startIndexSelectedCard+1]);
        }
        else
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine2").gameObject.SetActive(false);
        }

        if (selectedCards.Count > 2)
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject.SetActive(true);
            showOneArmyLine(transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject, selectedCards[startIndexSelectedCard+2]);
        }
        else
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine3").gameObject.SetActive(false);
        }

        if (selectedCards.Count > 3)
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject.SetActive(true);
            showOneArmyLine(transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject, selectedCards[startIndexSelectedCard + 3]);
        }
        else
        {
            transform.Find("RECAP").Find("Panel").Find("armyLine4").gameObject.SetActive(false);
        }

        if (startIndexSelectedCard > 0)
        {
            transform.Find("RECAP").Find("UP").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("RECAP").Find("UP").gameObject.SetActive(false);
        }

        if (selectedCards.Count > startIndexSelectedCard + 4)
        {
            transform.Find("RECAP").Find("DOWN").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("RECAP").Find("DOWN").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The largest offset is Count - 4, so the last page always fills all four rows.
    /// </summary>
    public void startIndexRecapDOWN()
    {
        if (startIndexSelectedCard < selectedCards.Count - 4)
        {
            startIndexSelectedCard++;
            showArmyRecap(false);
        }
    }

    public void startIndexRecapUP()
    {      
        if (startIndexSelectedCard > 0)
        {
            startIndexSelectedCard--;
            showArmyRecap(false);
        }
    }

    /// <summary>
    /// The row's armyLine component keeps the card it displays, and the class text is localized
    /// from the first prefab's category.
    /// </summary>
    private void showOneArmyLine(GameObject armyLine, GameObject card)
    {
        armyLine.GetComponent<armyLine>().card = card;
        armyLine.transform.Find("Image").Find("Image").gameObject.SetActive(false);
        armyLine.transform.Find("Image").Find("Text").gameObject.SetActive(false);
        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().cardID;
        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<Text>().color = Color.white;
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().pointValue.ToString();
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<Text>().color = Color.white;
        armyLine.transform.Find("Image").Find("Class").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("classes/" + card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory);
        armyLine.transform.Find("Image").Find("Class").gameObject.GetComponent<Text>().color = Color.white;
    }

    /// <summary>
    /// Closes the recap, shows the main controls again and rebuilds the pool, so removals made in
    /// the recap show up in the filters.
    /// </summary>
    public void hideArmyRecap()
    {
        transform.Find("RECAP").gameObject.SetActive(false);        
        switchOthers(true);
        setCardListAccordingToFilters();
    }

    /// <summary>
    /// Empties the army and refills it from the given cards. A single-prefab card adds one ship. A
    /// multi-prefab card adds every ship and records their indices as one squadron. Cards [A with 1
    /// ship, B with 3 ships] give four prefab names and squadron 0 = [1, 2, 3]. pointValue is taken
    /// from currentArmy, not summed from the list.
    /// </summary>
    public void setArmy(ArmyList army, List<GameObject> selectedCardsList)
    {
        army.clearArmy();
        army.pointValue = currentArmy;

        int numberOfShips = 0;
        int squadCount = 0;

        foreach (GameObject card in selectedCardsList)
        {
            ShipCard sh = card.GetComponent<ShipCard>();

            if (sh.prefabLinks.Count == 1)
            {
                army.shipPrefabs.Add(sh.prefabLinks[0].name);
                army.shipNames.Add(sh.shipNames[0]);
                army.numberOfShips++;
                numberOfShips++;
            }
            else
            {
                // Squadrons are keyed 0, 1, 2 in card order, and each value holds indices into
                // shipPrefabs, counted by numberOfShips across all cards.
                army.squadrons.Add(squadCount, new List<int>());
                army.squadrons[squadCount].Clear();
                for (int i = 0; i < sh.prefabLinks.Count; i++)
                {
                    army.shipPrefabs.Add(sh.prefabLinks[i].name);
                    army.shipNames.Add(sh.shipNames[i]);
                    army.squadrons[squadCount].Add(numberOfShips);
                    army.numberOfShips++;
                    numberOfShips++;
                }
                squadCount++;
            }
        }
    }

    /// <summary>
    /// Chooses the AI faction's card pool from P2Fleet, shuffles it, sorts it with CardsComparer,
    /// and splits the affordable cards into battleship, cruiser and escorter lists. It then hands
    /// them to the duel or the larger builder depending on the budget.
    /// </summary>
    private void createAIArmy()
    {
        GameObject listOfShips = null;
        SkirmishCreation skirmishCreator = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
        if (skirmishCreator.P2Fleet == 0)
        { listOfShips = GameObject.Find("impCards"); }
        else if (skirmishCreator.P2Fleet == 1)
        { listOfShips = GameObject.Find("smCards"); }
        else if (skirmishCreator.P2Fleet == 2)
        { listOfShips = GameObject.Find("tyCards"); }
        else if (skirmishCreator.P2Fleet == 3)
        { listOfShips = GameObject.Find("ftCards"); }
        else if (skirmishCreator.P2Fleet == 4)
        { listOfShips = GameObject.Find("necronCards"); }
        else if (skirmishCreator.P2Fleet == 5)
        { listOfShips = GameObject.Find("chaosCards"); }

        bool isDuelMode = false;
        // Budgets of 500 or less count as duels; only duels use the cruiserProbabilities table.
        if (skirmishCreator.ArmyPoints <= 500)
        {
            isDuelMode = true;
        }

        List<GameObject> cardList = new List<GameObject>();
        List<GameObject> escortCards = new List<GameObject>();
        List<GameObject> cruiserCards = new List<GameObject>();
        List<GameObject> battleshipCards = new List<GameObject>();
        cardList.AddRange(listOfShips.GetComponent<MapPlayer>().shipCards);

        // Picks cards at random into a new list. The sort that follows then decides the final
        // order, and cards the comparer treats as equal can land in a different order from one run
        // to the next.
        List<GameObject> shuffleCards = new List<GameObject>();
        while (cardList.Count > 0)
        {
            int pickIndex = UnityEngine.Random.Range(0, cardList.Count);
            shuffleCards.Add(cardList[pickIndex]);
            cardList.Remove(cardList[pickIndex]);
        }
        cardList = shuffleCards;

        cardList.Sort(new CardsComparer());

        foreach (GameObject card in cardList)
        {
            ShipCard sh = card.GetComponent<ShipCard>();
            // Outside duels each card must leave 100 points spare. At 1000 points a 950-point card
            // is skipped and a 900-point card kept. Cards are bucketed by ShipCategory, not by the
            // prettyCategory the player's filters use.
            if (sh.pointValue + (isDuelMode ? 0 : 100) <= skirmishCreator.ArmyPoints)
            {
                if (sh.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship)
                {
                    battleshipCards.Add(card);
                }
                if (sh.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                {
                    cruiserCards.Add(card);
                }
                if (sh.prefabLinks[0].GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                {
                    escortCards.Add(card);
                }
            }
        }

        if (isDuelMode)
        {
            createAIArmyForDuals(cruiserCards, escortCards);
        }
        else
        {
            createAIArmyForSecondaryMissions(battleshipCards, cruiserCards, escortCards);
        }
    }

    /// <summary>
    /// Returns the index of the first card whose speciality matches, or 0 when none does. The list
    /// must not be empty.
    /// </summary>
    private int getShipOfType(List<GameObject> ships, ShipWeapon.weaponType weaponType)
    {
        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i].GetComponent<ShipCard>().speciality == weaponType)
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Builds the AI fleet around battleships. Each battleship chosen brings one cruiser and up to
    /// 12 escort ships, and raises the cruiser and escort targets used in the later top-up passes.
    /// A cruiser top-up and a final escort pass then spend what is left of the budget.
    /// </summary>
    private void createAIArmyForSecondaryMissions(List<GameObject> battleshipCards, List<GameObject> cruiserCards, List<GameObject> escortCards)
    {
        SkirmishCreation skirmishCreator = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
        int pointsAvailable = skirmishCreator.ArmyPoints;

        int battleshipsNumber = 0;

        if (skirmishCreator.P2Fleet == 2)
        {
            // Fleet index 2 ignores the caps table and takes two battleships at 900 points or
            // more, otherwise one.
            battleshipsNumber = skirmishCreator.ArmyPoints >= 900 ? 2 : 1;
        }
        else
        {
            // Other fleets read the battleship column of the caps row for faction P2Fleet + 1.
            // Fleet 0 at 1500 points reads row 2, whose battleship cap is 1.
            battleshipsNumber = armyLimitation[skirmishCreator.P2Fleet + 1][(skirmishCreator.ArmyPoints / 500) - 1][4];
        }
        
        // With no affordable battleship, one cruiser is still required in the top-up pass.
        int minimumNumberOfCruisersRequired = battleshipCards.Count > 0 ? 0 : 1;
        int numberOfMinimumEscorts = 0;

        while (battleshipsNumber > 0 && battleshipCards.Count > 0)
        {
            // Battleships are picked at random and charged to the budget without a point check;
            // the 100-point reserve from createAIArmy already applied to each one.
            int battleshipIndex = UnityEngine.Random.Range(0, battleshipCards.Count);
            AI_selectedCards.Add(battleshipCards[battleshipIndex]);
            pointsAvailable -= battleshipCards[battleshipIndex].GetComponent<ShipCard>().pointValue;
            ShipWeapon.weaponType speciality = battleshipCards[battleshipIndex].GetComponent<ShipCard>().speciality;
            battleshipCards.Remove(battleshipCards[battleshipIndex]);
            battleshipsNumber--;
            minimumNumberOfCruisersRequired += 2;
            numberOfMinimumEscorts += 12;

            bool searchForCruisers = true;
            if (cruiserCards.Count <= 0)
            { searchForCruisers = false; }

            if (searchForCruisers)
            {
                while (searchForCruisers)
                {
                    // Fleet index 2 takes the first cruiser whose speciality matches the
                    // battleship's (or index 0); other fleets pick at random.
                    int cruisersIndex = skirmishCreator.P2Fleet == 2 ? getShipOfType(cruiserCards, speciality) : UnityEngine.Random.Range(0, cruiserCards.Count);
                    // A cruiser that does not fit is removed from the candidates for the rest of
                    // the build, and the search tries another.
                    if (cruiserCards[cruisersIndex].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                    {
                        AI_selectedCards.Add(cruiserCards[cruisersIndex]);
                        pointsAvailable -= cruiserCards[cruisersIndex].GetComponent<ShipCard>().pointValue;
                        cruiserCards.Remove(cruiserCards[cruisersIndex]);

                        searchForCruisers = false;
                        minimumNumberOfCruisersRequired--;

                        bool searchForLittleTin = true;
                        // The 12 counts ships, not cards, so a three-ship squadron card uses 3 of
                        // the allowance.
                        int baseNumberOfLittleTin = 12;
                        if (escortCards.Count <= 0)
                        { searchForLittleTin = false; }

                        while (searchForLittleTin && escortCards.Count > 0)
                        {
                            int littleTinIndex = skirmishCreator.P2Fleet == 2 ? getShipOfType(escortCards, speciality) : UnityEngine.Random.Range(0, escortCards.Count);
                            if (escortCards[littleTinIndex].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                            {
                                // When the next escort card would go past the allowance, the
                                // escort search for this battleship stops rather than trying a
                                // smaller card.
                                if ((baseNumberOfLittleTin - escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count) >= 0)
                                {
                                    baseNumberOfLittleTin -= escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count;
                                    numberOfMinimumEscorts -= escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count;
                                    AI_selectedCards.Add(escortCards[littleTinIndex]);
                                    pointsAvailable -= escortCards[littleTinIndex].GetComponent<ShipCard>().pointValue;
                                    escortCards.Remove(escortCards[littleTinIndex]);
                                }
                                else
                                {
                                    searchForLittleTin = false;
                                }
                            }
                            else
                            {
                                escortCards.Remove(escortCards[littleTinIndex]);
                                if (escortCards.Count <= 0)
                                {
                                    searchForLittleTin = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        cruiserCards.Remove(cruiserCards[cruisersIndex]);
                        if (cruiserCards.Count <= 0)
                        { searchForCruisers = false; }
                    }
                }
            }
            else
            {
                //get some little tins
                bool searchForLittleTin = true;
                // Without cruisers the battleship still gets up to 12 escort ships by the same
                // rules.
                int baseNumberOfLittleTin = 12;
                if (escortCards.Count <= 0)
                { searchForLittleTin = false; }

                while (searchForLittleTin)
                {
                    int littleTinIndex = skirmishCreator.P2Fleet == 2 ? getShipOfType(escortCards, speciality) : UnityEngine.Random.Range(0, escortCards.Count);
                    if (escortCards[littleTinIndex].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                    {
                        if ((baseNumberOfLittleTin - escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count) >= 0)
                        {
                            baseNumberOfLittleTin -= escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count;
                            numberOfMinimumEscorts -= escortCards[littleTinIndex].GetComponent<ShipCard>().prefabLinks.Count;
                            AI_selectedCards.Add(escortCards[littleTinIndex]);
                            pointsAvailable -= escortCards[littleTinIndex].GetComponent<ShipCard>().pointValue;
                            escortCards.Remove(escortCards[littleTinIndex]);
                        }
                        else
                        {
                            searchForLittleTin = false;
                        }
                    }
                    else
                    {
                        escortCards.Remove(escortCards[littleTinIndex]);
                        if (escortCards.Count <= 0)
                        {
                            searchForLittleTin = false;
                        }
                    }
                }
            }
        }

        // Top-up pass: unaffordable cruisers are dropped, then cards are taken from the front of
        // the sorted list, not at random.
        if (pointsAvailable > 0)
        {
            bool searchForCruisers = true;
            cruiserCards.RemoveAll(cc => cc.GetComponent<ShipCard>().pointValue > pointsAvailable);
            if (cruiserCards.Count <= 0)
            { searchForCruisers = false; }

            // Taking one cruiser sets searchForCruisers to false, so this pass adds at most one
            // cruiser, plus its escorts.
            while (searchForCruisers && minimumNumberOfCruisersRequired > 0)
            {
                if (cruiserCards[0].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                {
                    AI_selectedCards.Add(cruiserCards[0]);
                    pointsAvailable -= cruiserCards[0].GetComponent<ShipCard>().pointValue;
                    cruiserCards.Remove(cruiserCards[0]);

                    searchForCruisers = false;
                    minimumNumberOfCruisersRequired--;

                    bool searchForLittleTin = true;
                    if (escortCards.Count <= 0)
                    { searchForLittleTin = false; }

                    while (searchForLittleTin)
                    {
                        if (escortCards[0].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                        {
                            // Escorts here are bound by the remaining escort allowance, 12 per
                            // battleship minus escort ships already taken. With no battleships it
                            // is 0, so no escort card is ever added in this pass or the next.
                            if ((numberOfMinimumEscorts - escortCards[0].GetComponent<ShipCard>().prefabLinks.Count) >= 0)
                            {
                                numberOfMinimumEscorts -= escortCards[0].GetComponent<ShipCard>().prefabLinks.Count;
                                AI_selectedCards.Add(escortCards[0]);
                                pointsAvailable -= escortCards[0].GetComponent<ShipCard>().pointValue;
                                escortCards.Remove(escortCards[0]);
                            }
                            else
                            {
                                searchForLittleTin = false;
                            }
                        }
                        else
                        {
                            escortCards.Remove(escortCards[0]);
                            if (escortCards.Count <= 0)
                            {
                                searchForLittleTin = false;
                            }
                        }
                    }
                }
                else
                {
                    cruiserCards.Remove(cruiserCards[0]);
                    if (cruiserCards.Count <= 0)
                    { searchForCruisers = false; }
                }
            }
        }

        if (pointsAvailable > 0)
        {
            bool searchForLittleTin = true;
            // Final pass: unaffordable escorts are dropped, then escort cards are added from the
            // front while they fit both the budget and the remaining allowance.
            escortCards.RemoveAll(cc => cc.GetComponent<ShipCard>().pointValue > pointsAvailable);
            if (escortCards.Count <= 0)
            { searchForLittleTin = false; }

            while (searchForLittleTin)
            {
                if (escortCards[0].GetComponent<ShipCard>().pointValue <= pointsAvailable)
                {
                    if ((numberOfMinimumEscorts - escortCards[0].GetComponent<ShipCard>().prefabLinks.Count) >= 0)
                    {
                        numberOfMinimumEscorts -= escortCards[0].GetComponent<ShipCard>().prefabLinks.Count;
                        AI_selectedCards.Add(escortCards[0]);
                        pointsAvailable -= escortCards[0].GetComponent<ShipCard>().pointValue;
                        escortCards.Remove(escortCards[0]);
                    }
                    else
                    {
                        searchForLittleTin = false;
                    }
                }
                else
                {
                    escortCards.Remove(escortCards[0]);
                    if (escortCards.Count <= 0)
                    {
                        searchForLittleTin = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Duel fleets take a random number of cruisers from cruiserProbabilities, then fill the budget
    /// with escort cards.
    /// </summary>
    private void createAIArmyForDuals(List<GameObject> cruiserCards, List<GameObject> escortCards)
    {
        SkirmishCreation skirmishCreator = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
        int pointsAvailable = skirmishCreator.ArmyPoints;

        // 200 points uses row 0, 350 uses row 1, and any other duel budget uses row 2.
        int minimumCruisersIndex = skirmishCreator.ArmyPoints == 200 ? 0 : (skirmishCreator.ArmyPoints == 350 ? 1 : 2);
        int rollButNotFinal = UnityEngine.Random.Range(0, 3);

        // Cruisers are picked at random and charged without a point check, and the loop also ends
        // when the list runs out.
        for (int i = cruiserProbabilities[minimumCruisersIndex, rollButNotFinal]; i > 0 && cruiserCards.Count > 0; i--)
        {
            int cruiserIndex = UnityEngine.Random.Range(0, cruiserCards.Count);
            AI_selectedCards.Add(cruiserCards[cruiserIndex]);
            pointsAvailable -= cruiserCards[cruiserIndex].GetComponent<ShipCard>().pointValue;
            cruiserCards.Remove(cruiserCards[cruiserIndex]);
        }

        // Reversing the list walks the escorts from the end of the CardsComparer order.
        escortCards.Reverse();
        bool searchForLittle = true;
        if (escortCards.Count <= 0)
        { searchForLittle = false; }

        // Each escort card is either taken, if it fits the points left, or thrown away, so the
        // loop ends once the list is empty.
        while (searchForLittle && escortCards.Count > 0)
        {
            if (escortCards[0].GetComponent<ShipCard>().pointValue <= pointsAvailable)
            {
                AI_selectedCards.Add(escortCards[0]);
                pointsAvailable -= escortCards[0].GetComponent<ShipCard>().pointValue;
                escortCards.Remove(escortCards[0]);
            }
            else
            {
                escortCards.Remove(escortCards[0]);
                if (escortCards.Count <= 0)
                { searchForLittle = false; }
            }
        }
    }

    /// <summary>
    /// Does nothing with an empty selection. Otherwise it stores the selection in the current
    /// player's ArmyList, then, by mode, passes to player two, opens the online room, builds the AI
    /// fleet, or moves to the next challenge.
    /// </summary>
    public void setArmyAndLaunchBattle()
    {
        if (selectedCards.Count == 0)
            return;

        if (player1)
        {
            setArmy(armyP1, selectedCards);
        }
        else
        {
            setArmy(armyP2, selectedCards);
        }

        if (mode.gameModeVar == gameMode.EGameMode.hotseatbattle)
        {
            // The first hotseat pass switches to player two's faction, resets the selection and
            // label, and returns. The second pass copies the turn count to both armies and loads
            // the mission.
            if (player1)
            {
                player1 = false;
                SkirmishCreation settings = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
                currentArmy = settings.P2Fleet;
                if (settings.P2Fleet == 0)
                    switchImp();
                else if (settings.P2Fleet == 1)
                    switchSM();
                else if (settings.P2Fleet == 2)
                    switchTy();
                // The selection and point total are cleared here as well, after the faction
                // switch, so player two always starts from zero.
                selectedCards.Clear();
                transform.Find("player").gameObject.GetComponent<Text>().text = "Player 2";
                currentArmy = 0;
                updatePointValue();
                hideArmyRecap();
                setCardListAccordingToFilters();
                return;
            }

            armyP1.Turns = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Turns;
            armyP2.Turns = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Turns;
            nextLevelName.levelName = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Mission;
            SceneManager.LoadScene("loading");
        }
        else if (mode.gameModeVar == gameMode.EGameMode.networkbattle)
        {
            // Online play stores only the local player's army before moving to the room scene.
            nextLevelName.levelName = "room";
            SceneManager.LoadScene("loading");
        }
        else if (mode.gameModeVar == gameMode.EGameMode.skirmish)
        {
            // currentArmy is set to the full budget before setArmy, so armyP2.pointValue records
            // the whole budget rather than what the AI spent.
            player1 = false;
            selectedCards.Clear();
            currentArmy = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().ArmyPoints;
            createAIArmy();
            setArmy(armyP2, AI_selectedCards);
            armyP1.Turns = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Turns;
            armyP2.Turns = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Turns;
            nextLevelName.levelName = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Mission;
            SceneManager.LoadScene("loading");
        }
        else if (mode.gameModeVar == gameMode.EGameMode.challenge)
        {
            // The challenge state is reset and the next challenge picked before saving, and the
            // chosen name becomes the next level.
            Challenge.singleton.Reset();
            nextLevelName.levelName = Challenge.singleton.GetNextChallenge();
            Challenge.singleton.Save();
            Challenge.singleton.SaveArmy();
            SceneManager.LoadScene("loading");
        }
    }

    /// <summary>
    /// Opens the save panel and hides the main controls.
    /// </summary>
    public void showSavePanel()
    {
        transform.Find("saveArmy").gameObject.SetActive(true);
        switchOthers(false);
    }

    /// <summary>
    /// The main controls come back only if the recap is not open, so saving from the recap returns
    /// to the recap.
    /// </summary>
    public void hideSavePanel()
    {
        transform.Find("saveArmy").gameObject.SetActive(false);
        if (!(transform.Find("RECAP").gameObject.activeSelf))
            switchOthers(true);
    }

    /// <summary>
    /// Reloads saved armies from storage each time and stays closed if loading fails. It shows up
    /// to five saves from the scroll offset, with UP and DOWN arrows like the recap.
    /// </summary>
    public void showLoadPanel(bool init)
    {
        if (!(loadAllArmies()))
            return;

        if (init)
            startIndexSelectedCard = 0;
        
        transform.Find("loadArmy").gameObject.SetActive(true);
        switchOthers(false);

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 0)
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine1").gameObject.SetActive(true);
            showOneSaveLine(transform.Find("loadArmy").Find("Panel").Find("armyLine1").gameObject, saveArmyDescription.ArmyDescription.armiesSaved.armySaved[startIndexSelectedCard]);
        }
        else
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine1").gameObject.SetActive(false);
        }

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 1)
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine2").gameObject.SetActive(true);
            showOneSaveLine(transform.Find("loadArmy").Find("Panel").Find("armyLine2").gameObject, saveArmyDescription.ArmyDescription.armiesSaved.armySaved[startIndexSelectedCard+1]);
        }
        else
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine2").gameObject.SetActive(false);
        }

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 2)
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine3").gameObject.SetActive(true);
            showOneSaveLine(transform.Find("loadArmy").Find("Panel").Find("armyLine3").gameObject, saveArmyDescription.ArmyDescription.armiesSaved.armySaved[startIndexSelectedCard+2]);
        }
        else
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine3").gameObject.SetActive(false);
        }

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 3)
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine4").gameObject.SetActive(true);
            showOneSaveLine(transform.Find("loadArmy").Find("Panel").Find("armyLine4").gameObject, saveArmyDescription.ArmyDescription.armiesSaved.armySaved[startIndexSelectedCard + 3]);
        }
        else
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine4").gameObject.SetActive(false);
        }

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 4)
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine5").gameObject.SetActive(true);
            showOneSaveLine(transform.Find("loadArmy").Find("Panel").Find("armyLine5").gameObject, saveArmyDescription.ArmyDescription.armiesSaved.armySaved[startIndexSelectedCard + 4]);
        }
        else
        {
            transform.Find("loadArmy").Find("Panel").Find("armyLine5").gameObject.SetActive(false);
        }

        if (startIndexSelectedCard > 0)
        {
            transform.Find("loadArmy").Find("UP").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("loadArmy").Find("UP").gameObject.SetActive(false);
        }

        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > startIndexSelectedCard +5)
        {
            transform.Find("loadArmy").Find("DOWN").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("loadArmy").Find("DOWN").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The row's armySave component keeps the save data. A save above the current budget shows its
    /// points in orange and hides the Text child, matching the refusal in loadSavedArmy.
    /// </summary>
    private void showOneSaveLine(GameObject armyLine, saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        armyLine.GetComponent<armySave>().saveData = saveData;
        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = saveData.armyName;
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = saveData.armyPoints + " points";
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = saveData.armyPoints > maxArmy ? orangeColor : Color.white;
        armyLine.transform.Find("Image").Find("Text").gameObject.SetActive(saveData.armyPoints <= maxArmy);
        armyLine.transform.Find("Image").Find("Icon").gameObject.GetComponent<Image>().sprite = armySprite[saveData.armyIndex -1];
    }

    /// <summary>
    /// The largest offset is Count - 5, so the last page fills all five rows.
    /// </summary>
    public void startIndexLoadDOWN()
    {
        if (startIndexSelectedCard < saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count - 5)
        {
            startIndexSelectedCard++;
            showLoadPanel(false);
        }
    }

    public void startIndexLoadUP()
    {
        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 0)
        {
            startIndexSelectedCard--;
            showLoadPanel(false);
        }
    }

    /// <summary>
    /// Closes the load panel and shows the main controls again.
    /// </summary>
    public void hideLoadPanel()
    {
        transform.Find("loadArmy").gameObject.SetActive(false);
        switchOthers(true);
    }

    /// <summary>
    /// An empty name cancels the save. Otherwise the faction, the point total and each selected
    /// card's cardID are appended to the saved list and written out.
    /// </summary>
    public void saveArmy()
    {
        if (transform.Find("saveArmy").Find("armyName").GetComponent<InputField>().text == string.Empty)
            return;

        saveArmyDescription.ArmiesSaved.armySavedData savedArmy = new saveArmyDescription.ArmiesSaved.armySavedData();

        savedArmy.armyName = transform.Find("saveArmy").Find("armyName").GetComponent<InputField>().text;
        savedArmy.armyIndex = armyChosen;
        savedArmy.armyPoints = currentArmy;
        savedArmy.cardPrefabNames = new List<string>();

        foreach (GameObject card in selectedCards)
        {
            savedArmy.cardPrefabNames.Add(card.GetComponent<ShipCard>().cardID);
        }

        saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Add(savedArmy);
        saveArmyDescription.ArmyDescription.Save();

        hideSavePanel();
    }

    /// <summary>
    /// Returns the result of the load call, which showLoadPanel uses to decide whether to open.
    /// </summary>
    private bool loadAllArmies()
    {
        if (saveArmyDescription.ArmyDescription.Load())
            return true;
        else
            return false;
    }

    /// <summary>
    /// Refuses a save worth more than the current budget. In a room the budget snaps to 500, 1000
    /// or 1500 to fit the saved points: 800 points gives 1000, and 400 points gives 500. The saved
    /// faction's pool is rebuilt and each stored name matched to a card.
    /// </summary>
    public void loadSavedArmy(saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        if (saveData.armyPoints > maxArmy)
            return;

        selectedCards.Clear();
        currentArmy = saveData.armyPoints;
        
        if (roomMaking.singleton != null)
        {
            if (currentArmy > 1000)
            {
                maxArmy = 1500;
            }
            else if (currentArmy > 500)
            {
                maxArmy = 1000;
            }
            else
            {
                maxArmy = 500;
            }
        }

        updatePointValue();
        // armyChosen must change before the pool and caps are rebuilt, because both are read for
        // this faction.
        armyChosen = saveData.armyIndex;

        shipCardList.Clear();

        if (armyChosen == 1)
            shipCardList.AddRange(GameObject.Find("impCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 2)
            shipCardList.AddRange(GameObject.Find("smCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 3) 
            shipCardList.AddRange(GameObject.Find("tyCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 4) 
            shipCardList.AddRange(GameObject.Find("ftCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 5)
            shipCardList.AddRange(GameObject.Find("necronCards").GetComponent<MapPlayer>().shipCards);
        else if (armyChosen == 6)
            shipCardList.AddRange(GameObject.Find("chaosCards").GetComponent<MapPlayer>().shipCards);

        foreach (string cardName in saveData.cardPrefabNames)
        {
            // Matches either the GameObject name or the cardID; saveArmy writes cardID.
            GameObject temp = shipCardList.Find(card => card.name == cardName || card.GetComponent<ShipCard>().cardID == cardName);
            // A name with no matching card is left out.
            if (temp == null)
            {
                Debug.Log("what the fuck");
            }
            else
            {
                selectedCards.Add(temp);
            }
        }

        // Rebuilding after the selection is restored recomputes the caps, so categories already
        // full in the save are locked.
        setCardListAccordingToFilters();

        transform.Find("changeFleet").Find("Image").gameObject.GetComponent<Image>().sprite = armySprite[saveData.armyIndex - 1];
        hideLoadPanel();
    }

    /// <summary>
    /// Removes the save, writes the list back and reopens the panel from the top.
    /// </summary>
    public void deleteSavedArmy(saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Remove(saveData);
        saveArmyDescription.ArmyDescription.Save();
        showLoadPanel(true);
    }
}
