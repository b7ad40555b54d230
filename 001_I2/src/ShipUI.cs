/*
 * Drives a ship action panel made of child objects looked up by name: an "Image" panel holding
 * sub-menus (orders, movement, validate, synaptic, shot, special weapons, teleport), a "LowBar"
 * with disengage, hold-fire and fireship buttons, and a "Sub_Turn" helm. Most public entry points
 * return early for a non-human player, read the current unit and flags from GameManager.singleton,
 * and switch children on or off. Panel changes go through openClose: coroutines call hide(), poll
 * its hiding flag each frame, rewrite the contents, then call display(). Weapon menus fill slots
 * weapon_1 to weapon_4 from stats computed by GameManager, and hideAllSubs restores the default
 * slot layout the fills start from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;


/// <summary>
/// Every lookup uses transform.Find with fixed child names under this object, so the scene
/// hierarchy must keep those names; Find returns null for a missing child, and the chained
/// .gameObject or GetComponent call then throws.
/// </summary>
public class ShipUI : MonoBehaviour
{
    public Sprite[] orderTextures;
    public Sprite[] criticalTextures;
    public Sprite[] ordnanceTextures;
    /// <summary>
    /// Shown on weapon_1 when boarding a target whose ShipProfile.startDown is false; the
    /// close-combat fill then also writes the boarding numbers.
    /// </summary>
    public Sprite boardSprite;
    /// <summary>
    /// Used instead of boardSprite when the target's ShipProfile.startDown is true; in that case no
    /// stats panel is shown for the boarding slot.
    /// </summary>
    public Sprite friendlyBoardSprite;
    /// <summary>
    /// Sprite for a combined battery slot: index 1 is used when the owning ship's faction is
    /// tyranids and index 0 otherwise, so the array needs at least two entries.
    /// </summary>
    public Sprite[] cumulatedSprites;

    /// <summary>
    /// Indexed with stats[1] - 1, so entry 0 belongs to a stats[1] of 1; a stats[1] of 4 selects
    /// diceSprite[3]. Every stats[1] that reaches the panels must lie between 1 and the array
    /// length.
    /// </summary>
    public Sprite[] diceSprite;

    /// <summary>
    /// Seconds accumulated since the last compass refresh; only advanced while the current unit is
    /// a ship.
    /// </summary>
    float counter;

    /// <summary>
    /// Throttles the compass refresh to roughly once per second. The counter is set back to 0
    /// rather than reduced by 1, so the overshoot is dropped: 0.98 s plus a 0.05 s frame gives
    /// 1.03, a refresh, and a fresh count from 0. While the unit is not a ship the counter keeps
    /// its value and resumes later.
    /// </summary>
    void Update()
    {
        // The null test comes first so CompareTag is never called on a missing unit; a non-ship
        // unit, or no unit, skips the refresh entirely.
        if (GameManager.singleton.currentUnit != null &&
            GameManager.singleton.currentUnit.CompareTag("ship"))
        {
            counter += Time.deltaTime;
            if (counter >= 1)
            {
                counter = 0;
                // The compass is a child named "Compass" of the current unit itself, not of this
                // panel, and its baseUI.updateData does the actual refresh.
                GameManager.singleton.currentUnit.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
            }
        }
    }

    /// <summary>
    /// Opens the orders sub-menu for a human player and sets which order buttons can be pressed
    /// from the current unit's ShipProfile. It first resets every sub-menu through hideAllSubs,
    /// then shows the central image and Sub_Orders.
    /// </summary>
    public void displayOrders()
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }


        // Calling showHelpText while helpTextShowing is set dismisses the open help text before
        // the menu changes; the same pattern precedes most menu switches here.
        if (GameManager.singleton.helpTextShowing)
        {
            GameManager.singleton.showHelpText();
        }

        //  Hide the sub menus.
        hideAllSubs();
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(false);
        

        // hideAllSubs has just turned Sub_Orders off, so this test passes on every call and the
        // panel and low bar open animations are started each time the orders menu is shown.
        if (!this.gameObject.transform.Find("Image").Find("Sub_Orders").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
            this.gameObject.transform.Find("LowBar").gameObject.GetComponent<lowBarMovement>().display();
        }
        // The central image ("Image" inside "Image") is on with the orders menu; displayVal reads
        // its state to decide whether it must close and reopen the panel.
        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").Find("Sub_Orders").gameObject.SetActive(true);

        // gestion bouton ordres
        this.gameObject.transform.Find("Image").Find("Sub_Orders").Find("orderReload").gameObject.GetComponent<Button>().interactable =
            GameManager.singleton.currentUnit.GetComponent<ShipProfile>().hasToReload;

        // All Ahead can be pressed only while the unit's critical damage list lacks
        // inertialDriveDamaged; the reload button above follows hasToReload directly.
        this.gameObject.transform.Find("Image").Find("Sub_Orders").Find("orderAllAhead").gameObject.GetComponent<Button>().interactable =
            !GameManager.singleton.currentUnit.GetComponent<ShipProfile>().criticalDamages.Contains(GameManager.criticalDamage.inertialDriveDamaged);

        // The ternary is a plain negation: the new-heading order is disabled for battleships and
        // enabled for every other category.
        this.gameObject.transform.Find("Image").Find("Sub_Orders").Find("orderNewHeading").gameObject.GetComponent<Button>().interactable =
            GameManager.singleton.currentUnit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship ? false : true;
    }

    /// <summary>
    /// Shows the movement sub-menu. Unlike displayOrders it also returns when there is no current
    /// unit and does not call hideAllSubs, so other sub-menus keep their state.
    /// </summary>
    public void displayMvt()
    {
        if (!GameManager.singleton.currentPlayer.human || GameManager.singleton.currentUnit == null)
        { return; }

        if (GameManager.singleton.helpTextShowing)
        {
            GameManager.singleton.showHelpText();
        }

        // The open animation is started only when the movement menu is not already visible, so
        // repeated calls do not replay it.
        if (!this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
        }

        // Only ship-tagged units get movement options; any other unit gets the panel with Sub_Mvt
        // hidden.
        if (GameManager.singleton.currentUnit.CompareTag("ship"))
        {
            //  Display mouvement options.
            this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(false);
        }

        // The central image is turned off in both cases, which later makes displayVal open its
        // validate section directly instead of through a close-and-reopen.
        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(false);

    }

    /// <summary>
    /// Public entry for swapping the orders menu for the movement menu; it only starts ordertoMvt,
    /// so the swap finishes frames later, after the panel has closed.
    /// </summary>
    public void switchFromOrderToMvtMode()
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        if (GameManager.singleton.helpTextShowing)
        {
            GameManager.singleton.showHelpText();
        }

        StartCoroutine(ordertoMvt());
    }

    /// <summary>
    /// Closes the panel, waits each frame until openClose.hiding clears, then waits 0.1 s more
    /// before swapping contents. Sub_Orders and the central image go off and Sub_Mvt on only while
    /// the panel is closed, and display() reopens it with the new contents.
    /// </summary>
    IEnumerator ordertoMvt()
    {
        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }
        yield return new WaitForSeconds(.1f);

        this.gameObject.transform.Find("Image").Find("Sub_Orders").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();

    }

    /// <summary>
    /// Shows or hides the helm without a human-player check. Each branch acts only when the current
    /// state differs, so a repeated call with the same value neither replays the open animation nor
    /// resets rotation speed. In both directions helmUI.singleton.rotationSpeed is set to 0.
    /// </summary>
    public void showHelm(bool display)
    {

        if (display && !this.gameObject.transform.Find("Sub_Turn").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("Sub_Turn").gameObject.SetActive(true);
            helmUI.singleton.rotationSpeed = 0f;
            this.gameObject.transform.Find("Sub_Turn").gameObject.GetComponent<subTurnMovement>().display();
        }
        else if (!display && this.gameObject.transform.Find("Sub_Turn").gameObject.activeSelf)
        {
            helmUI.singleton.rotationSpeed = 0f;
            this.gameObject.transform.Find("Sub_Turn").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the disengage button on the low bar. It returns for a non-human player and in
    /// the scenes named "examen_cadet" and "examen_lieutenant", so the button never appears there.
    /// </summary>
    public void displayDisengage(bool display)
    {
        if (!GameManager.singleton.currentPlayer.human ||
            (SceneManager.GetActiveScene().name == "examen_cadet" || SceneManager.GetActiveScene().name == "examen_lieutenant")
        )
        { return; }

        // The unit is tested through Unity's implicit bool conversion and the ShipProfile by its
        // presence before the class is read, so a unit without a profile falls through to the
        // normal disengage button.
        if (GameManager.singleton.currentUnit)
        {
            if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>())
            {
                // A FIRESHIP is sent to displayExplosion with the same flag, and the normal
                // disengage button is left as it is.
                if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().ShipClass == ShipProfile.shipClass.FIRESHIP)
                {
                    // do not display normal disengage, display ship explosion presentation instead
                    displayExplosion(display);
                    return;
                }
            }
        }


        // The low bar is opened only when the button goes from hidden to shown; hiding leaves the
        // low bar itself as it is.
        if (display && !this.gameObject.transform.Find("LowBar").Find("Disengage").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("LowBar").gameObject.GetComponent<lowBarMovement>().display();
            this.gameObject.transform.Find("LowBar").Find("Disengage").gameObject.SetActive(true);
        }
        else if (!display && this.gameObject.transform.Find("LowBar").Find("Disengage").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("LowBar").Find("Disengage").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same show-or-hide pattern as displayDisengage, applied to the "FireShip" button; only a
    /// state change has an effect, and showing also opens the low bar.
    /// </summary>
    public void displayExplosion(bool display)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        if (display && !this.gameObject.transform.Find("LowBar").Find("FireShip").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("LowBar").gameObject.GetComponent<lowBarMovement>().display();
            this.gameObject.transform.Find("LowBar").Find("FireShip").gameObject.SetActive(true);
        }
        else if (!display && this.gameObject.transform.Find("LowBar").Find("FireShip").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("LowBar").Find("FireShip").gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Shows the validate section with either one lone cancel button (monoCancel true) or the pair
    /// validate and cancel, each with its help object.
    /// </summary>
    public void displayVal(bool monoCancel = false)
    {

        // If the central image is showing, the panel is closed and reopened on the validate
        // section through a coroutine, and only the final activation below is skipped.
        bool viaSwitch = this.gameObject.transform.Find("Image").Find("Image").gameObject.activeSelf;
        // switchFromSmthToDisplay only starts a coroutine and returns, so the button toggles below
        // run at once, before the panel closes. They survive because the coroutine's hideAllSubs
        // turns off Sub_validate itself but not its children.
        if (viaSwitch)
        {
            switchFromSmthToDisplay();
        }
        else
        {
            // With the central image off, the panel open animation runs only when the validate
            // section is not already showing.
            if (!this.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.activeSelf)
            {
                this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
            }
        }

        // Only one choice available.
        if (monoCancel)
        {
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("Validate").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpValidate").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("Cancel").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpCancel").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("monoCancel").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpMonoCancel").gameObject.SetActive(true);
        }
        // Validate or cancel.
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("Validate").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpValidate").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("Cancel").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpCancel").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("monoCancel").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_validate").Find("helpMonoCancel").gameObject.SetActive(false);
        }

        if (!viaSwitch)
        {
            // In the direct path Sub_validate is turned on here; in the switch path the coroutine
            // turns it on once the panel has closed.
            this.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Public wrapper so the close-reset-reopen sequence can be started without holding the
    /// coroutine.
    /// </summary>
    public void switchFromSmthToDisplay()
    {
        StartCoroutine(smthToDisplay());
    }

    /// <summary>
    /// Closes the panel, polls openClose.hiding each frame until it clears, resets every sub-menu
    /// with hideAllSubs, turns on only the validate section, then reopens. Unlike ordertoMvt there
    /// is no extra 0.1 s wait.
    /// </summary>
    IEnumerator smthToDisplay()
    {
        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }


        // hideAllSubs also hides the central image and the low bar buttons, so after the reopen
        // only the validate section is visible.
        hideAllSubs();

        this.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(true);

        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
    }

    /// <summary>
    /// Fills the synaptic sub-menu: instinct is the text for the InstinctiveBehaviour label,
    /// hiveShipCanControl decides the synaptic button, and instinctBypassed swaps the instinct
    /// display for the move button. The mode comes from GameManager.synapticControlMode.
    /// </summary>
    public void showSynaptic(string instinct, bool hiveShipCanControl, bool instinctBypassed)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        hideAllSubs();

        // hideAllSubs has just turned Sub_Synaptic off, so this test passes and the open animation
        // starts on every call.
        if (!this.gameObject.transform.Find("Image").Find("Sub_Synaptic").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
        }

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").Find("Sub_Synaptic").gameObject.SetActive(true);

        // In control mode the instinct text is shown together with cancel and control, and the
        // instinct, move and synaptic buttons are hidden whatever the parameters say.
        if (GameManager.singleton.synapticControlMode)
        {
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("InstinctiveBehaviour").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("InstinctiveBehaviour").Find("Text").gameObject.GetComponent<Text>().text = instinct;
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("instinct").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("move").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("cancel").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("control").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("synaptic").gameObject.SetActive(false);
        }
        else
        {
            // The caller's flag counts only for a HIVESHIP: for any other class it is cleared, so
            // passing true for an ordinary ship still hides the synaptic button.
            if (hiveShipCanControl && GameManager.singleton.currentUnit.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.HIVESHIP)
            {
                hiveShipCanControl = false;
            }
            // With instinctBypassed true the instinct label and instinct button are hidden and
            // move is shown; with false it is the reverse. The label text is written either way.
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("InstinctiveBehaviour").gameObject.SetActive(!instinctBypassed);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("InstinctiveBehaviour").Find("Text").gameObject.GetComponent<Text>().text = instinct;
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("instinct").gameObject.SetActive(!instinctBypassed);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("move").gameObject.SetActive(instinctBypassed);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("cancel").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("control").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_Synaptic").Find("synaptic").gameObject.SetActive(hiveShipCanControl);
        }


    }

    /// <summary>
    /// Resets the panel to its default layout: every sub-menu, the helm, the low bar buttons and
    /// the special weapon entries go off. The shot slots are restored to one visible weapon_1 in
    /// dice mode. Button interactable states and the panel's open or closed state are left
    /// unchanged.
    /// </summary>
    public void hideAllSubs()
    {
        if (GameManager.singleton.helpTextShowing)
        {
            GameManager.singleton.showHelpText();
        }

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_Orders").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").gameObject.SetActive(false);
        this.gameObject.transform.Find("Sub_Turn").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_Synaptic").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_teleport").gameObject.SetActive(false);

        // weapon_1 and its stat panel are the only slots left on, with the Board counter hidden
        // and the dice image shown. The fill methods switch on just the slots they use, so
        // leftovers from an earlier, longer list disappear only through this reset.
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Board").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Image").gameObject.SetActive(true);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2_pannel").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3_pannel").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_4").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_4_pannel").gameObject.SetActive(false);
        // The lightning arc panel is hidden by default; calculateWeaponTarget turns it on only
        // when a lightning arc weapon is in the list.
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("LightningPanel").gameObject.SetActive(false);

        this.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(false);

        this.gameObject.transform.Find("Image").Find("Choice_ordnances").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Group_ordnance").gameObject.SetActive(false);

        // The low bar buttons are cleared here, which is the only path that hides HoldFire, since
        // displayHoldFire only shows it.
        this.gameObject.transform.Find("LowBar").Find("Disengage").gameObject.SetActive(false);
        this.gameObject.transform.Find("LowBar").Find("HoldFire").gameObject.SetActive(false);
        this.gameObject.transform.Find("LowBar").Find("FireShip").gameObject.SetActive(false);



        // Children are turned off one by one before their parent because deactivating a parent
        // leaves the children's own active flags unchanged; this way none of them reappears when
        // Sub_special_weapons is turned on again.
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("nova").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("starpulse").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("armageddon").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe_pannel").gameObject.SetActive(false);
        this.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables or disables the "backAll" and "moveMax" movement buttons together; they stay visible
    /// either way.
    /// </summary>
    public void switchInteractionsMvt(bool interact)
    {
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").Find("backAll").GetComponent<Button>().interactable = interact;
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").Find("moveMax").GetComponent<Button>().interactable = interact;
    }

    /// <summary>
    /// Shows the hold-fire button and opens the low bar; there is no hiding path here, so the
    /// button stays until hideAllSubs runs.
    /// </summary>
    public void displayHoldFire()
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        this.gameObject.transform.Find("LowBar").gameObject.GetComponent<lowBarMovement>().display();
        this.gameObject.transform.Find("LowBar").Find("HoldFire").gameObject.SetActive(true);
    }

    /// <summary>
    /// Only starts the panel open animation when the special weapons section is not already
    /// showing; it turns on neither that section nor any of its entries.
    /// </summary>
    public void displaySpecialWeapons()
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        if (!this.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.activeSelf)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
        }
    }

    /// <summary>
    /// Public entry for the ranged-weapon menu against one target; the work happens in
    /// IEweaponTarget over the following frames.
    /// </summary>
    public void showWeaponTarget(GameObject target)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        StartCoroutine(IEweaponTarget(target));
    }

    /// <summary>
    /// Closes the panel only when the central image is up and no close is already running; the
    /// central image and Sub_shot are then turned on. The loop waits for any close to finish, so
    /// slot contents are rewritten while the panel is shut, and display() reopens it. If the
    /// central image was off and nothing was closing, the fill happens at once.
    /// </summary>
    IEnumerator IEweaponTarget(GameObject target)
    {

        if (this.gameObject.transform.Find("Image").Find("Image").gameObject.activeSelf && !this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        }

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);

        this.gameObject.transform.Find("Image").Find("Sub_shot").gameObject.SetActive(true);

        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }

        calculateWeaponTarget(target);

        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
    }

    /// <summary>
    /// Fills one shot slot per weapon in the target's targettedBy list: CurrentState for a "ship"
    /// tag, OrdnanceWave for an "ordnanceWave" tag, and for any other tag only the modifiers text.
    /// When two or more batteries are in the list an extra slot holds a generated battery carrying
    /// their summed Force. Slots only go up to weapon_4, so a longer list makes Find return null.
    /// </summary>
    void calculateWeaponTarget(GameObject target)
    {
        // usingBatteries is cleared at the start of every fill.
        GameManager.singleton.usingBatteries = false;
        Color white = Color.white;
        Color orangeColor = GameManager.singleton.orangeColor;
        // cumulatedSprite, cumulatedForce and cumulatedPosition collect the batteries seen in the
        // loop: the sprite of the last battery's faction, the sum of their Force, and the list
        // index of the last one.
        Sprite cumulatedSprite = null;
        List<GameObject> allBattery = new List<GameObject>();
        int cumulatedForce = 0;

        int cumulatedPosition = 0;

        if (target.CompareTag("ship"))
        {
            for (int i = 0; i < target.GetComponent<CurrentState>().targettedBy.Count; i++)
            {
                GameObject weapon = target.GetComponent<CurrentState>().targettedBy[i];
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                {
                    // Decided again for each battery, so the faction of the last battery in the
                    // list picks the combined sprite.
                    cumulatedSprite = weapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ?
                                                    cumulatedSprites[1] : cumulatedSprites[0];
                    allBattery.Add(weapon);
                    // Batteries with Force 4 and 6 give a cumulated force of 10 for the combined
                    // slot.
                    cumulatedForce += weapon.GetComponent<ShipWeapon>().Force;
                    cumulatedPosition = i;
                }

                // List index i maps to slot "weapon_" + (i + 1): the first weapon fills weapon_1,
                // the fourth weapon_4.
                string pannel = "weapon_" + (i + 1).ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                // linkedWeapon names the single weapon behind the slot; linkedWeapons is emptied
                // because only combined slots carry a list of real weapons.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();

                // A lightning arc weapon shows the lightning panel and becomes
                // GameManager.lightningGO. Its maximum is Force minus
                // lightningFirepowerShootedThisShip, and the starting value is half of that: Force
                // 8 with 2 already fired gives a maximum of 6 and a start of 3.
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("LightningPanel").gameObject.SetActive(true);
                    GameManager.singleton.lightningGO = weapon;
                    GameManager.singleton.lightningFirepowerMax = weapon.GetComponent<ShipWeapon>().Force - GameManager.singleton.lightningFirepowerShootedThisShip;
                    GameManager.singleton.lightningFirepower = GameManager.singleton.lightningFirepowerMax / 2;

                    // displayLightningArcText writes to weapon_1's panel whatever this weapon's
                    // slot is, computing stats against GameManager.targettedShip; the lines below
                    // then write this weapon's own slot again from its stats against target.
                    displayLightningArcText(weapon);
                }

                // getWeaponStats fills this weapon's ShipWeapon.stats for the target; stats[0] is
                // the number shown and decides whether the slot can be clicked, and stats[1] picks
                // the dice sprite.
                GameManager.singleton.getWeaponStats(target, weapon);
                // A stats[0] of zero or less leaves the slot visible but not clickable.
                if (weapon.GetComponent<ShipWeapon>().stats[0] <= 0)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = true;
                }

                // The pivot marker is shown only for weapons with a frontAndSides or full arc, and
                // never for a lightning arc.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("pivot").gameObject.SetActive(weapon.GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.lightningarc && (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.frontAndSides || weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.full));

                // A sepulchre weapon gets no stat panel, so neither number nor dice is shown for
                // it.
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.sepulchre)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(false);
                }
                else
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
                    // A stats[1] of 3 selects diceSprite[2].
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] - 1];
                }

                // The colour depends on the acting unit, not the weapon: orange from
                // GameManager.orangeColor when its FirepowerHalved is set, white otherwise. The
                // panel of a hidden sepulchre slot is recoloured as well.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().color = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().FirepowerHalved ? orangeColor : white;

                // The slot's help tooltip gets the localised description for the weapon type.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);
            }

            // if there is more than one battery, generate a fake one with cumulated firepower and use the cumulatedSprites sprite instead
            if (allBattery.Count > 1)
            {
                // The combined battery is a new GameObject on every call, named "tempBattery",
                // tagged "tempWeapon" and flagged generatedWeapon. It takes the summed Force, is
                // owned by the current unit and takes the side of the first battery in the list.
                GameObject newBattery = new GameObject("tempBattery");
                newBattery.tag = "tempWeapon";
                newBattery.AddComponent<ShipWeapon>();
                ShipWeapon shipWeapon = newBattery.GetComponent<ShipWeapon>();
                shipWeapon.generatedWeapon = true;
                shipWeapon.force = cumulatedForce;
                shipWeapon.range = 100;
                shipWeapon.type = ShipWeapon.weaponType.battery;
                shipWeapon.owningShip = GameManager.singleton.currentUnit;
                shipWeapon.side = allBattery[0].GetComponent<ShipWeapon>().side;

                // The combined battery goes in the slot right after the last targeting weapon:
                // for three weapons in the list the panel is "weapon_4". When the panel has no
                // slot left, it takes the last battery's own slot.
                string pannel = "weapon_" + (target.GetComponent<CurrentState>().targettedBy.Count + 1).ToString();
                if (this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel) == null)
                {
                    // With four weapons and batteries at indexes 1 and 2, weapon_5 does not exist,
                    // so the combined battery replaces the second battery's display in weapon_3
                    // while that slot is still linked to its real batteries through linkedWeapons.
                    pannel = "weapon_" + (cumulatedPosition + 1).ToString();
                }
                // Stats are computed for the generated battery itself, so the number and dice
                // written below come from its own stats array.
                GameManager.singleton.getWeaponStats(target, newBattery);

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Image>().sprite = cumulatedSprite;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapon = newBattery;

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();
                // The slot's linkedWeapon is the generated object, while linkedWeapons lists the
                // real batteries it stands for; outside the fallback case the batteries keep their
                // own slots as well.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.AddRange(allBattery);

                // The combined slot never shows the pivot marker.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("pivot").gameObject.SetActive(false);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().text = shipWeapon.stats[0].ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[shipWeapon.stats[1] - 1];

                if (shipWeapon.stats[0] <= 0)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = true;
                }

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().color = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().FirepowerHalved ? orangeColor : white;

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(ShipWeapon.weaponType.battery);
            }
        }
        else if (target.CompareTag("ordnanceWave"))
        {
            // Same fill as the ship branch, reading the list from OrdnanceWave. One difference: no
            // weapon type hides its stat panel here, so a sepulchre also shows a number and dice.
            for (int i = 0; i < target.GetComponent<OrdnanceWave>().targettedBy.Count; i++)
            {
                GameObject weapon = target.GetComponent<OrdnanceWave>().targettedBy[i];

                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                {
                    cumulatedSprite = weapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids ?
                                                    cumulatedSprites[1] : cumulatedSprites[0];
                    allBattery.Add(weapon);
                    cumulatedForce += weapon.GetComponent<ShipWeapon>().Force;
                    cumulatedPosition = i;
                }
                string pannel = "weapon_" + (i + 1).ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();

                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("LightningPanel").gameObject.SetActive(true);
                    GameManager.singleton.lightningGO = weapon;
                    GameManager.singleton.lightningFirepowerMax = weapon.GetComponent<ShipWeapon>().Force - GameManager.singleton.lightningFirepowerShootedThisShip;
                    GameManager.singleton.lightningFirepower = GameManager.singleton.lightningFirepowerMax / 2;

                    displayLightningArcText(weapon);
                }

                GameManager.singleton.getWeaponStats(target, weapon);

                // The stat panel is switched on for every weapon in this branch, including a
                // sepulchre.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] - 1];

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().color = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().FirepowerHalved ? orangeColor : white;

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("pivot").gameObject.SetActive(weapon.GetComponent<ShipWeapon>().type != ShipWeapon.weaponType.lightningarc && (weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.frontAndSides || weapon.GetComponent<ShipWeapon>().arcOfFire == GameManager.weaponArcs.full));
                if (weapon.GetComponent<ShipWeapon>().stats[0] <= 0)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = true;
                }
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);
            }

            // if there is more than one battery, generate a fake one with cumulated firepower and use the cumulatedSprites sprite instead
            if (allBattery.Count > 1)
            {
                // Built the same way as the combined battery in the ship branch: summed Force,
                // owned by the current unit, side taken from the first battery.
                GameObject newBattery = new GameObject("tempBattery");
                newBattery.tag = "tempWeapon";
                newBattery.AddComponent<ShipWeapon>();
                ShipWeapon shipWeapon = newBattery.GetComponent<ShipWeapon>();
                shipWeapon.generatedWeapon = true;
                shipWeapon.force = cumulatedForce;
                shipWeapon.range = 100;
                shipWeapon.type = ShipWeapon.weaponType.battery;
                shipWeapon.owningShip = GameManager.singleton.currentUnit;
                shipWeapon.side = allBattery[0].GetComponent<ShipWeapon>().side;

                // Slot placement follows the same rule as the ship case: one past the last
                // targeting weapon's slot.
                string pannel = "weapon_" + (target.GetComponent<OrdnanceWave>().targettedBy.Count + 1).ToString();
                if (this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel) == null)
                {
                    pannel = "weapon_" + (cumulatedPosition + 1).ToString();
                }
                // The combined number and dice come from the generated battery's own stats for
                // this ordnance wave.
                GameManager.singleton.getWeaponStats(target, newBattery);

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Image>().sprite = cumulatedSprite;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapon = newBattery;

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();
                // linkedWeapons again lists the real batteries behind the generated one.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.AddRange(allBattery);

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().text = shipWeapon.stats[0].ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[shipWeapon.stats[1] - 1];
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("pivot").gameObject.SetActive(false);

                if (shipWeapon.stats[0] <= 0)
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = true;
                }

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().color = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().FirepowerHalved ? orangeColor : white;

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(ShipWeapon.weaponType.battery);

            }
        }

        // Runs for every target tag: the modifiers text takes its size from
        // fontSize.getFontSize(false) and its content from GameManager.shootingModifiers().
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("ShootModifiers").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(false);

        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("ShootModifiers").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = GameManager.singleton.shootingModifiers();


    }

    /// <summary>
    /// Returns the localised help text for a weapon type through I2 Localization keys under
    /// "helpText/". Tentacles use the key "tentacles", and every type not listed, battery included,
    /// falls back to the battery text.
    /// </summary>
    string getWeaponTypeString(ShipWeapon.weaponType type)
    {
        switch (type)
        {
            case ShipWeapon.weaponType.lance: return I2.Loc.ScriptLocalization.Get("helpText/lance");
            case ShipWeapon.weaponType.bombardment: return I2.Loc.ScriptLocalization.Get("helpText/bombardment");
            case ShipWeapon.weaponType.claws: return I2.Loc.ScriptLocalization.Get("helpText/claws");
            case ShipWeapon.weaponType.tentacle: return I2.Loc.ScriptLocalization.Get("helpText/tentacles");
            case ShipWeapon.weaponType.lightningarc: return I2.Loc.ScriptLocalization.Get("helpText/lightningarc");
            case ShipWeapon.weaponType.sepulchre: return I2.Loc.ScriptLocalization.Get("helpText/sepulchre");
            case ShipWeapon.weaponType.starpulse: return I2.Loc.ScriptLocalization.Get("helpText/starpulse");
            case ShipWeapon.weaponType.gauss: return I2.Loc.ScriptLocalization.Get("helpText/gauss");
            default: return I2.Loc.ScriptLocalization.Get("helpText/battery");
        }
    }

    /// <summary>
    /// Writes the lightning firepower as "current/max", for example "3/6", then recomputes the
    /// weapon's stats against GameManager.targettedShip. The number and dice always go into
    /// weapon_1's panel. The button's interactable state is read from
    /// GameManager.singleton.stats[0], while the text comes from the weapon's own stats[0].
    /// </summary>
    public void displayLightningArcText(GameObject weapon)
    {
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("LightningPanel").Find("value").GetComponent<TextMeshProUGUI>().text = (GameManager.singleton.lightningFirepower + "/" + GameManager.singleton.lightningFirepowerMax);
        GameManager.singleton.getWeaponStats(GameManager.singleton.targettedShip, weapon);

        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] - 1];
        if (GameManager.singleton.stats[0] <= 0)
        {
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Public entry for the squadron shot menu; IEweaponSquadron does the close, fill and reopen.
    /// </summary>
    public void showWeaponTargetSquadron(GameObject target)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        StartCoroutine(IEweaponSquadron(target));
    }

    /// <summary>
    /// Same sequence as IEweaponTarget: close only when the central image is up and no close is
    /// running, turn on the central image and Sub_shot, wait for the close to finish, fill the
    /// slots, reopen.
    /// </summary>
    IEnumerator IEweaponSquadron(GameObject target)
    {
        if (this.gameObject.transform.Find("Image").Find("Image").gameObject.activeSelf && !this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        }

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);

        this.gameObject.transform.Find("Image").Find("Sub_shot").gameObject.SetActive(true);

        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }

        calculateWeaponSquadron(target);

        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
    }

    /// <summary>
    /// Groups every weapon aiming at the target by type into four generated weapons (lance,
    /// battery, bombardment, lightning arc). Each adds up its members' ForceNoOrder, takes the
    /// shortest member range and the sprite of the last member. Types outside these four are left
    /// out. All four objects are created on every call, but only those whose final force is above
    /// zero get a slot.
    /// </summary>
    void calculateWeaponSquadron(GameObject target)
    {
        GameManager.singleton.usingBatteries = false;
        List<GameObject> weapons = new List<GameObject>();
        Color white = Color.white;
        Color orangeColor = GameManager.singleton.orangeColor;

        // Each generated weapon starts with force 0 and range 100; the range only ever goes down
        // as members are folded in.
        GameObject LanceWeapon = new GameObject("tempLance");
        LanceWeapon.tag = "tempWeapon";
        LanceWeapon.AddComponent<ShipWeapon>();
        ShipWeapon lanceWeapon = LanceWeapon.GetComponent<ShipWeapon>();
        lanceWeapon.generatedWeapon = true;
        lanceWeapon.force = 0;
        lanceWeapon.range = 100;
        lanceWeapon.type = ShipWeapon.weaponType.lance;
        lanceWeapon.owningShip = GameManager.singleton.currentUnit;
        List<GameObject> lanceWeapons = new List<GameObject>();
        lanceWeapons.Clear();

        GameObject BatteryWeapon = new GameObject("tempBattery");
        BatteryWeapon.tag = "tempWeapon";
        BatteryWeapon.AddComponent<ShipWeapon>();
        ShipWeapon batteryWeapon = BatteryWeapon.GetComponent<ShipWeapon>();
        batteryWeapon.generatedWeapon = true;
        batteryWeapon.force = 0;
        batteryWeapon.range = 100;
        batteryWeapon.type = ShipWeapon.weaponType.battery;
        batteryWeapon.owningShip = GameManager.singleton.currentUnit;
        List<GameObject> batteryWeapons = new List<GameObject>();
        batteryWeapons.Clear();

        GameObject BombardWeapon = new GameObject("tempBombardment");
        BombardWeapon.tag = "tempWeapon";
        BombardWeapon.AddComponent<ShipWeapon>();
        ShipWeapon bombardWeapon = BombardWeapon.GetComponent<ShipWeapon>();
        bombardWeapon.generatedWeapon = true;
        bombardWeapon.force = 0;
        bombardWeapon.range = 100;
        bombardWeapon.type = ShipWeapon.weaponType.bombardment;
        bombardWeapon.owningShip = GameManager.singleton.currentUnit;
        List<GameObject> bombardWeapons = new List<GameObject>();
        bombardWeapons.Clear();

        GameObject LightningWeapon = new GameObject("tempLightning");
        LightningWeapon.tag = "tempWeapon";
        LightningWeapon.AddComponent<ShipWeapon>();
        ShipWeapon lightningWeapon = LightningWeapon.GetComponent<ShipWeapon>();
        lightningWeapon.generatedWeapon = true;
        lightningWeapon.force = 0;
        lightningWeapon.range = 100;
        lightningWeapon.type = ShipWeapon.weaponType.lightningarc;
        lightningWeapon.owningShip = GameManager.singleton.currentUnit;
        List<GameObject> lightningWeapons = new List<GameObject>();
        lightningWeapons.Clear();

        if (target.CompareTag("ship"))
        {
            // on additionne la force de toutes les armes par type et on utilise l'arme la moins puissance

            foreach (GameObject weapon in target.GetComponent<CurrentState>().targettedBy)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    lanceWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    // The generated force is a running sum of ForceNoOrder: two lances of 2 and 3
                    // give 5 before calculateForce is applied.
                    lanceWeapon.force = lanceWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    // Keeps the smallest range among the members: lances with ranges 30 and 45
                    // leave the generated lance at 30.
                    if (lanceWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        lanceWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    lanceWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                {
                    batteryWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    batteryWeapon.force = batteryWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (batteryWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        batteryWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    batteryWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.bombardment)
                {
                    bombardWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    bombardWeapon.force = bombardWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (bombardWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        bombardWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    bombardWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                {
                    lightningWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    lightningWeapon.force = lightningWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (lightningWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        lightningWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    lightningWeapons.Add(weapon);
                }
            }
        }
        else if (target.CompareTag("ordnanceWave"))
        {
            // on additionne la force de toutes les armes par type et on utilise l'arme la moins puissance

            foreach (GameObject weapon in target.GetComponent<OrdnanceWave>().targettedBy)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance)
                {
                    lanceWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    lanceWeapon.force = lanceWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (lanceWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        lanceWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    lanceWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery)
                {
                    batteryWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    batteryWeapon.force = batteryWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (batteryWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        batteryWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    batteryWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.bombardment)
                {
                    bombardWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    bombardWeapon.force = bombardWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (bombardWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        bombardWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    bombardWeapons.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
                {
                    lightningWeapon.weaponSprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    lightningWeapon.force = lightningWeapon.force + weapon.GetComponent<ShipWeapon>().ForceNoOrder;
                    if (lightningWeapon.range > weapon.GetComponent<ShipWeapon>().range)
                    {
                        lightningWeapon.range = weapon.GetComponent<ShipWeapon>().range;
                    }
                    lightningWeapons.Add(weapon);
                }
            }
        }

        // Each summed force is replaced by ShipWeapon.calculateForce of that sum, and the tests
        // below for a force above zero use the converted value.
        lanceWeapon.force = lanceWeapon.calculateForce(lanceWeapon.force);
        batteryWeapon.force = batteryWeapon.calculateForce(batteryWeapon.force);
        bombardWeapon.force = bombardWeapon.calculateForce(bombardWeapon.force);
        lightningWeapon.force = lightningWeapon.calculateForce(lightningWeapon.force);

        // A generated weapon is kept only when its converted force is above zero; it then takes
        // the side of its first member, and kept types are added in the order lance, battery,
        // bombardment, lightning arc.
        if (lanceWeapon.force > 0)
        {
            lanceWeapon.side = lanceWeapons[0].GetComponent<ShipWeapon>().side;
            weapons.Add(LanceWeapon);
        }
        if (batteryWeapon.force > 0)
        {
            batteryWeapon.side = batteryWeapons[0].GetComponent<ShipWeapon>().side;
            weapons.Add(BatteryWeapon);
        }
        if (bombardWeapon.force > 0)
        {
            bombardWeapon.side = bombardWeapons[0].GetComponent<ShipWeapon>().side;
            weapons.Add(BombardWeapon);
        }
        if (lightningWeapon.force > 0)
        {
            lightningWeapon.side = lightningWeapons[0].GetComponent<ShipWeapon>().side;
            weapons.Add(LightningWeapon);
        }
        // The i-th kept type fills slot "weapon_" + (i + 1): with only battery and lightning arc
        // kept, battery goes to weapon_1 and lightning to weapon_2. At most four types exist, so
        // weapon_4 is the highest slot used.
        for (int i = 0; i < weapons.Count; i++)
        {
            List<GameObject> parentWeapons;
            // parentWeapons is the list of real weapons behind the generated one, copied into the
            // slot's linkedWeapons.
            switch (weapons[i].GetComponent<ShipWeapon>().type)
            {
                case ShipWeapon.weaponType.lance: parentWeapons = lanceWeapons; break;
                case ShipWeapon.weaponType.battery: parentWeapons = batteryWeapons; break;
                case ShipWeapon.weaponType.bombardment: parentWeapons = bombardWeapons; break;
                case ShipWeapon.weaponType.lightningarc: parentWeapons = lightningWeapons; break;
                default: parentWeapons = batteryWeapons; break;
            }

            GameObject weapon = weapons[i];

            string pannel = "weapon_" + (i + 1).ToString();
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<weaponUI>().linkedWeapons.AddRange(parentWeapons);
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("pivot").gameObject.SetActive(false);

            // A grouped lightning arc becomes lightningGO with its whole Force as maximum and as
            // starting value. Unlike calculateWeaponTarget, nothing already fired is subtracted
            // and the lightning panel is not turned on.
            if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lightningarc)
            {
                GameManager.singleton.lightningGO = weapon;
                GameManager.singleton.lightningFirepowerMax = weapon.GetComponent<ShipWeapon>().Force;
                GameManager.singleton.lightningFirepower = GameManager.singleton.lightningFirepowerMax;
            }

            // The number and dice shown below come from GameManager.singleton.stats after this
            // call, not from the weapon's own stats array.
            GameManager.singleton.getWeaponStats(target, weapon);

            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").gameObject.SetActive(true);
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().text = GameManager.singleton.stats[0].ToString();
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[GameManager.singleton.stats[1] - 1];

            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel + "_pannel").Find("Text").gameObject.GetComponent<Text>().color = GameManager.singleton.currentUnit.GetComponent<ShipProfile>().FirepowerHalved ? orangeColor : white;

            if (GameManager.singleton.stats[0] <= 0)
            {
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = false;
            }
            else
            {
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).gameObject.GetComponent<Button>().interactable = true;
            }

            this.gameObject.transform.Find("Image").Find("Sub_shot").Find(pannel).Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);

        }

        // information sur le tir
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("ShootModifiers").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(false);
        this.gameObject.transform.Find("Image").Find("Sub_shot").Find("ShootModifiers").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = GameManager.singleton.shootingModifiers();

    }

    /// <summary>
    /// Public entry for the close-combat menu (boarding plus tyranid claws and tentacles);
    /// IEweaponClose does the work.
    /// </summary>
    public void showWeaponClose(GameObject target)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        StartCoroutine(IEweaponClose(target));
    }

    /// <summary>
    /// Like the other shot coroutines, with one addition: the movement menu and the helm are also
    /// hidden at once, before waiting for the panel to close.
    /// </summary>
    IEnumerator IEweaponClose(GameObject target)
    {

        if (this.gameObject.transform.Find("Image").Find("Image").gameObject.activeSelf && !this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        }

        // The movement menu is turned off immediately, not through hideAllSubs, so the rest of the
        // panel's state is kept.
        this.gameObject.transform.Find("Image").Find("Sub_Mvt").gameObject.SetActive(false);

        // On cache les répertoires de manière instantanné
        this.gameObject.transform.Find("Sub_Turn").gameObject.SetActive(false);

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);

        this.gameObject.transform.Find("Image").Find("Sub_shot").gameObject.SetActive(true);

        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }

        calculateWeaponClose(target);

        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
    }

    /// <summary>
    /// Fills the close-combat slots. Boarding takes weapon_1 when the unit has moved at least its
    /// mandatory speed. Claw and tentacle weapons of a non-crippled tyranid unit follow in the next
    /// slots.
    /// </summary>
    void calculateWeaponClose(GameObject target)
    {
        // weaponCount holds the number of slots already used; boarding moves the claw and tentacle
        // slots one place to the right.
        int weaponCount = 0;

        // Boarding is offered only once movedThisTurn reaches MandatorySpeed: with 10 moved and a
        // mandatory 15 there is no boarding slot, and claws or tentacles start at weapon_1.
        if (GameManager.singleton.currentUnit.GetComponent<CurrentState>().movedThisTurn >= GameManager.singleton.currentUnit.GetComponent<ShipProfile>().MandatorySpeed)
        {
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Button>().interactable = true;
            // A target with a ShipProfile whose startDown is set gets the friendly board sprite
            // and no stats panel; a target without a ShipProfile takes the other branch.
            if (target.GetComponent<ShipProfile>() != null && target.GetComponent<ShipProfile>().startDown)
            {
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Image>().sprite = friendlyBoardSprite;
                // A null linkedWeapon marks the boarding slot: no weapon object stands behind it.
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<weaponUI>().linkedWeapon = null;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").gameObject.SetActive(false);

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = I2.Loc.ScriptLocalization.UI.Boarding;
            }
            else
            {
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Image>().sprite = boardSprite;
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<weaponUI>().linkedWeapon = null;

                // calculateStatBoarding leaves its result in GameManager.singleton.stats: stats[0]
                // goes to the panel text and stats[1] to the Board counter. The dice image is
                // hidden in favour of that counter.
                GameManager.singleton.calculateStatBoarding(GameManager.singleton.currentUnit, target);

                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Text").gameObject.GetComponent<Text>().text = GameManager.singleton.stats[0].ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Board").gameObject.GetComponent<Text>().text = GameManager.singleton.stats[1].ToString();
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Board").gameObject.SetActive(true);
                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Image").gameObject.SetActive(false);



                this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = I2.Loc.ScriptLocalization.UI.Boarding;
            }

            // After a boarding slot the count is 1, so the claw and tentacle loop below starts at
            // weapon_2.
            weaponCount++;
        }
        else
        {
            // Without boarding, weapon_1's panel goes back to dice mode; the slot itself is
            // refilled below only if the unit has a claw or tentacle weapon.
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Board").gameObject.SetActive(false);
            this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Image").gameObject.SetActive(true);
        }

        List<GameObject> tentOrClaw = new List<GameObject>();
        bool canClaw = false;
        bool canTentacles = false;
        // Only a tyranid unit that is not Crippled looks for close-combat weapons. Front weapons
        // are scanned first, then dorsal ones. The first claws and first tentacle not yet fired
        // are taken, at most one of each, so the list has at most two entries.
        if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids &&
            !GameManager.singleton.currentUnit.GetComponent<ShipProfile>().Crippled)
        {
            foreach (GameObject weapon in GameManager.singleton.currentUnit.GetComponent<ShipProfile>().frontWeapons)
            {
                // weaponShot excludes a weapon already fired, and the canClaw flag stops a second
                // claws weapon from being added.
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && !canClaw && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    canClaw = true;
                    tentOrClaw.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle && !canTentacles && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    canTentacles = true;
                    tentOrClaw.Add(weapon);
                }
            }

            foreach (GameObject weapon in GameManager.singleton.currentUnit.GetComponent<ShipProfile>().dorsalWeapons)
            {
                if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.claws && !canClaw && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    canClaw = true;
                    tentOrClaw.Add(weapon);
                }
                else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.tentacle && !canTentacles && !weapon.GetComponent<ShipWeapon>().weaponShot)
                {
                    canTentacles = true;
                    tentOrClaw.Add(weapon);
                }
            }
        }

        // Loop index i is the slot index offset by the boarding slot: with boarding plus claws and
        // tentacles, i runs 1 and 2 (weapon_2, weapon_3); without boarding, 0 and 1. Since
        // firstSlot is at most 1 and the list holds at most two entries, the switch cases 0 to 2
        // cover every value.
        int firstSlot = weaponCount;
        for (int i = firstSlot; i < tentOrClaw.Count + firstSlot; i++)
        {
            GameObject weapon = tentOrClaw[i - firstSlot];

            // Stats for each claw or tentacle are computed against the target before its slot is
            // written, so both the weapon's stats and GameManager.singleton.stats hold this
            // weapon's result.
            GameManager.singleton.getWeaponStats(target, weapon);
            switch (i)
            {
                case 0:
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.SetActive(true);
                    // The slot is made clickable without any test on stats[0], unlike the
                    // ranged-weapon fills.
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<Button>().interactable = true;

                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
                    // The number comes from the weapon's stats[0]. The dice index is
                    // GameManager.singleton.stats[1] - 1 when the weapon's stats[1] is above zero,
                    // and 0 otherwise, so a zero never yields index -1.
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] > 0 ?
                                                                                                            GameManager.singleton.stats[1] - 1 : 0];

                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_1").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);
                    break;
                case 1:
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2_pannel").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").gameObject.GetComponent<Button>().interactable = true;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] > 0 ?
                                                                                                            GameManager.singleton.stats[1] - 1 : 0];
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_2").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);
                    break;
                case 2:
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").gameObject.GetComponent<Image>().sprite = weapon.GetComponent<ShipWeapon>().weaponSprite;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").gameObject.GetComponent<Button>().interactable = true;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3_pannel").gameObject.SetActive(true);
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3_pannel").Find("Text").gameObject.GetComponent<Text>().text = weapon.GetComponent<ShipWeapon>().stats[0].ToString();
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3_pannel").Find("Image").gameObject.GetComponent<Image>().sprite = diceSprite[weapon.GetComponent<ShipWeapon>().stats[1] > 0 ?
                                                                                                            GameManager.singleton.stats[1] - 1 : 0];
                    this.gameObject.transform.Find("Image").Find("Sub_shot").Find("weapon_3").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponTypeString(weapon.GetComponent<ShipWeapon>().type);
                    break;
            }
            weaponCount++;
        }
    }


    /// <summary>
    /// Public entry for the teleport menu; hideStandard true hides the standard "teleport" button
    /// and leaves the terminator and portal options.
    /// </summary>
    public void showTeleportTarget(bool hideStandard)
    {
        if (!GameManager.singleton.currentPlayer.human)
        { return; }

        StartCoroutine(IEteleportSquadron(hideStandard));
    }

    /// <summary>
    /// Same close, wait and reopen sequence as the shot coroutines. The standard teleport button is
    /// shown or hidden before the wait, and the remaining options are set after the close by
    /// calculateTeleport.
    /// </summary>
    IEnumerator IEteleportSquadron(bool hideStandard)
    {
        if (this.gameObject.transform.Find("Image").Find("Image").gameObject.activeSelf && !this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hide();
        }

        this.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);

        this.gameObject.transform.Find("Image").Find("Sub_teleport").gameObject.SetActive(true);
        if (hideStandard)
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("teleport").gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("teleport").gameObject.SetActive(true);

        }

        while (this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().hiding)
        {
            yield return null;
        }

        calculateTeleport();

        this.gameObject.transform.Find("Image").gameObject.GetComponent<openClose>().display();
    }

    /// <summary>
    /// Shows the "termi" option only when the current unit's ShipProfile has hasTerminator, and
    /// "portal" only when it has hasPortals. The standard teleport button stays clickable only
    /// until CurrentState.teleported is set; its interactable state is set even when hideStandard
    /// has hidden it.
    /// </summary>
    void calculateTeleport()
    {
        if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().hasTerminator)
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("termi").gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("termi").gameObject.SetActive(false);
        }

        if (GameManager.singleton.currentUnit.GetComponent<ShipProfile>().hasPortals)
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("portal").gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("portal").gameObject.SetActive(false);
        }

        if (GameManager.singleton.currentUnit.GetComponent<CurrentState>().teleported)
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("teleport").gameObject.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.gameObject.transform.Find("Image").Find("Sub_teleport").Find("teleport").gameObject.GetComponent<Button>().interactable = true;
        }
    }

}
