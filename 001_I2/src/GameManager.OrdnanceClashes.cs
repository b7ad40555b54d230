/*
 * Resolves what happens when ordnance meets a ship or another ordnance wave, as Unity coroutines
 * that pace effects, dice and UI with timed waits. resolveMine lets the target's owner decide
 * whether to brace, fires the ship's turrets at the incoming wave, rolls damage against armour,
 * and then resumes the active unit's movement. The three wave-against-wave coroutines play
 * explosion volleys and then remove ordnance through destroyOneOrdnance (one piece) or
 * destroyAllOrdnances (a whole wave). Those two helpers send killOneOrdnance and killAllOrdnances
 * to the other Photon clients, which repeat the removal there. Dice and damage are rolled only
 * offline or on the current player's client, while the canAct/CanAct and OrdnanceColliding flags
 * are restored when each coroutine ends.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;

public partial class GameManager : Photon.MonoBehaviour
{
	private IEnumerator resolveMine(GameObject ordnance, GameObject targetShip)
	{
		// Both positions are captured before any wait, so the dice placement and the damage
		// direction below use where the meeting happened, even after the ordnance is removed.
		Vector3 shipPosition = ordnance.transform.position;
		Vector3 targetPosition = targetShip.transform.position;

		shipUI.hideAllSubs();
		displayReactors(targetShip, false);

		// Returns before canAct is cleared, so input stays enabled when there is nothing to
		// resolve.
		if (ordnance == null)
			yield break;

		// Blocks player input for the whole resolution; it is restored only at the last line of
		// this coroutine.
		canAct = false;

		// The brace step applies only to an owned ship without the sepulchreOrder critical.
		// decisionBrace is reset first so that an answer from an earlier prompt cannot carry over,
		// and it stays false when no prompt is shown.
		if (targetShip.GetComponent<ShipProfile>().owner != null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
		{
			targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;

			// BRACE
			if (targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN &&
				targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact &&
				targetShip.GetComponent<CurrentState>().failedBraceAgainst != ordnance &&
				!targetShip.GetComponent<ShipProfile>().isHulk)
			{
				// The wait loop below polls this flag every frame, and nothing in this coroutine
				// clears it, so it must be cleared elsewhere once the owner answers. No prompt is
				// shown for a Kraken, a hulk, a ship already bracing, or a ship that already
				// failed to brace against this ordnance.
				targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;

				braceShip = targetShip;

				// The number in the message is the ship's Turret value when turretShooted is 0 or
				// 1 or the ship is Tyranid, otherwise 0. For example, turretShooted 2 on a
				// non-Tyranid ship shows 0 turret shots.
				string braceMessage = ScriptLocalization.UI.mineInc +
					(targetShip.GetComponent<CurrentState>().turretShooted == 0 ||
					targetShip.GetComponent<CurrentState>().turretShooted == 1 ||
					targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? targetShip.GetComponent<ShipProfile>().Turret : 0) +
					" " + ScriptLocalization.UI.turretShoot;


				// Offline, the prompt is always shown locally. Online, only the owning player's
				// client gets the prompt, and every other client shows a waiting panel until the
				// decision flag drops.
				if (PhotonNetwork.offlineMode)
				{
					uiManager.switchBrace(true, braceMessage);
				}
				else
				{
					if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
					{
						uiManager.switchBrace(true, braceMessage);
					}
					else
					{
						uiManager.switchWaiting(true);
					}
				}

				while (targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision)
				{
					yield return null;
				}

				uiManager.switchWaiting(false);
			}

			// Adds a 1.6 s pause only when the owner chose to brace.
			if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace)
				yield return new WaitForSeconds(1.6f);
		}

		// These stay 0 on clients that do not roll. A turretSuccess of 0 later means eight damage
		// dice instead of four.
		int damage = 0;
		int turretSuccess = 0;

		// && binds tighter than ||, so this reads (Turret > 0 and turretShooted == 0) or
		// turretShooted == 1 or Tyranid. A Tyranid ship therefore enters even with 0 turrets.
		if ((targetShip.GetComponent<ShipProfile>().Turret > 0) && targetShip.GetComponent<CurrentState>().turretShooted == 0 ||
			targetShip.GetComponent<CurrentState>().turretShooted == 1 || targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
		{
			// Value 1 still passes the check above, so later ordnance can still be shot at. Only
			// other values, set outside this method, skip turret fire for non-Tyranid ships.
			targetShip.GetComponent<CurrentState>().turretShooted = 1;

			if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[4]);
			else
				SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[2]);

			string fxToLaunch1 = targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ? "fight_ord_tyranid" : "fight_ord";
			var tempFX = (GameObject)Instantiate(Resources.Load("explosions/" + fxToLaunch1));
			// The effect is placed halfway between the ordnance and the ship's modele3D child, one
			// unit up, and faces from the model toward the ordnance.
			var v1 = ordnance.transform.position - targetShip.transform.Find("modele3D").position;
			tempFX.transform.position = (ordnance.transform.position + targetShip.transform.Find("modele3D").position) / 2 + Vector3.up;
			tempFX.transform.forward = v1;
			yield return new WaitForSeconds(1.0f);

            if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID) {
                // The dice spawn on the ground-level line from the target toward the camera, half
                // the base size plus 2 out from the centre. For example, baseSize 4 puts them 4
                // units away.
                Vector3 basePos = (targetPosition +
                                   (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) -
                                    targetPosition).normalized * (targetShip.GetComponent<ShipProfile>().baseSize / 2 + 2));

                // For Tyranids, turrets in contact with blast markers (capped at Turret) are
                // rolled separately with target value 6, and the rest with 4. For example, Turret
                // 3 with 1 marker rolls 2 dice at 4, then 1 die at 6, and adds the two results.
                if (targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) {
                    int turretDown = Mathf.Min(countBlastMarkersInContact(targetShip),
                        targetShip.GetComponent<ShipProfile>().Turret);
                    turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret - turretDown,
                        4, true, basePos);
                    if (turretDown > 0) {
                        yield return new WaitForSeconds(1.0f);
                        DiceUI.singleton.fadeAllDice(true);
                        turretSuccess = turretSuccess + Dice.multipleSingleTest(6, turretDown, 6,
                                                                            true, basePos);
                    }
                } else
                    turretSuccess = Dice.multipleSingleTest(6, targetShip.GetComponent<ShipProfile>().Turret, 4,
                        true, basePos);

                // Every client shows one explosion per turret success on the wave's first
                // ordnance. instaDeath is false, so the count picks damage slots instead of all of
                // them.
                if (turretSuccess > 0)
                    gameObject.GetPhotonView().RPC("displayOrdnanceExplosionsRPC", PhotonTargets.All, turretSuccess,
                                                           ordnance.GetComponent<OrdnanceWave>().ordnances[0].GetPhotonView().viewID, false);
            }
		}

		yield return new WaitForSeconds(1.0f);
		DiceUI.singleton.fadeAllDice(false);

		if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID)
		{
			// The damage dice spawn 4 units from the meeting point, toward the camera.
			Vector3 basePos = (shipPosition +
				(new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) -
				 shipPosition).normalized * 4);
			shipSide side = sideShot(targetShip, ordnance);
			// Only a front hit uses FrontArmor; every other side uses Armor.
			int armor = side == shipSide.front ? targetShip.GetComponent<ShipProfile>().FrontArmor : targetShip.GetComponent<ShipProfile>().Armor;
			// Any turret success halves the attack from 8 dice to 4, each rolled against the
			// armour value. For example, turretSuccess 2 against armour 5 rolls 4 dice at 5.
			damage = Dice.multipleSingleTest(6, turretSuccess > 0 ? 4 : 8, armor, true, basePos);
		}

		yield return new WaitForSeconds(1.0f);

		// The direction passed is from the target toward the ordnance. Only the rolling client
		// applies damage.
		if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
			calculateDamage(targetShip, damage, false, false, false, false, (shipPosition - targetPosition).normalized, 0);

		yield return new WaitForSeconds(2.0f);
		DiceUI.singleton.fadeAllDice(false);

		// The mine's wave is removed on every client running this coroutine, after the dice have
		// faded.
		removeOrdnance(ordnance);

		if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
		{
			// A Unity object converts to false when missing, so this checks that the active unit
			// has a CurrentState.
			if (currentUnit != null && currentUnit.GetComponent<CurrentState>() != false)
			{
				currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
				shipUI.displayMvt();
			}

			// What follows resumes whatever was moving when the mine triggered. A hulk continues
			// for allAheadDistance minus the distance already moved.
			if ((currentUnit != null) && (currentUnit.GetComponent<ShipProfile>().isHulk))
			{
				if (currentPlayer.human)
					StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
				else
					StartCoroutine(AI_MoveShip(currentUnit.GetComponent<ShipProfile>().allAheadDistance - currentUnit.GetComponent<CurrentState>().movedThisTurn));
			}
			else if ((currentUnit != null) && (currentUnit == targetShip) && (currentUnit.GetComponent<ShipProfile>().allAheadDistance > 0) &&
				(currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron) &&
					(currentUnit.GetComponent<CurrentState>().movedThisTurn < currentUnit.GetComponent<ShipProfile>().Speed) &&
					(currentUnit.GetComponent<ShipProfile>().owner.human))
				StartCoroutine(MoveShip(currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn));
			else if ((currentUnit != null) && (currentUnit == targetShip) && (!currentUnit.GetComponent<ShipProfile>().owner.human))
				StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
			else if (currentUnit == null)
			{
				// With no active unit, movement is marked over and selectTimer is set to 2.
				movementOver = true;
				selectTimer = 2.0f;
			}

			if (currentUnit == null && currentPlayer.human)
				selectNextShip();
		}

		shipUI.switchInteractionsMvt(true);
		canAct = true;
	}

	/// <summary>
	/// Runs two craft waves through two explosion volleys, then an attrition loop in which fighters
	/// and thunderhawks trade themselves for enemy craft.
	/// </summary>
	private IEnumerator twoCraftWavesCollide(GameObject wave1, GameObject wave2)
	{
		displayReactors(wave1, false);
		displayReactors(wave2, false);
		clearOrdnanceNodes();
		yield return new WaitForSeconds(0.6f);

		// Either wave may have been removed during the wait. In that case the ordnance phase and
		// its flags are released without fighting.
		if (wave1 == null || wave2 == null)
		{
			ordnanceMovementOver = true;
			canAct = true;
			OrdnanceColliding = false;
			yield break;
		}

		OrdnanceWave wave1pro = wave1.GetComponent<OrdnanceWave>();
		OrdnanceWave wave2pro = wave2.GetComponent<OrdnanceWave>();
		int sound1 = 0;
		int sound2 = 0;
		string fx1 = string.Empty;
		string fx2 = string.Empty;

		// Explosions
		if (wave1pro && wave1pro.ordnances.Count > 0 && wave1pro.ordnances[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
		{
			sound1 = 4;
			fx1 = "fight_ord_tyranid";
		}
		else if (wave1pro && wave1pro.ordnances.Count > 0)
		{
			sound1 = 2;
			fx1 = "fight_ord";
		}

		if (wave2pro && wave2pro.ordnances.Count > 0 && wave2pro.ordnances[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
		{
			sound2 = 4;
			fx2 = "fight_ord_tyranid";
		}
		else if (wave2pro && wave2pro.ordnances.Count > 0)
		{
			sound2 = 2;
			fx2 = "fight_ord";
		}

		SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[sound1]);
		// The volley size is the ceiling of the square root of the smaller wave. For example,
		// waves of 5 and 3 give ceil(sqrt 3) = 2 explosions.
		int number = Mathf.Min(wave1pro.ordnances.Count, wave2pro.ordnances.Count);
		float maxX = Mathf.Ceil(Mathf.Sqrt(number));

		try
		{
			for (int i = 0; i < maxX; i++)
			{
				var tempFX = (GameObject)Instantiate(Resources.Load("explosions/" + fx1));
				var v1 = wave1.transform.position - wave2.transform.position;
				var v2 = Vector3.Cross(v1, Vector3.up).normalized;
				// Spreads the explosions along the horizontal perpendicular of the line between
				// the waves. For maxX 2, i = 0 and 1 give offsets -1 and 1. For maxX 3, i = 0, 1
				// and 2 give 0, 2 and -4.
				float offset = ((((maxX % 2) == 0) ? 1.0f : 0.0f) + ((i / 2) + (((maxX % 2) == 1) && (i > 0) ? 1 : 0)) * 2) * ((i % 2) == 0 ? -1 : 1);
				tempFX.transform.position = (wave1.transform.position + wave2.transform.position) / 2 + Vector3.up + v2 * offset;
				tempFX.transform.forward = v1;
			}
		}
		catch (Exception e)
		{
			// A failure while spawning effects is logged, and the coroutine goes on to the fight.
			Debug.LogError("Error : " + e.Message);
		}

		yield return new WaitForSeconds(1.0f);

		try
		{
			// The second volley uses the second wave's sound and effect at the same positions.
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[sound2]);
			for (int i = 0; i < maxX; i++)
			{
				var tempFX = (GameObject)Instantiate(Resources.Load("explosions/" + fx2));
				var v1 = wave1.transform.position - wave2.transform.position;
				var v2 = Vector3.Cross(v1, Vector3.up).normalized;
				float offset = ((((maxX % 2) == 0) ? 1.0f : 0.0f) + ((i / 2) + (((maxX % 2) == 1) && (i > 0) ? 1 : 0)) * 2) * ((i % 2) == 0 ? -1 : 1);
				tempFX.transform.position = (wave1.transform.position + wave2.transform.position) / 2 + Vector3.up + v2 * offset;
				tempFX.transform.forward = v1;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Error : " + e.Message);
		}

		yield return new WaitForSeconds(1.0f);

		// Removal order comes from these per-type lists. Entries are taken off the front as each
		// piece is consumed.
		List<GameObject> wave1fighters = wave1pro.getFighters();
		List<GameObject> wave2fighters = wave2pro.getFighters();
		List<GameObject> wave1bombers = wave1pro.getBombers();
		List<GameObject> wave2bombers = wave2pro.getBombers();
		List<GameObject> wave1assaults = wave1pro.getAssaults();
		List<GameObject> wave2assaults = wave2pro.getAssaults();
		List<GameObject> wave1thunder = wave1pro.getThunderhawks();
		List<GameObject> wave2thunder = wave2pro.getThunderhawks();

		// The loop continues while either side still has fighters or thunderhawks and the other
		// wave still has ordnance.
		while ((wave1fighters.Count > 0 || wave1thunder.Count > 0) && wave2pro.ordnances.Count > 0
			|| (wave2fighters.Count > 0 || wave2thunder.Count > 0) && wave1pro.ordnances.Count > 0)
		{
			// Both flags are read before either side loses anything, so both halves of a pass see
			// the state at the start of that pass.
			bool p1HasFight = wave1fighters.Count + wave1thunder.Count > 0;
			bool p2HasFight = wave2fighters.Count + wave2thunder.Count > 0;

			// A side always spends a fighter first, then a thunderhawk. Only if the enemy has
			// fighting craft does it lose a bomber, then an assault boat. For example, 2 fighters
			// against 1 fighter and 2 bombers: pass 1 costs each side a fighter, and pass 2 costs
			// side 1 its last fighter and side 2 a bomber. The loop then stops with one bomber
			// left.
			if (wave1fighters.Count > 0)
			{
				destroyOneOrdnance(wave1fighters[0], true);
				wave1fighters.RemoveAt(0);
			}
			else if (wave1thunder.Count > 0)
			{
				// A thunderhawk that wins its save stays in the list and is tried again on the
				// next pass.
				if (destroyOneOrdnance(wave1thunder[0], true))
					wave1thunder.RemoveAt(0);
			}
			else if (p2HasFight)
			{
				if (wave1bombers.Count > 0)
				{
					destroyOneOrdnance(wave1bombers[0], true);
					wave1bombers.RemoveAt(0);
				}
				else if (wave1assaults.Count > 0)
				{
					destroyOneOrdnance(wave1assaults[0], true);
					wave1assaults.RemoveAt(0);
				}
			}

			yield return new WaitForSeconds(0.5f);

			if (wave2fighters.Count > 0)
			{
				destroyOneOrdnance(wave2fighters[0], true);
				wave2fighters.RemoveAt(0);
			}
			else if (wave2thunder.Count > 0)
			{
				if (destroyOneOrdnance(wave2thunder[0], true))
					wave2thunder.RemoveAt(0);
			}
			else if (p1HasFight)
			{
				if (wave2bombers.Count > 0)
				{
					destroyOneOrdnance(wave2bombers[0], true);
					wave2bombers.RemoveAt(0);
				}
				else if (wave2assaults.Count > 0)
				{
					destroyOneOrdnance(wave2assaults[0], true);
					wave2assaults.RemoveAt(0);
				}
			}

			yield return new WaitForSeconds(0.5f);
		}

		// If the moving wave survived the clash, its movement is finished here.
		if (currentUnit != null && currentUnit == wave1 && wave1.GetComponent<OrdnanceWave>().ordnances.Count > 0)
		{
			finishMovement();
			ordnanceMovementOver = true;
		}

		if (currentPlayer.human)
			selectNextShip();
		else
			ordnanceMovementOver = true;

		OrdnanceColliding = false;
		CanAct = true;
	}

	/// <summary>
	/// Torpedo waves that meet destroy each other completely whatever their sizes, the second wave
	/// first.
	/// </summary>
	private IEnumerator twotorpedoeWavesCollide(GameObject wave1, GameObject wave2)
	{
		displayReactors(wave1, false);
		displayReactors(wave2, false);

		yield return new WaitForSeconds(0.15f);

		destroyAllOrdnances(wave2, true);
		destroyAllOrdnances(wave1, true);

		yield return new WaitForSeconds(1.0f);

		// currentUnit is tested after both removals. Either way, ordnance movement is marked over
		// at the end.
		if (currentUnit == null && currentPlayer.human)
			selectNextShip();
		else if (currentUnit == null)
			ordnanceMovementOver = true;

		OrdnanceColliding = false;
		ordnanceMovementOver = true;
		CanAct = true;
	}

	/// <summary>
	/// A torpedo wave meeting craft loses everything if the craft include a fighter or a
	/// thunderhawk. Bombers and assault boats alone do nothing to it.
	/// </summary>
	private IEnumerator torpedoeWaveCraftWaveCollide(GameObject torpWave, GameObject craftWave)
	{
		displayReactors(torpWave, false);
		displayReactors(craftWave, false);
		clearOrdnanceNodes();
		yield return new WaitForSeconds(0.6f);

		OrdnanceWave torpWavePro = torpWave.GetComponent<OrdnanceWave>();
		OrdnanceWave craftWavePro = craftWave.GetComponent<OrdnanceWave>();
		int sound1;
		string fx1;

		// Explosions
		if (craftWavePro.ordnances[0].GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
		{
			sound1 = 4;
			fx1 = "fight_ord_tyranid";
		}
		else
		{
			sound1 = 2;
			fx1 = "fight_ord";
		}

		SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[sound1]);
		// The effect count is ceil(sqrt) of the craft wave's size. For example, 4 craft give 2
		// explosions.
		int number = craftWavePro.ordnances.Count;
		float maxX = Mathf.Ceil(Mathf.Sqrt(number));

		List<GameObject> waveFighters = craftWavePro.getFighters();
		List<GameObject> waveThunder = craftWavePro.getThunderhawks();

		for (int i = 0; i < maxX; i++)
		{
			var tempFX = (GameObject)Instantiate(Resources.Load("explosions/" + fx1));
			var v1 = craftWave.transform.position - torpWave.transform.position;
			var v2 = Vector3.Cross(v1, Vector3.up).normalized;
			float offset = ((((maxX % 2) == 0) ? 1.0f : 0.0f) + ((i / 2) + (((maxX % 2) == 1) && (i > 0) ? 1 : 0)) * 2) * ((i % 2) == 0 ? -1 : 1);
			tempFX.transform.position = (craftWave.transform.position + torpWave.transform.position) / 2 + Vector3.up + v2 * offset;
			tempFX.transform.forward = v1;
		}

		yield return new WaitForSeconds(1.0f);

		if (waveFighters.Count > 0 || waveThunder.Count > 0)
		{
			// The whole torpedo wave goes, and exactly one fighter (or else one thunderhawk) is
			// removed with destroyed false, so it gets no save roll and no explosion.
			destroyAllOrdnances(torpWave, true);

			if (waveFighters.Count > 0)
				destroyOneOrdnance(waveFighters[0], false);
			else
				destroyOneOrdnance(waveThunder[0], false);

			yield return new WaitForSeconds(0.5f);
		}

		// A surviving torpedo wave that was moving continues for its remaining speed. A surviving
		// craft wave that was moving ends its move instead.
		if ((currentUnit != null) && (currentUnit == torpWave) && (torpWave != null) && (torpWavePro.ordnances.Count > 0))
		{
			StartCoroutine(MoveOrdnance(torpWavePro.speed - torpWavePro.movedThisTurn));
		}
		else if ((currentUnit != null) && (currentUnit == craftWave) && (craftWave != null) && (craftWavePro.ordnances.Count > 0))
		{
			finishMovement();

			if (currentPlayer.human)
				selectNextShip();
		}

		if (currentUnit == null && currentPlayer.human)
			selectNextShip();
		else if (currentUnit == null)
			ordnanceMovementOver = true;

		OrdnanceColliding = false;
		CanAct = true;
	}

	/// <summary>
	/// Removes one piece from its wave and mirrors the removal on the other clients. It returns
	/// false only when a save roll keeps the piece alive, and true otherwise, including after a
	/// logged exception.
	/// </summary>
	bool destroyOneOrdnance(GameObject ordnance, bool destroyed)
	{
		try
		{
			OrdnanceProfile ordProfile = ordnance.GetComponent<OrdnanceProfile>();
			GameObject wave = ordProfile.wave;

			if (destroyed)
			{
				// Precedence makes this (unsaved thunderhawk) or resilient. A thunderhawk gets one
				// save for its life, since saved is set, while a resilient piece rolls every time.
				// A d6 result of 4 or more keeps the piece and marks its wave's action as taken.
				if (ordProfile.type == OrdnanceProfile.ordnanceType.thunderhawk && !ordProfile.saved || ordProfile.resilient)
				{
					ordProfile.saved = true;
					if (Dice.cumulatedDices(6, 1) >= 4)
					{
						ordProfile.wave.GetComponent<OrdnanceWave>().actionTaken = true;
						return false;
					}
				}
				displayOrdnanceExplosions(0, ordnance, true);
			}

			// A wave left empty is removed as a whole, and clears OrdnanceColliding if it was the
			// active unit. Otherwise the survivors are repositioned.
			wave.GetComponent<OrdnanceWave>().ordnances.Remove(ordnance);

			if (wave.GetComponent<OrdnanceWave>().ordnances.Count == 0)
			{
				if (wave == currentUnit)
					OrdnanceColliding = false;

				removeOrdnance(wave);
			}
			else
				wave.GetComponent<OrdnanceWave>().resetOrdnancesPosition();

			if (!PhotonNetwork.offlineMode)
				gameObject.GetPhotonView().RPC("killOneOrdnance", PhotonTargets.Others, ordnance.GetPhotonView().viewID, destroyed);

			Destroy(ordnance);
		}
		catch (Exception e)
		{
			Debug.LogError("Error : " + e.Message);
		}

		return true;
	}

	/// <summary>
	/// Shows an explosion for every piece when destroyed is true, tells the other clients, and
	/// removes the wave in one step.
	/// </summary>
	void destroyAllOrdnances(GameObject wave, bool destroyed)
	{
		try
		{
			if (destroyed)
			{
				foreach (GameObject ord in wave.GetComponent<OrdnanceWave>().ordnances)
					displayOrdnanceExplosions(0, ord, true);
			}

			if (!PhotonNetwork.offlineMode)
				gameObject.GetPhotonView().RPC("killAllOrdnances", PhotonTargets.Others, wave.GetPhotonView().viewID,
											   destroyed);

			if (wave == currentUnit)
				OrdnanceColliding = false;

			removeOrdnance(wave);
		}
		catch (Exception e)
		{
			Debug.LogError("Error : " + e.Message);
		}
	}

	/// <summary>
	/// The network mirror of destroyOneOrdnance without the save roll: the sender has already
	/// decided the piece dies.
	/// </summary>
	[PunRPC]
	void killOneOrdnance(int ordViewID, bool destroyed)
	{
		GameObject ordnance = PhotonView.Find(ordViewID).gameObject;
		GameObject wave = ordnance.GetComponent<OrdnanceProfile>().wave;

		wave.GetComponent<OrdnanceWave>().ordnances.Remove(ordnance);
		if (destroyed)
			displayOrdnanceExplosions(0, ordnance, true);

		if (wave.GetComponent<OrdnanceWave>().ordnances.Count == 0)
		{
			if (wave == currentUnit)
				OrdnanceColliding = false;

			removeOrdnance(wave);
		}
		else
			wave.GetComponent<OrdnanceWave>().resetOrdnancesPosition();

		Destroy(ordnance);
	}

	/// <summary>
	/// The network mirror of destroyAllOrdnances.
	/// </summary>
	[PunRPC]
	void killAllOrdnances(int ordViewID, bool destroyed)
	{
		GameObject wave = PhotonView.Find(ordViewID).gameObject;
		if (destroyed)
		{
			foreach (GameObject ord in wave.GetComponent<OrdnanceWave>().ordnances)
				displayOrdnanceExplosions(0, ord, true);
		}

		if (wave == currentUnit)
			OrdnanceColliding = false;

		removeOrdnance(wave);
	}

	/// <summary>
	/// Spawns damage effects at the children of the target's modele3D/damageSlot. instaDeath uses
	/// every slot; otherwise it uses `damages` slots in a row, starting at a random one and
	/// wrapping. For example, with 4 slots, start 3 and damages 2, it uses slots 3 and then 0.
	/// </summary>
	void displayOrdnanceExplosions(int damages, GameObject target, bool instaDeath)
	{
		if (target == null)
			return;

		int totalDamageSlots = target.transform.Find("modele3D").Find("damageSlot").childCount;

		if (instaDeath)
		{
			for (int i = 0; i < totalDamageSlots; i++)
			{
				if (target == null)
					return;

				GameObject damageSlot = target.transform.Find("modele3D").Find("damageSlot").GetChild(i).gameObject;
				if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
				else
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
			}
		}
		else
		{
			int firstLocation = UnityEngine.Random.Range(0, totalDamageSlots);
			for (int i = 0; i < damages; i++)
			{
				if (target == null)
					return;

				GameObject damageSlot = target.transform.Find("modele3D").Find("damageSlot").GetChild((i + totalDamageSlots + firstLocation) % totalDamageSlots).gameObject;
				if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
				else
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
			}
		}

		// Tyranid ordnance plays sound 7, and all other ordnance plays sound 8.
		if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[7]);
		else
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[8]);
	}

	/// <summary>
	/// Runs the same logic as displayOrdnanceExplosions, on every client, for a target given by its
	/// Photon view ID. resolveMine calls it after turret fire.
	/// </summary>
	[PunRPC]
	void displayOrdnanceExplosionsRPC(int damages, int targetViewID, bool instaDeath)
	{
		GameObject target = PhotonView.Find(targetViewID).gameObject;

		if (target == null)
			return;

		int totalDamageSlots = target.transform.Find("modele3D").Find("damageSlot").childCount;

		if (instaDeath)
		{
			for (int i = 0; i < totalDamageSlots; i++)
			{
				if (target == null)
					return;

				GameObject damageSlot = target.transform.Find("modele3D").Find("damageSlot").GetChild(i).gameObject;
				if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
				else
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
			}
		}
		else
		{
			int firstLocation = UnityEngine.Random.Range(0, totalDamageSlots);
			for (int i = 0; i < damages; i++)
			{
				if (target == null)
					return;

				GameObject damageSlot = target.transform.Find("modele3D").Find("damageSlot").GetChild((i + totalDamageSlots + firstLocation) % totalDamageSlots).gameObject;
				if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
				else
					Instantiate(Resources.Load("explosions/FX_ShipDamageSolid"), damageSlot.transform.position, damageSlot.transform.rotation);
			}
		}

		if (target.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[7]);
		else
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[8]);
	}



	/// <summary>
	/// Returns the first object found tagged "ship" with a different owner inside the ramming
	/// ship's base radius, or null. OverlapSphere does not define the result order, so with several
	/// candidates any one of them may be returned.
	/// </summary>
	GameObject checkForRamming(GameObject rammingShip)
	{
		Collider[] allCollidersInContact = Physics.OverlapSphere(rammingShip.transform.position,
			rammingShip.GetComponent<ShipProfile>().baseSize / 2);

		foreach (Collider collider in allCollidersInContact)
			if (collider.gameObject.CompareTag("ship") && collider.gameObject.GetComponent<ShipProfile>().owner != rammingShip.GetComponent<ShipProfile>().owner)
				return collider.gameObject;

		return null;
	}

	/// <summary>
	/// Closes the ramming prompt and clears the target. A human non-Necron ship then continues for
	/// its unused Speed, while a human Necron ship only gets input back.
	/// </summary>
	public void refuseRamming()
	{
		uiManager.switchRamming(false, string.Empty);
		targettedShip = null;
		shipUI.displayMvt();

		float saveMovement = (currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn);

		if (currentPlayer.human && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron)
			StartCoroutine(MoveShip(saveMovement));
		else if (currentPlayer.human)
			CanAct = true;
	}
}
