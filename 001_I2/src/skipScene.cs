/*
 * Runs a countdown that loads the next scene when it expires, and lets the player bring up a skip
 * prompt with the start input. Update drives both parts. The countdown calls skip. A start press
 * activates the prompt panel and starts fadeInSkip, and three seconds without another press start
 * fadeOutSkip. fadeOutSkip hides the panel and clears skipDisplayed. skip records the target in
 * nextLevelName.levelName, then loads the scene named loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class skipScene : MonoBehaviour {
	/// <summary>
	/// Scene name handed on by skip; it is replaced by nextLevelName.levelAfterGameOver when the
	/// active scene is GameOver.
	/// </summary>
	public string nextLevel;
	/// <summary>
	/// Seconds left before skip runs on its own; a value of zero or less at start never triggers
	/// it.
	/// </summary>
	public float timer;
	/// <summary>
	/// True from the press that shows the prompt until fadeOutSkip finishes, so repeated presses do
	/// not restart the fade-in.
	/// </summary>
	private bool skipDisplayed;
	private float skipTimer;
	
	// Update is called once per frame
	void Update () {
		if (timer > 0) {
			timer -= Time.deltaTime;
			// Fires once, since timer then stays at or below zero and the outer check fails on
			// later frames.
			if (timer <= 0) {
				skip ();
			}
		}

		if (InputManager.startClick()) {
			skipTimer = 0;
			if (!skipDisplayed) {
                GameObject.Find("skipButton").transform.GetChild(0).gameObject.SetActive(true);
                skipDisplayed = true;
				StartCoroutine (fadeInSkip ());
			} 
		}

		if (skipDisplayed) {
			skipTimer += Time.deltaTime;
			// After three seconds with no press the fade-out begins; skipDisplayed stays true
			// until it ends, so presses during it only reset skipTimer.
			if (skipTimer > 3) {
				skipTimer = 0;
				StartCoroutine (fadeOutSkip ());
			}
		}
	}

	public void skip(){
		// When heading to Cryptus, vitria is reset and loaded is set true unless the active scene
		// is chap1.
		if (nextLevel == "Cryptus" && mapData.MapData != null) {
			mapData.MapData.savedMapData.vitria = false;
			mapData.MapData.savedMapData.loaded = !SceneManager.GetActiveScene().name.Equals("chap1");
		}
		// From GameOver, the destination comes from nextLevelName.levelAfterGameOver instead of
		// nextLevel's set value, and fromGameOver is flagged.
		if (SceneManager.GetActiveScene().name == "GameOver"){
			nextLevelName.fromGameOver = true;
			nextLevel = nextLevelName.levelAfterGameOver;
		}

        nextLevelName.levelName = nextLevel;
		SceneManager.LoadScene("loading");
	}

	IEnumerator fadeInSkip(){
        // Local timer, separate from the countdown field; advancing by twice deltaTime makes the
        // fade last about half a second.
        float timer = 0;
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 0);

        while (timer <= 1f) {
			timer += Time.deltaTime*2;
			// Maps progress to alpha: timer 0.5 gives t 127.5, cast to byte 127.
			float t = timer * 255;
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, (byte)t);
            yield return null;
        }

        // The last loop step overshoots 1, so all five elements are then set to exactly 255.
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 255);
    }

	IEnumerator fadeOutSkip(){
        float timer = 1f;
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 255);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 255);

        // Runs about one second, since timer drops by plain deltaTime from 1; timer 0.25 gives
        // alpha 63.
        while (timer >= 0) {
			timer -= Time.deltaTime;
			float t = timer * 255;
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, (byte)t);
            GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, (byte)t);
            yield return null;
		}

        GameObject.Find("skipButton").transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(2).gameObject.GetComponent<Image>().color = new Color32(255, 0, 0, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(3).gameObject.GetComponent<Image>().color = new Color32(223, 169, 26, 0);
        GameObject.Find("skipButton").transform.GetChild(0).GetChild(4).gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 0);

        // Deactivating the panel and clearing skipDisplayed lets the next start press show and
        // fade it in again.
        GameObject.Find("skipButton").transform.GetChild(0).gameObject.SetActive(false);

        skipDisplayed = false;
	}
}
