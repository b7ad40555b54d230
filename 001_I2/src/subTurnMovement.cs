/*
 * Slides a UI panel horizontally between an off-screen position and a resting x of 17.5% of the
 * screen width. Awake and display place it at targetWheel, its own width beyond the resting point.
 * display eases it in along cucurve in about a third of a second, and hide moves it back linearly
 * in about a fifth. Each stops any running slide first, and the hiding and displaying flags stay
 * true while their slide runs.
 */
using UnityEngine;
using System.Collections;

public class subTurnMovement : MonoBehaviour {

    public AnimationCurve cucurve;
    float targetWheel;

    public bool hiding, displaying;

    private void Awake()
    {
        targetWheel = gameObject.GetComponent<RectTransform>().rect.size.x + Screen.width * 0.175f;

        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(targetWheel, 0f);
    }

    public void display()
    {
        // Recomputed because the screen or panel width may have changed since Awake.
        targetWheel = gameObject.GetComponent<RectTransform>().rect.size.x + Screen.width * 0.175f;
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(targetWheel, 0f);
        StopAllCoroutines();

        displaying = true;
        hiding = false;
        StartCoroutine(resizeToTarget());
    }
    IEnumerator resizeToTarget()
    {
        var timer = 0f;
        while (timer <= 1)
        {
            float curveFloat = cucurve.Evaluate(timer);

            float wheelX = Mathf.Lerp(targetWheel, Screen.width * 0.175f, curveFloat);

            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(wheelX, 0f);
            timer += Time.deltaTime * 3;
            yield return null;
        }
        // Snaps to the exact end point, since the last loop step can stop short of it.
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width * 0.175f, 0f);

        displaying = false;
    }

    public void hide()
    {
        StopAllCoroutines();

        hiding = true;
        displaying = false;
        StartCoroutine(resizeToZero());
    }
    IEnumerator resizeToZero()
    {
        var timer = 0f;
        while (timer <= 1f)
        {
            float wheelX = Mathf.Lerp(Screen.width * 0.175f, targetWheel, timer);

            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(wheelX, 0f);
            timer += Time.deltaTime * 5;
            yield return null;
        }
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(targetWheel, 0f);

        hiding = false;
    }
}
