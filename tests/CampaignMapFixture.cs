/*
 * Builds a campaign-map scene in code for the tests and keeps handles to its parts. The scene has
 * a 5 by 4 grid of caseInput cells under "Map", player and tyranid MapPlayers with ship cards,
 * fleets standing on cells, the inactive builder and detail UIs, and a MapManager wired to all of
 * them. Objects that play the role of prefabs are parented under the inactive "assets" holder
 * through Prefab, so they must not be made before that holder exists. Child builds any slash path
 * of objects, reusing parents it has already made, and every UI layout here is assembled with it.
 * Tests call Build and then run a frame before they act.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects the campaign map's classes look up: the map (its cells as children, rows by x, cells by y,
/// 10 units apart), "Tyranid", "ArmyListP1"/"ArmyListP2" (kept across scenes, made once), the player's
/// side, the main UI, the preview camera, the fleet builder and the mission detail panel. The prefabs that
/// the scene's fields point at (fleets, missions, cards, ships) sit under an inactive holder, as assets:
/// they wake only as clones.
/// </summary>
sealed class CampaignMap
{
    /// <summary>
    /// Rows are x and cells are y, so valid positions run from x 0 to 4 and y 0 to 3; the tests'
    /// far corner (4, 3) is the last cell.
    /// </summary>
    public const int Rows = 5, Cells = 4;

    public MapManager map;
    public MapPlayer player, tyranid;
    public GameObject mainUI;
    public armyCardsCreator builder;
    public ObjectDetail detail;
    public GameObject dauntlessCard;

    GameObject assets;

    /// <summary>Tyranid card points, by ship prefab name.</summary>
    public static readonly Dictionary<string, int> TyranidPoints = new Dictionary<string, int> { { "Razorfiend", 150 }, { "Kraken", 40 } };

    /// <summary>The player's fleets start on (x, y); one tyranid fleet stands on (1, 1).</summary>
    public static CampaignMap Build(bool vitria = false, int playerFleets = 1, int x = 0, int y = 0)
    {
        var s = new CampaignMap();
        s.assets = new GameObject("assets");
        s.assets.SetActive(false);
        // Build runs again after each mission and restart while these objects persist, so they are
        // made only when missing; both are made together, so checking P1 covers P2.
        if (GameObject.Find("ArmyListP1") == null)
        {
            new GameObject("ArmyListP1", typeof(ArmyList));
            new GameObject("ArmyListP2", typeof(ArmyList));
        }

        s.player = new GameObject("Player").AddComponent<MapPlayer>();
        // Only the Lunar starts in the player's hand; the Dauntless card is made but held back as
        // MP_01's first reward.
        s.player.shipCards.Add(s.ShipCard("Lunar", 180, ArmyList.faction.imperium, ShipProfile.shipCategory.cruiser));
        s.dauntlessCard = s.ShipCard("Dauntless", 110, ArmyList.faction.imperium, ShipProfile.shipCategory.cruiser);
        s.tyranid = new GameObject("Tyranid").AddComponent<MapPlayer>();
        s.tyranid.shipCards.Add(s.ShipCard("Razorfiend", 150, ArmyList.faction.tyranids, ShipProfile.shipCategory.cruiser));
        s.tyranid.shipCards.Add(s.ShipCard("Kraken", 40, ArmyList.faction.tyranids, ShipProfile.shipCategory.escorter));

        var mapGo = new GameObject("Map");
        // Cell (i, j) sits at world (10i, 0, 10j); for example cell (2, 3) is at (20, 0, 30), and
        // its caseVector repeats the grid indices.
        for (int i = 0; i < Rows; i++)
        {
            var row = Child(mapGo, i.ToString());
            for (int j = 0; j < Cells; j++)
            {
                var cell = Child(row, j.ToString(), typeof(caseInput));
                cell.transform.position = new Vector3(10 * i, 0, 10 * j);
                cell.GetComponent<caseInput>().caseVector = new Vector2(i, j);
            }
        }
        // All the player's fleets stack on the same cell; tests then move them one at a time.
        for (int i = 0; i < playerFleets; i++) s.player.fleets.Add(Fleet(mapGo, x, y));
        s.tyranid.fleets.Add(Fleet(mapGo, 1, 1));

        s.mainUI = new GameObject("mainUI");
        s.builder = s.Builder();
        s.detail = Detail();

        // The manager's fields are filled right after AddComponent and before the tests' first
        // Engine.Frame.
        s.map = mapGo.AddComponent<MapManager>();
        s.map.Vitria = vitria;
        s.map.player = s.player;
        s.map.mainUI = s.mainUI;
        s.map.previewCam = new GameObject("previewCam");
        s.map.armyCardsUI = s.builder;
        s.map.objectDetailUI = s.detail;
        s.map.playerFleetPrefab = s.Prefab("playerFleet", typeof(MapObject));
        s.map.tyranidFleetPrefab = s.Prefab("tyranidFleet", typeof(MapObject));
        // Arguments are id, main, x, y and the minimum turn to appear: MS_02 waits for turn 1, and
        // MP_02 at (3, 2) is expected only once MP_01 is done.
        s.map.missionPrefabs.Add(s.Mission("MP_01", true, 3, 0, 0));
        s.map.missionPrefabs.Add(s.Mission("MP_02", true, 3, 2, 0));
        s.map.missionPrefabs.Add(s.Mission("MS_01", false, 2, 0, 0));
        s.map.missionPrefabs.Add(s.Mission("MS_02", false, 4, 0, 1));
        Mission mp1 = s.map.missionPrefabs[0].GetComponent<Mission>();
        mp1.reward1 = s.dauntlessCard;
        mp1.bonusReward = Resources.Load<GameObject>("BoostCards/crew_1");
        return s;
    }

    /// <summary>
    /// Rows and cells are added in index order, so the child index equals the name Build gave them.
    /// </summary>
    public caseInput Cell(int x, int y) { return map.transform.GetChild(x).GetChild(y).GetComponent<caseInput>(); }

    /// <summary>
    /// A null event is passed, so the cell's handler must work without pointer data.
    /// </summary>
    public void Click(int x, int y) { Cell(x, y).OnPointerDown(null); }

    /// <summary>Four rows of four dots (each an "Image") for the orbits of the planets.</summary>
    public planetCharges Charges()
    {
        // Paths like "2/3/Image" reuse the orbit object Child already made, giving four orbit
        // objects with four dots each.
        var go = new GameObject("planetCharges");
        for (int orbit = 0; orbit < 4; orbit++)
            for (int dot = 0; dot < 4; dot++)
                Child(go, orbit + "/" + dot + "/Image", typeof(Image));
        var charges = go.AddComponent<planetCharges>();
        charges.puceSprites = new Sprite[3];
        return charges;
    }

    /// <summary>
    /// The transform is copied from the grid cell so the world position and mapPosition agree; the
    /// grid must exist first, and an x or y outside it makes GetChild throw.
    /// </summary>
    static GameObject Fleet(GameObject map, int x, int y)
    {
        var fleet = new GameObject("fleet", typeof(MapObject));
        fleet.GetComponent<MapObject>().mapPosition = new Vector2(x, y);
        fleet.transform.position = map.transform.GetChild(x).GetChild(y).position;
        return fleet;
    }

    /// <summary>
    /// Components added under the inactive holder do not wake; false keeps the local transform
    /// rather than the world one.
    /// </summary>
    GameObject Prefab(string name, params Type[] types)
    {
        var go = new GameObject(name);
        go.transform.SetParent(assets.transform, false);
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    public GameObject ShipCard(string ship, int points, ArmyList.faction faction, ShipProfile.shipCategory category)
    {
        var profile = Prefab(ship, typeof(ShipProfile)).GetComponent<ShipProfile>();
        profile.faction = faction;
        profile.ShipCategory = category;
        // Escorters display as escorts; every other category displays as a cruiser.
        profile.prettyCategory = category == ShipProfile.shipCategory.escorter ? ShipProfile.EprettyCategory.escort : ShipProfile.EprettyCategory.cruiser;
        profile.shipPreview = Prefab(ship + "Preview");
        var card = Prefab(ship + "Card", typeof(ShipCard)).GetComponent<ShipCard>();
        card.cardID = ship;
        card.pointValue = points;
        card.prefabLinks.Add(profile.gameObject);
        card.shipNames.Add(ship + " 1");
        return card.gameObject;
    }

    /// <summary>
    /// Each mission gets a BoxCollider and 500 available points.
    /// </summary>
    GameObject Mission(string id, bool main, int x, int y, int turn)
    {
        var mission = Prefab(id, typeof(Mission), typeof(BoxCollider)).GetComponent<Mission>();
        mission.missionID = id;
        mission.mainMission = main;
        mission.mapPosition = new Vector2(x, y);
        mission.minimumTurnToPop = turn;
        mission.pointsAvailable = 500;
        return mission.gameObject;
    }

    /// <summary>
    /// The root is inactive, and armyCardsCreator is added last, so the whole layout exists before
    /// the component can wake when the UI is shown.
    /// </summary>
    armyCardsCreator Builder()
    {
        var ui = new GameObject("armyCardsUI");
        ui.SetActive(false);
        foreach (string t in new[] { "Points", "Name" }) Child(ui, "BaseCard/" + t, typeof(Text));
        foreach (string t in new[] { "Class", "numberSquad", "HP", "Leadership", "Speed", "Turn", "Shield", "Armor", "Turret", "ToTurn", "weap3number" })
            Child(ui, "BaseCard/" + t, typeof(TextMeshProUGUI));
        Child(ui, "BaseCard/favorite", typeof(Image));
        for (int i = 1; i <= 4; i++) Child(ui, "BaseCard/Weapon" + i);
        Child(ui, "Total/Value", typeof(Text));
        Child(ui, "RECAP/points2", typeof(Text));
        foreach (string f in new[] { "filter_frigates", "filter_light_cruiser", "filter_cruiser", "filter_heavy_cruiser", "filter_battleship" })
        {
            Child(ui, "Filters/" + f + "/IMP", typeof(Image), typeof(Button));
            Child(ui, "Filters/" + f + "/IMP/Text", typeof(Text));
        }
        Child(ui, "Filters/filter_heavy_cruiser/count", typeof(TextMeshProUGUI));
        Child(ui, "Filters/filter_battleship/count", typeof(TextMeshProUGUI));
        foreach (string t in new[] { "Return", "EquipButton", "addButton", "BaseBCard", "previous", "next", "previousBonus", "nextBonus" })
            Child(ui, t);
        return ui.AddComponent<armyCardsCreator>();
    }

    /// <summary>
    /// Built inactive like the fleet builder, and shown when a mission is clicked.
    /// </summary>
    static ObjectDetail Detail()
    {
        var ui = new GameObject("objectDetail");
        ui.SetActive(false);
        foreach (string tab in new[] { "main", "secondary" })
        {
            Child(ui, tab + "/bg");
            Child(ui, tab + "/Text", typeof(Text));
        }
        Child(ui, "Briefing/name", typeof(Text));
        Child(ui, "Briefing/Scroll View/Viewport/brief", typeof(TextMeshProUGUI));
        Child(ui, "portraitLeft");
        return ui.AddComponent<ObjectDetail>();
    }

    /// <summary>The object at path under root, made with its missing parents; the components go on the last one.</summary>
    static GameObject Child(GameObject root, string path, params Type[] types)
    {
        // Each segment is looked up among the direct children of the current object and created
        // when absent; the components go only on the final object.
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        foreach (Type type in types) t.gameObject.AddComponent(type);
        return t.gameObject;
    }
}
