/*
 * Decides when a battle ends and runs the end-of-battle flow for each game mode.
 * checkCompletedObjective evaluates one mission objective against counters, scores and unit
 * positions. During play, checkInstantVictory calls it for auto-win objectives and also checks
 * elimination. On the final turn, checkVictoryLastTurn tallies every objective instead. The winner
 * either method returns is passed to endBattle, where null means a draw, and endBattle records
 * progress, analytics and achievements before starting one of the waitForEnd coroutines. Those
 * coroutines wait for any open dialogue, show a result banner or the stats screen, set
 * nextLevelName and then load the loading scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Analytics;
using System.Text;
using System;
using I2.Loc;
using TMPro;

public partial class GameManager : Photon.MonoBehaviour {
	
	/// <summary>
	/// Returns whether one objective is met right now. Most types just compare the progress counter
	/// targetCount with targetNumber. The points types recompute scores, mastering and occupation
	/// rewrite targetCount from unit positions, and antiObj, domination and getAndKeep defer to
	/// other objectives. Types without a case return false.
	/// </summary>
	bool checkCompletedObjective(missionObjective objective)
	{
		switch(objective.objType)
		{
		case missionObjective.objectiveType.destruction:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.destroyCompare:
			// Compares against the counter of the first zone entry's own missionObjective and
			// needs strictly more: 3 against 3 is not complete, 4 against 3 is.
			if(objective.targetCount > objective.objectiveZones[0].GetComponent<missionObjective>().targetCount)
				return true;

			break;
		case missionObjective.objectiveType.cripple:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.movement:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.movementAnyCapital:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.recuperation:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.keepOrDestroy:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.protection:
			if(objective.targetCount >= objective.targetNumber)
				return true;

			break;
		case missionObjective.objectiveType.disengage:
			if(objective.targetCount >= objective.targetNumber)
				return true;
			break;
		case missionObjective.objectiveType.bestPoints:
			
			GCPlayer playerWithMostPoints = null;
			
			// Each side's points are its own score plus tempCrippled of the opponent, the same sum
			// used by the other points cases and by checkVictoryLastTurn.
			int P1Points = originalP1.score + tempCrippled(originalP2);
			int P2Points = originalP2.score + tempCrippled(originalP1);

			// A tie leaves no leader, so a tied bestPoints objective is not met for a player.
			if(P1Points == P2Points)
				playerWithMostPoints = null;
			else if(P1Points > P2Points)
				playerWithMostPoints = originalP1;
			else if(P2Points > P1Points)
				playerWithMostPoints = originalP2;
			
			if(playerWithMostPoints == objective.player)
				return true;
			break;
		case missionObjective.objectiveType.pointsThreshold:
			
			int P1ThresholdPoints = originalP1.score + tempCrippled(originalP2);
			int P2ThresholdPoints = originalP2.score + tempCrippled(originalP1);
			
			// Only the threshold of the objective's own player is checked: with targetNumber 300
			// and player 1 at 250 + 60 = 310, a player 1 objective is met.
			if(objective.player == originalP1 && P1ThresholdPoints >= objective.targetNumber)
				return true;
			if(objective.player == originalP2 && P2ThresholdPoints >= objective.targetNumber)
				return true;
			break;
		case missionObjective.objectiveType.preventEnemyPoints:
			
			int P1PreventPoints = originalP1.score + tempCrippled(originalP2);
			int P2PreventPoints = originalP2.score + tempCrippled(originalP1);
			
			// Met while the opposing side stays under the limit: with targetNumber 500, an
			// opponent at 450 gives true and one at 500 gives false.
			if(objective.player == originalP1 && P2PreventPoints < objective.targetNumber)
				return true;
			if(objective.player == originalP2 && P1PreventPoints < objective.targetNumber)
				return true;
			break;
		case missionObjective.objectiveType.mastering:
			// Starts with every zone counted as held and subtracts each zone the player does not
			// occupy or that an enemy also stands on. With 3 zones, one contested and one empty,
			// the count is 1.
			int controlledZones = objective.objectiveZones.Count;
			
			foreach(GameObject zone in objective.objectiveZones)
			{
				bool hasControl = false;
				bool enemyNear = false;
				
				foreach(GameObject unit in objective.player.units)
				{
					// Destroyed units and units at 0 HP are skipped, so wrecks never hold a zone.
					if(unit && unit.GetComponent<ShipProfile>().currentHP > 0)
					{
						RaycastHit hit;
						// Casts 2 units straight down from 1 unit above the ship on
						// deploymentLayer. Only the first collider hit counts, so the zone must be
						// the nearest deployment surface under the ship.
						if(Physics.Raycast(unit.transform.position + new Vector3(0, 1, 0), new Vector3(0, 1, 0) * -1, out hit, 2.0f, deploymentLayer))
						{
							if(hit.collider.gameObject == zone)
							{
								hasControl = true;
							}
						}
					}
				}
				
				// Any living unit of another player on the zone contests it, even when the
				// objective's player also stands there.
				foreach(GCPlayer P in players)
				{
					if(P != objective.player)
					{
						foreach(GameObject unit in P.units)
						{
							if(unit && unit.GetComponent<ShipProfile>().currentHP > 0)
							{
								RaycastHit hit;
								if(Physics.Raycast(unit.transform.position + new Vector3(0, 1, 0), new Vector3(0, 1, 0) * -1, out hit, 2.0f, deploymentLayer))
								{
									if(hit.collider.gameObject == zone)
									{
										enemyNear = true;
									}
								}
							}
						}
					}
				}
				
				if(!hasControl || enemyNear)
				{
					controlledZones--;
				}
			}
			
			// Overwrites the stored progress, so later reads of targetCount see the current number
			// of held zones.
			objective.targetCount = controlledZones;
			if(objective.targetCount >= objective.targetNumber)
				return true;
			break;
		case missionObjective.objectiveType.occupation:
			
			// Counts zones with at least one living unit of the player on them; unlike mastering,
			// enemy presence is ignored.
			int occupied = 0;
			
			foreach(GameObject zone in objective.objectiveZones)
			{ 
				foreach(GameObject unit in objective.player.units)
				{
					if(unit && unit.GetComponent<ShipProfile>().currentHP > 0)
					{
						RaycastHit hit;
						if(Physics.Raycast(unit.transform.position + new Vector3(0, 1, 0), new Vector3(0, 1, 0) * -1, out hit, 2.0f, deploymentLayer))
						{
							if(hit.collider.gameObject == zone)
							{
								occupied++;
								// Stops at the first unit found, so a zone is counted once however
								// many ships stand on it.
								break;
							}
						}
					}
				} 
			}
			
			objective.targetCount = occupied;
			if(objective.targetCount >= objective.targetNumber)
				return true;
			break;
		case missionObjective.objectiveType.antiObj:
			// Inverts the referenced objective: this one is met exactly while the first target's
			// objective is not.
			if(!checkCompletedObjective(objective.objectiveTargets[0].GetComponent<missionObjective>()))
				return true;
			break;
		case missionObjective.objectiveType.domination:
			GCPlayer playerDominating = null;
			
			// Compares the first objective counter of each side; the higher one leads and a tie
			// gives no leader.
			int P1owningObjectives = mission.player1objectives[0].targetCount;
			int P2owningObjectives = mission.player2objectives[0].targetCount;
			
			if(P1owningObjectives == P2owningObjectives)
				playerDominating = null;
			else if(P1owningObjectives > P2owningObjectives)
				playerDominating = originalP1;
			else if(P2owningObjectives > P1owningObjectives)
				playerDominating = originalP2;
			
			if(playerDominating == objective.player)
				return true;
			break;
		case missionObjective.objectiveType.getAndKeep:
			// Same comparison as domination, reading the first objective of each side.
			GCPlayer playerKeeping = null;
			
			int keepP1owningObjectives = mission.player1objectives[0].targetCount;
			int keepP2owningObjectives = mission.player2objectives[0].targetCount;
			
			if(keepP1owningObjectives == keepP2owningObjectives)
				playerKeeping = null;
			else if(keepP1owningObjectives > keepP2owningObjectives)
				playerKeeping = originalP1;
			else if(keepP2owningObjectives > keepP1owningObjectives)
				playerKeeping = originalP2;
			
			if(playerKeeping == objective.player)
				return true;
			break;
		}
			
		return false;
	}
	
	/// <summary>
	/// Checked during play for an immediate winner and returns null while the battle goes on.
	/// Player 1 objectives are scanned first, so player 1 wins when both sides qualify. tableRase
	/// is reset on each call and set only when a side wins by wiping the other out.
	/// </summary>
	public GCPlayer checkInstantVictory()
	{
		tableRase = false;

		foreach(missionObjective objective in mission.player1objectives)
		{
			// Every completed objective has its event checked on each call, whether or not it is
			// an auto-win objective.
			if(eventsManager != null && checkCompletedObjective(objective))
			{
				checkEventForObjective(objective.gameObject);
			}
			
			if(objective.autoWin)
			{
				// An auto-win bestPoints objective is decided by elimination, not points.
				// playerCount drops for each other player with no units left, and the objective's
				// player wins once it reaches 1. With two players and an opponent at zero units,
				// the count goes from 2 to 1.
				if(objective.objType == missionObjective.objectiveType.bestPoints)
				{
					int playerCount = players.Count;
					foreach(GCPlayer apparitor in players)
					{
						if(apparitor != objective.player)
						{
							if(apparitor.units.Count == 0)
								playerCount--;
						}
						
						if(playerCount == 1)
							return objective.player;
					}
				}
				else
				{
					if(checkCompletedObjective(objective))
					{
						return objective.player;
					}
				}
			}
		}
		
		foreach(missionObjective objective in mission.player2objectives)
		{	
			if(eventsManager != null && checkCompletedObjective(objective))
			{
				checkEventForObjective(objective.gameObject);
			}
			
			if(objective.autoWin)
			{
				if(objective.objType == missionObjective.objectiveType.bestPoints)
				{
					int playerCount = players.Count;
					foreach(GCPlayer apparitor in players)
					{
						if(apparitor != objective.player)
						{
							if(apparitor.units.Count == 0)
								playerCount--;
						}

						if(playerCount == 1)
							return objective.player;
					}
				}
				else
				{
					if(checkCompletedObjective(objective))
					{
						return objective.player;
					}
				}
			}
		}
		
		// Player 2 being wiped out, or left with only hulks, ends the battle only in campaign and
		// challenge, and only when no player 2 reinforcements are queued.
		if(originalP2.units.Count == 0 || hasOnlyHulk(originalP2))
		{
			if(mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.challenge)
			{
				if(!hasReinforcementWaiting(false))
				{
					tableRase = true;
					
					return originalP1;
				}
			}
		}
		
		if(originalP1.units.Count == 0 || hasOnlyHulk(originalP1))
		{
			// A player 1 loss by elimination also applies in exams.
			if(mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen || mode.gameModeVar == gameMode.EGameMode.challenge)
			{
				if(!hasReinforcementWaiting(true))
				{
					// In campaign, player 1 still wins if a destruction, disengage or
					// movementAnyCapital objective is already complete, and the wipe-out flag
					// stays off.
					if(mode.gameModeVar == gameMode.EGameMode.campaign && hasCompletedObjectives())
					{
						tableRase = false;
						
						return originalP1;
					}
					
					tableRase = true;
					
					return originalP2;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// True when any queued reinforcement belongs to the given side, where true means player 1.
	/// Because &amp;&amp; binds tighter than ||, the test reads as a ship profile for that side or
	/// an ordnance wave for that side.
	/// </summary>
	bool hasReinforcementWaiting(bool player1)
	{
		foreach(GameObject ship in shipsToReinforcement)
		{
			if(ship.GetComponent<ShipProfile>() && ship.GetComponent<ShipProfile>().preExistForPlayer1 == player1 || ship.GetComponent<OrdnanceWave>() && ship.GetComponent<OrdnanceWave>().existForPlayer1 == player1)
			{

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Checks only player 1 objectives of the three listed types, and only in campaign.
	/// </summary>
	bool hasCompletedObjectives()
	{
		if(mode.gameModeVar != gameMode.EGameMode.campaign)
			return false;

		foreach(missionObjective objective in mission.player1objectives)
		{
			if(objective.objType == missionObjective.objectiveType.disengage || objective.objType == missionObjective.objectiveType.destruction || objective.objType == missionObjective.objectiveType.movementAnyCapital)
			{
				if(checkCompletedObjective(objective))
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Also returns true for an empty unit list, and it expects every unit to carry a ShipProfile.
	/// </summary>
	bool hasOnlyHulk(GCPlayer player)
	{
		foreach(GameObject unit in player.units)
		{
			if(!unit.GetComponent<ShipProfile>().isHulk)
				return false;
		}

		return true;
	}
	
	/// <summary>
	/// Tally for the final turn. It marks each completed objective as succeeded and increments its
	/// player's successfulObjectives, so the counts grow each time it runs. Campaign and exam look
	/// only at player 1: any success wins, and in an exam no success gives a draw. Challenge needs
	/// all player 1 objectives. Other modes compare objective counts, then points, and return null
	/// for a draw.
	/// </summary>
	public GCPlayer checkVictoryLastTurn()
	{
		foreach(missionObjective objective in mission.player1objectives)
		{
			if(checkCompletedObjective(objective))
			{
				objective.succeeded = true;
				objective.player.successfulObjectives++;
			}
		}
		
		foreach(missionObjective objective in mission.player2objectives)
		{
			if(checkCompletedObjective(objective))
			{
				objective.succeeded = true;
				objective.player.successfulObjectives++;
			}
		}
		
		if(mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen)
		{
			if(originalP1.successfulObjectives > 0)
				return originalP1;
		}
		
		if(mode.gameModeVar == gameMode.EGameMode.campaign && originalP1.successfulObjectives == 0)
			return originalP2;
		if(mode.gameModeVar == gameMode.EGameMode.examen && originalP1.successfulObjectives == 0)
			return null;
		
		// Challenge example: with 2 player 1 objectives, 2 successes win and 1 loses, whatever
		// player 2 achieved.
		if(mode.gameModeVar == gameMode.EGameMode.challenge && originalP1.successfulObjectives == mission.player1objectives.Count)
			return originalP1;
		else if(mode.gameModeVar == gameMode.EGameMode.challenge && originalP1.successfulObjectives < mission.player1objectives.Count)
			return originalP2;
		else if(originalP1.successfulObjectives > originalP2.successfulObjectives)
			return originalP1;
		else if(originalP2.successfulObjectives > originalP1.successfulObjectives)
			return originalP2;
		
		// Reached only when objective counts are equal; points break the tie the same way as in
		// the points objectives.
		int P1Points = originalP1.score + tempCrippled(originalP2);
		int P2Points = originalP2.score + tempCrippled(originalP1);
		
		if(P1Points > P2Points)
			return originalP1;
		else if(P2Points > P1Points)
			return originalP2;
		
		return null;
	}

	/// <summary>
	/// Applies the result for the current mode, where a null victoriousPlayer means a draw.
	/// Campaign records progress into armyP1, and exams unlock achievements and choose the exam
	/// exit. In challenge and the other modes, a surrender decides the winner before running
	/// coroutines are stopped.
	/// </summary>
	public void endBattle(GCPlayer victoriousPlayer)
	{
		battleEnded = true;

		if(nextLevelName.battleLoaded)
			nextLevelName.battleLoaded = false;

		if(mode.gameModeVar == gameMode.EGameMode.campaign)
		{
			if(victoriousPlayer == originalP1)
				Analytics.CustomEvent("player_won", new Dictionary<string, object>
				{
					{ "mission", mission.missionID}
				});
			else
				Analytics.CustomEvent("player_lost", new Dictionary<string, object>
				{
					{ "mission", mission.missionID}
				});

			if(SceneManager.GetActiveScene().name == "battle") 
			{
				if(surrendBool)
				{
					// Values for the campaign map are the floor of the value divided by 150, so
					// 450 gives 3 and 149 gives 0. A surrender counts player 1's whole army value
					// in the first slot and puts 0 in the second.
					armyP1.mapFleetsToDestroy[0] = Mathf.FloorToInt(armyP1.pointValue/150f);
					armyP1.mapFleetsToDestroy[1] = 0;
				}
				else
				{
					armyP1.mapFleetsToDestroy[0] = Mathf.FloorToInt(originalP2.score/150f);
					armyP1.mapFleetsToDestroy[1] = Mathf.FloorToInt(originalP1.score/150f);

					IncrementAchievement("ACHIEVEMENT_ID_CAMPAIGN_BATTLES", 10d);
				}
			} 
			else 
			{
				if(SceneManager.GetActiveScene().name != "MP_21")
				{
					// Stores each of the first two objectives as done unless the player
					// surrendered. cheater forces done, and a wipe-out win marks any
					// non-protection objective done even after a surrender. At least two player 1
					// objectives are needed here.
					armyP1.currentMissionFirstObjectiveDone = (!surrendBool && (cheater || mission.player1objectives[0].succeeded));
					if(tableRase && mission.player1objectives[0].objType != missionObjective.objectiveType.protection)
					{
						armyP1.currentMissionFirstObjectiveDone = true;
					}
					armyP1.currentMissionSecondObjectiveDone = (!surrendBool && (cheater || mission.player1objectives[1].succeeded));
					if(tableRase && mission.player1objectives[1].objType != missionObjective.objectiveType.protection)
					{
						armyP1.currentMissionSecondObjectiveDone = true;
					}
				}
			}
			armyP1.backFromCampaignMission = true;
			armyP1.currentCampaignMissionID = SceneManager.GetActiveScene().name;

			// missionEndStarted ensures repeated calls start the end-of-mission coroutine only
			// once.
			if(!missionEndStarted)
			{
				missionEndStarted = true;
				StartCoroutine(waitForEndOfMission(victoriousPlayer == originalP1));
			}
		} else if(mode.gameModeVar == gameMode.EGameMode.examen)
		{
			armyP1.clearArmy();
			armyP2.clearArmy();
			nextLevelName.fromExam = true;

			if(victoriousPlayer == originalP1)
			{

				Analytics.CustomEvent("player_cleared_exam", new Dictionary<string, object>
				{
					{ "exam", examID}
				});
				if(examID == 0)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_1");
					// The fast variant also requires the exam to end by turn 2.
					if(turn <= 2)
						UnlockAchievement("ACHIEVEMENT_ID_EXAM_1_FAST");
				}
				else if(examID == 1)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_2");
					if(turn <= 2)
						UnlockAchievement("ACHIEVEMENT_ID_EXAM_2_FAST");
				}
				else if(examID == 8)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_9");
				}
				else if(examID == 14)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_15");
				}
				else if(examID == 15)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_16");
					if(turn <= 2)
						UnlockAchievement("ACHIEVEMENT_ID_EXAM_16_FAST");
				}
				else if(examID == 16)
				{
					UnlockAchievement("ACHIEVEMENT_ID_EXAM_17");
				}
			} else
				Analytics.CustomEvent("player_failed_exam", new Dictionary<string, object>
				{
					{ "exam", examID}
				});
			
			// These exams go back to the menu on success; the others chain into the next exam
			// scene.
			if(examID == 0 || examID == 1 || examID == 8 || examID == 14 || examID == 15 || examID == 16 || examID == 17)
				StartCoroutine(waitForEndOfExamFinal(victoriousPlayer == originalP1));
			else
				StartCoroutine(waitForEndOfExam(victoriousPlayer == originalP1));
		} else if(mode.gameModeVar == gameMode.EGameMode.challenge)
		{
			if(surrendBool)
			{
				// A surrender overrides the passed result: the player who did not surrender wins.
				if(surrendPlayer == originalP1)
					victoriousPlayer = originalP2;
				else
					victoriousPlayer = originalP1;
			}

			StopAllCoroutines();
			if(AI_Behaviour)
				AI_Behaviour.StopAllCoroutines();

			StartCoroutine(waitForEndOfChallenge(victoriousPlayer == originalP1));
		} else
		{
			if(surrendBool)
			{
				if(surrendPlayer == originalP1)
					victoriousPlayer = originalP2;
				else
					victoriousPlayer = originalP1;
			}

			StopAllCoroutines();
			if(AI_Behaviour)
				AI_Behaviour.StopAllCoroutines();
			// A null winner is passed on as a draw.
			StartCoroutine(waitForEndOfMulti(victoriousPlayer == null, victoriousPlayer));
		}
	}

	/// <summary>
	/// Exam exit that returns to the menu on success. Only a failure shows the G3C3 dialogue before
	/// the wait.
	/// </summary>
	IEnumerator waitForEndOfExamFinal(bool success)
	{
		if(!success)
		{
			Dialogue dial = new GameObject().AddComponent<Dialogue>();
			Dialogue.dialoguePass pass = new Dialogue.dialoguePass();
			pass.passType = Dialogue.IDialoguePassType.dialogue;
			pass.character = Dialogue.ICharacters.G3C3;
			pass.phrasesIndex.Add(success ? "examen_success" : "examen_fail");
			dial.dialoguePasses.Add(pass);

			dialogueUI.displayDialogue(dial);
		}

		while(dialogueUI.dialogueDisplaying)
		{
			yield return null;
		}
		
		if(success)
		{
			// Last Exam only ever grows, so replaying an earlier exam never lowers saved progress.
			if(examID + 1 > PlayerPrefs.GetInt("Last Exam", 0))
			{
				PlayerPrefs.SetInt("Last Exam", examID + 1);
			}
			nextLevelName.levelName = "menu";
			SceneManager.LoadScene("loading");
		}
		else
		{
			// A failure reloads the same exam through the loading scene.
			nextLevelName.levelName = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("loading");
		}
	}
	
	/// <summary>
	/// Exam exit that always shows the result dialogue. On success it saves progress and moves to
	/// the next exam scene.
	/// </summary>
	IEnumerator waitForEndOfExam(bool success)
	{
		GameObject tempObj = new GameObject();
		Dialogue.dialoguePass pass = new Dialogue.dialoguePass();
		Dialogue dial = tempObj.AddComponent<Dialogue>();
		pass.passType = Dialogue.IDialoguePassType.dialogue;
		pass.character = Dialogue.ICharacters.G3C3;
		pass.phrasesIndex.Add(success ? "examen_success" : "examen_fail");
		dial.dialoguePasses.Add(pass);
		
		dialogueUI.displayDialogue(dial);

		while(dialogueUI.dialogueDisplaying)
		{
			yield return null;
		}
		
		if(success)
		{
			if(examID + 1 > PlayerPrefs.GetInt("Last Exam", 0))
			{
				PlayerPrefs.SetInt("Last Exam", examID + 1);
			}
			string levelScene;
			// Scene names are zero-padded to two digits: examID 3 gives examen_04, and examID 9
			// gives examen_10.
			if((examID + 1) < 10)
				levelScene = "examen_0" + (examID + 1);
			else
				levelScene = "examen_" + (examID + 1);
			nextLevelName.levelName = levelScene;
			SceneManager.LoadScene("loading");
		}
		else
		{
			nextLevelName.levelName = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("loading");
		}
	}

	/// <summary>
	/// Campaign exit: waits for dialogue, shows the result banner, stops the AI, runs the stats
	/// screen to its end, then picks the next scene.
	/// </summary>
	IEnumerator waitForEndOfMission(bool victory)
	{
		while(dialogueUI.dialogueDisplaying)
		{
			yield return null;
		}

		if(victory)
		{
			uiManager.gameObject.transform.Find("victory").gameObject.SetActive(true);
		}
		else
		{
			uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(true);
		}
		
		if(AI_Behaviour)
		{
			// In Unity, stopping a coroutine by name affects only coroutines that were started by
			// name on this component.
			StopCoroutine("AI_RotateShipCoroutine");
			StopCoroutine("AI_MoveShip");
			
			AI_Behaviour.StopAllCoroutines();
			AI_Behaviour = null;
		}

		yield return StartCoroutine(_statsScreen(victory));


		// Winning MP_21 ends campaign 1 and winning MP_FT_3 ends campaign 2; each clears its saved
		// battle data before leaving.
		if(SceneManager.GetActiveScene().name == "MP_21" && victory)
		{
			Analytics.CustomEvent("end_reached", new Dictionary<string, object>());
			UnlockAchievement("ACHIEVEMENT_ID_CAMPAIGN_END");
			//clear battle data
			BattleSave.BattleData.Clear(mode.gameModeVar, 1);
			nextLevelName.levelName = "Victory";
			nextLevelName.campaign = 1;
			SceneManager.LoadScene("loading");
		}
		else if(SceneManager.GetActiveScene().name == "MP_FT_3" && victory)
		{
			//clear battle data
			BattleSave.BattleData.Clear(mode.gameModeVar, 2);
			nextLevelName.levelName = "credits";
			nextLevelName.campaign = 2;
			SceneManager.LoadScene("loading");
		}
		else
		{
			// Any other result returns to a campaign map. Campaigns 2 and 3 have fixed maps, while
			// campaign 1 uses the saved vitria flag and falls back to Cryptus when there is no map
			// data.
			if(nextLevelName.campaign == 2)
				nextLevelName.levelName = "FleshTearer";
			else if(nextLevelName.campaign == 3)
				nextLevelName.levelName = "Necron";
			else if(mapData.MapData != null)
				nextLevelName.levelName = mapData.MapData.savedMapData.vitria ? "Vitria" : "Cryptus";
			else
				nextLevelName.levelName = "Cryptus";
			//clear battle data
			BattleSave.BattleData.Clear(mode.gameModeVar, nextLevelName.campaign);
			SceneManager.LoadScene("loading");
		}
	}

	/// <summary>
	/// Stats screen. It waits for a start click, swaps the result banner for the stats panel, fills
	/// four parallel text columns and resets the stats data. The final loop then holds the caller
	/// until the shared waiting flag is cleared.
	/// </summary>
	IEnumerator _statsScreen(bool victory)
	{
		waiting = true;
		while(waiting)
		{
			if(InputManager.startClick())
				waiting = false;
			
			yield return null;
		}
		
		uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(false);
		uiManager.gameObject.transform.Find("victory").gameObject.SetActive(false);

		statsScreen = uiManager.gameObject.transform.Find("statsScreen").gameObject;
		desctext = statsScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("desc").gameObject;
		trytext = statsScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("try").gameObject;
		oktext = statsScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("ok").gameObject;
		percentagetext = statsScreen.transform.Find("Scroll View").Find("Viewport").Find("Panel").Find("percentage").gameObject;
		statsScreen.SetActive(true);

		// Each addLineToStats call appends one row across these four builders, which keeps the
		// columns aligned line for line.
		descFinalText = new StringBuilder();
		tryFinalText = new StringBuilder();
		okFinalText = new StringBuilder();
		percentageFinalText = new StringBuilder();

		// p indexes statsData.playersData: row 0 is shown under originalP1's name and row 1 under
		// originalP2's.
		for(int p = 0; p < 2; p++)
		{
			if(p == 0)
			{
				addLineToStats("<color=\"red\">" + originalP1.prettyName + "<color=\"white\">", string.Empty, string.Empty, string.Empty);
			}
			else
			{
				addLineToStats("<color=\"red\">" + originalP2.prettyName + "<color=\"white\">", string.Empty, string.Empty, string.Empty);
			}
			addLineToStats(string.Empty, ScriptLocalization.Get("Stats/success"), ScriptLocalization.Get("Stats/try"), "%");
			// i runs from 1 to 3, giving rows labelled 4+, 5+ and 6+ that read the matching dice
			// counters.
			for(int i = 1; i < 4; i++)
			{
				addLineToStats((i + 3).ToString() + "+ " + ScriptLocalization.Get("UI/dices"), statsData.playersData[p].diceSuccesses[i].ToString(), statsData.playersData[p].diceThrown[i].ToString(), getPercentage(statsData.playersData[p].diceSuccesses[i], statsData.playersData[p].diceThrown[i]));
			}
			addLineToStats(string.Empty, string.Empty, string.Empty, string.Empty);
			addLineToStats(string.Empty, ScriptLocalization.Get("Stats/success"), ScriptLocalization.Get("Stats/try"), "%");
			addLineToStats(ScriptLocalization.Get("Stats/orders"), statsData.playersData[p].numberOfOrdersPassed.ToString(), statsData.playersData[p].numberOfOrders.ToString(), getPercentage(statsData.playersData[p].numberOfOrdersPassed, statsData.playersData[p].numberOfOrders));
			addLineToStats(string.Empty, string.Empty, string.Empty, string.Empty);
			string temp = ScriptLocalization.Get("Stats/destroyedShips");
			// The localized label is split over two lines from its first two space-separated
			// words, so it must contain a space.
			string[] splitted = temp.Split(' ');
			addLineToStats(splitted[0], string.Empty, string.Empty, string.Empty);
			addLineToStats(splitted[1], string.Empty, string.Empty, statsData.playersData[p].numberOfShipDestroyed.ToString());
			addLineToStats(string.Empty, string.Empty, string.Empty, string.Empty);
			addLineToStats(string.Empty, "Touched", "Launched", "%");
			addLineToStats("Torpedoes", statsData.playersData[p].numberOfTorpedoesTouched.ToString(), statsData.playersData[p].numberOfTorpedoesLaunched.ToString(), getPercentage(statsData.playersData[p].numberOfTorpedoesTouched, statsData.playersData[p].numberOfTorpedoesLaunched).ToString());
			addLineToStats(string.Empty, string.Empty, string.Empty, string.Empty);
		}

		desctext.GetComponent<TextMeshProUGUI>().text = (descFinalText).ToString();
		trytext.GetComponent<TextMeshProUGUI>().text = (tryFinalText).ToString();
		oktext.GetComponent<TextMeshProUGUI>().text = (okFinalText).ToString();
		percentagetext.GetComponent<TextMeshProUGUI>().text = (percentageFinalText).ToString();

		// Stats are reset only after they are displayed, so the next battle starts from zero.
		BattleSave.BattleData.savedBattleStats = new StatsBattleData();
		statsData = new StatsBattleData();

		waiting = true;
		while(waiting)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Result flow for the non-campaign, non-exam, non-challenge modes; it ends at the menu.
	/// </summary>
	IEnumerator waitForEndOfMulti(bool draw, GCPlayer victoriousPlayer)
	{
		while(dialogueUI.dialogueDisplaying)
		{
			yield return null;
		}

		// The draw branch comes first, so every later branch has a non-null winner to name.
		if(draw)
		{
			uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(true);
			uiManager.gameObject.transform.Find("defeat").GetChild(0).gameObject.SetActive(true);
			uiManager.gameObject.transform.Find("defeat").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.UI.drawBattle;
		}
		else if(mode.gameModeVar == gameMode.EGameMode.hotseatbattle)
		{
			// In hotseat the victory banner is always shown, naming whichever player won.
			uiManager.gameObject.transform.Find("victory").gameObject.SetActive(true);
			uiManager.gameObject.transform.Find("victory").GetChild(0).gameObject.SetActive(true);
			uiManager.gameObject.transform.Find("victory").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = victoriousPlayer.prettyName + " " + I2.Loc.ScriptLocalization.UI.wonBattle;
		}
		else if(mode.gameModeVar == gameMode.EGameMode.skirmish)
		{
			if(victoriousPlayer == originalP1)
			{
				uiManager.gameObject.transform.Find("victory").gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("victory").GetChild(0).gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("victory").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = victoriousPlayer.prettyName + " " + I2.Loc.ScriptLocalization.UI.wonBattle;
			}
			else
			{
				uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("defeat").GetChild(0).gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("defeat").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = victoriousPlayer.prettyName + " " + I2.Loc.ScriptLocalization.UI.wonBattle;
			}
		}
		else if(mode.gameModeVar == gameMode.EGameMode.networkbattle)
		{
			// Online, the banner depends on whether the winner's externalID matches the local
			// Photon player's ID. The faction achievement uses player 1's starting faction.
			if(victoriousPlayer.externalID == PhotonNetwork.player.ID)
			{
				uiManager.gameObject.transform.Find("victory").gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("victory").GetChild(0).gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("victory").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = victoriousPlayer.prettyName + " " + I2.Loc.ScriptLocalization.UI.wonBattle;
				
				IncrementAchievement("ACHIEVEMENT_ID_ONLINE_WINS", 5d);

				if(originalP1Faction == ArmyList.faction.spaceMarines)
					UnlockAchievement("ACHIEVEMENT_ID_ONLINE_WIN_FACTION_A");
				else if(originalP1Faction == ArmyList.faction.tyranids)
					UnlockAchievement("ACHIEVEMENT_ID_ONLINE_WIN_FACTION_B");
				else if(originalP1Faction == ArmyList.faction.chaos)
					UnlockAchievement("ACHIEVEMENT_ID_ONLINE_WIN_FACTION_C");

			}
			else
			{
				uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("defeat").GetChild(0).gameObject.SetActive(true);
				uiManager.gameObject.transform.Find("defeat").GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = victoriousPlayer.prettyName + " " + I2.Loc.ScriptLocalization.UI.wonBattle;

				IncrementAchievement("ACHIEVEMENT_ID_ONLINE_BATTLES", 20d);
			}
		}


		// Runs the stats screen to its end before clearing both armies and the campaign 0 battle
		// data.
		yield return StartCoroutine(_statsScreen(false));
		armyP1.clearArmy();
		armyP2.clearArmy();
		//clear battle data
		BattleSave.BattleData.Clear(mode.gameModeVar, 0);
		nextLevelName.levelName = "menu";
		SceneManager.LoadScene("loading");
	}
}
