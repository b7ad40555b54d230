using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 4: a battle turn, played by two players at one device (hot-seat) through the handlers of the ship panel's
/// buttons: orders, movement, shooting and ordnance; then the rules the turn rests on.
/// </summary>
public class BattleTurnTests : GameTest
{
    static (string, int) Card(string prefab, int count = 1) { return BattleScene.Card(prefab, count); }

    static bool Ready(GameManager gm, GCPlayer player, int phase, GameObject unit)
    {
        return gm.currentPlayer == player && gm.turnPhase == phase && gm.currentUnit == unit && gm.CanAct;
    }

    [Fact]
    public void ATurnOfOrdersMovementShootingAndTorpedoesMovesOnToTheNextTurn()
    {
        // the Imperial player's Lunar and Dauntless, the Chaos player's Murder ahead of them, bow on
        GameManager gm = BattleTurn.Start(new[] { Card("IM_Lunar"), Card("IM_Dauntless") }, new[] { Card("CH_Murder") },
            (0, -20, 0), (5, -30, 0), (5, 6, 180));
        GCPlayer imperial = BattleScene.P1, chaos = BattleScene.P2;
        GameObject lunar = imperial.units[0], dauntless = imperial.units[1], murder = chaos.units[0];
        ShipProfile murderProfile = murder.GetComponent<ShipProfile>();
        Assert.Equal(1, gm.turn);
        Assert.True(Ready(gm, imperial, 0, lunar));

        // movement phase: the Lunar is asked for an order and locks on (its leadership 8 against the dice, 2 and 5)
        Random.InitState(3);
        gm.orderLockOn();
        Assert.True(Engine.RunUntil(() => lunar.GetComponent<ShipProfile>().currentOrder == GameManager.orders.lockOn, 120));

        // ahead to where it may turn, hard to port (as far as it turns), then on to its full speed
        BattleTurn.Forward(10);
        for (int i = 0; i < 300; i++) gm.rotateShipLeft();
        Assert.Equal(315f, lunar.transform.eulerAngles.y, 1);
        gm.moveMax();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        Assert.InRange(lunar.GetComponent<CurrentState>().movedThisTurn, 20f, 20.5f);
        Assert.True(Vector3.Distance(new Vector3(-7.4f, 0, -2.6f), lunar.transform.position) < 0.3f, "the Lunar is at " + lunar.transform.position);

        // the Dauntless, given no order, makes its mandatory half speed
        gm.nextButton();
        Assert.True(Ready(gm, imperial, 0, dauntless));
        gm.noOrders();
        gm.moveMandatory();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        Assert.InRange(dauntless.GetComponent<CurrentState>().movedThisTurn, 12.5f, 13f);
        gm.nextButton();

        // shooting phase: the Murder is now off the Lunar's starboard side, in range of its broadside
        Assert.True(Engine.RunUntil(() => Ready(gm, imperial, 1, lunar), 200));
        Assert.Equal(new[] { murder }, gm.availableTargets);
        gm.targetShip(murder);
        weaponUI battery = BattleTurn.Weapon("Sub_shot/weapon_1");
        Assert.True(Engine.RunUntil(() => battery.linkedWeapon != null, 60));
        Assert.Same(lunar.GetComponent<ShipProfile>().starboardWeapons[0], battery.linkedWeapon);
        BattleTurn.Press(battery);
        // the Chaos player is asked whether the Murder braces, and it does not; the dice are rolled, shields stop two hits
        Assert.True(Engine.RunUntil(() => chaos.hasToTakeDecision, 60));
        gm.orderDontBrace();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 300));
        int hull = murderProfile.currentHP;
        // five dice for the battery's firepower 6 against a cruiser abeam, hitting on the Murder's armour 5; its two shields stop two hits
        Assert.Equal(5, gm.statsData.playersData[0].diceThrown[2]);
        Assert.Equal(8 - (gm.statsData.playersData[0].diceSuccesses[2] - 2), hull);
        Assert.True(hull < 8);
        Assert.True(lunar.GetComponent<ShipProfile>().starboardWeapons[0].GetComponent<ShipWeapon>().weaponShot);

        // the Dauntless fires its six prow torpedoes
        gm.validateButton();
        Assert.True(Engine.RunUntil(() => Ready(gm, imperial, 1, dauntless), 200));
        BattleTurn.Press(BattleTurn.Weapon("Sub_special_weapons/torpedoe"));
        GameObject wave = Assert.Single(imperial.ordnanceWaves);
        Assert.Equal(6, wave.GetComponent<OrdnanceWave>().ordnances.Count);
        Assert.Same(imperial, wave.GetComponent<OrdnanceWave>().owner);
        Assert.True(dauntless.GetComponent<ShipProfile>().frontWeapons[1].GetComponent<ShipWeapon>().needReload);
        gm.validateButton(); // and holds its lances

        // ordnance phase: the wave runs its speed into the Murder; the Murder's turrets fire and the rest hit
        Assert.True(Engine.RunUntil(() => Ready(gm, imperial, 2, wave), 200));
        Random.InitState(7); // dice under which three torpedoes hit, and with no critical
        gm.validateButton();
        Assert.True(Engine.RunUntil(() => chaos.hasToTakeDecision, 200));
        gm.orderDontBrace();
        Assert.True(Engine.RunUntil(() => murderProfile.currentHP < hull, 300));
        int torpedoHits = gm.statsData.playersData[0].numberOfTorpedoesTouched;
        Assert.Equal(hull - torpedoHits, murderProfile.currentHP); // torpedoes are not stopped by shields
        Assert.InRange(wave.GetComponent<OrdnanceWave>().ordnances.Count, 0, 6 - torpedoHits); // those that hit are spent

        // the phases move on to the Chaos player's turn: the Murder moves, holds its fire
        Assert.True(Engine.RunUntil(() => Ready(gm, chaos, 0, murder), 600));
        Assert.Equal(1, gm.turn);
        gm.noOrders();
        gm.moveMandatory();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        gm.nextButton();
        Assert.True(Engine.RunUntil(() => Ready(gm, chaos, 1, murder), 200));
        gm.validateButton();
        // in the ordnance phase the Imperial player moves his torpedoes on
        Assert.True(Engine.RunUntil(() => gm.currentPlayer == imperial && gm.turnPhase == 2, 200));
        float from = wave.transform.position.z;
        gm.nextButton();
        gm.validateButton();
        Assert.True(Engine.RunUntil(() => wave.transform.position.z >= from + 30, 200));

        // turn 2: the Imperial player's movement phase, last turn's order gone
        Assert.True(Engine.RunUntil(() => Ready(gm, imperial, 0, lunar), 600));
        Assert.Equal(2, gm.turn);
        Assert.Equal(GameManager.orders.none, lunar.GetComponent<ShipProfile>().currentOrder);
        Assert.Equal("Turn 2/6", GameObject.Find("MainUI/Turn/Text").GetComponent<UnityEngine.UI.Text>().text);
    }
}
