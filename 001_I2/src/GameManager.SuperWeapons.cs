/*
 * Runs two area super-weapon attacks and the ordnance launch flow for a turn-based ship battle,
 * plus RPC handlers that attach launched ordnance to waves on every networked client. Each attack
 * coroutine clears targeting, gathers targets with a physics query, and asks each eligible ship's
 * owner for a brace decision. It waits on the owner's hasToTakeDecision flag, plays an effect,
 * then applies damage only on the client of the player whose turn it is. Ordnance launches start
 * at prepareOrdnance, which launches directly, opens the grouped squadron panel, or runs a
 * per-ship coroutine. That coroutine reselects weapons into selectedWeapon, selectedWeapons and
 * the squadron force counters, then waits on launchingBySquadron.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Fires a straight beam ahead of shootingShip. A wide sweep (radius 2.5) collects ships and
	/// ordnance waves, and a narrow sweep (radius 0.6) marks ships on the centre line. Eligible
	/// ships are offered a brace, the effect plays, and each target is then damaged in turn.
	/// Centre-line ships take a damage value from Dice.cumulatedDices(6, 1); every other target
	/// takes a flat 1.
	/// </summary>
	IEnumerator armageddonShoot(GameObject shootingShip)
	{
		removeTargets();
		hideRangeLines(true);
		if(shipUI!=null)
			shipUI.hideAllSubs();
		// Weapon and reload flags are written only offline or on the acting player's client, so
		// remote clients leave them untouched.
		if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID==currentPlayer.externalID)
		{
			selectedWeapon.GetComponent<ShipWeapon>().weaponShot=true;
			selectedWeapon.GetComponent<ShipWeapon>().needReload = true;
			shootingShip.GetComponent<ShipProfile>().hasToReload = true;
		}
		availableTargets.Clear();
		// Both sweeps start 9 units ahead of the ship along its forward axis and travel 90 units.
		// They differ only in radius, so the centre set is drawn from the same corridor as the
		// wide set.
		RaycastHit[] armageddonHit = Physics.SphereCastAll(shootingShip.transform.position+shootingShip.transform.forward * (9f), 2.5f, shootingShip.transform.forward, 90f);
		RaycastHit[] armageddonHitCenter = Physics.SphereCastAll(shootingShip.transform.position+shootingShip.transform.forward * (9f), 0.6f, shootingShip.transform.forward, 90f);
		foreach(RaycastHit enemy in armageddonHit)
		{
			// A hit ordnance piece is replaced by its wave, so a wave is listed once however many
			// of its members the beam touches.
			if (enemy.collider.gameObject.CompareTag ("ship") && !availableTargets.Contains(enemy.collider.gameObject))
			{
				availableTargets.Add (enemy.collider.gameObject);
			}else if (enemy.collider.gameObject.CompareTag ("ordnance")) 
			{
				if (!availableTargets.Contains (enemy.collider.gameObject.GetComponent<OrdnanceProfile> ().wave))
				{
					availableTargets.Add (enemy.collider.gameObject.GetComponent<OrdnanceProfile> ().wave);
				}
			}
		}
		List<GameObject> shipsCenter = new List<GameObject> ();
		foreach(RaycastHit hit in armageddonHitCenter)
		{
			if (hit.collider.gameObject.CompareTag ("ship") && !shipsCenter.Contains(hit.collider.gameObject)) 
			{
				shipsCenter.Add (hit.collider.gameObject);
			}
		}
		// Brace pass. Only ships that are not hulks, have an owner and lack the sepulchreOrder
		// critical are considered. decisionBrace is reset first so an answer left over from an
		// earlier attack cannot carry over. Krakens, ships already on a brace order and ships that
		// failed a brace against this shooter skip the prompt, and their decisionBrace stays
		// false.
		foreach(GameObject target in availableTargets)
		{
			if (target.CompareTag ("ship") && !target.GetComponent<ShipProfile>().isHulk && target.GetComponent<ShipProfile>().owner!=null && !target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
			{
				target.GetComponent<ShipProfile> ().owner.decisionBrace = false;
                if (target.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && target.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && target.GetComponent<CurrentState>().failedBraceAgainst != shootingShip && !target.GetComponent<ShipProfile>().isHulk)
                {
                    // The coroutine then polls every frame until hasToTakeDecision is cleared
                    // outside this method. The attack cannot go on until the owner answers.
                    target.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                    braceShip = target;
                    target.GetComponent<CurrentState>().setReticule(orangeColor);
                    updateCamPosition((target.transform.position + target.transform.Find("modele3D").position) / 2);
                    string braceMessage = target.GetComponent<ShipProfile>().shipName + " " + I2.Loc.ScriptLocalization.UI.armageddonBrace;
                    if (PhotonNetwork.offlineMode)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        // Online, only the owning client gets the brace prompt; every other client
                        // shows the waiting panel until the decision flag drops.
                        if (target.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                            uiManager.switchBrace(true, braceMessage);
                        else
                            uiManager.switchWaiting(true);
                    }
                    while (target.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                    {
                        yield return null;
                    }
                    uiManager.switchWaiting(false);
                }
				// A ship whose owner chose to brace adds a 1.6 s pause before the reticule is
				// removed and the next target is handled.
				if (target.GetComponent<ShipProfile> ().owner.decisionBrace)
				{
                    yield return new WaitForSeconds(1.6f);
                }
                target.GetComponent<CurrentState>().deleteReticule();
			}
		}
		changeZoomLevel(cameraZoom.strategic, false);
		// The effect is spawned at the shooter's pose. After 3 s the audio on its first child
		// stops and children 1 to 8 are switched on, so the prefab needs at least nine children.
		// Each line renderer inside it then gets its own AnimPKLasers coroutine.
		GameObject tempExp = GameObject.Instantiate(Resources.Load<GameObject>("explosions/FX_PlanetKiller"));
		tempExp.transform.position = shootingShip.transform.position;
		tempExp.transform.rotation = shootingShip.transform.rotation;
		yield return new WaitForSeconds (3f);
		tempExp.transform.GetChild(0).GetComponent<AudioSource>().Stop();
		for(int c = 1;c<=8;c++)
		{
			tempExp.transform.GetChild (c).gameObject.SetActive (true);
		}
		GCLineRenderer[] lines = tempExp.GetComponentsInChildren<GCLineRenderer> ();
		foreach(GCLineRenderer line in lines)
		{
			StartCoroutine(AnimPKLasers(line));
		}
		yield return new WaitForSeconds (2f);
		foreach(GameObject target in availableTargets)
		{
			// Damage is rolled only on the authoritative client, but every client still waits 0.5
			// s per target, so the sequence runs for the same length everywhere.
			if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID==currentPlayer.externalID)
			{
				int temp = 1;
				if(target.CompareTag("ship"))
				{
					if(shipsCenter.Contains(target))
					{
						temp = Dice.cumulatedDices (6, 1);
					}
				}
				// The last argument is the vector from the target to the shooter, giving
				// calculateDamage the direction the hit came from.
				calculateDamage (target, temp, false, false, false, true, shootingShip.transform.position - target.transform.position);
			}
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(1);
        DiceUI.singleton.fadeAllDice(false);
        clearWeapons ();
		shootingShip.GetComponent<CurrentState> ().startedFire = true;
		// Switches the next-turn button to the sprite at index 1 for its normal, highlighted and
		// pressed states, and index 2 when disabled. The nextTurnButton flag stops this from being
		// redone.
		if(!nextTurnButton && (PhotonNetwork.offlineMode || PhotonNetwork.player.ID==currentPlayer.externalID))
		{
			nextButtonUI.GetComponent<Image> ().sprite = nextSprites [1];
			SpriteState s = new SpriteState ();
			s.highlightedSprite = nextSprites [1];
			s.pressedSprite = nextSprites [1];
			s.disabledSprite = nextSprites [2];
			nextButtonUI.GetComponent<Button> ().spriteState = s;
			nextTurnButton = true;
		}
        updateCamPosition(shootingShip.transform.position);
        // With CHCH4Bypass set, the battle ends in favour of originalP2 straight after the shot
        // instead of restoring range lines and targets.
        if (CHCH4Bypass)
            endBattle(originalP2);
        else
        {
            rangeLinesObject.SetActive(true);
            showTargets();
        }
	}

    /// <summary>
    /// AI entry point. It runs the coroutine locally for currentUnit without sending an RPC.
    /// </summary>
    public void AI_starpulseShoot()
    {
        StartCoroutine(starpulseShoot(currentUnit));
    }

	/// <summary>
	/// Player entry point. The shooter's view ID is broadcast to all clients, including the sender,
	/// so each client runs the attack on its own copy of the ship.
	/// </summary>
	public void shootStarPulse()
	{
		photonView.RPC("starPulseRPC", PhotonTargets.All, currentUnit.GetPhotonView().viewID);
	}
	
	[PunRPC]
	void starPulseRPC(int shootingShipViewID)
	{
		GameObject shootingShip = PhotonView.Find (shootingShipViewID).gameObject;
		StartCoroutine (starpulseShoot (shootingShip));
	}

	/// <summary>
	/// Pulse around shootingShip. It marks the weapon as shot on every client, with no reload
	/// flags. After 1 s it gathers targets within 20 units, runs the same brace pass as the beam,
	/// then rolls against armour for each target.
	/// </summary>
	IEnumerator starpulseShoot(GameObject shootingShip)
	{
		selectedWeapon.GetComponent<ShipWeapon> ().weaponShot = true;
        removeTargets();
		hideRangeLines(true);
        if (shipUI != null)
            shipUI.hideAllSubs();
        availableTargets.Clear ();
		yield return new WaitForSeconds (1);
		availableTargets.Clear ();
		Collider[] starHit = Physics.OverlapSphere (shootingShip.transform.position, 20f);
		foreach(Collider hit in starHit)
		{
			// Non-necron ships with a ShipProfile are taken; ordnance pieces are again folded into
			// their wave.
			if (hit.gameObject.CompareTag ("ship") && hit.gameObject.GetComponent<ShipProfile> ()!=null && hit.gameObject.GetComponent<ShipProfile> ().faction!=ArmyList.faction.necron && !availableTargets.Contains(hit.gameObject))
			{
				availableTargets.Add (hit.gameObject);
			}else if (hit.gameObject.CompareTag ("ordnance")) 
			{
				if (!availableTargets.Contains (hit.gameObject.GetComponent<OrdnanceProfile> ().wave))
				{
					availableTargets.Add (hit.gameObject.GetComponent<OrdnanceProfile> ().wave);
				}
			}
		}
		// Every entry of availableTargets reaches shipsToDamage, whether or not it went through
		// the brace prompt. That includes waves, hulks and ships with the sepulchreOrder critical.
		List<GameObject> shipsToDamage = new List<GameObject> ();
		foreach(GameObject target in availableTargets)
		{
			if (target.CompareTag ("ship") && !target.GetComponent<ShipProfile>().isHulk && target.GetComponent<ShipProfile>().owner!=null && !target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
			{
				target.GetComponent<ShipProfile> ().owner.decisionBrace = false;
                if (target.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && target.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && target.GetComponent<CurrentState>().failedBraceAgainst != shootingShip && !target.GetComponent<ShipProfile>().isHulk)
                {
                    target.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                    braceShip = target;
                    target.GetComponent<CurrentState>().setReticule(orangeColor);
                    updateCamPosition((target.transform.position + target.transform.Find("modele3D").position) / 2);
                    string braceMessage = target.GetComponent<ShipProfile>().shipName + " " + I2.Loc.ScriptLocalization.UI.starpulseBrace;
                    if (PhotonNetwork.offlineMode)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        if (target.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                            uiManager.switchBrace(true, braceMessage);
                        else
                            uiManager.switchWaiting(true);
                    }
                    while (target.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                    {
                        yield return null;
                    }
                    uiManager.switchWaiting(false);
				}
				if (target.GetComponent<ShipProfile> ().owner.decisionBrace)
				{
					yield return new WaitForSeconds (1.6f);
				}
				target.GetComponent<CurrentState> ().deleteReticule ();
			}
			shipsToDamage.Add (target);
		}
		// The generator effect appears 5 units above and 6 units ahead of the shooter, with no
		// rotation, and damage waits 4 s for it.
		GameObject tempExp = GameObject.Instantiate(Resources.Load<GameObject>("explosions/FX_StarPulse_Generator"), shootingShip.transform.position+Vector3.up*5+ shootingShip.transform.forward*6, Quaternion.identity);
		yield return new WaitForSeconds (4);
		foreach(GameObject target in shipsToDamage)
		{
			if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID==currentPlayer.externalID)
			{
				shipSide sSide = sideShot(target, shootingShip);
				// The armour value tested against: waves use 6, ships hit on the front use
				// FrontArmor, and any other side uses Armor. For example, a ship struck on the
				// flank with Armor 5 gives ARM 5.
				int ARM = target.CompareTag("ordnanceWave") ? 6 : (sSide == shipSide.front) ? target.GetComponent<ShipProfile>().FrontArmor : target.GetComponent<ShipProfile>().Armor;
                // Offsets the impact marker from the target, toward the camera's ground position
                // as seen from the shooter, by half the shooter's baseSize plus 2. With a baseSize
                // of 4, the marker sits 4 units from the target's centre.
                Vector3 impactPoint = (target.transform.position + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shootingShip.transform.position).normalized * (shootingShip.GetComponent<ShipProfile>().baseSize / 2 + 2));
                // The integer argument after true is 2 for a human in exam 11, 1 for a human in
                // any other exam, and 0 otherwise.
                int temp = Dice.multipleSingleTest(6, 1, ARM, false, true, (mode.gameModeVar == gameMode.EGameMode.examen) && currentPlayer.human ? (examID == 11) ? 2 : 1 : 0, impactPoint);
				calculateDamage (target, temp, false, false, false, true, shootingShip.transform.position - target.transform.position);
			}
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(1);
        DiceUI.singleton.fadeAllDice(false);
        clearWeapons ();
		shootingShip.GetComponent<CurrentState> ().startedFire = true;
		if(!nextTurnButton && (PhotonNetwork.offlineMode || PhotonNetwork.player.ID==currentPlayer.externalID))
		{
			nextButtonUI.GetComponent<Image> ().sprite = nextSprites [1];
			SpriteState s = new SpriteState ();
			s.highlightedSprite = nextSprites [1];
			s.pressedSprite = nextSprites [1];
			s.disabledSprite = nextSprites [2];
			nextButtonUI.GetComponent<Button> ().spriteState = s;
			nextTurnButton = true;
		}
        updateCamPosition(shootingShip.transform.position);
        rangeLinesObject.SetActive(true);
        showTargets();
    }


	/// <summary>
	/// Opens the grouped-ordnance panel, which shows the group count and the solo count side by
	/// side. Offline AI players return early and never see it.
	/// </summary>
	private void showGroupOrdnance()
	{
        if(PhotonNetwork.offlineMode && !currentPlayer.human)
        {
            return;
        }
        removeTargets ();
		shipUI.gameObject.transform.Find ("Image").Find ("Image").gameObject.SetActive (true);
        // The exam-14 dialogue object is renamed after it is shown, so later lookups by name fail
        // and the dialogue plays once.
        if (mode.gameModeVar == gameMode.EGameMode.examen && examID == 14 && GameObject.Find("dial_groupFire") != null)
        {
            dialogueUI.displayDialogue(GameObject.Find("dial_groupFire").GetComponent<Dialogue>());
            GameObject.Find("dial_groupFire").name = "nothing";
        }
        shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").gameObject.SetActive (true);
		// For torpedoes, every icon uses ordnanceTextures[4]. The group count is the squadron's
		// ordnance force, and the solo count is copied from the torpedo panel's text.
		if(selectedWeapon.GetComponent<ShipWeapon>().type==ShipWeapon.weaponType.torpedoe)
		{
            shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").gameObject.GetComponent<Image>().sprite = shipUI.ordnanceTextures[4];
			shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").Find("Image 1").gameObject.GetComponent<Image>().sprite= shipUI.ordnanceTextures[4];
            shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").Find("Image 2").gameObject.GetComponent<Image>().sprite = shipUI.ordnanceTextures[4];
            shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("solo").gameObject.GetComponent<Image>().sprite = shipUI.ordnanceTextures[4];
            shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("group_pannel").Find ("Board").gameObject.GetComponent<Text>().text = getSquadronOrdnanceForce(currentUnit.GetComponent<ShipProfile>().squadron).ToString();
			shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("solo_pannel").Find ("Board").gameObject.GetComponent<Text>().text = shipUI.gameObject.transform.Find ("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").Find("Text").gameObject.GetComponent<Text>().text;
		}
		else
		{
			// Remaining launch capacity. For example, a limit of 10 with 7 in play gives a charge
			// of 3. A squadron force of 5 then displays 3 in red, and a solo force of 2 displays 2
			// in white.
			int charge = currentPlayer.ordnanceLimit()-currentPlayer.ordnanceCount();
			shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").gameObject.GetComponent<Image>().sprite = getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);
			shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").Find("Image 1").gameObject.GetComponent<Image>().sprite= getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);
			shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("group").Find("Image 2").gameObject.GetComponent<Image>().sprite= getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);
			shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").Find("solo").gameObject.GetComponent<Image>().sprite = getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);
			int squadForce = getSquadronOrdnanceForce (currentUnit.GetComponent<ShipProfile> ().squadron);
			shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("group_pannel").Find ("Board").gameObject.GetComponent<Text>().text = Mathf.Min (charge, squadForce).ToString ();
			// The number turns red when the force would reach or pass the remaining capacity,
			// since the displayed value is capped at charge.
			shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("group_pannel").Find ("Board").gameObject.GetComponent<Text> ().color = (squadForce >= charge) ? Color.red : Color.white;
			squadForce = selectedWeapon.GetComponent<ShipWeapon>().Force;
			shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("solo_pannel").Find ("Board").gameObject.GetComponent<Text>().text = Mathf.Min (charge, squadForce).ToString ();
			shipUI.gameObject.transform.Find ("Image").Find ("Group_ordnance").Find ("solo_pannel").Find ("Board").gameObject.GetComponent<Text> ().color = (squadForce >= charge) ? Color.red : Color.white;
		}
	}

	/// <summary>
	/// Ships outside a squadron launch alone. Grouped squadrons choose group or solo on the panel.
	/// Ungrouped squadrons launch ship by ship through SquadronLaunchProcess.
	/// </summary>
	public void prepareOrdnance()
	{
        if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
        {
            squadOrdnanceGroup=false;
            launchOrdnance();
        }
        else
        {
            if (squadronIsGrouped)
            {
                showGroupOrdnance();
            }
            else
            {
                squadOrdnanceGroup=false;
                StartCoroutine(SquadronLaunchProcess(currentUnit.GetComponent<ShipProfile>().squadron));
            }
        }
	}

	/// <summary>
	/// Walks the squadron's ships one at a time. Each ship is highlighted, the camera is focused on
	/// it, and its weapons of the same kind as the first selection are reselected. A ship with no
	/// usable weapon is dropped; otherwise the coroutine launches and waits for launchingBySquadron
	/// to clear. Removal uses currentUnit, so it must still be the same ship when the flag clears.
	/// </summary>
	public IEnumerator SquadronLaunchProcess(GameObject squadron)
	{
		// Only ships whose outOfSquadron flag is false take part.
		List<GameObject> shipsToShoot = squadron.GetComponent<Squadron> ().ships.FindAll(squadShip => squadShip.GetComponent<ShipProfile>().outOfSquadron==false);
		// Whether to look for torpedoes or craft is fixed from the weapon selected before the
		// loop, because the loop overwrites selectedWeapon for each ship.
		bool torp = selectedWeapon.GetComponent<ShipWeapon>().type==ShipWeapon.weaponType.torpedoe;
        removeAllReticules();
        while (shipsToShoot.Count > 0)
		{
			currentUnit = shipsToShoot [0];
            currentUnit.GetComponent<CurrentState>().setReticule(blueColor);
            focusCamera ();
			getCorrespondingOrdnanceWeapon (torp);
			if(selectedWeapon==null)
			{
				shipsToShoot.Remove (currentUnit);
			}
			else
			{
				launchingBySquadron = true;
				launchOrdnance ();
				while(launchingBySquadron)
				{
					yield return null;
				}
				shipsToShoot.Remove (currentUnit);
			}
            currentUnit.GetComponent<CurrentState>().deleteReticule();
        }
		// Once every ship is handled, the choice panel is hidden, squadron targets are shown and
		// acting is re-enabled.
		shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").gameObject.SetActive (false);
		showTargetsSquadron();
		CanAct = true;
	}

	/// <summary>
	/// Rebuilds the selection for currentUnit from its front, port, starboard and dorsal arcs. An
	/// arc is skipped if it carries either of its two armament criticals. A weapon counts when it
	/// has the wanted type and is neither shot nor reloading, and its Force is added to
	/// squadTorpForce or squadCraftForce. selectedWeapon ends as the last match, or null when none
	/// match. For example, two port torpedo weapons of force 2 and 3 give squadTorpForce 5, and the
	/// second becomes selectedWeapon.
	/// </summary>
	void getCorrespondingOrdnanceWeapon(bool torp)
	{
		squadCraftForce = 0;squadTorpForce = 0;
		selectedWeapon = null;selectedWeapons.Clear ();
		if (!currentUnit.GetComponent<ShipProfile> ().criticalDamages.Contains (criticalDamage.prowArmamentDamaged) && !currentUnit.GetComponent<ShipProfile> ().criticalDamages.Contains (criticalDamage.prowArmamentWounded)) {
			foreach(GameObject wpn in currentUnit.GetComponent<ShipProfile>().frontWeapons)
			{
				if (torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadTorpForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				} else if (!torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadCraftForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				}
			}
		}
		if(!currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portsideArmamentDamaged) && !currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portArmamentWounded))
		{
			foreach(GameObject wpn in currentUnit.GetComponent<ShipProfile>().portsideWeapons)
			{
				if (torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadTorpForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				} else if (!torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadCraftForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				}
			}
		}
		if(!currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starboardArmamentDamaged) && !currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starBoardArmamentWounded))
		{
			foreach(GameObject wpn in currentUnit.GetComponent<ShipProfile>().starboardWeapons)
			{
				if (torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadTorpForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				} else if (!torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadCraftForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				}
			}
		}
		if(!currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.dorsalArmamentDamaged) && !currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.thoraxArmamentWounded))
		{
			foreach(GameObject wpn in currentUnit.GetComponent<ShipProfile>().dorsalWeapons)
			{
				if (torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadTorpForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				} else if (!torp && wpn.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.ordnance && !wpn.GetComponent<ShipWeapon> ().weaponShot && !wpn.GetComponent<ShipWeapon> ().needReload) {
					squadCraftForce += wpn.GetComponent<ShipWeapon> ().Force;
					selectedWeapon = wpn;
					selectedWeapons.Add (wpn);
				}
			}
		}
	}

	/// <summary>
	/// A torpedo weapon with exactly one ordnance kind skips the choice panel. It builds a
	/// single-entry prepared wave sized by getOrdnancesMax, records the count in the stats and
	/// launches. Every other weapon opens the ordnance choice panel.
	/// </summary>
	public void launchOrdnance()
	{
		if (selectedWeapon.GetComponent<ShipWeapon> ().ordnances.Count == 1 && selectedWeapon.GetComponent<ShipWeapon> ().type == ShipWeapon.weaponType.torpedoe)
		{
			ordnancesSelected = 0;
			int force = getOrdnancesMax ();
			ordnancesMax = force;
			// Stats are indexed 0 for originalP1 and 1 for the other player.
			int playerID = (currentPlayer == originalP1) ? 0 : 1;
			statsData.playersData [playerID].numberOfTorpedoesLaunched += force;
			// The RPC goes to Others only, because the local stats were already updated on the
			// line above and would otherwise count twice.
			photonView.RPC ("RPCShareTorpedoesStats", PhotonTargets.Others, playerID, force);
			preparedWave.Clear();
			preparedWave.Add (0, force);
            launchWaveGenerated();
		}
		else
		{
			ordnancesSelected = 0;
			showOrdnanceChoice ();
		}
	}

	[PunRPC]
	void RPCShareTorpedoesStats(int nbPlayer, int waveNumber)
	{
		statsData.playersData [nbPlayer].numberOfTorpedoesLaunched += waveNumber;
	}

	/// <summary>
	/// Resolves the wave and player from their view IDs, sets the wave's owner and adds it to that
	/// player's wave list.
	/// </summary>
	[PunRPC]
	void setWavePlayer(int ordnanceViewID, int playerID)
	{
		GCPlayer shootingPlayer = PhotonView.Find (playerID).gameObject.GetComponent<GCPlayer> ();
		GameObject ordnance = PhotonView.Find (ordnanceViewID).gameObject;
		ordnance.GetComponent<OrdnanceWave> ().owner = shootingPlayer;
		shootingPlayer.ordnanceWaves.Add (ordnance);
	}

	/// <summary>
	/// Attaches one launched ordnance to its wave on each client. Boosting makes fighters resilient
	/// and bombers boosted, and both flags are written on every call. The colour comes from the
	/// game mode, and the ordnance's speed can lower the wave's.
	/// </summary>
	[PunRPC]
	void setOrdnancePlayer(int ordnanceViewID, int waveViewID, int playerID, bool torp, bool boosted)
	{
		GCPlayer shootingPlayer = PhotonView.Find (playerID).gameObject.GetComponent<GCPlayer> ();
		GameObject ordnance = PhotonView.Find (ordnanceViewID).gameObject;
		GameObject wave = PhotonView.Find (waveViewID).gameObject;
		ordnance.GetComponent<OrdnanceProfile> ().owner = shootingPlayer;
        if (boosted && ordnance.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.fighter){
            ordnance.GetComponent<OrdnanceProfile>().resilient = true;
        }
        else{
            ordnance.GetComponent<OrdnanceProfile>().resilient = false;
        }
        if (boosted && ordnance.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.bomber){
            ordnance.GetComponent<OrdnanceProfile>().bombersBoosted = true;
        }
        else{
            ordnance.GetComponent<OrdnanceProfile>().bombersBoosted = false;
        }

        // In campaign mode the colour follows currentPlayer, not the shootingPlayer argument: blue
        // for a human, yellow otherwise. Torpedo waves colour the wave's line and other ordnance
        // colour their own.
        if (mode.gameModeVar == gameMode.EGameMode.campaign)
        {
            Color col = (currentPlayer.human) ? blueColor : yellowColor;
            if (torp)
            {
                wave.GetComponent<GCLineRenderer>().color = col;
            }
            else
            {
                ordnance.GetComponent<GCLineRenderer>().color = col;
            }
        }
        else if (shootingPlayer.secondus)
        {
            if (torp)
            {
                wave.GetComponent<GCLineRenderer>().color = yellowColor;
            }
            else
            {
                ordnance.GetComponent<GCLineRenderer>().color = yellowColor;
            }

            // For a secondus player whose first unit is imperium, _secondus is set on every child
            // mesh renderer, inactive ones included. Reading .material gives each renderer its own
            // material instance.
            if(shootingPlayer.units.Count>0 && shootingPlayer.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.imperium)
            {
                List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
                ordnance.transform.GetComponentsInChildren<MeshRenderer>(true, meshRenderers);
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    meshRenderer.material.SetFloat("_secondus", 1.0f);
                }
            }

            
        }


		ordnance.GetComponent<OrdnanceProfile> ().wave = wave;
		wave.GetComponent<OrdnanceWave> ().ordnances.Add (ordnance);
		// A wave moves at the speed of its slowest member. For example, a wave at speed 20 joined
		// by an ordnance at speed 15 drops to 15.
		wave.GetComponent<OrdnanceWave> ().speed = Mathf.Min (wave.GetComponent<OrdnanceWave> ().speed, ordnance.GetComponent<OrdnanceProfile> ().speed);
		wave.GetComponent<OrdnanceWave> ().torpedoeWave = torp;
		// The ordnance is reparented under the wave, and the wave then lays out its members'
		// positions again.
		ordnance.transform.SetParent (wave.transform);
		wave.GetComponent<OrdnanceWave> ().resetOrdnancesPosition ();
	}
}
