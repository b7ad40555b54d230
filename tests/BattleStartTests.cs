using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Job 3 (battle half): from the fleets the builder leaves, the battle level is set up to turn 1.</summary>
public class BattleStartTests : GameTest
{
    static bool InZone(GameObject ship, Rect zone) { return zone.Contains(new Vector2(ship.transform.position.x, ship.transform.position.z)); }

    static Rect ZoneRect(GameObject zone)
    {
        Vector3 p = zone.transform.position, s = zone.transform.localScale;
        return new Rect(p.x - s.x / 2, p.z - s.y / 2, s.x, s.y);
    }

    [Fact]
    public void SkirmishIsSetUpToTurnOneWithBothFleetsInTheirZones()
    {
        BattleScene.Fleets(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 3) },
            new[] { BattleScene.Card("CH_Murder"), BattleScene.Card("CH_Idolator", 2) });
        BattleScene.LoadThroughLoadingScreen("destruction");

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "destruction", 60));
        Assert.True(BattleScene.RunUntilDeployment());
        GameManager gm = BattleScene.Manager;
        GCPlayer p1 = BattleScene.P1, p2 = BattleScene.P2;
        Assert.Equal(new[] { "IM_Lunar", "IM_Sword", "IM_Sword", "IM_Sword" }, p1.units.Select(s => s.GetComponent<SavableAsset>().prefabName));
        Assert.Equal(new[] { "CH_Murder", "CH_Idolator", "CH_Idolator" }, p2.units.Select(s => s.GetComponent<SavableAsset>().prefabName));
        Assert.All(p1.units, s => Assert.Same(p1, s.GetComponent<ShipProfile>().owner));
        Assert.All(p2.units, s => Assert.Same(p2, s.GetComponent<ShipProfile>().owner));
        Assert.True(p1.human);
        Assert.False(p2.human);
        Assert.IsType<AI_Chaos>(gm.AI_Behaviour);
        Assert.Equal(3, p1.units[1].GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Count);
        Rect zone1 = ZoneRect(BattleScene.ZoneP1), zone2 = ZoneRect(BattleScene.ZoneP2);
        Assert.All(p1.units, s => Assert.True(InZone(s, zone1), s.name + " at " + s.transform.position));
        Assert.All(p2.units, s => Assert.True(InZone(s, zone2), s.name + " at " + s.transform.position));

        gm.validateButton();
        gm.askDepYes();
        Assert.True(Engine.RunUntil(() => gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, 10));
        gm.goFirst();
        Engine.Frame();

        Assert.Same(p1, gm.currentPlayer);
        Assert.Equal(1, gm.turn);
        Assert.Equal(0, gm.turnPhase);
        Assert.True(p1.deploymentDone && p2.deploymentDone);
        Assert.False(BattleScene.ZoneP1);
        Assert.Contains(gm.currentUnit, p1.units);
    }
}
