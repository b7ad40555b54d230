/*
 * Runs the order phase for ships. A player picks an order, a leadership dice test decides whether
 * it passes, and the outcome is broadcast to every client. Each order button method checks CanAct,
 * clears it, stores testedOrder, then runs orderTestRoutine followed by an order-specific routine.
 * orderTestRoutine adds bonus dice and Ld from boost cards, calls orderCheck, settles rerolls
 * through the OrderReroll panel, and sets CanAct back to true at its end, which lets the waiting
 * routine go on. On success the order goes through the shipSetOrder RPC to each ship still in the
 * squadron. On failure canGiveOrder is cleared and noOrders sends order 0. The order-check
 * statistics are mirrored to other clients through RPCShareOrderTriedSuccess.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{

	/// <summary>
	/// Sent to PhotonTargets.All, so every client stores the order and shows its popup and sound.
	/// Order 0 only stores the value and refreshes the compass, with no popup or sound.
	/// </summary>
	[PunRPC]
    private void shipSetOrder(int shipViewID, int orderID)
    {
		// PhotonView.Find resolves the view ID sent by the caller into the same ship on this
		// client.
		GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().currentOrder = (orders)orderID;
        if (orderID > 0)
        {
            displayOrder(ship, (orders)orderID);

            // The faction's enum value picks the sound bank. Factions 4 and 6 reuse bank 1 and
            // faction 5 reuses bank 3, so only banks 0 to 3 are read here.
            int soundBank = (int)ship.GetComponent<ShipProfile>().faction;
            if (soundBank == 4 || soundBank == 6) { soundBank = 1; }
            else if (soundBank == 5) { soundBank = 3; }
            // The clip index follows the order ID: order 1 plays clip 0, order 5 plays clip 4.
            int orderNb = orderID - 1;
            if (soundBank == 3)
            {
                // Random.Range with int bounds excludes the maximum, so bank 3 picks clip 0, 1 or
                // 2 whatever order was given.
                orderNb = Random.Range(0, 3);
            }//for tyranids, choice should be random
            // Skipped while the source is busy, so a squadron receiving the same order once per
            // ship plays a single voice line instead of overlapping ones.
            if (!SFXManager.singleton.source.isPlaying) { SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.orderSFX[soundBank].SFXclips[orderNb]); }
            // Order ID 6 also plays a brace clip, and it plays even when the voice line above was
            // skipped.
            if (orderID == 6)
            {
                // Tyranid ships use brace clip 2; every other faction uses clip 0.
                if (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids) { SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.braceSFX[2]); }
                else { SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.braceSFX[0]);  }
            }
        }
        // Runs for every order value, including 0, so the compass also reflects a cleared order.
        ship.transform.Find("Compass").GetComponent<baseUI>().updateData();
    }


	/// <summary>
	/// Spawns the order icon popup in front of the target, facing along the camera's forward
	/// direction. It then slides the popup sideways until it no longer overlaps objects tagged
	/// mapObject.
	/// </summary>
	void displayOrder(GameObject target, orders order){
		Vector3 spawnPoint;
		// Ships are offset from their "modele3D" child and pulled 2 units toward the camera. Any
		// other target is offset from its root and pulled 10 units toward the camera.
		if (target.CompareTag("ship"))
		{
			spawnPoint = target.transform.Find("modele3D").position + target.transform.up * 1f + mainCam.transform.forward * -2f;
		}
		else{
			spawnPoint = target.transform.position + target.transform.up * 1f + mainCam.transform.forward * -10f;
		}
		GameObject tempDamage = Instantiate(damagePrefab, spawnPoint, Quaternion.LookRotation(mainCam.transform.forward * 1f));
		// Sprite index follows the case order: none is 0 and braceForImpact is 6. An order with no
		// case keeps the prefab's own sprite.
		switch (order)
		{
			case orders.none: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[0]; break;
			case orders.allAheadFull: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[1]; break;
			case orders.lockOn: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[2]; break;
			case orders.comeToNewHeading: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[3]; break;
			case orders.reloadOrdnance: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[4]; break;
			case orders.burnRetros: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[5]; break;
			case orders.braceForImpact: tempDamage.transform.Find("Image").gameObject.GetComponent<Image>().sprite = shipUI.orderTextures[6]; break;
		}

		
		List<Collider> collisions = new List<Collider>();
		// Only colliders tagged mapObject within 0.5 of the spawn point count as blocking. The
		// first filter also drops the popup's own collider.
		collisions.AddRange(Physics.OverlapSphere(spawnPoint, 0.5f));
		collisions.RemoveAll(hitCollider => hitCollider.gameObject == tempDamage || !hitCollider.gameObject.CompareTag("mapObject"));
		// Each pass moves 0.6 along the camera's right axis and tests again. For example, two
		// blocking icons in a row push the spawn point 1.2 to the right. The loop ends only when a
		// test finds no mapObject collider.
		while (collisions.Count > 0)
		{
			spawnPoint += mainCam.transform.right.normalized * 0.6f;
			collisions.Clear();
			collisions.AddRange(Physics.OverlapSphere(spawnPoint, 0.5f));
			collisions.RemoveAll(hitCollider => !hitCollider.gameObject.CompareTag("mapObject"));
		}
		// The popup is created before the search and moved to the free spot only once the loop
		// ends.
		tempDamage.transform.position = spawnPoint;
	}

    /// <summary>
    /// Default morale test: 2 dice, shown when the owning player is human or when the caller forces
    /// display.
    /// </summary>
    public bool moraleCheck(GameObject ship, bool forceDisplay = false)
    {
        return moraleCheck(ship, 2, ship.GetComponent<ShipProfile>().owner.human || forceDisplay);
    }

    /// <summary>
    /// Builds the leadership value and returns the result of one Dice.characTest roll. A ship alone
    /// uses its own LeaderShip. A squadron uses the highest LeaderShip among members that are not
    /// outOfSquadron.
    /// </summary>
    public bool moraleCheck(GameObject ship, int diceThrown, bool display)
    {
        int ld = 0;
        if (ship.GetComponent<ShipProfile>().notInSquadron)
        {
            ld = ship.GetComponent<ShipProfile>().LeaderShip;
        }
        else
        {
            foreach (GameObject playership in ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                if (playership.GetComponent<ShipProfile>().LeaderShip > ld && !playership.GetComponent<ShipProfile>().outOfSquadron) { ld = playership.GetComponent<ShipProfile>().LeaderShip;  }
            }
        }
        // A tyranid ship that is not a hive ship ignores its own Ld and takes the value from
        // hiveShipInRange: the nearest friendly hive ship's Ld, or 7.
        if (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids && ship.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.HIVESHIP)
        {
            ld = hiveShipInRange(ship);
        }
		// Dice appear beside the ship, on the side facing the camera's position projected to
		// height 0, at half the base size plus 2. A base size of 4 puts them 4 units from the
		// ship's centre.
		Vector3 pos = ship.transform.position + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - ship.transform.position).normalized * (ship.GetComponent<ShipProfile>().baseSize / 2f + 2f);
        bool temp = Dice.characTest(6, diceThrown, ld - radiationMalus, display, mode.gameModeVar == gameMode.EGameMode.examen, pos);
        // Started on the coroutineHolder component, so the dice fade 1 second later without the
        // caller waiting for it.
        gameObject.GetComponent<coroutineHolder>().StartCoroutine(waitBeforeHidingDice());
        return temp;
    }

    private IEnumerator waitBeforeHidingDice()
    {
        yield return new WaitForSeconds(1.0f);
        DiceUI.singleton.fadeAllDice(true);
    }
	/// <summary>
	/// Applies counter deltas received from the acting client. orderCheck sends (n, 1, 0) for every
	/// attempt and (n, 0, 1) for every pass, so other clients keep the same totals.
	/// </summary>
	[PunRPC]
    void RPCShareOrderTriedSuccess(int nbplayer, int tried, int success)
    {
        statsData.playersData[nbplayer].numberOfOrders += tried;
        statsData.playersData[nbplayer].numberOfOrdersPassed += success;
    }
    /// <summary>
    /// Rolls one order test and returns whether it passed. Each call counts as one attempt, so
    /// rerolls and the elite command roll add attempts too. cheat is passed on to Dice.characTest.
    /// </summary>
    public bool orderCheck(GameObject ship, bool cheat = false)
    {
        int ld = 0;
        int extraPenalty = 0;
        // Statistics slot 0 belongs to the ship owned by originalP1; any other owner uses slot 1.
        int n = ship.GetComponent<ShipProfile>().owner == originalP1 ? 0 : 1;
        statsData.playersData[n].numberOfOrders++;
		gameObject.GetPhotonView().RPC("RPCShareOrderTriedSuccess", PhotonTargets.Others, n, 1, 0);
        if (ship.GetComponent<ShipProfile>().notInSquadron)
        {
            // A lone ship loses 1 Ld when it touches at least one blast marker, unless it is
            // necron or carries the logic engine card.
            if (ship.GetComponent<ShipProfile>().faction != ArmyList.faction.necron 
                && !ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.ship5_logicEngine) 
                && countBlastMarkersInContact(ship) > 0) { extraPenalty--; }
            ld = ship.GetComponent<ShipProfile>().LeaderShip;
        }
        else {
            foreach (GameObject playership in ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
            {
                // The extraPenalty == 0 check limits the squadron blast-marker penalty to a single
                // -1, however many members are in contact. Members that are outOfSquadron count
                // neither for this penalty nor for the highest Ld.
                if (extraPenalty == 0
                    && playership.GetComponent<ShipProfile>().faction != ArmyList.faction.necron 
                    && !playership.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.ship5_logicEngine) 
                    && countBlastMarkersInContact(playership) > 0
                    && !playership.GetComponent<ShipProfile>().outOfSquadron) { extraPenalty--; }
                if (playership.GetComponent<ShipProfile>().LeaderShip > ld && !playership.GetComponent<ShipProfile>().outOfSquadron) { ld = playership.GetComponent<ShipProfile>().LeaderShip; }
            }
        }
        // Each opposing player adds at most once, because of the break. The first unit with an
        // order that is not a SHROUD, or is a crippled one, adds +1, or +2 if the tested ship has
        // the sensor card. It adds one more if currentPlayer.hasAShroud().
        foreach (GCPlayer pl in players)
        {
            if (pl == currentPlayer){continue; }
            foreach (GameObject playerUnit in pl.units)
            {
                if (playerUnit.GetComponent<ShipProfile>().currentOrder != orders.none)
                {
                    if (playerUnit.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.SHROUD
                        || playerUnit.GetComponent<ShipProfile>().Crippled)
                    {
                        extraPenalty += ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.ship1_sensor) ? 2 : 1;
                        if (currentPlayer.hasAShroud()) { extraPenalty++; }
                        break;
                    }
                }
            }
        }
        // Final Ld is clamped to 0..10. Example: Ld 8, blast contact -1, one opponent adding +2,
        // radiationMalus 0, bonusLD 1 gives 10. Starting from Ld 9 the sum is 11, clamped to 10.
        ld = Mathf.Clamp(ld + extraPenalty - radiationMalus + bonusLD, 0, 10);
		Vector3 pos = ship.transform.position + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - ship.transform.position).normalized * (ship.GetComponent<ShipProfile>().baseSize / 2f + 2f);
		// In synaptic control mode with a target ship, the dice are drawn beside that target ship
		// instead of the ship being tested.
		if (synapticControlMode && targettedShip != null)
		{
			pos = targettedShip.transform.position + (new Vector3(mainCam.transform.position.x, 0, mainCam.transform.position.z) - targettedShip.transform.position).normalized * (targettedShip.GetComponent<ShipProfile>().baseSize / 2f + 2f);
		}
		// Rolls 2 dice plus the bonusDice set by orderTestRoutine. The dice are shown only to
		// human owners.
		bool temp = Dice.characTest(6, 2 + bonusDice, ld, ship.GetComponent<ShipProfile>().owner.human,
			mode.gameModeVar == gameMode.EGameMode.examen || cheat, 2, pos);
        if (temp)
        {
            statsData.playersData[n].numberOfOrdersPassed++;
            gameObject.GetPhotonView().RPC("RPCShareOrderTriedSuccess", PhotonTargets.Others, n, 0, 1);
        }
        return temp;
    }

    /// <summary>
    /// Returns the LeaderShip of the nearest hive ship with the same owner within 45 units. It
    /// returns 7 when there is none, or when the ship has the synapseSevered critical damage.
    /// </summary>
    public int hiveShipInRange(GameObject ship)
    {
        // OverlapSphere returns colliders that only touch the sphere, so the centre distance is
        // checked again below. 2025 is 45 squared, so squared distances are compared without a
        // square root.
        Collider[] cols = Physics.OverlapSphere(ship.transform.position, 45f);
        List<GameObject> hiveShips = new List<GameObject>();
        foreach (Collider col in cols)
        {
            if (col.gameObject.CompareTag("ship") && col.gameObject.GetComponent<ShipProfile>().owner == ship.GetComponent<ShipProfile>().owner && col.gameObject.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.HIVESHIP )
            {
                if ((col.gameObject.transform.position - ship.transform.position).sqrMagnitude <= 2025f) {
                    hiveShips.Add(col.gameObject);
                }
            }
        }
        if (hiveShips.Count > 0 && ! ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.synapseSevered))
        {
            // Sorted by squared distance from the tested ship, nearest first, so index 0 is the
            // closest hive ship.
            hiveShips.Sort(delegate (GameObject ship1, GameObject ship2) {
                return (ship.transform.position - ship1.transform.position).sqrMagnitude.CompareTo((ship.transform.position - ship2.transform.position).sqrMagnitude);
            });
            return hiveShips[0].GetComponent<ShipProfile>().LeaderShip;
        }
        else
        {
            return 7;
        }
    }

	

	/// <summary>
	/// Runs the whole test for testedOrder and leaves the result in orderSuccess. Each button
	/// method sets orderSuccess to false before starting it. Every path ends by setting CanAct to
	/// true, which releases the routine waiting after it.
	/// </summary>
	IEnumerator orderTestRoutine(GameObject ship)
    {
        // A tyranid ship whose instinctive behaviour was already bypassed passes at once, with no
        // roll and no statistics entry.
        if (ship.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids && ship.GetComponent<CurrentState>().instinctiveBehaviourBypassed)
        {
            orderSuccess = true;
			CanAct = true;
            yield break;
        }


        // bonusDice and bonusLD are fields read by orderCheck, so they are reset for each test and
        // then rebuilt from the ship's boost cards for this order only.
        bonusDice = 0;
        bonusLD = 0;
        if (ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.engine4_arrester))
        {
            if (testedOrder == orders.burnRetros || testedOrder == orders.comeToNewHeading) { bonusLD += 1; }
        }

        if ((ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.weapon4_autoLoaders) && testedOrder == orders.reloadOrdnance)) { bonusLD += 1; }

		if ((ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.weapon5_fireControl) && testedOrder == orders.lockOn)) { bonusLD += 1; }

		if ((ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew1_gunnery) && testedOrder == orders.lockOn)) { bonusDice += 1; }

        if (ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew2_engines))
        {
            if (testedOrder == orders.burnRetros || testedOrder == orders.allAheadFull) { bonusDice += 1; }
        }

        if ((ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew3_trimsman) && testedOrder == orders.comeToNewHeading)) { bonusDice += 1; }


        bool success = orderCheck(ship);

        // Leaves the dice on screen for 1.6 seconds before fading them.
        yield return new WaitForSeconds(1.6f);

        DiceUI.singleton.fadeAllDice(true);
        if (success)
        {
            orderSuccess = true;
        }
        else if (ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew6_elitCommand))
        {
            orderCheck(ship, true);
            ship.GetComponent<ShipProfile>().boostCards.Remove(ShipProfile.EBoostCard.crew6_elitCommand);
            orderSuccess = true;
            yield return new WaitForSeconds(0.5f);
        }
        else if (ship.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew5_discipline))
        {
            // The discipline card offers a reroll through the OrderReroll panel. The coroutine
            // polls each frame until orderReroll or orderAcceptFailure clears hasToTakeDecision,
            // and those handlers set orderSuccess.
            currentPlayer.hasToTakeDecision = true;
            currentPlayer.decisionBrace = false;
            uiManager.gameObject.transform.Find("OrderReroll").gameObject.SetActive(true);
            uiManager.gameObject.transform.Find("OrderReroll").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("cardName/crew_5") + "\n" + ScriptLocalization.Get("cardDescription/crew_5");

            while (currentPlayer.hasToTakeDecision)
            {
                yield return null;
            }
            // decisionBrace is true only after orderReroll, so the extra 1.6 seconds shows the new
            // dice. An accepted failure fades at once.
            if (currentPlayer.decisionBrace)
            {
                yield return new WaitForSeconds(1.6f);
            }
            DiceUI.singleton.fadeAllDice(true);

        }
        else if (currentPlayer.orderReroll > 0)
        {
            currentPlayer.hasToTakeDecision = true;
            currentPlayer.decisionBrace = false;
            uiManager.gameObject.transform.Find("OrderReroll").gameObject.SetActive(true);
            uiManager.gameObject.transform.Find("OrderReroll").Find("Text").gameObject.GetComponent<Text>().text = currentPlayer.orderReroll + " " + ScriptLocalization.UI.commandReroll;

            while (currentPlayer.hasToTakeDecision)
            {
                yield return null;
            }
            if (currentPlayer.decisionBrace)
            {
                yield return new WaitForSeconds(1.6f);
            }
            DiceUI.singleton.fadeAllDice(true);
        }
        else
        {
            // No reroll source is left, so the failure stands.
            orderSuccess = false;
        }

		CanAct = true;
    }

    /// <summary>
    /// Called from the OrderReroll panel to keep the failed roll. In synaptic control mode the
    /// failure goes to byPassFailed instead of orderSuccess.
    /// </summary>
    public void orderAcceptFailure()
    {
        if (synapticControlMode) { byPassFailed(); }
        else orderSuccess = false;
        // Clearing hasToTakeDecision ends the wait loop in orderTestRoutine. decisionBrace stays
        // false, so there is no extra delay before the dice fade.
        currentPlayer.decisionBrace = false;
        currentPlayer.hasToTakeDecision = false;
        uiManager.gameObject.transform.Find("OrderReroll").gameObject.SetActive(false);
    }

    /// <summary>
    /// Called from the OrderReroll panel. It spends the discipline card if currentUnit still holds
    /// one, otherwise one command reroll, then tests again through orderCheck.
    /// </summary>
    public void orderReroll()
    {
        if (currentUnit.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew5_discipline))
        {
            currentUnit.GetComponent<ShipProfile>().boostCards.Remove(ShipProfile.EBoostCard.crew5_discipline);
        }
        else
        {
            currentPlayer.orderReroll--;
        }
		if (synapticControlMode)
		{
			if (orderCheck(currentUnit))
			{
				byPassSuccess();
			}
			else
			{
				byPassFailed();
			}
		}
		else orderSuccess = orderCheck(currentUnit);
		// Tells orderTestRoutine to keep the reroll dice visible for 1.6 seconds before fading
		// them.
		currentPlayer.decisionBrace = true;
        currentPlayer.hasToTakeDecision = false;
        uiManager.gameObject.transform.Find("OrderReroll").gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends order giving with order 0, for the whole active squadron or for the lone ship, then
    /// moves to movement. The CanAct check ignores it while an order test is still running.
    /// </summary>
    public void noOrders()
    {
		if (!CanAct)
		{
			return;
		}
        currentPlayer.hasToTakeDecision = false;
		if (currentUnit.GetComponent<ShipProfile>().squadron != null)
		{
			foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
			{
				if (!playership.GetComponent<ShipProfile>().outOfSquadron) {
					gameObject.GetPhotonView().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 0);
                }
			}
			// orderGiven on the squadron is set even when every member was skipped as
			// outOfSquadron.
			currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
		}
		else
		{
			gameObject.GetPhotonView().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 0);
        }
		givingOrder = false;
        ShowMovement(currentUnit);
        shipUI.switchFromOrderToMvtMode();
    }


	/// <summary>
	/// Each order button method follows the same pattern: return if a test is running, block
	/// further input, start with a failed result, record the order so orderTestRoutine applies the
	/// right boost cards, then run the test and its follow-up.
	/// </summary>
	public void orderBurnRetros()
	{
		if (!CanAct)
		{
			return;
		}
		CanAct = false;
        orderSuccess = false;
        testedOrder = orders.burnRetros;
        StartCoroutine(preRoutineBurnRetros());
	}

    /// <summary>
    /// StartCoroutine by name lets orderTestRoutine take currentUnit as its argument. Yielding on
    /// it makes the apply routine start only after the test coroutine has finished.
    /// </summary>
    public IEnumerator preRoutineBurnRetros()
    {
        yield return StartCoroutine("orderTestRoutine", currentUnit);
        yield return StartCoroutine("routineBurnRetros");
    }

    /// <summary>
    /// Applies the result once CanAct is true again. On success it sends order 2 to each ship still
    /// in the squadron, or to the lone ship. On failure it blocks further orders and falls back to
    /// noOrders.
    /// </summary>
    public IEnumerator routineBurnRetros()
    {
        while (!CanAct)
        {
            yield return null;
        }
        if (orderSuccess)
        {
            if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    if (!playership.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 2);
                    }
                }
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
            }
            else
            {
                GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 2);
            }
            givingOrder = false;
            ShowMovement(currentUnit);
            shipUI.switchFromOrderToMvtMode();
        }
        else
        {
            // noOrders returns at once while CanAct is false. This call works because CanAct was
            // set to true at the end of orderTestRoutine.
            currentPlayer.canGiveOrder = false;
            noOrders();
        }
    }

	public void orderAllAhead()
	{
		if (!CanAct)
		{
			return;
		}
		CanAct = false;
        orderSuccess = false;
        testedOrder = orders.allAheadFull;
        StartCoroutine(preRoutineAllAhead());
    }

    public IEnumerator preRoutineAllAhead()
    {
        yield return StartCoroutine("orderTestRoutine", currentUnit);
        yield return StartCoroutine("routineAllAhead");
    }

    /// <summary>
    /// Same flow as routineBurnRetros with order 1. It also rolls the extra move distance and sets
    /// the hasTurned state.
    /// </summary>
    public IEnumerator routineAllAhead()
    {
        while (!CanAct)
        {
            yield return null;
        }
        if (orderSuccess)
        {
            int tempRoll;
            // Necrons roll cumulatedDices(6, 1) times 10. Other factions roll cumulatedDices(6,
            // 4), add one more die for DAUNTLESS or SLAUGHTER, and two more with the secondary
            // reactors card. The roll is made once and shared by the whole squadron.
            if (currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.necron) { tempRoll = Dice.cumulatedDices(6, 1) * 10; }
            else { tempRoll = Dice.cumulatedDices(6, 4) + ((currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.DAUNTLESS || currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.SLAUGHTER) ? Dice.cumulatedDices(6) : 0); if (currentUnit.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.engine1_secReactors)) { tempRoll += Dice.cumulatedDices(6, 2); }
            }
			if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    if (!playership.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 1);
                        playership.GetComponent<ShipProfile>().allAheadDistance = tempRoll;
                        // hasTurned is set true for every faction except necrons.
                        playership.GetComponent<CurrentState>().hasTurned = ! (currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.necron);
                    }
                }
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
            }
            else
            {
                GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 1);
                currentUnit.GetComponent<ShipProfile>().allAheadDistance = tempRoll;
                currentUnit.GetComponent<CurrentState>().hasTurned = !(currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.necron);
            }
            givingOrder = false;
            ShowMovement(currentUnit);
            shipUI.switchFromOrderToMvtMode();
            // For a human non-necron player, moveMax is called right after switching to movement.
            if (currentPlayer.human && currentUnit.GetComponent<ShipProfile>().faction != ArmyList.faction.necron) moveMax();
        }
        else
        {
            currentPlayer.canGiveOrder = false;
            noOrders();
        }
    }

	public void orderNewHeading()
	{
		if (!CanAct)
		{
			return;
		}
		CanAct = false;
        orderSuccess = false;
        testedOrder = orders.comeToNewHeading;
        StartCoroutine(preRoutineNewHeading());
    }

    public IEnumerator preRoutineNewHeading()
    {
        yield return StartCoroutine("orderTestRoutine", currentUnit);
        yield return StartCoroutine("routineNewHeading");
    }

    /// <summary>
    /// Same flow with order 3. On success hasTurnedBis is reset to false on each ship that receives
    /// the order.
    /// </summary>
    public IEnumerator routineNewHeading()
    {
        while (!CanAct)
        {
            yield return null;
        }
        if (orderSuccess)
        {
			if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    if (!playership.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 3);
                        playership.GetComponent<CurrentState>().hasTurnedBis = false;
                    }
                }
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
            }
            else
            {
                GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 3);
                currentUnit.GetComponent<CurrentState>().hasTurnedBis = false;
            }
            givingOrder = false;
            ShowMovement(currentUnit);
            shipUI.switchFromOrderToMvtMode();
        }
        else
        {
            currentPlayer.canGiveOrder = false;
            noOrders();
        }
    }

	public void orderLockOn()
	{
		if (!CanAct)
		{
			return;
		}
		CanAct = false;
        orderSuccess = false;
        testedOrder = orders.lockOn;
        StartCoroutine(preRoutineLockOn());
    }

    public IEnumerator preRoutineLockOn()
    {
        yield return StartCoroutine("orderTestRoutine", currentUnit);
        yield return StartCoroutine("routineLockOn");
    }

    /// <summary>
    /// Same flow with order 4, with no other ship state changed.
    /// </summary>
    public IEnumerator routineLockOn()
    {
        while (!CanAct)
        {
            yield return null;
        }
        if (orderSuccess)
        {
			if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    if (!playership.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 4);
                    }
                }
                currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
            }
            else
            {
                GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 4);
            }
            givingOrder = false;
            ShowMovement(currentUnit);
            shipUI.switchFromOrderToMvtMode();
        }
        else
        {
            currentPlayer.canGiveOrder = false;
            noOrders();
        }
    }

	public void orderReload(){
		if (!CanAct)
		{
			return;
		}
		CanAct = false;
        orderSuccess = false;
        testedOrder = orders.reloadOrdnance;
        StartCoroutine(preRoutineReload());
    }

    public IEnumerator preRoutineReload()
    {
        yield return StartCoroutine("orderTestRoutine", currentUnit);
        yield return StartCoroutine("routineReload");
    }

    /// <summary>
    /// Same flow with order 5. On success needReload is cleared on every weapon in the front,
    /// starboard, portside and dorsal lists of each ship that receives the order.
    /// </summary>
    public IEnumerator routineReload()
    {
        while (!CanAct)
        {
            yield return null;
        }
        if (orderSuccess)
        {
			if (currentUnit.GetComponent<ShipProfile>().squadron != null)
            {
                foreach (GameObject playership in currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                {
                    if (!playership.GetComponent<ShipProfile>().outOfSquadron)
                    {
                        GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, playership.GetPhotonView().viewID, 5);
                        //mark as loaded
                        foreach (GameObject weapon in playership.GetComponent<ShipProfile>().frontWeapons)
                        {
                            weapon.GetComponent<ShipWeapon>().needReload = false;
                        }
                        foreach (GameObject weapon in playership.GetComponent<ShipProfile>().starboardWeapons)
                        {
                            weapon.GetComponent<ShipWeapon>().needReload = false;
                        }
                        foreach (GameObject weapon in playership.GetComponent<ShipProfile>().portsideWeapons)
                        {
                            weapon.GetComponent<ShipWeapon>().needReload = false;
                        }
                        foreach (GameObject weapon in playership.GetComponent<ShipProfile>().dorsalWeapons)
                        {
                            weapon.GetComponent<ShipWeapon>().needReload = false;
                        }
                    }
					// This line sits outside the outOfSquadron check, so hasToReload is cleared on
					// every ship in the squadron list, including detached ones whose weapons were
					// left unchanged.
					playership.GetComponent<ShipProfile>().hasToReload = false;
                }
				currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().orderGiven = true;
            }
            else
            {
                GetComponent<PhotonView>().RPC("shipSetOrder", PhotonTargets.All, currentUnit.GetPhotonView().viewID, 5);
                foreach (GameObject weapon in currentUnit.GetComponent<ShipProfile>().frontWeapons)
                {
                    weapon.GetComponent<ShipWeapon>().needReload = false;
                }
                foreach (GameObject weapon in currentUnit.GetComponent<ShipProfile>().starboardWeapons)
                {
                    weapon.GetComponent<ShipWeapon>().needReload = false;
                }
                foreach (GameObject weapon in currentUnit.GetComponent<ShipProfile>().portsideWeapons)
                {
                    weapon.GetComponent<ShipWeapon>().needReload = false;
                }
                foreach (GameObject weapon in currentUnit.GetComponent<ShipProfile>().dorsalWeapons)
                {
                    weapon.GetComponent<ShipWeapon>().needReload = false;
                }
				currentUnit.GetComponent<ShipProfile>().hasToReload = false;
			}
            givingOrder = false;
            ShowMovement(currentUnit);
            shipUI.switchFromOrderToMvtMode();
        }
        else
        {
            currentPlayer.canGiveOrder = false;
            noOrders();
        }
    }
	
	/// <summary>
	/// In turn phase 3 orderAllIsLost handles the brace. Otherwise it records braceForImpact as the
	/// tested order, calls uiManager.switchBrace and starts routineBrace. Unlike the other order
	/// methods it neither checks nor clears CanAct.
	/// </summary>
	public void orderBrace(){
		if (turnPhase == 3) { orderAllIsLost();}
        else
        {
            testedOrder = orders.braceForImpact;
            uiManager.switchBrace(false, string.Empty);
            StartCoroutine(routineBrace());
        }
    }
}
