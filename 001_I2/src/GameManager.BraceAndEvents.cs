/*
 * Resolves the brace and "all is lost" decisions for a ship under threat, fires scripted dialogue
 * events, picks the codex help page, handles a disconnecting opponent, shows the challenge
 * progress screen, and tracks weapon reload flags. The routines run locally: they read the shared
 * braceShip field, roll a check, and then broadcast the outcome through Photon RPCs so every
 * client updates the owner's decision flags the same way. Each event check scans
 * eventsManager.BFGEvents in order and consumes only the first matching event. The reload helpers
 * walk all four weapon arcs of a ship.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using Photon;
using I2.Loc;

public partial class GameManager : Photon.MonoBehaviour
{
    #region Part VARIABLES &FUNCTIONS

    #region BRACE/ALL IS LOST FUNCTIONS
    /// <summary>
    /// Copies braceShip into a local and clears the field first, so later steps never see a stale
    /// brace target. It also zeroes bonusDice and bonusLD before orderCheck rolls. Both branches
    /// wait 1.6 seconds only when the owner is a non-null human. They fade the dice and send the
    /// result to every member of the ship's squadron, or to the ship alone when it has none.
    /// </summary>
    public IEnumerator routineBrace()
    {
        GameObject bracingShip = braceShip;
        braceShip = null;
        bonusDice = 0;
        bonusLD = 0;
        if (orderCheck(bracingShip, false))
        {
            if (bracingShip.GetComponent<ShipProfile>().owner != null && bracingShip.GetComponent<ShipProfile>().owner.human)
            {
                yield return new WaitForSeconds(1.6f);
            }
            DiceUI.singleton.fadeAllDice(true);
            if (bracingShip.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject ship in bracingShip.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    // The order RPC runs before setBraceSuccess on each ship, so the order is
                    // already set when the owner's decision flags change on all clients.
                    gameObject.GetPhotonView().RPC("shipSetOrder", PhotonTargets.All, ship.GetPhotonView().viewID, 6);
                    gameObject.GetPhotonView().RPC("setBraceSuccess", PhotonTargets.All, ship.GetPhotonView().viewID);
                }
            }
            else
            {
                gameObject.GetPhotonView().RPC("shipSetOrder", PhotonTargets.All, bracingShip.GetPhotonView().viewID, 6);
                gameObject.GetPhotonView().RPC("setBraceSuccess", PhotonTargets.All, bracingShip.GetPhotonView().viewID);
            }
            shipUI.hideAllSubs();
        }
        else
        {
            if (bracingShip.GetComponent<ShipProfile>().owner != null && bracingShip.GetComponent<ShipProfile>().owner.human)
            {
                yield return new WaitForSeconds(1.6f);
            }
            DiceUI.singleton.fadeAllDice(true);
            if (bracingShip.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject ship in bracingShip.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    gameObject.GetPhotonView().RPC("setBraceFail", PhotonTargets.All, ship.GetPhotonView().viewID);
                }
            }
            else
            {
                gameObject.GetPhotonView().RPC("setBraceFail", PhotonTargets.All, bracingShip.GetPhotonView().viewID);
            }
            shipUI.hideAllSubs();
        }
    }
    /// <summary>
    /// In turn phase 3 the decline goes through the all-is-lost path instead. Both paths send
    /// setDecision, hide the sub-panels, close the brace prompt and clear braceShip. braceShip must
    /// still be set when this is called, because its view ID is read first.
    /// </summary>
    public void orderDontBrace()
    {
        if (turnPhase == 3)
        {
            orderDontAllIsLost();
        }
        else
        {
            gameObject.GetPhotonView().RPC("setDecision", PhotonTargets.All, braceShip.GetPhotonView().viewID);
            shipUI.hideAllSubs();
            uiManager.switchBrace(false, string.Empty);
            braceShip = null;
        }
    }
    /// <summary>
    /// Runs on every client. removeBraced is true only when the ship's owner is not
    /// originalTurnPlayer. The owner is marked as having braced and as no longer needing to decide.
    /// </summary>
    [PunRPC]
    void setBraceSuccess(int shipViewID)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().removeBraced = (ship.GetComponent<ShipProfile>().owner != originalTurnPlayer);
        ship.GetComponent<ShipProfile>().owner.decisionBrace = true;
        ship.GetComponent<ShipProfile>().owner.hasToTakeDecision = false;
        braceShip = null;
    }
    /// <summary>
    /// Like setBraceSuccess, but it records the current unit as the one the ship failed to brace
    /// against. The owner's decisionBrace is still set to true, because the brace was attempted
    /// even though it failed.
    /// </summary>
    [PunRPC]
    void setBraceFail(int shipViewID)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<CurrentState>().failedBraceAgainst = currentUnit;
        ship.GetComponent<ShipProfile>().owner.decisionBrace = true;
        ship.GetComponent<ShipProfile>().owner.hasToTakeDecision = false;
        braceShip = null;
    }
    /// <summary>
    /// Records a declined decision: decisionBrace becomes false and the pending-decision flag is
    /// cleared. braceShip is left to the caller to reset.
    /// </summary>
    [PunRPC]
    void setDecision(int shipViewID)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().owner.decisionBrace = false;
        ship.GetComponent<ShipProfile>().owner.hasToTakeDecision = false;
    }

    /// <summary>
    /// Closes the brace prompt before the coroutine starts. The routine reads singleton.braceShip,
    /// so that field must still hold the ship at this point.
    /// </summary>
    public void orderAllIsLost()
    {
        uiManager.switchBrace(false, string.Empty);
        StartCoroutine(routineAllIsLost());
    }
    /// <summary>
    /// Unlike routineBrace, this never clears braceShip itself. On success it broadcasts the
    /// result, waits 1 second, then picks one of two catastrophic outcomes. It then waits 8 seconds
    /// for the explosion and releases boardingInProgress and the AI's inBracePhase flag. On failure
    /// it only broadcasts and releases the AI flag.
    /// </summary>
    public IEnumerator routineAllIsLost()
    {
        GameObject bracingShip = singleton.braceShip;
        if (moraleCheck(bracingShip, false))
        {
            yield return new WaitForSeconds(1.6f);
            gameObject.GetPhotonView().RPC("setAllIsLostSuccess", PhotonTargets.All, bracingShip.GetPhotonView().viewID);
            shipUI.hideAllSubs();
            yield return new WaitForSeconds(1);
            // Integer Random.Range excludes its upper bound, so rand is 0 or 1 with equal odds.
            int rand = UnityEngine.Random.Range(0, 2);
            if (rand == 0)
            {
                // Catastrophique 3
                calculateExplosion(bracingShip, Dice.cumulatedDices(6, 3), bracingShip.GetComponent<ShipProfile>().HullPoints / 2, 0);
                // HullPoints / 2 is integer division, so a 7-hull ship passes 3 here; the other
                // branch passes the full hull value.
                instantiateBlastMarkersAtShipPosition(bracingShip, bracingShip.GetComponent<ShipProfile>().HullPoints / 2);
                gameObject.GetPhotonView().RPC("inflictCatastrophic", PhotonTargets.All, bracingShip.GetPhotonView().viewID, 3);
            }
            else
            {
                // Catastrophique 4
                calculateExplosion(bracingShip, Dice.cumulatedDices(6, 3), bracingShip.GetComponent<ShipProfile>().HullPoints, 0);
                instantiateBlastMarkersAtShipPosition(bracingShip, bracingShip.GetComponent<ShipProfile>().HullPoints);
                gameObject.GetPhotonView().RPC("inflictCatastrophic", PhotonTargets.All, bracingShip.GetPhotonView().viewID, 4);
            }
            yield return new WaitForSeconds(8);
            bracingShip = null;
            boardingInProgress = false;
            if (GetComponent<I_ArtificialIntelligence>() != null)
            {
                GetComponent<I_ArtificialIntelligence>().inBracePhase = false;
            }
        }
        else
        {
            yield return new WaitForSeconds(1.6f);
            gameObject.GetPhotonView().RPC("setAllIsLostFail", PhotonTargets.All, bracingShip.GetPhotonView().viewID);
            shipUI.hideAllSubs();
            if (GetComponent<I_ArtificialIntelligence>() != null)
            {
                GetComponent<I_ArtificialIntelligence>().inBracePhase = false;
            }
        }
    }

    /// <summary>
    /// Declines the all-is-lost test with the same steps as a declined brace.
    /// </summary>
    public void orderDontAllIsLost()
    {
        gameObject.GetPhotonView().RPC("setDecision", PhotonTargets.All, braceShip.GetPhotonView().viewID);
        shipUI.hideAllSubs();
        uiManager.switchBrace(false, string.Empty);
        braceShip = null;
    }
    /// <summary>
    /// Besides setting the decision flags, it updates destroy objectives and awards the ship's
    /// points to every player except its owner. A necron ship counts double, so a pointValue of 150
    /// gives each other player 300.
    /// </summary>
    [PunRPC]
    void setAllIsLostSuccess(int shipViewID)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().owner.decisionBrace = true;
        ship.GetComponent<ShipProfile>().owner.hasToTakeDecision = false;
        updateDestroyObjective(ship);
        foreach (GCPlayer player in players)
        {
            if (player == ship.GetComponent<ShipProfile>().owner) { continue; }
            player.score += ship.GetComponent<ShipProfile>().pointValue * (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.necron ? 2 : 1);
        }
    }
    /// <summary>
    /// The test failed, so the owner is treated as not having taken the option, and braceShip is
    /// cleared on every client.
    /// </summary>
    [PunRPC]
    void setAllIsLostFail(int shipViewID)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().owner.decisionBrace = false;
        ship.GetComponent<ShipProfile>().owner.hasToTakeDecision = false;
        braceShip = null;
    }
    #endregion

    #region CHECK EVENT
    /// <summary>
    /// Fires the first death event whose target is either unset (any death) or this exact object.
    /// It blocks further actions, shows the dialogue and removes the event. The early return means
    /// at most one event is consumed per call. That return also means removing the event inside the
    /// indexed loop never skips an entry.
    /// </summary>
    void checkEventForDeath(GameObject objectDead)
    {
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.death)
            {
                if (eventsManager.BFGEvents[i].targetObject == null || eventsManager.BFGEvents[i].targetObject == objectDead)
                {
                    CanAct = false;
                    dialogueUI.gameObject.SetActive(true);
                    dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                    eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as the death check, except that an objective event fires only for its own
    /// target. An event with a null target never matches a non-null objective here.
    /// </summary>
    void checkEventForObjective(GameObject objective)
    {
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.objective)
            {
                if (eventsManager.BFGEvents[i].targetObject == objective)
                {
                    CanAct = false;
                    dialogueUI.gameObject.SetActive(true);
                    dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                    eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Only the first start event is shown per call. Any further start events stay in the list
    /// until this is called again.
    /// </summary>
    void checkEventForStart()
    {
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.start)
            {
                CanAct = false;
                dialogueUI.gameObject.SetActive(true);
                dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                return;
            }
        }
    }

    /// <summary>
    /// The event must match the current turn and phase. Its turnPlayer value, 1 or 2, is compared
    /// with whichever original player is currently playing, so events keep their side even if
    /// currentPlayer changes objects later.
    /// </summary>
    void checkEventForTurnPhase()
    {
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.turnPhase)
            {
                if (eventsManager.BFGEvents[i].turn == turn && eventsManager.BFGEvents[i].turnPhase == turnPhase)
                {
                    // Any turnPlayer value other than 1 or 2 can never match, so such an event is
                    // never fired by this check.
                    if ((eventsManager.BFGEvents[i].turnPlayer == 1 && currentPlayer == originalP1) || (eventsManager.BFGEvents[i].turnPlayer == 2 && currentPlayer == originalP2))
                    {
                        CanAct = false;
                        dialogueUI.gameObject.SetActive(true);
                        dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                        eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skipped entirely when the current player is not human, so AI turns never consume selection
    /// events. A turn of 0 acts as a wildcard matching any turn, and a null target matches any
    /// selected unit.
    /// </summary>
    void checkEventForSelection()
    {
        if (currentPlayer.human == false) { return; }
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.selection)
            {
                if (eventsManager.BFGEvents[i].targetObject == null || currentUnit == eventsManager.BFGEvents[i].targetObject)
                {
                    if (eventsManager.BFGEvents[i].turn == turn || eventsManager.BFGEvents[i].turn == 0)
                    {
                        if (eventsManager.BFGEvents[i].turnPhase == turnPhase)
                        {
                            CanAct = false;
                            dialogueUI.gameObject.SetActive(true);
                            dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                            eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same matching rules as the selection check, but it compares against targettedShip rather
    /// than currentUnit.
    /// </summary>
    void checkEventForTarget()
    {
        if (currentPlayer.human == false) { return; }
        for (int i = 0; i < eventsManager.BFGEvents.Count; i++)
        {
            if (eventsManager.BFGEvents[i].declencheur == EventsManager.IDeclencheur.target)
            {
                if (eventsManager.BFGEvents[i].targetObject == null || targettedShip == eventsManager.BFGEvents[i].targetObject)
                {
                    if (eventsManager.BFGEvents[i].turn == turn || eventsManager.BFGEvents[i].turn == 0)
                    {
                        if (eventsManager.BFGEvents[i].turnPhase == turnPhase)
                        {
                            // When examID is 17, the event waits until the lightning panel is
                            // visible. Returning here leaves the event in the list so a later call
                            // can still fire it.
                            if (examID == 17 && shipUI.gameObject.transform.Find("Image").Find("Sub_shot").Find("LightningPanel").gameObject.activeSelf == false) { return; }
                            CanAct = false;
                            dialogueUI.gameObject.SetActive(true);
                            dialogueUI.displayDialogue(eventsManager.BFGEvents[i].dialogue);
                            eventsManager.BFGEvents.Remove(eventsManager.BFGEvents[i]);
                            return;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region CODEX
    /// <summary>
    /// While actions are blocked, the codex opens only in phases 5 and 666. Otherwise the page is
    /// chosen from the current game state.
    /// </summary>
    public void showCodex()
    {
        if (!CanAct && turnPhase != 666 && turnPhase != 5) { return; }
        int selectedPageNumber = selectCodexPage();
        codex.singleton.backPage(selectedPageNumber);
    }
    /// <summary>
    /// Chooses the page from the turn phase and, within a phase, from the first condition that
    /// holds. For example, phase 0 with no synaptic mode, no order being given and two close
    /// targets returns 33. Phases 1 and 2 inspect the current unit and target. Any phase not listed
    /// returns 1.
    /// </summary>
    int selectCodexPage()
    {
        if (turnPhase == 0)
        {
            // Synaptic control takes priority over every other phase-0 case, including a hiveship
            // that can still use it.
            if (synapticControlMode || (currentUnit != null && currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.HIVESHIP && currentUnit.GetComponent<CurrentState>().canUseSynapticControl))
            {
                return 68;
            }
            else if (givingOrder) { return 3; }
            else if (closeTargets.Count > 0) { return 33; }
            return 11;
        }
        else if (turnPhase == 1)
        {
            // The first unit of the current player is checked (it must exist as a live object) to
            // decide the faction page before any nova or target state is looked at.
            if (currentPlayer.units[0] && currentPlayer.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.necron)
            {
                return 76;
            }
            if (novaTemplate.activeSelf == true) { return 22; }
            else if (targettedShip == null) { return 16; }
            else if (targettedShip != null) { return 17; }
        }
        else if (turnPhase == 2)
        {
            // Both ordnance checks require a current unit with an OrdnanceWave component. With no
            // current unit the general ordnance page 25 is returned.
            if (currentUnit != null && currentUnit.GetComponent<OrdnanceWave>().torpedoeWave == true) { return 26; }
            else if (currentUnit != null && currentUnit.GetComponent<OrdnanceWave>().torpedoeWave == false) { return 27; }
            return 25;
        }
        else if (turnPhase == 4) { return 32; }
        else if (turnPhase == 5) { return 63; }
        else if (turnPhase == 666) { return 64; }
        return 1;
    }
    #endregion

    #region SURRENDER
    public void SetOrderSuccess(bool value)
    {
        orderSuccess = value;
    }
    /// <summary>
    /// Photon callback. The leaving player is matched to a GCPlayer by externalID. If none matches,
    /// List.Find returns null and surrendPlayer is null. The battle then ends as a surrender.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        GCPlayer disconectePlayer = players.Find((pp) => pp.externalID == player.ID);
        surrendBool = true;
        surrendPlayer = disconectePlayer;
        endBattle(null);
    }
    #endregion

    #region Challenge
    /// <summary>
    /// Releases the wait loop in ShowChallengeScreen.
    /// </summary>
    public void EndOfChallengeScreen()
    {
        waitingCH = false;
    }

    /// <summary>
    /// Fills the header with the challenge turn out of 5 and picks the description. A loss gives
    /// the fail text, a win on turn 5 gives the completion text, and any other win gives the
    /// victory text. The coroutine then yields every frame until EndOfChallengeScreen clears
    /// waitingCH, so a caller yielding on it waits for the player.
    /// </summary>
    IEnumerator ShowChallengeScreen(bool challengeVictory)
    {
        GameObject chScreen = uiManager.transform.Find("challengeScreen").gameObject;
        GameObject chDesc = chScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("Desc").gameObject;
        GameObject chList = chScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("List").gameObject;
        chScreen.SetActive(true);
        chScreen.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Challenge " + Challenge.singleton.ChallengeTurn + " / 5";
        chDesc.GetComponent<TextMeshProUGUI>().text = challengeVictory == false ? ScriptLocalization.Get("battleUI/challengeFail") :
            Challenge.singleton.ChallengeTurn == 5 ? ScriptLocalization.Get("battleUI/challengeComplete") : ScriptLocalization.Get("battleUI/challengeVictory");
        // MakeCHList also saves the updated challenge progress, so building the list here is what
        // records this mission's result.
        chList.GetComponent<TextMeshProUGUI>().text = MakeCHList(challengeVictory);

        waitingCH = true;
        while (waitingCH) { yield return null; }
    }
    /// <summary>
    /// Challenge progress is kept as one character per mission in the ChallengeDone player pref:
    /// '0' for not played, '1' for won and '2' for lost. The string is padded to 20 entries. The
    /// entry for the current mission is updated, characters that are not valid are reset to '0',
    /// and the string is saved back. It then returns a rich-text list with one coloured line per
    /// mission.
    /// </summary>
    private string MakeCHList(bool challengeVictory)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Missions:");
        sb.AppendLine();
        List<char> charTable = new List<char>();
        charTable.AddRange(PlayerPrefs.GetString("ChallengeDone", "00000000000000000000").ToCharArray());
        for (int i = 0; i < 20; i++)
        {
            if (charTable.Count <= i) { charTable.Add('0'); }
            // A win always writes '1', and an earlier '1' is kept even after a loss. So stored
            // "0...", then a loss, gives '2', then a later win gives '1', and a later loss leaves
            // it '1'.
            if (mission.missionID == challengeMissions[i])
            {
                if (challengeVictory || charTable[i] == '1')
                {
                    charTable[i] = '1';
                }
                else if (challengeVictory == false && charTable[i] != '1')
                {
                    charTable[i] = '2';
                }
                else
                {
                    charTable[i] = '0';
                }
            }
            else if (charTable[i] != '0' && charTable[i] != '1' && charTable[i] != '2')
            {
                charTable[i] = '0';
            }
        }
        // Entries beyond the first 20 in a longer stored string are kept unchanged and saved back
        // as they were.
        char[] charArray = charTable.ToArray();
        PlayerPrefs.SetString("ChallengeDone", new string(charArray));
        for (int i = 0; i < 20; i++)
        {
            // Won missions get a separate colour and strikethrough, closed after the name. Lost
            // and unplayed missions get their own colours, and every line ends with a closing
            // colour tag.
            string colorPrefix = charTable[i] == '0' ? "<#FFFFFFFF>" : charTable[i] == '1' ? "<#45F3F3FF><s>" : "<#F24D03FF>";
            sb.AppendLine(colorPrefix +
                ScriptLocalization.Get("missionName/" + challengeMissions[i]) +
                (charTable[i] == '1' ? "</s>" : string.Empty) + "</color>");
        }

        return sb.ToString();
    }
    #endregion
    #region FUNCTIONS PHOTON
    /// <summary>
    /// Packs a colour as four floats in r, g, b, a order; floatToColor expects the same order.
    /// </summary>
    public float[] colorToFloat(Color col)
    {
        return new float[4] { col.r, col.g, col.b, col.a };
    }
    /// <summary>
    /// An array of any length other than 4 yields white instead of an index error.
    /// </summary>
    public Color floatToColor(float[] floatTable)
    {
        if (floatTable.Length != 4) { return Color.white; }
        return new Color(floatTable[0], floatTable[1], floatTable[2], floatTable[3]);
    }
    /// <summary>
    /// Packs a vector as x, y, z; floatToVector3 expects the same order.
    /// </summary>
    public float[] vector3ToFloat(Vector3 vec)
    {
        return new float[3] { vec.x, vec.y, vec.z };
    }
    /// <summary>
    /// An array of any length other than 3 yields Vector3.zero.
    /// </summary>
    public Vector3 floatToVector3(float[] floatTable)
    {
        if (floatTable.Length != 3) { return Vector3.zero; }
        return new Vector3(floatTable[0], floatTable[1], floatTable[2]);
    }
    #endregion

    /// <summary>
    /// Scans the front, dorsal, starboard and portside weapon lists in that order. It returns true
    /// at the first torpedo weapon flagged for reload, and false if none is flagged or the lists
    /// are empty.
    /// </summary>
    public bool hasTorpToReload( GameObject ship)
    {
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
        {
            if(weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().starboardWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().portsideWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        return false;
    }
    /// <summary>
    /// Same four-arc scan as hasTorpToReload, but for ordnance-type weapons.
    /// </summary>
    public bool hasCraftToReload(GameObject ship)
    {
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().starboardWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().portsideWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                if (weapon.GetComponent<ShipWeapon>().needReload) { return true; }
            }
        }
        return false;
    }
    /// <summary>
    /// Flags every torpedo weapon in all four arcs as needing reload, so hasTorpToReload returns
    /// true afterward if the ship has at least one torpedo weapon.
    /// </summary>
    public void setTorpReload(GameObject ship)
    {
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().starboardWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().portsideWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
    }
    /// <summary>
    /// Flags every ordnance weapon in all four arcs as needing reload. This is the counterpart that
    /// hasCraftToReload reads.
    /// </summary>
    public void setCraftReload(GameObject ship)
    {
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().starboardWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
        foreach (GameObject weapon in ship.GetComponent<ShipProfile>().portsideWeapons)
        {
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
        }
    }
    #endregion
}
