/*
 * These tests load a skirmish together with DialogueFixture's extra box parts, add scripted
 * dialogues as EventsManager events through On, and play them with frames and Click while reading
 * the box through Line and Shown. They check each pass type in turn: lines typed letter by letter,
 * the highlight, the pointer with its timer, the zoom and the victory. They also check that the AI
 * waits while a dialogue shows and that a played event leaves the list. The cutscene tests build a
 * skip button and a skipScene, then check the subtitles, skipping, the end on a timer, and what
 * nextLevelName and mapData receive. Static nextLevelName fields changed by a test are reset so
 * that later tests start from "menu".
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Dialogue;
using static DialogueFixture;

/// <summary>Scripted dialogues started by the level's events, cutscenes skipped to the next level, subtitles.</summary>
public class DialogueTests : GameTest
{
    static GameManager Skirmish()
    {
        GameManager gm = BattleScene.Load(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 3) },
            new[] { BattleScene.Card("CH_Murder"), BattleScene.Card("CH_Idolator", 2) });
        // Build runs after Load because it reaches the box and uiManager through
        // GameManager.singleton.
        DialogueFixture.Build();
        return gm;
    }

    /// <summary>
    /// Each call adds one event; by default it is for turn 0, phase 0, player 1 and no target
    /// object.
    /// </summary>
    static void On(EventsManager.IDeclencheur trigger, Dialogue dial, int turn = 0, int phase = 0, int player = 1, GameObject target = null)
    {
        GameObject.Find("EventsManager").GetComponent<EventsManager>().BFGEvents.Add(new EventsManager.BFGEvent
        {
            declencheur = trigger, dialogue = dial, turn = turn, turnPhase = phase, turnPlayer = player, targetObject = target
        });
    }

    [Fact]
    public void TheTurnsEventPlaysTheDialoguesPassesInOrderWhileTheAiWaits()
    {
        GameManager gm = Skirmish();
        GameObject lunar = BattleScene.P1.units[0], murder = BattleScene.P2.units[0];
        GameObject nextUnit = GameObject.Find("NextUnit");
        nextUnit.layer = 5; // UI
        // The highlight is expected at this position less 50 on each axis: 1500 − 50 = 1450 and
        // 100 − 50 = 50.
        nextUnit.transform.position = new Vector3(1500, 100, 0);
        Dialogue dial = Dialogue("dial_intro",
            Lines(ICharacters.Vanhammer, "intro_1", "intro_2"),
            Pass(IDialoguePassType.surbrillance, nextUnit, helperKey: "validate"),
            Pass(IDialoguePassType.pointage, murder, timer: 1f),
            Pass(IDialoguePassType.zoom, lunar),
            Pass(IDialoguePassType.victory));
        // Index 3 is the zoom pass, after the lines (0), the highlight (1) and the pointer (2);
        // Pass takes no zoom level, so it is set here.
        dial.dialoguePasses[3].zoomLevel = GameManager.cameraZoom.close;
        // The event fires in turn 1 for player 1, so reaching turn one starts the dialogue.
        On(EventsManager.IDeclencheur.turnPhase, dial, turn: 1);

        Assert.True(BattleScene.ToTurnOne());

        Assert.True(Box.dialogueDisplaying);
        Assert.True(gm.AI_Behaviour.IAIPaused);
        Assert.True(Shown("portraitLeft"));
        Assert.Equal("Vanhammer", Box.transform.Find("portraitLeft/Text").GetComponent<Text>().text);
        Assert.True(Engine.RunUntil(() => Line == "The enemy is in sight.", 60)); // typed a letter at a time
        // A few frames pass after the line is complete, so the click moves to the next line
        // instead of finishing this one.
        Frames(5);
        Click();
        Assert.StartsWith("G", Line);
        Click(); // while typing: the whole line at once
        Assert.Equal("Give your orders.", Line);
        // The third click ends the lines pass: the panel hides and the highlight pass shows.
        Click();
        Assert.False(Shown("Panel"));
        Assert.True(Shown("Surbrillance"));
        Assert.Equal(new Vector2(1450, 50), (Vector2)Box.transform.Find("Surbrillance").localPosition);
        Assert.Equal("Validate here.", Box.transform.Find("surbriText/Text").GetComponent<TextMeshProUGUI>().text);
        Click();
        Assert.True(Shown("Pointer"));
        // The pointer sits at the screen point of the target's model, offset by the same 50 on
        // each axis as the highlight.
        Vector2 onShip = (Vector2)Camera.main.WorldToScreenPoint(murder.transform.Find("modele3D").position) - new Vector2(50, 50);
        Assert.Equal(onShip, ((RectTransform)Box.transform.Find("Pointer")).anchoredPosition);
        Assert.True(Engine.RunUntil(() => !Shown("Pointer"), 40)); // a second, then the zoom
        Assert.Equal(GameManager.cameraZoom.close, gm.zoomLevel);
        // The zoom focuses halfway between the ship's root and its model.
        Assert.Equal((lunar.transform.position + lunar.transform.Find("modele3D").position) / 2, gm.mainCameraFocusPoint);
        Assert.True(Engine.RunUntil(() => !Box.dialogueDisplaying, 40));
        // The victory pass ends the dialogue, and the box hides and the AI resumes.
        Assert.False(Box.gameObject.activeSelf);
        Assert.False(gm.AI_Behaviour.IAIPaused);
        Frames(1);
        Assert.Equal(BattleScene.P1.prettyName + " won the battle!", gm.uiManager.transform.Find("victory/banner/Text").GetComponent<Text>().text);
        // A played event is removed from the list.
        Assert.Empty(GameObject.Find("EventsManager").GetComponent<EventsManager>().BFGEvents);
    }

    [Fact]
    public void ATurnsEventWaitsForItsPlayerAndTheAiWaitsForTheDialogue()
    {
        // Player two plays first, so player two's event must fire before player one's.
        GameManager gm = BattleScene.Load(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Murder") }, gameMission.whoPlayFirst.alwaysPlayerTwo);
        DialogueFixture.Build();
        Dialogue forP1 = Dialogue("dial_p1", Lines(ICharacters.noOne, "intro_1"));
        Dialogue forP2 = Dialogue("dial_p2", Lines(ICharacters.noOne, "intro_2"));
        On(EventsManager.IDeclencheur.turnPhase, forP1, turn: 1, player: 1);
        On(EventsManager.IDeclencheur.turnPhase, forP2, turn: 1, player: 2);
        Transform murder = BattleScene.P2.units[0].transform;
        Vector3 at = murder.position;

        // Deployment is ended by the validate button and the confirmation.
        gm.validateButton();
        gm.askDepYes();
        Assert.True(Engine.RunUntil(() => gm.currentPlayer != null, 60));
        Assert.Same(BattleScene.P2, gm.currentPlayer);
        Assert.True(Engine.RunUntil(() => Line == "Give your orders.", 60));
        // For 90 frames the enemy ship stays where it was while its dialogue shows, which shows
        // that the AI is waiting.
        Frames(90);
        Assert.Equal(at, murder.position);
        // Only player one's event is still waiting.
        Assert.Single(GameObject.Find("EventsManager").GetComponent<EventsManager>().BFGEvents);

        Click();
        Assert.False(Box.dialogueDisplaying);
        // Once the dialogue is closed, the AI moves the ship.
        Assert.True(Engine.RunUntil(() => murder.position != at, 300));
    }

    [Fact]
    public void AStartEventShowsALastLineWithTheNextPointerAndTheClickGoesPastThePointersPass()
    {
        GameManager gm = Skirmish();
        GameObject murder = BattleScene.P2.units[0];
        On(EventsManager.IDeclencheur.start, Dialogue("dial_start",
            Lines(ICharacters.noOne, "intro_1"),
            Pass(IDialoguePassType.pointage, murder, timer: 5f),
            Lines(ICharacters.Vanhammer, "intro_2")));

        // A start event fires on the first frame, without waiting for a turn.
        Frames(1);
        Assert.True(Box.dialogueDisplaying);
        Assert.True(Shown("Pointer"));
        Assert.True(Shown("Panel/skull")); // the narrator has no portrait
        Assert.False(Shown("portraitLeft"));
        Assert.True(Engine.RunUntil(() => Line == "The enemy is in sight.", 60));
        Frames(5);
        // The click goes past the pointer pass without waiting for its five-second timer.
        Click();
        Assert.False(Shown("Pointer"));
        Assert.True(Shown("portraitLeft"));
        Assert.True(Engine.RunUntil(() => Line == "Give your orders.", 60));
    }

    [Theory]
    [InlineData(IDialoguePassType.pointage)]
    [InlineData(IDialoguePassType.surbrillance)]
    [InlineData(IDialoguePassType.zoom)]
    public void APassWithNothingToShowGoesStraightToTheNext(IDialoguePassType type)
    {
        Skirmish();
        // Pass leaves the target null, so the pass has nothing to show and the lines after it come
        // straight away.
        Box.displayDialogue(Dialogue("dial", Pass(type, timer: 5f), Lines(ICharacters.noOne, "intro_2")));
        Assert.True(Shown("Panel"));
        Assert.True(Engine.RunUntil(() => Line == "Give your orders.", 60));
    }

    [Fact]
    public void ALineFollowedByAPointerPassWithNothingToPointAtIsShownAndTheClickGoesOn()
    {
        Skirmish();
        Box.displayDialogue(Dialogue("dial", Lines(ICharacters.noOne, "intro_1"), Pass(IDialoguePassType.pointage, timer: 5f), Lines(ICharacters.Vanhammer, "intro_2")));
        Assert.True(Engine.RunUntil(() => Line == "The enemy is in sight.", 60));
        Frames(5);
        Click();
        Assert.True(Engine.RunUntil(() => Line == "Give your orders.", 60));
    }

    [Fact]
    public void ASelectionEventShowsWhenItsShipIsSelected()
    {
        GameManager gm = Skirmish();
        GameObject sword = BattleScene.P1.units[1];
        On(EventsManager.IDeclencheur.selection, Dialogue("dial_escort", Lines(ICharacters.noOne, "intro_1")), target: sword);

        Assert.True(BattleScene.ToTurnOne());
        // Turn one selects the first ship, and its dialogue does not fire; only selecting the
        // sword starts it.
        Assert.Same(BattleScene.P1.units[0], gm.currentUnit);
        Assert.False(Box.dialogueDisplaying);
        gm.nextButton();
        Assert.Same(sword, gm.currentUnit);
        Assert.True(Box.dialogueDisplaying);
    }

    /// <summary>A cutscene level: its skip button (a frame of four images and a label), its subtitles, its skipScene.</summary>
    static skipScene Cutscene(string scene, string nextLevel, float timer)
    {
        // SceneManager.LoadScene takes effect on the next frame, so the frame passes before
        // objects are added to the new scene.
        SceneManager.LoadScene(scene);
        Frames(1);
        GameObject button = new GameObject("skipButton");
        GameObject frame = new GameObject("frame");
        frame.transform.SetParent(button.transform, false);
        for (int i = 0; i < 4; i++) new GameObject("image" + i, typeof(Image)).transform.SetParent(frame.transform, false);
        new GameObject("label", typeof(Text)).transform.SetParent(frame.transform, false);
        frame.SetActive(false);
        // The skipScene is added last, after its button exists.
        skipScene skip = new GameObject("cutscene").AddComponent<skipScene>();
        skip.nextLevel = nextLevel;
        skip.timer = timer;
        return skip;
    }

    [Fact]
    public void ACutsceneShowsItsSubtitlesAndItsSkipButtonOpensTheNextLevel()
    {
        skipScene skip = Cutscene("intro", "chap2", 0);
        GameObject lines = new GameObject("subtitles");
        new GameObject("text", typeof(TextMeshProUGUI)).transform.SetParent(lines.transform, false);
        subtitles subs = lines.AddComponent<subtitles>();
        subs.time = new System.Collections.Generic.List<float> { 0.5f, 1.5f };
        // The key "fake" is expected to show as empty text.
        subs.tradKey = new System.Collections.Generic.List<string> { "intro_1", "fake" };
        TextMeshProUGUI text = lines.GetComponentInChildren<TextMeshProUGUI>();

        Frames(16);
        Assert.Equal("The fleet gathers.", text.text);
        Frames(30);
        Assert.Equal("", text.text);

        Click();
        // The skip button's first image shows after a click and then fades in to full alpha.
        Image corner = GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).GetComponent<Image>();
        Assert.True(corner.gameObject.activeInHierarchy);
        Assert.True(Engine.RunUntil(() => corner.color.a == 1f, 30)); // faded in
        skip.skip();
        Frames(1);
        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        // After skipping, the loading scene opens chap2.
        LoadingScreen.Open();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "chap2", 60));
    }

    [Theory]
    [InlineData("intro", "chap2")]    // its own next level
    [InlineData("GameOver", "chap5")] // the game-over scene goes on to the level chosen when the battle was lost
    public void ACutsceneEndsByItselfWhenItsTimeIsUp(string scene, string level)
    {
        // The try/finally puts the static level fields back, since a failed assertion would
        // otherwise carry them into later tests.
        nextLevelName.levelAfterGameOver = "chap5";
        try
        {
            Cutscene(scene, "chap2", 1f);
            // After 25 frames the one-second timer has not run out yet.
            Frames(25);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "loading", 10));
            Assert.Equal(level, nextLevelName.levelName);
            // Only the GameOver scene marks the next level as coming from a game over.
            Assert.Equal(scene == "GameOver", nextLevelName.fromGameOver);
        }
        finally
        {
            nextLevelName.levelAfterGameOver = "menu";
            nextLevelName.fromGameOver = false;
            nextLevelName.levelName = "menu";
        }
    }

    [Theory]
    [InlineData("chap1", false)] // after the first chapter's cutscene the map starts anew
    [InlineData("chap2", true)]  // after the others it loads its save
    public void ACutsceneSkippedToTheCryptusMapTellsTheMapWhetherToLoadItsSave(string scene, bool loaded)
    {
        skipScene skip = Cutscene(scene, "Cryptus", 0);
        mapData map = new GameObject("mapData").AddComponent<mapData>();
        // vitria is set beforehand so that the skip can be seen clearing it.
        map.savedMapData.vitria = true;

        skip.skip();

        Assert.False(map.savedMapData.vitria);
        Assert.Equal(loaded, map.savedMapData.loaded);
        Assert.Equal("Cryptus", nextLevelName.levelName);
        // levelName is static, so it is put back to "menu" for the next test.
        nextLevelName.levelName = "menu";
    }
}
