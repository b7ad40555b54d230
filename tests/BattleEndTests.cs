/*
 * Drives battles built by BattleEndScreen and BattleScene to their end and checks what the game
 * shows and keeps afterwards: the victory or defeat banner and its text, the objectives marked
 * succeeded, the destroyed-ship counts on the stats screen, surrender, and the way out through the
 * stats screen to the menu or the Victory scene. Each test loads a level, reaches turn one with
 * ToTurnOne, then destroys ships through the inflictDamage RPC or ends turns with EndTurn. Scenes
 * loaded after the battle need FollowScenes hooked first so that their objects exist, and Dispose
 * unhooks it.
 */
using System;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The end of a battle: its winner, the stats screen, surrender, and the way back to the menu.</summary>
public class BattleEndTests : GameTest, IDisposable
{
    /// <summary>
    /// Passed as Load's objectives: one bestPoints objective for each player, player one's first,
    /// so these are player1objectives[0] and player2objectives[0] in the skirmish test.
    /// </summary>
    static readonly (bool, missionObjective.objectiveType)[] BestPoints =
        { (true, missionObjective.objectiveType.bestPoints), (false, missionObjective.objectiveType.bestPoints) };

    /// <summary>
    /// FollowScenes adds its handler to the static SceneManager.sceneLoaded event, so it is removed
    /// before the base Dispose; otherwise it would still build menu or level objects during the
    /// next test.
    /// </summary>
    void IDisposable.Dispose()
    {
        BattleEndScreen.StopFollowingScenes();
        Dispose();
    }

    /// <summary>The rows of the stats screen that count destroyed ships (player one's, then player two's).</summary>
    static string[] DestroyedShips()
    {
        // Both columns come from the same stats panel and are split on newlines, so index i of
        // desc and of percentage belong to the same row.
        string[] desc = BattleEndScreen.Stats("desc"), counts = BattleEndScreen.Stats("percentage");
        // Only the second space-separated word of the localized Stats/destroyedShips text is
        // compared with the desc column.
        string row = ScriptLocalization.Get("Stats/destroyedShips").Split(' ')[1];
        // Each row whose description equals that word yields its count; the skirmish test expects
        // {"2","0"}: player one destroyed both Idolators and player two destroyed nothing.
        return Enumerable.Range(0, desc.Length).Where(i => desc[i] == row).Select(i => counts[i]).ToArray();
    }

