/*
 * Slides a panel in from the right when shown. ShowWithAnim places it half a screen width off to
 * the side and activates it, and then IEAnim moves both offsets back to zero.
 */
using UnityEngine;
using System.Collections;

public class MainMenuPanel : MonoBehaviour {

    RectTransform rect;

    float value;

    void Awake()
    {

        rect = GetComponent<RectTransform>();

    }
    
    public void Hide()
    {

        gameObject.SetActive(false);
        
    }

    public void ShowWithAnim()
    {

        rect = GetComponent<RectTransform>();
        // Start half a screen to the right, for example 960 on a 1920-pixel-wide screen.
        value = Screen.width / 2f;
        rect.offsetMin = new Vector2(value, 0f);
        rect.offsetMax = new Vector2(value, 0f);

        gameObject.SetActive(true);

        StartCoroutine(IEAnim());

    }

    IEnumerator IEAnim()
    {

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
