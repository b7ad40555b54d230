/*
 * Resolves three close-range actions for the current unit in a networked, turn-based fleet battle:
 * ramming, teleport attacks and boarding setup. A local entry point (trytoRam, the teleport attack
 * methods, createOneBoarding) sends a Photon RPC to all clients. Each RPC handler turns view IDs
 * back into GameObjects and starts a resolution coroutine. The coroutines first let the owner of
 * an affected ship choose to brace, waiting on that owner's hasToTakeDecision flag. They then play
 * timed effects, and only the acting player's client (or an offline game) rolls dice and applies
 * results. The methods share currentUnit, targettedShip, canAct, teleporting, availableTargets,
 * closeTargets and boardings, and resolution ends by returning to movement or to the next ship
 * selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Gère la boucle de jeu.
public partial class GameManager : Photon.MonoBehaviour {

	/// <summary>
	/// Entry point for a ram attempt by currentUnit against targettedShip; stops this component's
	/// running coroutines, which include any movement coroutine, before the ram is resolved.
	/// </summary>
	public void trytoRam(){
        StopAllCoroutines();
        uiManager.switchRamming(false,string.Empty);
		currentUnit.GetComponent<CurrentState>().triedToRam = true;

		int ramModifier = 2;
		
		//Différentiel de catégorie de vaisseau
		switch(currentUnit.GetComponent<ShipProfile>().ShipCategory){
		case ShipProfile.shipCategory.defense:  ramModifier++;	break;
		case ShipProfile.shipCategory.battleship:
			if(targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser ||
				targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)	ramModifier++;
			break;
		case ShipProfile.shipCategory.cruiser:
			if(targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)		    ramModifier++;
			else if(targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)	ramModifier--;
			break;
		case ShipProfile.shipCategory.escorter:
			if(targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser ||
				targettedShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship)		ramModifier--;
			break;
		}
		
		// A failed morale check abandons the ram and the ship resumes moving; a passed check
		// commits to the ram.
		bool result = moraleCheck(currentUnit,false);
		
		if(!result){
			targettedShip = null;
            shipUI.displayMvt();
            // Remaining movement is speed minus distance already moved, e.g. Speed 20 with
            // movedThisTurn 12 resumes with 8.
            float mvt = currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn;
            // Human non-necron ships resume manual movement, AI ships resume with their saved
            // movement value, and human necron ships only get input back.
            if (currentPlayer.human && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron) {
                StartCoroutine(MoveShip(mvt));
            } else if (!currentPlayer.human) {
                StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
            } else {
                CanAct = true;
            }
		}
		else{
			// Marks the ram as an event that can no longer be undone before it is sent to every
			// client.
			currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
			rammingResult();
		}
		
	}


	private void rammingResult(){
		// GameObjects cannot be sent over the network, so both ships travel as PhotonView IDs and
		// every client, including this one, runs ramProcess.
		this.gameObject.GetPhotonView().RPC("ramProcess",PhotonTargets.All,currentUnit.GetPhotonView().viewID,targettedShip.GetPhotonView().viewID);
	}

	[PunRPC]
	private void ramProcess(int rammingShipViewID,int rammedShipViewID){
		// Resolves the IDs locally; the ships must still have PhotonViews on the receiving client.
		GameObject rammingShip = PhotonView.Find(rammingShipViewID).gameObject;
		GameObject rammedShip = PhotonView.Find(rammedShipViewID).gameObject;
		StartCoroutine(resolveRamming(rammingShip,rammedShip));
	}
	
	/// <summary>
	/// Runs on every client in a fixed order: brace choice for the rammer, brace choice for the
	/// rammed ship, damage to the rammed ship, a pause, damage to the rammer, dice fade-out, then
	/// the return to normal turn flow.
	/// </summary>
	private IEnumerator resolveRamming(GameObject rammingShip, GameObject rammedShip){
		
		// Positions are captured up front and later used to place the dice, even after the brace
		// waits.
		Vector3 shipPosition = rammingShip.transform.position;
		Vector3 targetPosition = rammedShip.transform.position;

        // Blocks player input for the whole resolution; it is set back to true once the dice have
        // faded.
        canAct = false;

        //Choix de se préparer à l'impact pour le vaisseau attaquant
        ShipProfile rammingProfile = rammingShip.GetComponent<ShipProfile>();
        // Only ships with an owner and without the sepulchreOrder critical get the brace choice.
        if (rammingProfile.owner != null && !rammingProfile.criticalDamages.Contains(criticalDamage.sepulchreOrder))
        {
            // Cleared first so a brace answer left over from an earlier prompt cannot add the
            // pause below.
            rammingProfile.owner.decisionBrace = false;
            // KRAKEN-class ships, ships already on brace-for-impact orders and hulks skip the
            // prompt, so decisionBrace stays false for them.
            if (rammingProfile.ShipClass != ShipProfile.shipClass.KRAKEN && rammingProfile != null
                && rammingProfile.currentOrder != orders.braceForImpact && !rammingProfile.isHulk)
            {
                // The loop further down waits frame by frame until other code clears this flag, so
                // every client stalls here until the owner answers.
                rammingProfile.owner.hasToTakeDecision = true;
                // Records which ship the pending brace answer applies to.
                braceShip = rammingShip;

                string braceMessage = rammingProfile.shipName + " " + I2.Loc.ScriptLocalization.UI.ramBrace + " " + rammedShip.GetComponent<ShipProfile>().shipName;

                // Offline, the single local client answers; online, only the owner's client sees
                // the choice and every other client shows a waiting panel.
                if (PhotonNetwork.offlineMode)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else if (rammingProfile.owner.externalID == PhotonNetwork.player.ID)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else
                {
                    uiManager.switchWaiting(true);
                }
                while (rammingProfile.owner.hasToTakeDecision)
                {
                    yield return null;
                }
                uiManager.switchWaiting(false);
            }
            // A ship that braced adds a one-second pause; the rammed ship's equivalent pause is
            // 1.6 seconds.
            if (rammingProfile.owner.decisionBrace)
            {
                yield return new WaitForSeconds(1f);
            }
        }

        //Choix de se préparer à l'impact pour le vaisseau pris pour cible
        ShipProfile rammedProfile = rammedShip.GetComponent<ShipProfile>();
        // Same brace flow as above, for the rammed ship and with its own message.
        if (rammedProfile.owner != null && !rammedProfile.criticalDamages.Contains(criticalDamage.sepulchreOrder))
        {
            rammedProfile.owner.decisionBrace = false;
            if (rammedProfile.ShipClass != ShipProfile.shipClass.KRAKEN && rammedProfile != null
                && rammedProfile.currentOrder != orders.braceForImpact && !rammedProfile.isHulk)
            {
                rammedProfile.owner.hasToTakeDecision = true;
                braceShip = rammedShip;

                string braceMessage = rammedProfile.shipName + " " + I2.Loc.ScriptLocalization.UI.rammedBrace + " " + rammingProfile.shipName;

                if (PhotonNetwork.offlineMode)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else if (rammedProfile.owner.externalID == PhotonNetwork.player.ID)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else
                {
                    uiManager.switchWaiting(true);
                }
                while (rammedProfile.owner.hasToTakeDecision)
                {
                    yield return null;
                }
                uiManager.switchWaiting(false);
            }
            if (rammedProfile.owner.decisionBrace)
            {
                yield return new WaitForSeconds(1.6f);
            }
        }

		int damageRamming = 0;
		int damageRammed = 0;

        // Side of the rammed ship that was struck; it decides both the armour used against the
        // rammer's dice and how many dice the rammed ship returns.
        var side = sideShot(rammedShip,rammingShip);
		int dicesRammed;
        // A front hit returns one die per hull point; any other side returns half, rounded up,
        // e.g. 5 hull points gives 5/2 + 5%2 = 3 dice.
        if (side == shipSide.front) dicesRammed = rammedShip.GetComponent<ShipProfile>().HullPoints;
        else dicesRammed = rammedShip.GetComponent<ShipProfile>().HullPoints / 2 + rammedShip.GetComponent<ShipProfile>().HullPoints % 2;


        // Dice are rolled only offline or on the active player's client, so each roll happens on a
        // single client.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == this.currentPlayer.externalID){

            //Dégâts sur le vaisseau pris pour cible
			Vector3 rammedPosition = targetPosition+((new Vector3(mainCam.transform.position.x,0,mainCam.transform.position.z) - targetPosition).normalized*(rammedShip.GetComponent<ShipProfile>().baseSize/2  +2));

			// Front armour applies only to a front hit; other sides use the general armour value.
			int shipArmor; 
            //vérifier sur quel arc le vaisseau a été rammé
            if (side == shipSide.front) shipArmor = rammedShip.GetComponent<ShipProfile>().FrontArmor;
            else shipArmor = rammedShip.GetComponent<ShipProfile>().Armor;
            // The rammer rolls one die per hull point of its own profile.
            int sixes = rammingShip.GetComponent<ShipProfile>().HullPoints;

            // In examen mode the second-to-last argument is half the dice count by integer
            // division (7 dice gives 3), otherwise 0; the returned count is then applied as
            // damage.
            damageRammed = Dice.multipleSingleTest (6, sixes, shipArmor, false, true, (mode.gameModeVar == gameMode.EGameMode.examen) ? sixes/2 : 0, rammedPosition);
            calculateDamage(rammedShip,damageRammed);
		}

		// Leaves time for the first set of dice to be seen before the return damage is rolled.
		yield return new WaitForSeconds(1.5f);

		if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == this.currentPlayer.externalID){
            //Dégâts sur le vaisseau attaquant
            Vector3 rammingPosition = shipPosition + ((new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - shipPosition).normalized * (rammingShip.GetComponent<ShipProfile>().baseSize / 2 + 2));

			// The rammer always defends with its front armour, against the dice count worked out
			// from the struck side.
			damageRamming = Dice.multipleSingleTest(6,dicesRammed,rammingShip.GetComponent<ShipProfile>().frontArmor,false,true, (mode.gameModeVar == gameMode.EGameMode.examen) ? dicesRammed/2 : 0, rammingPosition);
			calculateDamage(rammingShip,damageRamming);
		}

        yield return new WaitForSeconds(1.5f);

        // Clears all dice after the second pause, on every client.
        DiceUI.singleton.fadeAllDice(false);


        canAct = true;

		// Only the acting client moves the turn on; targettedShip is cleared first so the finished
		// ram leaves no target behind.
		if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == this.currentPlayer.externalID){
			//Fin des évènements atypiques. Retour à la normale
			targettedShip = null;
            // If currentUnit is null, movement cannot resume: a human player selects the next
            // ship, while the AI marks movement over and sets a two-unit selection timer.
            if (this.currentUnit != null)
            {

                shipUI.displayMvt();
                float mvt = currentUnit.GetComponent<ShipProfile>().Speed - currentUnit.GetComponent<CurrentState>().movedThisTurn;
                if (currentPlayer.human && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron)
                {
                    StartCoroutine(MoveShip(mvt));
                }
                else if (!currentPlayer.human)
                {
                    StartCoroutine(AI_MoveShip(AI_Behaviour.SavedMovementValue));
                }
                else
                {
                    CanAct = true;
                }
            }
            else
            {

                if (currentPlayer.human)
                {
                    this.selectNextShip();
                }
                else
                {
                    movementOver = true;
                    selectTimer = 2;
                }
            }
		}
    }

    /// <summary>
    /// Marks every unit of the current player as used and unavailable, then re-enables only those
    /// that have at least one legal teleport target.
    /// </summary>
    private void shipsAbleToTeleport()
    {
        foreach (GameObject ship in currentPlayer.units)
        {
            // Unity's overloaded bool check skips list entries whose ship has been destroyed.
            if (ship)
            {
                ship.GetComponent<CurrentState>().actionTaken = true;
                ship.GetComponent<CurrentState>().setAvailable(false);
                // A ship without portals that is an escorter, braced, at halved firepower or
                // crippled keeps its unavailable state and is skipped.
                var portals = ship.GetComponent<ShipProfile>().hasPortals;
                if (!portals && (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter
                        || ship.GetComponent<ShipProfile>().Braced
                        || ship.GetComponent<ShipProfile>().FirepowerHalved
                        || ship.GetComponent<ShipProfile>().Crippled))
                {
                    continue;
                }
                foreach (GCPlayer player in players)
                {
                    // Only enemy fleets are searched, and MOON-class ships are never targets.
                    if (player == currentPlayer) continue;
                    foreach (GameObject enemyShip in player.units)
                    {
                        if (enemyShip)
                        {
                            if (enemyShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.MOON)
                                continue;
                            // Squared distance against 10 * 10 gives a 10-unit range without a
                            // square root.
                            var distance = (ship.transform.position - enemyShip.transform.position).sqrMagnitude;
                            // Effective shield is Shield minus the blast markers in contact; the
                            // enemy qualifies only when this is 0 or below, e.g. 2 shields with 2
                            // markers.
                            var shield = enemyShip.GetComponent<ShipProfile>().Shield - countBlastMarkersInContact(enemyShip);
                            if (distance <= 10 * 10 && shield <= 0)
                            {
                                // A non-escorter qualifies when its current HP is at least the
                                // target's; a ship with portals also qualifies, except that a
                                // portal escorter needs a target at 6 HP or less.
                                if ((ship.GetComponent<ShipProfile>().currentHP >= enemyShip.GetComponent<ShipProfile>().currentHP && ship.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                                    || (portals && (ship.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter || enemyShip.GetComponent<ShipProfile>().currentHP <= 6)))
                                {
                                    // Any single qualifying enemy re-enables the ship; further
                                    // matches only repeat the same assignment.
                                    ship.GetComponent<CurrentState>().actionTaken = false;
                                    ship.GetComponent<CurrentState>().setAvailable(true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the teleport target list for currentUnit with the same range, shield and HP rules as
    /// shipsAbleToTeleport, marks each target with an orange reticule and draws a line to it.
    /// </summary>
    public void showTeleportTargets()
    {
        removeTargets();
        showShipSelectedText(false, currentUnit);
        
        var portals = currentUnit.GetComponent<ShipProfile>().hasPortals;

        //for each enemy ship
        foreach (GCPlayer player in players)
        {
            if (player == currentPlayer) continue;
            foreach (GameObject enemyShip in player.units)
            {
                if (enemyShip.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.MOON)
                    continue;
                var distance = (currentUnit.transform.position - enemyShip.transform.position).sqrMagnitude;
                var shield = enemyShip.GetComponent<ShipProfile>().Shield - countBlastMarkersInContact(enemyShip);
                if (distance <= 10 * 10 && shield <= 0)
                {
                    if ((currentUnit.GetComponent<ShipProfile>().currentHP >= enemyShip.GetComponent<ShipProfile>().currentHP && currentUnit.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                        || (portals && (currentUnit.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter || enemyShip.GetComponent<ShipProfile>().currentHP <= 6)))
                    {
                        availableTargets.Add(enemyShip);
                    }
                }
            }
        }

        // Target lines are pooled under linesToTarget: child i is reused when it exists, otherwise
        // a new line is loaded from Resources and parented there.
        int i = 0;
        linesToTarget.SetActive(true);
        foreach(GameObject target in availableTargets){
            target.GetComponent<CurrentState>().setReticule(orangeColor);
            GCLineRenderer line;
            if(linesToTarget.transform.childCount>i){
                linesToTarget.transform.GetChild(i).gameObject.SetActive(true);
                line = linesToTarget.transform.GetChild(i).gameObject.GetComponent<GCLineRenderer>();
            }
            else{
                GameObject newLine = (GameObject)Instantiate(Resources.Load("UI/lineTarget"));
                newLine.transform.SetParent(linesToTarget.transform);
                newLine.transform.SetAsFirstSibling();
                line = newLine.GetComponent<GCLineRenderer>();
            }

            // Both line ends are raised 0.05 units along the unit's up axis.
            line.points[0] = currentUnit.transform.position+currentUnit.transform.up*0.05f;
            line.points[1] = target.transform.position+currentUnit.transform.up*0.05f;
            i++;
        }

		shipUI.displayHoldFire();

        // With no legal target the teleport action ends at once and the turn moves on.
        if (availableTargets.Count == 0)
        {
            shipTeleportActionTaken(currentUnit);
        }
        
    }

    /// <summary>
    /// Selects a teleport target: clears the previous selection, focuses the camera, decides
    /// whether the attack is hand-to-hand, and either opens the teleport UI or cancels the action.
    /// </summary>
    public void targetTeleport(GameObject target)
    {
        if (targettedShip != null && targettedShip.GetComponent<ShipProfile>() != null)
        {
            targettedShip.GetComponent<CurrentState>().Unselect();
        }
        targettedShip = target;
        showShipSelectedText(true, target);
		uiManager.switchToTargetButtons(true);

        if (target.CompareTag("ship"))
        {
            // For ships, the camera aims at the midpoint between the root and its modele3D child.
            updateCamPosition((target.transform.position + target.transform.Find("modele3D").position) / 2);
        }
        else
        {
            updateCamPosition(target.transform.position);
        }
        changeZoomLevel(cameraZoom.close, false);

        // The attack counts as hand-to-hand when the unit has fewer HP than the target or is an
        // escorter, braced, at halved firepower or crippled.
        bool handToHand = false;
        if (currentUnit.GetComponent<ShipProfile>().currentHP < target.GetComponent<ShipProfile>().currentHP
          || currentUnit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter
          || currentUnit.GetComponent<ShipProfile>().Braced
          || currentUnit.GetComponent<ShipProfile>().FirepowerHalved
          || currentUnit.GetComponent<ShipProfile>().Crippled)
        {
            handToHand = true;
        }

        shipUI.hideAllSubs();

        // A hand-to-hand case with neither portals nor terminators cannot be carried out, so the
        // action is spent without an attack.
        if (handToHand && !currentUnit.GetComponent<ShipProfile>().hasPortals && !currentUnit.GetComponent<ShipProfile>().hasTerminator)
        {
            //cancel action
            shipTeleportActionTaken(currentUnit);
            return;
        }
        else
        {
            shipUI.showTeleportTarget(handToHand);
        }

        // Shows the exam 11 conditions dialogue once; renaming the object makes later
        // GameObject.Find calls fail.
        if (mode.gameModeVar == gameMode.EGameMode.examen && examID == 11
			&& GameObject.Find("dial_conditions") != null){
			dialogueUI.displayDialogue(GameObject.Find("dial_conditions").GetComponent<Dialogue>());
			GameObject.Find("dial_conditions").name = "nothing";
		}
	}

	public void teleportAttack()
	{
        // Stays true until resolveTeleport finishes or exits early.
        teleporting = true;
		// Standard teleport: not a terminator attack, one attack.
		this.gameObject.GetPhotonView().RPC("teleportProcess",PhotonTargets.All,currentUnit.GetPhotonView().viewID,targettedShip.GetPhotonView().viewID,false,1);

        removeTargets();
	}


    public void teleportTerminatorAttack()
    {
        teleporting = true;
        // Terminator teleport: termi is true and it makes two attacks.
        this.gameObject.GetPhotonView().RPC("teleportProcess", PhotonTargets.All, currentUnit.GetPhotonView().viewID, targettedShip.GetPhotonView().viewID, true,2);

        removeTargets();
    }


    public void teleportPortalAttack()
    {
        // A portal attack uses the first dorsal portal weapon; without one the method returns and
        // nothing is sent or marked.
        var portal = currentUnit.GetComponent<ShipProfile>().dorsalWeapons.Find(weap => weap.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.portal);
        if (portal == null) return;
        portal.GetComponent<ShipWeapon>().weaponShot = true;
        teleporting = true;
        // The portal attack counts as termi and makes as many attacks as the weapon's Force.
        this.gameObject.GetPhotonView().RPC("teleportProcess", PhotonTargets.All, currentUnit.GetPhotonView().viewID, targettedShip.GetPhotonView().viewID, true, portal.GetComponent<ShipWeapon>().Force);
        

        removeTargets();
    }

	[PunRPC]
	private void teleportProcess(int teleportShipViewID, int targetShipViewID, bool termi, int attacks){
		GameObject teleportShip = PhotonView.Find(teleportShipViewID).gameObject;
		GameObject targetShip = PhotonView.Find(targetShipViewID).gameObject;
		StartCoroutine(resolveTeleport(teleportShip,targetShip,termi,attacks));
	}

	/// <summary>
	/// Runs on every client: brace choice for the target, portal sound, a boarding splash, the
	/// hit-and-run roll, and then either another teleport or the end of the ship's action.
	/// </summary>
	private IEnumerator resolveTeleport(GameObject teleportShip, GameObject targetShip, bool termi, int attacks){

        Vector3 targetPosition = targetShip.transform.position;

        // Each wait is followed by a check that both ships still exist; if either is gone, input,
        // target, teleport flag and target buttons are reset and the coroutine stops.
        if (!teleportShip || !targetShip)
        {
            this.canAct = true;
            this.targettedShip = null;
            teleporting = false;
            uiManager.switchToTargetButtons(false);
            yield break;
        }

        // Flags the teleporting ship as having started firing.
        teleportShip.GetComponent<CurrentState>().startedFire = true;

        shipUI.hideAllSubs();


		canAct = false;

		// Same brace prompt and waiting logic as in ramming, applied only to the target, with a
		// 1.6-second pause if it braced.
		if(targetShip.GetComponent<ShipProfile>().owner!=null && !targetShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder)){

			targetShip.GetComponent<ShipProfile>().owner.decisionBrace = false;
			updateCamPosition(targetPosition);
			changeZoomLevel(cameraZoom.tactic,false);
			
			if(targetShip.GetComponent<ShipProfile>()!=null && targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN
			   && targetShip.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && !targetShip.GetComponent<ShipProfile>().isHulk){
				targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
				braceShip = targetShip;

                string braceMessage =  targetShip.GetComponent<ShipProfile>().shipName + " " + I2.Loc.ScriptLocalization.UI.teleportBrace;

                if (PhotonNetwork.offlineMode)
                {
                    uiManager.switchBrace(true,braceMessage);
                }
                else if (targetShip.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                {
                    uiManager.switchBrace(true, braceMessage);
                }
                else
                {
                    uiManager.switchWaiting(true);
                }
				while(targetShip.GetComponent<ShipProfile>().owner.hasToTakeDecision){
					yield return null;}
				uiManager.switchWaiting(false);
			}
			if (targetShip.GetComponent<ShipProfile>().owner.decisionBrace){
				yield return new WaitForSeconds(1.6f);}
			
		}



		SFXManager.singleton.source.PlayOneShot( SFXManager.singleton.otherSFX[4] ); //Open portal
		yield return new WaitForSeconds(2f);

        if (!teleportShip || !targetShip)
        {
            this.canAct = true;
            this.targettedShip = null;
            teleporting = false;
            uiManager.switchToTargetButtons(false);
            yield break;
        }

        int spriteID = 0;

        // Faction picks the boarding sound and splash image; a faction not listed here keeps
        // spriteID 0 and plays no sound.
        switch (teleportShip.GetComponent<ShipProfile>().faction)
        {
            case ArmyList.faction.imperium: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]); spriteID = 0; break;
            case ArmyList.faction.tyranids: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[6]); spriteID = 1; break;
            case ArmyList.faction.spaceMarines: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]); spriteID = 2; break;
            case ArmyList.faction.fleshTearer: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]); spriteID = 4; break;
            case ArmyList.faction.necron: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]); spriteID = 5; break;
            case ArmyList.faction.chaos: SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[5]); spriteID = 6; break;
        }

        // A termi attack uses splash 3 unless the ship is necron; portal attacks also pass termi
        // as true.
        if (termi && teleportShip.GetComponent<ShipProfile>().faction != ArmyList.faction.necron)
        {
            spriteID = 3;
        }

		uiBoarding.display(true,spriteID);
		
		yield return new WaitForSeconds(2f);

        if (!teleportShip || !targetShip)
        {
            this.canAct = true;
            this.targettedShip = null;
            teleporting = false;
            uiManager.switchToTargetButtons(false);
            yield break;
        }

        // Only the acting client rolls the hit-and-run attacks, once per attack passed in.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == this.currentPlayer.externalID)
			calculateHitAndRun(targetShip,attacks);

		yield return new WaitForSeconds(2f);

		uiBoarding.hide();

        if (!teleportShip || !targetShip)
        {
            this.canAct = true;
            this.targettedShip = null;
            teleporting = false;
            uiManager.switchToTargetButtons(false);
            yield break;
        }

        this.canAct = true;
		this.targettedShip = null;
		
		// Follow-up on the acting client. A first terminator attack removes the terminators and
		// reopens targets. A standard attack from a ship with terminators or portals sets
		// teleported and reopens targets. Otherwise the action ends. For example, standard then
		// terminator: the second attack finds teleported true and ends the action.
		if(PhotonNetwork.offlineMode || PhotonNetwork.player.ID == this.currentPlayer.externalID){
            if (termi && !teleportShip.GetComponent<CurrentState>().teleported)
            {
                updateCamPosition(currentUnit.transform.position);
                changeZoomLevel(cameraZoom.tactic, true);

                teleportShip.GetComponent<ShipProfile>().hasTerminator = false;
                uiManager.switchToTargetButtons(true);
                showTeleportTargets();
                if (availableTargets.Count <= 0)
                    shipTeleportActionTaken(teleportShip);
            }
            else
            {
                if (!termi && (teleportShip.GetComponent<ShipProfile>().hasTerminator || teleportShip.GetComponent<ShipProfile>().hasPortals))
                {
                    updateCamPosition(currentUnit.transform.position);
                    changeZoomLevel(cameraZoom.tactic, true);

                    teleportShip.GetComponent<CurrentState>().teleported = true;
                    uiManager.switchToTargetButtons(true);
                    showTeleportTargets();
                    if (availableTargets.Count <= 0)
                        shipTeleportActionTaken(teleportShip);
                }
                else
                    shipTeleportActionTaken(teleportShip);
            }
			 
		}

		teleporting = false;
	}

	/// <summary>
	/// Ends the ship's teleport action on all clients through the shipActionTaken RPC, resets
	/// camera and panels, then a human selects the next ship and the AI unselects.
	/// </summary>
	private void shipTeleportActionTaken(GameObject teleportShip){
		uiManager.switchToTargetButtons(false);
		
		this.gameObject.GetPhotonView().RPC("shipActionTaken",PhotonTargets.All,teleportShip.GetPhotonView().viewID);
		
		changeZoomLevel(cameraZoom.tactic,true);
		shipUI.hideAllSubs();

		if(currentPlayer.human) selectNextShip();
		else{
            UnselectShip();
        }
	}

    /// <summary>
    /// Removes reticules from the previous close-range targets, skipping destroyed entries, and
    /// empties the list.
    /// </summary>
    private void removeClose()
    {
        foreach (GameObject target in closeTargets)
        {
			if(target != null) target.GetComponent<CurrentState>().deleteReticule();
        }
        closeTargets.Clear();
    }

	/// <summary>
	/// Finds enemy ships whose colliders overlap the unit's base radius, marks those that can be
	/// boarded, and triggers tyranid spore blasts on contact.
	/// </summary>
	public void calculateBoards(){
        removeClose();
        ShipProfile shipProfile = currentUnit.GetComponent<ShipProfile>();
        // Hulks cannot board; the old reticules were already cleared above.
        if (shipProfile.isHulk) return;
		Collider[] hitColliders = Physics.OverlapSphere(currentUnit.transform.position,  shipProfile.baseSize/2);
        
        foreach (Collider col in hitColliders)
        {
            if (col.gameObject.CompareTag("ship") && col.gameObject.GetComponent<ShipProfile>().owner != currentPlayer)
            {
                ShipProfile enemy = col.gameObject.GetComponent<ShipProfile>();
                // Ships flagged startDown are skipped in scene MS_7, and for AI players in every
                // scene except CH_SM_2 and CH_SM_4.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MS_7" && enemy.startDown)
                    //si MS7, ignorer le pied d'argile
                        continue;
                //Si on est pas Campagne et que le vaisseau est burrowed
                if (enemy.startDown && !currentPlayer.human && (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "CH_SM_2" && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "CH_SM_4" ))                       
                    continue;

                if (enemy.ShipClass == ShipProfile.shipClass.MOON)
                    continue;

                //Si il n'a pas atteint son mouvement obligatoire et qu'il est impliqué dans un abordage ou qu'il peut quand meme tirer
                if ((currentUnit.GetComponent<CurrentState>().movedThisTurn >= shipProfile.MandatorySpeed && !currentUnit.GetComponent<CurrentState>().boarding) || shipProfile.specialCloseAttack())
                {
                    closeTargets.Add(col.gameObject);
                    col.gameObject.GetComponent<CurrentState>().setReticule(orangeColor);
                }

                //Sporocyst explosion
                if (shipProfile.faction == ArmyList.faction.tyranids || enemy.faction == ArmyList.faction.tyranids)
                {
                    //si tout les vaisseaux sont en vie
                    if (!shipProfile.reinforcement && !enemy.reinforcement && !shipsSporeBlasted.Contains(col.gameObject))
                    {
                        if ((shipProfile.faction == ArmyList.faction.tyranids && shipProfile.Shield > 0) ||(enemy.faction == ArmyList.faction.tyranids && enemy.Shield>0))
                        {
                            currentUnit.GetComponent<CurrentState>().provokedUncancellableEvent = true;
                            shipUI.switchInteractionsMvt(true);
                            shipsSporeBlasted.Add(col.gameObject);
							// The blast marker goes on the edge of the unit's base, facing the
							// enemy ship.
							instantiateBlastMarkersAtPosition(currentUnit.transform.position+(col.gameObject.transform.position-currentUnit.transform.position).normalized*currentUnit.GetComponent<ShipProfile>().baseSize/2);

                        }
                    }
                }

            }
        }
	}

	/// <summary>
	/// Creates one networked Boarding object at the origin, then sends its view ID with both ships'
	/// IDs so every client registers it.
	/// </summary>
	public void createOneBoarding()
	{


        shipUI.hideAllSubs();
		changeZoomLevel(cameraZoom.tactic,false);

		GameObject board = PhotonNetwork.Instantiate("Boarding",Vector3.zero,Quaternion.identity,0);
		this.gameObject.GetPhotonView().RPC("initializeBoarding",PhotonTargets.All,board.GetPhotonView().viewID,currentUnit.GetPhotonView().viewID,targettedShip.GetPhotonView().viewID);
	}

	[PunRPC]
	private void initializeBoarding(int boardViewID,int ship1ViewID, int ship2ViewID){

		GameObject board = PhotonView.Find(boardViewID).gameObject;
		GameObject ship1 = PhotonView.Find(ship1ViewID).gameObject;
		GameObject ship2 = PhotonView.Find(ship2ViewID).gameObject;
		// Every client links the boarding to both ships, adds it to boardings, flags both ships as
		// boarding and refreshes their Compass displays.
		board.GetComponent<boarding>().initialize(ship1,ship2);

		boardings.Add(board);
		ship1.GetComponent<CurrentState>().boarding = true;
		ship2.GetComponent<CurrentState>().boarding = true;

		ship1.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
		ship2.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();

	}

	/// <summary>
	/// Starts resolution, on all clients, of the first boarding not yet resolved this turn; if none
	/// is left, nothing is sent.
	/// </summary>
	private void checkNextBoarding(){
		GameObject nextBoarding = boardings.Find(board=> board.GetComponent<boarding>().resolvedThisTurn==false);
		if(nextBoarding!=null){
			this.gameObject.GetPhotonView().RPC("resolveBoarding",PhotonTargets.All,nextBoarding.GetPhotonView().viewID);
		}
	}

	[PunRPC]
	private void resolveBoarding(int boardViewID){
		GameObject board = PhotonView.Find(boardViewID).gameObject;
		StartCoroutine(processBoarding(board));
	}

	/// <summary>
	/// These RPCs copy rolled die values into dice1 and dice2 on every client.
	/// </summary>
	[PunRPC]
	private void syncDice1(int d1){dice1 = d1;}
	[PunRPC]
	private void syncDice2(int d2){dice2 = d2;}

}
