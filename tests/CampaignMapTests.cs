/*
 * Plays campaign-map situations through the CampaignMap fixture, simulated clicks and Engine
 * frames, then checks MapManager's state, the ArmyListP1 and ArmyListP2 objects, and the saved map
 * data. A return from a battle or mission is modelled by writing into ArmyListP1 the fields
 * GameManager.endBattle would set and then building the map again. A restart is modelled by
 * Engine.Reset followed by a rebuild, so anything still asserted afterwards must come from saved
 * data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The campaign map (Cryptus unless told), through MapManager as the game joins it.</summary>
public class CampaignMapTests : GameTest
{
    /// <summary>
    /// Every test starts from campaign 1 with "menu" as the next level, so a launch is seen as
    /// levelName changing to the mission or "battle".
    /// </summary>
    public CampaignMapTests()
    {
        nextLevelName.campaign = 1;
        nextLevelName.levelName = "menu";
    }

    static ArmyList P1 { get { return GameObject.Find("ArmyListP1").GetComponent<ArmyList>(); } }
    static ArmyList P2 { get { return GameObject.Find("ArmyListP2").GetComponent<ArmyList>(); } }
    static ContainedMapData Saved { get { return mapData.MapData.savedMapData; } }

    static Vector2 At(GameObject fleet) { return fleet.GetComponent<MapObject>().mapPosition; }

    /// <summary>The player picks the first card shown and launches; the level loads at the end of the frame.</summary>
    static void PickOneShipAndLaunch(CampaignMap scene)
    {
        // The army count rises only after frames run, so the helper waits up to 60 frames and
        // fails if no card joins.
        scene.builder.addCardToArmy();
        Assert.True(Engine.RunUntil(() => scene.builder.currentArmy > 0, 60));
        scene.builder.setArmyAndLaunchBattle();
        Engine.Frame();
    }

    /// <summary>The player plays MP_01 from the map; the map opens again with the objectives GameManager.endBattle handed back.</summary>
    static CampaignMap PlayMP01(CampaignMap scene, bool first, bool second, int playerFleets = 1)
    {
        // One frame after launchAssault the next level is already MP_01; the ArmyListP1 fields are
        // then set as the battle's end would leave them.
        GameObject.Find("MP_01").GetComponent<Mission>().OnPointerDown(null);
        scene.detail.launchAssault();
        Engine.Frame();
        Assert.Equal("MP_01", nextLevelName.levelName);
        P1.backFromCampaignMission = true;
        P1.currentCampaignMissionID = "MP_01";
        P1.currentMissionFirstObjectiveDone = first;
        P1.currentMissionSecondObjectiveDone = second;
        // The rebuild reuses the persistent ArmyList objects, and the fleet count must match the
        // one the saved map expects.
        scene = CampaignMap.Build(playerFleets: playerFleets);
        Engine.Frame();
        return scene;
    }

    [Fact]
    public void AMapTurnMovesTheFleetAndLaunchesAMissionWithTheChosenFleet()
    {
        var scene = CampaignMap.Build();
        Engine.Frame();
        GameObject fleet = scene.player.fleets[0];

        // (3, 3) is outside the fleet's reach from (0, 0), so it stays put; (0, 1) is adjacent, so
        // it moves there.
        scene.Click(3, 3);
        Assert.Equal(new Vector2(0, 0), At(fleet));
        scene.Click(0, 1);
        Assert.Equal(new Vector2(0, 1), At(fleet));
        Assert.Equal(scene.Cell(0, 1).transform.position, fleet.transform.position);

        Mission ms01 = GameObject.Find("MS_01").GetComponent<Mission>();
        // With CanAct false the mission click must not open the detail panel.
        scene.map.CanAct = false; // a dialogue is shown
        ms01.OnPointerDown(null);
        Assert.False(scene.detail.gameObject.activeSelf);
        scene.map.CanAct = true;
        ms01.OnPointerDown(null);
        Assert.True(scene.detail.gameObject.activeSelf);
        Assert.Equal("missionName/MS_01", scene.detail.transform.Find("Briefing/name").GetComponent<Text>().text);
        scene.detail.launchAssault();
        Assert.True(scene.builder.gameObject.activeSelf);
        PickOneShipAndLaunch(scene);
        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        Assert.Equal("MS_01", nextLevelName.levelName);
        // P1 receives exactly the picked Lunar with its name and 180 points, and P2 stays empty
        // for a mission.
        Assert.Equal(new[] { "Lunar" }, P1.shipPrefabs);
        Assert.Equal(new[] { "Lunar 1" }, P1.shipNames);
        Assert.Equal(180, P1.pointValue);
        Assert.Empty(P2.shipPrefabs);
    }

    [Fact]
    public void PreviousPressedWhileAnAddedCardSlidesAwayShowsTheLastCardLeft()
    {
        var scene = CampaignMap.Build();
        // Two more cruisers are added so the builder has several cards to cycle through.
        scene.player.shipCards.Add(scene.ShipCard("Dictator", 220, ArmyList.faction.imperium, ShipProfile.shipCategory.cruiser));
        scene.player.shipCards.Add(scene.ShipCard("Gothic", 180, ArmyList.faction.imperium, ShipProfile.shipCategory.cruiser));
        Engine.Frame();
        GameObject.Find("MS_01").GetComponent<Mission>().OnPointerDown(null);
        scene.detail.launchAssault();
        Engine.Frame();

        scene.builder.addCardToArmy();
        Engine.Frame();
        // Pressed on the frame after adding, while the added card is still sliding away.
        scene.builder.switchToPrevious();
        Assert.Same(scene.builder.shipCardList[scene.builder.shipCardList.Count - 1], scene.builder.shipCard);
    }

    [Fact]
    public void AfterARestartTheMapOpensAtItsTurnWithItsFleetsAndCards()
    {
        var scene = CampaignMap.Build(playerFleets: 2);
        Engine.Frame();
        // These two moves end turn 1 with the fleets at (1, 0) and (0, 1), which must survive the
        // restart below.
        scene.Click(1, 0);
        scene.Click(0, 1);
        PlayMP01(scene, true, true, 2);

        Engine.Reset(); // the program started again
        scene = CampaignMap.Build(playerFleets: 2);
        Engine.Frame();

        Assert.Equal(1, Saved.turnNumber);
        // Fleets come back in their saved order, each on its saved cell.
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0, 1) }, scene.player.fleets.Select(At));
        Assert.Equal(scene.Cell(0, 1).transform.position, scene.player.fleets[1].transform.position);
        Assert.Contains(scene.map.mapMissionDone, m => m.name == "MP_01");
        Assert.Equal(new[] { "Lunar", "Dauntless" }, scene.player.shipCards.Select(c => c.GetComponent<ShipCard>().cardID));
        Assert.Equal("crew_1", scene.player.boostCards.Single().GetComponent<BoostCard>().cardID);
    }

    [Fact]
    public void ACardWonOnTheOtherMapIsKeptAndComesBackOnIt()
    {
        var scene = CampaignMap.Build();
        Engine.Frame();
        PlayMP01(scene, true, false);

        SceneManager.LoadScene("Vitria");
        Engine.Frame();
        scene = CampaignMap.Build(vitria: true);
        // Removing the first prefab drops MP_01, so the Dauntless can come back on Cryptus only
        // from what was saved.
        scene.map.missionPrefabs.RemoveAt(0); // Vitria's missions: not MP_01, whose reward is the Dauntless
        Engine.Frame();
        Assert.DoesNotContain(scene.player.shipCards, c => c.GetComponent<ShipCard>().cardID == "Dauntless");

        SceneManager.LoadScene("Cryptus");
        Engine.Frame();
        scene = CampaignMap.Build();
        Engine.Frame();
        Assert.Contains(scene.player.shipCards, c => c.GetComponent<ShipCard>().cardID == "Dauntless");
    }

    [Theory]
    [InlineData(0, 0, 4)]
    [InlineData(2, 1, 9)]
    [InlineData(4, 3, 4)]
    public void ReachableCellsAreTheFleetsCellAndTheCellsAroundIt(int x, int y, int count)
    {
        var scene = CampaignMap.Build(x: x, y: y);
        Engine.Frame();

        Assert.Equal(count, scene.map.availableCases.Count);
        Assert.All(scene.map.availableCases, c =>
        {
            Vector2 v = c.GetComponent<caseInput>().caseVector;
            Assert.True(Mathf.Abs(v.x - x) <= 1 && Mathf.Abs(v.y - y) <= 1);
        });
    }

    [Fact]
    public void TheTurnEndsOnceEveryFleetHasMoved()
    {
        var scene = CampaignMap.Build(playerFleets: 2);
        Engine.Frame();
        GameObject first = scene.player.fleets[0], second = scene.player.fleets[1];
        // The first fleet acts first, and MS_02 (minimum turn 1) is absent on turn 0.
        Assert.Same(first, scene.map.currentUnit);
        Assert.Null(GameObject.Find("MS_02"));

        // After the first fleet moves, the second becomes current and the turn does not advance
        // until it moves too.
        scene.Click(1, 0);
        Assert.Same(second, scene.map.currentUnit);
        Assert.Equal(0, Saved.turnNumber);
        scene.Click(0, 1);

        Assert.Equal(1, Saved.turnNumber);
        Assert.Same(first, scene.map.currentUnit);
        Assert.NotNull(GameObject.Find("MS_02"));
        Assert.Contains(Saved.missions, m => m.prefabName == "MS_02");
    }

    [Fact]
    public void ABattleLeftToTheMapIsFoughtWhenTheBuilderCloses()
    {
        var scene = CampaignMap.Build();
        Engine.Frame();

        // (1, 1) holds the tyranid fleet, so moving there starts a battle that caps both armies at
        // 200 points.
        scene.Click(1, 1);
        Assert.True(scene.map.processingEndOfTurn);
        Assert.Equal("battle", scene.map.levelToLoad);
        Assert.Equal(new Vector2(1, 1), P1.caseBattle);
        Assert.Equal(200, scene.builder.maxArmy);
        Assert.Equal(200, scene.builder.AI_maxArmy);
        Assert.False(scene.mainUI.activeSelf);

        // Closing the builder without launching still finishes the turn and shows the main UI
        // again.
        scene.builder.closeArmyBuilder();
        Engine.Frame();
        Assert.False(scene.map.processingEndOfTurn);
        Assert.Equal(1, Saved.turnNumber);
        Assert.True(scene.mainUI.activeSelf);
    }

    [Fact]
    public void ABattleIsFoughtWithTheChosenFleetAndItsLossesReachTheMap()
    {
        var scene = CampaignMap.Build();
        Engine.Frame();
        scene.Click(1, 1);
        PickOneShipAndLaunch(scene);

        Assert.Equal("battle", nextLevelName.levelName);
        Assert.Equal(new[] { "Lunar" }, P1.shipPrefabs);
        // The tyranid army is priced from its prefab names and must fit the 200-point cap, holding
        // at least one ship.
        int tyranidPoints = P2.shipPrefabs.Sum(s => CampaignMap.TyranidPoints[s]);
        Assert.InRange(tyranidPoints, 1, 200);

        // GameManager.endBattle: the player lost no fleet, the tyranids one.
        P1.backFromCampaignMission = true;
        P1.currentCampaignMissionID = "battle";
        P1.mapFleetsToDestroy[0] = 0;
        P1.mapFleetsToDestroy[1] = 1;
        scene = CampaignMap.Build();
        Engine.Frame();

        Assert.Empty(scene.tyranid.fleets);
        Assert.Equal(new Vector2(1, 1), At(scene.player.fleets.Single()));
        Assert.False(scene.map.processingEndOfTurn);
        Assert.Equal(1, Saved.turnNumber);
        Assert.False(P1.backFromCampaignMission);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(false, false)]
    public void AFinishedMissionHandsBackItsObjectivesWhenTheMapOpens(bool first, bool second)
    {
        var scene = CampaignMap.Build();
        Engine.Frame();
        scene = PlayMP01(scene, first, second);

        bool done = first || second;
        Assert.Equal(done, scene.map.mapMissionDone.Any(m => m.name == "MP_01"));
        Assert.Equal(!done, GameObject.Find("MP_01") != null);
        Assert.Equal(done, GameObject.Find("MP_02") != null);
        Assert.Equal(done ? 1 : 0, scene.map.lastMainMissionDone);
        Assert.Equal(first, scene.player.shipCards.Any(c => c.GetComponent<ShipCard>().cardID == "Dauntless"));
        Assert.Equal(second, scene.player.boostCards.Any(c => c.GetComponent<BoostCard>().cardID == "crew_1"));
        Assert.Equal(done, Saved.missions.Single(m => m.prefabName == "MP_01").missionDone);
        Assert.Equal(first ? 1 : 0, Saved.shipCardsImp.Count(c => c.prefabName == "DauntlessCard"));
        Assert.Equal(second ? 1 : 0, Saved.boostCards.Count(c => c.prefabName == "crew_1"));
    }

    [Theory]
    [InlineData(false, 3, 4, 3, 1)]
    [InlineData(true, 1, 2, 1, 2)]
    public void AnOrbitHeldForFourMapTurnsBringsReinforcementsThere(bool vitria, int orbit, int x, int y, int fleets)
    {
        var scene = CampaignMap.Build(vitria, x: x, y: y);
        planetCharges charges = scene.Charges();
        Engine.Frame();

        for (int turn = 0; turn < 4; turn++)
        {
            Assert.Equal(turn, charges.charges[orbit]);
            // With one fleet, each click on its own cell ends a turn, so the charge reads 0, 1, 2
            // and 3 before the four clicks.
            scene.Click(x, y); // the fleet stays on the orbit's cell; the map turn ends
        }
        // Reinforcements arrive over frames; the wait's result is not checked because the count is
        // asserted next.
        Engine.RunUntil(() => scene.player.fleets.Count == 1 + fleets, 60);
        Assert.Equal(0, charges.charges[orbit]);
        Assert.Equal(1 + fleets, scene.player.fleets.Count);
        Assert.All(scene.player.fleets, f => Assert.Equal(new Vector2(x, y), At(f)));
        Assert.Same(scene.player.fleets[0], scene.map.currentUnit);

        // One more turn makes turn 5, and the orbit, reset to 0, has a charge of 1 in the saved
        // data for its map.
        scene.Click(x, y);
        Assert.Equal(5, Saved.turnNumber);
        Assert.Equal(1, (vitria ? Saved.planetChargesVitra : Saved.planetChargesCryptus)[orbit]);
        Assert.Equal(1 + fleets, Saved.playerFleets.Count(f => f.mapPosition[0] == x && f.mapPosition[1] == y));
    }
}
