/*
 * Tracks a signed charge for each planet orbit on the campaign map: player actions push it up and
 * opponent actions push it down. Reaching four in either direction resets the charge and spawns
 * reinforcement fleets at that planet. charges is the same dictionary as the one chosen for the
 * current map, and each change redraws four dots per orbit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class planetCharges : MonoBehaviour {

	public static planetCharges singleton;

	public Sprite[] puceSprites;

	public Dictionary<int,int> charges = new Dictionary<int,int>();
	public Dictionary<int,int> chargesCryptus = new Dictionary<int,int>(){ { 0, 0 }, {1, 0}, {2, 0}, {3, 0}};
	public Dictionary<int,int> chargesVitria = new Dictionary<int,int>(){ { 0, 0 }, {1, 0}};
	public Dictionary<int,int> chargesFlesh = new Dictionary<int,int>();

	public Dictionary<int,Vector2> planetPositionInCryptusOrbit = new Dictionary<int, Vector2> () {
		{ 0, new Vector2(0f,1f) },
		{ 1, new Vector2(1f,3f) },
		{ 2, new Vector2(2f,0f) },
		{ 3, new Vector2(4f,3f) }
	};

	public Dictionary<int,Vector2> planetPositionInVitriaOrbit = new Dictionary<int, Vector2> () {
		{ 0, new Vector2(0f,2f) },
		{ 1, new Vector2(2f,1f) }
	};

	Dictionary<int,Vector2> planetPositionInFleshOrbit = new Dictionary<int, Vector2> ();

	void Awake(){
		singleton = this;
		// Map 1 uses the Vitria table, map 2 the Flesh table, and any other map the Cryptus table.
		charges = MapManager.singleton.CurrentMap==1?chargesVitria:MapManager.singleton.CurrentMap==2?chargesFlesh:chargesCryptus;
	}

	/// <summary>
	/// A charge of 3 plus a player dot reaches 4: it resets to 0 and spawns two imperial fleets at
	/// orbit 1, or one fleet elsewhere, which is space marines at orbit 2 once lastMainMissionDone
	/// is at least 5. A dot from the other side moves the charge one step toward zero.
	/// </summary>
	public void addOneDot(int orbit, bool player){
		if (charges [orbit] == 0) {
			charges [orbit] += player ? 1 : -1;
		} else if (charges [orbit] > 0 && player) {
			charges [orbit] += 1;
			if (charges [orbit] == 4) {
				charges [orbit] = 0;
				if (orbit == 1) {
					addReinforcement (2, true, ArmyList.faction.imperium, MapManager.singleton.Vitria ? planetPositionInVitriaOrbit [orbit] : planetPositionInCryptusOrbit [orbit]);
				} else {
					addReinforcement (1, true, orbit == 2 && MapManager.singleton.lastMainMissionDone >=5 ? ArmyList.faction.spaceMarines : ArmyList.faction.imperium, MapManager.singleton.Vitria ? planetPositionInVitriaOrbit [orbit] : planetPositionInCryptusOrbit [orbit]);
				}
			}
		} else if (charges [orbit] < 0 && !player) {
			charges [orbit] -= 1;
			if (charges [orbit] == -4) {
				charges [orbit] = 0;
				addReinforcement (1, false, ArmyList.faction.tyranids, MapManager.singleton.Vitria ? planetPositionInVitriaOrbit [orbit] : planetPositionInCryptusOrbit [orbit]);
			}
		} else if (charges [orbit] < 0 && player){
			charges [orbit] +=1;
		} else if (charges [orbit] > 0 && !player){
			charges [orbit] -= 1;
		}
		resetChargesSprites ();
	}

	public void resetChargesSprites(){
		foreach (int key in charges.Keys) {
			for (int i = 0; i < 4; i++) {

				// Dot i shows the player sprite when the charge exceeds i and the opponent sprite
				// when it is below -i, so a charge of -2 marks dots 0 and 1.
				gameObject.transform.GetChild (key).GetChild (i).Find ("Image").GetComponent<UnityEngine.UI.Image> ().sprite = (charges[key] > i ? puceSprites[1] : (charges[key] < -i ? puceSprites[2] : puceSprites[0]));
			}
		}
	}

	public void addReinforcement(int number, bool isForPlayer, ArmyList.faction faction, Vector2 mapPos){
		StartCoroutine (addReinforcementOneByOne (number, isForPlayer, faction, mapPos));
	}

	/// <summary>
	/// Spawns the fleets half a second apart rather than all at once.
	/// </summary>
	IEnumerator addReinforcementOneByOne(int number, bool isForPlayer, ArmyList.faction faction, Vector2 mapPos){
		for(int k = 0;k<number;k++){
			MapManager.singleton.generateFleetReinforcement (isForPlayer, faction, mapPos, true);
			yield return new WaitForSeconds (0.5f);
		}
	}

	public void showCharges(bool display, int index){
		if (!MapManager.singleton.Vitria && index == 4) {
			//3 is Cryptus
			index = 3;
		} else if(MapManager.singleton.Vitria && index == 2){
			//1 is Vitria
			index=1;
		}
		gameObject.transform.GetChild (index).gameObject.SetActive (display);
	}
}
