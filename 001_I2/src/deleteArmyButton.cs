/*
 * When pressed, and only if its Button is interactable, removes the card held by the parent's
 * armyLine. The removal goes to the army card creator if one exists, otherwise to the generic army
 * creator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class deleteArmyButton : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        if (!gameObject.GetComponent<Button>().interactable)
            return; 
        if (armyCardsCreator.singleton != null)
        {
            armyCardsCreator.singleton.removeArmyLine(gameObject.transform.parent.gameObject.GetComponent<armyLine>().card);
        }else if (genericArmyCreator.singleton != null)
        {
            genericArmyCreator.singleton.removeArmyLine(gameObject.transform.parent.gameObject.GetComponent<armyLine>().card);
        }
    }
}
