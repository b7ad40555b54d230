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
        if (!Engine.RunUntil(() => gm.uiManager.transform.Find("FirstPlayerUI").gameObject.activeSelf, 60))
            throw new InvalidOperationException("the first player was not asked");
        List<GameObject> ships = new List<GameObject>(BattleScene.P1.units);
        ships.AddRange(BattleScene.P2.units);
        for (int i = 0; i < places.Length; i++)
        {
            ships[i].transform.position = new Vector3(places[i].x, 0, places[i].z);
            ships[i].transform.eulerAngles = new Vector3(0, places[i].heading, 0);
        }
        gm.goSecond();
        return gm;
    }
}
