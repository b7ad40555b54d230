using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for a battle level: the fleets the fleet builder leaves behind (ArmyListP1/P2 and
/// GameMode, kept with DontDestroyOnLoad), the loading screen, and the objects GameManager and the classes it
/// starts look up. Ships come from the data files under 001_I2/Resources (IM_Lunar, IM_Sword, IM_Retribution,
/// CH_Murder, CH_Idolator). Use: Load(mode, p1 cards, p2 cards) gives a battle waiting for the deployment's
/// validation (both fleets made, owned and placed), ToTurnOne() plays the validation and the first player's
/// choice; Manager, P1, P2, ZoneP1/2 reach the parts; DeployByTouch and Press play a player's touches.
/// </summary>
public static class BattleScene
{
    /// <summary>A card of the fleet builder: one ship, or a squadron of count ships of one prefab.</summary>
    public static (string prefab, int count) Card(string prefab, int count = 1) { return (prefab, count); }

    /// <summary>
    /// The fleets as genericArmyCreator.setArmyAndLaunchBattle leaves them: ArmyListP1/P2 filled by setArmy
    /// (a card of several ships is a squadron of their indices), their turns, and the GameMode object.
    /// </summary>
    public static void Fleets(gameMode.EGameMode mode, IEnumerable<(string prefab, int count)> p1, IEnumerable<(string prefab, int count)> p2, int turns = 6)
    {
        ArmyList a1 = Kept("ArmyListP1", typeof(ArmyList)).GetComponent<ArmyList>();
        ArmyList a2 = Kept("ArmyListP2", typeof(ArmyList)).GetComponent<ArmyList>();
        gameMode m = Kept("GameMode", typeof(gameMode)).GetComponent<gameMode>();
        Engine.Frame(); // their Start: DontDestroyOnLoad, and the lists emptied before the builder fills them
        m.gameModeVar = mode;
        Fill(a1, p1, turns);
        Fill(a2, p2, turns);
    }

    static GameObject Kept(string name, Type type)
    {
        GameObject go = GameObject.Find(name) ?? new GameObject(name);
        if (!go.GetComponent(type)) go.AddComponent(type);
        return go;
    }

    static void Fill(ArmyList army, IEnumerable<(string prefab, int count)> cards, int turns)
    {
        army.clearArmy();
        int squad = 0;
        foreach (var (prefab, count) in cards)
        {
            if (count > 1) army.squadrons.Add(squad++, new List<int>());
            for (int i = 0; i < count; i++)
            {
                if (count > 1) army.squadrons[squad - 1].Add(army.numberOfShips);
                army.shipPrefabs.Add(prefab);
                army.shipNames.Add(prefab + " " + (army.numberOfShips + 1));
                army.pointValue += Resources.Load<GameObject>(prefab).GetComponent<ShipProfile>().pointValue;
                army.numberOfShips++;
            }
        }
        army.Turns = turns;
    }

    /// <summary>
    /// Opens the level through the loading screen as the fleet builder does (levelName, then the "loading" scene);
    /// the loading screen's objects and then the level's are made when their scene is loaded.
    /// </summary>
    public static void LoadThroughLoadingScreen(string level)
    {
        nextLevelName.levelName = level;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene("loading");
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "loading")
        {
            LoadingScreen.Open();
        }
        else if (scene.name == nextLevelName.levelName)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Build();
        }
    }

    public static GameManager Manager { get { return GameManager.singleton; } }
    public static GCPlayer P1 { get { return GameManager.singleton.originalP1; } }
    public static GCPlayer P2 { get { return GameManager.singleton.originalP2; } }
    public static GameObject ZoneP1 { get { return GameObject.Find("depP1"); } }
    public static GameObject ZoneP2 { get { return GameObject.Find("depP2"); } }

    /// <summary>Runs frames until createArmies has made both fleets (offline it ends in the frame it knows both players).</summary>
    public static bool RunUntilDeployment(int maxFrames = 120)
    {
        return Engine.RunUntil(() => GameManager.singleton != null && GameManager.singleton.originalP2 != null, maxFrames);
    }

    /// <summary>
    /// A battle level with these fleets, made at once (no loading screen), run until both fleets are deployed in
    /// their zones and the deployment waits for the players' validation.
    /// </summary>
    public static GameManager Load(gameMode.EGameMode mode, IEnumerable<(string prefab, int count)> p1, IEnumerable<(string prefab, int count)> p2,
        gameMission.whoPlayFirst first = gameMission.whoPlayFirst.playerOneDecide, int turns = 6, bool twoZonesP1 = false)
    {
        Fleets(mode, p1, p2, turns);
        SceneManager.LoadScene("destruction");
        Engine.Frame();
        Build(first, turns);
        if (twoZonesP1) GameObject.Find("mission").GetComponent<gameMission>().player1DeploymentZones.Add(Zone("depP1b", -15));
        if (!RunUntilDeployment()) throw new InvalidOperationException("the armies were not created");
        return GameManager.singleton;
    }

    /// <summary>
    /// The players validate their deployment (both, one after the other, in hot-seat) and player one, when asked,
    /// plays first; runs until the first player's turn 1 has begun. False if it does not.
    /// </summary>
    public static bool ToTurnOne(int maxFrames = 60)
    {
        GameManager gm = GameManager.singleton;
        if (gm.mode.gameModeVar == gameMode.EGameMode.hotseatbattle)
        {
            // each player in turn puts his ships in his zone by touch, then validates
            DeployInZone(P1, ZoneP1);
            gm.validateButton();
            gm.askDepYes();
            DeployInZone(P2, ZoneP2);
        }
        gm.validateButton();
        gm.askDepYes();
        bool asked = Engine.RunUntil(() => gm.currentPlayer != null || gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, maxFrames);
        if (asked && gm.currentPlayer == null) gm.goFirst();
        return gm.currentPlayer != null && gm.turn == 1;
    }

    /// <summary>
    /// Runs until the first player is asked who plays first, then puts the ships (player one's, then player two's, in
    /// their fleets' order) at these places (x, z, heading in degrees) as if deployed there; places past the last ship
    /// are left unused.
    /// </summary>
    public static void PlaceWhenFirstPlayerAsked(params (float x, float z, float heading)[] places)
    {
        GameManager gm = GameManager.singleton;
        if (!Engine.RunUntil(() => gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, 60))
            throw new InvalidOperationException("the first player was not asked");
        List<GameObject> ships = new List<GameObject>(P1.units);
        ships.AddRange(P2.units);
        for (int i = 0; i < places.Length && i < ships.Count; i++)
        {
            ships[i].transform.position = new Vector3(places[i].x, 0, places[i].z);
            ships[i].transform.eulerAngles = new Vector3(0, places[i].heading, 0);
        }
    }

    /// <summary>The player puts his ships side by side (8 apart) across the middle of his zone, by touch.</summary>
    public static void DeployInZone(GCPlayer player, GameObject zone)
    {
        for (int i = 0; i < player.units.Count; i++)
            DeployByTouch(player.units[i], new Vector3((i - player.units.Count / 2) * 8, 0, zone.transform.position.z));
    }

    /// <summary>A player deploying a ship by touch: a hold on the ship's model (which picks it), then a tap where it goes.</summary>
    public static void DeployByTouch(GameObject ship, Vector3 at)
    {
        Press(ship.transform.Find("modele3D").position, 0.8f);
        Press(at, 0);
    }

    /// <summary>
    /// A press on the screen point that shows this place of the table, held this long (0: a quick tap, released the
    /// next frame).
    /// </summary>
    public static void Press(Vector3 world, float seconds)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
        Input.SetMouseButton(0, true);
        Engine.Frame();
        for (float held = 0; held < seconds; held += Time.deltaTime) Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    /// <summary>The level's objects: the table, the deployment zones, the UI, and last the GameManager.</summary>
    public static void Build(gameMission.whoPlayFirst first = gameMission.whoPlayFirst.playerOneDecide, int turns = 6)
    {
        GameObject cam = Obj("Main Camera", typeof(Camera), typeof(GCLineRenderer), typeof(coroutineHolder), typeof(cameraShake));
        cam.tag = "MainCamera";
        cam.transform.eulerAngles = new Vector3(60, 0, 0);
        Obj("previewCam", typeof(Camera));
        Obj("tempSpace");
        Obj("LIGHTS");
        Obj("AmbianceSpatiale", typeof(AudioSource));
        Obj("MusicChanger", typeof(AudioSource), typeof(musicChanger)).GetComponent<musicChanger>().musics = Clips(2);
        Obj("SFXManager/fade", typeof(AudioSource), typeof(coroutineHolder));
        SFXManager sfx = Obj("SFXManager", typeof(AudioSource), typeof(SFXManager)).GetComponent<SFXManager>();
        sfx.shieldSFX = Clips(2); sfx.damageSFX = Clips(4); sfx.braceSFX = Clips(4); sfx.engineSFX = Clips(3);
        sfx.ordnancesSFX = Clips(10); sfx.otherSFX = Clips(8);
        // one bank of voices a faction sound set (factions 4 to 6 reuse sets 1 and 3)
        sfx.selectionSFX = Enumerable.Range(0, 4).Select(i => Obj("SFXManager/selection" + i, typeof(SFXHolder)).GetComponent<SFXHolder>()).ToArray();
        sfx.orderSFX = Enumerable.Range(0, 4).Select(i => Obj("SFXManager/order" + i, typeof(SFXHolder)).GetComponent<SFXHolder>()).ToArray();
        foreach (SFXHolder bank in sfx.selectionSFX.Concat(sfx.orderSFX)) bank.SFXclips = Clips(6);

        // table 180 x 120: walls around it, the ground under it, a deployment zone at each end
        GameObject limit = Obj("TableLimit");
        Wall(limit, new Vector3(0, 0, -70), new Vector3(180, 3, 20));
        Wall(limit, new Vector3(0, 0, 70), new Vector3(180, 3, 20));
        Wall(limit, new Vector3(100, 0, 0), new Vector3(20, 3, 120));
        Wall(limit, new Vector3(-100, 0, 0), new Vector3(20, 3, 120));
        GameObject ground = Obj("Grid", typeof(BoxCollider));
        ground.tag = "ground";
        ground.layer = 8;
        ground.GetComponent<BoxCollider>().size = new Vector3(180, 0.1f, 120);
        gameMission mission = Obj("mission", typeof(gameMission)).GetComponent<gameMission>();
        mission.numberOfTurns = turns;
        mission.firstPlayer = first;
        mission.player1DeploymentZones = new List<GameObject> { Zone("depP1", -45) };
        mission.player2DeploymentZones = new List<GameObject> { Zone("depP2", 45) };

        // battle UI
        foreach (string p in new[] { "Buttons/NextUnit", "Buttons/NextTarget" }) Obj("MainUI/" + p, typeof(Image), typeof(Button));
        Obj("MainUI/Turn/Text", typeof(Text));
        foreach (string p in new[] { "Move", "Shoot", "Ordnance", "Resol" })
        {
            Obj("MainUI/Turn/Phases/" + p + "/Image", typeof(Image));
            Obj("MainUI/Turn/Phases/" + p + "/Text", typeof(Text));
        }
        Obj("MainUI/deploymentState", typeof(TextMeshProUGUI));
        Obj("MainUI/deploymentAsk");
        Obj("MainUI/selectedShip", typeof(TextMeshProUGUI));
        Obj("MainUI/deploySelection", typeof(Image));
        Obj("MainUI/deploySelectionSquadron", typeof(Image));
        Obj("MainUI/squadronMode", typeof(Text));
        Obj("MainUI/FirstPlayerUI/Text", typeof(Text));
        Obj("MainUI/Waiting/Text", typeof(Text));
        // the brace question, when a ship is shot at
        foreach (string p in new[] { "BraceUI/Brace", "BraceUI/NoBrace", "BraceUI/loading_back/loading", "BraceUI/loading_back (1)/loading_bis" })
            Obj("MainUI/" + p, typeof(Image));
        Obj("MainUI/BraceUI/back_text/Text", typeof(Text));
        Obj("MainUI/BraceUI", typeof(braceLoader));
        foreach (string p in new[] { "deploymentAsk", "FirstPlayerUI", "Waiting", "BraceUI" }) Obj("MainUI/" + p).SetActive(false); // shown when asked
        Obj("MainUI", typeof(UIManager)).GetComponent<UIManager>().phaseSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        // the ship panel: its sections under Image, the weapon buttons, the low bar
        foreach (string p in new[] { "Image", "Sub_Mvt/Slider/Background", "Sub_Mvt/Slider/Background (1)", "Sub_validate/Validate",
            "Sub_validate/helpValidate", "Sub_validate/Cancel", "Sub_validate/helpCancel", "Sub_validate/monoCancel", "Sub_validate/helpMonoCancel",
            "Sub_shot/LightningPanel", "Sub_Synaptic", "Choice_ordnances", "Group_ordnance" })
            Obj("ShipUI/Image/" + p);
        foreach (string p in new[] { "Sub_Orders/orderReload", "Sub_Orders/orderAllAhead", "Sub_Orders/orderNewHeading", "Sub_Mvt/moveMax",
            "Sub_Mvt/backAll", "Sub_teleport/teleport" })
            Obj("ShipUI/Image/" + p, typeof(Button));
        foreach (string p in new[] { "Sub_shot/weapon_1", "Sub_shot/weapon_2", "Sub_shot/weapon_3", "Sub_shot/weapon_4", "Sub_special_weapons/nova",
            "Sub_special_weapons/starpulse", "Sub_special_weapons/armageddon", "Sub_special_weapons/ordnance", "Sub_special_weapons/torpedoe" })
        {
            Obj("ShipUI/Image/" + p, typeof(Image), typeof(Button), typeof(weaponUI));
            Obj("ShipUI/Image/" + p + "_pannel/Text", typeof(Text));
            Obj("ShipUI/Image/" + p + "_pannel/Image", typeof(Image));
            Obj("ShipUI/Image/" + p + "/help/subObject/text", typeof(TextMeshProUGUI));
        }
        Obj("ShipUI/Image/Sub_shot/weapon_1_pannel/Board", typeof(Text));
        Obj("ShipUI/Image/Sub_shot/ShootModifiers/subObject/text", typeof(TextMeshProUGUI));
        Obj("ShipUI/Image/Sub_shot/LightningPanel/value", typeof(TextMeshProUGUI));
        Obj("ShipUI/Image/Sub_Synaptic/InstinctiveBehaviour/Text", typeof(Text));
        Add<openClose>("ShipUI/Image", c => c.cucurve = Curve());
        Obj("ShipUI/Sub_Turn/Button");
        Obj("ShipUI/Sub_Turn").SetActive(false); // the helm wheel, shown when a ship turns
        Obj("ShipUI/Sub_Turn/Helm", typeof(helmUI));
        Add<subTurnMovement>("ShipUI/Sub_Turn", c => c.cucurve = Curve());
        foreach (string p in new[] { "LowBar/Disengage", "LowBar/HoldFire", "LowBar/FireShip" }) Obj("ShipUI/" + p);
        Add<lowBarMovement>("ShipUI/LowBar", c => c.cucurve = Curve());
        Obj("ShipUI", typeof(ShipUI)).GetComponent<ShipUI>().orderTextures = Enumerable.Range(0, 7).Select(i => new Sprite()).ToArray();
        Obj("DialogueUI/Panel/Text", typeof(TextMeshProUGUI));
        Obj("DialogueUI/portraitLeft");
        Obj("DialogueUI/surbriText/Text", typeof(TextMeshProUGUI));
        Obj("DialogueUI", typeof(DialogueDisplay));
        // the boarding panels, left and right (each with its faction icon second), the phase's banner and their totals
        foreach (string side in new[] { "0", "1" }) { Obj("BoardingUI/" + side + "/Text"); Obj("BoardingUI/" + side + "/Icon", typeof(Image)); }
        Obj("BoardingUI/2");
        foreach (string total in new[] { "value1", "value2" }) Obj("BoardingUI/" + total, typeof(Text));
        Obj("BoardingUI", typeof(boardingUI)).GetComponent<boardingUI>().boardingSprites = Enumerable.Range(0, 7).Select(i => new Sprite()).ToArray();
        // the dice thrown on the table: a pool under diceUI, made from a die prefab (kept out of the scene, as a prefab is)
        GameObject die = Obj("die");
        Obj("die/Dice", typeof(MeshRenderer));
        Obj("die/trail");
        Obj("die/Dice_Impact", typeof(ParticleSystem));
        die.SetActive(false);
        Add<DiceUI>("diceUI", d => { d.dicePrefab = die; d.moveCurve = Curve(); });
        UnityEngine.Object.Instantiate(die, GameObject.Find("diceUI").transform); // one die already in the pool
        Obj("EventsManager", typeof(EventsManager));
        Obj("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        Obj("MessageCanvas/Message", typeof(Text), typeof(textMessage));
        Text title = Obj("chgtPhase/title", typeof(Text)).GetComponent<Text>();
        Text player = Obj("chgtPhase/player", typeof(Text)).GetComponent<Text>();
        chgtPhase banner = Obj("chgtPhase", typeof(chgtPhase)).GetComponent<chgtPhase>();
        banner.titleText = title;
        banner.playerText = player;
        foreach (string n in new[] { "turnLines", "sunDirection", "deploy", "MVT_mandatory", "MVT_optional", "MVT_capsule", "MVT_rotation_line",
            "MVT_helm", "MVT_rotation_line_bis", "MVT_helm_bis", "NovaTemplate", "linesToTarget" })
            Obj(n);
        Obj("turnLines", typeof(GCLineRenderer)); // the arc a turning ship or wave may turn to
        // weapon ranges: an arc of four range lines (15 to 60) a side, the necron ring, and the straight arc limits
        foreach (var (arc, angle) in new[] { ("prowArc", 0f), ("starboardArc", -90f), ("portsideArc", 90f), ("backArc", 180f) })
        {
            foreach (string l in new[] { "line15", "line30", "line45", "line60" }) Line("rangeLines/" + arc + "/" + l, 2);
            Add<rangeLine>("rangeLines/" + arc, r => r.angleDecalage = angle);
        }
        Line("rangeLines/fullNecronArc/line20", 2);
        Add<rangeLine>("rangeLines/fullNecronArc", r => r.angleDecalage = 360f);
        foreach (string d in new[] { "NE", "NO", "SE", "SO" })
            for (int i = 1; i <= 4; i++) Line("rangeLines/straightLines/" + d + "0" + i, 2);
        Obj("rangeLines", typeof(rangeManager));

        GameObject gm = new GameObject("GameManager");
        gm.AddComponent<PhotonView>().viewID = 1; // a scene view: the RPCs createArmies and deployment send
        gm.AddComponent<coroutineHolder>();
        // the icon that floats up from a ship given an order (a prefab, kept out of the scene)
        GameObject icon = Obj("damageIcon");
        Obj("damageIcon/Image", typeof(Image));
        icon.SetActive(false);
        Add<GameManager>("GameManager", m =>
        {
            m.damagePrefab = icon;
            m.phasesNames = new List<string> { "movement", "shooting", "ordnance", "boarding", "teleport", "repair", "blastMarkers" };
            m.nextSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        });
    }

    /// <summary>Adds a component whose fields are set before its Awake, as a scene's saved values are.</summary>
    public static T Add<T>(string path, Action<T> set) where T : Component
    {
        GameObject go = Obj(path);
        bool active = go.activeSelf;
        go.SetActive(false);
        T c = go.AddComponent<T>();
        set(c);
        go.SetActive(active);
        return c;
    }

    /// <summary>A line (GCLineRenderer) with its first points.</summary>
    static GameObject Line(string path, int points)
    {
        GameObject line = Obj(path, typeof(GCLineRenderer));
        line.GetComponent<GCLineRenderer>().points.AddRange(new Vector3[points]);
        return line;
    }

    static AnimationCurve Curve() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); }

    static AudioClip[] Clips(int n) { return Enumerable.Range(0, n).Select(i => new AudioClip()).ToArray(); }

    static void Wall(GameObject limit, Vector3 center, Vector3 size)
    {
        BoxCollider wall = limit.AddComponent<BoxCollider>();
        wall.center = center;
        wall.size = size;
    }

    /// <summary>A deployment zone as the deployment code reads it: a flat rectangle (scale x wide, scale y deep) lying on the table.</summary>
    static GameObject Zone(string name, float z)
    {
        GameObject zone = Obj(name, typeof(BoxCollider));
        zone.tag = "deployment";
        zone.layer = 10;
        zone.transform.position = new Vector3(0, 0, z);
        zone.transform.eulerAngles = new Vector3(90, 0, 0);
        zone.transform.localScale = new Vector3(180, 30, 1);
        zone.GetComponent<BoxCollider>().size = new Vector3(1, 1, 0.01f);
        return zone;
    }

    /// <summary>The object at a path of names (made with its parents where missing), with the components added.</summary>
    public static GameObject Obj(string path, params Type[] components)
    {
        Transform t = null;
        foreach (string name in path.Split('/'))
        {
            Transform next = t == null ? GameObject.Find(name)?.transform : t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                if (t != null) next.SetParent(t, false);
            }
            t = next;
        }
        foreach (Type c in components) t.gameObject.AddComponent(c);
        return t.gameObject;
    }
}
