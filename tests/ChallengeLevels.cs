using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for a challenge run and the training exams: the menu's Challenge object and the
/// fleet builder with imperial cards linked to the battle's ship data; the loading screen and the levels
/// (challenge "CH_..." and exam "examen_NN" scenes) made when their scene is loaded, each with the battle
/// level of BattleScene, its GameCreator (the enemy fleet from ArmyDep/CH_raiders, and in an exam the
/// player's from ArmyDep/IM_patrol) and the end screens the battle's end looks up.
/// </summary>
public static class ChallengeLevels
{
    public const string Enemy = "CH_raiders";

    /// <summary>Makes each level as its scene is loaded (until Stop).</summary>
    public static void Follow()
    {
        SceneManager.sceneLoaded -= Loaded;
        SceneManager.sceneLoaded += Loaded;
    }

    public static void Stop() { SceneManager.sceneLoaded -= Loaded; }

    /// <summary>The menu's objects for a challenge run, its Challenge with these battles, and the fleet builder (Starts run).</summary>
    public static genericArmyCreator Builder(int points, params string[] battles)
    {
        FleetBuilderFixture.Menu(gameMode.EGameMode.challenge, points);
        new GameObject("Challenge").AddComponent<Challenge>().ChallengeBattles.AddRange(battles);
        MapPlayer imperium = new GameObject(FleetBuilderFixture.Sets[0]).AddComponent<MapPlayer>();
        imperium.shipCards.Add(Card(imperium, "IM_Lunar", 180, "Lord Daros"));
        imperium.shipCards.Add(Card(imperium, "IM_Sword", 105, "Sword 1", "Sword 2", "Sword 3"));
        for (int fleet = 1; fleet < FleetBuilderFixture.Sets.Length; fleet++) FleetBuilderFixture.Cards(fleet);
        genericArmyCreator builder = FleetBuilderFixture.Builder();
        Engine.Frame();
        return builder;
    }

    /// <summary>
    /// A card whose links stand for the ship's prefab: named like its ship data (the battle instantiates that
    /// prefab by this name), with the profile fields the builder shows and no weapons.
    /// </summary>
    static GameObject Card(MapPlayer set, string prefab, int points, params string[] names)
    {
        ShipProfile data = Resources.Load<GameObject>(prefab).GetComponent<ShipProfile>();
        ShipProfile link = Resources.Load<ShipProfile>("ShipCards/" + prefab);
        link.prettyCategory = data.prettyCategory;
        link.ShipCategory = data.ShipCategory;
        link.faction = data.faction;
        link.shipPreview = Resources.Load<GameObject>("ShipPreviews/" + prefab);

        ShipCard card = new GameObject(prefab).AddComponent<ShipCard>();
        card.transform.SetParent(set.transform, false);
        card.cardID = prefab;
        card.pointValue = points;
        foreach (string name in names)
        {
            card.prefabLinks.Add(link.gameObject);
            card.shipNames.Add(name);
        }
        return card.gameObject;
    }

    static void Loaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "loading")
        {
            LoadingScreen.Open();
        }
        else if (scene.name.StartsWith("CH_") || scene.name.StartsWith("examen_"))
        {
            Level(scene.name);
        }
    }

    /// <summary>A level at once: made in the current scene, named so, the GameManager's Start run.</summary>
    public static void Level(string name)
    {
        BattleScene.Add<GameCreator>("GameCreator", c =>
        {
            if (name.StartsWith("examen_")) c.armyDepP1.Add("IM_patrol");
            c.armyDepP2.Add(Enemy);
        });
        BattleScene.Build(gameMission.whoPlayFirst.alwaysPlayerOne);
        GameObject.Find("mission").GetComponent<gameMission>().missionID = name;

        // the battle's end: the result banners, the stats and challenge screens, the surrender question
        foreach (string banner in new[] { "victory", "defeat", "surrendAsk" }) BattleScene.Obj("MainUI/" + banner).SetActive(false);
        foreach (string column in new[] { "desc", "try", "ok", "percentage" })
            BattleScene.Obj("MainUI/statsScreen/Scroll View/Viewport/Panel/" + column, typeof(TextMeshProUGUI));
        BattleScene.Obj("MainUI/statsScreen").SetActive(false);
        BattleScene.Obj("MainUI/challengeScreen/Title", typeof(TextMeshProUGUI));
        foreach (string text in new[] { "Desc", "List" })
            BattleScene.Obj("MainUI/challengeScreen/Scroll View/Viewport/Panel/" + text, typeof(TextMeshProUGUI));
        BattleScene.Obj("MainUI/challengeScreen").SetActive(false);
        // the dialogue box's other overlays
        foreach (string part in new[] { "Black", "Surbrillance", "Pointer", "Panel/skull" }) BattleScene.Obj("DialogueUI/" + part);
        BattleScene.Obj("DialogueUI/portraitLeft/Text", typeof(Text));

        // an exam's closing dialogue, shown when its goal is met
        if (name.StartsWith("examen_"))
            BattleScene.Obj("exam_goal", typeof(Dialogue)).GetComponent<Dialogue>().dialoguePasses.Add(
                new Dialogue.dialoguePass { passType = Dialogue.IDialoguePassType.victory });
    }

    /// <summary>Runs frames until the level of this name has both players' fleets.</summary>
    public static bool RunUntilLevel(string name, int maxFrames = 120)
    {
        return Engine.RunUntil(() => SceneManager.GetActiveScene().name == name && GameManager.singleton != null
            && GameManager.singleton.originalP2 != null, maxFrames);
    }

    /// <summary>A quick click (or tap) anywhere.</summary>
    public static void Click()
    {
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }
}
