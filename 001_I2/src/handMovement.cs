using UnityEngine;

/// <summary>
/// Bobs the pointer image between two anchored positions, reversing at each end of a 0..1 timer
/// that moves at twice real time, so one pass takes half a second.
/// </summary>
public class handMovement : MonoBehaviour {

	public float pointerTimer = 0f;
	public Vector2 originPosition = Vector2.zero;
	public Vector2 finalPosition = Vector2.zero;
	public bool descending = true;

	void Update(){
		if(descending){
			pointerTimer+=Time.deltaTime*2f;
		}else{
			pointerTimer-=Time.deltaTime*2f;
		}
		Vector2 v2 = Vector2.Lerp(originPosition,finalPosition,pointerTimer);
		gameObject.GetComponent<UnityEngine.UI.Image>().rectTransform.anchoredPosition = v2;

		// The timer may overshoot past 0 or 1; Lerp clamps, so the image rests at the end for that
		// frame, and the timer is brought back to that end and turns toward the other.
		if(pointerTimer > 1 || pointerTimer < 0 ){
			descending = pointerTimer < 0;
			pointerTimer = Mathf.Clamp01(pointerTimer);
		}
	}
}
