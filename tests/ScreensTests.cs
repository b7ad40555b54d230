/*
 * Checks that the credits panel shows only the logo of the campaign in nextLevelName.campaign,
 * that a touch on the victory screen's Exit element opens the menu, and that the AI test launcher
 * goes through the loading scene to the chosen level and back to the menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The credits and victory screens; the AI test launcher.</summary>
public class ScreensTests : GameTest
{
    [Fact]
    public void TheCreditsShowTheCampaignsLogoAndTheVictoryScreenExitsToTheMenu()
    {
        // Campaign 3 must leave only Necron shown; the finally puts the static field back to 1 for
        // later tests.
        nextLevelName.campaign = 3;
        try
        {
            var panel = new GameObject("credits");
            foreach (string logo in new[] { "Logo", "Flesh", "Necron" })
                new GameObject(logo).transform.SetParent(panel.transform, false);
            panel.transform.Find("Flesh").gameObject.SetActive(false);
            panel.transform.Find("Necron").gameObject.SetActive(false);
            panel.AddComponent<credits>();
            Frames(1);
            Assert.Equal(new[] { false, false, true }, new[] { "Logo", "Flesh", "Necron" }.Select(n => panel.transform.Find(n).gameObject.activeSelf));
        }
        finally
        {
            nextLevelName.campaign = 1;
        }

        new GameObject("Main Camera", typeof(Camera), typeof(GUILayer)).tag = "MainCamera";
        var exit = new GameObject("Exit", typeof(GUIElement));
        exit.transform.position = new Vector3(0.5f, 0.2f, 0f);
        exit.transform.localScale = new Vector3(0.2f, 0.1f, 1f);
        new GameObject("victory", typeof(victoryScreen));
        Frames(1);
        // Touch and mouse are set to the same point, so whichever input the victory screen reads
        // lands on Exit.
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(960f, 216f) });
        Input.SetMousePosition(new Vector3(960f, 216f, 0f));
        Frames(1);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheAiTestLauncherOpensTheChosenLevelThroughTheLoadingScreenAndBackOpensTheMenu()
    {
        var dropdown = new GameObject("Dropdown", typeof(Dropdown)).GetComponent<Dropdown>();
        var caption = new GameObject("Label", typeof(Text));
        caption.transform.SetParent(dropdown.transform, false);
        dropdown.captionText = caption.GetComponent<Text>();
        dropdown.options.Add(new Dropdown.OptionData("AI_Imperium"));
        dropdown.options.Add(new Dropdown.OptionData("AI_Necron"));
        // Option 1 makes AI_Necron the launcher's choice.
        dropdown.value = 1;

        new GameObject("launcher").AddComponent<AI_Test_Launch>().LaunchScene();
        Frames(1);
        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        // The loading scene's objects are built by hand after the switch, so LoadingScript runs
        // and opens the level within 60 frames.
        LoadingScreen.Open();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "AI_Necron", 60));

        new GameObject("back").AddComponent<AI_Test_Launch>().Back();
        Frames(1);
        LoadingScreen.Open();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "menu", 60));
    }
}
