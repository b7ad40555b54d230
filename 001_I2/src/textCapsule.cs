/*
 * Plays an opening animation on a RectTransform: it hides the children, collapses the anchors to
 * the centre of the target anchor box, widens them into a thin horizontal strip, then grows the
 * strip to the full box and shows the children again. display records the target anchors in fields
 * and starts the coroutine, which reads them from there.
 */
using UnityEngine;
using System.Collections;

public class textCapsule : MonoBehaviour {

    float targetWidth;
    float targetHeight;

    Vector2 anchorMin;
    Vector2 anchorMax;
    Vector2 centerAnchor;

    Vector2 targetHorizontalMin;
    Vector2 targetHorizontalMax;

    public void display()
    {
        // Uses the current anchors as the target, so the panel animates back to where it already
        // sits.
        display(gameObject.GetComponent<RectTransform>().anchorMin, gameObject.GetComponent<RectTransform>().anchorMax);
    }

    public void display(Vector2 anchorMini, Vector2 anchorMaxi)
    {

        // hide childs
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        anchorMin = anchorMini;
        anchorMax = anchorMaxi;
        // Midpoint of the box; for example anchors (0.2,0.4) to (0.8,0.6) give a centre of
        // (0.5,0.5).
        centerAnchor = anchorMin + (anchorMax - anchorMin) / 2;
        gameObject.GetComponent<RectTransform>().anchorMin = centerAnchor;
        gameObject.GetComponent<RectTransform>().anchorMax = centerAnchor;

        // The strip spans the full target width and 0.1 anchor units of height around the centre;
        // with the example it runs from (0.2,0.45) to (0.8,0.55).
        targetHorizontalMin = new Vector2(anchorMin.x, centerAnchor.y - 0.05f);
        targetHorizontalMax = new Vector2(anchorMax.x, centerAnchor.y + 0.05f);
       

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        StartCoroutine(resizeToTarget());
    }

    IEnumerator resizeToTarget()
    {
        float timer = 0;
        while (timer <= 1f)
        {
            gameObject.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(centerAnchor,targetHorizontalMin,timer);
            gameObject.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(centerAnchor, targetHorizontalMax, timer);
            // Timer gains four per second, so each phase takes about a quarter of a second.
            timer += Time.deltaTime * 4;
            yield return null;
        }
        timer = 0;
        while (timer <= 1f)
        {
            gameObject.GetComponent<RectTransform>().anchorMin = Vector2.Lerp(targetHorizontalMin, anchorMin, timer);
            gameObject.GetComponent<RectTransform>().anchorMax = Vector2.Lerp(targetHorizontalMax, anchorMax, timer);
            timer += Time.deltaTime * 4;
            yield return null;
        }

        // The loops can end with the last interpolation below 1, so the exact target anchors are
        // set here.
        gameObject.GetComponent<RectTransform>().anchorMin = anchorMin;
        gameObject.GetComponent<RectTransform>().anchorMax = anchorMax;

        // retablir childs
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
