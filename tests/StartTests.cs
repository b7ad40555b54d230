/*
 * Checks that LoadingScript shows the localized loading text and then opens the level named in
 * nextLevelName.levelName, and that SetLanguage changes the current language only to a known one.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The loading screen opens the level named in nextLevelName.levelName; the language switch.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void LoadingScreenOpensTheNamedLevelWithTheLocalizedText()
    {
        LocalizationManager.CurrentLanguage = "English";
        nextLevelName.levelName = "menu";
        var text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        new GameObject("Wyrm");
        new GameObject("Loading", typeof(LoadingScript));

        // After nine frames the text reads LOADING. and no level is active yet; the menu must
        // follow within 60 frames, destroying the text with the loading scene.
        Frames(9);
        Assert.Equal("LOADING.", text.text);
        Assert.Equal("", SceneManager.GetActiveScene().name);

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "menu", 60));
        Assert.False(text);
    }

    [Fact]
    public void SetLanguageSwitchesTheTextsAndIgnoresAnUnknownLanguage()
    {
        LocalizationManager.CurrentLanguage = "English";
        var setter = new GameObject("French").AddComponent<SetLanguage>();
        setter._Language = "French";
        setter.ApplyLanguage();
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal("Chargement", ScriptLocalization.Get("UI/loading"));

        // An unknown language leaves French and its texts in place.
        setter._Language = "Klingon";
        setter.ApplyLanguage();
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal("Chargement", ScriptLocalization.Get("UI/loading"));
    }
}
