using UnityEngine;

/// <summary>
/// Main menu. Holds the button sprites and the panels the menu entries use.
/// </summary>
public class fakeMenu : MonoBehaviour
{
    public static fakeMenu singleton;

    // Sprites of a selected and an unselected menu button.
    public Sprite BaseBOn;
    public Sprite BaseBOff;

    // The training list: an entry at its center shows its description in DescPanel's first child.
    public GameObject TutoPanel;
    public GameObject DescPanel;

    void Awake()
    {
        singleton = this;
    }
}
