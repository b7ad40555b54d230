/*
 * On start, turns on best-fit sizing for the text component the object has, checking TextMeshPro
 * first and then legacy UI Text. The maximum size comes from fontSize by screen width, and the
 * minimum is 2.
 */
using UnityEngine;

public class autoFontSize : MonoBehaviour {
    /// <summary>
    /// When set, the card column of fontSize is used instead of the dialog one.
    /// </summary>
    public bool card;

    void Start()
    {
        if (gameObject.GetComponent<TMPro.TextMeshProUGUI>() != null)
        {
            gameObject.GetComponent<TMPro.TextMeshProUGUI>().enableAutoSizing = true;
            gameObject.GetComponent<TMPro.TextMeshProUGUI>().fontSizeMin = 2;
            gameObject.GetComponent<TMPro.TextMeshProUGUI>().fontSizeMax = fontSize.getFontSize(card);
            // The off-and-on toggle comes after the new sizing settings are assigned.
            gameObject.GetComponent<TMPro.TextMeshProUGUI>().enabled = false;
            gameObject.GetComponent<TMPro.TextMeshProUGUI>().enabled = true;
        }
        else if (gameObject.GetComponent<UnityEngine.UI.Text>() != null)
        {
            gameObject.GetComponent<UnityEngine.UI.Text>().resizeTextForBestFit = true;
            gameObject.GetComponent<UnityEngine.UI.Text>().resizeTextMinSize = 2;
            gameObject.GetComponent<UnityEngine.UI.Text>().resizeTextMaxSize = fontSize.getFontSize(card);
            gameObject.GetComponent<UnityEngine.UI.Text>().enabled = false;
            gameObject.GetComponent<UnityEngine.UI.Text>().enabled = true;
        }
    }
}
