using UnityEngine;
using UnityEngine.SceneManagement;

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
        // A battle left for the menu is no longer the loaded one: a new battle starts fresh unless resumed.
        nextLevelName.battleLoaded = false;
    }

    /// <summary>
    /// Resumes the battle saved for the mode on GameMode and the campaign being played: its level
    /// opens through the loading screen and GameManager rebuilds it from the save. Does nothing
    /// when no battle is saved.
    /// </summary>
    public void resumeBattle()
    {
        if (BattleSave.BattleData == null)
            new GameObject("BattleData").AddComponent<BattleSave>();
        if (BattleSave.BattleData.Load(GameObject.Find("GameMode").GetComponent<gameMode>().gameModeVar, nextLevelName.campaign))
        {
            nextLevelName.battleLoaded = true;
            nextLevelName.levelName = BattleSave.BattleData.savedBattleData.sceneName;
            SceneManager.LoadScene("loading");
        }
    }

    /// <summary>
    /// Resumes the challenge run saved after its last battle: the run is read back and its current
    /// battle opens through the loading screen, where the game takes the fleet from the challenge's
    /// fleet file. Does nothing when no run is saved.
    /// </summary>
    public void resumeChallenge()
    {
        if (Challenge.singleton.Load())
        {
            nextLevelName.levelName = Challenge.singleton.CurrentChallenge;
            SceneManager.LoadScene("loading");
        }
    }
}
