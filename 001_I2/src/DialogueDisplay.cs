/*
 * Runs a scripted sequence of "passes" from a Dialogue object over the battle or map screen. A
 * pass can type out localised lines with a portrait, place a pointer or highlight over a target,
 * slide a hand, show a card, zoom the camera, or run a per-scene check that can end the battle.
 * displayDialogue freezes input (and the AI when a GameManager exists), hides every overlay and
 * dispatches the first pass by type. switchToNextPass hides the overlays, advances the pass index
 * and dispatches again, or after the final pass restores input and deactivates the object. Update
 * drives progress: clicks advance dialogue and highlight passes, and a countdown advances pointer
 * and special passes. A dialogue pass's last line can show the following pointer pass at the same
 * time, and that pointer pass is then skipped when advancing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using I2.Loc;

/// <summary>
/// Child objects are looked up by name under this transform ("Panel", "Pointer", "Surbrillance",
/// "surbriText", "Black", "portraitLeft"), so renaming any of them in the prefab breaks these
/// lookups.
/// </summary>
public class DialogueDisplay : MonoBehaviour
{

    /// <summary>
    /// Indexed by getDialogueSprite; slot 1 is the fallback portrait for any character without its
    /// own case.
    /// </summary>
    public Sprite[] portraits = new Sprite[13];
    public TextMeshProUGUI dialogueText;

    private GameObject portraitLeft;

    /// <summary>
    /// Gates Update; true from displayDialogue until the sequence closes through the last pass,
    /// victory or defeat.
    /// </summary>
    public bool dialogueDisplaying;
    /// <summary>
    /// Set only when displayDialogue itself hid the ship UI's Sub_validate object, so that object
    /// is shown again on exit only in that case.
    /// </summary>
    private bool redisplayValidation;

    /// <summary>
    /// Position in dialogue.dialoguePasses of the pass being shown; special() also reads it to
    /// choose the examen_03 highlight.
    /// </summary>
    private int dialoguePassIndex;
    /// <summary>
    /// Position in the current pass's phrasesIndex list of the line being typed; reset to 0
    /// whenever a new pass starts.
    /// </summary>
    private int dialogueScreenIndex;
    private Dialogue dialogue;
    private Dialogue.dialoguePass dialoguePass;
    /// <summary>
    /// Localised text of the current line; TypeText reveals it gradually and a click during typing
    /// shows it in full.
    /// </summary>
    private string message;
    private int messageLength;
    /// <summary>
    /// First character count TypeText reveals; both places that set it use 0, so typing starts from
    /// an empty string.
    /// </summary>
    private int startIndex;
    /// <summary>
    /// True while TypeText is revealing characters; AnimateSkull loops on it and Update uses it to
    /// choose between finishing the line and moving on.
    /// </summary>
    private bool writing;
    /// <summary>
    /// Seconds left for a pointage or special pass, loaded from the pass when it starts and counted
    /// down in Update.
    /// </summary>
    private float timer;
    /// <summary>
    /// True while the last line of a dialogue pass is shown together with the pointer of the
    /// pointage pass that follows it; switchToNextPass then advances two passes instead of one.
    /// </summary>
    private bool dialAndPoint;
    /// <summary>
    /// The pointage pass shown early alongside dialogue text; showPointer reads its target instead
    /// of the current pass while dialAndPoint is set.
    /// </summary>
    private Dialogue.dialoguePass dialoguePassBis;

    void Awake()
    {
        dialogue = null;
        dialogueText = transform.Find("Panel").Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
        portraitLeft = transform.Find("portraitLeft").gameObject;

        // The main text and the helper text beside the highlight both take
        // fontSize.getFontSize(false), so they stay the same size.
        dialogueText.fontSize = fontSize.getFontSize(false);
        transform.Find("surbriText").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(false);
    }

    /// <summary>
    /// Starts a sequence from its first pass; dial must contain at least one pass, since index 0 is
    /// read without a check.
    /// </summary>
    public void displayDialogue(Dialogue dial)
    {
        dialogueDisplaying = true;
        this.gameObject.SetActive(true);
        redisplayValidation = false;

        // Input is frozen on whichever manager exists, the battle GameManager first, otherwise the
        // MapManager; the same choice is undone on exit.
        if (GameManager.singleton != null)
        {
            GameManager.singleton.CanAct = false;
            if (GameManager.singleton.AI_Behaviour)
            {
                GameManager.singleton.AI_Behaviour.IAIPaused = true;
            }

            // Hides the validation button during the dialogue and records in redisplayValidation
            // that it did so.
            if (GameManager.singleton.shipUI.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.activeSelf)
            {
                GameManager.singleton.shipUI.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(false);
                redisplayValidation = true;
            }
        }
        else if (MapManager.singleton != null)
        {
            MapManager.singleton.CanAct = false;
        }

        // Every overlay starts hidden so that each pass shows only the elements it needs.
        transform.Find("Black").gameObject.SetActive(false);
        transform.Find("Surbrillance").gameObject.SetActive(false);
        transform.Find("Panel").gameObject.SetActive(false);
        transform.Find("Pointer").gameObject.SetActive(false);
        transform.Find("surbriText").gameObject.SetActive(false);

        portraitLeft.SetActive(false);


        dialogue = dial;

        dialoguePassIndex = 0;
        dialoguePass = dialogue.dialoguePasses[dialoguePassIndex];
        dialogueScreenIndex = 0;
        // The timer is loaded for every pass type but only counts down in Update for pointage and
        // special passes.
        timer = dialoguePass.timer;
        // This dispatch matches the one at the end of switchToNextPass; a new pass type must be
        // added to both.
        switch (dialoguePass.passType)
        {
            case Dialogue.IDialoguePassType.dialogue:
                nextPassDialogue();
                break;
            case Dialogue.IDialoguePassType.pointage:
                showPointer();
                break;
            case Dialogue.IDialoguePassType.surbrillance:
                showSurbrillance();
                break;
            case Dialogue.IDialoguePassType.mouvementMain:
                handMovement();
                break;
            case Dialogue.IDialoguePassType.carteOnOff:
                showCard();
                break;
            case Dialogue.IDialoguePassType.zoom:
                zoom();
                break;
            case Dialogue.IDialoguePassType.special:
                special();
                break;
            case Dialogue.IDialoguePassType.victory:
                victory();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!dialogueDisplaying) { return; }
        if (dialogue != null)
        {
            // A pointage or special pass ends on its own when its countdown reaches zero; only a
            // timer that starts above zero counts down, so a timer of 0 leaves such a pass
            // unadvanced here. Example: a timer of 2.5 at 60 fps ends after about 150 frames.
            if(dialoguePass.passType == Dialogue.IDialoguePassType.pointage || dialoguePass.passType == Dialogue.IDialoguePassType.special)
            {
                if(timer > 0)
                {
                    timer -= Time.deltaTime;
                    if(timer <= 0)
                    {
                        timer = 0;
                        switchToNextPass();
                        return;
                    }
                }
            }

            // Only dialogue and surbrillance passes respond to a click; other pass types ignore
            // clicks here.
            if (InputManager.startClick())
            {
                if (dialoguePass.passType == Dialogue.IDialoguePassType.dialogue || dialoguePass.passType == Dialogue.IDialoguePassType.surbrillance)
                {
                    // A highlight pass ends on the first click.
                    if(dialoguePass.passType == Dialogue.IDialoguePassType.surbrillance)
                    {
                        switchToNextPass();
                        return;
                    }
                    // A click while typing shows the whole line at once; the next click moves on.
                    // StopCoroutine by name works because TypeText is started with its string
                    // name, and clearing writing lets AnimateSkull leave its loop.
                    if(writing)
                    {
                        StopCoroutine("TypeText");
                        dialogueText.text = message;
                        writing = false;
                    }
                    else
                    {
                        nextDialogueLine();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Ends the current pass and starts the next, or closes the sequence if none remain.
    /// StopAllCoroutines halts the typing, skull sounds, hand slide or zoom wait of the pass being
    /// left.
    /// </summary>
    private void switchToNextPass()
    {
        StopAllCoroutines();

        // The sequence closes on the last pass, or when dialAndPoint is set and the pass after
        // this one, already shown as a pointer, is the last. Example with 4 passes: index 3
        // closes; index 2 with dialAndPoint also closes, because the pointer at index 3 has been
        // shown.
        if(dialoguePassIndex == dialogue.dialoguePasses.Count -1 || (dialAndPoint && dialoguePassIndex == dialogue.dialoguePasses.Count-2))
        {
            // Resets state so a later displayDialogue starts cleanly, then gives control back to
            // whichever manager was frozen.
            dialogueScreenIndex = 0;
            dialoguePassIndex = 0;
            dialoguePass = null;
            dialogue = null;
            dialAndPoint = false;
            dialoguePassBis = null;
            if (GameManager.singleton != null)
            {
                GameManager.singleton.CanAct = true;
                if (GameManager.singleton.AI_Behaviour)
                {
                    GameManager.singleton.AI_Behaviour.IAIPaused = false;
                }

                if (redisplayValidation)
                {
                    GameManager.singleton.shipUI.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(true);
                    redisplayValidation = false;
                }
            }
            else if (MapManager.singleton != null)
            {
                MapManager.singleton.CanAct = true;
            }
            // Deactivating the object stops Update until displayDialogue activates it again.
            dialogueDisplaying = false;
            this.gameObject.SetActive(false);
            return;
        }


        // Clears every overlay of the pass being left before the next one shows its own.
        transform.Find("Black").gameObject.SetActive(false);
        transform.Find("Surbrillance").gameObject.SetActive(false);
        transform.Find("Panel").gameObject.SetActive(false);
        transform.Find("Pointer").gameObject.SetActive(false);
        transform.Find("surbriText").gameObject.SetActive(false);

        portraitLeft.SetActive(false);

        dialoguePassIndex += 1;
        // Skips the pointage pass already displayed with the last dialogue line. Example: passes
        // [dialogue, pointage, surbrillance] with dialAndPoint set at index 0 go straight to index
        // 2.
        if (dialAndPoint)
        {
            dialoguePassIndex += 1;
            dialAndPoint = false;
            dialoguePassBis = null;
        }
        dialoguePass = dialogue.dialoguePasses[dialoguePassIndex];
        dialogueScreenIndex = 0;
        timer = dialoguePass.timer;
        switch (dialoguePass.passType)
        {
            case Dialogue.IDialoguePassType.dialogue:
                nextPassDialogue();
                break;
            case Dialogue.IDialoguePassType.pointage:
                showPointer();
                break;
            case Dialogue.IDialoguePassType.surbrillance:
                showSurbrillance();
                break;
            case Dialogue.IDialoguePassType.mouvementMain:
                handMovement();
                break;
            case Dialogue.IDialoguePassType.carteOnOff:
                showCard();
                break;
            case Dialogue.IDialoguePassType.zoom:
                zoom();
                break;
            case Dialogue.IDialoguePassType.special:
                special();
                break;
            case Dialogue.IDialoguePassType.victory:
                victory();
                break;
        }
    }

    private void nextPassDialogue()
    {
        // When the following pass is a pointage and the line about to show is this pass's last,
        // the pointer appears together with the text; since dialogueScreenIndex is 0 here, that
        // means a pass with a single line.
        if(dialoguePassIndex < dialogue.dialoguePasses.Count -1 && dialogue.dialoguePasses[dialoguePassIndex+1].passType == Dialogue.IDialoguePassType.pointage
            && dialogueScreenIndex == dialoguePass.phrasesIndex.Count -1)
        {
            dialAndPoint = true;
            dialoguePassBis = dialogue.dialoguePasses[dialoguePassIndex + 1];
            showPointer();
        }



        transform.Find("Panel").gameObject.SetActive(true);

        // noOne (the narrator) and G3C3 get no portrait and show the skull instead. Either way the panel keeps
        // a width of 0.52 of the screen: 0.3–0.82 leaves room for the portrait, and 0.24–0.76 is
        // centred.
        portraitLeft.SetActive(dialoguePass.character != Dialogue.ICharacters.noOne && !(dialoguePass.character == Dialogue.ICharacters.G3C3));
        if (portraitLeft.activeSelf)
        {
            transform.Find("portraitLeft").Find("Image").gameObject.GetComponent<Image>().sprite = getDialogueSprite(dialoguePass.character);
            transform.Find("Panel").Find("skull").gameObject.SetActive(false);
            transform.Find("Panel").gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.3f, 0.15f);
            transform.Find("Panel").gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.82f, 0.55f);
        } else
        {
            transform.Find("Panel").Find("skull").gameObject.SetActive(true);
            transform.Find("Panel").gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.24f, 0.15f);
            transform.Find("Panel").gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.76f, 0.55f);
        }
        // The name label shows the enum member name of the speaking character unchanged.
        transform.Find("portraitLeft").Find("Text").gameObject.GetComponent<Text>().text = dialoguePass.character.ToString();

        // Lines are looked up in I2 Localization under "dialogues/" plus the phrasesIndex entry;
        // an entry "intro_1" gives the key "dialogues/intro_1".
        message = ScriptLocalization.Get("dialogues/" + dialoguePass.phrasesIndex[dialogueScreenIndex]);
        messageLength = message.ToCharArray().Length;
        startIndex = 0;

        // Started by string name so that Update can stop it by the same name.
        StartCoroutine("TypeText");
    }



    /// <summary>
    /// Maps a speaker to its portrait slot; any character without a case, including noOne and G3C3,
    /// gets slot 1. nextPassDialogue only calls it when the portrait is shown.
    /// </summary>
    public Sprite getDialogueSprite(Dialogue.ICharacters chara)
    {
        switch(chara)
        {
            case Dialogue.ICharacters.Strengel:
                return portraits[0];
            case Dialogue.ICharacters.VonKlein:
                return portraits[2];
            case Dialogue.ICharacters.Cassandra:
                return portraits[3];
            case Dialogue.ICharacters.Dante:
                return portraits[4];
            case Dialogue.ICharacters.Bellerophon:
                return portraits[5];
            case Dialogue.ICharacters.Alberichus:
                return portraits[6];
            case Dialogue.ICharacters.Dymetrin:
                return portraits[7];
            case Dialogue.ICharacters.Dhrost:
                return portraits[8];
            case Dialogue.ICharacters.Grace:
                return portraits[9];
            case Dialogue.ICharacters.Jenst:
                return portraits[10];
            case Dialogue.ICharacters.Amity:
                return portraits[11];
            case Dialogue.ICharacters.Seth:
                return portraits[12];
            case Dialogue.ICharacters.Anrakyr:
                return portraits[13];
            default:
                return portraits[1];
        }
    }

    /// <summary>
    /// Advances after a click once typing is done: on the pass's last line it moves to the next
    /// pass, otherwise it types the next line.
    /// </summary>
    private void nextDialogueLine()
    {
        if(dialogueScreenIndex == dialoguePass.phrasesIndex.Count-1)
        {
            switchToNextPass();
        }
        else
        {
            dialogueScreenIndex += 1;

            // Same early-pointer check as in nextPassDialogue, made after the index moves.
            // Example: with three lines and a pointage pass next, reaching line index 2 shows the
            // pointer with that line.
            if (dialoguePassIndex < dialogue.dialoguePasses.Count - 1 && dialogue.dialoguePasses[dialoguePassIndex + 1].passType == Dialogue.IDialoguePassType.pointage
            && dialogueScreenIndex == dialoguePass.phrasesIndex.Count - 1)
            {
                dialAndPoint = true;
                dialoguePassBis = dialogue.dialoguePasses[dialoguePassIndex + 1];
                showPointer();
            }



            message = ScriptLocalization.Get("dialogues/" + dialoguePass.phrasesIndex[dialogueScreenIndex]);
            messageLength = message.ToCharArray().Length;
            startIndex = 0;

            StartCoroutine("TypeText");
        }


    }



    /// <summary>
    /// Reveals the message one character per 0.03 s and starts the skull sound loop alongside. The
    /// loop runs to messageLength inclusive so the final step shows the whole string: "Hi" appears
    /// as "", "H", "Hi".
    /// </summary>
    IEnumerator TypeText()
    {
        writing = true;

        StartCoroutine(AnimateSkull());
        for (int i = startIndex; i <= messageLength; i++)
        {
            // Get the text we want to show at this point in the loop using
            // the Substring method, amount of letters we want to show with
            // i being the amount of iterations of the loop so far
            dialogueText.text = message.Substring(0, i);
            // Wait a moment and then loop back to show the next letter
            yield return new WaitForSeconds(0.03f);
        }
        // Reached only when typing runs to the end; when a click stops the coroutine, Update
        // clears the flag instead.
        writing = false;
    }


    /// <summary>
    /// Plays a short sound every 0.07 s while writing is true, so it stops within one interval
    /// after typing ends or is cut short.
    /// </summary>
    IEnumerator AnimateSkull()
    {
        while(writing)
        {
            oneArmDown();
            yield return new WaitForSeconds(0.07f);
        }
    }

    private void oneArmDown()
    {
        // Random.Range with integer bounds excludes the upper one, so otherSFX entry 1, 2 or 3 is
        // played at volume 0.15.
        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.otherSFX[Random.Range(1, 4)], 0.15f);
    }


    /// <summary>
    /// Places the pointer over the target of the current pass, or of the following pass when it is
    /// shown early. A standalone pointage pass without a target is skipped at once; in the early
    /// case nothing is shown and the dialogue carries on.
    /// </summary>
    private void showPointer()
    {
        Dialogue.dialoguePass dialoguePassTemp = dialAndPoint ? dialoguePassBis : dialoguePass;

        // On a rien a montrer, donc on s'assure que y'a pas de target avant
        if(dialoguePassTemp == null) { return; }

        if(dialoguePassTemp.target == null)
        {
            if (!dialAndPoint) { switchToNextPass(); }
            return;
        }

        Vector2 targetScreenPos = Vector2.zero;
        // Si le pointage vise es vaisseau, on place le pointer au centre du 3D
        if (dialoguePassTemp.target.CompareTag("ship"))
        {
            // For a ship the pointer aims at the screen projection of its "modele3D" child rather
            // than the root object.
            targetScreenPos = Camera.main.WorldToScreenPoint(dialoguePassTemp.target.transform.Find("modele3D").position);
        }
        // si le pointage vise un carré d'UI
        else if (dialoguePassTemp.target.layer == 5)
        {
            // Layer 5 is Unity's built-in UI layer. For UI targets the transform position is used
            // directly as the screen position, shifted from the pivot to the rectangle's centre:
            // half the size minus pivot times size. Example: a 200×100 rect with pivot (0,0)
            // shifts by (100,50); with pivot (0.5,0.5) by (0,0).
            Vector2 deltaRadius;
            if (dialoguePassTemp.target.GetComponent<RectTransform>() != null)
            {
                deltaRadius = new Vector2(dialoguePassTemp.target.GetComponent<RectTransform>().rect.size.x / 2f, dialoguePassTemp.target.GetComponent<RectTransform>().rect.size.y / 2f);
            }
            else
            {
                deltaRadius = Vector2.zero;
            }

            Vector2 pivotOffset = new Vector2(dialoguePassTemp.target.GetComponent<RectTransform>().pivot.x * dialoguePassTemp.target.GetComponent<RectTransform>().rect.size.x, dialoguePassTemp.target.GetComponent<RectTransform>().pivot.y * dialoguePassTemp.target.GetComponent<RectTransform>().rect.size.y);
            targetScreenPos = dialoguePassTemp.target.transform.position + new Vector3(deltaRadius.x - pivotOffset.x, deltaRadius.y - pivotOffset.y, 0f);
        }
        // Sinon on prend juste le transform.position de l'objet habituel
        else
        {
            // Any other object is projected from its world position through the main camera.
            targetScreenPos = Camera.main.WorldToScreenPoint(dialoguePassTemp.target.transform.position);
        }
        // On fait l'offset de la moitié du curseur pour mieux le centrer
        Vector2 pointerHalfSize = new Vector2(transform.Find("Pointer").gameObject.GetComponent<RectTransform>().rect.size.x * 0.5f, transform.Find("Pointer").gameObject.GetComponent<RectTransform>().rect.size.y * 0.5f);

        // on place le pointer à la bonne position
        transform.Find("Pointer").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - pointerHalfSize;
        transform.Find("Pointer").gameObject.SetActive(true);
    }


    /// <summary>
    /// Places the highlight frame over the current pass's target using the same three cases as
    /// showPointer, then optionally shows a helper text beside it. A pass without a target is
    /// skipped at once.
    /// </summary>
    private void showSurbrillance()
    {
        // On a rien a montrer, donc on s'assure que y'a pas de target avant
        if (dialoguePass.target == null)
        {
            switchToNextPass();
            return;
        }

        Vector2 targetScreenPos = Vector2.zero;
        // Si le pointage vise es vaisseau, on place le pointer au centre du 3D
        if (dialoguePass.target.CompareTag("ship"))
        {
            targetScreenPos = Camera.main.WorldToScreenPoint(dialoguePass.target.transform.Find("modele3D").position);
        }
        // si le pointage vise un carré d'UI
        else if (dialoguePass.target.layer == 5)
        {
            Vector2 deltaRadius;
            if (dialoguePass.target.GetComponent<RectTransform>() != null)
            {
                deltaRadius = new Vector2(dialoguePass.target.GetComponent<RectTransform>().rect.size.x / 2f, dialoguePass.target.GetComponent<RectTransform>().rect.size.y / 2f);
            }
            else
            {
                deltaRadius = Vector2.zero;
            }

            Vector2 pivotOffset = new Vector2(dialoguePass.target.GetComponent<RectTransform>().pivot.x * dialoguePass.target.GetComponent<RectTransform>().rect.size.x, dialoguePass.target.GetComponent<RectTransform>().pivot.y * dialoguePass.target.GetComponent<RectTransform>().rect.size.y);
            targetScreenPos = dialoguePass.target.transform.position + new Vector3(deltaRadius.x - pivotOffset.x, deltaRadius.y - pivotOffset.y, 0f);
        }
        // Sinon on prend juste le transform.position de l'objet habituel
        else
        {
            targetScreenPos = Camera.main.WorldToScreenPoint(dialoguePass.target.transform.position);
        }

        // On fait l'offset de la moitié du curseur pour mieux le centrer
        Vector2 surbriHalfSize = new Vector2(transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().rect.size.x * 0.5f, transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().rect.size.y * 0.5f);

        // on place le pointer à la bonne position
        transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - surbriHalfSize;
        transform.Find("Surbrillance").gameObject.SetActive(true);

        // On fait l'helper text
        float offset = ((targetScreenPos - surbriHalfSize).x < Screen.width / 2f) ? transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().rect.size.x : transform.Find("surbriText").gameObject.GetComponent<RectTransform>().rect.size.x * (-1);

        // The helper box goes right of the highlight when the highlight's corner lies left of the
        // screen centre, shifted by the highlight's width, and otherwise left of it, shifted by
        // the box's own width. Example: on a 1920-wide screen a corner at x = 400 is below 960, so
        // the text starts one highlight width to the right. An empty helperKey shows the highlight
        // alone.
        if (dialoguePass.helperKey != string.Empty)
        {
            transform.Find("surbriText").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - surbriHalfSize + new Vector2(offset, 0f);
            transform.Find("surbriText").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("helper/" + dialoguePass.helperKey);
            transform.Find("surbriText").gameObject.SetActive(true);
            transform.Find("surbriText").gameObject.GetComponent<textCapsule>().display(Vector2.zero, new Vector2(0.3f, 0.22f));
        }
    }



    /// <summary>
    /// Positions are percentages of the screen: positionInitiale (50, 25) on 1920×1080 gives (960,
    /// 270), minus 40% of the pointer's width and 80% of its height. moveHand then slides the
    /// pointer from start to end.
    /// </summary>
    private void handMovement()
    {
        Vector2 pointerHalfSize = new Vector2(transform.Find("Pointer").gameObject.GetComponent<Image>().rectTransform.rect.size.x * 0.4f, transform.Find("Pointer").gameObject.GetComponent<Image>().rectTransform.rect.size.y * 0.8f);
        Vector2 originalPosition = new Vector2(Screen.width * dialoguePass.positionInitiale.x /100f, Screen.height * dialoguePass.positionInitiale.y / 100f) - pointerHalfSize;
        Vector2 finalPosition = new Vector2(Screen.width * dialoguePass.positionFinale.x / 100f, Screen.height * dialoguePass.positionFinale.y / 100f) - pointerHalfSize;

        transform.Find("Pointer").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = originalPosition;
        transform.Find("Pointer").gameObject.SetActive(true);

        StartCoroutine(moveHand(originalPosition, finalPosition));


    }

    /// <summary>
    /// Plays the slide twice: pointerTimer grows by deltaTime, so each run takes about one second,
    /// and on passing 1 the first time it resets to 0 and clears first. Vector2.Lerp clamps its
    /// factor, so an overshoot past 1 on the last frame still lands on finalPosition.
    /// </summary>
    IEnumerator moveHand(Vector2 originalPosition, Vector2 finalPosition)
    {
        float pointerTimer = 0;
        bool first = true;

        while (pointerTimer <= 1 || first)
        {
            pointerTimer += Time.deltaTime * 1f;

            Vector2 newPos = Vector2.Lerp(originalPosition, finalPosition, pointerTimer);
            transform.Find("Pointer").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = newPos;

            if(pointerTimer > 1 && first)
            {
                pointerTimer = 0;
                first = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// With onOff set, the pass's target, possibly null, becomes the detailed ship and
    /// displayCardUI(true) is called; otherwise the same call is made only when a card is already
    /// displayed. Either way the next pass starts in the same frame.
    /// </summary>
    private void showCard()
    {
        if (dialoguePass.onOff)
        {
            if (GameManager.singleton != null)
            {
                GameManager.singleton.shipDetailled = dialoguePass.target != null ? dialoguePass.target : null;
                GameManager.singleton.displayCardUI(true);
            }
                
        }
        else
        {
            if (GameManager.singleton != null && GameManager.singleton.cardDisplayed)
            {
                GameManager.singleton.displayCardUI(true);
            }
        }

        switchToNextPass();
    }

    private void zoom()
    {
        // On a rien a montrer, donc on s'assure que y'a pas de target avant
        if (dialoguePass.target == null)
        {
            switchToNextPass();
            return;
        }

        if (dialoguePass.target.CompareTag("ship"))
        {
            // For a ship the camera aims at the midpoint between the ship's root and its
            // "modele3D" child.
            GameManager.singleton.updateCamPosition((dialoguePass.target.transform.Find("modele3D").position + dialoguePass.target.transform.position) / 2F);            
        }
        else
        {
            GameManager.singleton.updateCamPosition(dialoguePass.target.transform.position);
        }

        GameManager.singleton.changeZoomLevel(dialoguePass.zoomLevel, false);

        StartCoroutine(waitForZoom());
    }

    /// <summary>
    /// Polls cameraZooming once per frame; if the camera is not zooming when the coroutine starts,
    /// the next pass begins immediately.
    /// </summary>
    IEnumerator waitForZoom()
    {
        while(GameManager.singleton.cameraZooming)
        {
            yield return null;
        }

        switchToNextPass();
    }

    /// <summary>
    /// Runs a step chosen by the active scene name; scenes not listed do nothing here, and the pass
    /// is left to its countdown in Update. Most branches check a battle result: meeting the
    /// condition returns and lets the sequence continue, failing it calls defeat.
    /// </summary>
    private void special()
    {
        string sceneName = SceneManager.GetActiveScene().name; //sceneName is the name of the current scene.

        // examen_00 only shows the help text.
        if(sceneName == "examen_00")
        {
            GameManager.singleton.showHelpText();
        }
        else if(sceneName == "examen_02")
        {
            // examen_02 is decided here both ways: any object tagged "blast" means victory, none
            // means defeat.
            if (GameObject.FindGameObjectsWithTag("blast").Length >= 1)
            {
                victory();
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_03")
        {
            // In examen_03 the highlight is placed by hand: on pass 3 at a point 15 units ahead of
            // the player's first unit, on pass 5 at a point 2 units to its right, each with its
            // own helper text and the same left-or-right rule for the box as showSurbrillance.
            if(dialoguePassIndex == 3)
            {
                Vector2 targetScreenPos = Camera.main.WorldToScreenPoint(GameManager.singleton.players[0].units[0].transform.position + GameManager.singleton.players[0].units[0].transform.forward.normalized * 15f);
                Vector2 surbriHalfSize = new Vector2(transform.Find("Surbrillance").gameObject.GetComponent<Image>().rectTransform.rect.size.x * 0.5f, transform.Find("Surbrillance").gameObject.GetComponent<Image>().rectTransform.rect.size.y * 0.5f);

                transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - surbriHalfSize;
                transform.Find("Surbrillance").gameObject.SetActive(true);

                float offset = (targetScreenPos- surbriHalfSize).x < Screen.width/2f ? transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().rect.size.x : transform.Find("surbriText").gameObject.GetComponent<RectTransform>().rect.size.x * (-1);

                transform.Find("surbriText").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos- surbriHalfSize + new Vector2(offset, 0f);
                transform.Find("surbriText").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("helper/moveBlast");
                transform.Find("surbriText").gameObject.SetActive(true);
                transform.Find("surbriText").gameObject.GetComponent<textCapsule>().display(Vector2.zero, new Vector2(0.3f, 0.22f));
            }
            else if (dialoguePassIndex == 5)
            {
                Vector2 targetScreenPos = Camera.main.WorldToScreenPoint(GameManager.singleton.players[0].units[0].transform.position + GameManager.singleton.players[0].units[0].transform.right.normalized * 2f);
                Vector2 surbriHalfSize = new Vector2(transform.Find("Surbrillance").gameObject.GetComponent<Image>().rectTransform.rect.size.x * 0.5f, transform.Find("Surbrillance").gameObject.GetComponent<Image>().rectTransform.rect.size.y * 0.5f);

                transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - surbriHalfSize;
                transform.Find("Surbrillance").gameObject.SetActive(true);

                float offset = (targetScreenPos - surbriHalfSize).x < Screen.width / 2f ? transform.Find("Surbrillance").gameObject.GetComponent<RectTransform>().rect.size.x : transform.Find("surbriText").gameObject.GetComponent<RectTransform>().rect.size.x * (-1);

                transform.Find("surbriText").gameObject.GetComponent<RectTransform>().anchoredPosition = targetScreenPos - surbriHalfSize + new Vector2(offset, 0f);
                transform.Find("surbriText").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("helper/blastShield");
                transform.Find("surbriText").gameObject.SetActive(true);
                transform.Find("surbriText").gameObject.GetComponent<textCapsule>().display(Vector2.zero, new Vector2(0.3f, 0.22f));

            }

        }
        else if(sceneName == "examen_04")
        {
            // The enemy's first unit must be at 3 HP or less: 3 continues, 4 calls defeat.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().currentHP <= 3)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_05")
        {
            // Exactly two critical damages on the enemy's first unit continue; one or three call
            // defeat.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().criticalDamages.Count == 2)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_06")
        {
            // At least one object tagged "blast" must remain.
            if (GameObject.FindGameObjectWithTag("blast") != null)
            {
                return;
            }
            else
            {
                defeat();
            }
        }else if (sceneName == "examen_07")
        {
            // At 6 HP or less the enemy's first unit lets the sequence continue; 7 calls defeat.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().currentHP <= 6)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_09")
        {
            // Strictly below 6 here: 5 continues, 6 calls defeat.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().currentHP <6)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_10")
        {
            // GameManager.boardings must hold at least one entry to continue.
            if (GameManager.singleton.boardings.Count == 0)
            {
                defeat();
            }
            else
            {
                return;
            }
        }
        else if (sceneName == "examen_11")
        {
            // Any critical damage on the enemy's first unit continues.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().criticalDamages.Count > 0)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_12")
        {
            // Here the player's own first unit is checked: up to 2 critical damages continue, 3 or
            // more call defeat.
            if (GameManager.singleton.players[0].units[0].GetComponent<ShipProfile>().criticalDamages.Count < 3)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_13")
        {
            // Continues only when the player has no units left.
            if (GameManager.singleton.players[0].units.Count == 0)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
        else if (sceneName == "examen_14")
        {
            // Both must hold: the enemy's first unit below 6 HP and exactly one ordnance wave for
            // the player.
            if (GameManager.singleton.players[1].units[0].GetComponent<ShipProfile>().currentHP < 6 && GameManager.singleton.players[0].ordnanceWaves.Count == 1)
            {
                return;
            }
            else
            {
                defeat();
            }
        }
    }

    /// <summary>
    /// Closes the sequence the way switchToNextPass does after its last pass, then passes the first
    /// player to endBattle; reached from a victory pass or from examen_02 in special().
    /// </summary>
    private void victory()
    {
        dialogueScreenIndex = 0;
        dialoguePassIndex = 0;
        dialoguePass = null;
        dialogue = null;
        if (GameManager.singleton != null)
        {
            GameManager.singleton.CanAct = true;
            if (GameManager.singleton.AI_Behaviour)
            {
                GameManager.singleton.AI_Behaviour.IAIPaused = false;
            }
            if (redisplayValidation)
            {
                GameManager.singleton.shipUI.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(true);
                redisplayValidation = false;
            }
        }
        else if (MapManager.singleton != null)
        {
            MapManager.singleton.CanAct = true;
        }
        dialogueDisplaying = false;
        this.gameObject.SetActive(false);

        // Reached through GameManager.singleton without a check, so this path requires a battle
        // GameManager; the object is already inactive, which also stops its coroutines.
        GameManager.singleton.endBattle(GameManager.singleton.players[0]);
        
    }

    /// <summary>
    /// Mirror of victory that passes the second player to endBattle; reached from special() when a
    /// scene's condition fails.
    /// </summary>
    private void defeat()
    {
        dialogueScreenIndex = 0;
        dialoguePassIndex = 0;
        dialoguePass = null;
        dialogue = null;
        if (GameManager.singleton != null)
        {
            GameManager.singleton.CanAct = true;
            if (GameManager.singleton.AI_Behaviour)
            {
                GameManager.singleton.AI_Behaviour.IAIPaused = false;
            }
            if (redisplayValidation)
            {
                GameManager.singleton.shipUI.gameObject.transform.Find("Image").Find("Sub_validate").gameObject.SetActive(true);
                redisplayValidation = false;
            }
        }
        else if (MapManager.singleton != null)
        {
            MapManager.singleton.CanAct = true;
        }
        dialogueDisplaying = false;
        this.gameObject.SetActive(false);

        GameManager.singleton.endBattle(GameManager.singleton.players[1]);

    }

}
