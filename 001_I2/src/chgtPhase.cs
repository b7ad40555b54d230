using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Banner shown at a change of turn or phase. Callers wait while its object is active, so it
/// turns itself off after displayTime seconds.
/// </summary>
public class chgtPhase : MonoBehaviour
{
    public static chgtPhase singleton;

    public Text titleText;
    public Text playerText;
    public float displayTime = 1.5f;

    /// <summary>
    /// The banner object must be active in the scene for Awake to run; it hides until the first
    /// display.
    /// </summary>
    void Awake()
    {
        singleton = this;
        gameObject.SetActive(false);
    }

    public void display(string title, string player)
    {
        titleText.text = title;
        playerText.text = player;
        // Coroutines only run on an active object.
        gameObject.SetActive(true);
        // A new display restarts the delay of the one still shown.
        StopAllCoroutines();
        StartCoroutine(hideAfterDelay());
    }

    IEnumerator hideAfterDelay()
    {
        yield return new WaitForSeconds(displayTime);
        gameObject.SetActive(false);
    }
}
