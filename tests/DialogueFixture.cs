using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts of the battle level's dialogue box that BattleScene leaves out (the overlays of each pass type, the
/// skull, the portrait), the victory banner, and the scene's scripted dialogues: a Dialogue object with its passes, as the level
/// holds them.
/// </summary>
public static class DialogueFixture
{
    public static DialogueDisplay Box { get { return GameManager.singleton.dialogueUI; } }

    public static void Build()
    {
        Transform box = Box.transform;
        Child(box, "Black");
        Child(box, "Surbrillance", typeof(Image));
        Child(box, "Pointer", typeof(Image));
        Child(box, "Panel/skull");
        Child(box, "portraitLeft/Image", typeof(Image));
        Child(box, "portraitLeft/Text", typeof(Text));
        Child(box, "surbriText", typeof(textCapsule));
        // the banner a won battle shows
        GameObject victory = Child(GameManager.singleton.uiManager.transform, "victory");
        Child(victory.transform, "banner/Text", typeof(Text));
        victory.SetActive(false);
    }

    static GameObject Child(Transform root, string path, params Type[] components)
    {
        Transform t = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(t, false);
            }
            t = next;
        }
        foreach (Type c in components) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    /// <summary>A scripted dialogue of the level: an object named name holding these passes.</summary>
    public static Dialogue Dialogue(string name, params Dialogue.dialoguePass[] passes)
    {
        Dialogue dial = new GameObject(name).AddComponent<Dialogue>();
        dial.dialogueID = name;
        dial.dialoguePasses.AddRange(passes);
        return dial;
    }

    public static Dialogue.dialoguePass Lines(Dialogue.ICharacters who, params string[] keys)
    {
        var pass = new Dialogue.dialoguePass { passType = global::Dialogue.IDialoguePassType.dialogue, character = who };
        pass.phrasesIndex.AddRange(keys);
        return pass;
    }

    public static Dialogue.dialoguePass Pass(Dialogue.IDialoguePassType type, GameObject target = null, float timer = 0, string helperKey = "")
    {
        return new Dialogue.dialoguePass { passType = type, target = target, timer = timer, helperKey = helperKey };
    }

    /// <summary>The text of the box's line.</summary>
    public static string Line { get { return Box.transform.Find("Panel/Text").GetComponent<TextMeshProUGUI>().text; } }

    public static bool Shown(string part) { return Box.transform.Find(part).gameObject.activeSelf; }

    /// <summary>A tap on the screen: down for a frame, then up.</summary>
    public static void Click()
    {
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }
}
