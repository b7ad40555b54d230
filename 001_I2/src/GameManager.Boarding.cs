using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using I2.Loc;
using System.Collections.Generic;

public partial class GameManager : Photon.MonoBehaviour
{

	/// <summary>
	/// Coroutine for one boarding. boardingInProgress stays true until the final cleanup, and
	/// canAct is false while the sequence plays, except on the early-exit path.
	/// </summary>
	IEnumerator processBoarding(GameObject boardingToResolve)
	{
		boardingInProgress = true;

		boarding board = boardingToResolve.GetComponent<boarding>();
		// Early exit when the component or either ship is gone. It marks the boarding resolved,
		// clears the boarding flag only on a ship that still has HP, removes the boarding object
		// on all clients, and moves on.
		if (board == null || board.ship1 == null || board.ship2 == null) {
			if (board != null) {
				board.resolvedThisTurn = true;
				if (board.ship1 != null && board.ship1.GetComponent<ShipProfile> ().currentHP > 0) {
					this.gameObject.GetPhotonView ().RPC ("setBoardingValue", PhotonTargets.All, board.ship1.GetPhotonView ().viewID, false);
				}
				if (board.ship2 != null && board.ship2.GetComponent<ShipProfile> ().currentHP > 0) {
					this.gameObject.GetPhotonView ().RPC ("setBoardingValue", PhotonTargets.All, board.ship2.GetPhotonView ().viewID, false);
				}
				if (boardingToResolve != null) {
					this.gameObject.GetPhotonView ().RPC ("removeBoarding", PhotonTargets.All, boardingToResolve.GetPhotonView().viewID);
				}
			}
			canAct = true;
			boardingInProgress = false;
			// Only the offline game or the current player's client advances to the next boarding,
			// so every other client leaves the queue alone.
			if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
			{
				checkNextBoarding();
			}
			yield break;
		}

		Vector3 shipPosition = board.ship1.transform.position;
		Vector3 targetPosition = board.ship2.transform.position;

		canAct = false;

		// Centres the camera midway between attacker and defender at tactic zoom, then pauses two
		// seconds before any rules run.
		updateCamPosition((shipPosition + targetPosition) / 2);
		changeZoomLevel(cameraZoom.tactic, false);

		yield return new WaitForSeconds(2f);

		// The give-up choice needs all of these: the defender has an owner, the attacker is
		// tyranids, and the defender is neither tyranids nor fleshTearer. The inner check then
		// limits it to cruisers and battleships.
		if (board.ship2.GetComponent<ShipProfile>().owner != null && board.ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids && board.ship2.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids && board.ship2.GetComponent<ShipProfile>().faction != ArmyList.faction.fleshTearer) {
			if(board.ship2.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser || board.ship2.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship) {
				// decisionBrace is reset to false, and hasToTakeDecision is raised so that the
				// wait loop below holds the coroutine until the owner's answer clears it.
				board.ship2.GetComponent<ShipProfile> ().owner.decisionBrace = false;
				board.ship2.GetComponent<ShipProfile> ().owner.hasToTakeDecision = true;
				braceShip = board.ship2;

				// The shared BraceUI label is swapped to the "lost" text for this prompt and set
				// back to the "brace" text once the decision is in.
				uiManager.gameObject.transform.Find ("BraceUI").Find ("brace").GetComponent<Text> ().text = ScriptLocalization.Get ("battleUI/lost");
				string braceMessage = ScriptLocalization.UI.allIsLost;
				// The prompt goes to the defending owner, or to the local player when offline.
				// Every other client sees the waiting panel.
				if (PhotonNetwork.offlineMode) {
					uiManager.switchBrace (true, braceMessage);
				} else if(board.ship2.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID){
					uiManager.switchBrace (true, braceMessage);
				} else{
					uiManager.switchWaiting (true);
				}
				// Polls once per frame. This coroutine never clears hasToTakeDecision itself, so
				// it stays here until that flag turns false.
				while(board.ship2.GetComponent<ShipProfile>().owner.hasToTakeDecision){
					yield return null;
				}
				uiManager.switchWaiting (false);
				uiManager.gameObject.transform.Find ("BraceUI").Find ("brace").GetComponent<Text> ().text = ScriptLocalization.Get ("battleUI/brace");

				// When the owner chose decisionBrace, there is no roll. After five seconds the
				// boarding is marked resolved, the achievement unlocks if the attacker still has
				// HP, and only this boarding object is removed.
				if (board.ship2.GetComponent<ShipProfile>().owner.decisionBrace) {
					yield return new WaitForSeconds (5f);
					board.resolvedThisTurn = true;
					if (board.ship1 != null && board.ship1.GetComponent<ShipProfile>().currentHP > 0) {
						UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
						this.gameObject.GetPhotonView ().RPC ("setBoardingValue", PhotonTargets.All, board.ship1.GetPhotonView ().viewID, false);
					}
					if (boardingToResolve != null) {
						this.gameObject.GetPhotonView ().RPC ("removeBoarding", PhotonTargets.All, boardingToResolve.GetPhotonView ().viewID);
					}
					yield return new WaitForSeconds (1f);
					canAct = true;
					if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
						checkNextBoarding ();
					}
					yield break;
				}
			}
		}
		// A startDown defender is captured with no roll, except in the "CH_SM_4" scene. Ownership,
		// the unit list, the hp_circle colour, shipsToNoOne and the objectives all switch to the
		// current player.
		if (board.ship2.GetComponent<ShipProfile>().startDown && SceneManager.GetActiveScene().name != "CH_SM_4") {
			board.ship2.GetComponent<ShipProfile>().owner = currentPlayer;
			currentPlayer.units.Add(board.ship2);
			board.ship2.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = currentPlayer.color;
			board.ship2.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
			if (shipsToNoOne.Contains(board.ship2))
			{
				shipsToNoOne.Remove(board.ship2);
			}
			this.updateRecuperationObjective(board.ship2);
			this.updateKeepOrDestroyObjective(board.ship2, true);
			// The get-and-keep objective is updated only in the "capture" scene.
			if (SceneManager.GetActiveScene().name == "capture")
			{
				this.updateGetAndKeepObjective (board.ship2, true);
			}
			// Holds the sequence until dialogueUI stops displaying, so the shared cleanup does not
			// run under a dialogue.
			while (dialogueUI.dialogueDisplaying) {
				yield return null;
			}
		} else {
			// The attacking strength is pooled from every boarding on the same ship2. For example,
			// two boarders with 4 HP and 3 HP give 7, whichever one this board is.
			int boardingsValue = 0;
			foreach (GameObject boardd in boardings) {
				if (boardd.GetComponent<boarding> ().ship2 == board.ship2) {
					boardingsValue += boardd.GetComponent<boarding> ().ship1.GetComponent<ShipProfile> ().currentHP;
				}
			}
			int boardingShip1 = boardingsValue;
			int boardingShip2 = board.ship2.GetComponent<ShipProfile> ().currentHP;
			// The dice are zeroed first. A client that does not roll keeps 0 unless
			// syncDice1/syncDice2 change them during the waits.
			dice1 = dice2 = 0;


			// Tyranids and fleshTearer double their side's strength. Doubling is applied before
			// the defender's Turret is added, so turrets are never doubled.
			if (board.ship1.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids || board.ship1.GetComponent<ShipProfile> ().faction == ArmyList.faction.fleshTearer) {
				boardingShip1 *= 2;
			}
			if (board.ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids || board.ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.fleshTearer) {
				boardingShip2 *= 2;
			}

			//Calcul de la turret augmenté au lancement de l'abordage
			boardingShip2 += board.ship2.GetComponent<ShipProfile>().Turret;

			int bonusShip1 = 0;
			int bonusShip2 = 0;
			// The stronger side gets 1 to 4 points by how many times it covers the other, and
			// equal strengths give nothing. For example, attacker 14 against defender 5 (3 HP plus
			// 2 turret): 14 is below 20 and 15 but reaches 10, so +2. A defender at 0 gives any
			// positive attacker +4.
			if (boardingShip1 == boardingShip2) {
				
			} else if (boardingShip1 > boardingShip2) {
				if (boardingShip1 >= boardingShip2 * 4) {
					bonusShip1 += 4;
				} else if (boardingShip1 >= boardingShip2 * 3) {
					bonusShip1 += 3;
				} else if (boardingShip1 >= boardingShip2 * 2) {
					bonusShip1 += 2;
				} else {
					bonusShip1 += 1;
				}
			}else if(boardingShip2 > boardingShip1){
				if (boardingShip2 >= boardingShip1 * 4) {
					bonusShip2 += 4;
				} else if (boardingShip2 >= boardingShip1 * 3) {
					bonusShip2 += 3;
				} else if (boardingShip2 >= boardingShip1 * 2) {
					bonusShip2 += 2;
				} else {
					bonusShip2 += 1;
				}
			}

			// Each condition on one ship helps its opponent. Blast markers in contact with a
			// non-tyranid ship give +1, Crippled gives +2, and any order other than none gives +1.
			if (board.ship1.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids && countBlastMarkersInContact (board.ship1) > 0) {
				bonusShip2++;
			}
			if (board.ship2.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids && countBlastMarkersInContact (board.ship2) > 0) {
				bonusShip1++;
			}

			if (board.ship1.GetComponent<ShipProfile>().Crippled) {
				bonusShip2 += 2;
			}
			if (board.ship2.GetComponent<ShipProfile>().Crippled) {
				bonusShip1 += 2;
			}
			if (board.ship1.GetComponent<ShipProfile>().currentOrder != GameManager.orders.none) {
				bonusShip2++;
			}
			if (board.ship2.GetComponent<ShipProfile>().currentOrder != GameManager.orders.none) {
				bonusShip1++;
			}
			// Faction bonuses go to the ship's own side: +2 for spaceMarines or fleshTearer. The
			// defender also gets +2 for the RETALIATION class.
			if (board.ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines || board.ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer) {
				bonusShip1 += 2;
			}
			if (board.ship2.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines || board.ship2.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.RETALIATION || board.ship2.GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer) {
				bonusShip2 += 2;
			}
			int spriteID = 0;

			// The attacker's turn in the UI: orange reticule, a tyranid or generic sound, and a
			// faction sprite index for uiBoarding, where factions not listed use 0.
			board.ship1.GetComponent<CurrentState>().setReticule(orangeColor);
			if (board.ship1.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[6]);
				spriteID = 1;
			} else {
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]);
				switch (board.ship1.GetComponent<ShipProfile> ().faction) {
				case ArmyList.faction.spaceMarines:
					spriteID = 2;
					break;
				case ArmyList.faction.fleshTearer:
					spriteID = 4;
					break;
				case ArmyList.faction.necron:
					spriteID = 5;
					break;
				case ArmyList.faction.chaos:
					spriteID = 6;
					break;
				default:
					spriteID = 0;
					break;
				}
			}
			// Shows the attacker's total before the die, so the die's effect is visible when the
			// number updates.
			uiBoarding.gameObject.transform.Find("value1").gameObject.GetComponent<Text>().text = bonusShip1.ToString();
			uiBoarding.display(true, spriteID);

			yield return new WaitForSeconds(0.5f);

			// Only the offline game or the current player's client rolls. Dice spawn on the
			// flattened line from the ship towards the camera, half the base size plus 2 out; a
			// baseSize of 4 puts them 4 units away.
			if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
				Vector3 newPosition = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * ((board.ship1.GetComponent<ShipProfile>().baseSize / 2.0f) + 2);
				// The attacker's roll passes 5 instead of 0 in the examen game mode.
				dice1 = Dice.cumulatedDices(6, 1, 0, true, (mode.gameModeVar == gameMode.EGameMode.examen ? 5 : 0), newPosition);
				// A tyranid attacker rolls a second die placed further out (+5) and keeps the
				// higher of the two results.
				if (board.ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
					newPosition = shipPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * ((board.ship1.GetComponent<ShipProfile>().baseSize / 2.0f) + 5);
					dice1 = Mathf.Max (dice1, Dice.cumulatedDices (6, 1, true, newPosition));
				}
				this.gameObject.GetPhotonView().RPC ("syncDice1", PhotonTargets.Others, dice1);
			}

			yield return new WaitForSeconds(1.6f);
			// The die is added after a fixed 1.6 s wait. On clients that did not roll, this reads
			// whatever dice1 holds at that moment.
			bonusShip1 += dice1;
			uiBoarding.gameObject.transform.Find("value1").gameObject.GetComponent<Text>().text = bonusShip1.ToString();
			yield return new WaitForSeconds(1f);
			board.ship1.GetComponent<CurrentState>().deleteReticule();

			// The same display sequence for the defender, writing to value2.
			board.ship2.GetComponent<CurrentState>().setReticule(orangeColor);
			if (board.ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[6]);
				spriteID = 1;
			} else {
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]);
				switch (board.ship2.GetComponent<ShipProfile> ().faction) {
				case ArmyList.faction.spaceMarines:
					spriteID = 2;
					break;
				case ArmyList.faction.fleshTearer:
					spriteID = 4;
					break;
				case ArmyList.faction.necron:
					spriteID = 5;
					break;
				case ArmyList.faction.chaos:
					spriteID = 6;
					break;
				default:
					spriteID = 0;
					break;
				}
			}
			uiBoarding.gameObject.transform.Find("value2").gameObject.GetComponent<Text>().text = bonusShip2.ToString();
			uiBoarding.display(false, spriteID);

			yield return new WaitForSeconds(0.5f);

			if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
				Vector3 newPosition = targetPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - targetPosition).normalized * ((board.ship2.GetComponent<ShipProfile>().baseSize / 2.0f) + 2);
				// The defender's roll uses the shorter overload with no mode-dependent argument. A
				// tyranid defender's second die passes false where the first die passed true.
				dice2 = Dice.cumulatedDices(6, 1, true, newPosition);
				if (board.ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
					newPosition = targetPosition + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - targetPosition).normalized * ((board.ship2.GetComponent<ShipProfile>().baseSize / 2.0f) + 5);
					dice2 = Mathf.Max (dice2, Dice.cumulatedDices (6, 1, false, newPosition));
				}
				this.gameObject.GetPhotonView().RPC ("syncDice2", PhotonTargets.Others, dice2);
			}

			yield return new WaitForSeconds(1.6f);
			bonusShip2 += dice2;
			uiBoarding.gameObject.transform.Find("value2").gameObject.GetComponent<Text>().text = bonusShip2.ToString();
			board.ship2.GetComponent<CurrentState>().deleteReticule();

			// Winner blue, loser orange. A tie leaves both colours as they were, and no damage is
			// dealt below.
			if (bonusShip1 > bonusShip2) {
				uiBoarding.gameObject.transform.Find("value1").gameObject.GetComponent<Text>().color = blueColor;
				uiBoarding.gameObject.transform.Find("value2").gameObject.GetComponent<Text>().color = orangeColor;
			}else if(bonusShip2 > bonusShip1) {
				uiBoarding.gameObject.transform.Find("value1").gameObject.GetComponent<Text>().color = orangeColor;
				uiBoarding.gameObject.transform.Find("value2").gameObject.GetComponent<Text>().color = blueColor;
			}

			yield return new WaitForSeconds(1f);

			if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
				// Every boarding that shares this target, used both to spread the defender's
				// damage and for criticals against all attackers.
				List<GameObject> actualBoardings = boardings.FindAll (boardd => boardd.GetComponent<boarding> ().ship2 == board.ship2);
				if (bonusShip1 > bonusShip2) {
					// The attacker wins: the margin is dealt to ship2. Critical odds rise with the
					// margin. A margin of 5 or more always criticals the defender; a margin of 2
					// criticals it on 4+ and every boarder on 5+.
					int damage = bonusShip1 - bonusShip2;
					calculateDamage (board.ship2, damage);
					// Read after calculateDamage, so criticals are rolled only if ship2 still has
					// more HP left than the damage it just took.
					if (board.ship2.GetComponent<ShipProfile> ().currentHP > damage) {
						if (damage >= 5) {
							calculateCritical (board.ship2);
						} else if (damage == 4) {
							if (Dice.cumulatedDices (6) >= 2) {
								calculateCritical (board.ship2);
							}
							if (Dice.cumulatedDices (6) >= 6) {
								calculateCriticalMultiBoard (actualBoardings);
							}
						} else if (damage == 3) {
							if (Dice.cumulatedDices (6) >= 3) {
								calculateCritical (board.ship2);
							}
							if (Dice.cumulatedDices (6) >= 6) {
								calculateCriticalMultiBoard (actualBoardings);
							}
						} else if (damage == 2) {
							if (Dice.cumulatedDices (6) >= 4){
								calculateCritical (board.ship2);
							}
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCriticalMultiBoard (actualBoardings);
							}
						} else if (damage == 1) {
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCritical (board.ship2);
							}
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCriticalMultiBoard (actualBoardings);
							}
						}
					}
					yield return new WaitForSeconds (3f);
				} else if (bonusShip2 > bonusShip1) {
					// The defender wins: the margin is spread over the attackers in list order,
					// each taking at most its current HP. For example, a margin of 5 against
					// boarders of 3 HP and 4 HP deals 3 and then 2.
					int damage = bonusShip2 - bonusShip1;
					int totalDamage = damage;
					for (int i = 0; i < actualBoardings.Count; i++) {
						if (totalDamage <= 0) {
							break;
						}
						int actualDamage = Mathf.Min (totalDamage, actualBoardings [i].GetComponent<boarding> ().ship1.GetComponent<ShipProfile> ().currentHP);
						totalDamage -= actualDamage;
						calculateDamage (actualBoardings [i].GetComponent<boarding> ().ship1, actualDamage);
					}
					// The mirror of the attacker-win table. Criticals go to every attacker, with a
					// smaller chance on ship2, and the gate uses only this board's ship1 HP
					// against the full margin.
					if (board.ship1 != null && board.ship1.GetComponent<ShipProfile> ().currentHP > damage) {
						if (damage >= 5) {
							calculateCriticalMultiBoard (actualBoardings);
						} else if (damage == 4) {
							if (Dice.cumulatedDices (6) >= 2) {
								calculateCriticalMultiBoard (actualBoardings);
							}
							if (Dice.cumulatedDices (6) >= 6) {
								calculateCritical (board.ship2);
							}
						} else if (damage == 3) {
							if (Dice.cumulatedDices (6) >= 3) {
								calculateCriticalMultiBoard (actualBoardings);
							}
							if (Dice.cumulatedDices (6) >= 6) {
								calculateCritical (board.ship2);
							}
						} else if (damage == 2) {
							if (Dice.cumulatedDices (6) >= 4) {
								calculateCriticalMultiBoard (actualBoardings);
							}
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCritical (board.ship2);
							}
						} else if (damage == 1) {
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCriticalMultiBoard (actualBoardings);
							}
							if (Dice.cumulatedDices (6) >= 5) {
								calculateCritical (board.ship2);
							}
						}
					}
					yield return new WaitForSeconds (3f);
				}
			}
		}
		// Clears the dice and the panel, then marks every boarding on this target as resolved, so
		// pooled boarders are not resolved again this turn.
		DiceUI.singleton.fadeAllDice(false);
		uiBoarding.hide();
		yield return new WaitForSeconds (1f);

		board.resolvedThisTurn = true;

		foreach (GameObject b in boardings) {
			// Each boarding and its ship2 are checked first, since either may already be
			// destroyed.
			if (b && b.GetComponent<boarding> ().ship2 && b.GetComponent<boarding> ().ship2 == board.ship2) {
				b.GetComponent<boarding> ().resolvedThisTurn = true;
			}
		}
		// Boarding flags are cleared on all clients, but only for ships still above 0 HP.
		if (board.ship1 != null && board.ship1.GetComponent<ShipProfile>().currentHP > 0) {
			this.gameObject.GetPhotonView ().RPC ("setBoardingValue", PhotonTargets.All, board.ship1.GetPhotonView ().viewID, false);
		}
		if (board.ship2 != null && board.ship2.GetComponent<ShipProfile>().currentHP > 0) {
			this.gameObject.GetPhotonView ().RPC ("setBoardingValue", PhotonTargets.All, board.ship2.GetPhotonView ().viewID, false);
		}
		// Removes every boarding on this target from a snapshot list, because cleanBoarding
		// changes boardings while the loop runs. The local cleanup comes first, then the
		// removeBoarding RPC to all clients.
		List<GameObject> sameTargetBoardings = boardings.FindAll (boardd => boardd.GetComponent<boarding> ().ship2 == board.ship2);
		for (int i = 0; i < sameTargetBoardings.Count; i++) {
			if(sameTargetBoardings[i] != null) {
				cleanBoarding (sameTargetBoardings[i].GetComponent<boarding>().ship1);
				this.gameObject.GetPhotonView ().RPC ("removeBoarding", PhotonTargets.All, sameTargetBoardings[i].GetPhotonView ().viewID);
			}
		}

		// Re-enables input and frees the boarding slot before chaining to the next boarding.
		canAct = true;
		boardingInProgress = false;

		if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
		{
			checkNextBoarding();
		}
	}

	/// <summary>
	/// Each entry is a boarding object, not a ship. Its ship1 gets calculateCritical, and entries
	/// whose ship1 is gone are skipped.
	/// </summary>
	void calculateCriticalMultiBoard(List<GameObject> ships){
		for (int i = 0; i < ships.Count; i++) {
			if (ships [i].GetComponent<boarding> ().ship1 != null) {
				calculateCritical (ships [i].GetComponent<boarding> ().ship1);
			}
		}
	}

	/// <summary>
	/// Local-only teardown for every boarding where the ship is on either side. It clears both
	/// ships' boarding flags, refreshes their compass UI, drops the entry from boardings and
	/// destroys it.
	/// </summary>
	void cleanBoarding(GameObject ship){
		List<GameObject> actualsBoardings = boardings.FindAll (board => board.GetComponent<boarding> ().ship1 == ship || board.GetComponent<boarding> ().ship2 == ship);
		foreach(GameObject board in actualsBoardings){
			if (board == null) {
				continue;
			}
			if (board.GetComponent<boarding> ().ship1) {
				board.GetComponent<boarding> ().ship1.GetComponent<CurrentState> ().boarding = false;
				board.GetComponent<boarding> ().ship1.transform.Find ("Compass").GetComponent<baseUI> ().updateData ();
			}
			if (board.GetComponent<boarding> ().ship2) {
				board.GetComponent<boarding> ().ship2.GetComponent<CurrentState> ().boarding = false;
				board.GetComponent<boarding> ().ship2.transform.Find ("Compass").GetComponent<baseUI> ().updateData ();
			}
			boardings.Remove (board);
			Destroy (board);
		}
		
	}

	[PunRPC]
	void setBoardingValue(int shipViewID, bool boardingValue){
		PhotonView shipView = PhotonView.Find(shipViewID);
		if (shipView == null) {
			return;
		}
		GameObject ship = shipView.gameObject;
		if (ship == null) {
			return;
		}
		ship.GetComponent<CurrentState>().boarding = boardingValue;
		ship.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
	}

	[PunRPC]
	void setBoardingDraw(int boardViewID){
		GameObject boarding = PhotonView.Find(boardViewID).gameObject;
		boarding.GetComponent<boarding>().draw = true;
	}

	[PunRPC]
	void removeBoarding(int boardViewID){
		// The bool cast of the Unity object is false when no view was found. If the entry was
		// already dropped locally, List.Remove just returns false.
		if(!(bool)PhotonView.Find(boardViewID)){
			return;
		}
		GameObject boarding = PhotonView.Find(boardViewID).gameObject;
		boardings.Remove(boarding);
		Destroy(boarding);
	}

	/// <summary>
	/// Dice-free preview of the same modifiers, written into stats[0] and stats[1]. Here ship1's
	/// own HP is added on top of every boarding already on ship2, and RETALIATION adds +1 on its
	/// own rather than joining the +2 faction bonus.
	/// </summary>
	public void calculateStatBoarding(GameObject ship1, GameObject ship2) {
		int boardingShip1 = ship1.GetComponent<ShipProfile> ().currentHP;
		int boardingShip2 = ship2.GetComponent<ShipProfile> ().currentHP;
		List<GameObject> bol = boardings.FindAll (boardd => boardd.GetComponent<boarding> ().ship2 == ship2);
		int boardingsValue = 0;
		foreach (GameObject boardd in bol) {
			boardingsValue += boardd.GetComponent<boarding> ().ship1.GetComponent<ShipProfile> ().currentHP;
		}
		boardingShip1 += boardingsValue;
		if (ship1.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids || ship1.GetComponent<ShipProfile> ().faction == ArmyList.faction.fleshTearer) {
			boardingShip1 *= 2;
		}
		if (ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids || ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.fleshTearer) {
			boardingShip2 *= 2;
		}

		boardingShip2 += ship2.GetComponent<ShipProfile>().Turret;
		int bonusShip1 = 0;
		int bonusShip2 = 0;
		if (boardingShip1 == boardingShip2) {

		} else if (boardingShip1 > boardingShip2) {
			if (boardingShip1 >= boardingShip2 * 4) {
				bonusShip1 += 4;
			} else if (boardingShip1 >= boardingShip2 * 3) {
				bonusShip1 += 3;
			} else if (boardingShip1 >= boardingShip2 * 2) {
				bonusShip1 += 2;
			} else {
				bonusShip1 += 1;
			}
		} else if (boardingShip2 > boardingShip1) {
			if (boardingShip2 >= boardingShip1 * 4) {
				bonusShip2 += 4;
			} else if (boardingShip2 >= boardingShip1 * 3) {
				bonusShip2 += 3;
			} else if (boardingShip2 >= boardingShip1 * 2) {
				bonusShip2 += 2;
			} else {
				bonusShip2 += 1;
			}
		}
		if(ship1.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids && countBlastMarkersInContact (ship1) > 0) {
			bonusShip2++;
		}
		if(ship2.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids && countBlastMarkersInContact(ship2) > 0) {
			bonusShip1++;
		}
		if (ship1.GetComponent<ShipProfile> ().Crippled) {
			bonusShip2 += 2;
		}
		if (ship2.GetComponent<ShipProfile> ().Crippled) {
			bonusShip1 += 2;
		}
		if (ship1.GetComponent<ShipProfile> ().currentOrder != GameManager.orders.none) {
			bonusShip2++;
		}
		if (ship2.GetComponent<ShipProfile> ().currentOrder != GameManager.orders.none) {
			bonusShip1++;
		}
		if (ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines || ship1.GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer) {
			bonusShip1 += 2;
		}
		if (ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.spaceMarines || ship2.GetComponent<ShipProfile> ().faction == ArmyList.faction.fleshTearer) {
			bonusShip2 += 2;
		}
		if (ship2.GetComponent<ShipProfile> ().ShipClass == ShipProfile.shipClass.RETALIATION) {
			bonusShip2++;
		}

		// stats is shared state, so a later resolveTentacle call overwrites these two values.
		stats[0] = bonusShip1;
		stats[1] = bonusShip2;
	}

	/// <summary>
	/// Flags the current unit with provokedUncancellableEvent and re-enables movement interactions.
	/// With a target, it sends resolveTentacle to all clients with the selected weapon's first two
	/// stats; without one, it only sets TentacleAttackFinished.
	/// </summary>
	public void tentacleAttack(){
		currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
		//En passant je remets comme il faut le shipUI qu'une attaque peut faire planter
		shipUI.switchInteractionsMvt (true);
		if (targettedShip) {
			gameObject.GetPhotonView ().RPC ("resolveTentacle", PhotonTargets.All, currentUnit.GetPhotonView ().viewID, targettedShip.GetPhotonView ().viewID, selectedWeapon.GetComponent<ShipWeapon> ().stats [0], selectedWeapon.GetComponent<ShipWeapon> ().stats [1]);
		} else {
			TentacleAttackFinished = true;
		}
	}

	[PunRPC]
	void resolveTentacle(int attackShipID, int targetShipID, int stats0, int stats1){
		stats [0] = stats0;
		stats [1] = stats1;
		GameObject attackShip = PhotonView.Find (attackShipID).gameObject;
		GameObject targetShip = PhotonView.Find (targetShipID).gameObject;
		StartCoroutine(processTentacle (attackShip, targetShip));
	}
}
