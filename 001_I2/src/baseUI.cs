/*
 * Refreshes a ship's base overlay from its ShipProfile and CurrentState: damage ring, current
 * order icon, shield pips and status icons. updateData finds named children of this object on each
 * call and changes nothing by itself, so it has to be called again after the ship's stats change.
 * Order sprites and blast-marker counts come from GameManager.singleton, which must exist before
 * the call.
 */
using UnityEngine;
using UnityEngine.UI;

public class baseUI : MonoBehaviour {

/// <summary>
/// Ship whose stats are shown; while it is null or has no ShipProfile, updateData leaves the
/// overlay untouched.
/// </summary>
public GameObject ship;

//sets all of the baseUI data (orders, shields,etc)
public void updateData() {

	//exit if no ship asigned
	if (this.ship == null || this.ship.GetComponent<ShipProfile>() == null) {
		return;
	}

	//updates health bar
	ShipProfile stats = ship.GetComponent<ShipProfile>();

	// The ring shows damage taken, not health left: with 4 hull points and 3 remaining, the fill
	// is 1 - 3/4 = 0.25, and at full health it is empty. The float cast keeps the division from
	// truncating.
	transform.Find("base_circle").GetComponent<Image>().fillAmount = 1f - (stats.currentHP)/(float)stats.HullPoints;

	//hides or displays orders
	switch (stats.currentOrder) {
	// Each listed order shows the sprite at its own index 1 to 6 of orderTextures, and index 0 is
	// not used here. An order missing from this switch leaves the icon as it was.
	case GameManager.orders.none:
		transform.Find ("order").gameObject.SetActive (false);
		break;
	case GameManager.orders.allAheadFull:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [1];
		break;
	case GameManager.orders.lockOn:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [2];
		break;
	case GameManager.orders.comeToNewHeading:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [3];
		break;
	case GameManager.orders.reloadOrdnance:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [4];
		break;
	case GameManager.orders.burnRetros:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [5];
		break;
	case GameManager.orders.braceForImpact:
		transform.Find ("order").gameObject.SetActive (true);
		transform.Find ("order").GetComponent<Image> ().sprite = GameManager.singleton.shipUI.orderTextures [6];
		break;
	}

	//hides or displays shields
	int shieldValue = stats.Shield;
	
	//counts number of blast markers
	int blastMarkerShieldsDown = GameManager.singleton.countBlastMarkersInContact(ship);

	Color greenish = new Color(0.46f, 0.89f, 1f, 1f);
	Color orange = new Color(0.95f, 0.3f, 0.01f, 1f);

	// Pip k shows when the shield value is above k-1 and turns orange once the blast markers reach
	// shieldValue-(k-1), so markers take out pips from the highest down. With shield 3 and 2
	// markers, pip 1 stays greenish while pips 2 and 3 go orange.
	transform.Find("shield_1").gameObject.SetActive(shieldValue > 0);
	if(blastMarkerShieldsDown >= shieldValue){
		transform.Find("shield_1").GetComponent<Image>().color = orange;
	}else{
		transform.Find("shield_1").GetComponent<Image>().color = greenish;
	}

	transform.Find("shield_2").gameObject.SetActive(shieldValue > 1);
	if(blastMarkerShieldsDown >= shieldValue-1){
		transform.Find("shield_2").GetComponent<Image>().color = orange;
	}else{
		transform.Find("shield_2").GetComponent<Image>().color = greenish;
	}
	
	transform.Find("shield_3").gameObject.SetActive(shieldValue > 2);
	if(blastMarkerShieldsDown >= shieldValue-2){
		transform.Find("shield_3").GetComponent<Image>().color = orange;
	}else{
		transform.Find("shield_3").GetComponent<Image>().color = greenish;
	}

	transform.Find("shield_4").gameObject.SetActive(shieldValue > 3);
	if(blastMarkerShieldsDown >= shieldValue-3){
		transform.Find("shield_4").GetComponent<Image>().color = orange;
	}else{
		transform.Find("shield_4").GetComponent<Image>().color = greenish;
	}
	
	//if base size is 6 display also 5 and 6
	if(stats.baseSize == 6f){
			
		// Same rule for pips 5 and 6, but they are only updated on a size-6 base, and on other
		// bases they keep their earlier state.
		transform.Find("shield_5").gameObject.SetActive(shieldValue > 4);
		if(blastMarkerShieldsDown >= shieldValue-4){
			transform.Find("shield_5").GetComponent<Image>().color = orange;
		}else{
			transform.Find("shield_5").GetComponent<Image>().color = greenish;
		}
		
		transform.Find("shield_6").gameObject.SetActive(shieldValue > 5);
		if(blastMarkerShieldsDown >= shieldValue-5){
			transform.Find("shield_6").GetComponent<Image>().color = orange;
		}else{
			transform.Find("shield_6").GetComponent<Image>().color = greenish;
		}
	}

	//shows instinct
	if(stats.faction == ArmyList.faction.tyranids){
		// The instinct icon is only updated for tyranid ships. It mirrors the bypass flag for a
		// human owner and is hidden when the owner is null or not human.
		if(stats.owner != null && stats.owner.human){
			transform.Find("Instinct").gameObject.SetActive(ship.GetComponent<CurrentState>().instinctiveBehaviourBypassed);
		}else{
			transform.Find("Instinct").gameObject.SetActive(false);
		}
	}

	//shows not able to board
	transform.Find("board").gameObject.SetActive(ship.GetComponent<CurrentState>().boarding);
	
}

}
