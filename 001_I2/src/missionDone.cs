/*
 * Lists the completed missions from the map manager as buttons, newest first, and shows the
 * selected mission's briefing, objectives and rewards. Opening the panel rebuilds the list in a
 * coroutine that waits a frame, then sizes the layout from the first button and selects it.
 * Selecting sets the target mission, which displayMission renders as rich text and launchAssault
 * uses to start either a direct battle or army creation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;

using I2.Loc;

public class missionDone : MonoBehaviour {

	Mission target;

	public GameObject missionButtonPrefab;

	GameObject selectedButton;

	/// <summary>
	/// Main missions use orange and side missions use blue, for both the text and the selection
	/// highlight.
	/// </summary>
	Color blue = new Color(0.32f,0.92f,0.95f,1f);
	Color orange = new Color(0.99f,0.66f,0.32f,1f);

	List<GameObject> missionList = new List<GameObject> ();

	public void hideMissionDone(){
		this.gameObject.SetActive (false);
	}

	public void displayMissionDone(){
		this.gameObject.SetActive (true);
		StartCoroutine (setMissionList ());
	}

	/// <summary>
	/// Old buttons are destroyed from the last index down, and mapMissionDone is copied and
	/// reversed so the latest finished mission comes first.
	/// </summary>
	IEnumerator setMissionList(){
		for (int i = transform.Find ("missionList").Find ("Scroll View").Find ("Viewport").Find ("missionList").childCount - 1; i >= 0; i--) {
			Destroy (transform.Find ("missionList").Find ("Scroll View").Find ("Viewport").Find ("missionList").GetChild (i).gameObject);
		}
		missionList.Clear ();
		missionList.AddRange (MapManager.singleton.mapMissionDone);
		missionList.Reverse ();
		foreach (GameObject GO in missionList) {
			GameObject pref = Instantiate (missionButtonPrefab);
			pref.GetComponent<missionButton> ().linkedMission = GO.GetComponent<Mission> ();
			pref.transform.SetParent (transform.Find ("missionList").Find ("Scroll View").Find ("Viewport").Find ("missionList"));

			pref.transform.Find ("Image").gameObject.GetComponent<UnityEngine.UI.Image> ().sprite = (GO.GetComponent<Mission> ().mainMission ? MapManager.singleton.spriteMission [0] : MapManager.singleton.spriteMission [1]);
			pref.transform.Find ("Text").gameObject.GetComponent<UnityEngine.UI.Text> ().text = ScriptLocalization.Get ("missionName/" + GO.GetComponent<Mission> ().missionID);
			pref.transform.Find ("Text").gameObject.GetComponent<UnityEngine.UI.Text> ().color = (GO.GetComponent<Mission> ().mainMission ? orange : blue);
		}

		// Destroy takes effect only after the current frame, so waiting ensures the old buttons
		// are gone before GetChild(0) is read below.
		yield return new WaitForEndOfFrame ();

		// With a button height of 60, the top padding becomes 30 and the spacing 51; nothing is
		// selected when the list is empty.
		if (missionList.Count>0)
		{
			float size = transform.Find("missionList").Find("Scroll View").Find("Viewport").Find("missionList").GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta.y;
			transform.Find("missionList").Find("Scroll View").Find("Viewport").Find("missionList").gameObject.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().padding = new RectOffset(0, 0, (int)size/2, 0);
			transform.Find("missionList").Find("Scroll View").Find("Viewport").Find("missionList").gameObject.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = size * 0.85f;
			transform.Find("missionList").Find("Scroll View").Find("Viewport").Find("missionList").gameObject.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().useGUILayout = true;
			selectMission(transform.Find("missionList").Find("Scroll View").Find("Viewport").Find("missionList").GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Builds the briefing with TextMeshPro tags: blue labels for both objectives, yellow for
	/// rewards, and strike-through around rewards already obtained. Rewards are written only when
	/// reward1 is set, and the bonus line in that same block reads bonusReward.
	/// </summary>
	void displayMission(){
		Mission mission = target;
		StringBuilder sB = new StringBuilder ();
		transform.Find ("Briefing").Find ("name").gameObject.GetComponent<UnityEngine.UI.Text>().text = ScriptLocalization.Get ("missionName/" + mission.missionID);
		transform.Find("Briefing").Find("Scroll View").Find("Viewport").Find("brief").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(true);
		sB.AppendLine (ScriptLocalization.Get ("missionBriefing/" + mission.missionID));
		sB.AppendLine ();
		sB.Append ("<#00B3E7FF>+");
		sB.Append (ScriptLocalization.Get ("mapUI/Objective")); 
		sB.Append (" 1: </color>");
		sB.AppendLine (ScriptLocalization.Get ("missionObj1/" + mission.missionID));
		sB.Append ("<#00B3E7FF>+");
		sB.Append (ScriptLocalization.Get ("mapUI/Objective"));
		sB.Append (" 2: </color>");
		sB.AppendLine (ScriptLocalization.Get ("missionObj2/" + mission.missionID));
		sB.AppendLine ();
		if (mission.reward1 != null) {
			if (mission.objective1rewarded) {
				sB.Append ("<s>");
			}
			sB.Append ("<#E9DC56FF>+");
			sB.Append (ScriptLocalization.Get ("mapUI/MainReward"));
			sB.Append (":</color> ");
			// A ship card shows its cardID followed by the localized class of its first linked
			// prefab; any other reward is read as a boost card and shows its localized name.
			sB.AppendLine (mission.reward1.GetComponent<ShipCard>() != null ? mission.reward1.GetComponent<ShipCard>().cardID + " " + ScriptLocalization.Get("classes/" + mission.reward1.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory.ToString()) : ScriptLocalization.Get("cardName/" + mission.reward1.GetComponent<BoostCard>().cardID));
			if (mission.objective1rewarded) {
				sB.Append ("</s>");
			}
			if (mission.bonusRewardObtained) {
				sB.Append ("<s>");
			}
			sB.Append ("<#E9DC56FF>+");
			sB.Append (ScriptLocalization.Get ("mapUI/BonusReward"));
			sB.Append (":</color> ");
			sB.AppendLine (mission.bonusReward.GetComponent<ShipCard>() != null ? mission.bonusReward.GetComponent<ShipCard>().cardID + " " + ScriptLocalization.Get("classes/" + mission.bonusReward.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory.ToString()) : ScriptLocalization.Get("cardName/" + mission.bonusReward.GetComponent<BoostCard>().cardID));
			if (mission.bonusRewardObtained) {
				sB.Append ("</s>");
			}
		}
		transform.Find ("Briefing").Find ("Scroll View").Find ("Viewport").Find ("brief").gameObject.GetComponent<TextMeshProUGUI> ().text = sB.ToString ();
	}

	public void hideDetail(){
		this.gameObject.SetActive (false);
	}

	public void launchAssault(){
		// Does nothing when the target's object has no Mission component.
		if (target.GetComponent<Mission>() != null) {
			assaultOnMission ();
		}
	}

	void assaultOnMission(){
		// Main missions other than MP_21, and any mission whose ID starts with MB, launch a battle
		// straight away; every other mission opens army creation with its two point budgets. Both
		// paths clear both armies first, and the panel closes afterwards.
		MapManager.singleton.levelToLoad = target.GetComponent<Mission> ().missionID;
		// assault mission
		if ((target.GetComponent<Mission> ().mainMission && target.GetComponent<Mission> ().missionID != "MP_21") || target.GetComponent<Mission>().missionID.StartsWith("MB")) {
			MapManager.singleton.armyP1.clearArmy ();
			MapManager.singleton.armyP2.clearArmy ();
			MapManager.singleton.setArmyAndLaunchBattle ();
		} else {
			MapManager.singleton.armyP1.clearArmy ();
			MapManager.singleton.armyP2.clearArmy ();
			MapManager.singleton.armyCreator (target.GetComponent<Mission> ().pointsAvailable, target.GetComponent<Mission>().pointsAvailableTyty);
		}
		hideMissionDone ();
	}

	/// <summary>
	/// Restores the previous button's plain look and colour, then highlights the new one with a
	/// background in its mission colour and white text before redrawing the briefing.
	/// </summary>
	public void selectMission(GameObject button){
		// de-selection ancien bouton
		if (selectedButton != null) {
			selectedButton.transform.Find ("bg").gameObject.SetActive (false);
			selectedButton.transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text> ().color = (selectedButton.GetComponent<missionButton> ().linkedMission.mainMission ? orange : blue);
		}
		// selection
		target = button.GetComponent<missionButton> ().linkedMission;
		button.transform.Find ("bg").gameObject.SetActive (true);
		button.transform.Find ("bg").gameObject.GetComponent<UnityEngine.UI.Image> ().color = (target.mainMission ? orange : blue);
		button.transform.Find ("Text").gameObject.GetComponent<UnityEngine.UI.Text> ().color = Color.white;
		selectedButton = button;
		displayMission ();
	}
}
