/*
 * These tests load a skirmish of two ships a side through BattleScene, then drive GameManager's
 * codex, help-text and ship-card entry points and read the resulting UI. CodexFixture is built
 * only after the battle has loaded, and Shown reads the visibility of any child of the ShipUI
 * object. The tests check which codex page a phase opens, and how a page replaces the one before
 * it. The ship card is checked for its stats, its boost-card view, its fleet filters and its
 * browsing, including wrapping from the first ship back to the last.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The codex page for the phase, the help texts, and the ship card viewer with its boost cards and filters.</summary>
public class CodexTests : GameTest
{
    /// <summary>
    /// With toTurnOne false the battle stays in deployment, which the last test shows as phase 666.
    /// </summary>
    static GameManager Skirmish(bool toTurnOne = true)
    {
        BattleScene.Load(gameMode.EGameMode.skirmish,
            new[] { BattleScene.Card("IM_Lunar"), BattleScene.Card("IM_Sword", 3) },
            new[] { BattleScene.Card("CH_Murder"), BattleScene.Card("CH_Idolator", 2) });
        if (toTurnOne) Assert.True(BattleScene.ToTurnOne());
        CodexFixture.Build();
        return BattleScene.Manager;
    }

    /// <summary>
    /// Transform.Find returns null for a path that does not exist, so a wrong path fails the test
    /// with a null reference rather than reading as hidden.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find("ShipUI").transform.Find(path).gameObject.activeSelf; }

    [Fact]
    public void TheCodexOpensThePhasesPageAndTheCardShowsTheShipWithItsBoostCards()
    {
        GameManager gm = Skirmish();
        GameObject lunar = BattleScene.P1.units[0];
        ShipProfile profile = lunar.GetComponent<ShipProfile>();
        // Both boost cards are added before the card opens, so the card is built with them.
        profile.boostCards.Add(ShipProfile.EBoostCard.crew1_gunnery);
        profile.boostCards.Add(ShipProfile.EBoostCard.engine2_evasiveJets);

        gm.showCodex();
        Assert.Equal(3, CodexFixture.ShownPage()); // the orders, offered when the ship is selected
        gm.noOrders();
        // The second showCodex has to wait until this panel swap has happened, or it would still
        // open the orders page.
        Assert.True(Engine.RunUntil(() => GameObject.Find("Sub_Mvt") != null, 60)); // the panel turns from orders to movement
        gm.showCodex();
        Assert.Equal(11, CodexFixture.ShownPage()); // the movement
        CodexFixture.Codex.closeCodex();
        Assert.Equal(0, CodexFixture.ShownPage());

        gm.showHelpText();
        Assert.True(Shown("Image/Sub_Mvt/help/subObject"));

        gm.displayCardUI(); // the card of the selected ship
        battleCardUI card = CodexFixture.Card;
        Assert.True(card.gameObject.activeSelf);
        Assert.Equal("+++IM_Lunar 1+++", CodexFixture.CardText("BaseCard/Name"));
        Assert.Equal("180\npoints", CodexFixture.CardText("BaseCard/Points"));
        Assert.Equal("60°", CodexFixture.CardText("BaseCard/Turn")); // 45 and the evasive jets' 15
        Assert.Equal(card.blueColor, card.transform.Find("BaseCard/Turn").GetComponent<TMPro.TextMeshProUGUI>().color);
        // Only Weapon1 and Weapon2 are visible, so the Lunar shows two weapon slots and the other
        // two stay hidden.
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(1, 4).Select(w => Shown("ShipCard/BaseCard/Weapon" + w)));
        // A white filter marks the fleet the card is browsing, here the player's own.
        Assert.Equal(Color.white, card.transform.Find("Filters/YOURS").GetComponent<Image>().color);
        Assert.Equal("Equipment", CodexFixture.CardText("boostCards/Text"));

        // The first showBonus switches the label to Status and puts one button for each boost
        // card, in the order they were added.
        card.showBonus();
        Assert.Equal("Status", CodexFixture.CardText("boostCards/Text"));
        Assert.Equal(new[] { "Gunnery crew", "Evasive jets" }, new[] { 0, 1 }.Select(k => CodexFixture.CardText("bonusButtons/" + k + "/equiped/Text")));
        // With two boost cards, the third button stays hidden.
        Assert.False(Shown("ShipCard/bonusButtons/2"));
        // Index 1 picks the second card added, the evasive jets.
        card.showBonusCard(1);
        Assert.Equal("Evasive jets", CodexFixture.CardText("BaseBCard/Name"));
        Assert.Equal("Engine", CodexFixture.CardText("BaseBCard/Category"));
        // A second showBonus goes back to the side card and hides the buttons.
        card.showBonus();
        Assert.True(Shown("ShipCard/SideCard"));
        Assert.False(Shown("ShipCard/bonusButtons"));

        card.filterEnnemy();
        Assert.Equal("+++CH_Murder 1+++", CodexFixture.CardText("BaseCard/Name"));
        Assert.Equal(Color.white, card.transform.Find("Filters/ENNEMY").GetComponent<Image>().color);
        card.filterYours();
        Assert.Equal("+++IM_Lunar 1+++", CodexFixture.CardText("BaseCard/Name"));

        // A second displayCardUI closes the card and turns off its preview camera, and the Codex
        // button shows again.
        gm.displayCardUI();
        Assert.False(card.gameObject.activeSelf);
        Assert.False(gm.previewCam.activeSelf);
        Assert.True(Shown("Codex"));
    }

    [Theory]
    [InlineData(1, true, false, 16)]  // shooting, no target yet
    [InlineData(1, true, true, 17)]   // shooting at a target
    [InlineData(2, true, false, 25)]  // ordnance
    [InlineData(3, true, false, 1)]   // a phase without its own page
    [InlineData(4, true, false, 32)]  // teleport
    [InlineData(1, false, false, 0)]  // input blocked: the codex stays shut
    [InlineData(5, false, false, 63)] // repair and deployment open it even then
    [InlineData(666, false, false, 64)]
    public void TheCodexPageFollowsThePhase(int phase, bool canAct, bool target, int page)
    {
        GameManager gm = Skirmish();
        gm.turnPhase = phase;
        gm.CanAct = canAct;
        // With no unit selected, the page comes from the phase alone, unlike page 3 in the first
        // test.
        gm.currentUnit = null;
        gm.targettedShip = target ? BattleScene.P2.units[0] : null;

        gm.showCodex();

        Assert.Equal(page, CodexFixture.ShownPage());
    }

    [Fact]
    public void ACodexPageReplacesTheLastAndAnIndexOutOfTheBookShowsNone()
    {
        Skirmish(false);
        codex book = CodexFixture.Codex;
        // Page 5 is opened first, so the next call must replace it rather than add to it.
        book.backPage(5);
        book.backPage(CodexFixture.Pages);
        Assert.Equal(CodexFixture.Pages, CodexFixture.ShownPage());
        // Pages is the last valid index; one past it leaves no page shown.
        book.backPage(CodexFixture.Pages + 1);
        Assert.Equal(0, CodexFixture.ShownPage());
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void TheShootingModifiersHelpOnlyShowsInTheShootingPhaseAndASecondCallHidesIt(int phase, bool modifiers)
    {
        GameManager gm = Skirmish();
        // Sub_shot is switched on by hand before the calls.
        GameObject.Find("ShipUI").transform.Find("Image/Sub_shot").gameObject.SetActive(true);
        gm.turnPhase = phase;

        gm.showHelpText();
        Assert.Equal(modifiers, Shown("Image/Sub_shot/ShootModifiers/subObject"));

        // The second call hides the modifiers whatever the phase.
        gm.showHelpText();
        Assert.False(Shown("Image/Sub_shot/ShootModifiers/subObject"));
    }

    [Fact]
    public void AnEnemyShipsCardBrowsesTheEnemyFleetAndShowsItsDamage()
    {
        GameManager gm = Skirmish();
        ShipProfile murder = BattleScene.P2.units[0].GetComponent<ShipProfile>();
        murder.currentHP = 5;
        battleCardUI card = CodexFixture.Card;
        // Opening an enemy ship's card selects the ENNEMY filter.
        card.openCardUI(murder);

        Assert.Equal(Color.white, card.transform.Find("Filters/ENNEMY").GetComponent<Image>().color);
        Assert.Equal("5", CodexFixture.CardText("BaseCard/HP"));
        // With HP below its full value the number turns orange.
        Assert.Equal(card.orangeColor, card.transform.Find("BaseCard/HP").GetComponent<TMPro.TextMeshProUGUI>().color);
        Assert.False(Shown("ShipCard/boostCards")); // no boost cards, no equipment view

        card.switchToPreviousShip(); // from the first ship round to the last
        // CanAct stays false while the card switches ships, and the name is read only once it
        // comes back.
        Assert.False(gm.CanAct);
        Assert.True(Engine.RunUntil(() => gm.CanAct, 30));
        Assert.Equal("+++CH_Idolator 3+++", CodexFixture.CardText("BaseCard/Name"));
        card.switchToNextShip();
        Assert.True(Engine.RunUntil(() => gm.CanAct, 30));
        Assert.Equal("+++CH_Murder 1+++", CodexFixture.CardText("BaseCard/Name"));
    }

    [Fact]
    public void DuringDeploymentTheCardsFleetIsPlayerOnesWhoeverIsPlaying()
    {
        GameManager gm = Skirmish(false);
        Assert.Equal(666, gm.turnPhase);
        gm.displayCardUI();
        Assert.Equal("+++IM_Lunar 1+++", CodexFixture.CardText("BaseCard/Name"));
        Assert.Equal(Color.white, CodexFixture.Card.transform.Find("Filters/YOURS").GetComponent<Image>().color);
        CodexFixture.Card.filterEnnemy();
        Assert.Equal("+++CH_Murder 1+++", CodexFixture.CardText("BaseCard/Name"));
    }
}
