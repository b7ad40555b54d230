using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skirmish (the AI is player 2) brought to the AI's turn 1: the deployment is validated, the ships are put
/// where the test wants them (as if deployed there; none given: where the deployment left them), and the human
/// player, asked who plays first, lets the AI go first, so initPhase hands the movement phase to the AI.
/// </summary>
public static class AITurn
{
    public static GameManager Start(IEnumerable<(string prefab, int count)> p1, IEnumerable<(string prefab, int count)> p2, params (float x, float z, float heading)[] places)
    {
        GameManager gm = BattleScene.Load(gameMode.EGameMode.skirmish, p1, p2);
        gm.validateButton();
        gm.askDepYes();
        BattleScene.PlaceWhenFirstPlayerAsked(places);
        gm.goSecond();
        return gm;
    }
}
