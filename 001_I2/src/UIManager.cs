/*
 * Drives the in-game HUD by finding named children under this object's transform and showing,
 * hiding or restyling them in response to calls from game logic. Most toggles read or write
 * GameManager.singleton state, such as the brace ship, the current unit, the turn and the turn
 * phase. Modal prompts like ramming and disengage hide the shared "Buttons" bar while they are up
 * and bring it back when they close. Damage repair buttons are rebuilt from the current unit's
 * repairable damage, and the camera button scales in and out through two coroutines that are
 * started and stopped by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned once per repairable critical damage; it must carry both a DamageButtonUI and a
    /// Button component.
    /// </summary>
    public GameObject damageButton;
    /// <summary>
    /// Indexed 0 to 2 by setTurnPhase: index 0 marks phases still to come, 1 the phase whose label
    /// is shown, and 2 phases already passed.
    /// </summary>
    public Sprite[] phaseSprites;

    /// <summary>
    /// Toggles the menu from its current active state, so calls must alternate; while the menu is
    /// open the NextUnit button stays visible but cannot be clicked.
    /// </summary>
    public void switchMenu()
    {
        if(transform.Find("Menu").gameObject.activeSelf)
        {
            transform.Find("Buttons").Find("NextUnit").gameObject.GetComponent<Button>().interactable = true;
            transform.Find("Menu").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Buttons").Find("NextUnit").gameObject.GetComponent<Button>().interactable = false;
            transform.Find("Menu").gameObject.SetActive(true);
            GameManager.singleton.setObjectiveText();
        }
    }

    public void switchBrace(bool display, string message)
    {
        // For a ship whose owner is not human this returns before touching BraceUI, so a hide
        // request is ignored as well as a show request.
        if (!GameManager.singleton.braceShip.GetComponent<ShipProfile>().owner.human) return;
        transform.Find("BraceUI").gameObject.SetActive(display);
        if (display)
        {
            transform.Find("BraceUI").Find("back_text").Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize.getFontSize(false);
            transform.Find("BraceUI").Find("back_text").Find("Text").gameObject.GetComponent<Text>().text = message;
            // Both loading bars are refilled before braceLoader.display runs, so each showing
            // starts from a full bar.
            transform.Find("BraceUI").Find("loading_back").Find("loading").gameObject.GetComponent<Image>().fillAmount = 1.0f;
            transform.Find("BraceUI").Find("loading_back (1)").Find("loading_bis").gameObject.GetComponent<Image>().fillAmount = 1.0f;
            transform.Find("BraceUI").gameObject.GetComponent<braceLoader>().display();
        }
    }

    public void switchFirstPlayerSelection(bool display, string message)
    {
        if (display)
        {
            transform.Find("FirstPlayerUI").Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize.getFontSize(false);
            transform.Find("FirstPlayerUI").Find("Text").gameObject.GetComponent<Text>().text = message;
        }
        transform.Find("FirstPlayerUI").gameObject.SetActive(display);
    }

    public void switchRamming(bool display, string message)
    {
        if (display)
        {
            transform.Find("Ramming").Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize.getFontSize(false);
            transform.Find("Ramming").Find("Text").gameObject.GetComponent<Text>().text = message;
            // The shared button bar is hidden while the ramming prompt is up and is restored only
            // by a later call with display false.
            transform.Find("Buttons").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Buttons").gameObject.SetActive(true);
        }
        transform.Find("Ramming").gameObject.SetActive(display);
    }

    public void switchWaiting(bool display)
    {
        // The font size is applied even when hiding, so the text is already sized the next time
        // the panel appears.
        transform.Find("Waiting").Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize.getFontSize(false);
        transform.Find("Waiting").gameObject.SetActive(display);
    }

    public void switchDisengage(bool display)
    {
        if (display)
        {
            transform.Find("DisengageAsk").Find("Text").gameObject.GetComponent<Text>().fontSize = fontSize.getFontSize(false);
            transform.Find("Buttons").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Buttons").gameObject.SetActive(true);
        }
        transform.Find("DisengageAsk").gameObject.SetActive(display);
    }

    /// <summary>
    /// Exactly one of NextUnit and NextTarget is active after this call.
    /// </summary>
    public void switchToTargetButtons(bool target)
    {
        transform.Find("Buttons").Find("NextUnit").gameObject.SetActive(!target);
        transform.Find("Buttons").Find("NextTarget").gameObject.SetActive(target);
    }

    /// <summary>
    /// Unlike switchToTargetButtons, this leaves NextUnit visible and only changes whether it can
    /// be clicked.
    /// </summary>
    public void switchToNova(bool target)
    {
        transform.Find("Buttons").Find("NextUnit").gameObject.GetComponent<Button>().interactable = !target;
    }

    public void switchDamageButtonsUI(bool display)
    {
        if (display)
        {
            transform.Find("DamageRepairUI").gameObject.SetActive(true);
            // The panel is activated before its buttons are built, so they are parented into a
            // live layout.
            createDamageButtons();
        }
        else
        {
            deleteDamageButtons();
            transform.Find("DamageRepairUI").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// While a ship card is displayed, the button refocuses on that ship instead of toggling the
    /// camera buttons.
    /// </summary>
    public void switchCamButton()
    {
        if (GameManager.singleton.cardDisplayed)
        {
            GameManager.singleton.focusDetailledShip();
        }
        else 
        {
            switchCamButton(false);
        }
    }

    public void switchCamButton(bool force)
    {
        // The direction is taken from CamButton's current active state: inactive means deploy and
        // active means retract.
        bool display_ = !transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.activeSelf;
        if (display_)
        {
            // The opposite animation is stopped first, so two coroutines never fight over the
            // scale; name-based StopCoroutine only affects coroutines started by name, which
            // matches how these are started.
            StopCoroutine("retractCamButtons");
            StartCoroutine("deployCamButtons");
        }
        else
        {
            StopCoroutine("deployCamButtons");
            StartCoroutine("retractCamButtons");
        }
    }


    /// <summary>
    /// Rebuilds the buttons after the repairable set or the repair count changes.
    /// </summary>
    public void refreshDamageButtonUI()
    {
        deleteDamageButtons();
        createDamageButtons();
    }


    private void createDamageButtons()
    {
        // One button is built per repairable critical damage of the current unit; an empty list
        // leaves the panel empty but still updates the counter.
        foreach (GameManager.criticalDamage c in GameManager.singleton.currentUnit.GetComponent<ShipProfile>().repairableCritDamage())
        {
            GameObject go = Instantiate(damageButton);
            go.GetComponent<DamageButtonUI>().linkedDamage = c;
            go.GetComponent<Button>().image.sprite = GameManager.singleton.getDamageSprite(c);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            go.transform.SetParent(transform.Find("DamageRepairUI").Find("Panel"), false);
        }
        // For example, a repairedDamages value of 2 shows "x2".
        transform.Find("DamageRepairUI").Find("Text").gameObject.GetComponent<Text>().text = "x" + GameManager.singleton.repairedDamages;
    }

    private void deleteDamageButtons()
    {
        // Destroy takes effect at the end of the frame, so during a refresh the old children still
        // exist while the new ones are added after them.
        for (int i = transform.Find("DamageRepairUI").Find("Panel").childCount - 1; i >= 0; i--)
        {
           Destroy(transform.Find("DamageRepairUI").Find("Panel").GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Scales CamButton from 0.4 up to 1 after activating it so the growth is visible.
    /// </summary>
    IEnumerator deployCamButtons()
    {
        float timer = 0.0f;
        float sca = 0.4f;
        transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.SetActive(true);
        while (timer < 1.0f)
        {
            sca = Mathf.Lerp(0.4f, 1.0f , timer );
            transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.GetComponent<RectTransform>().localScale = new Vector3(sca , sca , 1f );
            // A multiplier of 3 makes the animation last about a third of a second; at 60 fps each
            // frame adds about 0.05, so it takes roughly 20 frames.
            timer += Time.deltaTime * 3f;
            yield return null;
        }
        // The loop exits with the last lerp computed below 1, so the final scale is set
        // explicitly.
        transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
    }

    /// <summary>
    /// Mirrors deployCamButtons, shrinking from 1 to 0.4 over about a third of a second.
    /// </summary>
    IEnumerator retractCamButtons()
    {
        float timer = 0.0f;
        float sca = 1f;
        while (timer < 1.0f)
        {
            sca = Mathf.Lerp(1f, 0.4f, timer);
            transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.GetComponent<RectTransform>().localScale = new Vector3(sca, sca, 1f);
            timer += Time.deltaTime * 3f;
            yield return null;
        }
        transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 1f);
        // The button is deactivated only after the shrink finishes, which is also what makes the
        // next switchCamButton call deploy it again.
        transform.Find("Buttons").Find("Camera").Find("CamButton").gameObject.SetActive(false);
    }


    public void setTurnPhase()
    {
        // Shows the localized turn word followed by current/total, for example "Turn 3/10".
        transform.Find("Turn").Find("Text").gameObject.GetComponent<Text>().text = ScriptLocalization.UI.Turn + " " + GameManager.singleton.turn + "/" + GameManager.singleton.mission.numberOfTurns;

        // Phase 0 highlights Move, 1 Shoot, 2 Ordnance, and any other value except 666 highlights
        // Resol; for example, at phase 1 Move shows sprite 2, Shoot shows sprite 1 with its label
        // visible, and the rest show sprite 0.
        switch (GameManager.singleton.turnPhase)
        {
            // During deployment (666) every phase shows the "to come" sprite.
            case 666:
                transform.Find("Turn").Find("Phases").Find("Move").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Move").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Text").gameObject.SetActive(false);
                break;
            case 0:
                transform.Find("Turn").Find("Phases").Find("Move").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[1];
                transform.Find("Turn").Find("Phases").Find("Move").Find("Text").gameObject.SetActive(true);
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Text").gameObject.SetActive(false);
                break;
            case 1:                
                transform.Find("Turn").Find("Phases").Find("Move").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Move").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[1];
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Text").gameObject.SetActive(true);
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Text").gameObject.SetActive(false);
                break;
            case 2:
                transform.Find("Turn").Find("Phases").Find("Move").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Move").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[1];
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Text").gameObject.SetActive(true);
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[0];
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Text").gameObject.SetActive(false);
                break;
            // Every value not matched above falls here, including negatives, and marks Move, Shoot
            // and Ordnance as passed and Resol as current.
            default:
                transform.Find("Turn").Find("Phases").Find("Move").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Move").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Shoot").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[2];
                transform.Find("Turn").Find("Phases").Find("Ordnance").Find("Text").gameObject.SetActive(false);
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Image").gameObject.GetComponent<Image>().sprite = phaseSprites[1];
                transform.Find("Turn").Find("Phases").Find("Resol").Find("Text").gameObject.SetActive(true);
                break;
        }
    }

}
