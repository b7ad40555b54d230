/*
 * Fires a ship weapon when its button is pressed, if the button is interactable and
 * GameManager.CanAct allows it. The button holds the weapon it stands for plus a list of linked
 * weapons, passes them to selectWeapon, and then calls the GameManager action that matches the
 * weapon's type. Types with no branch of their own go through normalWeapon, which shoots at the
 * target. A button with no weapon starts a boarding action instead. deactivate hides the target
 * buttons and clears the targeted ship.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class weaponUI : MonoBehaviour, IPointerDownHandler {

    [HideInInspector]
    public GameObject linkedWeapon;

    [HideInInspector]
    public List<GameObject> linkedWeapons = new List<GameObject>();

    public void OnPointerDown(PointerEventData data)
    {
        if (!gameObject.GetComponent<Button>().interactable || !GameManager.singleton.CanAct)
            return;

        // After boarding, the next ship is selected only for a human player; otherwise the
        // selection is left as it is.
        if (linkedWeapon == null)
        {
            GameManager.singleton.createOneBoarding();
            if (GameManager.singleton.currentPlayer.human)
            {
                GameManager.singleton.selectNextShip();
            }
            return;
        }

        if(linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance || linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
        {
            // Ordnance and torpedoes are only prepared here, and unlike the other types they do
            // not record this button as selectedWeaponButton.
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            GameManager.singleton.prepareOrdnance();
        }
        else if(linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
        {
            GameManager.singleton.selectedWeaponButton = gameObject;
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            // Nova switches the UI rather than firing at once.
            GameManager.singleton.uiManager.switchToNova(true);
        }
        else if(linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.armageddon)
        {
            GameManager.singleton.selectedWeaponButton = gameObject;
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            GameManager.singleton.shootArmageddon();
        }
        else if (linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.starpulse)
        {
            GameManager.singleton.selectedWeaponButton = gameObject;
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            GameManager.singleton.shootStarPulse();
        }
        else if (linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws)
        {
            GameManager.singleton.selectedWeaponButton = gameObject;
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            GameManager.singleton.clawAttack();
        }
        else if (linkedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle)
        {
            GameManager.singleton.selectedWeaponButton = gameObject;
            GameManager.singleton.selectWeapon(linkedWeapon, linkedWeapons);
            GameManager.singleton.tentacleAttack();
        }
        else
        {
            normalWeapon();
        }

    }

    void normalWeapon()
    {
        GameManager.singleton.selectedWeaponButton = gameObject;
        GameManager.singleton.selectWeapon(linkedWeapon,linkedWeapons);
        GameManager.singleton.shootOnTarget();
    }
    public void deactivate()
    {
        GameManager.singleton.uiManager.switchToTargetButtons(false);
        GameManager.singleton.targettedShip = null;
    }
}
