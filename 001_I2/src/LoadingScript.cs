/*
 * Runs a loading screen. Awake finds the Text and Wyrm objects by name; Start frees unused assets,
 * forces a garbage collection, waits half a second, then loads the scene named by
 * nextLevelName.levelName asynchronously, while Update spins the Wyrm and animates the label.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
    //Assets references
    private Text loadingText;
    private RectTransform wyrm;

    //Private var
    int dotIndex = 0;
    string[] loadingDots = { "", ".", "..", "..." };
    float ldtsTimer = 0;

    private void Awake()
    {
        loadingText = GameObject.Find("Text").GetComponent<Text>();
        wyrm = GameObject.Find("Wyrm").GetComponent<RectTransform>();

        loadingText.text = loadingDots[dotIndex];
    }

    private IEnumerator Start()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return new WaitForSeconds(0.5f);
        AsyncOperation async = SceneManager.LoadSceneAsync(nextLevelName.levelName);
        yield return async;
    }

    private void Update()
    {
        wyrm.Rotate(0, 0, -30 * Time.deltaTime);
        ldtsTimer += Time.deltaTime;
        if (ldtsTimer > 0.25f)
        {
            ldtsTimer = 0;
            // Loops the index 0..3 over loadingDots, advancing every 0.25 s.
            dotIndex = dotIndex == 3 ? 0 : dotIndex + 1;
            // The localized label appears from the first 0.25 s tick on; before that, Awake shows
            // only the empty dot string.
            loadingText.text = ScriptLocalization.Get("UI/loading").ToUpper() + loadingDots[dotIndex];
        }
    }
}
