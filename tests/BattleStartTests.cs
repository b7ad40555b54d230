/*
 * Tests that a battle level built from the fleet builder's lists reaches turn 1. The fleets become
 * both players' units, owned and grouped by card, and are placed in their zones facing the table's
 * centre; validation and then the first player's choice start turn 1. Each test sets up its level
 * through BattleScene, through the loading screen or at once with Load, then drives GameManager's
 * buttons and touches as a player would. Zone checks compare a ship's x and z with the rectangle
 * its zone's scale covers. Hot-seat deployment is followed step by step, and a GameCreator's
 * preset army is checked on its own.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>From the fleets the builder leaves, the battle level is set up to turn 1.</summary>
public class BattleStartTests : GameTest
{
    /// <summary>
    /// Only x and z count, because the zone lies flat on the table and height is ignored.
    /// </summary>
    static bool InZone(GameObject ship, Rect zone) { return zone.Contains(new Vector2(ship.transform.position.x, ship.transform.position.z)); }

    /// <summary>
    /// Builds the rectangle from the zone's position and its x and y scale, as BattleScene.Zone
    /// sets them. For depP1 at z -45 with scale 180 by 30, this gives x -90 to 90 and z -60 to -30.
    /// </summary>
    static Rect ZoneRect(GameObject zone)
    {
        Vector3 p = zone.transform.position, s = zone.transform.localScale;
        return new Rect(p.x - s.x / 2, p.z - s.y / 2, s.x, s.y);
    }

    [Fact]
    public void SkirmishIsSetUpToTurnOneWithBothFleetsInTheirZones()
    {
        // Cards are made in this order, so the three Swords form player one's only squadron, of
        // ship indices 1 to 3.
        BattleScene.Fleets(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 3) },
            new[] { BattleScene.Card("CH_Murder"), BattleScene.Card("CH_Idolator", 2) });
        BattleScene.LoadThroughLoadingScreen("destruction");

        // The level becomes active only after the loading screen hands over, so deployment is
        // waited for only then.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "destruction", 60));
        Assert.True(BattleScene.RunUntilDeployment());
        GameManager gm = BattleScene.Manager;
        GCPlayer p1 = BattleScene.P1, p2 = BattleScene.P2;
        // Units keep the cards' order, with a squadron's ships one after another.
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, p1.units.Select(s => s.GetComponent<SavableAsset>().prefabName));
        Assert.Equal(new[] { "CH_Murder", "CH_Idolator", "CH_Idolator" }, p2.units.Select(s => s.GetComponent<SavableAsset>().prefabName));
        Assert.All(p1.units, s => Assert.Same(p1, s.GetComponent<ShipProfile>().owner));
        Assert.All(p2.units, s => Assert.Same(p2, s.GetComponent<ShipProfile>().owner));
        Assert.True(p1.human);
        // In a skirmish player two is the AI, here with a Chaos behaviour.
        Assert.False(p2.human);
        Assert.IsType<AI_Chaos>(gm.AI_Behaviour);
        Assert.Equal(3, p1.units[1].GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count);
        Rect zone1 = ZoneRect(BattleScene.ZoneP1), zone2 = ZoneRect(BattleScene.ZoneP2);
        Assert.All(p1.units, s => Assert.True(InZone(s, zone1), s.name + " at " + s.transform.position));
        Assert.All(p2.units, s => Assert.True(InZone(s, zone2), s.name + " at " + s.transform.position));

        // Validating and confirming ends deployment, and the first player's question then appears
        // within a few frames.
        gm.validateButton();
        gm.askDepYes();
        Assert.True(Engine.RunUntil(() => gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, 10));
        gm.goFirst();
        Engine.Frame();

        Assert.Same(p1, gm.currentPlayer);
        Assert.Equal(1, gm.turn);
        Assert.Equal(0, gm.turnPhase);
        Assert.True(p1.deploymentDone && p2.deploymentDone);
        // GameObject.Find skips inactive and destroyed objects, so this checks that the zone no
        // longer stands on the table at turn 1.
        Assert.False(BattleScene.ZoneP1);
        Assert.Contains(gm.currentUnit, p1.units);
    }

    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    [InlineData(true, 2)]
    public void DeploymentPutsEachFleetInItsZoneFacingTheTable(bool cruiser, int battleships)
    {
        // The three fleets are the Swords alone, one battleship and a cruiser with them, and two
        // battleships and a cruiser with them.
        var p1 = Enumerable.Repeat(BattleScene.Card("IM_Retribution"), battleships).ToList();
        if (cruiser) p1.Add(BattleScene.Card("IM_Lunar"));
        p1.Add(BattleScene.Card("IM_Sword", 3));
        BattleScene.Load(gameMode.EGameMode.skirmish, p1, new[] { BattleScene.Card("CH_Murder"), BattleScene.Card("CH_Idolator", 2) });

        foreach (var (player, zone) in new[] { (BattleScene.P1, BattleScene.ZoneP1), (BattleScene.P2, BattleScene.ZoneP2) })
        {
            Assert.Equal(player.playerNumberOfShips, player.units.Count);
            // The ships are placed, but deployment is still waiting for validation.
            Assert.False(player.deploymentDone);
            foreach (GameObject ship in player.units)
            {
                Assert.True(InZone(ship, ZoneRect(zone)), ship.name + " at " + ship.transform.position);
                // The ship's forward must be within a degree of the direction to the table's
                // centre at the origin.
                Assert.True(Vector3.Angle(ship.transform.forward, -ship.transform.position) < 1f, ship.name + " faces " + ship.transform.forward);
            }
        }
    }

    [Fact]
    public void MoreBattleshipsThanZonesAreSpreadOverTheZones()
    {
        // depP1b at z -15 is added beside depP1 at -45 before the armies are made.
        BattleScene.Load(gameMode.EGameMode.skirmish, new[] { BattleScene.Card("IM_Retribution", 3) }, new[] { BattleScene.Card("CH_Murder") }, twoZonesP1: true);

        Rect[] zones = { ZoneRect(BattleScene.ZoneP1), ZoneRect(GameObject.Find("depP1b")) };
        Assert.Equal(3, BattleScene.P1.units.Count);
        Assert.All(BattleScene.P1.units, s => Assert.True(zones.Any(z => InZone(s, z)), s.name + " at " + s.transform.position));
        // Neither zone is left empty, so the three battleships are spread over both.
        Assert.All(zones, z => Assert.Contains(BattleScene.P1.units, s => InZone(s, z)));
    }

    [Fact]
    public void InASkirmishAHoldOnAnEnemyShipWhileOneOfHisOwnIsPickedLeavesTheEnemyWhereItIs()
    {
        BattleScene.Load(gameMode.EGameMode.skirmish, new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Murder") });
        GameObject lunar = BattleScene.P1.units[0], murder = BattleScene.P2.units[0];
        Vector3 before = murder.transform.position;

        // A hold of 0.8 s on the player's own model picks that ship.
        BattleScene.Press(lunar.transform.Find("modele3D").position, 0.8f);
        Assert.Same(lunar, BattleScene.Manager.deployingShip);
        // Holding on the enemy and then tapping 20 to its right must neither pick the enemy nor
        // move it.
        BattleScene.DeployByTouch(murder, before + new Vector3(20, 0, 0));

        Assert.NotSame(murder, BattleScene.Manager.deployingShip);
        Assert.Equal(before, murder.transform.position);
    }

    [Fact]
    public void GameCreatorLoadsTheArmyDepShipsWhereItSays()
    {
        var creator = new GameObject("GameCreator");
        // The object stays inactive while its list is filled, so its Awake sees the army on
        // activation. The ships are then looked for at once, with no frame run.
        creator.SetActive(false);
        creator.AddComponent<GameCreator>().armyDepP1.Add("IM_patrol");
        creator.SetActive(true);

        GameObject[] ships = GameObject.FindGameObjectsWithTag("ship");
        Assert.Equal(new[] { "Lord Daros", "Sword 1", "Sword 2" }, ships.Select(s => s.GetComponent<ShipProfile>().shipName));
        Assert.Equal(new Vector3(-20, 0, -40), ships[0].transform.position);
        Assert.Equal(30f, ships[0].transform.eulerAngles.y, 3);
        Assert.Equal(new Vector3(16, 0, -45), ships[2].transform.position);
        Assert.All(ships, s => Assert.True(s.GetComponent<ShipProfile>().preExistForPlayer1 && !s.GetComponent<ShipProfile>().needsDeployment));
        // The flagship stands alone, while the two Swords share one squadron, in their order.
        Assert.Null(ships[0].GetComponent<ShipProfile>().squadron);
        GameObject squadron = ships[1].GetComponent<ShipProfile>().squadron;
        Assert.Same(squadron, ships[2].GetComponent<ShipProfile>().squadron);
        Assert.Equal(new[] { ships[1], ships[2] }, squadron.GetComponent<Squadron>().ships);
    }

    [Fact]
    public void HotSeatDeploymentWaitsUntilEachPlayerHasPlacedHisShipsInHisZone()
    {
        GameManager gm = BattleScene.Load(gameMode.EGameMode.hotseatbattle,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 2) }, new[] { BattleScene.Card("CH_Murder") });
        GCPlayer p1 = BattleScene.P1, p2 = BattleScene.P2;
        Rect zone1 = ZoneRect(BattleScene.ZoneP1), zone2 = ZoneRect(BattleScene.ZoneP2);
        Assert.True(p1.human && p2.human);
        Assert.Contains(p1.units, s => !InZone(s, zone1)); // pushed away from the table's centre, to be placed by the player
        // Player two's ships stay hidden while player one deploys.
        Assert.All(p2.units, s => Assert.False(s.activeSelf));

        gm.validateButton();
        gm.askDepYes();
        Assert.False(p1.deploymentDone);
        // With ships outside the zone, validation is refused with this message and deployment
        // stays open.
        Assert.Equal(I2.Loc.ScriptLocalization.UI.deploymentNotCorrect, GameObject.Find("MessageCanvas/Message").GetComponent<UnityEngine.UI.Text>().text);

        Vector3 before = p1.units[0].transform.position;
        // The table's centre is outside zone 1 (z -60 to -30), so this tap leaves the picked ship
        // where it was.
        BattleScene.DeployByTouch(p1.units[0], Vector3.zero);
        Assert.Equal(before, p1.units[0].transform.position);
        // With three ships, x = (i - 3/2) * 8 under integer division gives -8, 0 and 8, all at z
        // -45.
        BattleScene.DeployInZone(p1, BattleScene.ZoneP1);
        Assert.All(p1.units, s => Assert.True(InZone(s, zone1), s.name + " at " + s.transform.position));
        gm.validateButton();
        gm.askDepYes();
        Assert.True(p1.deploymentDone);
        // Once player one is done, his ships are hidden and player two's are shown.
        Assert.All(p1.units, s => Assert.False(s.activeSelf));
        Assert.True(p2.units[0].activeSelf);

        BattleScene.DeployInZone(p2, BattleScene.ZoneP2);
        Assert.True(InZone(p2.units[0], zone2));
        gm.validateButton();
        gm.askDepYes();
        // After both players validate, every ship is shown again before the first player is asked.
        Assert.All(p1.units.Concat(p2.units), s => Assert.True(s.activeSelf));
        Assert.True(Engine.RunUntil(() => gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, 10));
        gm.goFirst();
        Assert.Same(p1, gm.currentPlayer);
        Assert.Equal(1, gm.turn);
    }
}
