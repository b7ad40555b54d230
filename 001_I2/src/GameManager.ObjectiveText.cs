/*
 * Handles the current unit's end-of-action controls (checking, cancelling or finishing movement
 * and shooting), the surrender flow, and the text of the mission panel under Menu/Mission. Every
 * handler reads shared GameManager state: CanAct, currentUnit, the selected weapon or target,
 * uiManager and the two original players. Changes that other clients must see go out as Photon
 * RPCs. setObjectiveText is the entry point for the panel. It picks one builder from the game mode
 * and the active scene, and that builder writes the title, two icons and up to three text
 * children. displayObj then adds a progress line to each objective and sets its colour from
 * checkCompletedObjective.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour 
{

	/// <summary>
	/// Returns false if the player cannot act or no unit is selected. A ship not under the
	/// burnRetros order must have moved at least half its Speed, unless a disengage failed.
	/// Example: with Speed 15 the limit is 7.5, so 7 moved fails and 8 passes. A unit without a
	/// ShipProfile passes on the first two checks alone.
	/// </summary>
	private bool canValidateMovement()
	{
		if (!CanAct || currentUnit == null)
			return false;
		if (currentUnit.GetComponent<ShipProfile>() != null && currentUnit.GetComponent<ShipProfile>().currentOrder != GameManager.orders.burnRetros 
			&& currentUnit.GetComponent<CurrentState>().movedThisTurn < (currentUnit.GetComponent<ShipProfile>().Speed/2f) 
			&& !currentUnit.GetComponent<CurrentState>().failedDisengage)
			return false;
		return true;
	}
	/// <summary>
	/// Steps back one level per press. Nothing happens after an uncancellable event or under the
	/// allAheadFull order.
	/// </summary>
	public void cancelMovement()
	{
		if (!CanAct || currentUnit == null || currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent
			|| currentUnit.GetComponent<ShipProfile>().currentOrder == orders.allAheadFull)
			return;
		if (currentUnit.CompareTag("ship"))
		{
			// A ship that has already turned or moved only has its movement reset and stays
			// selected, so a second press is needed to deselect it.
			if (currentUnit.GetComponent<CurrentState>().hasTurned || currentUnit.GetComponent<CurrentState>().movedThisTurn > 0)
			{
				resetMovement();
				return;
			}
		}
		// A ship that has not moved but holds an order other than none or braceForImpact is left
		// alone. Every other case resets the movement and deselects the unit.
		if (currentUnit.CompareTag("ship") && currentUnit.GetComponent<ShipProfile>().currentOrder != orders.none && currentUnit.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact)
			return;
		else
		{
			resetMovement();
			UnselectShip();
		}
			
	}
	/// <summary>
	/// Runs on each receiving client and sets the given position and rotation on the ship found by
	/// its view id. If that view no longer exists, the call does nothing.
	/// </summary>
	[PunRPC]
	void cancelMoveRPC(int shipViewID, Vector3 position, Quaternion rotation)
	{
		if (PhotonView.Find(shipViewID) != null)
		{
			GameObject ship = PhotonView.Find(shipViewID).gameObject;
			ship.transform.position = position;
			ship.transform.rotation = rotation;
		}
	}


	/// <summary>
	/// Closes the shooting UI and marks the acting unit as used. The mark is set locally first,
	/// then broadcast as shipActionTaken.
	/// </summary>
	public void finishShooting()
	{
		if (!CanAct || currentUnit == null)
			return;
		
		uiManager.switchToTargetButtons(false);
		removeTargets();
		clearWeapons();
		novaTemplate.SetActive(false);
		currentUnit.GetComponent<CurrentState>().setAvailable(false);
		if(currentUnit.GetComponent<ShipProfile>().squadron == null)
		{
			// PhotonTargets.All includes this client, so the local game also receives its own
			// shipActionTaken call.
			gameObject.GetPhotonView().RPC("shipActionTaken", PhotonTargets.All, currentUnit.GetPhotonView().viewID);
		}
		else
		{
			// For a squadron, every ship in it is marked unavailable and gets its own RPC, not
			// just currentUnit.
			foreach(GameObject ship in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
			{
				ship.GetComponent<CurrentState>().setAvailable(false);

				gameObject.GetPhotonView().RPC("shipActionTaken", PhotonTargets.All, ship.GetPhotonView().viewID);
			}
			
		}
		shipUI.hideAllSubs();
		removeAllReticules();
	}

	/// <summary>
	/// Leaves the weapon view for the movement panel: it clears weapons, recentres the camera on
	/// the current unit and returns to the tactic zoom.
	/// </summary>
	public void cancelClose()
	{
		if (!CanAct)
			return;
		clearWeapons();
		updateCamPosition(currentUnit.transform.position);
		showShipSelectedText(false, currentUnit);
		shipUI.hideAllSubs();
		shipUI.displayMvt();
		
		changeZoomLevel(cameraZoom.tactic, false);
	}


	/// <summary>
	/// Backs out one step, tested in order: an active nova weapon first, then a chosen target, then
	/// an open ordnance submenu. If none applies, nothing happens.
	/// </summary>
	public void cancelShooting()
	{
		if (!CanAct)
			return;


		// Nova objects are turned off locally, but the template is hidden through an RPC so that
		// all clients drop it.
		if(selectedWeapon != null && selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
		{
			foreach(GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
			{
				go.SetActive(false);
			}
			clearWeapons();
			shipUI.hideAllSubs();
			gameObject.GetPhotonView().RPC("hideNovaTemplate", PhotonTargets.All);
			updateCamPosition(currentUnit.transform.position);
			uiManager.switchToNova(false);
			changeZoomLevel(cameraZoom.tactic, false);
		}
		else if(targettedShip != null)
		{
			// The target is cleared before the target list is rebuilt. Phase 1 shows normal
			// targets, phase 4 shows teleport targets, and any other phase shows none.
			targettedShip = null;
			clearWeapons();
			shipUI.hideAllSubs();
			if(turnPhase == 1)
				showTargets();
			else if (turnPhase == 4)
				showTeleportTargets();
			updateCamPosition(currentUnit.transform.position);


			changeZoomLevel(cameraZoom.tactic, false);
			uiManager.switchToTargetButtons(false);
		}
		else
		{
			// The submenu counts as open when the Image/Group_ordnance child of shipUI is active.
			if(shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").gameObject.activeSelf)
			{
				//on ferme le sous-menu d'ordnances
				shipUI.hideAllSubs();
				showTargetsSquadron();
			}
		}
	}


	/// <summary>
	/// The destination name is stored before the load call, so it is already set when the "loading"
	/// scene starts.
	/// </summary>
	public void returnTitle()
	{
		nextLevelName.levelName = "menu";
		SceneManager.LoadScene("loading");
	}

	/// <summary>
	/// Sets the cheater flag before calling endBattle, so the flag is already set while the battle
	/// ends, with originalP1 passed in.
	/// </summary>
	public void cheatBattle()
	{
		cheater = true;
		endBattle(originalP1);
	}

	/// <summary>
	/// Only opens the confirmation dialog. surrendOK or surrendNO closes it.
	/// </summary>
	public void surrend()
	{
		uiManager.switchMenu();
		uiManager.transform.Find("surrendAsk").gameObject.SetActive(true);
	}
	/// <summary>
	/// The surrendering player depends on the mode: the player whose turn it is in hotseat, the
	/// local player in network play, and originalP1 otherwise. surrendBool and surrendPlayer must
	/// be set before endBattle(null) runs.
	/// </summary>
	public void surrendOK()
	{
		uiManager.transform.Find("surrendAsk").gameObject.SetActive(false);
		surrendBool = true;
		if(mode.gameModeVar == gameMode.EGameMode.hotseatbattle)
		{
			surrendPlayer = currentPlayer;
		}
		else if(mode.gameModeVar == gameMode.EGameMode.networkbattle)
		{
			surrendPlayer = getPlayerByPhoton();
			// Sent only to Others, because this client already ends the battle below; the other
			// side does the same through surrendRPC.
			gameObject.GetPhotonView().RPC("surrendRPC", PhotonTargets.Others, surrendPlayer.gameObject.GetPhotonView().viewID);
		}
		else
		{
			surrendPlayer = originalP1;
		}
		endBattle(null);
	}
	public void surrendNO()
	{
		uiManager.transform.Find("surrendAsk").gameObject.SetActive(false);
	}
	/// <summary>
	/// The remote side of a network surrender: it finds the player by view id, sets the same two
	/// fields and ends the battle.
	/// </summary>
	[PunRPC]
	void surrendRPC(int playerViewID)
	{
		surrendBool = true;
		surrendPlayer = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
		endBattle(null);
	}

	public void setObjectiveText()
	{
		// In examen mode the mission panel is simply hidden and no text is built.
		if(mode.gameModeVar == gameMode.EGameMode.examen)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").gameObject.SetActive(false);
		}
		else
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").gameObject.SetActive(true);

			// The scene name is tested before the mode, so the "battle" scene always gets the
			// free-battle text, even in campaign or challenge mode.
			if(SceneManager.GetActiveScene().name == "battle")
			{
				battleObjective();
			}
			else if(mode.gameModeVar == gameMode.EGameMode.campaign)
			{
				campaignObjective();
			}
			else if(mode.gameModeVar == gameMode.EGameMode.challenge)
			{
				challengeObjective();
			}
			else
			{
				multiObjective();
			}
		}
	}

	/// <summary>
	/// Fills two lines from scores: child 0 tracks points scored on the enemy, and child 1 tracks
	/// points lost from this player's own fleet.
	/// </summary>
	private void battleObjective()
	{
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("title").gameObject.GetComponent<Text>().text = "Free Battle";
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon1").gameObject.GetComponent<Image>().sprite = missionIcon[1];
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon2").gameObject.GetComponent<Image>().sprite = missionIcon[1];

		// Player 1's progress is measured against the opponent's army value. That value decides
		// how many 150-point bars appear: one bar, a second above 200, a third above 350.
		int armySize1 = armyP2.pointValue;
		int score1 = originalP1.score + tempCrippled(originalP2);
		// The score is split into three bars of 150 points. Example: 320 gives 150, 150 and 20; a
		// negative score gives 0 in all three.
		int life1 = Mathf.Min(Mathf.Max(score1, 0), 150);
		int life2 = Mathf.Min(Mathf.Max(score1-150, 0), 150);
		int life3 = Mathf.Min(Mathf.Max(score1-300, 0), 150);
		// A full bar uses the first colour tag and any other bar the second. With the opponent's
		// army at 300 and a score of 320, only two bars show: 150/150 and 150/150.
		string text = "Kill the Tyranids\n"
		+ (life1 == 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life1 + "/150</color>"
		+ (armySize1 > 200 ? "   " + (life2 == 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life2 + "/150" : string.Empty)
		+ (armySize1 > 350 ? "   " + (life3 == 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life3 + "/150" : string.Empty) + " "
		+ ScriptLocalization.UI.victoryPoints;
		uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = text;
		
		// Mirrors the block above for the opponent's score against player 1's army. The colours
		// are inverted here, so only a bar that is not yet full gets the first colour tag.
		int armySize2 = armyP1.pointValue;
		int score2 = originalP2.score + tempCrippled(originalP1);
		life1 = Mathf.Min(Mathf.Max(score2, 0), 150);
		life2 = Mathf.Min(Mathf.Max(score2-150, 0), 150);
		life3 = Mathf.Min(Mathf.Max(score2-300, 0), 150);
		text = "Preserve your fleet\n"
		+ (life1 < 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life1 + "/150</color>"
		+ (armySize2 > 200 ? "   " + (life2 < 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life2 + "/150" : string.Empty)
		+ (armySize2 > 350 ? "   " + (life3 < 150 ? "<#45F3F3FF>" : "<#F24D03FF>") + life3 + "/150" : string.Empty) + " "
		+ ScriptLocalization.UI.victoryPoints;
		uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = text;
	}

	/// <summary>
	/// Campaign panel with up to two objectives, each read from localization keys built from
	/// missionID.
	/// </summary>
	private void campaignObjective()
	{
		List<missionObjective> player1objectives = mission.GetComponent<gameMission>().player1objectives;
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("title").gameObject.GetComponent<Text>().text 
		= ScriptLocalization.Get("missionName/"+mission.missionID);
		// Mission ids starting with "MP" get icon 0 and all others icon 1.
		if(mission.missionID.StartsWith("MP"))
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon1").gameObject.GetComponent<Image>().sprite = missionIcon[0];
			uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon2").gameObject.GetComponent<Image>().sprite = missionIcon[0];
		}
		else
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon1").gameObject.GetComponent<Image>().sprite = missionIcon[1];
			uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon2").gameObject.GetComponent<Image>().sprite = missionIcon[1];
		}
				
		// If the first objective is missing or the list is empty, child 0 keeps whatever text it
		// already had.
		if(player1objectives.Count>0 && player1objectives[0] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj1/"+mission.missionID);
			displayObj(player1objectives[0], 0);
		}
		if(player1objectives.Count>1 && player1objectives[1] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj2/"+mission.missionID);
			displayObj(player1objectives[1], 1);
		}
		else
		{
			// With no second objective, child 1 is deactivated. Nothing here turns it back on.
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Versus panel. Nothing is written unless a first objective exists. After that, the scene name
	/// or the objective type picks how the two players' standings are shown.
	/// </summary>
	private void multiObjective()
	{
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("title").gameObject.GetComponent<Text>().text 
		= ScriptLocalization.Get("missionName/"+mission.missionID);
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon1").gameObject.GetComponent<Image>().sprite = missionIcon[0];
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon2").gameObject.GetComponent<Image>().sprite = missionIcon[0];
		
		List<missionObjective> player1objectives = mission.GetComponent<gameMission>().player1objectives;

		if(player1objectives.Count>0 && player1objectives[0] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj1/"+mission.missionID);
			// In "destruction", player 1's points are added under the objective and player 2's
			// points replace child 1.
			if(SceneManager.GetActiveScene().name == "destruction")
			{
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP1.prettyName+ ": " + (originalP1.score + tempCrippled(originalP2)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				= originalP2.prettyName +": " + (originalP2.score + tempCrippled(originalP1)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
			}
			else if(SceneManager.GetActiveScene().name == "mastering")
			{
				// In "mastering", each side's completed objectives are counted with
				// checkCompletedObjective. Child 0 shows the counts and child 1 shows both points
				// totals.
				int p1count = 0;
				foreach(missionObjective obj in mission.GetComponent<gameMission>().player1objectives)
				{
					if(checkCompletedObjective(obj))
						p1count++;
				}
				int p2count = 0;
				foreach(missionObjective obj in mission.GetComponent<gameMission>().player2objectives)
				{
					if(checkCompletedObjective(obj))
						p2count++;
				}
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP1.prettyName+ ": " + p1count.ToString();
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP2.prettyName+ ": " + p2count.ToString();
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				= originalP1.prettyName+ ": " + (originalP1.score + tempCrippled(originalP2)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" + originalP2.prettyName+ ": " + (originalP2.score + tempCrippled(originalP1)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
			}
			else if((SceneManager.GetActiveScene().name == "capture" || SceneManager.GetActiveScene().name == "domination"))
			{
				// In "capture" and "domination", the counts come from each side's first objective
				// targetCount and are not recounted.
				int p1count = mission.player1objectives[0].targetCount;
				int p2count = mission.player2objectives[0].targetCount;
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP1.prettyName+ ": " + p1count.ToString();
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP2.prettyName+ ": " + p2count.ToString();
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				= originalP1.prettyName+ ": " + (originalP1.score + tempCrippled(originalP2)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" + originalP2.prettyName+ ": " + (originalP2.score + tempCrippled(originalP1)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;

			}
			else if (player1objectives[0].objType == missionObjective.objectiveType.bestPoints)
			{
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP1.prettyName+ ": " + (originalP1.score + tempCrippled(originalP2)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				= originalP2.prettyName+ ": " + (originalP2.score + tempCrippled(originalP1)).ToString() +" "+ ScriptLocalization.UI.victoryPoints;
			}
			else
			{
				// In any other scene without a bestPoints first objective, child 0 gets player 1's
				// completed count and child 1 gets player 2's count.
				int p1count = 0;
				foreach(missionObjective obj in mission.GetComponent<gameMission>().player1objectives)
				{
					if(checkCompletedObjective(obj))
						p1count++;
				}
				int p2count = 0;
				foreach(missionObjective obj in mission.GetComponent<gameMission>().player2objectives)
				{
					if(checkCompletedObjective(obj))
						p2count++;
				}
				
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
				+= "\n" +originalP1.prettyName+ ": " + p1count.ToString();
				uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
				= originalP2.prettyName+ ": " + p2count.ToString();
			}
		}
	}

	/// <summary>
	/// Works like campaignObjective but handles up to three objectives on children 0 to 2, and
	/// always uses icon 0.
	/// </summary>
	private void challengeObjective()
	{
		List<missionObjective> player1objectives = mission.GetComponent<gameMission>().player1objectives;
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("title").gameObject.GetComponent<Text>().text 
		= ScriptLocalization.Get("missionName/"+mission.missionID);
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon1").gameObject.GetComponent<Image>().sprite = missionIcon[0];
		uiManager.gameObject.transform.Find("Menu").Find("Mission").Find("icon2").gameObject.GetComponent<Image>().sprite = missionIcon[0];
		
		if(player1objectives.Count>0 && player1objectives[0] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj1/"+mission.missionID);
			displayObj(player1objectives[0], 0);
		}
		if(player1objectives.Count>1 && player1objectives[1] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj2/"+mission.missionID);
			displayObj(player1objectives[1], 1);
		}
		else
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(1).gameObject.SetActive(false);
		}
		// A missing third objective deactivates child 2, the same way a missing second one hides
		// child 1.
		if(player1objectives.Count>2 && player1objectives[2] != null)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(2).gameObject.GetComponent<TextMeshProUGUI>().text 
			= ScriptLocalization.Get("missionObj3/"+mission.missionID);
			displayObj(player1objectives[2], 2);
		}
		else
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(2).gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Adds a progress line under the localized objective text on child index. Most types show
	/// targetCount / targetNumber. Points types use score plus tempCrippled of the other side.
	/// Example for preventEnemyPoints: an enemy score of 40, plus 10 from crippled ships, against a
	/// target of 100 reads "50 / 100". Types not listed get no progress line.
	/// </summary>
	private void displayObj(missionObjective obj, int index)
	{

		if (obj.objType == missionObjective.objectiveType.bestPoints)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + (originalP1.score + tempCrippled(originalP2)).ToString() + " VS " + (originalP2.score + tempCrippled(originalP1)).ToString();
		}
		else if (obj.objType == missionObjective.objectiveType.preventEnemyPoints)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + (originalP2.score + tempCrippled(originalP1)).ToString() + " / " + obj.targetNumber.ToString();
		}
		else if (obj.objType == missionObjective.objectiveType.pointsThreshold)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + (originalP1.score + tempCrippled(originalP2)).ToString() + " / " + obj.targetNumber.ToString();
		}
		else if (obj.objType == missionObjective.objectiveType.destruction)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.destroyCompare)
		{
			// destroyCompare compares this objective's targetCount with the targetCount of the
			// missionObjective on its first objective zone.
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.objectiveZones[0].GetComponent<missionObjective>().targetCount.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.cripple)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.protection)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.getAndKeep)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.movementAnyCapital)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.mastering)
		{
			// Here checkCompletedObjective is called, and its result ignored, before targetCount
			// is read. The same happens for occupation.
			checkCompletedObjective(obj);
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.occupation)
		{
			checkCompletedObjective(obj);
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.disengage)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.recuperation)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}
		else if(obj.objType == missionObjective.objectiveType.keepOrDestroy)
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().text 
			+= "\n" + obj.targetCount.ToString() + " / " + obj.targetNumber.ToString();
		}

		

		// The colour is set for every objective type, including those with no progress line. It
		// applies to the whole text of the child, objective title included.
		if(checkCompletedObjective(obj))
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().color = blueColor;
		}
		else
		{
			uiManager.gameObject.transform.Find("Menu").Find("Mission").GetChild(index).gameObject.GetComponent<TextMeshProUGUI>().color = orangeColor;
		}
		
	}

	




	
}
