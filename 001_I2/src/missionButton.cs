/*
 * Passes a press on this button to the mission panel, which selects it.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class missionButton : MonoBehaviour,IPointerDownHandler{

	public Mission linkedMission;

	public void OnPointerDown(PointerEventData data){
		MapManager.singleton.missionDoneUI.selectMission (this.gameObject);
	}
}
