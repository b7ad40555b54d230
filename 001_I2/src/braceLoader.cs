/*
 * Slides two UI images, Brace and NoBrace, in from opposite sides, then drains two fill bars and
 * calls GameManager's orderDontBrace once the first bar is empty. display() offsets the images and
 * starts the slide coroutine, which sets loading when done; Update drains only while loading is
 * set and no dialogue is displaying.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class braceLoader : MonoBehaviour {

	public bool loading;

	private float targetWidth;

	void Update () {
		if(!loading) return;
		if(GameManager.singleton.dialogueUI.dialogueDisplaying) return;

		// Each bar loses deltaTime/5 per frame, so a full bar (1) empties in about 5 seconds of
		// non-dialogue time.
		gameObject.transform.Find ("loading_back").Find ("loading").gameObject.GetComponent<Image>().fillAmount -= Time.deltaTime/5;
		gameObject.transform.Find ("loading_back (1)").Find ("loading_bis").gameObject.GetComponent<Image>().fillAmount -= Time.deltaTime/5;

		if(gameObject.transform.Find ("loading_back").Find ("loading").gameObject.GetComponent<Image>().fillAmount <= 0) {
			GameManager.singleton.orderDontBrace();
		}
	}
	
	public void display() {
		loading = false;
		// Brace's width is the slide distance for both images.
		targetWidth = transform.Find ("Brace").gameObject.GetComponent<Image>().rectTransform.rect.size.x;
		transform.Find ("Brace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (-targetWidth, 0);
		transform.Find ("NoBrace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (targetWidth, 0);
		StartCoroutine (resizeToTarget ());
	}
	
	/*
	 * Lerp utilise comme le modulo
	 * entre 2 valeurs
	 * et en fonction du % donne une valeur intermediaire
	 */
	IEnumerator resizeToTarget(){
		float timer = 0f;
		
		while(timer <= 1)
		{
			float offset = Mathf.Lerp(targetWidth, 0, timer);
			transform.Find ("Brace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (-offset, 0);
			transform.Find ("NoBrace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (offset, 0);
			// The timer grows 2 per second, so the slide lasts about half a second.
			timer += Time.deltaTime * 2;
			yield return null;
		}
		
		// The last lerp step can stop short of zero, so both images are snapped into place.
		transform.Find ("Brace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (0, 0);
		transform.Find ("NoBrace").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2 (0, 0);
		
		loading = true;
	}
}
