/*
 * Animates a side panel. display slides the panel in from the left by its own width. It then grows
 * the two slider backgrounds vertically and brings moveMax and backAll in from below and above,
 * with both phases eased by cucurve. hide slides the panel back out linearly. display first resets
 * every part to its start pose, and both entry points stop any running animation so that only one
 * runs at a time.
 */
using UnityEngine;
using System.Collections;

public class openClose : MonoBehaviour
{

	public AnimationCurve cucurve;
	private float targetWidth;
	private float targetSkull;
	
	public bool hiding = false;
	public bool displaying = false;
	
	void Awake (){
		targetWidth = gameObject.GetComponent<RectTransform>().rect.size.x;
		// targetSkull is a fifth of Sub_Mvt's height, e.g. 200 gives 40: the distance moveMax
		// starts below and backAll starts above their rest positions.
		targetSkull = gameObject.transform.Find("Sub_Mvt").GetComponent<RectTransform>().rect.size.y/5;
	}
	
	public void display () {
		// Sizes are read again on each display, so later layout changes are picked up.
		targetWidth = gameObject.GetComponent<RectTransform>().rect.size.x;
		targetSkull = gameObject.transform.Find("Sub_Mvt").GetComponent<RectTransform>().rect.size.y/5;
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-targetWidth, 0);
		gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background (1)").gameObject.GetComponent<RectTransform>().localScale = 
		new Vector3 (1,0,1);
		gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background").gameObject.GetComponent<RectTransform>().localScale = 
		new Vector3 (1,0,1);
		gameObject.transform.Find("Sub_Mvt").Find("moveMax").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -targetSkull);
		gameObject.transform.Find("Sub_Mvt").Find("backAll").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, targetSkull);
		// Stopping here keeps a running hide from fighting the new slide-in.
		StopAllCoroutines();
		displaying = true;
		hiding = false;
		StartCoroutine(resizeToTarget());
	}
	
	/// <summary>
	/// Each phase lasts about a third of a second; cucurve maps the linear timer to the eased
	/// fraction used by the Lerps.
	/// </summary>
	IEnumerator resizeToTarget () {
		float timer = 0f;
		while(timer <= 1) {
			float curveFloat = cucurve.Evaluate(timer);
			float offset = Mathf.Lerp(targetWidth, 0, curveFloat);		
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-offset, 0);
			timer += Time.deltaTime * 3;
			
			yield return null;
		}
		// The slide's end is snapped, since the loop can exit with the curve short of its end
		// value.
		gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		// The second phase starts only after the slide has finished.
		timer = 0f;
		while(timer <= 1) {
			float curveFloat = cucurve.Evaluate(timer);
			gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background (1)").gameObject.GetComponent<RectTransform>().localScale = 
			new Vector3 (1,Mathf.Lerp(0, 1, curveFloat),1);
			gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background").gameObject.GetComponent<RectTransform>().localScale = 
			new Vector3 (1,Mathf.Lerp(0, 1, curveFloat),1);
			float skullOffset = Mathf.Lerp(targetSkull, 0, curveFloat);
			gameObject.transform.Find("Sub_Mvt").Find("moveMax").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -skullOffset);
			gameObject.transform.Find("Sub_Mvt").Find("backAll").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, skullOffset);

			timer += Time.deltaTime * 3;
			
			yield return null;
		}
		// The final pose is written explicitly for the same reason.
		gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background (1)").gameObject.GetComponent<RectTransform>().localScale = 
		new Vector3 (1,1,1);
		gameObject.transform.Find("Sub_Mvt").Find("Slider").Find("Background").gameObject.GetComponent<RectTransform>().localScale = 
		new Vector3 (1,1,1);
		gameObject.transform.Find("Sub_Mvt").Find("moveMax").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		gameObject.transform.Find("Sub_Mvt").Find("backAll").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		displaying = false;

	}
	
	public void hide () {
		StopAllCoroutines();
		hiding = true;
		displaying = false;
		StartCoroutine(resizeToZero());
	}
	
	/// <summary>
	/// Hide ignores cucurve and runs for about 0.2 s, then sets the exact off-screen offset.
	/// </summary>
	IEnumerator resizeToZero () {
		float timer = 0f;
		while(timer <= 1) {
			float offset = Mathf.Lerp(0, targetWidth, timer);		
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-offset, 0);
			timer += Time.deltaTime * 5;
			
			yield return null;
		}
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-targetWidth, 0);
		hiding = false;

	}
}
