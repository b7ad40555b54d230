/*
 * Slides a bar up into view from one bar-height below and back down, with each slide run by a
 * coroutine. Both display and hide stop any running slide first, so the last call wins. The
 * displaying and hiding flags stay true until their slide finishes.
 */
using UnityEngine;
using System.Collections;

public class lowBarMovement : MonoBehaviour
{

	public AnimationCurve cucurve;
	private float targetLowBar;
	
	public bool hiding = false;
	public bool displaying = false;
	
	void Awake (){
		targetLowBar = gameObject.GetComponent<RectTransform>().rect.size.y;
	}
	
	public void display () {
		// The height is read again on every display, so a resized bar still starts fully
		// off-screen.
		targetLowBar = gameObject.GetComponent<RectTransform>().rect.size.y;
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -targetLowBar);
		StopAllCoroutines();
		displaying = true;
		hiding = false;
		gameObject.SetActive(true);
		StartCoroutine(resizeToTarget());
	}
	
	IEnumerator resizeToTarget () {
		float timer = 0f;
		while(timer <= 1) {
			// The timer advances 3 per second, so the slide takes about a third of a second; it
			// moves the LowBar child of the parent.
			float lowBarOffset = Mathf.Lerp(targetLowBar, 0, timer);		
			transform.parent.Find("LowBar").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -lowBarOffset);
			timer += Time.deltaTime * 3;
			
			yield return null;
		}
		// The end position is snapped because the loop can stop before reaching exactly zero.
		gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		displaying = false;
	}
	
	public void hide () {
		StopAllCoroutines();
		hiding = true;
		displaying = false;
		StartCoroutine(resizeToZero());
	}
	
	IEnumerator resizeToZero () {
		float timer = 0f;
		while(timer <= 1) {
			float offset = Mathf.Lerp(0, targetLowBar, timer);		
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -offset);
			// Hiding is faster, about 0.2 s, and ends by snapping to minus the full height.
			timer += Time.deltaTime * 5;
			
			yield return null;
		}
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -targetLowBar);
		hiding = false;
	}
}
