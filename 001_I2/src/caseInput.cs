/*
 * A click on this map cell moves the current fleet to caseVector, but only while a unit is
 * selected, acting is allowed and the cell is listed as reachable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class caseInput : MonoBehaviour,IPointerDownHandler {

	public Vector2 caseVector;

	public void OnPointerDown(PointerEventData data){
		if(MapManager.singleton.currentUnit != null){
			if(MapManager.singleton.CanAct){
				if (MapManager.singleton.availableCases.Contains(this.gameObject))
				{
					MapManager.singleton.moveFleet (caseVector);
				}
			}
		}
	}
}
