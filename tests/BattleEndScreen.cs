using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the end of a battle and the way back: the battle level's objects that the end looks
/// up (the in-battle menu and its questions, the victory and defeat banners, the stats screen, the camera's shake),
/// the mission's objectives as a level holds them, and the scenes met after the level (the loading screen, the
/// menu's fakeMenu, the Victory screen, and the battle level again when it is resumed).
/// </summary>
public static class BattleEndScreen
{
    /// <summary>
    /// A battle level as BattleScene.Load makes it, in the scene named level, with the mission's objectives
    /// (player one's, then player two's, set before the armies are made, as a level holds them) and the end's
    /// objects; runs until both fleets are deployed.
    /// </summary>
    public static GameManager Load(gameMode.EGameMode mode, IEnumerable<(string prefab, int count)> p1, IEnumerable<(string prefab, int count)> p2,
        int turns = 6, gameMission.whoPlayFirst first = gameMission.whoPlayFirst.playerOneDecide, string level = "destruction",
        params (bool playerOne, missionObjective.objectiveType type)[] objectives)
    {
        BattleScene.Fleets(mode, p1, p2, turns);
        SceneManager.LoadScene(level);
        Engine.Frame();
        BattleScene.Build(first, turns);
        Add();
        gameMission mission = GameObject.Find("mission").GetComponent<gameMission>();
        for (int i = 0; i < objectives.Length; i++)
        {
            missionObjective objective = BattleScene.Obj("mission/objective" + i, typeof(missionObjective)).GetComponent<missionObjective>();
            objective.objType = objectives[i].type;
            objective.autoWin = true;
            (objectives[i].playerOne ? mission.player1objectives : mission.player2objectives).Add(objective);
        }
        if (!BattleScene.RunUntilDeployment()) throw new System.InvalidOperationException("the armies were not created");
        return GameManager.singleton;
    }

    /// <summary>Adds the end-of-battle objects to the level BattleScene made (all hidden until shown).</summary>
    public static void Add()
    {
        // the in-battle menu: its mission panel (the two objective texts first), then the questions it opens
        BattleScene.Obj("MainUI/Menu/Mission/objective1", typeof(TextMeshProUGUI));
        BattleScene.Obj("MainUI/Menu/Mission/objective2", typeof(TextMeshProUGUI));
        BattleScene.Obj("MainUI/Menu/Mission/title", typeof(Text));
        BattleScene.Obj("MainUI/Menu/Mission/icon1", typeof(Image));
        BattleScene.Obj("MainUI/Menu/Mission/icon2", typeof(Image));
        foreach (string p in new[] { "victory", "defeat" }) BattleScene.Obj("MainUI/" + p + "/banner/Text", typeof(Text));
        foreach (string p in new[] { "desc", "try", "ok", "percentage" })
            BattleScene.Obj("MainUI/statsScreen/Scroll View/Viewport/Panel/" + p, typeof(TextMeshProUGUI));
        foreach (string p in new[] { "Menu", "surrendAsk", "mainMenuAsk", "victory", "victory/banner", "defeat", "defeat/banner", "statsScreen" })
            BattleScene.Obj("MainUI/" + p).SetActive(false);
    }

    public static GameObject Shown(string path) { return GameObject.Find("MainUI").transform.Find(path).gameObject; }

    /// <summary>The text of the victory or defeat banner, null while it is hidden.</summary>
    public static string Banner(string which)
    {
        GameObject banner = Shown(which);
        return banner.activeSelf ? banner.transform.Find("banner/Text").GetComponent<Text>().text : null;
    }

    /// <summary>A column of the stats screen, one line a row.</summary>
    public static string[] Stats(string column)
    {
        return Shown("statsScreen/Scroll View/Viewport/Panel/" + column).GetComponent<TextMeshProUGUI>().text.Split('\n');
    }

    /// <summary>
    /// The current player ends his turn: the next button, through his phases, each time once what the phase
    /// starts (the banner, a morale check) is over, until play passes on.
    /// </summary>
    public static void EndTurn(GameManager gm)
    {
        GCPlayer player = gm.currentPlayer;
        int turn = gm.turn;
        for (int i = 0; i < 10 && gm.currentPlayer == player && gm.turn == turn && Banner("victory") == null && Banner("defeat") == null; i++)
        {
            gm.nextPhase();
            for (int f = 0; f < 30; f++) Engine.Frame();
            Engine.RunUntil(() => gm.CanAct, 90);
        }
    }

    /// <summary>Each of these ships takes as many hits as its hull points (through the RPC by which hits land).</summary>
    public static void Destroy(GameManager gm, params GameObject[] ships)
    {
        foreach (GameObject ship in ships)
            gm.photonView.RPC("inflictDamage", PhotonTargets.All, ship.GetPhotonView().viewID, ship.GetComponent<ShipProfile>().currentHP, 0, 0, false);
        Engine.Frame();
    }

    /// <summary>A click on the screen (it dismisses the victory or defeat banner).</summary>
    public static void Click()
    {
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    /// <summary>
    /// Plays the engine's part for the scenes loaded from now on: the loading screen's objects, the menu's fakeMenu,
    /// the Victory screen (its exit button), and the battle level when it is opened again. Stop it when done.
    /// </summary>
    public static void FollowScenes()
    {
        SceneManager.sceneLoaded -= Made;
        SceneManager.sceneLoaded += Made;
    }

    public static void StopFollowingScenes() { SceneManager.sceneLoaded -= Made; }

    static void Made(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "loading") LoadingScreen.Open();
        else if (scene.name == "menu") new GameObject("Menu", typeof(fakeMenu));
        else if (scene.name == "Victory")
        {
            new GameObject("Main Camera", typeof(Camera), typeof(GUILayer)).tag = "MainCamera";
            GameObject exit = new GameObject("Exit", typeof(GUIElement));
            exit.transform.position = new Vector3(0.5f, 0.2f, 0f);
            exit.transform.localScale = new Vector3(0.2f, 0.1f, 1f);
            new GameObject("victory", typeof(victoryScreen));
        }
        else if (scene.name == "destruction")
        {
            BattleScene.Build();
            Add();
        }
    }
}
