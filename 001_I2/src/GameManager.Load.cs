/*
 * Restores a saved battle into the running scene and defines the comparers and enums that the
 * battle code shares. loadBattleData reads the saved data and rebuilds it in a fixed order:
 * players, ordnance waves, ships, AI, celestials, decorums, objectives, boardings, reinforcements
 * and cutscene targets. Saved numeric IDs are mapped to the new GameObjects through dictionaries
 * filled while waves and ships are created. Later steps resolve their references through those
 * dictionaries, which is why that order matters. Most restore loops wrap each entry in a try with
 * an empty catch, so a failing entry is silently skipped and loading continues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Timers;
using Photon;
using System.Linq;


/// <summary>
/// list custom comparer
/// </summary>
public class ShipComparer : IComparer<GameObject>
{
	/// <summary>
	/// Both null gives -1, because o1 is checked first. Equal HullPoints count as equal. Otherwise
	/// the larger baseSize sorts first: baseSize 3 against 2 returns -1. Equal baseSize returns 0
	/// even when HullPoints differ.
	/// </summary>
	public int Compare(GameObject o1, GameObject o2)
	{
		if (o1 == null)
		{
			return -1;
		}
		if (o2 == null)
		{
			return 1;
		}
		if (o1.GetComponent<ShipProfile>().HullPoints == o2.GetComponent<ShipProfile>().HullPoints)
		{
			return 0;
		}
		return o1.GetComponent<ShipProfile>().baseSize == o2.GetComponent<ShipProfile>().baseSize ? 0 : (o1.GetComponent<ShipProfile>().baseSize < o2.GetComponent<ShipProfile>().baseSize ? +1 : -1);
	}
}


/// <summary>
/// weapon list comparer, sort by weapon force.
/// </summary>
public class WeaponComparer : IComparer<GameObject>
{
	
	  /// <summary>
	  /// Sorts by effective force, highest first. Tentacle and claws weapons count as force 99, so
	  /// they come ahead of ranged weapons with a lower force. A null object sorts before any
	  /// non-null one.
	  /// </summary>
	  public int Compare(GameObject lhs, GameObject rhs)
	  {
	    // A null value means that this object is greater.
	    // Sort weapons in descending order of weapon force.
	    if (lhs == null && rhs == null)
	    {
	      return 0;
	    }
	    else if (lhs == null)
	    {
	      return -1;
	    }
	    else if (rhs == null)
	    {
	      return 1;
	    }
	
		ShipWeapon lhsw=lhs.GetComponent<ShipWeapon>();
		ShipWeapon rhsw=rhs.GetComponent<ShipWeapon>();
		ShipWeapon.weaponType lht=lhsw.type;
		ShipWeapon.weaponType rht=rhsw.type;
		// Claws are counted as tentacles here, so both close combat weapons sort as force 99.
		lht=(lht==ShipWeapon.weaponType.claws)?ShipWeapon.weaponType.tentacle:lht;
		rht=(rht==ShipWeapon.weaponType.claws)?ShipWeapon.weaponType.tentacle:rht;
	    int lhf=lhsw.force;
		int rhf=rhsw.force;
		// Example: a tentacle weapon with force 2 against a battery with force 6 compares 99 with
		// 6 and returns -1, so the tentacle sorts first.
		int left=(lht==ShipWeapon.weaponType.tentacle)?99:lhf;
		int right=(rht==ShipWeapon.weaponType.tentacle)?99:rhf;
	   
	    if (left == right)
	    {
	      return 0;
	    }
	    return (left>right) ? -1 : 1;
	  }
}

/// <summary>
/// controller for current game state 
/// </summary>
/// <remarks>
/// - Created 05/01/2017 </remarks>
public partial class GameManager : Photon.MonoBehaviour
{
	public enum cameraZoom
	{
		strategic,
		tactic,
		close
	}

	/// <summary>
	/// The explicit values matter because loadBattleData casts the saved integer solarDirection
	/// straight to this enum.
	/// </summary>
	public enum shipSide
	{
		front = 0,
		right,
		left,
		back
	}

	public enum spaceRegion
	{
		flareRegion,
		mercurialZone,
		innerBiosphere,
		primaryBiosphere,
		outerReaches,
		deepSpace 
	}

	public enum weaponArcs
	{
		front = 0,
		starboard,
		portside,
		frontAndSides,
		full,
		bothSides
	}

	/// <summary>
	/// Saved ships store currentOrder as an int that is cast back to this enum, so reordering
	/// members changes what existing saves load as.
	/// </summary>
	public enum orders
	{
		none,
		allAheadFull,
		burnRetros,
		comeToNewHeading,
		lockOn,
		reloadOrdnance,
		braceForImpact
	}

		/// <summary>
		/// Saved ships keep critical damages as plain ints that are cast back here, so each member
		/// must keep its numeric value for existing saves to restore correctly.
		/// </summary>
		public enum criticalDamage{
		dorsalArmamentDamaged=2,
		starboardArmamentDamaged=3,
		portsideArmamentDamaged=4,
		prowArmamentDamaged=5,
		engineRoomDamaged=6,
		fire=7,
		thrustersDamaged=8,
		bridgeSmashed=9,
		shieldsCollapse=10,
		hullBreach=11,
		bulkheadCollapse=12,
		sporeCystsInjured=13,
		starBoardArmamentWounded=14,
		portArmamentWounded=15,
		prowArmamentWounded=16,
		thoraxArmamentWounded=17,
		heavyWound=18,
		dischargeVentWounded=19,
		synapseSevered=20,
		sporeCystsRuptured=21,
		severeWound=22,
		massiveHaemorrhage=23,
		lancesDamaged=24,
		lancesDamagedBis=25,
		batteryWeaponsDamaged=26,
		ordnanceBaysDamaged=27,
		reactorsDamaged=28,
		fireDefense=29,
		orbitLost=30,
		orbitLostBis=31,
		shieldsDestroyed=32,
		hullBreachDefense=33,
		bulkheadCollapseDefense=34,
		sepulchreLD=35,
		sepulchreOrder=36,
		powerFlowPort=37,
		powerFlowStar=38,
		powerFlowLightning=39,
		powerFlowLightPart=40,
		driveDamagedTurn=41,
		driveDamagedMove=42,
		inertialDriveDamaged=43,
		sepulchreDamaged=44,
		commandCoreDamaged=45,
		powerSurge=46,
		rupturedPowerCore=47
	};

	/// <summary>
	/// used to load battle the data.
	/// </summary>
	void loadBattleData(){
		
		// The saved data is loaded for the current game mode and campaign level name, and the rest
		// of the method reads only savedBattleData. initSunLight runs right after solarDirection
		// is set, so the light uses the restored side.
		BattleSave.BattleData.Load(mode.gameModeVar,nextLevelName.campaign);
		ContainedBattleData containerData = BattleSave.BattleData.savedBattleData;
		solarDirection = (shipSide)containerData.solarDirection;
		initSunLight();
		maxTurns = containerData.maxTurns;
		turn = containerData.turn;
		turnPhase = containerData.turnPhase;
		// Both lists are cleared, so loading replaces the current players and ownerless ships
		// instead of adding to them.
		players.Clear();
		shipsToNoOne.Clear();
		GameObject g1,g2;
		// These map the saved shipID, squadron number and waveID to the objects created in this
		// load. Objectives, boardings, reinforcements and cutscenes look them up later, so waves
		// and ships must be rebuilt before those steps.
		Dictionary<int,GameObject> shipRelationship= new Dictionary<int,GameObject>();
		Dictionary<int,GameObject> squadronRelationship= new Dictionary<int,GameObject>();
		Dictionary<int,GameObject> waveRelationship= new Dictionary<int,GameObject>();
		foreach (ContainedBattleData.PlayerData pd in containerData.players)
		{
			// Players are added in saved order, so a saved ownerID or playerID is used directly as
			// an index into players.
			g1=PhotonNetwork.Instantiate("GCPlayer", Vector3.zero, Quaternion.identity,0);
			GCPlayer component=g1.GetComponent<GCPlayer>();
			component.units.Clear();
			component.ordnanceWaves.Clear();
			component.prettyName=pd.prettyName;
			component.human=pd.human;
			component.color=floatToColor(pd.color);
			component.secondus=pd.secondus;
			component.playerNumberOfShips=pd.playerNumberOfShips;
			component.score=pd.score;
			component.successfulObjectives=pd.successfulObjectives;
			component.orderReroll=pd.orderReroll;
			component.ordnancePhaseDone=pd.ordnancePhaseDone;
			component.repairPhaseDone=pd.repairPhaseDone;
			// A loaded battle is past deployment, so every player is marked as deployed, and the
			// deployment zones and deploy UI are destroyed below.
			component.deploymentDone=true;
			players.Add(component);
		}
		foreach(GameObject g in mission.player1DeploymentZones){
			Destroy(g);
		}
		foreach(GameObject g in mission.player2DeploymentZones){
			Destroy(g);
		}
		Destroy(deployUI);
		mission.player1DeploymentZones.Clear();
		mission.player2DeploymentZones.Clear();
		foreach (ContainedBattleData.OrdnanceWaveData owd in containerData.ordnanceWaves)
		{
			
			// An exception anywhere in one wave abandons the rest of that wave, including objects
			// already instantiated, and the loop moves on to the next saved wave.
			try{
				if(owd.ordnances.Count>0){
					g1=PhotonNetwork.Instantiate("ordnanceWave", Vector3.zero, Quaternion.identity,0);
					waveRelationship.Add(owd.waveID,g1);
					OrdnanceWave component=g1.GetComponent<OrdnanceWave>();
					//player1 reinforcement got ownerID=666 because not existing at the time of save
					if(owd.ownerID==666 && owd.reinforcement){
						waveToReinforcement.Add(g1);
						component.owner=null;
					}
					else{
						// Any ownerID other than the 666 reinforcement case must be a valid
						// players index. Otherwise the access throws and the catch skips the wave.
						players[owd.ownerID].ordnanceWaves.Add(g1);
						component.owner=players[owd.ownerID];
					}
					component.torpedoeWave=owd.torpedoeWave;
					component.speed=owd.speed;
					component.canTurn=owd.canTurn;
					component.hasTurned=owd.hasTurned;
					component.existForPlayer1=owd.existForPlayer1;
					component.reinforcement=owd.reinforcement;
					foreach (ContainedBattleData.OrdnanceData od in owd.ordnances)
					{	
						// Each saved ordnance becomes a child of the wave object and takes the
						// wave's owner, which may be null for a reinforcement wave.
						GameObject newOrd=PhotonNetwork.Instantiate(od.resourceName, Vector3.zero, Quaternion.identity,0);
						OrdnanceProfile bomber=newOrd.GetComponent<OrdnanceProfile>();
						//only wave owner can shoot on the wave (used forblast marker)
						bomber.owner=component.owner;
						bomber.wave=g1;
						bomber.resilient=od.resilient;
						bomber.bombersBoosted=od.bombersBoosted;
						bomber.saved=od.saved;
						component.ordnances.Add(newOrd);
						newOrd.transform.SetParent(g1.transform);
					}
					//used for mine avoid targetting opponents ships
					if(component.ordnances[0].GetComponent<OrdnanceProfile>().type==OrdnanceProfile.ordnanceType.mine){
						component.ordnances[0].GetComponent<OrdnanceProfile>().owner=component.owner;
					}
					// Position and rotation are applied before resetOrdnancesPosition so the
					// children are laid out around the restored wave transform.
					g1.transform.position =floatToVector3(owd.position);
					g1.transform.eulerAngles =floatToVector3(owd.rotation);
					component.resetOrdnancesPosition();
					if(component.reinforcement){
						// Reinforcement waves stay inactive until they are brought in.
						g1.SetActive(false);
					}
				}
				else{
					// A saved wave with no ordnances is rebuilt as an orbitalMine prefab with no
					// children and is never registered in waveRelationship. Ships, objectives or
					// cutscenes that reference its waveID therefore cannot resolve it.
					g1=PhotonNetwork.Instantiate("orbitalMine", Vector3.zero, Quaternion.identity,0);
					OrdnanceWave component=g1.GetComponent<OrdnanceWave>();
					players[owd.ownerID].ordnanceWaves.Add(g1);
					component.owner=players[owd.ownerID];
					component.torpedoeWave=owd.torpedoeWave;
					component.speed=owd.speed;
					component.canTurn=owd.canTurn;
					component.hasTurned=owd.hasTurned;
					component.existForPlayer1=owd.existForPlayer1;
					component.reinforcement=owd.reinforcement;
					g1.transform.position =floatToVector3(owd.position);
					g1.transform.eulerAngles =floatToVector3(owd.rotation);
				}
			}
			catch{
				
			}
		}
		// Ships are rebuilt after waves, so ordnanceEncountered below can resolve wave IDs.
		foreach (ContainedBattleData.ShipData sd in containerData.ships)
		{
			try{
				g1=PhotonNetwork.Instantiate(sd.resourceName, Vector3.zero, Quaternion.identity,0);
				// The prefab comes from the saved resourceName.
				shipRelationship.Add(sd.shipID,g1);
				ShipProfile profile=g1.GetComponent<ShipProfile>();
				CurrentState state=g1.GetComponent<CurrentState>();
				g1.transform.position = floatToVector3(sd.position);
				g1.transform.eulerAngles = floatToVector3(sd.rotation);
				//no team
				if(sd.ownerID==666)
				{
					//some gothic ldd task force
					if(sd.reinforcement){
						shipsToReinforcement.Add(g1);
					}
					else{
						shipsToNoOne.Add(g1);
					}
					profile.owner=null;
				}
				else
				{
					players[sd.ownerID].units.Add(g1);
					profile.owner=players[sd.ownerID];
				}
				profile.LeaderShip=sd.baseLD;
				profile.startDown=sd.startDown;
				profile.preExistForPlayer1=sd.existForPlayer1;
				profile.reinforcement=sd.reinforcement;
				profile.currentOrder=(orders)sd.currentOrder;
				profile.removeBraced=sd.removeBraced;
				profile.currentHP=sd.currentHP;
				profile.shipName=sd.shipName;
				profile.hasToReload=sd.hasToReload;
				// Torpedo and craft reload flags are applied only when hasToReload is set.
				// Otherwise the saved torpReload and craftReload values are ignored.
				if(profile.hasToReload)
				{
					if(sd.torpReload)
					{
						setTorpReload(g1);
					}
					if(sd.craftReload)
					{
						setCraftReload(g1);
					}
				}
				// Crit and boost lists are cleared before refilling, so the prefab's defaults
				// never mix with saved entries.
				profile.criticalDamages.Clear();
				foreach(int crit in sd.criticalDamages)
				{
					profile.criticalDamages.Add((criticalDamage)crit);
				}
				profile.boostCards.Clear();
				foreach(int crit in sd.boostCards)
				{
					profile.boostCards.Add((ShipProfile.EBoostCard)crit);
				}
				// A squadron value of 0 means the ship is not in a squadron. Any other value is a
				// key shared by all ships of one squadron in the save.
				if(sd.squadron!=0)
				{
					//create squadorn circle
					GameObject circle = Instantiate(Resources.Load<GameObject>("UI/squadronCircle"),Vector3.zero,Quaternion.identity);
					circle.transform.SetParent(g1.transform, false);
					circle.transform.localPosition=Vector3.zero;
					circle.name="squadronCircle";
					circle.GetComponent<squadronCircle>().updatePos();					
					//if squadron relationship contain, relationship to currentsqquadron
					if(squadronRelationship.ContainsKey(sd.squadron))
					{
						profile.squadron=squadronRelationship[sd.squadron];
						Squadron sq=squadronRelationship[sd.squadron].GetComponent<Squadron>();
						sq.ships.Add(g1);
						// Each further ship found with the same key increments
						// originalNumberOfShips. For example, three saved ships with squadron 4
						// give one Squadron with 3 ships.
						sq.originalNumberOfShips++;
						sq.GetComponent<Squadron>().createLines();
						sq.GetComponent<Squadron>().refreshSquadron();
					}
					//else create new squadron and add relationship
					else
					{
						// The first ship read with a new key creates the Squadron. If that ship is
						// a reinforcement, the whole squadron object is hidden, whatever the later
						// ships are.
						g2=PhotonNetwork.Instantiate("squadron", Vector3.zero, Quaternion.identity,0);
						squadronRelationship.Add(sd.squadron,g2);
						profile.squadron=g2;
						Squadron sq=g2.GetComponent<Squadron>();
						sq.ships.Add(g1);
						sq.originalNumberOfShips=1;
						sq.GetComponent<Squadron>().createLines();
						sq.GetComponent<Squadron>().refreshSquadron();
						if(profile.reinforcement)
						{
							g2.SetActive(false);
						}
					}
				}
				profile.numberOfShipsKilled=sd.numberOfShipsKilled;
				profile.ShipCategory=(ShipProfile.shipCategory)sd.category;
				state.movedThisTurn=sd.movedThisTurn;
				state.turretShooted=sd.turretShooted;
				state.instinctiveBehaviourBypassed=sd.instinctiveBehaviourBypassed;
				// Wave IDs with no restored wave, such as empty orbital mines or failed waves, are
				// dropped from the encountered list.
				foreach (int i in sd.ordnanceEncountered){
					if(waveRelationship.ContainsKey(i)){
						
						state.ordnanceAlreadyEncountered.Add(waveRelationship[i]);
					}
				}
				
				// The compass is created here. Boarding restore later finds it by the child name
				// "Compass".
				createCompass(g1);
				state.updateDamageCursor();
				if(profile.reinforcement){
					g1.SetActive(false);
				}
			}
			catch{
				
			}
		}
		// These saved IDs are indices into players, so a save with fewer players than an index
		// throws here, outside any try.
		currentPlayer=players[containerData.currentPlayerID];
		originalTurnPlayer=players[containerData.originalTurnPlayerID];
		originalP1=players[containerData.originalP1];
		originalP2=players[containerData.originalP2];
		originalP1Faction=(ArmyList.faction)containerData.originalP1Faction;
		// battleCase must hold at least two values and initialArmyValue at least two. Index 0
		// belongs to player 1 and index 1 to player 2.
		armyP1.caseBattle = new Vector2(
			containerData.battleCase[0],
			containerData.battleCase[1]);
		armyP1.pointValue=containerData.initialArmyValue[0];
		armyP2.pointValue=containerData.initialArmyValue[1];
		armyP1.numberOfShips=originalP1.playerNumberOfShips;
		armyP2.numberOfShips=originalP2.playerNumberOfShips;

		mission.numberOfTurns=maxTurns;
		// An AI controller is added only when original player 2 is not human. With no units it
		// gets the Imperium AI; otherwise the faction of its first unit picks the AI. A human
		// player 2 or an unlisted faction leaves AI_Behaviour as it was.
		if(!originalP2.human&&originalP2.units.Count==0)
		{
			AI_Behaviour = gameObject.AddComponent<AI_Imperium>();
		}
		else if(!originalP2.human&&originalP2.units[0].GetComponent<ShipProfile>().faction==ArmyList.faction.tyranids)
		{
			AI_Behaviour = gameObject.AddComponent<AI_Tyranid>();
		}
		else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.imperium)
		{
			AI_Behaviour = gameObject.AddComponent<AI_Imperium>();
		}
		else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines)
		{
			AI_Behaviour = gameObject.AddComponent<AI_SpaceMarines>();
		}
		else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer)
		{
			// fleshTearer reuses the Space Marines AI.
			AI_Behaviour = gameObject.AddComponent<AI_SpaceMarines>();
		}
		else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.necron)
		{
			AI_Behaviour = gameObject.AddComponent<AI_Necron>();
		}
		else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.chaos)
		{
			AI_Behaviour = gameObject.AddComponent<AI_Chaos>();
		}

		colorBases();
		List<GameObject> celestials=new List<GameObject>();
		celestials.AddRange(GameObject.FindGameObjectsWithTag("celestial"));
		// Every object tagged "celestial" is given to original player 2 in challenge mode and to
		// original player 1 in all other modes.
		foreach(GameObject cel in celestials)
		{
			if(mode.gameModeVar==gameMode.EGameMode.challenge){
				cel.GetComponent<celestian>().owner=originalP2;
			}
			else{
				cel.GetComponent<celestian>().owner=originalP1;
			}
		}
		// Decorums are restored in any mode except campaign, and in campaign only when the active
		// scene is "battle".
		if(mode.gameModeVar!=gameMode.EGameMode.campaign|| SceneManager.GetActiveScene().name=="battle"){
			foreach (ContainedBattleData.DecorumData dd in containerData.decorums)
			{
				try{
					if(dd.resourceName=="blast_marker")
					{
						// The low-quality blast marker prefab is used when lowQuality is set.
						string prefix = lowQuality?"blast_marker_low":"blast_marker";
						GameObject blastMarker=PhotonNetwork.InstantiateSceneObject(prefix, Vector3.zero, Quaternion.identity,0,null);
						blastMarker.transform.position =floatToVector3(dd.position);
						blastMarker.transform.eulerAngles =floatToVector3(dd.rotation);
						// The marker's view ID is sent to all clients through
						// updateShipAroundBlast after its transform is placed.
						base.gameObject.GetPhotonView().RPC("updateShipAroundBlast",PhotonTargets.All,blastMarker.GetPhotonView().viewID);
					}
					else{
						GameObject decorum=PhotonNetwork.InstantiateSceneObject(dd.resourceName, Vector3.zero, Quaternion.identity,0,null);
						decorum.transform.position =floatToVector3(dd.position);
						decorum.transform.eulerAngles =floatToVector3(dd.rotation);

					}
				}
				catch{
				
				}
			}
		}
		// Saved objectives are stored as one flat list, player 1 first and then player 2. The
		// index moves forward for every objective, so a failed objective does not shift later
		// ones onto the wrong data.
		int missionVarPass=0;
		// A player 1 objective gets its player from the saved playerID and its targets from the
		// ship or wave maps.
		foreach(missionObjective mos in mission.GetComponent<gameMission>().player1objectives){
			try{
				ContainedBattleData.MissionObjData data=containerData.missionObjs[missionVarPass++];
				mos.player=players[data.playerID];
				mos.succeeded=data.successful;
				mos.targetCount=data.targetCount;
				// When the saved target list is empty, the objective keeps the targets it already
				// has.
				if(data.targets.Count>0){
					mos.objectiveTargets.Clear();
					foreach(int i in data.targets){
						
						//pas confile a faire un objectif pour un ordnance :
						if(data.targettingOrdnance){
							// One flag covers the whole objective, so all of its targets are
							// either waves or ships. An ID missing from the chosen map throws and
							// leaves the remaining targets unrestored.
							mos.objectiveTargets.Add(waveRelationship[i]);
						}
						else{
							mos.objectiveTargets.Add(shipRelationship[i]);
						}
					}
				}
			}
			catch{
			
			}
		}
		foreach(missionObjective mos in mission.GetComponent<gameMission>().player2objectives){
			try{
				ContainedBattleData.MissionObjData data=containerData.missionObjs[missionVarPass++];
				mos.player=players[data.playerID];
				mos.succeeded=data.successful;
				mos.targetCount=data.targetCount;
				if(data.targets.Count>0){
					mos.objectiveTargets.Clear();
					foreach(int i in data.targets){
						//pas confile a faire un objectif pour un ordnance :
						if(data.targettingOrdnance){
							mos.objectiveTargets.Add(waveRelationship[i]);
						}
						else{
							mos.objectiveTargets.Add(shipRelationship[i]);
						}
					}
				}
			}
			catch{
			
			}
		}
		// Each boarding links two restored ships by saved shipID and flags both as boarding.
		boardings.Clear();
		foreach (ContainedBattleData.BoardingData bd in containerData.boardings)
		{
			try{
				g1=PhotonNetwork.Instantiate ("Boarding", Vector3.zero, Quaternion.identity,0);
				GameObject ship1=shipRelationship[bd.ship1];
				GameObject ship2=shipRelationship[bd.ship2];
				g1.GetComponent<boarding>().initialize(ship1,ship2);
				boardings.Add(g1);
				ship1.GetComponent<CurrentState> ().boarding=true;
				ship2.GetComponent<CurrentState> ().boarding=true;
				// The compass UI is refreshed so the boarding state shows on both ships.
				ship1.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
				ship2.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
			}
			catch{
			
			}
		}
		int toPass=0;
		// Scene reinforcement objects are paired with saved entries by position: the n-th object
		// found gets the n-th saved entry. This only matches when the save used the same
		// enumeration order.
		foreach (renforts rf in FindObjectsOfType <renforts>())
		{
			try{
				ContainedBattleData.ReinforcementData rd=containerData.reinforcements[toPass++];
				rf.shipsRenforts.Clear();
				foreach(int i in rd.shipsRenforts){
					//un objectif peut etre un ordnance, il est peut etre dans le dictionnaire onbjectif d'ordnance
					if(rd.ordnance){
						rf.shipsRenforts.Add(waveRelationship[i]);
					}
					else{
						rf.shipsRenforts.Add(shipRelationship[i]);
					}
				}
			}
			catch{
			
			}
		}
		// Cutscene targets are restored by matching each scene Dialogue to saved data by name.
		Dialogue[] dialogues=FindObjectsOfType<Dialogue> ();
		foreach(Dialogue dia in dialogues)
		{
			try{
				//Find() returns first element matching predicate
				ContainedBattleData.CutsceneData toRetrieve= new ContainedBattleData.CutsceneData();
				toRetrieve=containerData.cutscenes.Find((dat=>dat.name==dia.name));
				// A dialogue whose name comes back null from the saved cutscenes is treated as
				// already done: its event is removed from eventsManager and its passes are left
				// unchanged.
				if(toRetrieve.name==null){
					EventsManager.BFGEvent eve=eventsManager.BFGEvents.Find((ee=>ee.dialogue==dia));
					eventsManager.BFGEvents.Remove(eve);
					continue;
				}
				// toRetrieve.ordnance and toRetrieve.mapIndex are parallel lists read at the same
				// index. For example, the third targeting pass reads index 2 in both, even if
				// other pass types come between.
				int targetPassIndex=0;
				foreach (Dialogue.dialoguePass dp in dia.dialoguePasses)
				{
					if(dp.passType==Dialogue.IDialoguePassType.pointage || dp.passType==Dialogue.IDialoguePassType.surbrillance || dp.passType==Dialogue.IDialoguePassType.zoom){
						// mapIndex 6666 or an id that cannot be resolved clears the target. targetPassIndex
						// counts only passes that point, highlight or zoom, so it must follow the
						// saved order of those passes.
						if(!toRetrieve.ordnance[targetPassIndex] && toRetrieve.mapIndex[targetPassIndex]!=6666 && shipRelationship.ContainsKey(toRetrieve.mapIndex[targetPassIndex])){
							dp.target=shipRelationship[toRetrieve.mapIndex[targetPassIndex]];
						}
						else if(toRetrieve.ordnance[targetPassIndex] && toRetrieve.mapIndex[targetPassIndex]!=6666 && waveRelationship.ContainsKey(toRetrieve.mapIndex[targetPassIndex])){
							dp.target=waveRelationship[toRetrieve.mapIndex[targetPassIndex]];
						}
						else{
							dp.target=null;
						}
						targetPassIndex++;
					}
				}
			}
			catch{
			
			}
		}
	}

}
