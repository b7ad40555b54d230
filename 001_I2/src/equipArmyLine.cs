/*
 * When pressed while interactable, equips the parent's armyLine card through the army card
 * creator. It does nothing when that creator is absent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class equipArmyLine : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        if (!gameObject.GetComponent<Button>().interactable)
            return;

        if (armyCardsCreator.singleton != null)
        {
            armyCardsCreator.singleton.equipOneShipFromRecap(gameObject.transform.parent.gameObject.GetComponent<armyLine>().card);
        }
    } 
}
