/*
 * When a touch begins, loads the menu scene if the GUILayer hit test at Input.mousePosition finds
 * an element named Exit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class victoryScreen : MonoBehaviour
{
    GUILayer UILayer;


    private void Start()
    {
        UILayer = Camera.main.GetComponent<GUILayer>();
    }


    void Update()
    {
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began )
        {
            if(UILayer.HitTest(Input.mousePosition) != null && UILayer.HitTest(Input.mousePosition).name == "Exit")
                SceneManager.LoadScene("menu");
        }
    }
}
