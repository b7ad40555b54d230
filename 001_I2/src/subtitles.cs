/*
 * Steps through parallel lists of start times and localization keys, replacing the text child's
 * content whenever the elapsed time reaches the next entry.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class subtitles : MonoBehaviour {
	public List<float> time;
	public List<string> tradKey;
	private float timer;
    private int strIndex;

    // Update is called once per frame
    void Update () {		
		timer += Time.deltaTime;
		if (strIndex < tradKey.Count && timer >= time [strIndex]) {
            // A "fake" entry blanks the line instead of looking up a key; at most one entry
            // advances per frame.
            if (tradKey[strIndex] == "fake") {
                gameObject.transform.Find("text").GetComponent<TextMeshProUGUI>().text = String.Empty;
            } else {
                gameObject.transform.Find("text").GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("subtitles/" + tradKey[strIndex]);
            }
                strIndex++;
		}
	}
}
