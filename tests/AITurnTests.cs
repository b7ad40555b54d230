using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The AI's turn, as initPhase hands it to I_ArtificialIntelligence.CustomUpdate.</summary>
public class AITurnTests : GameTest
{
    [Theory]
    [InlineData("IM_Lunar", "IM_Sword", typeof(AI_Imperium))]
    [InlineData("SM_Strike", "SM_Gladius", typeof(AI_SpaceMarines))]
    [InlineData("TY_Cruiser", "TY_Kraken", typeof(AI_Tyranid))]
    [InlineData("NC_Shroud", "NC_Jackal", typeof(AI_Necron))]
    [InlineData("CH_Murder", "CH_Idolator", typeof(AI_Chaos))]
    public void EachFactionsAIMovesAndFiresWithItsShips(string cruiser, string escort, System.Type ai)
    {
        // the AI's cruiser and two escorts 30 to 35 ahead of the human's cruiser
        GameManager gm = AITurn.Start(new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card(cruiser), BattleScene.Card(escort, 2) },
            (0, 0, 90), (0, 30, 180), (-5, 35, 180), (5, 35, 180));
        GCPlayer ai2 = BattleScene.P2;
        Assert.IsType(ai, gm.AI_Behaviour);
        Assert.Same(ai2, gm.currentPlayer);
        Vector3[] before = ai2.units.Select(s => s.transform.position).ToArray();

        Assert.True(Engine.RunUntil(() => gm.turnPhase == 2, 3000), "the AI's movement and shooting phases did not end");

        for (int i = 0; i < ai2.units.Count; i++)
            Assert.True(Vector3.Distance(before[i], ai2.units[i].transform.position) > 0, ai2.units[i].name + " did not move");
        // the cruiser fired, and the escorts' squadron fired together (one of them leads the volley)
        Assert.True(ai2.units[0].GetComponent<CurrentState>().startedFire, cruiser + " did not fire");
        Assert.Contains(ai2.units.Skip(1), s => s.GetComponent<CurrentState>().startedFire);
    }

    [Fact]
    public void TheAIsWavesSortWithTheTorpedoesLastByDistanceHoweverManyThereAre()
    {
        var waves = new List<GameObject>();
        for (int i = 0; i < 20; i++)
        {
            OrdnanceWave wave = new GameObject("wave" + i).AddComponent<OrdnanceWave>();
            wave.torpedoeWave = i % 5 == 0;
            wave.distanceToTarget = 100 - i;
            waves.Add(wave.gameObject);
        }

        waves.Sort(new OrdnancesDistComparer());
        Assert.Equal(new[] { "wave15", "wave10", "wave5", "wave0" }, waves.Skip(16).Select(w => w.name));
        Assert.All(waves.Take(16), w => Assert.False(w.GetComponent<OrdnanceWave>().torpedoeWave));
    }
}

/// <summary>
/// An escort's movement in the AI's movement phase (ComputeMovementsEscort of each faction's AI): it closes on the
/// enemy within its speed and its turn.
/// </summary>
public class EscortMovementTests : GameTest
{
    [Theory]
    [InlineData("IM_Lunar", "IM_Sword")]
    [InlineData("SM_Strike", "SM_Gladius")]
    [InlineData("TY_Cruiser", "TY_Kraken")]
    [InlineData("NC_Shroud", "NC_Jackal")]
    [InlineData("CH_Murder", "CH_Idolator")]
    public void EscortClosesOnItsTargetWithinItsSpeedAndTurn(string cruiser, string escort)
    {
        // the enemy far off the escorts' bow, to their right
        GameManager gm = AITurn.Start(new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card(cruiser), BattleScene.Card(escort, 2) },
            (-50, -20, 90), (0, 30, 180), (-5, 35, 180), (5, 35, 180));
        Vector3 target = BattleScene.P1.units[0].transform.position;
        List<ShipProfile> escorts = BattleScene.P2.units.Select(s => s.GetComponent<ShipProfile>()).Where(s => s.ShipCategory == ShipProfile.shipCategory.escorter).ToList();
        Vector3[] from = escorts.Select(s => s.transform.position).ToArray();
        Vector3[] heading = escorts.Select(s => s.transform.forward).ToArray();
        float[] speed = new float[escorts.Count]; // an order (all ahead) may add to the speed while the phase lasts

        Assert.True(Engine.RunUntil(() =>
        {
            for (int i = 0; i < escorts.Count; i++) speed[i] = Mathf.Max(speed[i], escorts[i].Speed);
            return gm.turnPhase != 0;
        }, 3000), "the AI's movement phase did not end");

        for (int i = 0; i < escorts.Count; i++)
        {
            Transform ship = escorts[i].transform;
            Assert.True(Vector3.Distance(from[i], ship.position) <= speed[i] + 0.01f, ship.name + " moved " + Vector3.Distance(from[i], ship.position));
            Assert.True(Vector3.Angle(heading[i], ship.forward) <= escorts[i].MaxRotation + 0.01f, ship.name + " turned " + Vector3.Angle(heading[i], ship.forward));
            Assert.True(Vector3.Distance(ship.position, target) < Vector3.Distance(from[i], target), ship.name + " did not close on its target");
        }
    }
}
