/*
 * Sets the attached UI Text to a message and shows the object, or hides it.
 */
using UnityEngine;

public class textMessage : MonoBehaviour {

    public void displayText(string message)
    {
        gameObject.GetComponent<UnityEngine.UI.Text>().text = message;
        gameObject.SetActive(true);
    }

    public void hideText()
    {
        gameObject.SetActive(false);

    }
}
