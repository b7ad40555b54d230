using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A hot-seat battle (both players human, at one device) brought to the first player's turn 1 with the ships where
/// the test wants them: each player deploys in his zone and validates, then, before the first player is chosen, the
/// ships are put at their places on the table (as if deployed there), so the turn starts from those places.
/// Also the parts of the level that a turn reads besides those BattleScene makes, and the player's touches on the
/// ship panel: the throttle held forward, a weapon's button.
/// </summary>
public static class BattleTurn
{
    /// <summary>
    /// Places: (x, z, heading in degrees) for player one's ships, then player two's, in their fleets' order (any
    /// place past the last ship is left unused).
    /// </summary>
    public static GameManager Start(IEnumerable<(string prefab, int count)> p1, IEnumerable<(string prefab, int count)> p2, params (float x, float z, float heading)[] places)
    {
        GameManager gm = BattleScene.Load(gameMode.EGameMode.hotseatbattle, p1, p2);
        ShipPanel();
        BattleScene.DeployInZone(BattleScene.P1, BattleScene.ZoneP1);
        gm.validateButton();
        gm.askDepYes();
        BattleScene.DeployInZone(BattleScene.P2, BattleScene.ZoneP2);
        gm.validateButton();
        gm.askDepYes();
        BattleScene.PlaceWhenFirstPlayerAsked(places);
        gm.goFirst();
        Engine.Frame();
        return gm;
    }

    /// <summary>
    /// What the shooting reads besides the level BattleScene makes: the ship panel's sprites and each weapon button's
    /// pivot, the damage icons' sprites.
    /// </summary>
    static void ShipPanel()
    {
        ShipUI panel = GameObject.Find("ShipUI").GetComponent<ShipUI>();
        panel.cumulatedSprites = Sprites(2);
        panel.diceSprite = Sprites(6);
        panel.criticalTextures = Sprites(28);
        GameManager.singleton.damageSprites = Sprites(4);
        for (int i = 1; i <= 4; i++) BattleScene.Obj("ShipUI/Image/Sub_shot/weapon_" + i + "/pivot");
    }

    static Sprite[] Sprites(int n)
    {
        Sprite[] sprites = new Sprite[n];
        for (int i = 0; i < n; i++) sprites[i] = new Sprite();
        return sprites;
    }

    /// <summary>
    /// The throttle pushed forward (a turn made with the helm ends, then the ship moves a step a frame) until the ship
    /// has moved this far or stops.
    /// </summary>
    public static void Forward(float distance)
    {
        GameManager gm = GameManager.singleton;
        CurrentState state = gm.currentUnit.GetComponent<CurrentState>();
        gm.endTurning();
        for (int i = 0; i < 600 && state.movedThisTurn < distance; i++)
        {
            gm.moveShipForward();
            Engine.Frame();
        }
    }

    /// <summary>A weapon's button on the ship panel: "Sub_shot/weapon_1".. or "Sub_special_weapons/torpedoe".</summary>
    public static weaponUI Weapon(string path)
    {
        return GameObject.Find("ShipUI").transform.Find("Image/" + path).GetComponent<weaponUI>();
    }

    public static void Press(weaponUI button)
    {
        button.OnPointerDown(new PointerEventData(EventSystem.current));
    }
}
