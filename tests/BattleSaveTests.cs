/*
 * Checks the battle save. A skirmish is played into phase 1 of turn 1, left for the menu through
 * the main-menu question and resumed with fakeMenu.resumeBattle; it must match what was left ship
 * by ship, and in turn, phase, players and stats. A save holding a type the binder refuses throws
 * SerializationException and leaves the menu in place. A save cleared at the end of a battle is
 * not resumed. FollowScenes is hooked before each scene change so that the menu and the reopened
 * level get their objects.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A battle is saved as it is played, and resumed from the menu as it was left.</summary>
public class BattleSaveTests : GameTest, IDisposable
{
    /// <summary>
    /// The scene handler and the static battleLoaded flag both outlive a test, so both are reset
    /// here.
    /// </summary>
    void IDisposable.Dispose()
    {
        BattleEndScreen.StopFollowingScenes();
        nextLevelName.battleLoaded = false;
        Dispose();
    }

    /// <summary>Each player's ships as the save keeps them: prefab, place, heading, hull, order, squadron size.</summary>
    static string[][] Fleets(GameManager gm)
    {
        // Each ship becomes one string: prefab, x and z to three decimals, heading, hull, order
        // and squadron size (0 outside a squadron); comparing the arrays also checks the order of
        // the ships.
        return new[] { gm.originalP1, gm.originalP2 }.Select(p => p.units.Select(s =>
        {
            ShipProfile ship = s.GetComponent<ShipProfile>();
            // Each ship must still belong to the player whose list holds it, which the resumed
            // battle has to rebuild.
            Assert.Same(p, ship.owner);
            return string.Join(" ", s.GetComponent<SavableAsset>().prefabName, s.transform.position.x.ToString("F3"),
                s.transform.position.z.ToString("F3"), s.transform.eulerAngles.y.ToString("F3"), ship.currentHP, ship.currentOrder,
                ship.squadron ? ship.squadron.GetComponent<Squadron>().ships.Count : 0);
        }).ToArray()).ToArray();
    }

    static bool InMenu() { return SceneManager.GetActiveScene().name == "menu"; }

    [Fact]
    public void ABattleLeftMidTurnIsResumedFromTheMenuWithTheSameShipsTurnAndPhase()
    {
        GameManager gm = BattleEndScreen.Load(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 2) }, new[] { BattleScene.Card("CH_Murder") });
        Assert.True(BattleScene.ToTurnOne());
        GameObject lunar = BattleScene.P1.units[0], murder = BattleScene.P2.units[0];
        Vector3 deployed = lunar.transform.position;
        gm.orderAllAhead(); // passed, and the cruiser goes its full distance
        // Waits until the Lunar has finished moving and another unit is selected.
        Assert.True(Engine.RunUntil(() => gm.CanAct && gm.currentUnit != lunar, 300));
        // Three hits on the Murder, leaving it the 5 hull points checked below.
        gm.photonView.RPC("inflictDamage", PhotonTargets.All, murder.GetPhotonView().viewID, 3, 0, 0, false);
        // The next phase is the one the save must record as turnPhase 1.
        gm.nextPhase();
        Engine.Frame();
        Assert.Equal(GameManager.orders.allAheadFull, lunar.GetComponent<ShipProfile>().currentOrder);
        Assert.NotEqual(deployed, lunar.transform.position);
        Assert.Equal(5, murder.GetComponent<ShipProfile>().currentHP);
        Assert.Equal(1, gm.turnPhase);
        Assert.True(File.Exists(Path.Combine(dataDir, "bfglbatskirmish.dat")));
        Assert.True(File.Exists(Path.Combine(dataDir, "bfglbatskirmishstats.dat")));
        string[][] fleets = Fleets(gm);
        // Player one's count of orders so far must be the same after the resume.
        int orders = gm.statsData.playersData[0].numberOfOrders;

        // back to the menu, then on with the battle
        BattleEndScreen.FollowScenes();
        // askMainMenu only shows the question; returnTitle is what leaves the battle.
        gm.askMainMenu();
        Assert.True(BattleEndScreen.Shown("mainMenuAsk").activeSelf);
        gm.returnTitle();
        Assert.True(Engine.RunUntil(InMenu, 60));
        fakeMenu.singleton.resumeBattle();
        // The resumed level makes a new GameManager, so the wait is for that one to be able to
        // act, not for the old one.
        Assert.True(Engine.RunUntil(() => GameManager.singleton != gm && GameManager.singleton && GameManager.singleton.CanAct, 60));
        Frames(2);

        GameManager resumed = GameManager.singleton;
        Assert.Equal("destruction", SceneManager.GetActiveScene().name);
        Assert.Equal(fleets, Fleets(resumed));
        // Four ships in all (the Lunar, two Swords and the Murder), so the reload added no copies.
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("ship").Length);
        Assert.Equal((1, 1), (resumed.turn, resumed.turnPhase));
        Assert.Same(resumed.originalP1, resumed.currentPlayer);
        // In the skirmish, player one is human and player two is run by AI_Chaos.
        Assert.True(resumed.originalP1.human && !resumed.originalP2.human);
        Assert.IsType<AI_Chaos>(resumed.AI_Behaviour);
        Assert.Equal(orders, resumed.statsData.playersData[0].numberOfOrders);
        Assert.True(orders > 0);

        // left again for the menu, the battle is no longer the one a new battle would load
        resumed.returnTitle();
        Assert.True(Engine.RunUntil(InMenu, 60));
        // battleLoaded goes back to false once the resumed battle is left.
        Assert.False(nextLevelName.battleLoaded);
    }

    [Fact]
    public void ASaveThatNamesATypeTheBinderDoesNotListIsRefused()
    {
        // A GameMode set to skirmish, so the menu resumes from bfglbatskirmish.dat.
        new GameObject("GameMode", typeof(gameMode)).GetComponent<gameMode>().gameModeVar = gameMode.EGameMode.skirmish;
        using (FileStream file = File.Create(Path.Combine(dataDir, "bfglbatskirmish.dat")))
            new BinaryFormatter().Serialize(file, new Hashtable { { "turn", 3 } });
        BattleEndScreen.FollowScenes();
        SceneManager.LoadScene("menu");
        Engine.Frame();

        // resumeBattle throws before anything loads, so the menu stays and battleLoaded stays
        // false.
        Assert.Throws<SerializationException>(() => fakeMenu.singleton.resumeBattle());
        Frames(2);
        Assert.False(nextLevelName.battleLoaded);
        Assert.True(InMenu());
    }

    [Fact]
    public void AClearedSaveIsNotResumed()
    {
        GameManager gm = BattleEndScreen.Load(gameMode.EGameMode.skirmish, new[] { BattleScene.Card("IM_Lunar") }, new[] { BattleScene.Card("CH_Murder") });
        Assert.True(BattleScene.ToTurnOne());
        Assert.True(File.Exists(Path.Combine(dataDir, "bfglbatskirmish.dat")));
        // Surrender, the click and ValidateEndOfStats end the battle as a finished one is ended,
        // which clears the save files.
        gm.surrend();
        gm.surrendOK();
        BattleEndScreen.FollowScenes();
        BattleEndScreen.Click();
        gm.ValidateEndOfStats();
        Assert.True(Engine.RunUntil(InMenu, 60));
        Assert.Empty(Directory.GetFiles(dataDir, "bfglbat*"));

        // With no save file left, resumeBattle loads nothing.
        fakeMenu.singleton.resumeBattle();
        Frames(2);

        Assert.False(nextLevelName.battleLoaded);
        Assert.True(InMenu());
    }
}
