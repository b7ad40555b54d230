/*
 * Shows a help popup with a sprite from animaticSprites and a caption at the screen position of a
 * world point, and hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class animaticUI : MonoBehaviour
{
    public Sprite[] animaticSprites;

    public void displayAnimatic(int index , string textHelp , Vector3 pos)
    {
        // The world point is projected through the main camera, so the popup follows wherever the
        // target currently appears on screen.
        transform.Find("image").gameObject.GetComponent<RectTransform>().anchoredPosition = GameManager.singleton.mainCam.GetComponent<Camera>().WorldToScreenPoint(pos);
        transform.Find("image").Find("Image").gameObject.GetComponent<Image>().sprite = animaticSprites[index];
        transform.Find("image").Find("Text").gameObject.GetComponent<Text>().text = textHelp;
        transform.gameObject.SetActive(true);
        // The child Canvas ends with sorting override on; it is cleared and set again in the same
        // call.
        transform.Find("image").Find("Image").gameObject.GetComponent<Canvas>().overrideSorting = false;
        transform.Find("image").Find("Image").gameObject.GetComponent<Canvas>().overrideSorting = true;
    }

    public void hideAnimatic()
    {
        transform.Find("image").Find("Image").gameObject.GetComponent<Image>().sprite = null;
        transform.gameObject.SetActive(false);
    }
}
