/*
 * Slides boarding-action panels in from the screen edges and hides them again. Children are used
 * by position: 0 is the left panel and 1 the right, each with its image as its own child 1, while
 * 2, 3 and 4 are extra objects enabled only in turn phase 3. display picks the side and starts a
 * coroutine, and hide turns all five children off at once with no animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class boardingUI : MonoBehaviour {

/// <summary>
/// Indexed directly by the spriteID passed to display, so that ID must be below the array's length.
/// </summary>
public Sprite[] boardingSprites = new Sprite[4];

/// <summary>
/// Anchors are fractions of the parent: the left panel spans 40% of the width, parked past the left
/// edge at x -0.4 to 0 and shown at 0 to 0.4. The right panel mirrors it, moving from 1 to 1.4 over
/// to 0.6 to 1.
/// </summary>
Vector2 anchorMinLeftHidden = new Vector2(-0.4f,0);
Vector2 anchorMaxLeftHidden = new Vector2(-0,1);
Vector2 anchorMinLeft = new Vector2(0,0);
Vector2 anchorMaxLeft = new Vector2(0.4f,1);

Vector2 anchorMinRightHidden = new Vector2(1f,0);
Vector2 anchorMaxRightHidden = new Vector2(1.4f,1);
Vector2 anchorMinRight = new Vector2(0.6f,0);
Vector2 anchorMaxRight = new Vector2(1,1);

// hides boarding actions
public void hide() {
	transform.GetChild(0).gameObject.SetActive(false);
	transform.GetChild(1).gameObject.SetActive(false);
	transform.GetChild(2).gameObject.SetActive(false);
	transform.GetChild(3).gameObject.SetActive(false);
	transform.GetChild(4).gameObject.SetActive(false);
}

//displays boarding actions
public void display(bool left, int spriteID){

	// Child 2 is enabled for either side in phase 3, and each coroutine also enables its own
	// side's child 3 or 4.
	if(GameManager.singleton.turnPhase == 3){
		transform.GetChild(2).gameObject.SetActive(true);
	}

	if(left){
		//prepares for creating left
		StartCoroutine(showLeft(spriteID));
	}else{
		//prepares for creating right
		StartCoroutine(showRight(spriteID));
	}
	
}

//slides left window to main place
IEnumerator showLeft(int spriteID) {
	//makes sure respective object are enabled
	transform.GetChild(0).gameObject.SetActive(true);
	if(GameManager.singleton.turnPhase == 3){
		transform.GetChild(3).gameObject.SetActive(true);
	}
	
	//sets sprite
	transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().sprite = this.boardingSprites[spriteID];

	//sets initial position
	transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMin = anchorMinLeftHidden;
	transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMax = anchorMaxLeftHidden;

	float timer = 0;
	//lerps offscreen to visible
	while(timer <= 1f){
		// Doubling deltaTime makes the slide last about half a second, and at timer 0.5 the
		// anchors sit at x -0.2 to 0.2. Lerp clamps values past 1, and the assignments after the
		// loop snap to the exact end anchors.
		timer = timer + Time.deltaTime*2;
		transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(anchorMinLeftHidden, anchorMinLeft, timer);
		transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(anchorMaxLeftHidden, anchorMaxLeft, timer);

		yield return null;
	}

	//sets final position
	transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMin = anchorMinLeft;
	transform.GetChild(0).gameObject.GetComponent<RectTransform>().anchorMax = anchorMaxLeft;
}

//slides right window to main place
IEnumerator showRight(int spriteID) {
	//makes sure respective object are enabled
	transform.GetChild(1).gameObject.SetActive(true);
	if(GameManager.singleton.turnPhase == 3){
		transform.GetChild(4).gameObject.SetActive(true);
	}
	//sets sprite
	transform.GetChild(1).GetChild(1).gameObject.GetComponent<Image>().sprite = this.boardingSprites[spriteID];

	//sets initial position
	transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMin = anchorMinRightHidden;
	transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMax = anchorMaxRightHidden;

	float timer = 0;
	//lerps offscreen to visible
	while(timer <= 1f){
		timer = timer + Time.deltaTime*2;
		transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(anchorMinRightHidden, anchorMinRight, timer);
		transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(anchorMaxRightHidden, anchorMaxRight, timer);

		yield return null;
	}

	//sets final position
	transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMin = anchorMinRight;
	transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchorMax = anchorMaxRight;
}

}
