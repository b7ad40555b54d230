using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

// script composed of important methods and variables that are accessed in every manner of the game


public partial class GameManager : Photon.MonoBehaviour
{
	// checks the weapon each ship has and each ordance wave to see if they are within range/arc of fire and adds
	// them to the current availableTargets if they are a valid target
	// this is what gets called when we select a ship and try to fire at something

	private void addTargets(GameObject weapon, GameObject shootingShip)
	{
		// based on shipweapon, for each player other than the current one, calculate whether the ship is in range
		// and inside the arc of fire of the current shot (for each ship of that player, it's really just calculating a bunch of vectors
		// to get the angle between each player's ship and the current one)
		// if it is, it adds it to the list of availableTargets for that weapon (see addOneTarget for all variables added to each gameobject targetted)

		// some weapons have critical damages that cancel them, so we return on those instances

		ShipWeapon shipWeapon = weapon.GetComponent<ShipWeapon>();

		// A damaged sepulchre, or a power-flow critical on lightning-arc or gauss turrets, leaves
		// the weapon with no targets at all. availableTargets is left untouched.
		if (shipWeapon.type == ShipWeapon.weaponType.sepulchre && shootingShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreDamaged))
		{
			return;
		}
		if (((shipWeapon.type == ShipWeapon.weaponType.lightningarc) && shootingShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.powerFlowLightning))
		    || ((shipWeapon.type == ShipWeapon.weaponType.lightningarc || shipWeapon.type == ShipWeapon.weaponType.gauss)
			&& shootingShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.powerFlowLightPart)))
		{
			return;
		}


		List<GameObject> shipTargets = new List<GameObject>();
		List<GameObject> ordnanceTargets = new List<GameObject>();

		GameObject asteroidInsideOf = shootingShip.GetComponent<ShipProfile>().insideAsteroid();

		// A ship counts as shooting as part of a squadron only when it is in a squadron and is not
		// the currently selected unit.
		bool isSquadron = !shootingShip.GetComponent<ShipProfile>().notInSquadron && shootingShip != currentUnit;

		foreach (GCPlayer player in players)
		{
			if (player == currentPlayer)
			{
				continue;
			}

			foreach (GameObject ship in player.units)
			{
				if (ship)
				{
					// checks the distance + vectors to see if a ship is in range + arc of fire/in view (to avoid shooting through asteroids)
					// and adds it if that's the case

					float distance = Vector3.Distance(shootingShip.transform.position, ship.transform.position);

					// A shooter inside an asteroid field may only fire at a ship in that same
					// field and within 10 units, and not at all while crippled or braced for
					// impact.
					if (distance > shipWeapon.range || outOfView(shootingShip, ship, distance) ||
					    (asteroidInsideOf != null && (distance > 10 || shootingShip.GetComponent<ShipProfile>().Crippled || shootingShip.GetComponent<ShipProfile>().currentOrder == orders.braceForImpact || asteroidInsideOf != ship.GetComponent<ShipProfile>().insideAsteroid()))) {
						continue;
					}

					// get forward vector and relative angle

					Vector3 localTarget = shootingShip.transform.InverseTransformPoint (ship.transform.position);
					// Atan2(x, z) measures the bearing from the ship's forward axis: 0 is dead
					// ahead, +90 is starboard, -90 is port and ±180 is astern. A target at local
					// (1, 0, 1) gives 45, which is the edge of both the front and starboard arcs.
					float angle = Mathf.Atan2 (localTarget.x, localTarget.z) * Mathf.Rad2Deg;

					weaponArcs arcs = shipWeapon.arcOfFire;


					// turrets have their arcs restricted with power flow crit

					if (shipWeapon.type == ShipWeapon.weaponType.lightningarc || shipWeapon.type == ShipWeapon.weaponType.gauss) {

						// With a port power-flow critical, turret shots into the port quarter from
						// -135 to -45 are dropped before the arc test. Starboard works the same
						// way.
						if (shootingShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.powerFlowPort) && angle <= -45 && angle >= -135)
						{
							continue;
						}
						if (shootingShip.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.powerFlowStar) && angle >= 45 && angle <= 135)
						{
							continue;
						}
					}


					// check the arcs

					if (arcs == weaponArcs.full)
					{
						shipTargets.Add(ship);
					}
					else if (arcs == weaponArcs.starboard && angle >= 45 && angle <= 135)
					{
						shipTargets.Add(ship);
					}
					else if (arcs == weaponArcs.portside && angle <= -45 && angle >= -135)
					{
						shipTargets.Add(ship);
					}
					else if (arcs == weaponArcs.frontAndSides && angle >= -135 && angle <= 135)
					{
						shipTargets.Add(ship);
					}
					else if (arcs == weaponArcs.bothSides)
					{
						if ((angle >= 45 && angle <= 135) || (angle <= -45 && angle >= -135))
						{
							shipTargets.Add(ship);
					        }
					}
					else if (arcs == weaponArcs.front && angle <= 45 && angle >= -45)
					{
						shipTargets.Add(ship);
					}
				}
			}

			// only ships can shoot sepulchres
			if (shipWeapon.type != ShipWeapon.weaponType.sepulchre)
			{
				// same with ordnance waves.  wonder why I didn't just make a generalized array return function -_-
				foreach (GameObject ordnance in player.ordnanceWaves)
				{
					if (ordnance)
					{
						float distance = Vector3.Distance(shootingShip.transform.position, ordnance.transform.position);
						// Ordnance waves can never be targeted from inside an asteroid field,
						// whatever the distance.
						if (asteroidInsideOf != null || distance > shipWeapon.range || outOfView(shootingShip, ordnance, distance))
						{
							continue;
						}

						Vector3 localTarget = shootingShip.transform.InverseTransformPoint (ordnance.transform.position);
						float angle = Mathf.Atan2 (localTarget.x, localTarget.z) * Mathf.Rad2Deg;


						weaponArcs arcs = shipWeapon.arcOfFire;

						if (arcs == weaponArcs.full)
						{
							// do not add to target list till things calm down, see below
							if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
							{
								ordnanceTargets.Add (ordnance);
							}
							else
							{
								addOneTarget(ordnance, weapon);
							}

						}
						else if (arcs == weaponArcs.starboard && angle >= 45 && angle <= 135)
						{
							if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
							{
								ordnanceTargets.Add (ordnance);
							}
							else
							{
								addOneTarget(ordnance, weapon);
							}
						}
						else if (arcs == weaponArcs.portside && angle <= -45 && angle >= -135)
						{
							if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
							{
								ordnanceTargets.Add (ordnance);
							}
							else
							{
								addOneTarget(ordnance, weapon);
							}
						}
						else if (arcs == weaponArcs.frontAndSides && angle >= -135 && angle <= 135)
						{
							if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
							{
								ordnanceTargets.Add (ordnance);
							}
							else
							{
								addOneTarget(ordnance, weapon);
							}
						}
						else if (arcs == weaponArcs.bothSides)
						{
							if ((angle >= 45 && angle <= 135) || (angle <= -45 && angle >= -135))
							{
								if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
								{
									ordnanceTargets.Add (ordnance);
								}
								else
								{
									addOneTarget(ordnance, weapon);
								}
							}
						}
						else if (arcs == weaponArcs.front && angle <= 45 && angle >= -45)
						{
							if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
							{
								ordnanceTargets.Add (ordnance);
							}
							else
							{
								addOneTarget(ordnance, weapon);
							}
						}
					}
				}
			}
		}

		// if you are hiding ships with the state manager, they can be shot at on solo and nova cannon scenario
		// this checks whether they can be shot, etc
		if ((currentPlayer.human && mode.gameModeVar == gameMode.EGameMode.campaign) ||
		    (SceneManager.GetActiveScene().name == "CH_SM_4"))
		{
			foreach (GameObject ship in shipsToNoOne)
			{
				// Ships flagged preExistForPlayer1 are skipped here.
				if (ship.GetComponent<ShipProfile>().preExistForPlayer1)
				{
					continue;
				}

				// this could be moved, no need to run this each time, keep in mind that each ship could have several weapons though.  meh.

				float distance = Vector3.Distance(shootingShip.transform.position, ship.transform.position);
				if (distance > weapon.GetComponent<ShipWeapon>().range || outOfView(shootingShip, ship, distance) ||
				    (asteroidInsideOf != null && (distance > 10 || shootingShip.GetComponent<ShipProfile>().Crippled || shootingShip.GetComponent<ShipProfile>().currentOrder == orders.braceForImpact || asteroidInsideOf != ship.GetComponent<ShipProfile>().insideAsteroid())))
				{
					continue;
				}

				Vector3 localTarget = shootingShip.transform.InverseTransformPoint (ship.transform.position);
				float angle = Mathf.Atan2 (localTarget.x, localTarget.z) * Mathf.Rad2Deg;

				weaponArcs arcs = weapon.GetComponent<ShipWeapon>().arcOfFire;



				if (arcs == weaponArcs.full)
				{
					shipTargets.Add(ship);
				}
				else if (arcs == weaponArcs.starboard && angle >= 45 && angle <= 135)
				{
					shipTargets.Add(ship);
				}
				else if (arcs == weaponArcs.portside && angle <= -45 && angle >= -135)
				{
					shipTargets.Add(ship);
				}
				else if (arcs == weaponArcs.frontAndSides && angle >= -135 && angle <= 135)
				{
					shipTargets.Add(ship);
				}
				else if (arcs == weaponArcs.bothSides)
				{
					if ((angle >= 45 && angle <= 135) || (angle <= -45 && angle >= -135))
					{
						shipTargets.Add(ship);
					}
				}
				else if (arcs == weaponArcs.front && angle <= 45 && angle >= -45)
				{
					shipTargets.Add(ship);
				}
			}
		}


		if (shipTargets.Count > 0)
		{
			// Sorting by squared distance, nearest first, gives the same order as true distance
			// without the square root. Both tyranidTargets and the closest-only rule rely on index
			// 0 being the nearest.
			shipTargets.Sort (delegate (GameObject ship1, GameObject ship2)
				{
					return (shootingShip.transform.position - ship1.transform.position).sqrMagnitude.CompareTo
						((shootingShip.transform.position - ship2.transform.position).sqrMagnitude);
				});


			// shoot tyranid ships in a certain way
			// Otherwise, if there is more than one ship as a target (i.e. multiple ships within the arc of fire), and the shooting
			// ship is not shooting anywhere (sepulchre+LOS), only the closest one will be valid (so you don't truncate your torpedoes at a
			// distant vengeance on holocaust)

			if (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
			{
				// Tyranid ordnance candidates only become targets through this call, and only when
				// there is at least one ship target. With no ship in the arc, the ordnance
				// collected above is never added.
				shipTargets = tyranidTargets(shipTargets, ordnanceTargets);
			}
			else if (!shootingShip.GetComponent<CurrentState>().shootAnywhere && shipTargets.Count > 1 && !isSquadron && shipTargets[0].GetComponent<ShipProfile>().isHulk ==  false)
			{
				// extra logic because of strange hordes of ADA with escorts

				List<GameObject> escortsToAdd = new List<GameObject>();

				// get escorts
				 if (shipTargets[0].GetComponent<ShipProfile>().notInSquadron == false)
				{
					escortsToAdd = shipTargets.FindAll
					(ss =>
						ss != shipTargets[0] && ss.GetComponent<ShipProfile>().notInSquadron == false && ss.GetComponent<ShipProfile>().squadron == shipTargets[0].GetComponent<ShipProfile>().squadron
					);
				}


				// Keeps only the closest ship, since the list was sorted by distance above, plus
				// that ship's squadron mates. With targets [escortA, cruiser, escortB] where the
				// escorts share a squadron, the result is [escortA, escortB].
				shipTargets.RemoveRange(1, shipTargets.Count - 1);

				shipTargets.AddRange(escortsToAdd);
			}



			foreach (GameObject target in shipTargets)
			{
				addOneTarget(target, weapon);
			}
		}
	}



	// for tyranid fleets, pick the closest ship (or hulk if there is no other ship), then other targets near a vanguard and their squadrons

	private List<GameObject> tyranidTargets(List<GameObject> currentTargets, List<GameObject> ordnanceTargets)
	{
		List<GameObject> targets = new List<GameObject>();

		// split hulks from the other targets, they are only picked first when there is no other ship

		List<GameObject> normalHulks = currentTargets.FindAll
		(hulk =>
			hulk.GetComponent<ShipProfile>() != null && hulk.GetComponent<ShipProfile>().isHulk == true
		);
		// Hulks are removed from currentTargets so that index 0 is the nearest non-hulk ship. The
		// list was sorted by distance before this call, so order is kept.
		currentTargets.RemoveAll
		(hulk =>
			hulk.GetComponent<ShipProfile>() != null && hulk.GetComponent<ShipProfile>().isHulk == true
		);

		// priorities the first enemy ship in a tyranid fleet, or the first hulk if it exists

		if (currentTargets.Count > 0)
		{
			// The nearest non-hulk ship is always a valid target, whether or not it is near a
			// vanguard.
			targets.Add(currentTargets[0]);
			currentTargets.RemoveAt(0);
		}
		else if (normalHulks.Count > 0)
		{
			targets.Add(normalHulks[0]);
			normalHulks.RemoveAt(0);
		}


		// add objects of interest near player's vanguards (just for this turn, calculated at the end of player turn)
		// to list of objects that can be targetted


		foreach (GameObject ship in currentTargets)
		{
			if (objectsNearVanguard.Contains(ship))
			{
				targets.Add(ship);
			}
		}

		foreach (GameObject hulk in normalHulks)
		{
			if (objectsNearVanguard.Contains(hulk))
			{
				targets.Add(hulk);
			}
		}


		// add ordnance waves just to the list of targets
		foreach (GameObject ordnance in ordnanceTargets)
		{
			if (objectsNearVanguard.Contains(ordnance))
			{
				targets.Add(ordnance);
			}
		}


		// Since squadrons are underrepresented in fleets and would change dynamics of the tyranid rule for targetting,
		// I add squadrons of ships that are already in the list.


		List<GameObject> squadrons = new List<GameObject>();

		foreach(GameObject sh in targets)
		{
			List<GameObject> squadron = new List<GameObject>();

			if (sh.GetComponent<ShipProfile>() != null && sh.GetComponent<ShipProfile>().notInSquadron == false)
			{
				// Squadron mates are looked up only among the remaining non-hulk candidates, that
				// is, ships already within range and arc. The mates of a hulk target are taken
				// from that same list.
				squadron = currentTargets.FindAll
				(ss =>
					ss != sh && ss.GetComponent<ShipProfile>().notInSquadron == false && ss.GetComponent<ShipProfile>().squadron == sh.GetComponent<ShipProfile>().squadron
				);
			}

			foreach(GameObject escort in squadron)
			{
				// This avoids adding the same escort twice when two picked ships share a squadron.
				// An escort already in targets can still be appended again here, and addOneTarget
				// ignores the duplicate.
				if (!squadrons.Contains(escort))
				{
					squadrons.Add(escort);
				}
			}
		}

		targets.AddRange(squadrons);

		// Since tyranids have a near limit, and ordnance waves can't hit all these tags after being shot, I won't
		// add more than one ship that is from the targets here besides their squadrons (the other ones would have been picked by normal rule first)

		return targets;
	}

	// calculates near vanguards of each player for this current turn, if tyranids use vanguards to decide on their shooting

	private void calculateNearVanguards()
	{
		// Cleared before rebuilding, so only this turn's positions count.
		objectsNearVanguard.Clear();

		foreach (GCPlayer player in players)
		{
			if (player == currentPlayer)
			{
				continue;
			}

			foreach (GameObject ship in player.units)
			{
				if (ship)
				{
					// The 15-unit sphere and the 225 check below agree, since 15 squared is 225.
					// The squared-distance test measures centre to centre, while the overlap
					// sphere can catch colliders whose centre lies farther away.
					Collider[] colliders = Physics.OverlapSphere(ship.transform.position, 15);

					foreach (Collider collider in colliders)
					{
						// create a Overlap sphere around all the ships of other players.  Then, add each close ship we find as a targettable object
						if (collider.gameObject.CompareTag("ship") && collider.gameObject.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.VANGUARD)
						{
							// Only a vanguard owned by someone other than the target's owner marks
							// that target. A player's own vanguards never mark that player's
							// ships.
							if (collider.gameObject.GetComponent<ShipProfile>().owner != player)
							{
								if ((collider.gameObject.transform.position - ship.transform.position).sqrMagnitude <= 225)
								{
									// A ship near two vanguards is added once per vanguard.
									// Contains checks in tyranidTargets are unaffected by this.
									objectsNearVanguard.Add(ship);
								}
							}
						}
					}
				}
			}

			foreach (GameObject ordnance in player.ordnanceWaves)
			{
				if (ordnance)
				{
					Collider[] colliders = Physics.OverlapSphere(ordnance.transform.position, 15);

					foreach (Collider collider in colliders)
					{
						if (collider.gameObject.CompareTag("ship") && collider.gameObject.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.VANGUARD)
						{
							if (collider.gameObject.GetComponent<ShipProfile>().owner != player)
							{
								if ((collider.gameObject.transform.position - ordnance.transform.position).sqrMagnitude <= 225)
								{
									objectsNearVanguard.Add(ordnance);
								}
							}
						}
					}
				}
			}
		}
	}

	// creates another small raycast on top of the weapon one to ensure lines of sight between 2 ships

	public bool outOfView(GameObject shootingShip, GameObject targetShip, float distance)
	{
		Vector3 direction = targetShip.transform.position - shootingShip.transform.position;

		// RaycastAll returns every hit along the segment in no guaranteed order, so each hit is
		// inspected rather than only the first.
		RaycastHit[] hit = Physics.RaycastAll(shootingShip.transform.position, direction, distance);

		// checks if its space!!  Second part handles asteroid and mine fields

		if (hit.Length > 0)
		{
			foreach (var item in hit)
			{
				// Asteroids, mine fields and hulks block line of sight. The target itself is
				// excluded, so a hulk can still be targeted directly while any other hulk in
				// between blocks the shot.
				if (item.collider.gameObject != targetShip && (item.collider.gameObject.CompareTag("celestial") && (item.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.asteroid || item.collider.gameObject.GetComponent<celestian>().celestianType == celestian.EcelestianType.mineField) || (item.collider.gameObject.CompareTag("ship") && (item.collider.gameObject.GetComponent<ShipProfile> ().isHulk == true))))
				{
					return true;
				}
			}
		}


		return false;
	}

	// adds a target to the host available target List and bookkeeps the number of targets a ship has

	private void addOneTarget(GameObject target, GameObject weapon)
	{
		if (target.CompareTag("ship"))
		{
			// book keeps the number of weapons targetting a ship, and the number of shiptowers that are targetting it, and its squadron if it has one
			if (!target.GetComponent<CurrentState>().targettedBy.Contains(weapon))
			{
				target.GetComponent<CurrentState>().targettedBy.Add(weapon);
			}

			if (!target.GetComponent<CurrentState>().targettedByShips.Contains(weapon.GetComponent<ShipWeapon>().owningShip))
			{
				target.GetComponent<CurrentState>().targettedByShips.Add(weapon.GetComponent<ShipWeapon>().owningShip);
			}

			// Only ship targets record their squadron. Ordnance waves never reach
			// squadronsTargetted.
			if (target.GetComponent<ShipProfile>().squadron != null && !squadronsTargetted.Contains(target.GetComponent<ShipProfile>().squadron))
			{
				squadronsTargetted.Add(target.GetComponent<ShipProfile>().squadron);
			}
		}
		// same as for ships but for ordnance waves
		else if (target.CompareTag("ordnanceWave"))
		{
			if (!target.GetComponent<OrdnanceWave>().targettedBy.Contains(weapon))
			{
				target.GetComponent<OrdnanceWave>().targettedBy.Add(weapon);
			}

			if (!target.GetComponent<OrdnanceWave>().targettedByShips.Contains(weapon.GetComponent<ShipWeapon>().owningShip))
			{
				target.GetComponent<OrdnanceWave>().targettedByShips.Add(weapon.GetComponent<ShipWeapon>().owningShip);
			}
		}

		if (!availableTargets.Contains(target))
		{
			availableTargets.Add(target);
		}
	}

	// checks if a weapon has already been calculated for its firing target

	private bool weaponAlreadyCalculated(List<GameObject> weaponList, GameObject target)
	{
		// Returns true when every weapon targeting this ship is already in weaponList. A target
		// with an empty targettedBy also returns true.
		foreach (GameObject gun in target.GetComponent<CurrentState>().targettedBy)
		{
			if (!weaponList.Contains(gun))
			{
				return false;
			}
		}

		return true;
	}

	// creates the nova button on a ship tower, and checks on the force of that weapon before enabling it

	private void createNovaButton(GameObject weapon, GameObject shootingShip)
	{
		// Returns early once novaShip is set, so only the first eligible ship's button is
		// configured until novaShip is cleared.
		if (!currentPlayer.human || novaShip != null)
		{
			return;
		}

		shipUI.displaySpecialWeapons ();

		shipUI.transform.Find("Image").Find ("Image").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").gameObject.SetActive(false);

		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;

		// The nova stays disabled when Force is 0, when the weapon has already fired, or when the
		// shooter sits inside an asteroid field.
		if (weapon.GetComponent<ShipWeapon>().Force == 0 || weapon.GetComponent<ShipWeapon>().weaponShot ||
		    shootingShip.GetComponent<ShipProfile>().insideAsteroid() != null)
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.GetComponent<Button>().interactable = false;
		}
		else
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.GetComponent<Button>().interactable = true;
			// novaShip is set only when the button is enabled, so a disabled nova does not block
			// later ships from getting the button.
			novaShip = shootingShip;
		}
	}


	// same as nova cannon except that it checks whether it needs to reload

	private void createArmageddonButton(GameObject weapon, GameObject shootingShip)
	{
		if (!currentPlayer.human)
		{
			return;
		}

		shipUI.displaySpecialWeapons ();

		shipUI.transform.Find("Image").Find ("Image").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("armageddon").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("ordnance").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("ordnance_pannel").gameObject.SetActive(false);

		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("armageddon").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;

		if (weapon.GetComponent<ShipWeapon> ().Force == 0 || weapon.GetComponent<ShipWeapon>().weaponShot || weapon.GetComponent<ShipWeapon>().needReload)
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("armageddon").gameObject.GetComponent<Button>().interactable = false;
		}
		else
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("armageddon").gameObject.GetComponent<Button>().interactable = true;
			// Unlike the nova, this sets novaShip without checking it first, so a later Armageddon
			// weapon replaces the earlier one.
			novaShip = shootingShip;
		}
	}

	// same as nova cannon

	private void createStarPulseButton(GameObject weapon, GameObject shootingShip)
	{
		// no starpulse button for bots
		if (!currentPlayer.human)
		{
			return;
		}

		shipUI.displaySpecialWeapons ();

		shipUI.transform.Find("Image").Find ("Image").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").gameObject.SetActive(false);

		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;

		if (weapon.GetComponent<ShipWeapon>().Force == 0 || weapon.GetComponent<ShipWeapon>().weaponShot)
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.GetComponent<Button>().interactable = false;
		}
		else
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.GetComponent<Button>().interactable = true;
		}
	}

	// same as nova cannon but also shows the torpedoe count

	private void createTorpedoeButton(GameObject weapon, GameObject shootingShip)
	{
		if (!currentPlayer.human)
		{
			return;
		}

		shipUI.displaySpecialWeapons ();

		shipUI.transform.Find("Image").Find ("Image").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("nova").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("starpulse").gameObject.SetActive(false);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.SetActive(true);
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").gameObject.SetActive(true);

		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
		// linkedWeapons grows each time this runs and is never cleared here, so it gathers every
		// torpedo weapon shown. linkedWeapon only keeps the most recent one.
		shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.GetComponent<weaponUI>().linkedWeapons.Add(weapon);

		if (weapon.GetComponent<ShipWeapon>().needReload || weapon.GetComponent<ShipWeapon>().weaponShot)
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.GetComponent<Button>().interactable = false;
			// The count shows Force in both branches, so it still appears while the button is
			// disabled.
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").Find ("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().Force.ToString();
		}
		else
		{
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe").gameObject.GetComponent<Button>().interactable = true;
			shipUI.transform.Find("Image").Find ("Sub_special_weapons").Find ("torpedoe_pannel").Find ("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().Force.ToString();
		}
	}
}
