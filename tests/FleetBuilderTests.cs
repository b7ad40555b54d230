/*
 * Drives the fleet builder (genericArmyCreator) through its public methods and UI components,
 * checking points totals, category filters and caps, saving, loading and deleting fleets in an XML
 * save file, faction locks and the fleets handed to the battle. Most tests open a builder with the
 * shared fixture helpers and add cards through Filter, which turns a category filter on, checks
 * the card it shows, adds it and turns the filter off again. The totals give the point values used
 * throughout: imp_battleship 365, imp_cruiser1 180 and imp_escorts3 105.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static FleetBuilderFixture;

/// <summary>Build, save, load and delete a fleet in genericArmyCreator; its hand-over to the battle.</summary>
public class FleetBuilderTests : GameTest
{
    /// <summary>
    /// One pointer event with no event system, shared by every test and passed straight to the
    /// OnPointerDown handlers of the recap, load and delete lines.
    /// </summary>
    static readonly PointerEventData click = new PointerEventData(null);

    /// <summary>
    /// The save file lives in the per-test data folder from GameTest, which is new for each test,
    /// so no test sees another's saved fleets.
    /// </summary>
    string SaveFile { get { return Path.Combine(dataDir, "bfglarmies.dat"); } }

    /// <summary>Clicks a category filter on, adds the card it shows, and clicks the filter off again while its button still takes clicks.</summary>
    static void Filter(genericArmyCreator builder, string filter, string cardId)
    {
        Click(builder, filter);
        Assert.Equal(cardId, builder.shipCard.GetComponent<ShipCard>().cardID);
        AddShownCard(builder);
        // When the add has filled the category's cap, as one battleship at 1000 points in fleet 0,
        // the filter button no longer takes clicks and the second click is skipped.
        if (builder.transform.Find("Filters/" + filter + "/IMP").GetComponent<UnityEngine.UI.Button>().interactable)
            Click(builder, filter);
    }

    /// <summary>
    /// Maps a filter's object name to the builder method behind it; any other name,
    /// filter_battleship included, falls through to filterBattleship. Each call toggles that
    /// filter, as the filters test shows by calling filterEscort twice.
    /// </summary>
    static void Click(genericArmyCreator builder, string filter)
    {
        if (filter == "filter_frigates") builder.filterEscort();
        else if (filter == "filter_light_cruiser") builder.filterLightCruiser();
        else if (filter == "filter_cruiser") builder.filterCruiser();
        else if (filter == "filter_heavy_cruiser") builder.filterHeavyCruiser();
        else builder.filterBattleship();
    }

    [Fact]
    public void AFleetIsBuiltSavedLoadedBackAndDeletedWhileAnUnboughtFactionStaysLocked()
    {
        // A 1000-point skirmish builder whose card list starts with seven cards.
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000);
        Assert.Equal(7, builder.shipCardList.Count);

        Filter(builder, "filter_battleship", "imp_battleship");
        Filter(builder, "filter_cruiser", "imp_cruiser1");
        Filter(builder, "filter_frigates", "imp_escorts3");
        // 365 + 180 + 105 = 650 of the 1000 points, shown on the Total/Value text.
        Assert.Equal(650, builder.currentArmy);
        Assert.Equal("650 / 1000", Text(builder, "Total/Value"));

        builder.showArmyRecap(true);
        // Delete on the third recap line removes the escorts, leaving 650 - 105 = 545.
        builder.transform.Find("RECAP/Panel/armyLine3/Delete").GetComponent<deleteArmyButton>().OnPointerDown(click);
        Assert.Equal(new[] { "imp_battleship", "imp_cruiser1" }, Ids(builder.selectedCards));
        Assert.Equal("545 / 1000", Text(builder, "RECAP/points2"));
        builder.hideArmyRecap();

        builder.showSavePanel();
        builder.transform.Find("saveArmy/armyName").GetComponent<UnityEngine.UI.InputField>().text = "First fleet";
        builder.saveArmy();
        // The file must hold exactly one saved fleet, with index 1, its 545 points and its two
        // card ids in order.
        XElement saved = XDocument.Load(SaveFile).Descendants("armySavedData").Single();
        Assert.Equal("First fleet", (string)saved.Element("armyName"));
        Assert.Equal(1, (int)saved.Element("armyIndex"));
        Assert.Equal(545, (int)saved.Element("armyPoints"));
        Assert.Equal(new[] { "imp_battleship", "imp_cruiser1" }, saved.Element("cardPrefabNames").Elements().Select(e => e.Value));

        // Switching faction empties the selection, so the load below has to restore the cards from
        // the file.
        builder.switchSM();
        Assert.Empty(builder.selectedCards);
        builder.showLoadPanel(true);
        Transform line = builder.transform.Find("loadArmy/Panel/armyLine1");
        Assert.Equal("First fleet", line.Find("Image/Name").GetComponent<TextMeshProUGUI>().text);
        // Loading the line brings back both cards and 545 points and turns the card list back to
        // the imp_ cards.
        line.Find("Image").GetComponent<armyLoadLine>().OnPointerDown(click);
        Assert.Equal(new[] { "imp_battleship", "imp_cruiser1" }, Ids(builder.selectedCards));
        Assert.Equal(545, builder.currentArmy);
        Assert.All(builder.shipCardList, c => Assert.StartsWith("imp_", c.name));

        builder.showLoadPanel(true);
        // The load panel is opened again first; Delete removes the entry from the file and hides
        // its line.
        line.Find("Delete").GetComponent<deleteArmySave>().OnPointerDown(click);
        Assert.Empty(XDocument.Load(SaveFile).Descendants("armySavedData"));
        Assert.False(line.gameObject.activeSelf);

        builder.switchNecron();
        // The Necron product id is not among the bought products, so after a frame the switch only
        // shows ncLocked, keeping the imp_ list and the two selected cards.
        Frames(1);
        Assert.DoesNotContain("xgt78gh_57obl==", StoreManager.singleton.IAP_Bought);
        Assert.True(builder.ncLocked.activeSelf);
        Assert.All(builder.shipCardList, c => Assert.StartsWith("imp_", c.name));
        Assert.Equal(2, builder.selectedCards.Count);
    }

    [Fact]
    public void TheCardShownIsTheShipsModelStatsAndWeapons()
    {
        // Fleet 1 is given a single SM_Strike card and the other five fleets are filled through
        // Cards, so the cruiser filter has SM_Strike to show.
        Menu(gameMode.EGameMode.skirmish, 1000, 1);
        ShipCards(1, "SM_Strike");
        foreach (int fleet in new[] { 0, 2, 3, 4, 5 }) Cards(fleet);
        genericArmyCreator builder = Builder();
        // One frame lets the builder start before its filters are used.
        Engine.Frame();

        builder.filterCruiser();
        Assert.Equal("SM_Strike", builder.shipCard.GetComponent<ShipCard>().cardID);
        Assert.NotNull(GameObject.Find("SM_Strike(Clone)")); // its model, turning before the preview camera
        // The stats come from the BaseCard texts; the weapon type is expected as the term string
        // helpText/bombardment itself.
        Assert.Equal("6", builder.transform.Find("BaseCard/HP").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("helpText/bombardment", builder.transform.Find("BaseCard/Weapon1/Type").GetComponent<TextMeshProUGUI>().text);
        AddShownCard(builder);
        Assert.Equal(new[] { "SM_Strike" }, Ids(builder.selectedCards));
    }

    // --- points limit and category caps ---

    [Fact]
    public void ACardOverThePointsLeftIsRefusedAndACardThatFitsIsStillTaken()
    {
        // Two imp_cruiser1 at 180 each make 360 of 500, leaving 140.
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 500);
        Filter(builder, "filter_cruiser", "imp_cruiser1");
        Filter(builder, "filter_cruiser", "imp_cruiser1");

        // A third cruiser would reach 540, over 500, so the add is refused; 30 frames pass before
        // checking that the total and the two cards are unchanged.
        Click(builder, "filter_cruiser");
        builder.addCardToArmy();
        Frames(30);
        Assert.Equal(360, builder.currentArmy);
        Assert.Equal(2, builder.selectedCards.Count);

        // Turns the cruiser filter off again; the escorts at 105 fit the 140 left, giving 465.
        Click(builder, "filter_cruiser");
        Filter(builder, "filter_frigates", "imp_escorts3");
        Assert.Equal(465, builder.currentArmy);
        Assert.Equal("465 / 500", Text(builder, "Total/Value"));
    }

    [Theory]
    [InlineData(1000, 0, 1)]
    [InlineData(2000, 0, 2)]
    [InlineData(1000, 2, 666)]
    public void TheBattleshipCapOfTheFactionAndPointsLocksTheCategory(int points, int fleet, int cap)
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, points, fleet);
        // The battleship id comes from the fleet's set name with its Cards part turned into an
        // underscore, so a set named xCards gives x_battleship.
        string bb = Sets[fleet].Replace("Cards", "_") + "battleship";
        // At most two battleships are added: the first two cases fill caps of 1 and 2, the third
        // adds two under a cap of 666.
        for (int i = 0; i < System.Math.Min(cap, 2); i++) Filter(builder, "filter_battleship", bb);

        // Only when the adds reached the cap is the battleship gone from the card list and its
        // filter button closed to clicks.
        bool locked = cap <= 2;
        Assert.Equal(!locked, Ids(builder.shipCardList).Contains(bb));
        Assert.Equal(!locked, builder.transform.Find("Filters/filter_battleship/IMP").GetComponent<UnityEngine.UI.Button>().interactable);

        // Removing one selected battleship takes every case below its cap, so the card must come
        // back.
        builder.removeArmyLine(builder.selectedCards[0]);
        Assert.Contains(bb, Ids(builder.shipCardList));
    }

    [Fact]
    public void FiltersKeepOnlyTheChosenCategoriesAndAFactionWithoutACategoryNeverShowsIt()
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000);
        // With two filters on the list holds both categories, one light cruiser and two escort
        // cards; turning escorts off leaves the light cruiser only.
        builder.filterEscort();
        builder.filterLightCruiser();
        Assert.Equal(new[] { "imp_light", "imp_escorts3", "imp_escorts2" }.OrderBy(s => s), Ids(builder.shipCardList).OrderBy(s => s));
        builder.filterEscort();
        Assert.Equal(new[] { "imp_light" }, Ids(builder.shipCardList));

        // The sm list holds sm_cruiser1, so it is not limited to the light cruiser filter left on,
        // and it shows no light or heavy cruiser.
        builder.switchSM();
        Assert.DoesNotContain("sm_light", Ids(builder.shipCardList));
        Assert.DoesNotContain("sm_heavy", Ids(builder.shipCardList));
        Assert.Contains("sm_cruiser1", Ids(builder.shipCardList));
    }

    // --- saved fleets ---

    [Fact]
    public void AFleetWithoutANameIsNotSavedAndAFleetOverTheLimitIsNotLoaded()
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000);
        Filter(builder, "filter_battleship", "imp_battleship");
        Filter(builder, "filter_cruiser", "imp_cruiser1");
        // The name field is still empty here, so nothing is written.
        builder.saveArmy();
        Assert.False(File.Exists(SaveFile));

        builder.transform.Find("saveArmy/armyName").GetComponent<UnityEngine.UI.InputField>().text = "Big";
        builder.saveArmy();
        Assert.True(File.Exists(SaveFile));

        // The reset clears the world but the save file stays in the data folder, so the builder
        // reopened at 500 points lists the 545-point fleet.
        Engine.Reset();
        builder = Open(gameMode.EGameMode.skirmish, 500);
        builder.showLoadPanel(true);
        Transform line = builder.transform.Find("loadArmy/Panel/armyLine1");
        Assert.Equal("545 points", line.Find("Image/Points").GetComponent<TextMeshProUGUI>().text);
        // On this line the Image/Text child is expected hidden, and clicking it loads no card and
        // no points, since 545 is over 500.
        Assert.False(line.Find("Image/Text").gameObject.activeSelf);
        line.Find("Image").GetComponent<armyLoadLine>().OnPointerDown(click);
        Assert.Empty(builder.selectedCards);
        Assert.Equal(0, builder.currentArmy);
    }

    [Fact]
    public void TheFleshTearersStayLockedInABuildOtherThanTheShippedOne()
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000);
        builder.switchFT();
        // Without the Flesh Tearers product among the bought products, after a frame ftLocked
        // shows and the imp_ cards stay listed.
        Frames(1);

        Assert.DoesNotContain("bzh4po_99appl==", StoreManager.singleton.IAP_Bought);
        Assert.True(builder.ftLocked.activeSelf);
        Assert.All(builder.shipCardList, c => Assert.StartsWith("imp_", c.name));
    }

    // --- the hand-over to the battle ---

    [Fact]
    public void ASkirmishHandsBothFleetsToTheBattleThroughTheLoadingScreen()
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, 1000, 0, 2);
        Filter(builder, "filter_cruiser", "imp_cruiser1");
        Filter(builder, "filter_frigates", "imp_escorts3");
        // Both army lists are found before the launch and must survive the scene change.
        ArmyList p1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
        ArmyList p2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();

        // The launch opens the loading scene with destruction as the next level, and the builder
        // is destroyed with the old scene.
        builder.setArmyAndLaunchBattle();
        Frames(1);

        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        Assert.Equal("destruction", nextLevelName.levelName);
        Assert.False(builder);
        Assert.True(p1 && p2);
        // The escort card brings three ships: prefabs are listed per ship, names are numbered per
        // prefab, and squadron 0 holds the escorts' ship indexes 1 to 3; 180 + 105 = 285 points.
        Assert.Equal(new[] { "imp_cruiser1", "imp_escorts3", "imp_escorts3", "imp_escorts3" }, p1.shipPrefabs);
        Assert.Equal(new[] { "imp_cruiser1 1", "imp_escorts3 1", "imp_escorts3 2", "imp_escorts3 3" }, p1.shipNames);
        Assert.Equal(new[] { 1, 2, 3 }, p1.squadrons[0]);
        Assert.Equal(4, p1.numberOfShips);
        Assert.Equal(285, p1.pointValue);
        Assert.Equal(8, p1.Turns);

        Assert.NotEmpty(p2.shipPrefabs);
        Assert.All(p2.shipPrefabs, name => Assert.StartsWith("ty_", name));
        Assert.Equal(p2.shipPrefabs.Count, p2.numberOfShips);
        // Player two's pointValue is expected to equal the 1000-point limit, while player one's is
        // the 285 spent.
        Assert.Equal(1000, p2.pointValue);
        Assert.Equal(8, p2.Turns);
    }

    [Theory]
    [InlineData(500, 0, 0)]
    [InlineData(1000, 0, 1)]
    [InlineData(1500, 1, 1)]
    [InlineData(1000, 2, 1)]
    public void TheAIFleetIsBuiltWithinThePointsWhateverTheRoll(int points, int aiFleet, int seed)
    {
        // Reseeds after the base constructor's seed 1, so each case rolls the AI fleet from its
        // own seed.
        UnityEngine.Random.InitState(seed);
        genericArmyCreator builder = Open(gameMode.EGameMode.skirmish, points, 0, aiFleet);
        Filter(builder, "filter_cruiser", "imp_cruiser1");

        builder.setArmyAndLaunchBattle();

        // The AI's cards must cost between 1 and the limit, and player two gets one ship for each
        // prefab link of those cards.
        int spent = builder.AI_selectedCards.Sum(c => c.GetComponent<ShipCard>().pointValue);
        Assert.InRange(spent, 1, points);
        Assert.Equal(builder.AI_selectedCards.Sum(c => c.GetComponent<ShipCard>().prefabLinks.Count), builder.armyP2.numberOfShips);
    }

    [Fact]
    public void HotSeatTakesPlayerOnesFleetThenPlayerTwosBeforeLoadingTheBattle()
    {
        genericArmyCreator builder = Open(gameMode.EGameMode.hotseatbattle, 1000, 0, 1);
        Filter(builder, "filter_battleship", "imp_battleship");
        // The first hot-seat launch loads no scene; the builder resets for player two, with fleet
        // 1's sm_ cards.
        builder.setArmyAndLaunchBattle();
        Frames(1);

        Assert.Equal("", SceneManager.GetActiveScene().name);
        Assert.Equal("Player 2", Text(builder, "player"));
        Assert.Equal(0, builder.currentArmy);
        Assert.Empty(builder.selectedCards);
        Assert.All(builder.shipCardList, c => Assert.StartsWith("sm_", c.name));

        Filter(builder, "filter_cruiser", "sm_cruiser1");
        Filter(builder, "filter_frigates", "sm_escorts3");
        // The second launch opens the loading scene with destruction next: player one keeps the
        // 365-point battleship, player two gets 180 + 105 = 285 with its escorts as squadron 0.
        builder.setArmyAndLaunchBattle();
        Frames(1);

        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        Assert.Equal("destruction", nextLevelName.levelName);
        ArmyList p1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
        ArmyList p2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();
        Assert.Equal(new[] { "imp_battleship" }, p1.shipPrefabs);
        Assert.Equal(365, p1.pointValue);
        Assert.Equal(new[] { "sm_cruiser1", "sm_escorts3", "sm_escorts3", "sm_escorts3" }, p2.shipPrefabs);
        Assert.Equal(new[] { 1, 2, 3 }, p2.squadrons[0]);
        Assert.Equal(285, p2.pointValue);
        Assert.Equal(8, p1.Turns);
        Assert.Equal(8, p2.Turns);
    }
}
