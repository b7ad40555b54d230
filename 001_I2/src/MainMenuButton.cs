/*
 * Shows a menu button as selected or unselected, using sprites from fakeMenu.singleton. When
 * shown, it slides in from the left after Delay seconds. ShowWithAnim sets the start offset and
 * activates the object, and the IEAnim coroutine then moves it into place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MainMenuButton : MonoBehaviour
{

    /// <summary>
    /// Seconds IEAnim waits before the slide starts.
    /// </summary>
    public float Delay;

    RectTransform rect;

    /// <summary>
    /// Current horizontal offset, set by ShowWithAnim and used by IEAnim as the slide's start.
    /// </summary>
    float value;

    void Awake()
    {

        rect = GetComponent<RectTransform>();

    }

    public void Select()
    {

        transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        GetComponent<Image>().sprite = fakeMenu.singleton.BaseBOn;
        transform.GetChild(0).GetComponent<Text>().color = Color.white;
    }

    public void Unselect()
    {
        transform.localScale = new Vector3(1f, 1f, 1f);
        GetComponent<Image>().sprite = fakeMenu.singleton.BaseBOff;
        transform.GetChild(0).GetComponent<Text>().color = new Color(0.85f, 0.81f, 0.55f);
    }

    public void Hide()
    {

        gameObject.SetActive(false);

    }

    public void ShowWithAnim()
    {

        // Fetched again here because Awake does not run until an inactive object first becomes
        // active.
        rect = GetComponent<RectTransform>();
        // Start half a screen to the left, for example -960 on a 1920-pixel-wide screen; moving
        // both offsets equally keeps the size fixed.
        value = (Screen.width / 2f) * -1f;
        rect.offsetMin = new Vector2(value, 0f);
        rect.offsetMax = new Vector2(value, 0f);

        gameObject.SetActive(true);

        // Must come after SetActive(true), since Unity cannot start a coroutine on an inactive
        // object.
        StartCoroutine(IEAnim());

    }

    IEnumerator IEAnim()
    {

        yield return new WaitForSeconds(Delay);

        float timer = 0f;
        float pp = value;

        while (timer <= 1f)
        {

            // The timer runs three times faster than real time, so the slide takes about a third
            // of a second.
            timer += Time.deltaTime * 3f;

            value = Mathf.Lerp(pp, 0f, timer);

            rect.offsetMin = new Vector2(value, 0f);
            rect.offsetMax = new Vector2(value, 0f);

            yield return null;

        }

        rect.offsetMin = new Vector2(0, 0f);
        rect.offsetMax = new Vector2(0f, 0f);

    }

}
