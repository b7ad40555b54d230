/*
 * One entry in a scrolling tutorial list: while its position is within a twentieth of the screen
 * height of the tutorial panel's centre line, it writes its localized description into the
 * description panel. LaunchScene hands its scene name to the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class tutorialInfos : MonoBehaviour {

    public bool MultiMissions = false;
    public string SceneName;
    public GameObject Panel;
    public int MiniToAutoLaunch = 6;
    public string DescriptionKey;
    public int Number;
    float middleY;
    float ratio;

    void Start()
    {
        middleY = fakeMenu.singleton.TutoPanel.GetComponent<RectTransform>().position.y;
        // For example a 1080-pixel screen gives a band of 54 pixels on each side.
        ratio = Screen.height / 20f;
    }

    public void Update()
    {
        if (this.transform.position.y <= middleY + ratio)
        {
            if (this.transform.position.y >= middleY - ratio)
            {
                fakeMenu.singleton.DescPanel.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.Get("examenScene/" + DescriptionKey);
            }
        }
    }

    // Opens this entry's exam through the loading screen.
    public void LaunchScene()
    {
        nextLevelName.levelName = SceneName;
        SceneManager.LoadScene("loading");
    }
}
