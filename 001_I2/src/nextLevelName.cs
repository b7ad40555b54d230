/// <summary>
/// Carries the level to open, and where the player comes from, across scene loads. The loading
/// scene opens levelName, so it is set just before SceneManager.LoadScene("loading").
/// </summary>
public static class nextLevelName
{
    public static string levelName = "menu";
    // True while a saved battle is being resumed: GameCreator then builds no deployment and
    // GameManager restores the saved one. endBattle sets it back to false.
    public static bool battleLoaded = false;
    // Campaign being played: 1 Cryptus/Vitria, 2 Flesh Tearers, 3 Necrons.
    public static int campaign = 1;
    public static bool fromExam = false;
    public static bool fromGameOver = false;
    // Opened by skipping the GameOver scene instead of its own next level.
    public static string levelAfterGameOver = "menu";
}
