/*
 * Resolves hits from weapons, hit-and-run attacks and collisions on ships and ordnance waves, and
 * broadcasts the results to every client through Photon RPCs. calculateDamage spends incoming
 * damage in a fixed order: shields first, which spawn blast markers, then save rolls, then
 * overflow to another squadron target, then hull loss, and finally critical rolls through
 * calculateCritical. calculateHitAndRun skips shields and turns each hit that survives the saves
 * into one modified critical roll. Dice are rolled on the calling client and only the outcomes
 * travel through the inflictDamage, inflictCritical and inflictCatastrophic RPCs. Those RPCs run
 * on every client, lower HP, record criticals, award score and remove destroyed ships, and they
 * read shared GameManager state such as currentUnit, turnPhase, mode and selectTimer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;


public partial class GameManager : Photon.MonoBehaviour {

	/// <summary>
	/// Example of the shield step: damages 5, shieldBypass 1, Shield 3 and one blast marker in
	/// contact give nbShields 2 and effectiveDamages 4. nbShields stays min(2, 4) = 2, and without
	/// the overload card the loop absorbs 2, leaving 3 damage for the save and hull steps.
	/// </summary>
	private void calculateDamage(GameObject target, int damages, bool bombardment, bool pyroAcid, bool bioPlasma, bool shieldable, Vector3 incomingDamageDirection, int shieldBypass = 0) {
		

		// These counts go to inflictDamage only so it can show the right markers. They stay zero
		// when their step is skipped.
		int shieldsDown = 0;			
		int bracedDown = 0;

		// Any positive damage on a wave sends exactly 1 to inflictDamage, which destroys every
		// ordnance in the wave. The real amount does not matter here.
		if(target.CompareTag("ordnanceWave") && damages > 0) {
			GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, 1, 0, 0, false);
		}
		else if(target.CompareTag("ship")) {
			ShipProfile profileTarget = target.GetComponent<ShipProfile>();
			if(shieldable) {
				// Blast markers touching the ship take away shields. If the result is zero or
				// negative, the shield step is skipped.
				int nbShields = profileTarget.Shield - countBlastMarkersInContact(target);
				// shieldBypass only keeps points away from the shield step. Those points stay in
				// damages and still reach the saves and the hull.
				int effectiveDamages = damages - shieldBypass;
				if(effectiveDamages > 0 && nbShields > 0) {
					nbShields = Mathf.Min(nbShields, effectiveDamages);
					int j = 1;
					int nbBlastGenerated = 0;
					// Each pass absorbs one hit and normally spends a shield and spawns a marker.
					// With overload, a 5+ undoes both, so the hit is absorbed for free. Example
					// with nbShields 2 and effectiveDamages 4: a 5 on the first pass and a 3 on
					// the second let a third pass run, giving 3 absorbed and 2 markers.
					while(j <= nbShields && shieldsDown < effectiveDamages) {
						shieldsDown++;
						nbBlastGenerated++;
						j++;
						//Overload spécial rule
						if(profileTarget.boostCards.Contains(ShipProfile.EBoostCard.ship6_overloadShield)) {
							if(Dice.cumulatedDices(6, 1) >= 5) {
								nbBlastGenerated--;
								j--;
							}
						}
					}
					// Every absorbed hit is subtracted, including the free ones from overload.
					damages -= shieldsDown;
					GetComponent<PhotonView>().RPC("displayShieldsRPC", PhotonTargets.All, shieldsDown, target.GetPhotonView().viewID, incomingDamageDirection);
					// One marker is placed per shield actually spent, which can be fewer than
					// shieldsDown.
					for(int k = 1; k <= nbBlastGenerated; k++) {
						instantiateBlastMarkersAroundShip(target, incomingDamageDirection);
					}
				}
			}
			//Necron Spécial Rule
			if(profileTarget.faction == ArmyList.faction.necron && turnPhase != 3 && !profileTarget.Braced) {
				// This is a point offset from the ship toward the camera's horizontal position, by
				// half the base size plus one, and it is passed to the save roll.
				Vector3 sphereCenter = target.transform.position + ((new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - target.transform.position).normalized * (target.GetComponent<ShipProfile>().baseSize / 2 + 1));
				// Unbraced Necrons outside phase 3 get a save on 4+, or 5+ for cruisers and 6+ for
				// escorters. Each success cancels one point of damage. Braced Necrons fall through
				// to the next branch, where they save on 2+.
				int numSaveNeeded = 4;
				if(profileTarget.ShipCategory == ShipProfile.shipCategory.cruiser) {
					numSaveNeeded = 5;
				}
				else if(profileTarget.ShipCategory == ShipProfile.shipCategory.escorter) {
					numSaveNeeded = 6;
				}
				int res = Dice.multipleSingleTest(6, damages, numSaveNeeded, true, 0, sphereCenter);
				bracedDown = res;
				damages -= res;
				if(bracedDown > 0) {
					GetComponent<PhotonView>().RPC("displayBracedRPC", PhotonTargets.All, bracedDown, target.GetPhotonView().viewID, incomingDamageDirection);
				}
			}
			else if(profileTarget.Braced || profileTarget.ShipClass == ShipProfile.shipClass.KRAKEN) {
				if(turnPhase != 3) {
					Vector3 sphereCenter = target.transform.position + ((new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - target.transform.position).normalized * (target.GetComponent<ShipProfile>().baseSize / 2 + 1));
					int numSaveNeeded = profileTarget.faction == ArmyList.faction.necron ? 2 : 4;
					int res = Dice.multipleSingleTest(6, damages, numSaveNeeded, true, (mode.gameModeVar == gameMode.EGameMode.examen && profileTarget.owner.human) ? 1 : 0, sphereCenter);
					bracedDown = res;
					damages -= res;
					if(bracedDown > 0) {
						GetComponent<PhotonView>().RPC("displayBracedRPC", PhotonTargets.All, bracedDown, target.GetPhotonView().viewID, incomingDamageDirection);
					}
				}
			}

			// Hulks take no hull damage and no criticals. Leftover damage rolls the catastrophic
			// chart, and explosions are shown only when that roll is 8 or less. The method then
			// returns before inflictDamage.
			if(damages > 0 && profileTarget.isHulk) {
				int catastrophicChart = calculateCatastrophic(target);
				if(catastrophicChart <= 8) { 													//if chart 2 or under I only shake the ships once
					GetComponent<PhotonView>().RPC("displayExplosionsRPC", PhotonTargets.All, damages, target.GetPhotonView().viewID, incomingDamageDirection, (pyroAcid ? 2 : (bioPlasma ? 1 : 0)));
				}
				return;
			}
			else {

				// Overflow only happens in phase 1, with a non-nova weapon, when damage exceeds
				// the target's HP and its squadron holds more than one targeted ship. The target
				// is removed from the list first, so Find cannot pick it again and the recursion
				// shrinks the list each time. Example: 5 damage against 2 HP passes 3 on and keeps
				// 2. The recursive call omits shieldBypass, so it defaults to 0.
				if(selectedWeapon != null && selectedWeapon.GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.nova
					&& damages > profileTarget.currentHP && profileTarget.squadron != null && profileTarget.squadron.GetComponent<Squadron>().targettedShips.Count > 1
					&& turnPhase == 1) {

					profileTarget.squadron.GetComponent<Squadron>().targettedShips.Remove(target);
					GameObject nextTarget = profileTarget.squadron.GetComponent<Squadron>().targettedShips.Find(
						(GameObject next) => {
							// Null entries in the list are skipped.
							if(next == null)
								return false;
							// The next ship must lie in the same firing side as the original
							// target and within weapon range of the current unit.
							return sideShot(currentUnit, next) == sideShot(currentUnit, target) && Vector3.Distance(next.transform.position, currentUnit.transform.position) <= selectedWeapon.GetComponent<ShipWeapon>().range;
						}
						);
					if(nextTarget != null) {
						calculateDamage(nextTarget, damages - profileTarget.currentHP, bombardment, pyroAcid, bioPlasma, shieldable, incomingDamageDirection);
					}
					// The clamp applies even when no next target was found, so in that case the
					// excess is simply lost.
					damages = profileTarget.currentHP;
				}

				if(damages > 0) {
					GetComponent<PhotonView>().RPC("displayExplosionsRPC", PhotonTargets.All, damages, target.GetPhotonView().viewID, incomingDamageDirection, (pyroAcid ? 2 : (bioPlasma ? 1 : 0)));
				}

				// Hull loss is capped at current HP. The shield and braced counts go along only
				// for display.
				GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Mathf.Min(damages, profileTarget.currentHP), shieldsDown, bracedDown, false);
				// No criticals are rolled when no damage got through, in phase 3, or when the
				// damage reaches the HP read here.
				if(damages == 0 || turnPhase == 3 || (profileTarget.currentHP <= damages)) {
					return;
				}
				if(profileTarget.ShipClass == ShipProfile.shipClass.MOON) {
					return;
				}

				// By default each remaining damage point needs a 6 to become a critical. Examen
				// mode uses 1 for exam 5 and 10 otherwise. Bombardment always uses 4.
				int hitNeeded = 6;

				if(mode.gameModeVar == gameMode.EGameMode.examen) {
					if(examID == 5) {
						hitNeeded = 1;
					}
					else {
						hitNeeded = 10;
					}
				}

				int critNumbers =  Dice.multipleSingleTest(6, damages, bombardment ? 4 : hitNeeded);
				for(int i = 1; i <= critNumbers; i++) {
					// pyroAcid adds a fixed critical with id 7 for each critical, before the
					// normal roll.
					if(pyroAcid) {
						GetComponent<PhotonView>().RPC("inflictCritical", PhotonTargets.All, target.GetPhotonView().viewID, 7);
					}
					calculateCritical(target);
				}
			}
		}
	}

	/// <summary>
	/// Rolls 2d6, shifts the result into the faction or category block, and broadcasts
	/// inflictCritical. Some ids also carry extra hull damage: 1 point, d3, d6, or d6 plus an
	/// explosion. That extra is chosen from the id as rolled here, even if inflictCritical later
	/// moves the stored critical up to another id.
	/// </summary>
	private void calculateCritical(GameObject target) {
		if(target == null || target.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.MOON) {
			return;
		}
		int critRoll = Dice.cumulatedDices(6, 2);
		// Exam 5 is scripted: the first critical is always 8 and every later one is 3.
		if(mode.gameModeVar == gameMode.EGameMode.examen && examID == 5) {
			if(target.GetComponent<ShipProfile>().criticalDamages.Count == 0) {
				critRoll = 8;
			}
			else {
				critRoll = 3;
			}
		}
		// Faction and category offsets move the roll into a separate block of critical ids.
		// Example: a tyranid 2d6 of 7 becomes id 18. A defense's 7 becomes 29.
		if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
			critRoll += 11;
		}
		else if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.necron) {
			critRoll += 35;
		}
		else if(target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.defense) {
			critRoll += 22;
		}
		GetComponent<PhotonView>().RPC("inflictCritical", PhotonTargets.All, target.GetPhotonView().viewID, critRoll);

		// The checks use the offset id, so each list mixes ids from the different blocks. Example:
		// a tyranid 8 becomes 19 and takes 1 extra damage.
		if(critRoll == 6
			|| critRoll == 8
			|| critRoll == 17
			|| critRoll == 19
			|| critRoll == 28
			|| critRoll == 30
			|| critRoll == 31) {
			GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, 1, 0, 0, true);
		}
		else if(critRoll == 11 || critRoll == 22
			|| critRoll == 33 || critRoll == 46) {
			GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(3, 1), 0, 0, true);
		}
		else if(critRoll == 12 || critRoll == 34
			|| critRoll == 47) {
			GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(6, 1), 0, 0, true);
		}
		else if(critRoll == 23) {
			GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(6, 1), 0, 0, true);
			// Besides d6 hull damage, id 23 also triggers calculateExplosion on the target with a
			// fresh 2d6 roll.
			calculateExplosion(target, Dice.cumulatedDices(6, 2), 1, 1);
		}
	}

	/// <summary>
	/// Hits first go through the same Necron and braced saves as calculateDamage, with no shields
	/// and no overflow. Each surviving hit then rolls one d6 critical with attacker and target
	/// modifiers. A low result on a non-escort, or any result of 2 or more on a hulk, ends the
	/// whole loop, so the remaining hits are lost.
	/// </summary>
	private void calculateHitAndRun(GameObject target, int hits) {
		if(target.GetComponent<ShipProfile>() != null) {
			ShipProfile profileTarget = target.GetComponent<ShipProfile>();
			if(profileTarget.ShipClass == ShipProfile.shipClass.MOON) {
				return;
			}
			// There is no incoming direction here, so the braced display gets Vector3.zero.
			int bracedDown = 0;

			//Necron Spécial Rule
			if(profileTarget.faction == ArmyList.faction.necron && turnPhase != 3 && !profileTarget.Braced) {
				Vector3 sphereCenter = target.transform.position + ((new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - target.transform.position).normalized * (target.GetComponent<ShipProfile>().baseSize / 2 + 1));
				int numSaveNeeded = 4;
				if(profileTarget.ShipCategory == ShipProfile.shipCategory.cruiser) {
					numSaveNeeded = 5;
				}
				else if(profileTarget.ShipCategory == ShipProfile.shipCategory.escorter) {
					numSaveNeeded = 6;
				}
				bracedDown = Dice.multipleSingleTest(6, hits, numSaveNeeded, true, 0, sphereCenter);
				hits -= bracedDown;
				if(bracedDown > 0) {
					GetComponent<PhotonView>().RPC("displayBracedRPC", PhotonTargets.All, bracedDown, target.GetPhotonView().viewID, Vector3.zero);
				}
			}
			else if(profileTarget.Braced || profileTarget.ShipClass == ShipProfile.shipClass.KRAKEN) {
				Vector3 sphereCenter = target.transform.position + ((new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - target.transform.position).normalized * (target.GetComponent<ShipProfile>().baseSize / 2 + 1));
				int numSaveNeeded = profileTarget.faction == ArmyList.faction.necron ? 2 : 4;
				bracedDown = Dice.multipleSingleTest(6, hits, numSaveNeeded, true, (mode.gameModeVar == gameMode.EGameMode.examen && profileTarget.owner.human) ? 1 : 0, sphereCenter);
				hits -= bracedDown;
				if(bracedDown > 0) {
					GetComponent<PhotonView>().RPC("displayBracedRPC", PhotonTargets.All, bracedDown, target.GetPhotonView().viewID, Vector3.zero);
				}
			}

			// If the saves cancelled every hit, nothing more happens.
			if(hits <= 0) {
				return;
			}
			//calcul critiques
			for(int i = 1; i <= hits; i++) {
				// A critical from an earlier pass can remove the target or the current unit, so
				// the loop stops when either is gone.
				if(target == null || currentUnit == null) {
					return;
				}
				// The last argument is 2 instead of 1 in examen mode during phase 4.
				int critRoll = Dice.cumulatedDices(6, 1, 0, false, mode.gameModeVar == gameMode.EGameMode.examen && turnPhase == 4 ? 2 : 1);
				if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
					// Tyranid targets roll a second d6 and keep the lower of the two.
					critRoll = Mathf.Min(critRoll, Dice.cumulatedDices(6, 1));
				}
				// A Space Marine or Tyranid attacker gets +1. For a wave, the faction is read from
				// its first ordnance, so the wave must hold at least one.
				if((currentUnit.CompareTag("ship") && (currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines || currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)) || (currentUnit.CompareTag("ordnanceWave") && (currentUnit.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.spaceMarines
					|| currentUnit.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids))) {
					critRoll += 1;
				}
				// Space Marine targets and the RETALIATION class get −1.
				if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines || target.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines
					|| target.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.RETALIATION) {
					critRoll -= 1;
				}
				// Example: a tyranid attacker rolls 1, gets +1, and a Space Marine target takes
				// −1, leaving 1. A non-escort then stops here, and that also ends every later hit.
				if(target.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter && critRoll <= 1) {
					return;
				}
				// Hulks turn the hit into a catastrophic roll and stop the loop.
				if(critRoll >= 2 && target.GetComponent<ShipProfile>().isHulk) {
					calculateCatastrophic(target);
					return;
				}
				// These are the same offsets as in calculateCritical, applied to a d6 base instead
				// of 2d6.
				if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
					critRoll += 11;
				}
				else if(target.GetComponent<ShipProfile>().faction == ArmyList.faction.necron) {
					critRoll += 35;
				}
				else if(target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.defense) {
					critRoll += 22;
				}
				GetComponent<PhotonView>().RPC("inflictCritical", PhotonTargets.All, target.GetPhotonView().viewID, critRoll);

				if(critRoll == 6
					|| critRoll == 8
					|| critRoll == 17
					|| critRoll == 19
					|| critRoll == 28
					|| critRoll == 30
					|| critRoll == 31) {
					GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, 1, 0, 0, true);
				}
				else if(critRoll == 11 || critRoll == 22
					|| critRoll == 33 || critRoll == 46) {
					GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(3, 1), 0, 0, true);
				}
				else if(critRoll == 12 || critRoll == 34
					|| critRoll == 47) {
					GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(6, 1), 0, 0, true);
				}
				else if(critRoll == 23) {
					GetComponent<PhotonView>().RPC("inflictDamage", PhotonTargets.All, target.GetPhotonView().viewID, Dice.cumulatedDices(6, 1), 0, 0, true);
					calculateExplosion(target, Dice.cumulatedDices(6, 2), 1, 1);
				}
			}
		}
	}
	/// <summary>
	/// A collision happens on a 6 on one d6, and always in exam 7 of examen mode. A wave is marked
	/// dying once and sent out of the table; the isDying flag stops this from repeating. A
	/// non-Necron ship takes one damage. selectTimer is set for any ship that collides, Necrons
	/// included.
	/// </summary>
	public void calculateCollision(GameObject ship) {
		bool collisionHappened = Dice.multipleSingleTest(6, 1, 6, false) == 1 || ((mode.gameModeVar == gameMode.EGameMode.examen && examID == 7));
		if(collisionHappened) {
			if(ship.CompareTag("ordnanceWave")) {
				if(ship.GetComponent<OrdnanceWave>().isDying == false) {
					ship.GetComponent<OrdnanceWave>().isDying = true;
					outOfTable(ship);
				}
				return;
			}
			else {
				if(ship.GetComponent<ShipProfile>() != null && ship.GetComponent<ShipProfile>().faction != ArmyList.faction.necron) {		//necrons are ignoring collisions
					calculateDamage(ship, 1);
				}
				selectTimer = 2;
			}
		}
	}
	[PunRPC]
	void RPCShareNumberOfShipsDestroyed(int nbPlayer, int number) {
		statsData.playersData[nbPlayer].numberOfShipDestroyed += number;
	}

	[PunRPC]
	void inflictDamage(int targetViewID, int damages, int shielded, int braced, bool fromCrit = false) {
		GameObject target = PhotonView.Find(targetViewID).gameObject;
		// Only positive damage destroys a wave. Zero or negative damage does nothing to it.
		if(target.GetComponent<OrdnanceWave>() != null && damages > 0) {
			displayDamage(target, 0, criticalDamage.fire, false);									//display Hit			
			destroyAllOrdnances(target, true);
		}
		else if(target.GetComponent<ShipProfile>() != null) {
			ShipProfile targetProfile = target.GetComponent<ShipProfile>();
			for(int i = 0; i < shielded; i++) {
				displayDamage(target, 1, criticalDamage.fire, false);											//display Shield	
			}
			if(damages > 0) {
				mainCam.gameObject.GetComponent<cameraShake>().DoTimedShake(1.0f, 1.0f);
			}
			for(int i = 0; i < damages; i++) {
				displayDamage(target, 0, criticalDamage.fire, fromCrit);										//display Hit
			}
			for(int i = 0; i < braced; i++) {
				displayDamage(target, 2, criticalDamage.fire, false);											//display Braced
			}
			// HP can go negative if a caller sends more damage than remains. The callers in this
			// file cap it with Mathf.Min.
			targetProfile.currentHP -= damages;
			if(SceneManager.GetActiveScene().name == "MP_FT_1" && target.GetComponent<ShipProfile>().Crippled) {		//tutorial obj
				updateCripplebjective(target);
			}

			target.GetComponent<CurrentState>().updateDamageCursor();
			if(targetProfile.currentHP <= 0) {
				// Both paths inside this branch return, so the later zero-HP block is reached only
				// by ships with more than one hull point that are not MOON.
				if(targetProfile.HullPoints == 1 || targetProfile.ShipClass == ShipProfile.shipClass.MOON) {
					foreach(GCPlayer player in players) {
						if(player == targetProfile.owner) {
							continue;       //no points for the owner of the destroyed ship
						}
						// Scores are indexed for two players: originalP1 is 0 and anyone else is
						// 1.
						int nbPlayer = player == originalP1 ? 0 : 1;
						// Only the active player's client, or the offline game, counts the kill
						// and shares it, so each client ends up counting it exactly once. Score,
						// by contrast, is added on every client, since this RPC runs on all of
						// them.
						if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
							statsData.playersData[nbPlayer].numberOfShipDestroyed++;
							GetComponent<PhotonView>().RPC("RPCShareNumberOfShipsDestroyed", PhotonTargets.Others, nbPlayer, 1);
						}

						player.score += targetProfile.pointValue;
						if(mode.gameModeVar == gameMode.EGameMode.campaign && !originalP2.human) {
							IncrementAchievement(
								"ACHIEVEMENT_ID_PLACEHOLDER",
								0.0
								);

						}
						// Escorters, defenses and hulks don't count toward the attacking
						// ship's kill tally.
						if(targetProfile.ShipCategory != ShipProfile.shipCategory.escorter && targetProfile.ShipCategory != ShipProfile.shipCategory.blazingHulk
							&& targetProfile.ShipCategory != ShipProfile.shipCategory.defense && targetProfile.ShipCategory != ShipProfile.shipCategory.driftingHulk
							&& currentUnit && currentUnit.GetComponent<ShipProfile>()) {
							currentUnit.GetComponent<ShipProfile>().numberOfShipsKilled += 1;
						}
					}
					cleanBoarding(target);
					if(eventsManager != null) {
						checkEventForDeath(target);
					}
					updateDestroyObjective(target);

					// Fireships are handled by brulotExplosion and skip the blast markers,
					// explosion effect and removeShip.
					if(targetProfile.ShipClass == ShipProfile.shipClass.FIRESHIP) {
						brulotExplosion(target);
						return;
					}
					else {
						// Blast markers are spawned only by the active player's client, or
						// offline.
						if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
							instantiateBlastMarkersAtShipPosition(target, 1);
						}
						if(targetProfile.faction == ArmyList.faction.tyranids) {
							GameObject.Instantiate(Resources.Load<GameObject>("explosions/FX_escort_tyranid"), target.transform.Find("modele3D").position, target.transform.rotation);
						}
						else {
							GameObject.Instantiate(Resources.Load<GameObject>("explosions/FX_explosion"), target.transform.Find("modele3D").position, target.transform.rotation);
						}
						removeShip(target);
						return;
					}
				}
			}
			if(targetProfile.currentHP <= 0) {
				foreach(GCPlayer player in players) {
					if(player == targetProfile.owner) {
						continue;       //no points for the owner of the destroyed ship
					}
					int nbPlayer = player == originalP1 ? 0 : 1;
					if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
						statsData.playersData[nbPlayer].numberOfShipDestroyed++;
						GetComponent<PhotonView>().RPC("RPCShareNumberOfShipsDestroyed", PhotonTargets.Others, nbPlayer, 1);
					}
					// Example: a Necron ship worth 100 points gives 200.
					player.score += targetProfile.pointValue * ((targetProfile.faction == ArmyList.faction.necron) ? 2 : 1);        //Necrons gives X2 points
					if(mode.gameModeVar == gameMode.EGameMode.campaign && !originalP2.human) {
						IncrementAchievement(
							"ACHIEVEMENT_ID_PLACEHOLDER",
							0.0
							);
					}
					if(targetProfile.ShipCategory != ShipProfile.shipCategory.escorter && targetProfile.ShipCategory != ShipProfile.shipCategory.blazingHulk
						&& targetProfile.ShipCategory != ShipProfile.shipCategory.defense && targetProfile.ShipCategory != ShipProfile.shipCategory.driftingHulk
						&& currentUnit && currentUnit.GetComponent<ShipProfile>()) {
						currentUnit.GetComponent<ShipProfile>().numberOfShipsKilled += 1;
					}
				}
				cleanBoarding(target);
				if(eventsManager != null) {
					checkEventForDeath(target);
				}
				updateDestroyObjective(target);
				updateKeepOrDestroyObjective(target, false);
				if(SceneManager.GetActiveScene().name == "capture") {						//tutorial obj
					updateGetAndKeepObjective(target, false);
				}

				// The chart is rolled once, on the acting client. calculateCatastrophic broadcasts
				// its own result, so every client sees it. The ship is not removed in this block.
				if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {			//no need to broadcast once more...
					int chart = calculateCatastrophic(target);
				}


			}
			// The compass display is refreshed only on paths that did not return above.
			target.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
		}
	}
	[PunRPC]
	void inflictCritical(int targetViewID, int damageID) {
		GameObject target = PhotonView.Find(targetViewID).gameObject;
		// The loop ends because unlisted ids return false. Example: id 2 on a ship with no dorsal
		// weapons becomes 3, and if it also has no starboard weapons, 4.
		while(criticalNotPossible(target, damageID)) { 
			damageID++;
		}
		// Unlike inflictDamage, escort destruction here gives no Necron doubling and does not
		// update the ships-destroyed stats.
		if(target.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter) {
			displayDamage(target, 0, criticalDamage.fire, true);															//display Hit
			foreach(GCPlayer player in players) {
				if(player == target.GetComponent<ShipProfile>().owner) {
					continue;       //no points for the owner of the destroyed ship
				}
				player.score += target.GetComponent<ShipProfile>().pointValue;
				if(mode.gameModeVar == gameMode.EGameMode.campaign && !originalP2.human) {
					IncrementAchievement(
						"ACHIEVEMENT_ID_PLACEHOLDER",
						0.0
						);
				}
			}
			cleanBoarding(target);
			if(eventsManager != null) {
				checkEventForDeath(target);
			}
			updateDestroyObjective(target);
			if(target.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.FIRESHIP) {
				brulotExplosion(target);
				return;
			}
			if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID) {
				instantiateBlastMarkersAtShipPosition(target, 1);
			}
			removeShip(target);
		}
		else {
			// Ids 11, 12, 22, 23, 33 and 34 are not stored. Ids 46 and 47 also carry extra damage,
			// but they are stored.
			if(damageID != 11 && damageID != 12 && damageID != 22
				&& damageID != 23 && damageID != 33
				&& damageID != 34) {

				displayDamage(target, 3, (criticalDamage) damageID, false);														//display Critical
				// The stored list is what criticalNotPossible checks to stop one-time criticals
				// from being applied twice.
				target.GetComponent<ShipProfile>().criticalDamages.Add((criticalDamage) damageID);
			}
		}
		target.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
	}

	/// <summary>
	/// Returns true when a critical has nothing to act on: no weapons in that arc, no lance,
	/// battery or ordnance on a defense, no orbit, or no sepulchre dorsal weapon. It also returns
	/// true when a one-time critical is already in criticalDamages. Any id not listed returns
	/// false.
	/// </summary>
	private bool criticalNotPossible(GameObject target, int damageID) {
		switch(damageID) {
			case 2:
			if(target.GetComponent<ShipProfile>().dorsalWeapons.Count == 0) {
				return true;
			}
			return false;
			case 3:
			if(target.GetComponent<ShipProfile>().starboardWeapons.Count == 0) {
				return true;
			}
			return false;
			case 4:
			if(target.GetComponent<ShipProfile>().portsideWeapons.Count == 0) {
				return true;
			}
			return false;
			case 5:
			if(target.GetComponent<ShipProfile>().frontWeapons.Count == 0) {
				return true;
			}
			return false;
			case 9:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.bridgeSmashed)) {
				return true;
			}
			return false;
			case 10:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.shieldsCollapse)) {
				return true;
			}
			return false;

			case 17:
			if(target.GetComponent<ShipProfile>().dorsalWeapons.Count == 0) {
				return true;
			}
			return false;
			case 14:
			if(target.GetComponent<ShipProfile>().starboardWeapons.Count == 0) {
				return true;
			}
			return false;
			case 15:
			if(target.GetComponent<ShipProfile>().portsideWeapons.Count == 0) {
				return true;
			}
			return false;
			case 16:
			if(target.GetComponent<ShipProfile>().frontWeapons.Count == 0) {
				return true;
			}
			return false;
			case 21:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sporeCystsRuptured)) {
				return true;
			}
			return false;
			case 24:
			if(!target.GetComponent<ShipProfile>().defenseHasLance) {
				return true;
			}
			return false;
			case 25:
			if(!target.GetComponent<ShipProfile>().defenseHasLance) {
				return true;
			}
			return false;
			case 26:
			if(!target.GetComponent<ShipProfile>().defenseHasBattery) {
				return true;
			}
			return false;
			case 27:
			if(!target.GetComponent<ShipProfile>().defenseHasOrdnance) {
				return true;
			}
			return false;
			case 30:
			if(target.GetComponent<ShipProfile>().orbitAround == null) {
				return true;
			}
			return false;
			case 31:
			if(target.GetComponent<ShipProfile>().orbitAround == null) {
				return true;
			}
			return false;
			case 32:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.shieldsDestroyed)) {
				return true;
			}
			return false;
			case 44:
			if(target.GetComponent<ShipProfile>().dorsalWeapons.Find(go => go.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.sepulchre) == null) {
				return true;
			}
			return false;
			case 45:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.commandCoreDamaged)) {
				return true;
			}
			return false;
			case 46:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.powerSurge)) {
				return true;
			}
			return false;
			case 47:
			if(target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.rupturedPowerCore)) {
				return true;
			}
			return false;
			default:
			return false;
		}
	}
	/// <summary>
	/// Rolls 2d6 on a chart. 6 or less sends result 1, and 7–8 sends result 2. 9–11 deactivates the
	/// ship, explodes it and places markers for half its hull points, then sends result 3. 12 uses
	/// full hull points and sends result 4; for Tyranids it halves the explosion and sends 3. The
	/// raw roll is returned, and calculateDamage uses it to decide whether to show explosions.
	/// Example: a non-tyranid with 8 HullPoints rolling 10 gets an explosion value of 4 and 4
	/// markers.
	/// </summary>
	public int calculateCatastrophic(GameObject ship) {
		int chartRoll = Dice.cumulatedDices(6, 2);
		if(chartRoll <= 6) {
			GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 1);
		}
		else if(chartRoll <= 8) {
			GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 2);
		}
		else if(chartRoll <= 11) {
			if(ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
				// selectTimer is set only when the current player is not human or the phase is 0
				// or 2. Larger results wait longer: 2 for Tyranids, 4 and 6 for others.
				if(!currentPlayer.human || turnPhase == 0 || turnPhase == 2) {
					selectTimer = 2;
				}

				updateCamPosition(ship.transform.position);
				// In the 9–11 range the ship is deactivated before its explosion. In the 12 range
				// it stays active.
				ship.SetActive(false);
				calculateExplosion(ship, Dice.cumulatedDices(6, 3), ship.GetComponent<ShipProfile>().HullPoints, 2);
				instantiateBlastMarkersAtShipPosition(ship, (ship.GetComponent<ShipProfile>().HullPoints / 2));
				GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 3);
			}
			else {
				if(!currentPlayer.human || turnPhase == 0 || turnPhase == 2) {			//no need for camera for enemy ships. Will be destroyed after move is done.
					selectTimer = 4;
				}

				updateCamPosition(ship.transform.position);
				ship.SetActive(false);
				calculateExplosion(ship, Dice.cumulatedDices(6, 3), ship.GetComponent<ShipProfile>().HullPoints / 2);
				// Integer division rounds down: 5 HullPoints give 2 markers.
				instantiateBlastMarkersAtShipPosition(ship, (ship.GetComponent<ShipProfile>().HullPoints / 2));
				GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 3);
			}
		}
		else {
			if(ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
				if(!currentPlayer.human || turnPhase == 0 || turnPhase == 2) {
					selectTimer = 2;
				}

				updateCamPosition(ship.transform.position);
				calculateExplosion(ship, Dice.cumulatedDices(6, 3), ship.GetComponent<ShipProfile>().HullPoints / 2, 1);
				instantiateBlastMarkersAtShipPosition(ship, ship.GetComponent<ShipProfile>().HullPoints);
				GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 3);
			}
			else {
				if(!currentPlayer.human || turnPhase == 0 || turnPhase == 2) {			//no need for camera for enemy ships. Will be destroyed after move is done.
					selectTimer = 6;
				}

				updateCamPosition(ship.transform.position);
				calculateExplosion(ship, Dice.cumulatedDices(6, 3), ship.GetComponent<ShipProfile>().HullPoints);
				instantiateBlastMarkersAtShipPosition(ship, ship.GetComponent<ShipProfile>().HullPoints);
				GetComponent<PhotonView>().RPC("inflictCatastrophic", PhotonTargets.All, ship.GetPhotonView().viewID, 4);
			}
		}
		return chartRoll;
	}
}
