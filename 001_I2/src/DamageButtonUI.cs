/*
 * Turns a press on a critical-damage button into a repair. The damage is removed only when the
 * selected unit is a ship owned by a human player and that ship still carries the damage. Each
 * removal uses up one repair and redraws the damage buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DamageButtonUI : MonoBehaviour, IPointerDownHandler
{
    [HideInInspector]
    public GameManager.criticalDamage linkedDamage;

    public void OnPointerDown(PointerEventData data) {
        if (GameManager.singleton.currentUnit != null) {
            if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>() != null) {
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().owner.human) {
                    if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(linkedDamage) ) {
                        GameManager.singleton.removeCritical(linkedDamage);
                        GameManager.singleton.repairedDamages--;
                        GameManager.singleton.uiManager.refreshDamageButtonUI();
                    }
                }
            }
        }
    }
}
