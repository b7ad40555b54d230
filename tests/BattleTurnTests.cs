using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A battle turn, played by two players at one device (hot-seat) through the handlers of the ship panel's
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
            (-20, -20, 0), (-5, -28, 0), (5, 6, 180));
        GCPlayer imperial = BattleScene.P1, chaos = BattleScene.P2;
        GameObject lunar = imperial.units[0], dauntless = imperial.units[1], murder = chaos.units[0];
        ShipProfile murderProfile = murder.GetComponent<ShipProfile>();
        GameObject helm = GameObject.Find("ShipUI").transform.Find("Sub_Turn").gameObject;
        Assert.Equal(1, gm.turn);
        Assert.True(Ready(gm, imperial, 0, lunar));

        // movement phase: the Lunar is asked for an order and locks on (its leadership 8 against the dice, 2 and 5)
        Random.InitState(3);
        gm.orderLockOn();
        Assert.True(Engine.RunUntil(() => lunar.GetComponent<ShipProfile>().currentOrder == GameManager.orders.lockOn, 120));
        // locked on, it may not turn: no helm, straight ahead at its full speed
        BattleTurn.Forward(10);
        Assert.False(helm.activeSelf);
        gm.moveMax();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        Assert.InRange(lunar.GetComponent<CurrentState>().movedThisTurn, 20f, 20.5f);
        Assert.True(Vector3.Distance(new Vector3(-20, 0, 0), lunar.transform.position) < 0.5f, "the Lunar is at " + lunar.transform.position);

        // the Dauntless, given no order, goes ahead to where it may turn, turns to starboard towards the Murder, and
        // makes its mandatory half speed
        gm.nextButton();
        Assert.True(Ready(gm, imperial, 0, dauntless));
        gm.noOrders();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 60));
        BattleTurn.Forward(10);
        Assert.True(helm.activeSelf);
        for (int i = 0; i < 200 && dauntless.transform.eulerAngles.y < 22.6f; i++) gm.rotateShipRight();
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
        // in the ordnance phase the Imperial player picks his torpedoes, which run on their speed straight ahead
        Assert.True(Engine.RunUntil(() => gm.currentPlayer == imperial && gm.turnPhase == 2, 200));
        Vector3 from = wave.transform.position;
        gm.nextButton();
        Assert.True(Engine.RunUntil(() => wave.GetComponent<OrdnanceWave>().actionTaken, 300));
        Assert.InRange(Vector3.Distance(from, wave.transform.position), 30f, 30.3f);

        // turn 2: the Imperial player's movement phase, last turn's order gone
        Assert.True(Engine.RunUntil(() => Ready(gm, imperial, 0, lunar), 600));
        Assert.Equal(2, gm.turn);
        Assert.Equal(GameManager.orders.none, lunar.GetComponent<ShipProfile>().currentOrder);
        Assert.Equal("Turn 2/6", GameObject.Find("MainUI/Turn/Text").GetComponent<UnityEngine.UI.Text>().text);
    }

    /// <summary>
    /// The Lunar (facing the table's far end) in the shooting phase, after its mandatory move, the enemy's ships
    /// (a Murder unless told) in range on its starboard side.
    /// </summary>
    static GameManager LunarReadyToShoot(params (string, int)[] enemy)
    {
        if (enemy.Length == 0) enemy = new[] { Card("CH_Murder") };
        GameManager gm = BattleTurn.Start(new[] { Card("IM_Lunar") }, enemy, (0, -30, 0), (20, -20, 180), (60, 30, 180), (70, 30, 180));
        gm.noOrders();
        gm.moveMandatory();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        gm.nextButton();
        Assert.True(Engine.RunUntil(() => Ready(gm, BattleScene.P1, 1, BattleScene.P1.units[0]), 200));
        return gm;
    }

    [Theory]
    [InlineData(-20, 0, "portside")]
    [InlineData(20, 19, "starboard")] // 46 degrees off the bow: still abeam
    [InlineData(19, 20, null)]        // 44 degrees: in the prow's arc, where the Lunar has no gun
    [InlineData(0, -20, null)]        // astern
    [InlineData(29, 0, "starboard")]
    [InlineData(31, 0, null)]         // beyond the broadside's 30
    public void ATargetMustBeInTheWeaponsArcAndRange(float right, float ahead, string side)
    {
        GameManager gm = LunarReadyToShoot();
        GameObject lunar = BattleScene.P1.units[0], murder = BattleScene.P2.units[0];
        ShipProfile profile = lunar.GetComponent<ShipProfile>();
        murder.transform.position = lunar.transform.position + new Vector3(right, 0, ahead);

        gm.showTargets();

        var guns = side == "starboard" ? profile.starboardWeapons : side == "portside" ? profile.portsideWeapons : new System.Collections.Generic.List<GameObject>();
        Assert.Equal(guns, murder.GetComponent<CurrentState>().targettedBy);
        Assert.Equal(side != null, gm.availableTargets.Contains(murder));
    }

    [Fact]
    public void TwoBatteriesOnOneTargetGetACombinedButtonThatLeavesTheOtherWeaponsTheirOwn()
    {
        GameManager gm = LunarReadyToShoot();
        ShipProfile lunar = BattleScene.P1.units[0].GetComponent<ShipProfile>();
        GameObject murder = BattleScene.P2.units[0];
        GameObject starboardBattery = lunar.starboardWeapons.Find(w => w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery);
        GameObject portBattery = lunar.portsideWeapons.Find(w => w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery);
        GameObject lance = lunar.starboardWeapons.Find(w => w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance);
        murder.GetComponent<CurrentState>().targettedBy = new System.Collections.Generic.List<GameObject> { starboardBattery, portBattery, lance };

        gm.shipUI.showWeaponTarget(murder);
        Frames(30);

        Assert.Same(lance, BattleTurn.Weapon("Sub_shot/weapon_3").linkedWeapon);
        weaponUI combined = BattleTurn.Weapon("Sub_shot/weapon_4");
        Assert.True(combined.linkedWeapon.GetComponent<ShipWeapon>().generatedWeapon);
        Assert.Equal(new[] { starboardBattery, portBattery }, combined.linkedWeapons);

        // with the panel's four slots taken, the combined button takes the last battery's
        GameObject portLance = lunar.portsideWeapons.Find(w => w.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance);
        murder.GetComponent<CurrentState>().targettedBy = new System.Collections.Generic.List<GameObject> { starboardBattery, lance, portBattery, portLance };
        gm.shipUI.showWeaponTarget(murder);
        Frames(30);
        Assert.Same(portLance, BattleTurn.Weapon("Sub_shot/weapon_4").linkedWeapon);
        Assert.Equal(new[] { starboardBattery, portBattery }, BattleTurn.Weapon("Sub_shot/weapon_3").linkedWeapons);
    }

    /// <summary>The hits a shot of the Lunar's starboard battery has rolled, as the roller hands them to every client.</summary>
    static void Hits(GameManager gm, GameObject target, int hits)
    {
        GameObject lunar = BattleScene.P1.units[0];
        gm.selectWeapon(lunar.GetComponent<ShipProfile>().starboardWeapons[0], null);
        gm.photonView.RPC("shootWithDamageRPC", PhotonTargets.All, lunar.GetPhotonView().viewID, target.GetPhotonView().viewID, hits);
    }

    [Theory]
    [InlineData(2, 8, false)] // the two shields stop both hits
    [InlineData(5, 5, false)]
    [InlineData(6, 4, true)]  // half its hull gone: crippled
    public void HitsPastTheShieldsTakeHullPointsAndHalfTheHullCripples(int hits, int hull, bool crippled)
    {
        GameManager gm = LunarReadyToShoot();
        ShipProfile murder = BattleScene.P2.units[0].GetComponent<ShipProfile>();

        Random.InitState(1); // no 6 among the critical dice
        Hits(gm, murder.gameObject, hits);

        Assert.Equal(hull, murder.currentHP);
        Assert.Empty(murder.criticalDamages);
        Assert.Equal(crippled, murder.Crippled);
        // a crippled ship is slower, its shields and its guns halved
        Assert.Equal(crippled ? 20 : 25, murder.Speed);
        Assert.Equal(crippled ? 1 : 2, murder.Shield);
        Assert.Equal(crippled ? 5 : 10, murder.starboardWeapons[0].GetComponent<ShipWeapon>().Force);
    }

    [Fact]
    public void TheBlastMarkersOfHitsOnTheShieldsTakeThemDownForTheNextShot()
    {
        GameManager gm = LunarReadyToShoot();
        GameObject murder = BattleScene.P2.units[0];
        ShipProfile profile = murder.GetComponent<ShipProfile>();

        // each of its two shields stops a hit and leaves a blast marker on the base, on the side of the shot
        Hits(gm, murder, 2);
        Assert.Equal(8, profile.currentHP);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("blast").Length);
        Assert.Equal(2, gm.countBlastMarkersInContact(murder));

        // the next two hits meet the markers in contact and no shield
        Random.InitState(1);
        Hits(gm, murder, 2);
        Assert.Equal(6, profile.currentHP);
    }

    [Fact]
    public void AHitThroughTheShieldsMayBeACriticalThatTakesEffect()
    {
        GameManager gm = LunarReadyToShoot();
        ShipProfile murder = BattleScene.P2.units[0].GetComponent<ShipProfile>();

        Random.InitState(26); // dice under which the hit's critical die is a 6, and the chart gives 6: engine room damaged
        Hits(gm, murder.gameObject, 3);

        Assert.Equal(new[] { GameManager.criticalDamage.engineRoomDamaged }, murder.criticalDamages);
        Assert.Equal(6, murder.currentHP); // one hit past the shields, one more from the critical
        Assert.True(murder.cannotTurn);
    }

    [Theory]
    [InlineData("CH_Idolator", 2, 1, 45, null)]           // an escort is removed at once
    [InlineData("CH_Murder", 10, 3, 170, "driftingHulk")] // a cruiser rolls on the catastrophic chart: under these dice 6 or less, a drifting hulk
    [InlineData("CH_Murder", 10, 5, 170, null)]           // under these, 9 or more: it blows up
    public void AShipWithNoHullLeftIsDestroyedAndScoresItsPointsToTheOtherPlayer(string prefab, int hits, int seed, int points, string hulk)
    {
        GameManager gm = LunarReadyToShoot(Card("CH_Murder"), Card("CH_Idolator", 2));
        GameObject ship = BattleScene.P2.units.First(s => s.GetComponent<SavableAsset>().prefabName == prefab);

        Random.InitState(seed);
        Hits(gm, ship, hits);
        Engine.Frame();

        Assert.Equal(points, BattleScene.P1.score);
        Assert.Equal(1, gm.statsData.playersData[0].numberOfShipDestroyed);
        Assert.Equal(hulk, ship ? ship.GetComponent<ShipProfile>().ShipCategory.ToString() : null);
        Assert.Equal(hulk != null, BattleScene.P2.units.Contains(ship));
    }

    [Fact]
    public void AShipThatEndsItsMoveInContactWithAnEnemyBoardsItAndTheBoardingIsFoughtToItsResult()
    {
        // the Retribution's 10 hull against the Murder's 8 and its 2 turrets: enough to board
        GameManager gm = BattleTurn.Start(new[] { Card("IM_Retribution") }, new[] { Card("CH_Murder") }, (0, -30, 0), (0, -16, 180));
        GameObject retribution = BattleScene.P1.units[0], murder = BattleScene.P2.units[0];
        gm.noOrders();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 60));
        gm.moveMandatory(); // its half speed brings its base against the Murder's
        Assert.True(Engine.RunUntil(() => gm.CanAct, 120));
        Assert.Equal(new[] { murder }, gm.closeTargets);

        // the player touches the Murder's marker and presses the boarding button that takes the panel's first slot
        gm.touchCloseTarget(murder);
        weaponUI button = BattleTurn.Weapon("Sub_shot/weapon_1");
        Frames(30);
        Assert.Null(button.linkedWeapon);
        BattleTurn.Press(button);
        Assert.True(Engine.RunUntil(() => gm.boardings.Count == 1, 60));
        boarding board = gm.boardings[0].GetComponent<boarding>();
        Assert.Same(retribution, board.ship1);
        Assert.Same(murder, board.ship2);
        Assert.True(murder.GetComponent<CurrentState>().boarding);

        Assert.True(Engine.RunUntil(() => gm.turnPhase == 3 && gm.boardingInProgress, 300));
        Assert.True(Engine.RunUntil(() => !gm.boardingInProgress, 900));
        // under these dice the boarders' total beats the defenders' (with its turrets): the Murder loses the difference
        int attack = int.Parse(gm.uiBoarding.transform.Find("value1").GetComponent<UnityEngine.UI.Text>().text);
        int defence = int.Parse(gm.uiBoarding.transform.Find("value2").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(attack > defence);
        Assert.Equal(8 - (attack - defence), murder.GetComponent<ShipProfile>().currentHP);
        Assert.Empty(gm.boardings);
        Assert.False(murder.GetComponent<CurrentState>().boarding);
        Assert.False(retribution.GetComponent<CurrentState>().boarding);
    }

    [Theory]
    [InlineData(7, true)]  // the dice, 2 and 5, make 7: at most the leadership passes
    [InlineData(6, false)]
    public void AnOrderTakesEffectOnlyIfTheLeadershipTestPasses(int leadership, bool passes)
    {
        GameManager gm = BattleTurn.Start(new[] { Card("IM_Lunar") }, new[] { Card("CH_Murder") }, (0, -30, 0), (0, 40, 180));
        GCPlayer imperial = BattleScene.P1;
        ShipProfile lunar = imperial.units[0].GetComponent<ShipProfile>();
        lunar.LeaderShip = leadership;

        Random.InitState(3);
        gm.orderAllAhead();
        Assert.True(Engine.RunUntil(() => lunar.currentOrder != GameManager.orders.none || !imperial.canGiveOrder, 120));
        int extra = lunar.allAheadDistance;

        Assert.Equal(1, gm.statsData.playersData[0].numberOfOrders);
        Assert.Equal(passes ? 1 : 0, gm.statsData.playersData[0].numberOfOrdersPassed);
        Assert.Equal(passes ? GameManager.orders.allAheadFull : GameManager.orders.none, lunar.currentOrder);
        // a failed order ends the player's orders for the turn
        Assert.Equal(passes, imperial.canGiveOrder);
        if (passes)
        {
            // all ahead full: 4d6 more than its speed, the whole of it moved at once
            Assert.InRange(extra, 4, 24);
            Assert.True(Engine.RunUntil(() => lunar.GetComponent<CurrentState>().actionTaken, 300));
            Assert.InRange(lunar.GetComponent<CurrentState>().movedThisTurn, 20 + extra, 20.5f + extra);
        }
        else
            Assert.Equal(0, lunar.GetComponent<CurrentState>().movedThisTurn);
    }

    [Theory]
    [InlineData("IM_Lunar", 20, 10, 45)]
    [InlineData("IM_Dauntless", 25, 10, 90)]
    public void AShipMovesWithinItsSpeedAndTurnsOnlyAfterItsTurnDistanceAndWithinItsTurn(string prefab, float speed, float toTurn, float turn)
    {
        GameManager gm = BattleTurn.Start(new[] { Card(prefab) }, new[] { Card("CH_Murder") }, (0, -40, 0), (60, 40, 180));
        GameObject ship = BattleScene.P1.units[0];
        CurrentState state = ship.GetComponent<CurrentState>();
        GameObject helm = GameObject.Find("ShipUI").transform.Find("Sub_Turn").gameObject;
        gm.noOrders();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 60));

        // not done before half its speed, no helm before its turn distance
        gm.validateButton();
        Assert.False(state.actionTaken);
        Assert.False(helm.activeSelf);
        BattleTurn.Forward(toTurn);
        Assert.Equal(toTurn, state.movedThisTurn);
        Assert.True(helm.activeSelf);

        // the helm turns it no further than its turn, and the throttle no further than its speed
        for (int i = 0; i < 1000; i++) gm.rotateShipRight();
        Assert.InRange(ship.transform.eulerAngles.y, turn - 0.5f, turn + 0.5f); // to within a step of the wheel
        BattleTurn.Forward(speed + 10);
        Assert.InRange(state.movedThisTurn, speed, speed + 0.3f);
        Assert.True(Vector3.Distance(ship.transform.position, new Vector3(0, 0, -40 + toTurn)) <= speed - toTurn + 0.3f);

        gm.validateButton();
        Assert.True(state.actionTaken);
    }
}