    [Fact]
    public void ASkirmishWonByTheMissionsObjectiveShowsItsStatsThenTheMenu()
    {
        GameManager gm = BattleEndScreen.Load(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Idolator", 2) }, objectives: BestPoints);
        Assert.True(BattleScene.ToTurnOne());
        // Reaching turn one has already written the skirmish save file, and the end of the battle
        // must remove it.
        Assert.True(File.Exists(Path.Combine(dataDir, "bfglbatskirmish.dat")));

        BattleEndScreen.Destroy(gm, BattleScene.P2.units.ToArray());
        Assert.Null(BattleEndScreen.Banner("victory")); // decided when the player hands over
        // EndTurn stops stepping phases once a banner is up, so it does not play on past the end.
        BattleEndScreen.EndTurn(gm);

        // The bestPoints objectives decide the winner: player one's objective succeeds and player
        // two's does not.
        Assert.Equal("Player One " + ScriptLocalization.UI.wonBattle, BattleEndScreen.Banner("victory"));
        Assert.True(gm.mission.player1objectives[0].succeeded);
        Assert.False(gm.mission.player2objectives[0].succeeded);
        // One click dismisses the banner and opens the stats screen.
        BattleEndScreen.Click();
        Assert.Null(BattleEndScreen.Banner("victory"));
        Assert.True(BattleEndScreen.Shown("statsScreen").activeSelf);
        Assert.Equal(new[] { "2", "0" }, DestroyedShips());

        // The handler is hooked before ValidateEndOfStats, so the loading screen and the menu's
        // fakeMenu exist when those scenes load.
        BattleEndScreen.FollowScenes();
        gm.ValidateEndOfStats();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "menu", 60));
        // Going back to the menu deletes every battle file with the bfglbat prefix and empties the
        // kept stats and both ArmyLists.
        Assert.Empty(Directory.GetFiles(dataDir, "bfglbat*"));
        Assert.Equal(0, BattleSave.BattleData.savedBattleStats.playersData[0].numberOfShipDestroyed);
        Assert.Empty(GameObject.Find("ArmyListP1").GetComponent<ArmyList>().shipPrefabs);
        Assert.Empty(GameObject.Find("ArmyListP2").GetComponent<ArmyList>().shipPrefabs);
    }

    /// <summary>
    /// Each case plays player one's turn 1, then player two's, and then reads both banners; the
    /// limit is 1 or 2 turns.
    /// </summary>
    [Theory]
    [InlineData(1, true, "victory")]  // the last turn played: player one has the points
    [InlineData(1, false, "defeat")]  // the last turn played: no points either side, a draw
    [InlineData(2, true, null)]       // one turn of two played: the battle goes on
    public void TheTurnLimitReachedDecidesOnPoints(int turns, bool playerOneDestroysAShip, string banner)
    {
        GameManager gm = BattleEndScreen.Load(gameMode.EGameMode.hotseatbattle,
            new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Idolator", 2) }, turns);
        Assert.True(BattleScene.ToTurnOne());
        // Only one of the two Idolators is destroyed, so player two still has a ship.
        if (playerOneDestroysAShip) BattleEndScreen.Destroy(gm, BattleScene.P2.units[0]);

        BattleEndScreen.EndTurn(gm);
        // After player one's turn, play passes to player two and no banner is shown, whatever the
        // limit.
        Assert.Same(BattleScene.P2, gm.currentPlayer);
        Assert.Null(BattleEndScreen.Banner("victory") ?? BattleEndScreen.Banner("defeat"));
        BattleEndScreen.EndTurn(gm);

        // turn reads 2 after both players have played turn 1, even with a limit of 1, so the
        // banners, not the counter, show whether the battle is over.
        Assert.Equal(2, gm.turn);
        // A draw uses the defeat banner with the drawBattle text and no player name; both banners
        // are checked, so the other one must stay hidden.
        string expected = banner == "victory" ? "Player One " + ScriptLocalization.UI.wonBattle : ScriptLocalization.UI.drawBattle;
        Assert.Equal(banner == "victory" ? expected : null, BattleEndScreen.Banner("victory"));
        Assert.Equal(banner == "defeat" ? expected : null, BattleEndScreen.Banner("defeat"));
    }

    [Theory]
    [InlineData(gameMode.EGameMode.campaign, true, 1)]  // player two's fleet destroyed: player one wins at once
    [InlineData(gameMode.EGameMode.campaign, false, 2)] // player one's fleet destroyed: player two wins at once
    [InlineData(gameMode.EGameMode.skirmish, true, 0)]  // a skirmish leaves it to the mission's objectives and the turn limit
    public void ADestroyedFleetLoses(gameMode.EGameMode mode, bool playerTwoDestroyed, int winner)
    {
        GameManager gm = BattleEndScreen.Load(mode, new[] { BattleScene.Card("IM_Sword", 2) }, new[] { BattleScene.Card("CH_Idolator", 2) });
        Assert.True(BattleScene.ToTurnOne());
        // checkInstantVictory gives the winning player, or null while both fleets still have
        // ships.
        Assert.Null(gm.checkInstantVictory());

        BattleEndScreen.Destroy(gm, (playerTwoDestroyed ? BattleScene.P2 : BattleScene.P1).units.ToArray());

        // winner 0 maps to null: in a skirmish a wiped-out fleet produces no instant winner.
        Assert.Same(winner == 1 ? BattleScene.P1 : winner == 2 ? BattleScene.P2 : null, gm.checkInstantVictory());
    }

    [Fact]
    public void AWipedOutFleetLosesThoughTheOtherSideHasReinforcementsQueued()
    {
        // The level is built by hand instead of through Load, so that a ship can be added after
        // the level's objects and before the armies are made.
        BattleScene.Fleets(gameMode.EGameMode.campaign, new[] { BattleScene.Card("IM_Sword", 2) }, new[] { BattleScene.Card("CH_Idolator", 2) });
        SceneManager.LoadScene("destruction");
        Engine.Frame();
        BattleScene.Build();
        // a ship of player one's that the level holds back, to come in later
        ShipProfile reinforcement = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("IM_Sword")).GetComponent<ShipProfile>();
        // The extra Sword is held back as player one's reinforcement; once player two's deployed
        // ships are gone, player one must still be named the winner.
        reinforcement.reinforcement = true;
        reinforcement.preExistForPlayer1 = true;
        Assert.True(BattleScene.RunUntilDeployment());
        Assert.True(BattleScene.ToTurnOne());
        GameManager gm = BattleScene.Manager;

        BattleEndScreen.Destroy(gm, BattleScene.P2.units.ToArray());

        Assert.Same(BattleScene.P1, gm.checkInstantVictory());
    }

    [Theory]
    [InlineData(gameMode.EGameMode.hotseatbattle, gameMission.whoPlayFirst.alwaysPlayerOne, "victory", "Player Two")]
    [InlineData(gameMode.EGameMode.hotseatbattle, gameMission.whoPlayFirst.alwaysPlayerTwo, "victory", "Player One")]
    [InlineData(gameMode.EGameMode.skirmish, gameMission.whoPlayFirst.alwaysPlayerOne, "defeat", "Player Two")]
    public void SurrenderGivesTheWinToTheOtherSide(gameMode.EGameMode mode, gameMission.whoPlayFirst first, string banner, string winner)
    {
        // The current player surrenders: in hot-seat the other player's name goes on the victory
        // banner, while in a skirmish player one's surrender is shown on the defeat banner.
        GameManager gm = BattleEndScreen.Load(mode, new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Murder") }, first: first);
        Assert.True(BattleScene.ToTurnOne());

        // surrend only opens the menu and its question; the surrender takes effect with surrendOK.
        gm.surrend();
        Assert.True(BattleEndScreen.Shown("Menu").activeSelf);
        Assert.True(BattleEndScreen.Shown("surrendAsk").activeSelf);
        gm.surrendOK();
        // One frame lets the question close and the banner appear.
        Engine.Frame();

        Assert.False(BattleEndScreen.Shown("surrendAsk").activeSelf);
        Assert.Equal(winner + " " + ScriptLocalization.UI.wonBattle, BattleEndScreen.Banner(banner));
    }

    [Fact]
    public void TheCampaignsLastBattleWonClearsItsSaveAndOpensTheVictoryScreenWhichExitsToTheMenu()
    {
        GameManager gm = BattleEndScreen.Load(gameMode.EGameMode.campaign,
            new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Idolator", 2) }, level: "MP_21");
        Assert.True(BattleScene.ToTurnOne());
        Assert.True(File.Exists(Path.Combine(dataDir, "bfglbatcampaign.dat")));
        BattleEndScreen.Destroy(gm, BattleScene.P2.units.ToArray());
        BattleEndScreen.EndTurn(gm);
        Assert.True(BattleEndScreen.Shown("victory").activeSelf);

        BattleEndScreen.FollowScenes();
        // The click dismisses the banner before ValidateEndOfStats leaves the stats screen.
        BattleEndScreen.Click();
        gm.ValidateEndOfStats();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Victory", 60));
        Assert.Empty(Directory.GetFiles(dataDir, "bfglbat*"));

        // A touch and the mouse are both set to the same point, aimed at the Exit object that
        // FollowScenes places around viewport (0.5, 0.2).
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(960f, 216f) });
        Input.SetMousePosition(new Vector3(960f, 216f, 0f));
        Engine.Frame();
        Engine.Frame();
        // The menu must be the active scene within the two frames that follow the press.
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
    }
}
