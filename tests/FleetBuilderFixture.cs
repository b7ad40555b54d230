using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the fleet builder: the objects kept from the menu (GameSettings,
/// GameMode, ArmyListP1/P2, StoreManager, saveArmyDescription), the faction card sets (MapPlayer
/// objects "impCards"...) and the builder's UI tree with the names genericArmyCreator looks up.
/// </summary>
public static class FleetBuilderFixture
{
    /// <summary>The card sets by SkirmishCreation fleet index (0 imperium ... 5 chaos).</summary>
    public static readonly string[] Sets = { "impCards", "smCards", "tyCards", "ftCards", "necronCards", "chaosCards" };

    static readonly ArmyList.faction[] factions = { ArmyList.faction.imperium, ArmyList.faction.spaceMarines,
        ArmyList.faction.tyranids, ArmyList.faction.fleshTearer, ArmyList.faction.necron, ArmyList.faction.chaos };

    /// <summary>The menu's kept objects: the settings, the mode, both fleet holders, the store and the saved fleets.</summary>
    public static SkirmishCreation Menu(gameMode.EGameMode mode, int points, int p1Fleet = 0, int p2Fleet = 0)
    {
        var settings = new GameObject("GameSettings").AddComponent<SkirmishCreation>();
        settings.ArmyPoints = points;
        settings.P1Fleet = p1Fleet;
        settings.P2Fleet = p2Fleet;
        settings.Mission = "destruction";
        settings.Turns = 8;
        new GameObject("GameMode").AddComponent<gameMode>().gameModeVar = mode;
        new GameObject("ArmyListP1", typeof(ArmyList));
        new GameObject("ArmyListP2", typeof(ArmyList));
        new GameObject("StoreManager", typeof(StoreManager));
        new GameObject("ArmyDescription", typeof(saveArmyDescription));
        return settings;
    }

    /// <summary>
    /// One faction's cards: a battleship (365), a heavy cruiser (270), two cruisers (180, 190), a light
    /// cruiser (110), a squadron of three escorts (105) and one of two (80). Card ids are "&lt;set&gt;_&lt;kind&gt;".
    /// </summary>
    public static MapPlayer Cards(int fleet)
    {
        var set = new GameObject(Sets[fleet]).AddComponent<MapPlayer>();
        string p = Sets[fleet].Replace("Cards", "_");
        var bb = ShipProfile.shipCategory.battleship;
        var cr = ShipProfile.shipCategory.cruiser;
        var es = ShipProfile.shipCategory.escorter;
        set.shipCards.Add(Card(set, p + "battleship", 365, ShipProfile.EprettyCategory.battleship, bb, fleet, 1));
        set.shipCards.Add(Card(set, p + "heavy", 270, ShipProfile.EprettyCategory.heavyCruiser, cr, fleet, 1));
        set.shipCards.Add(Card(set, p + "cruiser1", 180, ShipProfile.EprettyCategory.cruiser, cr, fleet, 1));
        set.shipCards.Add(Card(set, p + "cruiser2", 190, ShipProfile.EprettyCategory.cruiser, cr, fleet, 1));
        set.shipCards.Add(Card(set, p + "light", 110, ShipProfile.EprettyCategory.lightCruiser, cr, fleet, 1));
        set.shipCards.Add(Card(set, p + "escorts3", 105, ShipProfile.EprettyCategory.escort, es, fleet, 3));
        set.shipCards.Add(Card(set, p + "escorts2", 80, ShipProfile.EprettyCategory.escort, es, fleet, 2));
        return set;
    }

    /// <summary>A faction's cards of its ships' own data (the prefabs the battle uses), a ship a card.</summary>
    public static MapPlayer ShipCards(int fleet, params string[] prefabs)
    {
        var set = new GameObject(Sets[fleet]).AddComponent<MapPlayer>();
        foreach (string prefab in prefabs)
        {
            var card = new GameObject(prefab).AddComponent<ShipCard>();
            card.transform.SetParent(set.transform, false);
            card.cardID = prefab;
            card.pointValue = Resources.Load<ShipProfile>(prefab).pointValue;
            card.prefabLinks.Add(Resources.Load<GameObject>(prefab));
            card.shipNames.Add(prefab);
            set.shipCards.Add(card.gameObject);
        }
        return set;
    }

    /// <summary>
    /// A ship card whose prefab links point at the Resources path of its ship (a placeholder: the
    /// real ship prefabs belong to the battle), with the profile fields the builder reads.
    /// </summary>
    static GameObject Card(MapPlayer set, string id, int points, ShipProfile.EprettyCategory pretty, ShipProfile.shipCategory category, int fleet, int ships)
    {
        ShipProfile profile = Resources.Load<ShipProfile>(id);
        profile.prettyCategory = pretty;
        profile.ShipCategory = category;
        profile.faction = factions[fleet];
        profile.shipPreview = Resources.Load<GameObject>("ShipPreviews/" + id);

        var card = new GameObject(id).AddComponent<ShipCard>();
        card.transform.SetParent(set.transform, false);
        card.cardID = id;
        card.pointValue = points;
        for (int i = 0; i < ships; i++)
        {
            card.prefabLinks.Add(profile.gameObject);
            card.shipNames.Add(id + " " + (i + 1));
        }
        return card.gameObject;
    }

    /// <summary>The builder's screen: its UI tree, the preview camera and the builder itself (Awake runs here).</summary>
    public static genericArmyCreator Builder()
    {
        new GameObject("previewCam");
        Transform root = new GameObject("ArmyCreator").transform;

        foreach (string n in new[] { "Points", "Name" }) Add<Text>(root, "BaseCard/" + n);
        foreach (string n in new[] { "Class", "numberSquad", "HP", "Leadership", "Speed", "Turn", "Shield", "Armor", "Turret", "ToTurn", "weap3number" })
            Add<TextMeshProUGUI>(root, "BaseCard/" + n);
        for (int i = 1; i <= 4; i++)
        {
            string weapon = "BaseCard/Weapon" + i + "/";
            foreach (string n in new[] { "Force/Text", "Type", "Range" }) Add<TextMeshProUGUI>(root, weapon + n);
            foreach (string n in new[] { "Icon", "Arc", "Slot" }) Add<Image>(root, weapon + n);
            foreach (string n in new[] { "NoArc", "OrdTypes" }) Node(root, weapon + n);
        }

        foreach (string f in new[] { "filter_frigates", "filter_light_cruiser", "filter_cruiser", "filter_heavy_cruiser", "filter_battleship" })
        {
            Add<Image>(root, "Filters/" + f + "/IMP");
            Add<Button>(root, "Filters/" + f + "/IMP");
            Add<Text>(root, "Filters/" + f + "/IMP/Text");
        }
        Add<TextMeshProUGUI>(root, "Filters/filter_heavy_cruiser/count");
        Add<TextMeshProUGUI>(root, "Filters/filter_battleship/count");

        Add<Image>(root, "changeFleet/Image");
        Add<Text>(root, "Total/Value");
        Add<Text>(root, "player");
        foreach (string n in new[] { "fleetChoice", "Return", "next", "previous", "save", "load" }) Node(root, n);

        Add<Text>(root, "RECAP/points2");
        for (int i = 1; i <= 4; i++)
        {
            string line = "RECAP/Panel/armyLine" + i;
            Add<armyLine>(root, line);
            foreach (string n in new[] { "Name", "Points", "Class", "Text" }) Add<Text>(root, line + "/Image/" + n);
            Node(root, line + "/Image/Image");
            Add<Button>(root, line + "/Delete");
            Add<deleteArmyButton>(root, line + "/Delete");
        }
        Node(root, "RECAP/UP");
        Node(root, "RECAP/DOWN");

        Add<InputField>(root, "saveArmy/armyName");

        for (int i = 1; i <= 5; i++)
        {
            string line = "loadArmy/Panel/armyLine" + i;
            Add<armySave>(root, line);
            Add<Button>(root, line + "/Image");
            Add<armyLoadLine>(root, line + "/Image");
            Add<TextMeshProUGUI>(root, line + "/Image/Name");
            Add<TextMeshProUGUI>(root, line + "/Image/Points");
            Add<Image>(root, line + "/Image/Icon");
            Node(root, line + "/Image/Text");
            Add<Button>(root, line + "/Delete");
            Add<deleteArmySave>(root, line + "/Delete");
        }
        Node(root, "loadArmy/UP");
        Node(root, "loadArmy/DOWN");

        foreach (string panel in new[] { "fleetChoice", "RECAP", "saveArmy", "loadArmy" }) root.Find(panel).gameObject.SetActive(false);

        var builder = root.gameObject.AddComponent<genericArmyCreator>();
        builder.ftLocked = Node(root, "fleetChoice/FT/locked").gameObject;
        builder.ncLocked = Node(root, "fleetChoice/Necron/locked").gameObject;
        builder.chLocked = Node(root, "fleetChoice/Chaos/locked").gameObject;
        builder.armySprite = Enumerable.Range(1, 6).Select(i => Resources.Load<Sprite>("UI/army" + i)).ToArray();
        builder.spritesWeap = Enumerable.Range(0, 16).Select(i => new Sprite()).ToArray();
        builder.spritesArcOfFire = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();
        builder.spritesSlot = Enumerable.Range(0, 3).Select(i => new Sprite()).ToArray();
        return builder;
    }

    /// <summary>The kept menu objects, every faction's cards and the builder, then the first frame (the Starts).</summary>
    public static genericArmyCreator Open(gameMode.EGameMode mode, int points, int p1Fleet = 0, int p2Fleet = 0)
    {
        Menu(mode, points, p1Fleet, p2Fleet);
        for (int fleet = 0; fleet < Sets.Length; fleet++) Cards(fleet);
        genericArmyCreator builder = Builder();
        Engine.Frame();
        return builder;
    }

    /// <summary>Runs frames until the card being added has joined the fleet's points (the slide takes about half a second).</summary>
    public static void AddShownCard(genericArmyCreator builder)
    {
        int before = builder.currentArmy;
        int cost = builder.shipCard.GetComponent<ShipCard>().pointValue;
        builder.addCardToArmy();
        Engine.RunUntil(() => builder.currentArmy == before + cost, 60);
    }

    public static string Text(genericArmyCreator builder, string path)
    {
        return builder.transform.Find(path).GetComponent<Text>().text;
    }

    public static List<string> Ids(IEnumerable<GameObject> cards)
    {
        return cards.Select(c => c.GetComponent<ShipCard>().cardID).ToList();
    }

    static T Add<T>(Transform root, string path) where T : Component
    {
        return Node(root, path).gameObject.AddComponent<T>();
    }

    static Transform Node(Transform root, string path)
    {
        Transform t = root;
        foreach (string name in path.Split('/'))
        {
            Transform child = t.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(t, false);
            }
            t = child;
        }
        return t;
    }
}
