/*
 * Drives a challenge run the way a player would: the fleet builder starts it, each battle ends
 * through GameManager's end handlers, and the end screens are clicked through to the next scene.
 * For the test's whole life, ChallengeLevels builds each "CH_" level and the loading screen as
 * their scenes load, and every RunUntilLevel wait depends on that. The run's state is checked in
 * three places: the Challenge object, the run and fleet files under dataDir, and the
 * "ChallengeDone" player pref, whose expected string Progress builds.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A challenge run, from the fleet builder through its battles to the next one or back to the menu.</summary>
public class ChallengeTests : GameTest, IDisposable
{
    /// <summary>
    /// Five of the twenty missions in slots, one from each prefix group; their names start with
    /// "CH_", so ChallengeLevels builds them when they load.
    /// </summary>
    static readonly string[] battles = { "CH_IM_1", "CH_SM_2", "CH_TY_3", "CH_NC_4", "CH_CH_1" };

    /// <summary>The missions in the order of the "ChallengeDone" slots.</summary>
    static readonly string[] slots = { "CH_IM_1", "CH_IM_2", "CH_IM_3", "CH_IM_4", "CH_SM_1", "CH_SM_2", "CH_SM_3", "CH_SM_4",
        "CH_TY_1", "CH_TY_2", "CH_TY_3", "CH_TY_4", "CH_NC_1", "CH_NC_2", "CH_NC_3", "CH_NC_4", "CH_CH_1", "CH_CH_2", "CH_CH_3", "CH_CH_4" };

    static string Progress(string mission, char slot)
    {
        // IndexOf gives -1 for a mission not in slots, and new string('0', -1) then throws.
        // Otherwise the result is 20 characters with the slot char at the mission's index:
        // "CH_SM_2" (index 5) with '1' gives five zeros, '1', then fourteen zeros.
        int i = Array.IndexOf(slots, mission);
        return new string('0', i) + slot + new string('0', 19 - i);
    }

    /// <summary>
    /// The run tests expect both files to be written when a run starts and deleted when it ends.
    /// </summary>
    string RunFile { get { return Path.Combine(dataDir, "bfglchallenge.dat"); } }
    string FleetFile { get { return Path.Combine(dataDir, "bfglchallengeArmy.dat"); } }

    /// <summary>
    /// Follow takes the handler off before adding it, so constructing the class again never builds
    /// a level twice.
    /// </summary>
    public ChallengeTests() { ChallengeLevels.Follow(); }

    void IDisposable.Dispose()
    {
        // The scene-loaded handler is static, so it has to come off first; left on, it would still
        // build the levels that later tests load.
        ChallengeLevels.Stop();
        Dispose();
    }

    /// <summary>The player picks a Lunar and a squadron of Swords and starts the run; runs until its first battle is set up.</summary>
    static string StartRun()
    {
        // Each AddShownCard adds the card the current filter shows; the fleet asserted later is a
        // Lunar followed by three Swords.
        genericArmyCreator builder = ChallengeLevels.Builder(1000, battles);
        builder.filterCruiser();
        FleetBuilderFixture.AddShownCard(builder);
        builder.filterCruiser();
        builder.filterEscort();
        FleetBuilderFixture.AddShownCard(builder);
        builder.setArmyAndLaunchBattle();
        // setArmyAndLaunchBattle leaves the first battle's name in nextLevelName, so it is read
        // here, before waiting for that level to be built.
        string first = nextLevelName.levelName;
        Assert.True(ChallengeLevels.RunUntilLevel(first));
        return first;
    }

    /// <summary>The player clicks the result banner away, validates the stats, then closes the challenge screen.</summary>
    static TextMeshProUGUI[] CloseEndScreens()
    {
        GameManager gm = GameManager.singleton;
        Transform ui = gm.uiManager.transform;
        // Either banner counts, so the same helper serves a win, a loss and a surrender; the click
        // must then bring up the stats screen.
        Assert.True(Engine.RunUntil(() => ui.Find("victory").gameObject.activeSelf || ui.Find("defeat").gameObject.activeSelf, 30));
        ChallengeLevels.Click();
        Assert.True(ui.Find("statsScreen").gameObject.activeSelf);
        gm.ValidateEndOfStats();
        Assert.True(Engine.RunUntil(() => ui.Find("challengeScreen").gameObject.activeSelf, 30));
        // Texts are gathered with inactive children included and before EndOfChallengeScreen
        // closes the screen. In hierarchy order, as ChallengeLevels.Level builds it, [0] is the
        // title and [1] the description.
        TextMeshProUGUI[] texts = ui.Find("challengeScreen").GetComponentsInChildren<TextMeshProUGUI>(true);
        gm.EndOfChallengeScreen();
        // Closing the challenge screen always goes through the loading scene, whatever level comes
        // next.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "loading", 10));
        return texts;
    }

    static string[] Prefabs(GCPlayer player) { return player.units.Select(s => s.GetComponent<SavableAsset>().prefabName).ToArray(); }

    [Fact]
    public void AWonBattleLoadsTheNextChallengeWithTheSavedFleetAndCountsTheTurn()
    {
        string first = StartRun();
        GameManager gm = BattleScene.Manager;
        Assert.Contains(first, battles);
        Assert.Equal(gameMode.EGameMode.challenge, gm.mode.gameModeVar);
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, Prefabs(BattleScene.P1));
        Assert.Equal(new[] { "CH_Murder", "CH_Idolator", "CH_Idolator" }, Prefabs(BattleScene.P2));
        XElement run = XDocument.Load(RunFile).Root;
        Assert.Equal(1, (int)run.Element("ChallengeTurn"));
        Assert.Equal(first, (string)run.Element("CurrentChallenge"));
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, XDocument.Load(FleetFile).Root.Element("ShipPrefabs").Elements().Select(e => e.Value));
        Assert.True(BattleScene.ToTurnOne());

        gm.endBattle(BattleScene.P1); // the battle is won
        TextMeshProUGUI[] screen = CloseEndScreens();

        Assert.Equal("Challenge 1 / 5", screen[0].text);
        Assert.Equal("battleUI/challengeVictory", screen[1].text);
        // '1' marks only the first mission's own slot as won.
        Assert.Equal(Progress(first, '1'), PlayerPrefs.GetString("ChallengeDone"));
        string second = nextLevelName.levelName;
        Assert.Contains(second, battles);
        Assert.NotEqual(first, second);
        Assert.Equal(2, Challenge.singleton.ChallengeTurn);
        run = XDocument.Load(RunFile).Root;
        Assert.Equal(2, (int)run.Element("ChallengeTurn"));
        // The next mission is recorded as done as soon as it is picked, alongside the one just
        // won.
        Assert.Equal(new[] { first, second }, run.Element("ChallengeDone").Elements().Select(e => e.Value));

        // the next battle: the player's fleet, emptied at the end of the last one, comes back from the fleet file
        Assert.True(ChallengeLevels.RunUntilLevel(second));
        // A different GameManager shows that the next level was built anew rather than reused.
        Assert.NotSame(gm, BattleScene.Manager);
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, Prefabs(BattleScene.P1));
        Assert.Equal(new[] { "Lord Daros", "Sword 1", "Sword 2", "Sword 3" }, BattleScene.P1.units.Select(s => s.GetComponent<ShipProfile>().shipName));
        Assert.Equal(3, BattleScene.P1.units[1].GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count);
    }

    [Fact]
    public void AChallengeBattleTakesItsSunsRegionFromTheOrbitAndNotFromARoll()
    {
        StartRun();
        Assert.True(BattleScene.ToTurnOne());

        Assert.Equal(GameManager.spaceRegion.deepSpace, BattleScene.Manager.solarRegion);
    }

    [Fact]
    public void AShotAtTheSecondShipOfTheEnemyDeploymentTakesThatShipsHullAndNoOthers()
    {
        StartRun();
        Assert.True(BattleScene.ToTurnOne());
        GameManager gm = BattleScene.Manager;
        GameObject lunar = BattleScene.P1.units[0], murder = BattleScene.P2.units[0], idolator = BattleScene.P2.units[1], other = BattleScene.P2.units[2];

        // the Lunar's battery scores two hits on the first Idolator: its shield stops one, the other takes its only hull point
        gm.selectWeapon(lunar.GetComponent<ShipProfile>().starboardWeapons[0], null);
        gm.photonView.RPC("shootWithDamageRPC", PhotonTargets.All, lunar.GetPhotonView().viewID, idolator.GetPhotonView().viewID, 2);
        Engine.Frame();

        // A destroyed Unity object compares as false, so this checks that the Idolator was
        // removed.
        Assert.False(idolator);
        Assert.Equal(new[] { murder, other }, BattleScene.P2.units);
        Assert.Equal(8, murder.GetComponent<ShipProfile>().currentHP);
        Assert.Equal(1, other.GetComponent<ShipProfile>().currentHP);
    }

    [Fact]
    public void ARunResumedFromTheMenuAfterARestartOpensItsCurrentBattleWithItsFleet()
    {
        string first = StartRun();

        // The run and fleet files written by StartRun survive Reset, and resumeChallenge opens the
        // saved current battle from them.
        Engine.Reset(); // the program started again, in the menu
        nextLevelName.levelName = "menu";
        ChallengeLevels.Builder(1000, battles);
        new GameObject("Menu", typeof(fakeMenu));
        fakeMenu.singleton.resumeChallenge();

        Assert.True(ChallengeLevels.RunUntilLevel(first));
        Assert.Equal(first, Challenge.singleton.CurrentChallenge);
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, Prefabs(BattleScene.P1));
    }

    /// <summary>
    /// The rows trace the played mission's slot: a loss turns '0' into '2' but leaves a won '1'
    /// unchanged, and a win at turn 5 turns '2' into '1'. Either way the run ends and both files
    /// are removed.
    /// </summary>
    [Theory]
    [InlineData(false, 1, '0', '2', "battleUI/challengeFail")]
    [InlineData(false, 3, '1', '1', "battleUI/challengeFail")] // a mission once won stays won
    [InlineData(true, 5, '2', '1', "battleUI/challengeComplete")]
    public void ALossOrTheFifthWinEndsTheRunAndGoesBackToTheMenu(bool victory, int turn, char before, char after, string text)
    {
        string mission = StartRun();
        Challenge.singleton.ChallengeTurn = turn;
        PlayerPrefs.SetString("ChallengeDone", Progress(mission, before));
        Assert.True(BattleScene.ToTurnOne());

        if (victory) BattleScene.Manager.endBattle(BattleScene.P1);
        else BattleScene.Manager.surrendOK();
        TextMeshProUGUI[] screen = CloseEndScreens();

        Assert.Equal("Challenge " + turn + " / 5", screen[0].text);
        Assert.Equal(text, screen[1].text);
        Assert.Equal(Progress(mission, after), PlayerPrefs.GetString("ChallengeDone"));
        Assert.Equal("menu", nextLevelName.levelName);
        Assert.False(File.Exists(RunFile));
        Assert.False(File.Exists(FleetFile));
    }

    [Fact]
    public void TheNextChallengeIsNeverOneAlreadyDoneEvenAfterTheRunIsSavedAndLoadedBack()
    {
        Challenge challenge = new GameObject("Challenge").AddComponent<Challenge>();
        challenge.ChallengeBattles.AddRange(battles);
        Engine.Frame();
        // Each call picks a mission not yet picked in this run, so three calls give three
        // different ones.
        string[] done = { challenge.GetNextChallenge(), challenge.GetNextChallenge(), challenge.GetNextChallenge() };
        Assert.Equal(3, done.Distinct().Count());
        challenge.ChallengeTurn = 3;
        challenge.Save();

        // the game started again: a new Challenge reads the saved run
        UnityEngine.Object.Destroy(challenge.gameObject);
        Challenge again = new GameObject("Challenge").AddComponent<Challenge>();
        again.ChallengeBattles.AddRange(battles);
        Engine.Frame();
        // Load reads what Save wrote, restoring the turn and making the last mission picked the
        // current one.
        Assert.True(again.Load());
        Assert.Equal(3, again.ChallengeTurn);
        Assert.Equal(done[2], again.CurrentChallenge);
        string[] rest = { again.GetNextChallenge(), again.GetNextChallenge() };
        // Only the two missions never picked are left, in no set order, so the comparison sorts
        // both sides.
        Assert.Equal(battles.Except(done).OrderBy(b => b), rest.OrderBy(b => b));

        again.Reset();
        // After Reset all five battles can be picked again, each exactly once over five calls.
        Assert.Equal(battles.OrderBy(b => b), Enumerable.Range(0, 5).Select(i => again.GetNextChallenge()).OrderBy(b => b));
    }
}
