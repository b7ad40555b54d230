/*
 * Runs one computer-controlled side through the turn phases. CustomUpdate stops this component's
 * coroutines, refreshes AI and Player from GameManager, and starts the coroutine for the current
 * turnPhase. Each phase coroutine loops while that phase and player hold. It lets GameManager
 * select the next unit, drives the unit through GameManager calls, and polls flags such as
 * FinishedMoving, FinishedShooting, ordnanceMovementOver and actionTaken. In the movement phase,
 * ships are grouped into CustomArmies around HIVESHIP-class ships, and a morale check decides
 * whether each ship moves by its custom order or its instinctive one. The per-category
 * ComputeMovements methods turn that order into impulses for MoveRotateShip, sharing
 * GameManager.singleton.currentUnit and the inherited CurrentOrder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Debug = UnityEngine.Debug;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Phase controller built on I_ArtificialIntelligence. The base class supplies the ship lists,
/// objective queries, order helpers and MoveRotateShip that the methods here combine.
/// </summary>
public class AI_Tyranid : I_ArtificialIntelligence {
	public Coroutine ordnanceRoutine;

	/// <summary>
	/// Set true by StepInstinctive and false by StepCustomOrder. The ComputeMovements methods read
	/// it so that an instinctive lock-on aims at the closest objective ship itself rather than at
	/// an objective zone or target.
	/// </summary>
	private bool instinct;
	/// <summary>
	/// Chooses whose morale PhaseMovement tests. While true, each ship tests its own morale. When
	/// false, it tests the hive ships within 45 units of it, one after another.
	/// </summary>
	private bool vanguard = true;

	/// <summary>
	/// One cached wait reused by every yield in PhaseMovement, so polling every 0.1 s does not
	/// allocate a new WaitForSeconds each time.
	/// </summary>
	private WaitForSeconds waitZeroOne = new WaitForSeconds(0.1f);

	private List<GameObject> hiveShips = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
	{
		Init();

		CreateShipList();
		InitTableLimits();
	}

	public override void CreateShipList() {
		// The base class rebuilds its lists first. hiveShips is then emptied so it holds nothing
		// from a previous call.
		base.CreateShipList();
		hiveShips.Clear();
	}

	public override void ApplyOrder ()
	{
		// After the base applies CurrentOrder, a unit that belongs to a squadron also stores the
		// order in squadOrder. A failure, such as a unit without a ShipProfile, is logged and
		// swallowed, so the base order stays applied.
		base.ApplyOrder();

		try {
			if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().squadron) {
				squadOrder = CurrentOrder;
			}
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
	}

	/// <summary>
	/// Instinctive movement step for the selected ship. An order is chosen only for a lone ship, or
	/// for the first ship of a squadron whose order is not given yet. The ship is then moved by its
	/// category. Everything runs before the single yield, and PhaseMovement waits on FinishedMoving
	/// rather than on this coroutine.
	/// </summary>
	private IEnumerator StepInstinctive(GameObject ship) {
		GameManager.singleton.currentUnit = ship;
		instinct = true;

		if (ship && ship.GetComponent<ShipProfile>().squadron == null) {
			CurrentOrder = GameManager.singleton.getInstinctiveBehavior (GameManager.singleton.currentUnit);
			// A ship already braced for impact keeps that state. CurrentOrder is still updated but
			// not applied, and the movement computation below still reads it.
			if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact) {
				ApplyOrder();
			}
		} else if (ship && ship.GetComponent<ShipProfile>().squadron && !ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven
			&& ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad) {
			// Squadron case: only the ship marked firstInSquad, before the squadron's order is
			// given, picks the instinctive order. Other members fall straight through to movement.
			CurrentOrder = GameManager.singleton.getInstinctiveBehavior (GameManager.singleton.currentUnit);
			if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact) {
				ApplyOrder();
			}
		}

		// Movement is dispatched on ShipCategory. A category other than these three gets no
		// movement from this step.
		if (ship) {
			switch (ship.GetComponent<ShipProfile> ().ShipCategory) {
			case ShipProfile.shipCategory.battleship:
				ComputeMovementsBattleship ();
				break;
			case ShipProfile.shipCategory.cruiser:
				ComputeMovementsCruiser ();
				break;
			case ShipProfile.shipCategory.escorter:
				ComputeMovementsEscort ();
				break;
			}
		}


		yield return null;
	}

	/// <summary>
	/// Movement step for a ship that passed its morale check. A ship outside a squadron takes the
	/// custom order. Inside a squadron, only the first ship takes the custom order.
	/// </summary>
	private IEnumerator StepCustomOrder(GameObject ship) {
		GameManager.singleton.currentUnit = ship;
		instinct = false;

		if (ship && ship.GetComponent<ShipProfile>().squadron == null) {
			CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
			if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact) {
				ApplyOrder();
			}
		} else if (ship && ship.GetComponent<ShipProfile>().squadron && !ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven
			&& ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().firstInSquad) {
			CurrentOrder = getCustomOrder(GameManager.singleton.currentUnit);
			if (ship.GetComponent<ShipProfile>().currentOrder != GameManager.orders.braceForImpact) {
				ApplyOrder();
			}
		}

		// Unlike StepInstinctive, the category dispatch is left to the inherited
		// CallComputeMovements.
		CallComputeMovements(ship);

		yield return null;
	}

	/// <summary>
	/// Ordnance phase. After pause, a half-second delay and the chgtPhase panel closing, each pass
	/// of the loop handles the selected unit as one ordnance wave. The wave is steered by
	/// rotate-then-move coroutines or by a single validated movement node, depending on the wave's
	/// type. The loop ends when the phase or player changes or hasOrdnanceToPlay turns false.
	/// </summary>
	public IEnumerator PhaseOrdnances() {
		while (IAIPaused) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.5f);

		while (chgtPhase.singleton.gameObject.activeSelf) {
			yield return new WaitForSeconds(0.1f);
		}

		// Computed once per phase. Entries destroyed later are pruned on each pass before the list
		// is used.
		List<GameObject> DangerousTorpedoes = getDangerousTorpedoes();

		// Clears the beingTargeted marks that PhaseShooting sets on the opponent's waves, so each
		// turn starts unmarked.
		foreach (GameObject waves in Player.ordnanceWaves) {
			waves.GetComponent<OrdnanceWave> ().beingTargeted = false;
		}

		while (GameManager.singleton.turnPhase == 2 && GameManager.singleton.currentPlayer == AI && hasOrdnanceToPlay()) {
			while (IAIPaused) {
				yield return new WaitForEndOfFrame();
			}

			// A movement coroutine left over from the previous wave is stopped, so two steering
			// routines never run together.
			if (moveRoutine != null) {
				StopCoroutine (moveRoutine);
			}

			moveRoutine = null;

			// With nothing selected, GameManager picks the next unit, and one second passes before
			// currentUnit is read again. If it is still empty, the loop re-checks its conditions.
			if (!GameManager.singleton.currentUnit) {
				GameManager.singleton.selectNextShip ();

				yield return new WaitForSeconds (1.0f);
			}
					
			GameObject waves = GameManager.singleton.currentUnit;

			if (!waves) {
				continue;
			}

			DangerousTorpedoes.RemoveAll (item => item == null);

			// The branch is chosen from the first ordnance's type only. The wave is handled as if
			// all its ordnances shared that type.
			OrdnanceProfile.ordnanceType type = waves.GetComponent<OrdnanceWave> ().ordnances [0].GetComponent<OrdnanceProfile> ().type;

			GameObject closestShip = getClosestEnemyShip (waves);
			GameObject closestOrdnances = getClosestTorpedoesInFront (waves);

			// Boarding torpedoes aim at the nearer of the closest enemy ship and the closest
			// torpedoes in front. A target found by getClosestTargetInFront overrides both. A
			// missing candidate counts as float.MaxValue. If both are missing, the wave keeps its
			// heading and the angle is 0.
			if (type == OrdnanceProfile.ordnanceType.boardingTorpedoe) {
				float ordnancesDist = closestOrdnances ? Vector3.Distance (closestOrdnances.transform.position, waves.transform.position) : float.MaxValue;
				float shipDist = closestShip ? Vector3.Distance (closestShip.transform.position, waves.transform.position) : float.MaxValue;

				GameObject target = ordnancesDist < shipDist ? closestOrdnances : closestShip;

				if (getClosestTargetInFront (GameManager.singleton.currentUnit)) {
					target = getClosestTargetInFront (GameManager.singleton.currentUnit);
				}

				Vector3 direction;

				if (target != null) {
					direction = target.transform.position - waves.transform.position;
				} else {
					direction = waves.transform.forward;
				}

				// The turn is capped at 45 degrees, and its sign comes from the cross product's y.
				// A target 70 degrees to the right gives +45, and one 70 degrees to the left gives
				// -45.
				float angle = Vector3.Angle (waves.transform.forward, direction);
				angle = angle > 45.0f ? 45.0f : angle;

				Vector3 cross = Vector3.Cross (waves.transform.forward, direction);

				if (cross.y < 0.0f) {
					angle = -angle;
				}

				// Steering waits until GameManager reports no ordnance collision in progress. The
				// same wait is repeated between the turn and the move.
				while (GameManager.singleton.OrdnanceColliding) {
					yield return new WaitForSeconds (0.1f);
				}

				// GameManager's coroutines are all stopped before AI_RotateOrdnance starts by
				// name. The name lets StopCoroutine end it once ordnanceMovementOver is set or the
				// wave is gone.
				if (moveRoutine == null) {
					GameManager.singleton.StopAllCoroutines ();
					GameManager.singleton.ordnanceMovementOver = false;

					moveRoutine = GameManager.singleton.StartCoroutine ("AI_RotateOrdnance", angle);
					while (waves != null && !GameManager.singleton.ordnanceMovementOver) {
						yield return new WaitForSeconds (0.1f);
					}

					GameManager.singleton.StopCoroutine ("AI_RotateOrdnance");
					moveRoutine = null;
				}

				while (GameManager.singleton.OrdnanceColliding) {
					yield return new WaitForSeconds (0.1f);
				}

				// The forward move uses the wave's own speed and lasts until the wave reports
				// actionTaken or is destroyed.
				if (waves && moveRoutine == null) {
					GameManager.singleton.StopAllCoroutines ();
					GameManager.singleton.ordnanceMovementOver = false;
					moveRoutine = GameManager.singleton.StartCoroutine ("MoveOrdnance", waves.GetComponent<OrdnanceWave>().speed);

					while (waves != null && !waves.GetComponent<OrdnanceWave>().actionTaken) {
						yield return new WaitForSeconds (0.1f);
					}

					GameManager.singleton.StopCoroutine ("MoveOrdnance");
					moveRoutine = null;
				}
			} else if (type == OrdnanceProfile.ordnanceType.assault || type == OrdnanceProfile.ordnanceType.fighter) {
				int assault = 0;
				int fighter = 0;

				foreach (GameObject o in waves.GetComponent<OrdnanceWave> ().ordnances) {
					if (o.GetComponent<OrdnanceProfile> ().type == OrdnanceProfile.ordnanceType.assault) {
						assault++;
					} else if (o.GetComponent<OrdnanceProfile> ().type == OrdnanceProfile.ordnanceType.fighter) {
						fighter++;
					}
				}

				// A single fighter with no assault boats chases the nearest dangerous torpedoes,
				// then the nearest ordnance, then returns to its creator. Several fighters skip
				// the torpedo step. Any assault boat sends the wave at the closest enemy ship.
				if (fighter == 1 && assault <= 0) {
					GameObject closestTorpedoes = getClosestTorpedoesDangerous (waves, DangerousTorpedoes);
					if (closestTorpedoes) {
						closestShip = closestTorpedoes;
					} else {
						GameObject closestFighters = getClosestOrdnances (waves);
						if (closestFighters) {
							closestShip = closestFighters;
						} else {
							closestShip = waves.GetComponent<OrdnanceWave> ().creator;
						}
					}
				} else if (fighter > 1 && assault <= 0) {
					GameObject closestFighters = getClosestOrdnances (waves);
					if (closestFighters) {
						closestShip = closestFighters;
					} else {
						closestShip = waves.GetComponent<OrdnanceWave> ().creator;
					}
				} else if (assault > 0) {
					GameObject closestEnemy = getClosestEnemyShip (waves);
					if (closestEnemy) {
						closestShip = closestEnemy;
					} else {
						closestShip = waves.GetComponent<OrdnanceWave> ().creator;
					}
				}

				// An active movement objective overrides the target chosen above with its closest
				// zone.
				if (isMovementObjective () && getMovementObjectiveGameObject (GameManager.singleton.currentUnit) && getClosestZone (getMovementObjectiveGameObject (GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit)) {
					closestShip = getClosestZone (getMovementObjectiveGameObject (GameManager.singleton.currentUnit).objectiveZones, GameManager.singleton.currentUnit);
				}

				// Last fallback: the current player's first unit.
				if (closestShip == null && GameManager.singleton.currentPlayer.units.Count > 0) {
					closestShip = GameManager.singleton.currentPlayer.units [0];
				}

				// The node lies one wave-speed along the line to the target. For example, speed 20
				// at distance 50 gives ratio 0.4, so the node is 20 units out. Vector3.Lerp clamps
				// the ratio at 1, so a target within range becomes the node itself.
				float shipDist = closestShip ? Vector3.Distance (closestShip.transform.position, waves.transform.position) : float.MaxValue;
				float ratio = waves.GetComponent<OrdnanceWave> ().speed / shipDist;

				if (moveRoutine == null) {
					GameManager.singleton.AI_AddOrdnanceNode (Vector3.Lerp (waves.transform.position, closestShip.transform.position, ratio), true);
					GameManager.singleton.AI_validateOrdnanceMovement ();

					while (waves != null && !waves.GetComponent<OrdnanceWave> ().actionTaken) {
						yield return new WaitForSeconds (0.1f);
					}

					moveRoutine = null;
				}
			}

			// Unselecting makes the next pass select a new wave.
			GameManager.singleton.AI_UnselectShip ();
		}
	}

	/// <summary>
	/// Shooting phase. Each selected ship first fires its direct weapons through ShootShip, then
	/// may launch ordnance and torpedoes, then finishShooting ends its turn. The loop runs while
	/// the phase is 1, the AI is the current player and hasShipToPlay holds.
	/// </summary>
	public IEnumerator PhaseShooting()
	{
		List<GameObject> DangerousTorpedoes = getDangerousTorpedoes();

		// squadronIsGrouped is overwritten for every unit that has a squadron. After this loop it
		// holds the result for the last such unit in the list.
		GameManager.singleton.currentPlayer.units.ForEach(obj => {
			if (obj && obj.GetComponent<ShipProfile>().squadron) {
				GameManager.singleton.squadronIsGrouped = GameManager.singleton.squadronGrouped(obj.GetComponent<ShipProfile>().squadron);
			}
		});

		while (GameManager.singleton.turnPhase == 1 && GameManager.singleton.currentPlayer == AI && hasShipToPlay()) {
			while (IAIPaused) {
				yield return new WaitForEndOfFrame();
			}

			// Missing units and hulks are skipped by selecting the next ship and waiting half a
			// second.
			if (!GameManager.singleton.currentUnit || GameManager.singleton.currentUnit.GetComponent<ShipProfile> ().isHulk) {
				GameManager.singleton.selectNextShip ();

				yield return new WaitForSeconds(0.5f);

			}

			GameObject ship = GameManager.singleton.currentUnit;

			if (ship) {
					// ShootShipCoroutine sets FinishedShooting when no targets remain. If the unit
					// is deselected meanwhile, launches are skipped and the loop starts over.
					FinishedShooting = false;
					ShootShip();

					while(GameManager.singleton.currentUnit && !FinishedShooting)
					{
						yield return new WaitForSeconds(0.1f);
					}

					if (!GameManager.singleton.currentUnit) {
						continue;
					}

					if (ship) {
						// Squadron launches are grouped only for a ship inside a squadron while
						// the squadron counts as grouped.
						GameManager.singleton.squadOrdnanceGroup = !ship.GetComponent<ShipProfile> ().notInSquadron && GameManager.singleton.squadronIsGrouped;

						// Torpedoes & Ordnances
						GameObject closestShip = getClosestEnemyShip (ship);
						GameObject closestOrdnances = getClosestOrdnances (ship);
						GameObject closestTorpedoes = getClosestTorpedoesDangerous (ship, DangerousTorpedoes);

						float ordnancesDist = closestOrdnances ? Vector3.Distance (closestOrdnances.transform.position, ship.transform.position) : float.MaxValue;
						float shipDist = closestShip ? Vector3.Distance (closestShip.transform.position, ship.transform.position) : float.MaxValue;
						float torpedoesDist = closestTorpedoes ? Vector3.Distance (closestTorpedoes.transform.position, ship.transform.position) : float.MaxValue;

						// Launch range is measured to the nearer of enemy ordnance and enemy ship.
						// Torpedo distance does not count here.
						float dist = Mathf.Min (ordnancesDist, shipDist);

						GameManager.singleton.squadOrdnanceGroup = !ship.GetComponent<ShipProfile>().notInSquadron && GameManager.singleton.squadronIsGrouped;

						// Ordnance launches need three things: room under the player's ordnance
						// limit, no reload needed, and something within ORDNANCE_RANGE_OF_ACTION.
						if (GameManager.singleton.currentPlayer.ordnanceCount () < GameManager.singleton.currentPlayer.ordnanceLimit () 
							&& !shipNeedsReloading (ship, ShipWeapon.weaponType.ordnance)
							&& dist < I_ArtificialIntelligence.ORDNANCE_RANGE_OF_ACTION) {
							// The distance test runs first, so closestTorpedoes is dereferenced
							// only when it exists. A missing one gives float.MaxValue, which is
							// never less than shipDist.
							if (torpedoesDist < shipDist
								&& !closestTorpedoes.GetComponent<OrdnanceWave> ().beingTargeted 
								&& closestTorpedoes.GetComponent<OrdnanceWave> ().torpedoeWave
								&& sendOrdnanceWave (ship, 1, 0)) {

								// The wave just launched is read as the last entry of
								// ordnanceWaves. The count check avoids indexing an empty list.
								if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().target = closestTorpedoes;
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().creator = ship;
								}

								yield return new WaitForSeconds (1.0f);
							}

							// closestShip can be null here when only ordnance is in range, so
							// assault boats are launched only when an enemy ship was found.
							if (closestShip && (closestShip.GetComponent<ShipProfile> ().ShipCategory == ShipProfile.shipCategory.battleship 
								|| closestShip.GetComponent<ShipProfile> ().ShipCategory == ShipProfile.shipCategory.cruiser)) {
								if (sendOrdnanceWave (ship, 0, 8)) {
									if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
										GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().target = closestShip;
										GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().creator = ship;
									}

									yield return new WaitForSeconds (1.0f);
								}
							} else if (closestShip && sendOrdnanceWave (ship, 0, 2)) {
								if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().target = closestShip;
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().creator = ship;
								}

								yield return new WaitForSeconds (1.0f);
							}

							// This launch is tried after the category-based one above, whatever
							// that one did. Whether a wave actually leaves is up to
							// sendOrdnanceWave.
							if (closestShip && sendOrdnanceWave (ship, 0, 8)) {
								if (GameManager.singleton.currentPlayer.ordnanceWaves.Count > 0) {
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().target = closestShip;
									GameManager.singleton.currentPlayer.ordnanceWaves [GameManager.singleton.currentPlayer.ordnanceWaves.Count - 1].GetComponent<OrdnanceWave> ().creator = ship;
								}

								yield return new WaitForSeconds (1.0f);
							}
						}

						// Torpedoes
						if (closestShip &&
						    !synapticChecks.willEncounterCelestial (ship) &&
						    !synapticChecks.willEncounterCelestial (ship.transform.position, closestShip.transform.position - ship.transform.position, ship.GetComponent<ShipProfile> ().baseSize, ship.GetComponent<ShipProfile> ().Speed)) {
							// sec caps torpedo attempts at two per ship per phase, even if no
							// reload becomes necessary.
							int sec = 0;

							while (!shipNeedsReloading (ship, ShipWeapon.weaponType.torpedoe) && sec < 2) {
								sec++;
								// A lone ship, or a ship in a grouped squadron, fires by itself.
								// Otherwise every squadron member fires, but only when no member's
								// CurrentState reports willTouchAnAlly.
								if (ship.GetComponent<ShipProfile> ().squadron == null || (ship.GetComponent<ShipProfile> ().squadron && GameManager.singleton.squadOrdnanceGroup)) {
									if (sendTorpedoesWave (ship, 0)) {
										// ordnancesDist < shipDist implies closestOrdnances
										// exists, since a missing one is float.MaxValue. The mark
										// is cleared again at the start of PhaseOrdnances.
										if (ordnancesDist < shipDist) {
											closestOrdnances.GetComponent<OrdnanceWave> ().beingTargeted = true;
										}

										yield return new WaitForSeconds (1.0f);
									}
								} else {
									bool shootApprovedBySuperiors = true;

									if (ship.GetComponent<ShipProfile> ().squadron) {
										ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships.ForEach (obj => {
											if (obj.GetComponent<CurrentState> ().willTouchAnAlly) {
												shootApprovedBySuperiors = false;
											}
										});
									}

									if (shootApprovedBySuperiors) {
										ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships.ForEach (obj => {
											if (sendTorpedoesWave (obj, 0)) {
											}
										});
									}
								}
							}
						}

						// The ship's shooting is closed, then it is unselected so the next pass
						// selects another.
						GameManager.singleton.finishShooting ();

						GameManager.singleton.AI_UnselectShip ();
					}
			}
		}
	}

	/// <summary>
	/// Movement phase in three stages. First it builds CustomArmies around hive ships. Then a
	/// morale pass decides, per ship or squadron, whether instinct is bypassed. Finally it loops
	/// over selected units, running StepCustomOrder or StepInstinctive, or drifting hulks, and
	/// validating each move.
	/// </summary>
	public IEnumerator PhaseMovement()
	{
		while(IAIPaused) {
			yield return waitZeroOne;
		}

		while (chgtPhase.singleton.gameObject.activeSelf) {
			yield return waitZeroOne;
		}

		// Hive Ships
		List<GameObject> availableHiveShips = new List<GameObject>();

		// Every live ship's danger flag is reset, and the hive-class ships are collected as army
		// chiefs and rally points.
		foreach (GameObject s in ships) {
			if (s) {
				s.GetComponent<ShipProfile> ().willEncounterDanger = false;

				if (s.GetComponent<ShipProfile> ().ShipClass == ShipProfile.shipClass.HIVESHIP) {
					availableHiveShips.Add (s);
				}
			}
		}

		// Armies are rebuilt from scratch every movement phase.
		CustomArmies.Clear ();

		// Non-Hive Ships
		List<GameObject> availableShips = new List<GameObject> ();

		// Non-hive units become army members. Every unit is reopened for orders, and the morale
		// pass below closes squadron members once their squadron is settled.
		foreach (GameObject s in GameManager.singleton.currentPlayer.units) {
			if (s.GetComponent<ShipProfile> ().ShipClass != ShipProfile.shipClass.HIVESHIP) {
				availableShips.Add (s);
			}

			s.GetComponent<CurrentState>().canReceiveOrder = true;
		}

		availableHiveShips.Reverse ();

		int totalEnemyValue = getFleetValue (Player.units);
		int totalFleetValue = getFleetValue (availableShips);

		// Only one army per enemy group is created. Surplus hives join the pool as members. For
		// example, 3 hives and 2 groups: hive index 2 joins availableShips, and hives 0 and 1 lead
		// armies. Hive index 2 still stays in availableHiveShips for rallying.
		if (GroupedEnemyShips.Count < availableHiveShips.Count) {
			for (int k = GroupedEnemyShips.Count; k < availableHiveShips.Count; k++) {
				availableShips.Add (availableHiveShips [k]);
			}

			availableShips.Reverse ();
			createArmies (GroupedEnemyShips.Count, availableHiveShips, availableShips, totalFleetValue, totalEnemyValue);
		} else {
			availableShips.Reverse ();
			createArmies (availableHiveShips.Count, availableHiveShips, availableShips, totalFleetValue, totalEnemyValue);
		}

		// Ships left over from createArmies join the lowest army. If getLowestArmy finds none, the
		// ship leads a new army. Its objective is a destruction target in the first enemy group,
		// else the closest movement zone, else the first ship of the first group, else the origin.
		if (availableShips.Count > 0) {
			foreach (GameObject ship in availableShips) {
				CustomArmy army = getLowestArmy ();

				if (army == null) {
					army = new CustomArmy ();
					army.chief = ship;

					Vector3 position;

					if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips [0] != null && isDestroyObjective () && GroupedEnemyShips [0].Contains (getObjectiveGameObject (missionObjective.objectiveType.destruction, army.chief))) {
						position = getObjectiveGameObject (missionObjective.objectiveType.destruction, army.chief).transform.position;
					} else if (isMovementObjective () && getMovementObjectiveGameObject (ship)) {
						position = getClosestZone (getMovementObjectiveGameObject (ship).objectiveZones, ship).transform.position;
					} else if (GroupedEnemyShips.Count > 0 && GroupedEnemyShips [0] != null && GroupedEnemyShips [0] [0] != null) {
						position = GroupedEnemyShips [0] [0].transform.position;
					} else {
						position = Vector3.zero;
					}

					army.objective = position;

					CustomArmies.Add (army);
				}

				// Army value counts HullPoints, the same measure createArmies uses.
				army.value += ship.GetComponent<ShipProfile> ().HullPoints;
				army.ships.Add (ship);
			}
		}

		foreach (GameObject s in ships) {
			if (s && !s.GetComponent<ShipProfile>().isHulk && s.GetComponent<CurrentState>().canReceiveOrder) {
				Collider[] cols = Physics.OverlapSphere (s.transform.position, 45.0f); // Basic Range
				List<GameObject> availableHivesForRally = new List<GameObject>();

				// Marks the squadron so StepInstinctive or StepCustomOrder lets its next acting
				// ship choose the order.
				if (s.GetComponent<ShipProfile> ().squadron) {
					s.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().firstInSquad = true;
				}

				foreach (Collider col in cols) {
					if (col.gameObject.CompareTag ("ship") && col.gameObject.GetComponent<ShipProfile> ().owner == s.GetComponent<ShipProfile> ().owner) {
						if (col.gameObject.GetComponent<ShipProfile> ().ShipClass == ShipProfile.shipClass.HIVESHIP) {
							// OverlapSphere returns any collider touching the sphere, so the
							// centre distance is checked again. 45 squared is 2025.
							if ((col.gameObject.transform.position - s.transform.position).sqrMagnitude <= (45f * 45f)) {
								if (availableHiveShips.Contains (col.gameObject) && !availableHivesForRally.Contains (col.gameObject)) {
									availableHivesForRally.Add (col.gameObject);
								}
							}
						}
					}
				}

				s.GetComponent<CurrentState>().instinctiveBehaviourBypassed = false;

				string customOrder = getCustomOrder (s);
				string instinctiveOrder = GameManager.singleton.getInstinctiveBehavior (s);

				bool willCarryOut = false;

				// When both orders agree and the order is not all ahead, no morale test is made.
				// The flag stays false, and StepInstinctive yields the same order anyway.
				if (customOrder == instinctiveOrder && customOrder != ScriptLocalization.UI.instinctAllAhead) {
					willCarryOut = true;
				}

				if (!willCarryOut) {
					// Hives in range are tried in list order. A failed hive is dropped from both
					// lists, so later ships in this pass never test it again. The loop stops on
					// the first pass or when no hive is left.
					if (!vanguard) {
						while (availableHivesForRally.Count > 0 && !s.GetComponent<CurrentState>().instinctiveBehaviourBypassed) {
							GameObject nclosestHive = availableHivesForRally.Count > 0 ? availableHivesForRally [0] : null;
							nclosestHive = availableHivesForRally [0];

							if (GameManager.singleton.moraleCheck (nclosestHive, 2, false)) {
								s.GetComponent<CurrentState>().instinctiveBehaviourBypassed = true;

								// A pass is shared by the whole squadron. Members are bypassed and
								// closed to orders, so the outer loop skips them.
								if (s.GetComponent<ShipProfile>().squadron) {
									foreach (GameObject squadronShip in s.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships) {
										squadronShip.GetComponent<CurrentState>().instinctiveBehaviourBypassed = true;
										squadronShip.GetComponent<CurrentState>().canReceiveOrder = false;
									}
								}
							} else {
								availableHiveShips.Remove (nclosestHive);
								availableHivesForRally.Remove (nclosestHive);
							}
						}

						// A squadron that failed with every hive stays instinctive, and its
						// members are closed to further tests.
						if (s.GetComponent<ShipProfile> ().squadron && !s.GetComponent<CurrentState>().instinctiveBehaviourBypassed) {
							foreach (GameObject squadronShip in s.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships) {
								squadronShip.GetComponent<CurrentState> ().instinctiveBehaviourBypassed = false;
								squadronShip.GetComponent<CurrentState> ().canReceiveOrder = false;
							}
						}
					} else {
						// Vanguard mode tests the ship's own morale. A lone ship that fails needs
						// no change, since its flag is already false.
						if (GameManager.singleton.moraleCheck (s, 2, false)) {
							s.GetComponent<CurrentState> ().instinctiveBehaviourBypassed = true;

							if (s.GetComponent<ShipProfile> ().squadron) {
								foreach (GameObject squadronShip in s.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships) {
									squadronShip.GetComponent<CurrentState> ().instinctiveBehaviourBypassed = true;
									squadronShip.GetComponent<CurrentState> ().canReceiveOrder = false;
								}
							}
						} else if (s.GetComponent<ShipProfile> ().squadron) {
							s.GetComponent<CurrentState> ().instinctiveBehaviourBypassed = false;

							foreach (GameObject squadronShip in s.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships) {
								squadronShip.GetComponent<CurrentState> ().instinctiveBehaviourBypassed = false;
								squadronShip.GetComponent<CurrentState> ().canReceiveOrder = false;
							}
						}
					}
				}
			}
		}

		// Main loop: one selected unit per pass, until the phase or player changes or no ship is
		// left to play.
		while (GameManager.singleton.turnPhase == 0 && GameManager.singleton.currentPlayer == AI && hasShipToPlay()) {
			while (IAIPaused) {
				yield return waitZeroOne;
			}

			if (GameManager.singleton.currentUnit == null) {
				GameManager.singleton.selectNextShip ();

				yield return waitZeroOne;
			}

			if (moveRoutine != null) {
				StopCoroutine (moveRoutine);
			}

			moveRoutine = null;
			
			// Hulks drift through AI_moveHulk. The loop waits for movementOver or for deselection.
			if (GameManager.singleton.currentUnit && GameManager.singleton.currentUnit.GetComponent<ShipProfile> ().isHulk) {
				GameManager.singleton.movementOver = false;
				GameManager.singleton.AI_moveHulk (GameManager.singleton.currentUnit);

				while (!GameManager.singleton.movementOver && GameManager.singleton.currentUnit != null) {
					yield return null;
				}
			} else if (GameManager.singleton.currentUnit) {
				// The step coroutines are started by name so StopCoroutine can end them by name.
				// The wait lasts until FinishedMoving is set by other code or the unit is
				// deselected.
				if (GameManager.singleton.currentUnit.GetComponent<CurrentState>().instinctiveBehaviourBypassed) {
					StartCoroutine ("StepCustomOrder", GameManager.singleton.currentUnit);

					FinishedMoving = false;

					while (!FinishedMoving && GameManager.singleton.currentUnit != null) {
						if (GameManager.singleton.currentUnit == null) {
							FinishedMoving = true;
						}

						yield return waitZeroOne;
					}

					StopCoroutine ("StepCustomOrder");
				} else {
					StartCoroutine ("StepInstinctive", GameManager.singleton.currentUnit);

					FinishedMoving = false;

					while (!FinishedMoving && GameManager.singleton.currentUnit != null) {
						if (GameManager.singleton.currentUnit == null) {
							FinishedMoving = true;
						}
						yield return waitZeroOne;
					}

					StopCoroutine ("StepInstinctive");
				}
			}

			moveRoutine = null;

			// Commits the move for whatever unit is still selected.
			GameManager.singleton.validateMovement (true);

			// When the current unit's squadron has started moving, the next ship is selected
			// directly. Otherwise the unit is unselected.
			if (GameManager.singleton.currentUnit != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile> ().squadron != null && GameManager.singleton.currentUnit.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().movementStarted) {
				GameManager.singleton.selectNextShip ();
			} else {
				GameManager.singleton.AI_UnselectShip ();
			}

			yield return waitZeroOne;
		}

		yield return waitZeroOne;
	}

	/// <summary>
	/// Picks a weapon for the ship. Candidate arcs follow the bearing to the closest objective
	/// ship; with no such ship, the origin is used. The first ordnance weapon with Force above 0
	/// wins at once. Other ordnance and torpedo weapons are dropped. For ships with
	/// specialCloseAttack, everything but claws and tentacles is dropped too. An empty result falls
	/// back to all arcs unfiltered, sorted by WeaponComparer. Errors return null.
	/// </summary>
	public GameObject GetBestBestWeaponChoice(GameObject ship)
	{
		if (ship == null) {
			return null;
		}

		try {
			List<GameObject> weapons = new List<GameObject> ();
			
			Vector3 targetPosition = getClosestObjectiveShip (ship) ? getClosestObjectiveShip (ship).transform.position : Vector3.zero;
			
			Vector3 n_diff = targetPosition - ship.transform.position;
			float n_rotation = Vector3.Angle (ship.transform.forward, n_diff);
			
			Vector3 n_cross = Vector3.Cross (ship.transform.forward, n_diff);
			
			if (n_cross.y < 0f) {
				n_rotation = -n_rotation;
			}
			
			ShipProfile shipProfile = ship.GetComponent<ShipProfile> ();
			
			// Negative bearings are to port and positive ones to starboard. Exactly ±45 counts as
			// front, and ±135 as a side. A bearing of 100 gives starboard plus dorsal; beyond 135
			// all four arcs are used.
			if (n_rotation >= -45.0f && n_rotation <= 45.0f) {
				weapons.AddRange (shipProfile.frontWeapons);
				
				weapons.AddRange (shipProfile.dorsalWeapons);
			} else if (n_rotation >= -135.0f && n_rotation <= -45.0f) {
				weapons.AddRange (shipProfile.portsideWeapons);
				
				weapons.AddRange (shipProfile.dorsalWeapons);
			} else if (n_rotation >= 45.0f && n_rotation <= 135.0f) {
				weapons.AddRange (shipProfile.starboardWeapons);
				
				weapons.AddRange (shipProfile.dorsalWeapons);
			} else {
				weapons.AddRange (shipProfile.frontWeapons);
				weapons.AddRange (shipProfile.starboardWeapons);
				
				weapons.AddRange (shipProfile.dorsalWeapons);
				
				weapons.AddRange (shipProfile.portsideWeapons);
			}
			
			for (int i = 0; i < weapons.Count; i++) {
				if (weapons [i].GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance
					&& weapons [i].GetComponent<ShipWeapon> ().Force > 0) {
					return weapons [i];
				} else if (weapons [i].GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe
					|| weapons [i].GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance) {
					weapons.Remove (weapons [i]);
					
					// After a removal, i = -1 makes the next iteration restart the scan at index
					// 0, so no element is skipped by the shift.
					i = -1;
				} else if (ship.GetComponent<ShipProfile> ().specialCloseAttack ()) {
					if (weapons[i].GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.claws
						&& weapons[i].GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.tentacle) {
						weapons.Remove (weapons [i]);
						
						i = -1;
					}
				}
			}
			
			if (weapons.Count <= 0) {
				weapons.AddRange (shipProfile.frontWeapons);
				weapons.AddRange (shipProfile.starboardWeapons);
				
				weapons.AddRange (shipProfile.dorsalWeapons);
				
				weapons.AddRange (shipProfile.portsideWeapons);
			}
			// The first element after WeaponComparer's ordering is returned.
			weapons.Sort (new WeaponComparer ());
			
			if (weapons.Count <= 0) {
				return null;
			}

			return weapons [0];
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);

			return null;
		}
	}

	/// <summary>
	/// True unless any weapon in the four arcs is a battery, bombardment, lance or nova. A ship
	/// with no weapons also returns true, and null returns false.
	/// </summary>
	bool hasOnlyCQCWeapons(GameObject ship) {
		if (ship == null) {
			return false;
		}

		List<GameObject> weapons = new List<GameObject> ();

		weapons.AddRange(ship.GetComponent<ShipProfile>().dorsalWeapons);
		weapons.AddRange(ship.GetComponent<ShipProfile>().frontWeapons);
		weapons.AddRange(ship.GetComponent<ShipProfile>().starboardWeapons);
		weapons.AddRange(ship.GetComponent<ShipProfile>().portsideWeapons);

		foreach (GameObject w in weapons) {
			ShipWeapon sw = w.GetComponent<ShipWeapon> ();

			if (sw.type == ShipWeapon.weaponType.battery
				|| sw.type == ShipWeapon.weaponType.bombardment
				|| sw.type == ShipWeapon.weaponType.lance
				|| sw.type == ShipWeapon.weaponType.nova) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Chooses a custom order as a chain of early returns. The chain runs through off-table retros,
	/// retros for a target behind a ship that cannot turn, reload for ordnance, lock-on, all ahead,
	/// then staying put, a new heading or reload. "No Order" is the default, including after any
	/// exception.
	/// </summary>
	protected override string getCustomOrderSubroutine(GameObject ship) {
		// A braced ship gets no custom order.
		if (ship.GetComponent<ShipProfile> ().currentOrder == GameManager.orders.braceForImpact) {
			return "No Order";
		}

		if (ship == null) {
			return "No Order";
		}

		try {
			GameObject weapon = GetBestBestWeaponChoice(ship);

			if (weapon == null) {
				return "No Order";
			}

			// Claws, tentacles, ordnance and torpedoes need the ship to close within its Speed.
			// Other weapons use their own range.
			float requiredRange;
			
			if (weapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.claws
			    || weapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance
			    || weapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.tentacle
				|| weapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe) {
				requiredRange = ship.GetComponent<ShipProfile> ().Speed;
			} else {
				requiredRange = weapon.GetComponent<ShipWeapon> ().range;
			}

			GameObject closestShip = getClosestObjectiveShip (ship);

			if (closestShip == null) {
				return "No Order";
			}

			// The closest ship is the default target. A movement zone, destruction target or
			// mastering object overrides it, checked in that order.
			Vector3 targetPosition = 
				closestShip.transform.position;

			if (isMovementObjective () && getMovementObjectiveGameObject (ship)) {
				targetPosition = getClosestZone (getMovementObjectiveGameObject (ship).objectiveZones, ship).transform.position;
			} else if (isDestroyObjective () && getDestroyObjectiveGameObject (ship) && getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship)) {
				targetPosition = getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship).transform.position;
			} else if (isMasterObjective () && getMasterObjectiveGameObject () && getClosestMasteringObj (ship)) {
				targetPosition = getClosestMasteringObj (ship).transform.position;
			}

			Vector2 angleReachable = getAngleReachable (weapon); // Angle Reachable in two-way

			float distToTravel = Vector3.Distance (ship.transform.position, targetPosition);

			Vector3 diff = targetPosition - ship.transform.position;
			float rotation = Vector3.Angle (ship.transform.forward, diff);

			Vector3 cross = Vector3.Cross (ship.transform.forward, diff);

			if (cross.y < 0f) {
				rotation = -rotation;
			}

			// Two probe points straight ahead: one after the mandatory move, one after a
			// full-speed move.
			Vector3 immediateFront = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile> ().MandatorySpeed;
			float immediateDistToTravel = Vector3.Distance (immediateFront, targetPosition);

			Vector3 distanceFront = ship.transform.position + ship.transform.forward.normalized * ship.GetComponent<ShipProfile> ().Speed;
			float distanceDistToTravel = Vector3.Distance (distanceFront, targetPosition);

			// A 1 by 1 rectangle at the mandatory-move point is tested against TableLimits. A
			// non-escort that would leave the table gets retros; escorts are exempt.
			Rect shipRect = new Rect (immediateFront.x, immediateFront.z, 1f, 1f);
			bool inTable = TableLimits.Overlaps (shipRect);

			if (!inTable && ship.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter) {
				return ScriptLocalization.UI.instinctRetros;
			}

			if (rotation <= -90.0f || rotation >= 90.0f) {
				// Threshold is 5 while Speed minus the blast markers in contact stays above 0,
				// else 0. With Speed 15 and 2 markers, ToTurn 10 exceeds 5, so a cannotTurn ship
				// gets retros.
				if (ship.GetComponent<ShipProfile> ().ToTurn > (ship.GetComponent<ShipProfile> ().Speed - GameManager.singleton.countBlastMarkersInContact(ship) > 0.0f ? 5 : 0) && ship.GetComponent<ShipProfile>().cannotTurn)
				{
					return ScriptLocalization.UI.instinctRetros;
				}
			}
			
			if (weapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance 
				&& ship.GetComponent<ShipProfile> ().hasToReload) {
				return ScriptLocalization.UI.instinctReload;
			}

			// Applies only to ships with a ranged weapon class. The bearing must lie inside the
			// weapon's reachable arc, and the target must come into range after either the
			// mandatory or the full move.
			if (!hasOnlyCQCWeapons (ship) && rotation >= angleReachable.x && rotation <= angleReachable.y) {// Stable Lock-on
				if (immediateDistToTravel <= requiredRange || distanceDistToTravel <= requiredRange) {
					return ScriptLocalization.UI.instinctLockOn;
				}
			}

			if (rotation >= -45f && rotation <= 45f) { // Still All ahead
				// With Speed 20 and range 30, all ahead is chosen beyond 58 units. A ship with
				// close-combat weapons only needs beyond 28.
				if (distToTravel > (hasOnlyCQCWeapons (ship) ? ship.GetComponent<ShipProfile> ().Speed + 8f : ship.GetComponent<ShipProfile> ().Speed + requiredRange + 8f))
				{
					return ScriptLocalization.UI.instinctAllAhead;
				}
			}

			// Already facing the target within the arc and within 24 units after a full move: no
			// turn is ordered.
			if (rotation >= angleReachable.x && rotation <= angleReachable.y && distanceDistToTravel < 24f) {
					if (ship.GetComponent<ShipProfile>().hasToReload) {
						return ScriptLocalization.UI.instinctReload;
					}

					return "No Order";
			} // We're turning unnecessarily. Let's shoot where we stand.

			// If the inherited check says a turn in place brings the weapon to bear, no movement
			// order is given.
			if (canShootEnemyAfterRotating(ship, targetPosition, weapon)) {
				if (ship.GetComponent<ShipProfile>().hasToReload) {
					return ScriptLocalization.UI.instinctReload;
				}

				return "No Order";
			}
			
			// A turn beyond both MaxRotation and 170 degrees. A non-hive ship whose Speed is at
			// least twice ToTurn takes a new heading. A hive ship only reloads if it must.
			if (Mathf.Abs (rotation) > ship.GetComponent<ShipProfile> ().MaxRotation
				&& Mathf.Abs (rotation) > 170.0f) {
				if (ship.GetComponent<ShipProfile> ().ShipClass != ShipProfile.shipClass.HIVESHIP && ship.GetComponent<ShipProfile> ().Speed >= (ship.GetComponent<ShipProfile> ().ToTurn * 2f)) {
					return ScriptLocalization.UI.instinctNewHeading;
				}
				
				if (ship.GetComponent<ShipProfile> ().ShipClass == ShipProfile.shipClass.HIVESHIP && ship.GetComponent<ShipProfile> ().hasToReload) {
					return ScriptLocalization.UI.instinctReload;
				}

				return "No Order";
			}

			if (ship.GetComponent<ShipProfile> ().hasToReload) {
				return ScriptLocalization.UI.instinctReload;
			}
			
			return "No Order";
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
		
		return "No Order";
	}

	/// <summary>
	/// Builds loopStop armies, each led by hive i. Each army takes the closest enemy group, which
	/// is removed so the next hive picks another. Its share of fleet value matches that group's
	/// share of enemy value. Members are drawn from the pool by getLowestShip near the chief until
	/// the share is spent; the last ship added may overshoot. Errors are logged and stop further
	/// armies.
	/// </summary>
	private void createArmies(int loopStop, List<GameObject> availableHiveShips, List<GameObject> availableShips, int totalFleetValue, int totalEnemyValue) {
		try {
			for (int i = 0; i < loopStop; i++) {
				CustomArmy army = new CustomArmy ();

				army.chief = availableHiveShips [i];
				army.ships.Add (availableHiveShips [i]);
				army.value += availableHiveShips [i].GetComponent<ShipProfile> ().HullPoints;

				List<GameObject> groupedEnemies = getClosestGroupedEnemies (army.chief);

				GroupedEnemyShips.Remove (groupedEnemies);

				// Max(1) avoids dividing by zero when the enemy fleet has no value.
				totalEnemyValue = Mathf.Max (1, totalEnemyValue);

				int fleetValue = getFleetValue (groupedEnemies);
				// The percentage is an integer quotient. A group worth 300 of 900 gives 33, and
				// with a fleet of 600 the army gets a share of 198.
				float ratio = fleetValue * 100 / totalEnemyValue;
				int value = (int)(totalFleetValue * ratio / 100.0f);

				while (value > 0 && availableShips.Count > 0) {
					GameObject lowestShip = getLowestShip (availableShips, army.chief.transform.position);

					value -= lowestShip.GetComponent<ShipProfile> ().HullPoints;
					availableShips.Remove (lowestShip);

					army.ships.Add (lowestShip);
					army.value += lowestShip.GetComponent<ShipProfile> ().HullPoints;
				}

				GameObject target;

				// The army heads for the group's first ship and takes its facing.
				if (groupedEnemies.Count > 0) {
					target = groupedEnemies [0];
					army.objective = target.transform.position;
					army.forward = target.transform.forward;
				} else {
					target = null;
					army.objective = new Vector3 (0.0f, 0.0f, 0.0f);
					army.forward = transform.forward; // Let's rally the whole fleet around
				}

				CustomArmies.Add (army);
			}
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
	}

	protected override void ShootShip()
	{
		// Started by name so PhaseShooting can poll FinishedShooting while it runs.
		StartCoroutine ("ShootShipCoroutine");
	}

	/// <summary>
	/// Fires at the selected unit's targets until none remain. After each shootSubPhase it waits
	/// for selectedWeapon to clear. It then reselects the captured unit so availableTargets is
	/// recomputed. The one-second pauses space the shots.
	/// </summary>
	private IEnumerator ShootShipCoroutine()
	{
		FinishedShooting = false;

		GameObject unit = GameManager.singleton.currentUnit;
		List<GameObject> targets = GameManager.singleton.availableTargets;
		int count = targets.Count;

		if (count > 0) {
			yield return new WaitForSeconds(1.0f);
		}

		while (count > 0) {
			while (IAIPaused) {
				yield return new WaitForEndOfFrame();
			}

			shootSubPhase (targets);

			while (GameManager.singleton.selectedWeapon) {
				yield return new WaitForSeconds(0.1f);
			}

			GameManager.singleton.AI_SelectShip (unit);
			targets = GameManager.singleton.availableTargets;
			count = targets.Count;

			yield return new WaitForSeconds(1.0f);
		}

		FinishedShooting = true;

		yield break;
	}

	public override void CustomUpdate()
	{
		// Ends any phase, step or shooting coroutine still running on this component before the
		// new phase starts.
		StopAllCoroutines();

		try {
			AI = GameManager.singleton.originalP2;
			Player = GameManager.singleton.originalP1;

			// Past the turn limit, with a limit set, no phase is started.
			if (GameManager.singleton.maxTurns > 0 && GameManager.singleton.turn > GameManager.singleton.maxTurns) {
				return;
			}

			switch (GameManager.singleton.turnPhase) {
			case 0:
				if (AI.units.Count > 0) {
					// The groupings are refreshed before CreateShipList and PhaseMovement, since
					// PhaseMovement sizes its armies from GroupedEnemyShips.
					SetGroupedEnemyShips (60);
					SetGroupedShips(60);
					CreateShipList ();
					turnRoutine = StartCoroutine ("PhaseMovement");
				}

				break;

			case 1:
				if (AI.units.Count > 0) {
					turnRoutine = StartCoroutine ("PhaseShooting");
				}

				break;

			case 2:
				// The ordnance phase starts only when the AI has waves in play. Phases 3 and 5
				// start nothing.
				if(AI.ordnanceWaves.Count > 0) {
					turnRoutine = StartCoroutine("PhaseOrdnances");
				}

				break;

			case 3:
				break;

			case 4:
				if (AI.units.Count > 0) {
					turnRoutine = StartCoroutine ("PhaseTeleport");
				}

				break;

			case 5:
				break;
			}
		} catch (System.Exception e) {
			// Only the message is logged here, without the stack trace.
			Debug.LogError("Error : " + e.Message);
		}
	}
	
	/// <summary>
	/// Battleship movement from CurrentOrder. Unlike the cruiser and escort versions, the bearing
	/// is measured to the target before the claw or side offsets, which only feed
	/// immediateDistToTravel. Non-turning orders also use full Speed.
	/// </summary>
	protected override void ComputeMovementsBattleship() {
		try {
			GameObject ship = GameManager.singleton.currentUnit;

			GameObject closestShip = getClosestObjectiveShip(GameManager.singleton.currentUnit);

			if (closestShip == null) {
				// With no objective ship, a new empty object at the origin stands in as the target
				// for the position and axis reads below.
				closestShip = new GameObject ();
				closestShip.transform.position = Vector3.zero;
			}

			Vector3 targetPosition = closestShip.transform.position;

			if (isMovementObjective () && getMovementObjectiveGameObject (ship)) {
				targetPosition = getClosestZone (getMovementObjectiveGameObject (ship).objectiveZones, ship).transform.position;
			} else if (isDestroyObjective () && getDestroyObjectiveGameObject (ship) && getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship)) {
				targetPosition = getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship).transform.position;
			} else if (isMasterObjective () && getMasterObjectiveGameObject () && getClosestMasteringObj (ship)) {
				targetPosition = getClosestMasteringObj (ship).transform.position;
			}

			if (instinct && CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				targetPosition = closestShip.transform.position;
			}

			Vector3 diff = targetPosition - ship.transform.position;
			float rotation = Vector3.Angle(ship.transform.forward, diff);
			
			Vector3 cross = Vector3.Cross(ship.transform.forward, diff);
			
			if (cross.y < 0f) {
				rotation = -rotation;
			}
			
			GameObject weapon = GetBestBestWeaponChoice(ship);
			float distToTravel = Vector3.Distance(ship.transform.position, targetPosition);

			bool bypassSideOffset = false;

			// Out of reach with claws or tentacles, the aim point moves 15 units along the
			// target's forward axis.
			if (distToTravel > ship.GetComponent<ShipProfile>().Speed && weapon) {
				if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws
				    || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle) {			
					targetPosition = targetPosition + closestShip.transform.forward.normalized * 15.0f;

					bypassSideOffset = true;
				}
			}
			

			// A ship with no front weapons but broadside weapons aims half the weapon's range to
			// the side of the target. Side 1 offsets along the target's negative right axis and
			// side 2 along its right axis; range 30 shifts 15 units.
			if (!bypassSideOffset && !HasWeaponsInList (ship.GetComponent<ShipProfile> ().frontWeapons)) {
				if(HasWeaponsInList (ship.GetComponent<ShipProfile> ().starboardWeapons) || HasWeaponsInList (ship.GetComponent<ShipProfile> ().portsideWeapons)) {
					if (weapon.GetComponent<ShipWeapon> ().side == 1) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * -1f * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					} else if (weapon.GetComponent<ShipWeapon> ().side == 2) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					}
				}
			}

			Vector3 immediateFront = ship.transform.position + ship.transform.forward * ship.GetComponent<ShipProfile>().MandatorySpeed;
			float immediateDistToTravel = Vector3.Distance(immediateFront, targetPosition);

			Vector2 angleReachable = getAngleReachable (weapon);

			float velocity = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
			float rotationImpulse = 0.0f;
			float thrustImpulse = 0.0f;
			float dirImpulse = 0.0f;

			ShipProfile shipProfile = ship.GetComponent<ShipProfile> ();

			// Retros stop the ship and rotate by the full, unsigned MaxRotation.
			if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
				velocity = shipProfile.Speed;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
				velocity = 0.0f;

				rotationImpulse = shipProfile.MaxRotation;
				Debug.Log("Battleship");
			} else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				// Lock-on keeps to the mandatory move when the target is within range after it;
				// otherwise the ship moves at full speed.
				if (immediateDistToTravel < weapon.GetComponent<ShipWeapon>().range) {
					velocity = shipProfile.MandatorySpeed;
				} else {
					velocity = shipProfile.Speed;
				}
			} else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == ScriptLocalization.UI.instinctWander || CurrentOrder == ScriptLocalization.UI.instinctBoard) {
				// Move ToTurn, turn, then thrust the rest. Speed 20, ToTurn 5 and bearing 60 with
				// MaxRotation 45 give velocity 5, rotation 45 and thrust 15. A bearing of 30
				// inside the arc turns exactly 30.
				float distanceTravelled = shipProfile.Speed;

				velocity = shipProfile.ToTurn;

				distanceTravelled -= velocity;

				if (rotation >= angleReachable.x && rotation <= angleReachable.y) {
					if (Mathf.Abs (rotation) < shipProfile.MaxRotation) {
						rotationImpulse = rotation;
					} else {
						rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
					}
				} else {
					rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				}

				thrustImpulse = distanceTravelled;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
				// A new heading moves ToTurn and turns the full MaxRotation toward the target,
				// with no thrust afterwards.
				velocity = shipProfile.ToTurn;

				rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
			}

			// The inherited mover executes the four values together.
			MoveRotateShip (velocity, rotationImpulse, thrustImpulse, dirImpulse);
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
	}

	/// <summary>
	/// Cruiser movement. It differs from the battleship in three ways. The bearing is measured
	/// after the claw and side offsets. Lock-on and turning moves cover only the distance left
	/// after weapon range. A new heading adds a second turn.
	/// </summary>
	protected override void ComputeMovementsCruiser() {
		try {
			GameObject ship = GameManager.singleton.currentUnit;
			GameObject weapon = GetBestBestWeaponChoice (ship);

			GameObject closestShip = getClosestObjectiveShip(ship);

			if (closestShip == null) {
				closestShip = new GameObject ();
				closestShip.transform.position = Vector3.zero;
			}

			Vector3 targetPosition = closestShip.transform.position;
			
			if (isMovementObjective () && getMovementObjectiveGameObject (ship)) {
				targetPosition = getClosestZone (getMovementObjectiveGameObject (ship).objectiveZones, ship).transform.position;
			} else if (isDestroyObjective () && getDestroyObjectiveGameObject (ship) && getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship)) {
				targetPosition = getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship).transform.position;
			} else if (isMasterObjective () && getMasterObjectiveGameObject () && getClosestMasteringObj (ship)) {
				targetPosition = getClosestMasteringObj (ship).transform.position;
			}
			
			if (instinct && CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				targetPosition = closestShip.transform.position;
			}
			
			float distToTravel = Vector3.Distance(ship.transform.position, targetPosition);
			// The offsets change only the bearing; range distance uses the unshifted point.
			Vector3 targetPositionUnchanged = targetPosition;

			bool bypassSideOffset = false;

			if (distToTravel > ship.GetComponent<ShipProfile>().Speed) {
				if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws
				    || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle) {			
					targetPosition = targetPosition + closestShip.transform.forward.normalized * 15.0f;

					bypassSideOffset = true;
				}
			}

			
			if (!bypassSideOffset && !HasWeaponsInList (ship.GetComponent<ShipProfile> ().frontWeapons)) {
				if(HasWeaponsInList (ship.GetComponent<ShipProfile> ().starboardWeapons) || HasWeaponsInList (ship.GetComponent<ShipProfile> ().portsideWeapons)) {
					if (weapon.GetComponent<ShipWeapon> ().side == 1) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * -1f * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					} else if (weapon.GetComponent<ShipWeapon> ().side == 2) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					}
				}
			}

			Vector3 diff = targetPosition - ship.transform.position;
			float rotation = Vector3.Angle(ship.transform.forward, diff);
			
			Vector3 cross = Vector3.Cross(ship.transform.forward, diff);
			
			if (cross.y < 0f) {
				rotation = -rotation;
			}

			Vector2 angleReachable = getAngleReachable (weapon);

			float unchangedDistToTravel = Vector3.Distance(ship.transform.position, targetPositionUnchanged);

			float velocity = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Speed;
			float rotationImpulse = 0.0f;
			float thrustImpulse = 0.0f;
			float dirImpulse = 0.0f;

			ShipProfile shipProfile = ship.GetComponent<ShipProfile> ();

			// Distance minus range, clamped between MandatorySpeed and Speed. At 50 units with
			// range 30, MandatorySpeed 10 and Speed 20, it gives 20. At 35 units the raw 5 is
			// raised to 10.
			float withRangeDistToTravel = unchangedDistToTravel - weapon.GetComponent<ShipWeapon>().range;

			if (withRangeDistToTravel <= shipProfile.MandatorySpeed) {
				withRangeDistToTravel = shipProfile.MandatorySpeed;
			}

			if (withRangeDistToTravel >= shipProfile.Speed) {
				withRangeDistToTravel = shipProfile.Speed;
			}

			if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
				velocity = shipProfile.Speed;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
				velocity = 0.0f;

				rotationImpulse = shipProfile.MaxRotation;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				velocity = withRangeDistToTravel;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == ScriptLocalization.UI.instinctWander || CurrentOrder == ScriptLocalization.UI.instinctBoard) {
				// Thrust after the turn is the clamped distance minus ToTurn, so it can be
				// negative when ToTurn is larger.
				float distanceTravelled = withRangeDistToTravel;

				velocity = shipProfile.ToTurn;

				distanceTravelled -= velocity;

				if (rotation >= angleReachable.x && rotation <= angleReachable.y) {
					if (Mathf.Abs (rotation) < shipProfile.MaxRotation) {
						rotationImpulse = rotation;
					} else {
						rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
					}
				} else {
					rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				}

				thrustImpulse = distanceTravelled;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
				velocity = shipProfile.ToTurn;

				rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				// A new heading moves ToTurn, turns MaxRotation, then moves ToTurnBis minus ToTurn
				// and turns the remaining angle, capped at MaxRotation. A bearing of 120 with
				// MaxRotation 45 leaves 75, so the second turn is 45. A bearing of -70 leaves 25,
				// giving -25.
				thrustImpulse = (shipProfile.ToTurnBis - shipProfile.ToTurn);

				if(Mathf.Abs(rotation) - shipProfile.MaxRotation > shipProfile.MaxRotation) {
					dirImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				}  else {
					dirImpulse = (Mathf.Abs(rotation) - shipProfile.MaxRotation) * (rotation < 0 ? -1 : 1);
				}
			}

			MoveRotateShip (velocity, rotationImpulse, thrustImpulse, dirImpulse);
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
	}

	/// <summary>
	/// Escort movement. An escort closes on its goal the way a cruiser does, with its own profile:
	/// its speed, its distance before turning and its rotation. The order was already chosen by
	/// StepInstinctive or StepCustomOrder, once for a whole squadron.
	/// </summary>
	protected override void ComputeMovementsEscort() {
		try {
			GameObject ship = GameManager.singleton.currentUnit;
			GameObject weapon = GetBestBestWeaponChoice (ship);

			GameObject closestShip = getClosestObjectiveShip(ship);

			if (closestShip == null) {
				closestShip = new GameObject ();
				closestShip.transform.position = Vector3.zero;
			}

			Vector3 targetPosition = closestShip.transform.position;
			
			if (isMovementObjective () && getMovementObjectiveGameObject (ship)) {
				targetPosition = getClosestZone (getMovementObjectiveGameObject (ship).objectiveZones, ship).transform.position;
			} else if (isDestroyObjective () && getDestroyObjectiveGameObject (ship) && getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship)) {
				targetPosition = getClosestDestructionObj (getDestroyObjectiveGameObject (ship).objectiveTargets, ship).transform.position;
			} else if (isMasterObjective () && getMasterObjectiveGameObject () && getClosestMasteringObj (ship)) {
				targetPosition = getClosestMasteringObj (ship).transform.position;
			}
			
			if (instinct && CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				targetPosition = closestShip.transform.position;
			}
			
			float distToTravel = Vector3.Distance(ship.transform.position, targetPosition);
			Vector3 targetPositionUnchanged = targetPosition;

			bool bypassSideOffset = false;

			// Out of reach with claws or tentacles, the escort aims 15 units along the target's
			// forward axis instead of at its centre.
			if (distToTravel > ship.GetComponent<ShipProfile>().Speed && weapon) {
				if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws
				    || weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle) {
					targetPosition = targetPosition + closestShip.transform.forward.normalized * 15.0f;

					bypassSideOffset = true;
				}
			}

			// The side offset also needs a chosen weapon, since the weapon's side and range set
			// its size.
			if (!bypassSideOffset && weapon && !HasWeaponsInList (ship.GetComponent<ShipProfile> ().frontWeapons)) {
				if(HasWeaponsInList (ship.GetComponent<ShipProfile> ().starboardWeapons) || HasWeaponsInList (ship.GetComponent<ShipProfile> ().portsideWeapons)) {
					if (weapon.GetComponent<ShipWeapon> ().side == 1) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * -1f * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					} else if (weapon.GetComponent<ShipWeapon> ().side == 2) {
						targetPosition = targetPosition + (closestShip.transform.right.normalized * ((float)weapon.GetComponent<ShipWeapon> ().range / 2f));
					}
				}
			}

			Vector3 diff = targetPosition - ship.transform.position;
			float rotation = Vector3.Angle(ship.transform.forward, diff);
			
			Vector3 cross = Vector3.Cross(ship.transform.forward, diff);
			
			if (cross.y < 0f) {
				rotation = -rotation;
			}

			Vector2 angleReachable = getAngleReachable (weapon);

			float unchangedDistToTravel = Vector3.Distance(ship.transform.position, targetPositionUnchanged);

			ShipProfile shipProfile = ship.GetComponent<ShipProfile> ();

			float velocity = shipProfile.Speed;
			float rotationImpulse = 0.0f;
			float thrustImpulse = 0.0f;
			float dirImpulse = 0.0f;

			// Distance left once weapon range is taken off, clamped between mandatory and full
			// speed. An escort with no weapon to choose closes on the goal itself.
			float withRangeDistToTravel = unchangedDistToTravel - (weapon ? weapon.GetComponent<ShipWeapon>().range : 0);

			if (withRangeDistToTravel <= shipProfile.MandatorySpeed) {
				withRangeDistToTravel = shipProfile.MandatorySpeed;
			}

			if (withRangeDistToTravel >= shipProfile.Speed) {
				withRangeDistToTravel = shipProfile.Speed;
			}

			// Order handling matches the cruiser's, including the clamped lock-on distance and the
			// two-stage turn for a new heading.
			if (CurrentOrder == ScriptLocalization.UI.instinctAllAhead) {
				velocity = shipProfile.Speed;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctRetros) {
				velocity = 0.0f;

				rotationImpulse = shipProfile.MaxRotation;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctLockOn) {
				velocity = withRangeDistToTravel;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctReload || CurrentOrder == "No Order" || CurrentOrder == ScriptLocalization.UI.instinctWander || CurrentOrder == ScriptLocalization.UI.instinctBoard) {
				// The escort moves its turn distance, turns, then thrusts with the rest. With no
				// distance before turning, it turns first and moves after.
				float distanceTravelled = withRangeDistToTravel;

				velocity = shipProfile.ToTurn;

				distanceTravelled -= velocity;

				if (rotation >= angleReachable.x && rotation <= angleReachable.y) {
					if (Mathf.Abs (rotation) < shipProfile.MaxRotation) {
						rotationImpulse = rotation;
					} else {
						rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
					}
				} else {
					rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				}

				thrustImpulse = distanceTravelled;
			} else if (CurrentOrder == ScriptLocalization.UI.instinctNewHeading) {
				velocity = shipProfile.ToTurn;

				rotationImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				thrustImpulse = (shipProfile.ToTurnBis - shipProfile.ToTurn);

				if(Mathf.Abs(rotation) - shipProfile.MaxRotation > shipProfile.MaxRotation) {
					dirImpulse = shipProfile.MaxRotation * (rotation < 0 ? -1 : 1);
				}  else {
					dirImpulse = (Mathf.Abs(rotation) - shipProfile.MaxRotation) * (rotation < 0 ? -1 : 1);
				}
			}

			// The inherited mover executes the four values together.
			MoveRotateShip (velocity, rotationImpulse, thrustImpulse, dirImpulse);
		} catch (System.Exception e) {
			Debug.LogError("Error : " + e.Message + ". " + e.StackTrace);
		}
	}
}
