/*
 * Resolves damage outcomes for ships and ordnance waves, and plays the matching visual and sound
 * feedback. Area explosions roll hits for each ship or ordnance in range. Ships are then passed to
 * calculateDamage and ordnance to the networked inflictDamage RPC. Catastrophic results either
 * turn a ship into a hulk or spawn a blast and remove it through removeShip. Repairs run as a
 * coroutine that waits on the shared repairedDamages counter, which removeCriticalRPC lowers; it
 * then applies fire damage through burn before releasing CanAct. The display methods are Photon
 * RPCs that look targets up by view ID and start coroutines spawning effects on the hit side of
 * the model.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Classe gérant une parties du jeu et les interactions entre les principales parties de celui-ci: UI, Navigation des unités, Armements etc... Cela implique des relations systématiques avec les autres classes qui définissent les caractéristiques des joueurs, des armées, des forces armées, des unités etc...
/// </summary>
public partial class GameManager : Photon.MonoBehaviour{

	//on appelle cette fonction quand un Héros ou quelque chose explose.
	//même fonctionnement que pour les missiles
	void calculateExplosion(GameObject explodingShip, int range, int power, int weaponTypeDamage = 0){
		// Collects every collider within range of the exploding object's position.
		// weaponTypeDamage selects the hit test: type 2 tests against armour facing the blast, any
		// other type against a fixed value.
		Debug.Log ("Explosion of type " + weaponTypeDamage + " and radius " + range);
		// a. Find all spherecast objects
		Collider[] hitColliders = Physics.OverlapSphere( explodingShip.transform.position, range );
		// Holds the ships and ordnance waves already damaged, so a ship with several colliders, or
		// a wave with several members in range, takes damage only once per explosion.
		List<GameObject> wavesImpacted = new List<GameObject>();
		// b. Loop through array
		foreach(Collider h in hitColliders){
			// Skips the exploding object itself, anything not tagged ordnance or ship, objects on
			// layer 11 and objects tagged modeleShip.
			if (h.gameObject == explodingShip || (!h.gameObject.CompareTag ("ordnance") && !h.gameObject.CompareTag ("ship")) || h.gameObject.layer == 11 || h.gameObject.CompareTag("modeleShip")) {
				continue;
			} else
				Debug.Log (h.gameObject.name + " is in the explosion radius and will get incoming damage force " + power);

			int hits = 0;

			// Type 2: ordnance always tests against 6, while ships use FrontArmor when sideShot
			// reports the blast coming from the front and Armor otherwise.
			if (weaponTypeDamage == 2) {
				GameManager.shipSide incomingSide = sideShot (h.gameObject, explodingShip);
				int perforation = h.gameObject.CompareTag ("ordnance") ? 6 : ((incomingSide == GameManager.shipSide.front) ? h.gameObject.GetComponent<ShipProfile>().FrontArmor : h.gameObject.GetComponent<ShipProfile>().Armor);
				hits = Dice.multipleSingleTest (6, power, perforation, false, null);
			} else {
				// Every other type tests against a fixed 4, whatever the target.
				hits = Dice.multipleSingleTest (6, power, 4, false, null);
			}


			Debug.Log ("Ship took hits : " + hits);
			// Ships go through calculateDamage locally. The flags come from the type (type 2 sets
			// the fourth flag; type 1 sets the fifth and clears the sixth), and the direction runs
			// from the target toward the blast centre.
			if (h.gameObject.CompareTag ("ship") && hits > 0 && !wavesImpacted.Contains(h.gameObject)) {
				wavesImpacted.Add (h.gameObject);
				calculateDamage (h.gameObject, hits, false, weaponTypeDamage == 2, weaponTypeDamage == 1, !(weaponTypeDamage == 1), explodingShip.transform.position - h.gameObject.transform.position, 0);
			} else if (h.gameObject.CompareTag ("ordnance") && hits > 0 && !wavesImpacted.Contains(h.gameObject.GetComponent<OrdnanceProfile>().wave)) {
				// Ordnance is deduplicated by its wave object, and the damage is sent to every
				// client through inflictDamage, keyed by the ordnance view ID.
				wavesImpacted.Add(h.gameObject.GetComponent<OrdnanceProfile> ().wave);
				GetComponent<PhotonView>().RPC ("inflictDamage", PhotonTargets.All, new object[] {h.gameObject.GetComponent<PhotonView>().viewID, hits,0,0,false});
			}
		}
	}

	/// <summary>
	/// Applies a catastrophic result on each client to the ship with the given view ID; every call,
	/// unknown IDs included, first resets its order to none. IDs 1 and 2 keep the ship as a
	/// drifting or blazing hulk, while 3 and 4 play a plasma or warp blast and remove the ship.
	/// </summary>
	[PunRPC]
	void inflictCatastrophic(int targetViewID,int cataID){
		GameObject ship = PhotonView.Find (targetViewID).gameObject;
		ship.GetComponent<ShipProfile> ().currentOrder = GameManager.orders.none;
		switch (cataID) {
		case 1:
			// The hulk loses all its critical damages, and the compass UI is refreshed after the
			// category change so it shows the new state.
			ship.GetComponent<ShipProfile> ().criticalDamages.Clear ();
			ship.GetComponent<ShipProfile> ().ShipCategory = ShipProfile.shipCategory.driftingHulk;
			ship.transform.Find ("Compass").gameObject.GetComponent<baseUI> ().updateData ();
			// Destroying Flash children while indexing up to childCount works because Unity's
			// Destroy only takes effect at the end of the frame, so indices stay stable during the
			// loop.
			for (int i = 0; i < ship.transform.Find ("modele3D").childCount; i++) {
				if (ship.transform.Find ("modele3D").GetChild (i).gameObject.name.StartsWith ("Flash")) {
					Destroy(ship.transform.Find ("modele3D").GetChild (i).gameObject);
				}
			}
			// A hulk leaves its squadron: its circle marker is removed, the squadron drops it and
			// redraws its lines, and the ship's reference to the squadron is cleared.
			if (ship.GetComponent<ShipProfile> ().squadron != null) {
				if (ship.transform.Find ("squadronCircle"))
					Destroy (ship.transform.Find ("squadronCircle").gameObject);
				ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships.Remove (ship);
				ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().updateLines ();
				ship.GetComponent<ShipProfile> ().squadron = null;
			}
			break;
		case 2:
			// Same steps as case 1, with the blazing hulk category.
			ship.GetComponent<ShipProfile> ().criticalDamages.Clear ();
			ship.GetComponent<ShipProfile> ().ShipCategory = ShipProfile.shipCategory.blazingHulk;
			ship.transform.Find ("Compass").gameObject.GetComponent<baseUI> ().updateData ();
			for (int i = 0; i < ship.transform.Find ("modele3D").childCount; i++) {
				if (ship.transform.Find ("modele3D").GetChild (i).gameObject.name.StartsWith ("Flash")) {
					Destroy(ship.transform.Find ("modele3D").GetChild (i).gameObject);
				}
			}
			if (ship.GetComponent<ShipProfile> ().squadron != null) {
				if (ship.transform.Find ("squadronCircle"))
					Destroy (ship.transform.Find ("squadronCircle").gameObject);
				ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships.Remove (ship);
				ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().updateLines ();
				ship.GetComponent<ShipProfile> ().squadron = null;
			}
			break;
		case 3:

			// Tyranid ships get their own blast effect. The effect is spawned at the model's
			// position before removeShip destroys the ship.
			if (ship.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				Instantiate (Resources.Load<GameObject> ("explosions/FX_plasma_exp_tyranid"), ship.transform.Find ("modele3D").position, ship.transform.rotation);
			} else {
				Instantiate (Resources.Load<GameObject> ("explosions/FX_plasma_exp"), ship.transform.Find ("modele3D").position, ship.transform.rotation);
			}
			removeShip (ship);
			break;
		case 4:

			// Warp blast variant of case 3, chosen by faction in the same way.
			if (ship.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				Instantiate (Resources.Load<GameObject> ("explosions/FX_warp_exp_tyranid"), ship.transform.Find ("modele3D").position, ship.transform.rotation);
			} else {
				Instantiate (Resources.Load<GameObject> ("explosions/FX_warp_exp"), ship.transform.Find ("modele3D").position, ship.transform.rotation);
			}
			removeShip (ship);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Supprime un vaisseau du jeu
	/// </summary>
	/// <param name="ship">Vaisseau à supprimer du jeu</param>
	void removeShip (GameObject ship){

		// A null or already destroyed ship is ignored, since Unity compares destroyed objects
		// equal to null.
		if (ship == null)
			return;
		// If the ship being removed is the selected unit, it is deselected. During phase 0 with an
		// AI behaviour present, movement is also aborted and marked as finished, and selectTimer
		// is set to 2.
		if (currentUnit != null && currentUnit == ship) {
			if(turnPhase == 0 && AI_Behaviour){
				abortMove = true;
				AI_Behaviour.FinishedMoving = true;
				movementOver = true;
				selectTimer = 2;
			}
			UnselectShip ();
		}
		// Only the first player listing the ship loses it, because the loop stops there.
		for (int i = 0; i < players.Count; i++) {
			if (players [i].units.Contains (ship)) {
				players [i].units.Remove (ship);
				break;
			}
		}
		if(shipsToNoOne.Contains(ship))
			shipsToNoOne.Remove (ship);
		// The ship is taken out of its squadron and the squadron's lines are redrawn before the
		// object is destroyed.
		if (ship.GetComponent<ShipProfile> ().squadron != null) {
			ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().ships.Remove (ship);
			ship.GetComponent<ShipProfile> ().squadron.GetComponent<Squadron> ().updateLines ();
		}
		Destroy (ship);
	}
	/// <summary>
	/// Supprime une vague 
	/// </summary>
	/// <param name="ordnance">Vague à supprimer du jeu</param>
	void removeOrdnance (GameObject ordnance){
		if (ordnance == null)
			return;
		// In the MS_2 scene, each player-one destruction objective that lists this ordnance as a
		// target counts one more destroyed target.
		if (SceneManager.GetActiveScene ().name == "MS_2") {
			foreach(missionObjective mo in mission.player1objectives){
				if (mo.objType == missionObjective.objectiveType.destruction) {
					if (mo.objectiveTargets.Contains (ordnance))
						mo.targetCount++;
				}
			}
		}
		if (currentUnit != null && currentUnit == ordnance) {
			UnselectShip ();
		}
		// Removes the wave from the first player that holds it.
		for (int i = 0; i < players.Count; i++) {
			if (players [i].ordnanceWaves.Contains (ordnance)) {
				players [i].ordnanceWaves.Remove (ordnance);
				break;
			}
		}
		// Resets the shared SFX source pitch to 1 before destroying the wave.
		SFXManager.singleton.source.pitch = 1;
		Destroy (ordnance);
	}

	/// <summary>
	/// Calcul le nombre de blessure infligée durant une phase de control de dégâts
	/// </summary>
	/// <param name="ship">Vaisseau subissant la phase de control des dégâts</param>
	///
	public int damageControl(GameObject ship){
		// The dice count is current HP, halved and rounded up when any blast marker touches the
		// ship: 5 HP with a marker gives 5/2 + 5%2 = 2 + 1 = 3.
		int health = countBlastMarkersInContact (ship) == 0 ? ship.GetComponent<ShipProfile> ().currentHP : ship.GetComponent<ShipProfile> ().currentHP / 2 + ship.GetComponent<ShipProfile> ().currentHP % 2;
		// The damage-control boost card adds one die, so the example above would roll 4.
		if (ship.GetComponent<ShipProfile> ().boostCards.Contains (ShipProfile.EBoostCard.ship3_damageControl))
			health++;
		// Necron ships test against 4 and others against 6; the last argument is 2 in examen mode
		// and 0 otherwise.
		int repaired = Dice.multipleSingleTest (6, health, 
			(ship.GetComponent<ShipProfile>().faction == ArmyList.faction.necron) ? 4 : 6 ,
			false,false,(mode.gameModeVar == gameMode.EGameMode.examen)?2:0);
		// In examen mode, ships with non-human owners never repair.
		if (mode.gameModeVar == gameMode.EGameMode.examen && !ship.GetComponent<ShipProfile> ().owner.human)
			repaired = 0;
		return repaired;
	}
	/// <summary>
	/// Counts fire, heavyWound and fireDefense entries, duplicates included: a list of fire, fire
	/// and bridgeSmashed gives 2. That many type 0 explosions are shown coming from behind the ship
	/// (negated forward), and the same number is sent as damage through inflictDamage with its last
	/// flag true.
	/// </summary>
	void burn(GameObject ship){
		int burning = 0;
		for (int i = 0; i < ship.GetComponent<ShipProfile> ().criticalDamages.Count; i++) {
			criticalDamage dam = ship.GetComponent<ShipProfile> ().criticalDamages [i];
			if (dam == criticalDamage.fire || dam == criticalDamage.heavyWound || dam == criticalDamage.fireDefense)
				burning++;
		}
		if (burning > 0) {
			GetComponent<PhotonView> ().RPC ("displayExplosionsRPC", PhotonTargets.All, new object[]{ burning, ship.GetComponent<PhotonView> ().viewID, ship.transform.forward * -1f,0});

			GetComponent<PhotonView> ().RPC ("inflictDamage", PhotonTargets.All, new object[]{ ship.GetComponent<PhotonView> ().viewID, burning,0,0,true });
		}
	}
	/// <summary>
	/// Stores the repair count in the shared repairedDamages field on each client, then starts the
	/// repair coroutine for the ship found by view ID.
	/// </summary>
	[PunRPC]
	void repairDamage(int shipViewId, int repaired){
		repairedDamages = repaired;
		StartCoroutine (repairDamageProcess (PhotonView.Find (shipViewId).gameObject));
	}
	public IEnumerator repairDamageProcess(GameObject ship) {
		// CanAct stays false for the whole coroutine and is restored only at its end.
		CanAct = false;
		updateCamPosition (ship.transform.position);
		if (repairedDamages > 0) {
			//Si on joue seul, ajout des boutons qui permetettent de retirer une amélioration / réparer
			if (PhotonNetwork.offlineMode) {
				uiManager.switchDamageButtonsUI (true);
			} else if (ship.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID) {
				uiManager.switchDamageButtonsUI (true);
			} else {
				uiManager.switchWaiting (true);
			}
			// For a ship with a non-human owner, the AI picks the repairs itself.
			if (ship.GetComponent<ShipProfile> ().owner != null && ship.GetComponent<ShipProfile> ().owner.human == false) {
				GetComponent<I_ArtificialIntelligence> ().repairOneShip (ship);
			}
			// Waits frame by frame until repairedDamages reaches 0, which removeCriticalRPC
			// lowers. currentUnit is reassigned every frame so removeCritical targets this ship
			// while repairs remain.
			while (repairedDamages > 0) {
				currentUnit = ship;
				yield return null;
			}
			uiManager.switchWaiting (false);
			uiManager.switchDamageButtonsUI (false);
		}
		//Brûle à la fin du temps de repérations
		if (ship.GetComponent<ShipProfile> ().criticalDamages.Contains (criticalDamage.fire) ||
			ship.GetComponent<ShipProfile> ().criticalDamages.Contains (criticalDamage.heavyWound) ||
			ship.GetComponent<ShipProfile> ().criticalDamages.Contains (criticalDamage.fireDefense)) {
			// After a 1 s pause, only the offline client or the current player's client calls
			// burn, so its RPCs are sent once; a further 3 s pass before the coroutine continues.
			yield return new WaitForSeconds (1f);
			if (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID) {
				
				burn (ship);
			}
			yield return new WaitForSeconds (3f);
		}
		// The ship may have been destroyed by the burn, so its existence is checked before its
		// action is marked as taken.
		if(ship && ship.GetComponent<CurrentState> ()){
			ship.GetComponent<CurrentState> ().actionTaken = true;
		}

		// Final release: actions are re-enabled, the selection is cleared and the repairing flag
		// is reset.
		CanAct = true;
		UnselectShip ();
		repairing = false;
	}
	/// <summary>
	/// Enleve une amélioration sur le vaisseau actuellement selectionné
	/// </summary>
	/// <param name="crit">Critique/Dégâts/Amélioration à retirer</param>
	public void removeCritical(criticalDamage crit){
		// Works on currentUnit, which repairDamageProcess keeps set to the repaired ship. The
		// removal is applied locally and, when online, sent to the other clients only;
		// removeCriticalRPC on those clients also lowers repairedDamages.
		currentUnit.GetComponent<ShipProfile> ().criticalDamages.Remove (crit);
		if (!PhotonNetwork.offlineMode) {
			GetComponent<PhotonView> ().RPC ("removeCriticalRPC", PhotonTargets.Others, new object[] {currentUnit.GetComponent<PhotonView>().viewID, (int)crit});
		}
		currentUnit.transform.Find ("Compass").gameObject.GetComponent<baseUI> ().updateData ();
	}

	/// <summary>
	/// Remote side of removeCritical. It removes one matching critical (List.Remove drops only the
	/// first occurrence), refreshes the compass and decrements repairedDamages, which ends the
	/// repair wait loop at 0.
	/// </summary>
	[PunRPC]
	public void removeCriticalRPC(int shipViewID, int critID){
		GameObject ship = PhotonView.Find (shipViewID).gameObject;
		ship.GetComponent<ShipProfile> ().criticalDamages.Remove((criticalDamage)critID);
		ship.transform.Find ("Compass").gameObject.GetComponent<baseUI> ().updateData ();
		repairedDamages--;
	}

	/// <summary>
	/// Spawns a damage marker facing the camera. For ships it starts 1 unit above the model and 2
	/// units toward the camera; for other targets it is pulled 10 units toward the camera. Types 0
	/// to 2 use damageSprites by index, or damageSprites[3] when fromCritical is set; types 3 and
	/// above use the critical's sprite.
	/// </summary>
	void displayDamage(GameObject target, int damageType, criticalDamage critical, bool fromCritical = false){
		Vector3 targetPos =( target.CompareTag("ship") )? target.transform.Find ("modele3D").position + target.transform.up * 1 + mainCam.transform.forward * -2 :
		target.transform.position +  target.transform.up * 1 + mainCam.transform.forward * -10;
		GameObject tempDamage = Instantiate (damagePrefab, targetPos, Quaternion.LookRotation (mainCam.transform.forward*1));
		if (damageType < 3) {
			tempDamage.transform.Find ("Image").gameObject.GetComponent<Image> ().sprite = fromCritical ? damageSprites [3] : damageSprites [damageType];
		} else {
			tempDamage.transform.Find ("Image").gameObject.GetComponent<Image> ().sprite = getDamageSprite (critical);
		}
		// Ignores the new marker itself and keeps only mapObject colliders. The position then
		// slides right along the camera by 0.8 until no mapObject collider lies within 0.75 of it.
		List<Collider> colliders = new List<Collider> ();
		colliders.AddRange(Physics.OverlapSphere (targetPos, 0.75f));
		colliders.RemoveAll (hitCollider => hitCollider.gameObject == tempDamage || !hitCollider.gameObject.CompareTag ("mapObject"));
		while (colliders.Count > 0) {
			targetPos += mainCam.transform.right.normalized * 0.8f;
			colliders.Clear ();
			colliders.AddRange (Physics.OverlapSphere (targetPos, 0.75f));
			colliders.RemoveAll (hitCollider => !hitCollider.gameObject.CompareTag ("mapObject"));
		}
		// The marker is moved only once a free spot has been found.
		tempDamage.transform.position = targetPos;
	}

	/// <summary>
	/// Maps each critical to an icon in shipUI.criticalTextures. Several criticals share an icon
	/// (fire, heavyWound and fireDefense all use index 0), and any unlisted value returns null.
	/// </summary>
	public Sprite getDamageSprite(criticalDamage critical){
		switch (critical) {
		case criticalDamage.fire:
			return shipUI.criticalTextures [0];
		case criticalDamage.prowArmamentDamaged:
			return shipUI.criticalTextures [1];
		case criticalDamage.dorsalArmamentDamaged:
			return shipUI.criticalTextures [2];
		case criticalDamage.portsideArmamentDamaged:
			return shipUI.criticalTextures [3];
		case criticalDamage.starboardArmamentDamaged:
			return shipUI.criticalTextures [4];
		case criticalDamage.shieldsCollapse:
			return shipUI.criticalTextures [5];
		case criticalDamage.engineRoomDamaged:
			return shipUI.criticalTextures [6];
		case criticalDamage.thrustersDamaged:
			return shipUI.criticalTextures [7];
		case criticalDamage.bridgeSmashed:
			return shipUI.criticalTextures [8];
		case criticalDamage.heavyWound:
			return shipUI.criticalTextures [0];
		case criticalDamage.prowArmamentWounded:
			return shipUI.criticalTextures [1];
		case criticalDamage.thoraxArmamentWounded:
			return shipUI.criticalTextures [2];
		case criticalDamage.portArmamentWounded:
			return shipUI.criticalTextures [3];
		case criticalDamage.starBoardArmamentWounded:
			return shipUI.criticalTextures [4];
		case criticalDamage.sporeCystsRuptured:
			return shipUI.criticalTextures [5];
		case criticalDamage.dischargeVentWounded:
			return shipUI.criticalTextures [6];
		case criticalDamage.sporeCystsInjured:
			return shipUI.criticalTextures [9];
		case criticalDamage.synapseSevered:
			return shipUI.criticalTextures [10];
		case criticalDamage.lancesDamaged:
			return shipUI.criticalTextures [12];
		case criticalDamage.lancesDamagedBis:
			return shipUI.criticalTextures [12];
		case criticalDamage.batteryWeaponsDamaged:
			return shipUI.criticalTextures [11];
		case criticalDamage.ordnanceBaysDamaged:
			return shipUI.criticalTextures [13];
		case criticalDamage.reactorsDamaged:
			return shipUI.criticalTextures [7];
		case criticalDamage.fireDefense:
			return shipUI.criticalTextures [0];
		case criticalDamage.orbitLost:
			return shipUI.criticalTextures [6];
		case criticalDamage.orbitLostBis:
			return shipUI.criticalTextures [6];
		case criticalDamage.shieldsDestroyed:
			return shipUI.criticalTextures [5];
		case criticalDamage.sepulchreLD:
			return shipUI.criticalTextures [15];
		case criticalDamage.sepulchreOrder:
			return shipUI.criticalTextures [16];
		case criticalDamage.powerFlowPort:
			return shipUI.criticalTextures [17];
		case criticalDamage.powerFlowStar:
			return shipUI.criticalTextures [18];
		case criticalDamage.powerFlowLightning:
			return shipUI.criticalTextures [19];
		case criticalDamage.powerFlowLightPart:
			return shipUI.criticalTextures [20];
		case criticalDamage.driveDamagedTurn:
			return shipUI.criticalTextures [22];
		case criticalDamage.driveDamagedMove:
			return shipUI.criticalTextures [21];
		case criticalDamage.inertialDriveDamaged:
			return shipUI.criticalTextures [23];
		case criticalDamage.sepulchreDamaged:
			return shipUI.criticalTextures [24];
		case criticalDamage.commandCoreDamaged:
			return shipUI.criticalTextures [25];
		case criticalDamage.powerSurge:
			return shipUI.criticalTextures [26];
		case criticalDamage.rupturedPowerCore:
			return shipUI.criticalTextures [27];
		default:
			return null;
		}
	}
	/// <summary>
	/// Finds the target by view ID on each client and starts the shield animation there.
	/// </summary>
	[PunRPC]
	void displayShieldsRPC(int absorbedShots, int targetViewID, Vector3 incomingDamageDirection){
		GameObject target = PhotonView.Find (targetViewID).gameObject;
		StartCoroutine (displayShields(absorbedShots, target,incomingDamageDirection));
	}
	private IEnumerator displayShields(int absorbedShots, GameObject target, Vector3 incomingDamageDirection){
		if (!target)
			yield break;
		// Uses the model's half-length plus 1 for hits within 45° of the front or beyond 135°
		// (rear), and its half-width plus 1 for side hits; a box 6 long gives 6/2 + 1 = 4.
		float angle = Vector3.Angle (target.transform.forward, incomingDamageDirection);
		float size = 0;
		if (angle <= 45 || angle > 135) {
			size = target.transform.Find ("modele3D").gameObject.GetComponent<BoxCollider> ().size.z / 2 +1;
		} else {
			size = target.transform.Find ("modele3D").gameObject.GetComponent<BoxCollider> ().size.x / 2 +1;
		}
		// One effect per absorbed shot, 0.5 s apart, stopping if the target is destroyed
		// mid-sequence.
		for (int i = 1; i <= absorbedShots; i++) {
			if (!target)
				yield break;
			// Tyranids use the second shield sound and the spore effect; chaos and all other
			// factions use the first sound, each with its own shield effect.
			if (target.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				// Each effect sits at distance size from the model along the incoming direction,
				// jittered by up to 25° around the ship's up, right and forward axes, and faces
				// outward from the model.
				Vector3 randomPos = target.transform.Find ("modele3D").position + Quaternion.AngleAxis (Random.Range (-25f, 25f), target.transform.up) * Quaternion.AngleAxis(Random.Range (-25f, 25f),target.transform.right)*Quaternion.AngleAxis (Random.Range (-25f, 25f),target.transform.forward)* incomingDamageDirection.normalized * size;
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.shieldSFX [1]);
				Instantiate (Resources.Load<GameObject> ("explosions/FX_SporeShield"), randomPos, Quaternion.LookRotation (randomPos - target.transform.Find ("modele3D").position));
			} else if (target.GetComponent<ShipProfile> ().faction == ArmyList.faction.chaos) {
				Vector3 randomPos = target.transform.Find ("modele3D").position + Quaternion.AngleAxis (Random.Range (-25f, 25f), target.transform.up) * Quaternion.AngleAxis(Random.Range (-25f, 25f),target.transform.right)*Quaternion.AngleAxis (Random.Range (-25f, 25f),target.transform.forward)* incomingDamageDirection.normalized * size;
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.shieldSFX [0]);
				Instantiate (Resources.Load<GameObject> ("explosions/FX_ShipShieldChaos"), randomPos, Quaternion.LookRotation (randomPos - target.transform.Find ("modele3D").position));
			} else {
				Vector3 randomPos = target.transform.Find ("modele3D").position + Quaternion.AngleAxis (Random.Range (-25f, 25f), target.transform.up) * Quaternion.AngleAxis(Random.Range (-25f, 25f),target.transform.right)*Quaternion.AngleAxis (Random.Range (-25f, 25f),target.transform.forward)* incomingDamageDirection.normalized * size;
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.shieldSFX [0]);
				Instantiate (Resources.Load<GameObject> ("explosions/FX_ShipShield"), randomPos, Quaternion.LookRotation (randomPos - target.transform.Find ("modele3D").position));
			}
			yield return new WaitForSeconds (0.5f);
		}
	}
	/// <summary>
	/// Network entry for damage explosions; the coroutine waits 0.6 s before showing anything.
	/// </summary>
	[PunRPC]
	void displayExplosionsRPC(int damages, int targetViewID, Vector3 incomingDamageDirection, int damageType){
		GameObject target = PhotonView.Find (targetViewID).gameObject;
		StartCoroutine (displayExplosions(damages, target,incomingDamageDirection, damageType));
	}
	private IEnumerator displayExplosions(int damages, GameObject target, Vector3 incomingDamageDirection, int damageType){
		yield return new WaitForSeconds (0.6f);
		if (target == null)
			yield break;
		// Side of impact: an angle up to 45° is front and over 135° is back. Otherwise the side is
		// starboard when the direction points along the ship's right (Mathf.Sign also gives 1 for
		// 0) and portside when it does not.
		float angle = Vector3.Angle (target.transform.forward, incomingDamageDirection);
		float sign = Mathf.Sign (Vector3.Dot (incomingDamageDirection, target.transform.right));
		string side = string.Empty;
		if (angle <= 45) {
			side = "front";
		} else if (angle > 135) {
			side = "back";
		} else if (sign == 1) {
			side = "starboard";
		} else {
			side = "portside";
		}
		// Cycles through the side's damage slots from a random start: with 4 slots and a start of
		// 2, hits use slots 2, 3, 0, 1, 2 and so on.
		int number = target.transform.Find ("modele3D").Find ("damageSlot").Find (side).childCount;
		int initNumber = Random.Range (0, number);
		for (int i = 0; i < damages; i++) {
			if (target == null)
				yield break;
			GameObject tempSlot = target.transform.Find ("modele3D").Find ("damageSlot").Find (side).GetChild ((i + number + initNumber) % number).gameObject;
			// damageType 0 is solid (with a tyranid variant chosen by faction), 1 is bio and 2 is
			// pyro. Any other value spawns nothing but still waits 0.4 s per hit.
			if (damageType == 0) {
				if (target.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
					SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.damageSFX [1]);
					Instantiate(Resources.Load<GameObject>("explosions/FX_ShipDamageTyranid"),tempSlot.transform.position,tempSlot.transform.rotation);
				} else {
					SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.damageSFX [0]);
					Instantiate(Resources.Load<GameObject>("explosions/FX_ShipDamageSolid"),tempSlot.transform.position,tempSlot.transform.rotation);
				}
			} else if(damageType == 1) {
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.damageSFX [3]);
				Instantiate(Resources.Load<GameObject>("explosions/FX_BioDamage"),tempSlot.transform.position,tempSlot.transform.rotation);
			}else if(damageType == 2){
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.damageSFX [2]);
				Instantiate (Resources.Load<GameObject> ("explosions/FX_PyroDamage"), tempSlot.transform.position, tempSlot.transform.rotation);
			}
			yield return new WaitForSeconds (0.4f);
		}
	}
	/// <summary>
	/// Same timing and side selection as displayExplosions, but every hit uses the solid damage
	/// effect, with a brace sound chosen by faction.
	/// </summary>
	[PunRPC]
	void displayBracedRPC(int damages, int targetViewID, Vector3 incomingDamageDirection){
		GameObject target = PhotonView.Find (targetViewID).gameObject;
		StartCoroutine (displayBraced(damages, target,incomingDamageDirection));
	}
	private IEnumerator displayBraced(int damages, GameObject target, Vector3 incomingDamageDirection){
		yield return new WaitForSeconds (0.6f);
		if (target == null)
			yield break;
		float angle = Vector3.Angle (target.transform.forward, incomingDamageDirection);
		float sign = Mathf.Sign (Vector3.Dot (incomingDamageDirection, target.transform.right));
		string side = string.Empty;
		if (angle <= 45) {
			side = "front";
		} else if (angle > 135) {
			side = "back";
		} else if (sign == 1) {
			side = "starboard";
		} else {
			side = "portside";
		}
		int number = target.transform.Find ("modele3D").Find ("damageSlot").Find (side).childCount;
		int initNumber = Random.Range (0, number);
		for (int i = 0; i < damages; i++) {
			if (target == null)
				yield break;
			GameObject tempSlot = target.transform.Find ("modele3D").Find ("damageSlot").Find (side).GetChild ((i + number + initNumber) % number).gameObject;
			if (target.GetComponent<ShipProfile> ().faction == ArmyList.faction.tyranids) {
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.braceSFX [3]);
			} else {
				SFXManager.singleton.source.PlayOneShot (SFXManager.singleton.braceSFX [1]);
			}
			Instantiate(Resources.Load<GameObject>("explosions/FX_ShipDamageSolid"),tempSlot.transform.position,tempSlot.transform.rotation);
			yield return new WaitForSeconds (0.4f);
		}
	}		
	/// <summary>
	/// Blocks actions before starting the IEbrulot coroutine for the ship.
	/// </summary>
	public void brulotExplosion(GameObject ship){
		CanAct = false;
		StartCoroutine (IEbrulot (ship));
	}
}
