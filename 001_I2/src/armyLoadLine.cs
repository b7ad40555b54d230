/*
 * When this button is pressed, it loads the army save held by its parent's armySave. The save goes
 * to the room screen if one exists, otherwise to the generic army creator. Presses on a
 * non-interactable button are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class armyLoadLine : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        if (!gameObject.GetComponent<Button>().interactable)
            return;

        if (roomMaking.singleton != null)
        {
            roomMaking.singleton.loadSavedArmy(gameObject.transform.parent.gameObject.GetComponent<armySave>().saveData);
        }
        else if (genericArmyCreator.singleton != null)
        {
            genericArmyCreator.singleton.loadSavedArmy(gameObject.transform.parent.gameObject.GetComponent<armySave>().saveData);
        }
    }
}
