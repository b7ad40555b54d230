/*
 * Holds one ship's per-turn bookkeeping as public flags, counters and lists that other scripts
 * read and write, and resets most of them when the component wakes. It also manages the ship's
 * on-screen reticule, which is created with a colour, found again through its owner reference and
 * destroyed on deselection. setAvailable and updateDamageCursor drive the ship's look: one toggles
 * the available materials and the colliders, the other pushes damage, fire and flame values from
 * ShipProfile into every material.
 */
using System.Collections.Generic;
using UnityEngine;

using Photon;

public class CurrentState : Photon.MonoBehaviour{

	[HideInInspector]public bool actionTaken;
	[HideInInspector]public float movedThisTurn;
	[HideInInspector]public bool hasTurned;
	[HideInInspector]public bool hasTurnedBis;
	[HideInInspector]public bool startedFire;
	[HideInInspector]public bool canReceiveOrder;
	[HideInInspector]public bool provokedUncancellableEvent;
	[HideInInspector]public bool shootAnywhere;
	[HideInInspector]public bool moraleForTargetsDone;
	[HideInInspector]public GameObject failedBraceAgainst;
	[HideInInspector]public List<GameObject> targettedBy = new List<GameObject>();
	[HideInInspector]public List<GameObject> targettedByShips = new List<GameObject>();
	[HideInInspector]public int turretShooted;
	[HideInInspector]public bool triedToRam;
	[HideInInspector]public List<GameObject> ramEncountered;
	[HideInInspector]public bool boarding;
	[HideInInspector]public bool failedDisengage;
	[HideInInspector]public bool willTouchAnAlly;
	float cursor;
	float cursorFlames;
	int cursorSwitchFlames;

	[HideInInspector]public bool canUseSynapticControl = true;

	[HideInInspector]public List<GameObject> ordnanceAlreadyEncountered = new List<GameObject>();

	[HideInInspector]public bool instinctiveBehaviourBypassed;
	[HideInInspector]public bool teleported;

	/// <summary>
	/// canReceiveOrder and shootAnywhere start true, the other reset flags start false, and the
	/// counters start at zero.
	/// </summary>
	void Awake(){
		actionTaken = false;
		hasTurned = false;
		hasTurnedBis = false;
		startedFire = false;
		canReceiveOrder = true; 
		triedToRam = false;
		movedThisTurn = 0;
		turretShooted = 0;
		failedBraceAgainst = null;
		ordnanceAlreadyEncountered.Clear ();
		ramEncountered.Clear ();
		shootAnywhere = true;
		moraleForTargetsDone = false;
		boarding = false;
		failedDisengage = false;
		teleported = false;
	}

	/// <summary>
	/// The prefab's first child holds an image and the button that links back to this ship, and its
	/// second child holds two more images; all three take the given colour.
	/// </summary>
	public void setReticule(Color color){
		GameObject reticule = Instantiate (Resources.Load<GameObject> ("UI/reticule"));
		reticule.GetComponent<reticule> ().owningShip = this.gameObject;
		reticule.transform.GetChild (0).gameObject.GetComponent<UnityEngine.UI.Image> ().color = color;
		reticule.transform.GetChild (1).GetChild (0).GetComponent<UnityEngine.UI.Image> ().color = color;
		reticule.transform.GetChild (1).GetChild (1).GetComponent<UnityEngine.UI.Image> ().color = color;
		// Passing false keeps the prefab's local layout under the ship UI rather than its world
		// position, and making it the first sibling draws it beneath the UI elements already
		// there.
		reticule.transform.SetParent (GameManager.singleton.shipUI.gameObject.transform, false);
		reticule.transform.SetAsFirstSibling ();
		reticule.transform.GetChild (0).gameObject.GetComponent<reticuleButton> ().linkedObject = this.gameObject;
	}

	/// <summary>
	/// Scans every object tagged reticule and destroys the first one whose owningShip is this ship;
	/// nothing happens when none matches.
	/// </summary>
	public void deleteReticule(){
		List<GameObject> reticules = new List<GameObject> ();
		reticules.AddRange (GameObject.FindGameObjectsWithTag ("reticule"));
		GameObject target = reticules.Find (delegate(GameObject ret) {
			return ret.GetComponent<reticule> ().owningShip == this.gameObject;
		});
		if (target != null) {
			Destroy (target);
		}
	}

	public void Unselect(){
		deleteReticule ();
	}

	/// <summary>
	/// Turning off the capsule collider and the modele3D box collider stops raycasts from hitting
	/// the ship while it is unavailable, alongside the material swap.
	/// </summary>
	public void setAvailable(bool available){
		switchMat[] materialChanger = this.gameObject.GetComponentsInChildren<switchMat> ();
		foreach(switchMat temp in materialChanger){
			temp.switchAvailableMat (available);
		}
		this.gameObject.GetComponent<CapsuleCollider> ().enabled=available;
		this.gameObject.transform.Find ("modele3D").gameObject.GetComponent<BoxCollider> ().enabled = available;
	}

	/// <summary>
	/// A dead ship (currentHP at or below zero) gets cursor 1, fire 4 and flames 1; a crippled ship
	/// gets 0.65, 2 and 1; any other ship gets 0, 0 and 0.
	/// </summary>
	public void updateDamageCursor(){
		float curs = (this.gameObject.GetComponent<ShipProfile>().currentHP <= 0 ? 1 : (this.gameObject.GetComponent<ShipProfile>().Crippled ? 0.65f : 0));
		float cFire = (this.gameObject.GetComponent<ShipProfile>().currentHP <= 0 ? 4 : (this.gameObject.GetComponent<ShipProfile>().Crippled ? 2 : 0));
		int cSwitch = (this.gameObject.GetComponent<ShipProfile>().currentHP <= 0 ? 1 : (this.gameObject.GetComponent<ShipProfile>().Crippled ? 1 : 0));
		// Materials are rewritten only when the damage level changes; cursor starts at 0, so an
		// undamaged ship is left untouched on its first call.
		if (curs != cursor) {
			cursor = curs;
			cursorFlames = cFire;
			cursorSwitchFlames = cSwitch;
			Renderer[] renderer = this.gameObject.GetComponentsInChildren<Renderer> ();
			foreach (Renderer render in renderer) {
				for (int i = 0; i < render.materials.Length; i++) {
					// Necron ships get only the damage level and lose their emissive colour when
					// dead; other factions also get fire strength and the flame switch, and lose
					// emissive power when dead.
					if (this.gameObject.GetComponent<ShipProfile> ().faction == ArmyList.faction.necron) {
						render.materials [i].SetFloat ("_degatlevel", cursor);
						if (cursor == 1) {
							render.materials [i].SetColor ("_Emissive_color", Color.black);
						}
					} else {
						render.materials [i].SetFloat ("_degatlevel", cursor);
						render.materials [i].SetFloat ("_fire_power", cursorFlames);
						render.materials [i].SetFloat ("_flames", cursorSwitchFlames);
						if (cursor == 1) {
							render.materials [i].SetFloat ("_EmissivePower", 0);
						}
					}
				}
			}
		}
	}
}
