using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AI_Test_Launch : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void LaunchScene (){
		
		// Reads the first Text under the object named "Dropdown", so the selected option's caption
		// must match a scene name exactly.
		string level = GameObject.Find ("Dropdown").GetComponentInChildren<Text> ().text;
		
		nextLevelName.levelName = level;
		
		// The loading scene opens whichever scene nextLevelName.levelName holds, so that value
		// must be set before this call.
		SceneManager.LoadScene ("loading");
		
	}
	
	public void Back(){
		nextLevelName.levelName = "menu";
		SceneManager.LoadScene ("loading");
		
	}
		
}
