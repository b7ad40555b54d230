/*
 * Handles choosing and releasing the active unit during a turn, and keeps other networked clients
 * in step through Photon RPCs. SelectShip checks that the ship belongs to the current player,
 * plays a selection sound, stores the ship in currentUnit and then branches on turnPhase. Phase 0
 * resets movement bookkeeping and opens the orders, movement or Tyranid synaptic panel; phase 1
 * prepares shooting, sometimes through a morale-check coroutine; phase 4 shows teleport targets.
 * UnselectShip undoes the UI for the current phase, tells other clients through unsetCurrentUnit
 * and clears currentUnit. displayReactors sends engine effects and engine sound to other clients
 * and applies them locally through dispReact, while resetWeapons and SetShottWeapons set the
 * weaponShot flag of each weapon by arc.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{

	/// <summary>
	/// Makes ship the current unit and sets up the UI for turnPhase, with separate blocks for
	/// phases 0, 1 and 4. Several branches return early, and then the event and exam dialogue
	/// checks at the end are skipped.
	/// </summary>
	private void SelectShip(GameObject ship)
	{
		// Units not owned by currentPlayer are ignored, so selecting an enemy unit does nothing
		// here.
		if (!currentPlayer.units.Contains(ship))
		{
			return;
		}
		// For an AI player, the coroutine named MoveRotateShipCoroutine on AI_Behaviour is stopped
		// before the selected unit changes.
		if (!currentPlayer.human)
		{
			AI_Behaviour.StopCoroutine("MoveRotateShipCoroutine");
		}
		// Other clients learn the new selection through the setCurrentUnit RPC, except in phase 5.
		if (turnPhase != 5)
		{
			gameObject.GetPhotonView().RPC("setCurrentUnit", PhotonTargets.Others, new object[]
			{
				ship.GetPhotonView().viewID
			});
		}
		// Clears any squadron selection. In phase 0 it is set again further down if the ship has a
		// squadron.
		currentSquadron = null;
		// If the next-turn button is in its alternate state, it gets sprite 0 for normal,
		// highlighted and pressed and sprite 2 for disabled, and the flag is cleared. UnselectShip
		// does the same reset.
		if (nextTurnButton)
		{
			nextButtonUI.GetComponent<Image>().sprite = nextSprites[0];
			SpriteState spriteState = default(SpriteState);
			spriteState.highlightedSprite = nextSprites[0];
			spriteState.pressedSprite = nextSprites[0];
			spriteState.disabledSprite = nextSprites[2];
			nextButtonUI.GetComponent<Button>().spriteState = spriteState;
			nextTurnButton = false;
		}
		mainCameraFocusPoint = getCameraFocusPoint();
		CurrentState state = ship.GetComponent<CurrentState>();
		ShipProfile profile = ship.GetComponent<ShipProfile>();
		// The selection sound plays in phases 0, 1, 2 and 4 for any ship that is not a hulk.
		if ((turnPhase <= 2 || turnPhase == 4) && !profile.isHulk)
		{
			// The faction enum value picks the sound bank. Values 4, 5 and 6 are remapped below to
			// share bank 1 or 3, and 5 and 6 also cap clipCount.
			int soundBank = (int)profile.faction;
			int clipCount = 4;
			// If the first unit of either original player is Tyranid, the banks not capped by the
			// switch draw from five clips instead of four, so those banks need five clips in such
			// a match.
			if ((originalP1.units.Count > 0 && originalP1.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) || (originalP2.units.Count > 0 && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids))
			{
				clipCount = 5;
			}
			// For example, faction value 6 plays from bank 1 with an index of 0 to 2, and faction
			// value 4 plays from bank 1 with the default count of 4 or 5.
			switch (soundBank)
			{
			case 4:
				soundBank = 1;
				break;
			case 5:
				soundBank = 3;
				clipCount = 2;
				break;
			case 6:
				soundBank = 1;
				clipCount = 3;
				break;
			}
			// Picks a clip index in [0, clipCount), since the integer Random.Range excludes its upper
			// bound. With a faction value of 5, bank 3 is used and the index is 0 or 1, so that
			// bank needs at least two clips.
			int clipIndex = UnityEngine.Random.Range(0, clipCount);
			SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.selectionSFX[soundBank].SFXclips[clipIndex]);
		}
		// currentUnit is set before the phase blocks because phase 1 reads currentUnit rather than
		// ship.
		currentUnit = ship;
		showShipSelectedText(false, ship);
		// Phase 0 is movement. Every reference value used to measure and undo the move is reset to
		// the ship's pose at selection.
		if (turnPhase == 0)
		{
			initialShipPosition = ship.transform.position;
			initialShipRotation = ship.transform.rotation;
			initialShipRotationBis = ship.transform.rotation;
			initialShipRotationTer = ship.transform.rotation;
			// Each necronAAF list restarts with a single entry: distance 0, the start rotation and
			// the start position.
			necronAAFdistance.Clear();
			necronAAFdistance.Add(0f);
			necronAAFreset.Clear();
			necronAAFreset.Add(initialShipRotation);
			necronAAFpos.Clear();
			necronAAFpos.Add(initialShipPosition);
			refRotation = initialShipRotation;
			tempDistance = 0f;
			turnDistance = 0f;
			turnDistanceBis = 0f;
			if (ship.GetComponent<ShipProfile>().squadron != null)
			{
				currentSquadron = ship.GetComponent<ShipProfile>().squadron;
			}
			removeClose();
			calculateBoards();
			// The squadron label is shown for ships that belong to a squadron and hidden for the
			// others.
			uiManager.gameObject.transform.Find("squadronMode").gameObject.SetActive(!profile.notInSquadron);
			uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON;
			// Hulks skip orders, the movement bar and ranges. A human player moves them through
			// moveHulk, and for an AI nothing more happens here.
			if (profile.isHulk)
			{
				if (currentPlayer.human)
				{
					moveHulk(ship);
				}
				return;
			}
			// A human, non-Necron ship with a positive allAheadDistance goes straight to the
			// movement panel through moveMax and returns before the movement bar and range display
			// below.
			if (profile.allAheadDistance > 0 && profile.faction != ArmyList.faction.necron && currentPlayer.human)
			{
				shipUI.displayMvt();
				canAct = true;
				moveMax();
				return;
			}
			// A ship with no speed, or one that is boarding, is marked as having acted. Defenses
			// stay available so they can still be chosen later. Only a human player is
			// advanced automatically to the next ship.
			if (profile.Speed <= 0f || ship.GetComponent<CurrentState>().boarding)
			{
				ship.GetComponent<CurrentState>().actionTaken = true;
				if (ship.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
				{
					ship.GetComponent<CurrentState>().setAvailable(false);
				}
				if (currentPlayer.human)
				{
					finishMovement();
					selectNextShip();
				}
			}
			else if (profile.faction == ArmyList.faction.tyranids && profile.ShipClass == ShipProfile.shipClass.HIVESHIP && state.canUseSynapticControl)
			{
				if (mode.gameModeVar == gameMode.EGameMode.examen)
				{
					// The named dialogue is shown once. Renaming its object to "nothing" makes
					// later GameObject.Find calls for that name fail.
					if (SceneManager.GetActiveScene().name == "examen_15" && GameObject.Find("exament_tyty_control"))
					{
						dialogueUI.displayDialogue(GameObject.Find("exament_tyty_control").GetComponent<Dialogue>());
						GameObject.Find("exament_tyty_control").name = "nothing";
					}
				}
				shipUI.hideAllSubs();
				// For a hive ship that can use synaptic control, the synaptic panel opens with the
				// second argument true and with the flag telling whether instinct was already
				// bypassed.
				shipUI.showSynaptic(getInstinctiveBehavior(ship), true, state.instinctiveBehaviourBypassed);
			}
			else if (profile.faction == ArmyList.faction.tyranids && !state.instinctiveBehaviourBypassed)
			{
				// A human Tyranid ship whose squadron has already resolved its instinctive
				// behaviour follows that instinct at once and returns before the movement bar is
				// started.
				if (currentPlayer.human && profile.squadron != null && profile.squadron.GetComponent<Squadron>().instinctiveDone)
				{
					showRanges(ship);
					shipUI.hideAllSubs();
					followInstinct();
					return;
				}
				else
				{
					shipUI.hideAllSubs();
					// Otherwise the synaptic panel opens without synaptic control, so the ship's
					// instinctive behaviour is handled there.
					shipUI.showSynaptic(getInstinctiveBehavior(ship), false, false);
				}
			}
			else
			{
				// An order can be given only if the ship has no sepulchreOrder critical damage,
				// the player can still give orders, the ship has no current order and is not out
				// of its squadron, and its squadron has not received an order yet. givingOrder
				// records which panel is open.
				if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder) && currentPlayer.canGiveOrder && profile.currentOrder == orders.none && !profile.outOfSquadron && (profile.squadron == null || !profile.squadron.GetComponent<Squadron>().orderGiven))
				{
					givingOrder = true;
					shipUI.displayOrders();
					if (mode.gameModeVar == gameMode.EGameMode.examen && SceneManager.GetActiveScene().name == "examen_15")
					{
						checkTutoTyty(ship);
					}
				}
				else
				{
					givingOrder = false;
					shipUI.displayMvt();
					if (mode.gameModeVar == gameMode.EGameMode.examen && SceneManager.GetActiveScene().name == "examen_15")
					{
						checkTutoTyty(ship);
					}
				}
			}
			// Any movementBar coroutine still running is stopped before one starts for the new
			// ship, so bars for two ships do not run together. Ships owned by an AI get no bar.
			StopCoroutine("movementBar");
			if (profile.owner.human)
			{
				StartCoroutine("movementBar", ship);
			}
			showRanges(ship);
		}
		// Phase 1 is shooting.
		if (turnPhase == 1)
		{
			// lightningFirepowerShootedThisShip is reset only on a human player's turn.
			if (currentPlayer.human) {
			lightningFirepowerShootedThisShip = 0;
			}
			lightningGO = null;
			hideRangeLines(true);
			// A ship that failed to disengage ends its shooting at once, and selection moves to
			// the next ship.
			if (ship.GetComponent<CurrentState>().failedDisengage)
			{
				finishShooting();
				selectNextShip();
				return;
			}
			uiManager.gameObject.transform.Find("squadronMode").gameObject.SetActive(!profile.notInSquadron);
			clearWeapons();

			// The morale check for targets runs once per ship or squadron. The shootAnywhere
			// result and the done flag are copied to every ship of the squadron, so later members
			// skip it.
			if (!state.moraleForTargetsDone && currentUnit.GetComponent<ShipProfile>().hasLongRangeWeapon)
			{
				// Tyranid ships skip the morale roll and only pass on the current shootAnywhere
				// value. Other factions roll it in checkAllTargetsOrNot, which then shows the
				// targets itself.
				if (profile.faction == ArmyList.faction.tyranids)
				{
					if (profile.squadron != null)
					{
						squadronIsGrouped = squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
						foreach (GameObject i in profile.squadron.GetComponent<Squadron>().ships)
						{
							i.GetComponent<CurrentState>().shootAnywhere = state.shootAnywhere;
							i.GetComponent<CurrentState>().moraleForTargetsDone = true;
						}
					}
					else
					{
						state.moraleForTargetsDone = true;
					}
					if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
					{
						showTargets();
					}
					else
					{
						squadronIsGrouped = squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
						showTargetsSquadron();
						
						// The squadron label gets a second line telling whether the squadron is
						// grouped or ungrouped.
						if (squadronIsGrouped)
						{
							uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronGrouped;
						}
						else
						{
							uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronUngrouped;
						}
					}
				}
				else
				{
					StartCoroutine(checkAllTargetsOrNot(ship));
				}
			}
			else if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
			{
				showTargets();
			}
			else
			{
				squadronIsGrouped = squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
				showTargetsSquadron();

				if (squadronIsGrouped)
				{
					uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronGrouped;
				}
				else
				{
					uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronUngrouped;
				}
			}
		}
		// Phase 4 shows teleport targets instead of weapon targets, after clearing range lines and
		// weapons.
		if (turnPhase == 4)
		{
			hideRangeLines(true);
			clearWeapons();
			showTeleportTargets();
		}
		// Event and exam checks run only when an eventsManager exists. In exam 14 the named
		// dialogue is shown once in phase 1, using the same renaming as above.
		if (eventsManager != null) {
		checkEventForSelection();
		if(mode.gameModeVar == gameMode.EGameMode.examen)
		{
			if (examID == 14 && turnPhase == 1 && GameObject.Find("dial_exam_40") != null)
			{
				dialogueUI.displayDialogue(GameObject.Find("dial_exam_40").GetComponent<Dialogue>());
				GameObject.Find("dial_exam_40").name = "nothing";
			}
		}
		}
	}
	/// <summary>
	/// Shows at most one exam tutorial dialogue for the ship: by class for Kraken and Vanguard
	/// ships, and by shipName for the two named ships. Each dialogue object is renamed after it is
	/// shown, so it appears once.
	/// </summary>
	private void checkTutoTyty(GameObject ship)
	{
		if (ship.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.KRAKEN && GameObject.Find("examen_tyranid_claws"))
		{
			dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_claws").GetComponent<Dialogue>());
			GameObject.Find("examen_tyranid_claws").name = "nothing";
		}
		else if (ship.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.VANGUARD && GameObject.Find("examen_tyranid_tentacle"))
		{
			dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_tentacle").GetComponent<Dialogue>());
			GameObject.Find("examen_tyranid_tentacle").name = "nothing";
		}
		else if (ship.GetComponent<ShipProfile>().shipName == "Arghes" && GameObject.Find("examen_tyranid_bioplasma"))
		{
			dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_bioplasma").GetComponent<Dialogue>());
			GameObject.Find("examen_tyranid_bioplasma").name = "nothing";
		}
		else if (ship.GetComponent<ShipProfile>().shipName == "Agrios" && GameObject.Find("examen_tyranid_pyro"))
		{
			dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_pyro").GetComponent<Dialogue>());
			GameObject.Find("examen_tyranid_pyro").name = "nothing";
		}
	}
	/// <summary>
	/// Runs on other clients to mirror a selection. Ranges are shown in phase 0 and, in phase 1,
	/// for units tagged "ship", and the camera moves to the unit in every phase except 0.
	/// </summary>
	[PunRPC]
	private void setCurrentUnit(int shipViewId)
	{

		// The unit is found through the PhotonView id sent by SelectShip.
		GameObject currentObj = PhotonView.Find(shipViewId).gameObject;
		currentUnit = currentObj;
		if (turnPhase == 0 || (turnPhase == 1 && currentObj.CompareTag("ship")))
		{
			hideRangeLines(true);
			showRanges(currentObj);
		}
		if (turnPhase != 0)
		{
			updateCamPosition(currentObj.transform.position);
		}
		showShipSelectedText(false, currentObj);
	}
	/// <summary>
	/// Coroutine that runs the morale check before shooting for ships that are not Tyranid. CanAct
	/// stays false from the start until the roll and its display are over.
	/// </summary>
	IEnumerator checkAllTargetsOrNot(GameObject ship)
	{
		CanAct = false;
		CurrentState state = ship.GetComponent<CurrentState>();
		ShipProfile profile = ship.GetComponent<ShipProfile>();
		removeTargets();
		shipUI.hideAllSubs();
		if (currentPlayer.human) {
			// For a human player, waits one frame at a time while the low bar is still displaying,
			// then rolls.
			while (shipUI.gameObject.transform.Find("LowBar").gameObject.GetComponent<lowBarMovement>().displaying) {
				yield return true;
			}
		}
		// The morale result becomes shootAnywhere. A human player then gets 1.6 seconds to see it
		// before the panels are hidden.
		state.shootAnywhere = moraleCheck(ship, 2, (currentPlayer.human));
		if (currentPlayer.human) {
			yield return new WaitForSeconds(1.6f);
		}
		shipUI.hideAllSubs();
		CanAct = true;
		// The result and the done flag are copied to every ship of the squadron, as in SelectShip,
		// so the roll is not repeated for them.
		if (profile.squadron != null)
		{
			foreach (GameObject i in profile.squadron.GetComponent<Squadron>().ships)
			{
				i.GetComponent<CurrentState>().shootAnywhere = state.shootAnywhere;
				i.GetComponent<CurrentState>().moraleForTargetsDone = true;
			}
		}
		else
		{
			state.moraleForTargetsDone = true;
		}
		if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
		{
			showTargets();
		}
		else
		{
			showTargetsSquadron();
			squadronIsGrouped = squadronGrouped(ship.GetComponent<ShipProfile>().squadron);
			if (squadronIsGrouped)
			{
				uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronGrouped;
			}
			else
			{
				uiManager.gameObject.transform.Find("squadronMode").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.UI.SQUADRON + "\n" + I2.Loc.ScriptLocalization.UI.squadronUngrouped;
			}
		}

		yield break;
	}
	/// <summary>
	/// Readies every weapon for firing, except in an arc with a matching damaged or wounded
	/// critical, whose weapons stay marked as shot. For example, with prowArmamentDamaged all front
	/// weapons get weaponShot true, while port, starboard and dorsal weapons are set to false.
	/// </summary>
	private void resetWeapons(ShipProfile profile)
	{
		foreach (GameObject i in profile.frontWeapons)
		{
			if (profile.criticalDamages.Contains(criticalDamage.prowArmamentDamaged) || profile.criticalDamages.Contains(criticalDamage.prowArmamentWounded))
			{
				i.GetComponent<ShipWeapon>().weaponShot = true;
			}
			else
			{
				i.GetComponent<ShipWeapon>().weaponShot = false;
			}
		}
		foreach (GameObject i2 in profile.portsideWeapons)
		{
			if (profile.criticalDamages.Contains(criticalDamage.portsideArmamentDamaged) || profile.criticalDamages.Contains(criticalDamage.portArmamentWounded))
			{
				i2.GetComponent<ShipWeapon>().weaponShot = true;
			}
			else
			{
				i2.GetComponent<ShipWeapon>().weaponShot = false;
			}
		}
		foreach (GameObject i3 in profile.starboardWeapons)
		{
			if (profile.criticalDamages.Contains(criticalDamage.starboardArmamentDamaged) || profile.criticalDamages.Contains(criticalDamage.starBoardArmamentWounded))
			{
				i3.GetComponent<ShipWeapon>().weaponShot = true;
			}
			else
			{
				i3.GetComponent<ShipWeapon>().weaponShot = false;
			}
		}
		foreach (GameObject i4 in profile.dorsalWeapons)
		{
			if (profile.criticalDamages.Contains(criticalDamage.dorsalArmamentDamaged) || profile.criticalDamages.Contains(criticalDamage.thoraxArmamentWounded))
			{
				i4.GetComponent<ShipWeapon>().weaponShot = true;
			}
			else
			{
				i4.GetComponent<ShipWeapon>().weaponShot = false;
			}
		}
	}
	/// <summary>
	/// Marks each weapon in all four arcs as already fired, whatever critical damage the ship has.
	/// </summary>
	private void SetShottWeapons(ShipProfile profile)
	{
		foreach (GameObject i in profile.frontWeapons)
		{
				i.GetComponent<ShipWeapon>().weaponShot = true;
		}
		foreach (GameObject i2 in profile.portsideWeapons)
		{
			i2.GetComponent<ShipWeapon>().weaponShot = true;
		}
		foreach (GameObject i3 in profile.starboardWeapons)
		{
			i3.GetComponent<ShipWeapon>().weaponShot = true;
		}
		foreach (GameObject i4 in profile.dorsalWeapons)
		{
			i4.GetComponent<ShipWeapon>().weaponShot = true;
		}
	}
	/// <summary>
	/// Setting actionTaken before the shared unselect also keeps UnselectShip from calling
	/// resetMovement for this ship in phase 0.
	/// </summary>
	public void AI_UnselectShip() // permet de spécifier que le déplacement est terminé (pour fin de déplacement)
	{
		if (currentUnit && currentUnit.CompareTag("ship"))
		{
			currentUnit.GetComponent<CurrentState>().actionTaken = true;
		}
		UnselectShip();
	}
	/// <summary>
	/// Clears the selection and the UI tied to it for the current phase.
	/// </summary>
	private void UnselectShip()
	{
		if (nextTurnButton)
		{
			nextButtonUI.GetComponent<Image>().sprite = nextSprites[0];
			SpriteState spriteState = default(SpriteState);
			spriteState.highlightedSprite = nextSprites[0];
			spriteState.pressedSprite = nextSprites[0];
			spriteState.disabledSprite = nextSprites[2];
			nextButtonUI.GetComponent<Button>().spriteState = spriteState;
			nextTurnButton = false;
		}
		// Other clients are told to clear their selection, and the old unit's engine effects are
		// switched off.
		if (currentUnit != null)
		{
			gameObject.GetPhotonView().RPC("unsetCurrentUnit", PhotonTargets.Others, new object[0]);
			displayReactors(currentUnit, false);
		}
		shipUI.hideAllSubs();
		hideRangeLines(true);
		hideTurnLines();
		if (turnPhase == 0)
		{
			// In phase 0, a human player's unfinished move is undone by resetMovement when the
			// ship is released without having acted or failed to disengage.
			if (currentPlayer.human && currentUnit != null && currentUnit.GetComponent<ShipProfile>() != null && !currentUnit.GetComponent<CurrentState>().actionTaken && !currentUnit.GetComponent<CurrentState>().failedDisengage)
			{
				resetMovement();
			}
			MvtMandatory.SetActive(false);
			MvtOptional.SetActive(false);
			MvtCapsule.SetActive(false);
			MvtHelm.SetActive(false);
			MvtRotationLine.SetActive(false);
			MvtHelmBis.SetActive(false);
			MvtRotationLineBis.SetActive(false);
			sunDirectionCompass.SetActive(false);
			shipUI.hideAllSubs();
		}
		else if (turnPhase == 1)
		{
			shipUI.hideAllSubs();
			removeTargets();
		}
		else if (turnPhase == 2)
		{
			sunDirectionCompass.SetActive(false);
			MvtMandatory.SetActive(false);
			MvtOptional.SetActive(false);
			MvtCapsule.SetActive(false);
			MvtHelm.SetActive(false);
			MvtRotationLine.SetActive(false);
			clearOrdnanceNodes();
		}
		else if (turnPhase == 4)
		{
			shipUI.hideAllSubs();
			removeTargets();
		}
		uiManager.gameObject.transform.Find("squadronMode").gameObject.SetActive(false);
		// The steps after this need a unit. With none, only the shared UI above is cleared.
		if (currentUnit == null)
		{
			return;
		}
		// Ordnance waves and ships each have their own Unselect, and an OrdnanceWave component is
		// checked first.
		if (currentUnit.GetComponent<OrdnanceWave>() != null)
		{
			currentUnit.GetComponent<OrdnanceWave>().Unselect();
		}
		else if (currentUnit.GetComponent<CurrentState>() != null)
		{
			currentUnit.GetComponent<CurrentState>().Unselect();
		}
		hideShipSelectedText();
		currentUnit = null;
		DiceUI.singleton.fadeAllDice(true);
	}

	
	/// <summary>
	/// Remote counterpart of UnselectShip. It clears only the selection display, panels and range
	/// lines, not movement or targets.
	/// </summary>
	[PunRPC]
	private void unsetCurrentUnit()
	{
		shipUI.hideAllSubs();
		hideRangeLines(true);
		hideShipSelectedText();
		currentUnit = null;
	}
	/// <summary>
	/// Sends the reactor state to other clients unless Photon is offline, then applies it locally.
	/// A null ship is applied only locally, where display false fades the engine sound.
	/// </summary>
	public void displayReactors(GameObject ship, bool display)
	{
		if (ship != null && !PhotonNetwork.offlineMode)
		{
			gameObject.GetPhotonView().RPC("displayReactorsRPC", PhotonTargets.Others, new object[]
			{
				ship.GetPhotonView().viewID,
				display
			});
		}
		dispReact(ship, display);
	}
	/// <summary>
	/// Switches the engine effects under modele3D/motors on or off and sets the engine sound on the
	/// first child of the SFX manager. Tyranid motors use a mesh material whose _opacit is 2 when
	/// shown and 0 when hidden; other factions use particle systems that play or stop.
	/// </summary>
	public void dispReact(GameObject ship, bool display){
		{
			if (ship == null)
			{
				if (!display)
				{
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<coroutineHolder>().StartCoroutine(fadeSound());
				}
				return;
			}
			if (ship.CompareTag("ship"))
			{
				// A ship without a motors node is left as it is, and its engine sound is not
				// changed either.
				if (ship.transform.Find("modele3D").Find("motors") == null)
				{
					return;
				}
				for (int i = 0; i < ship.transform.Find("modele3D").Find("motors").childCount; i++)
				{
					if (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
					{
						if (display)
						{
							ship.transform.Find("modele3D").Find("motors").GetChild(i).gameObject.SetActive(true);
							ship.transform.Find("modele3D").Find("motors").GetChild(i).GetComponent<MeshRenderer>().material.SetFloat("_opacit", 2f);
						}
						else
						{
							ship.transform.Find("modele3D").Find("motors").GetChild(i).GetComponent<MeshRenderer>().material.SetFloat("_opacit", 0f);
							ship.transform.Find("modele3D").Find("motors").GetChild(i).gameObject.SetActive(false);
						}
					}
					else if (display)
					{
						ship.transform.Find("modele3D").Find("motors").GetChild(i).gameObject.SetActive(true);
						ship.transform.Find("modele3D").Find("motors").GetChild(i).GetComponent<ParticleSystem>().Play();
					}
					else
					{
						ship.transform.Find("modele3D").Find("motors").GetChild(i).GetComponent<ParticleSystem>().Stop();
						ship.transform.Find("modele3D").Find("motors").GetChild(i).gameObject.SetActive(false);
					}
				}
				// Showing stops any running fade and sets full volume. Tyranids use engine clip 2
				// whatever their order, other ships use clip 1 under allAheadFull and clip 0
				// otherwise.
				if (display)
				{
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<coroutineHolder>().StopAllCoroutines();
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().volume = 1f;
					if (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
					{
						if (ship.GetComponent<ShipProfile>().currentOrder == orders.allAheadFull)
						{
							SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[2];
							SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
						}
						else
						{
							SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[2];
							SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
						}
					}
					else if (ship.GetComponent<ShipProfile>().currentOrder == orders.allAheadFull)
					{
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[1];
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
					}
					else
					{
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[0];
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
					}
				}
				else
				{
					// Hiding starts fadeSound on the coroutine holder instead of stopping the
					// audio at once.
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<coroutineHolder>().StartCoroutine(fadeSound());
				}
				return;
			}
			// For an ordnance wave, the motors of each ordnance are switched the same way as a
			// ship's.
			if (ship.CompareTag("ordnanceWave"))
			{
				for (int i = 0; i < ship.GetComponent<OrdnanceWave>().ordnances.Count; i++)
				{
					GameObject ordnance = ship.GetComponent<OrdnanceWave>().ordnances[i];
					// A missing ordnance, model or motors node returns from the whole method, so
					// later ordnances and the sound are left unchanged.
					if (ordnance == null || ordnance.transform.Find("modele3D") == null || ordnance.transform.Find("modele3D").Find("motors") == null)
					{
						return;
					}
					for (int j = 0; j < ordnance.transform.Find("modele3D").Find("motors").childCount; j++)
					{
						if (ordnance.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.tyranids)
						{
							if (display)
							{
								ordnance.transform.Find("modele3D").Find("motors").GetChild(j).gameObject.SetActive(true);
								ordnance.transform.Find("modele3D").Find("motors").GetChild(j).GetComponent<MeshRenderer>().material.SetFloat("_opacit", 2f);
							}
							else
							{
								ordnance.transform.Find("modele3D").Find("motors").GetChild(j).GetComponent<MeshRenderer>().material.SetFloat("_opacit", 0f);
								ordnance.transform.Find("modele3D").Find("motors").GetChild(j).gameObject.SetActive(false);
							}
						}
						else if (display)
						{
							ordnance.transform.Find("modele3D").Find("motors").GetChild(j).gameObject.SetActive(true);
							ordnance.transform.Find("modele3D").Find("motors").GetChild(j).GetComponent<ParticleSystem>().Play();
						}
						else
						{
							ordnance.transform.Find("modele3D").Find("motors").GetChild(j).GetComponent<ParticleSystem>().Stop();
							ordnance.transform.Find("modele3D").Find("motors").GetChild(j).gameObject.SetActive(false);
						}
					}
				}
				if (display)
				{
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<coroutineHolder>().StopAllCoroutines();
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().volume = 1f;
					// The sound follows the faction of the first ordnance and plays at pitch 2.
					// Hiding sets the pitch back to 1.
					OrdnanceProfile ordnanceProfile = ship.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>();
					if (ordnanceProfile.faction == ArmyList.faction.tyranids)
					{
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[2];
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().pitch = 2f;
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
					}
					else
					{
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().clip = SFXManager.singleton.engineSFX[0];
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().pitch = 2f;
						SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().Play();
					}
				}
				else
				{
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<coroutineHolder>().StartCoroutine(fadeSound());
					SFXManager.singleton.gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>().pitch = 1f;
				}
			}
		}
	}
	/// <summary>
	/// Receives displayReactors from another client. An id that has no PhotonView here is ignored.
	/// </summary>
	[PunRPC]
	private void displayReactorsRPC(int shipViewID, bool display)
	{
		if (!PhotonView.Find(shipViewID))
		{
			return;
		}
		GameObject ship = PhotonView.Find(shipViewID).gameObject;
		if (ship != null)
		{
			dispReact(ship, display);
		}
	}
}
