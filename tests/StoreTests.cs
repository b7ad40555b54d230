/*
 * Tests buying the Necron faction through StoreManager: the shop's Buy button asks the store for
 * the product, an unanswered purchase unlocks nothing and writes no pod.dat, and a completed one
 * unlocks the faction and is listed again by a new StoreManager after a reset. AskedStore wraps
 * the controller to record each product id asked for.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static FleetBuilderFixture;

/// <summary>Buying a faction in the store (StoreManager with the stand-in store, which answers unpaid).</summary>
public class StoreTests : GameTest
{
    /// <summary>
    /// The Necron product id, used as given.
    /// </summary>
    const string Necron = "xgt78gh_57obl==";

    string PurchaseFile { get { return Path.Combine(dataDir, "pod.dat"); } }

    /// <summary>Notes which products the game asks the store for, and passes each ask on to the store.</summary>
    class AskedStore : IStoreController
    {
        public readonly List<string> asked = new List<string>();
        readonly IStoreController store;

        public AskedStore(IStoreController store) { this.store = store; }

        public void InitiatePurchase(string productId)
        {
            asked.Add(productId);
            store.InitiatePurchase(productId);
        }
    }

    [Fact]
    public void AnUnpaidClickLeavesTheFactionLockedAndACompletedPurchaseIsKeptAndUnlocksIt()
    {
        var shop = new GameObject("Shop", typeof(StoreButtonCallback));
        var buy = new GameObject("Buy", typeof(Image), typeof(Button));
        buy.transform.SetParent(shop.transform, false);
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000);
        // Expects the fixture to have given StoreManager a StandInStore; the wrapper takes its
        // place but passes every purchase on to it.
        var store = (StandInStore)StoreManager.singleton.controller;
        var asks = new AskedStore(store);
        StoreManager.singleton.controller = asks;

        buy.GetComponent<Button>().OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        Frames(1);
        Assert.Equal(new[] { Necron }, asks.asked);
        Assert.DoesNotContain(Necron, StoreManager.singleton.IAP_Bought);
        Assert.False(File.Exists(PurchaseFile));
        Assert.True(builder.ncLocked.activeSelf);

        // Completing the purchase unlocks Necron only; chLocked stays shown.
        store.CompletePurchase(Necron);
        Frames(1);
        Assert.Contains(Necron, StoreManager.singleton.IAP_Bought);
        Assert.False(builder.ncLocked.activeSelf);
        Assert.True(builder.chLocked.activeSelf);
        builder.switchNecron();
        Assert.NotEmpty(builder.shipCardList);
        Assert.All(builder.shipCardList, c => Assert.StartsWith("necron_", c.name));

        // After the reset a fresh StoreManager must list the purchase again.
        Engine.Reset();
        new GameObject("StoreManager", typeof(StoreManager));
        Frames(1);
        Assert.Equal(new[] { Necron }, StoreManager.singleton.IAP_Bought);
    }
}
