/*
 * Requires a Button on the same object and holds three configurable colors plus three saved
 * colors; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LockButton : MonoBehaviour {

    public Color32 colorPicked;
    public Color32 colorOrnaments1;
    public Color32 colorOrnaments2;

    private Color32 savedColor;
    private Color32 savedOrnamentsColor1;
    private Color32 savedOrnamentsColor2;

    private void Start ()
    {
    }
	
	void Update ()
    {
    }
}
