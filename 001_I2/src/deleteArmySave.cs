/*
 * When pressed while interactable, deletes the parent's armySave data through the room screen if
 * one exists, otherwise through the generic army creator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class deleteArmySave : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        if (!gameObject.GetComponent<Button>().interactable)
            return;

        if (roomMaking.singleton != null)
        {
            roomMaking.singleton.deleteSavedArmy(gameObject.transform.parent.gameObject.GetComponent<armySave>().saveData);
        }else if (genericArmyCreator.singleton != null)
        {
            genericArmyCreator.singleton.deleteSavedArmy(gameObject.transform.parent.gameObject.GetComponent<armySave>().saveData);
        }
    }
}
