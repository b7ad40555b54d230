/*
 * Drives a Button's look and clicks from pointer hover through the scene's EventSystem selection:
 * entering selects the button, leaving clears the selection, and releasing clicks whatever is
 * selected. Update repaints the button image every frame from the Button's colour block, using
 * disabled, highlighted when it is the selected object, and otherwise normal. When disabled, a
 * child named Image is tinted grey and half transparent. A GameObject named EventSystem must be in
 * the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class touchButtonInput : MonoBehaviour, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler
{
    // Use this for initialization
    public void Start()
    {
        gameObject.GetComponent<Button>().image.color = gameObject.GetComponent<Button>().colors.normalColor;
    }

    // Update is called once per frame
    public void Update()
    {

        if (!gameObject.GetComponent<Button>().IsInteractable()){ 
            gameObject.GetComponent<Button>().image.color = gameObject.GetComponent<Button>().colors.disabledColor;
            if (gameObject.transform.Find("Image") != null)
            {
                // The grey, half-transparent icon marks the button as unusable; both other
                // branches set it back to white.
                gameObject.transform.Find("Image").GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f,0.5f);
            }
        }
        else {
            // The selection is set in OnPointerEnter, so an interactable button under the pointer
            // shows as highlighted.
            if (GameObject.Find("EventSystem").GetComponent<EventSystem>().currentSelectedGameObject == gameObject)
            {
                gameObject.GetComponent<Button>().image.color = gameObject.GetComponent<Button>().colors.highlightedColor;
                if (gameObject.transform.Find("Image") != null)
                {
                    gameObject.transform.Find("Image").GetComponent<Image>().color = Color.white;
                }
            }
            else
            {
                gameObject.GetComponent<Button>().image.color = gameObject.GetComponent<Button>().colors.normalColor;
                if (gameObject.transform.Find("Image") != null)
                {
                    gameObject.transform.Find("Image").GetComponent<Image>().color = Color.white;
                }
            }
           
        }
    }
    

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Buttons that are not interactable neither take nor clear the selection, so a selection
        // made by another button survives passing over them.
        if (gameObject.GetComponent<Button>().interactable)
        {
            GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (gameObject.GetComponent<Button>().interactable)
        {
            GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(null);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (gameObject.GetComponent<Button>().interactable)
        {
            // This clicks the current selection, which may be a different button the pointer slid
            // onto after the press, unless the EventSystem already clicks this button on release;
            // that object must have a Button.
            if (GameObject.Find("EventSystem").GetComponent<EventSystem>().currentSelectedGameObject != null
                && !(GameObject.Find("EventSystem").GetComponent<EventSystem>().currentSelectedGameObject == gameObject && eventData.eligibleForClick))
            {
                GameObject.Find("EventSystem").GetComponent<EventSystem>().currentSelectedGameObject.GetComponent<Button>().OnPointerClick(eventData); ;
            }
        }
    }
}
