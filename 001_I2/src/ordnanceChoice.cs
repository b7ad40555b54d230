/*
 * Pressing this element calls GameManager.addOneOrdnance with this element's index.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ordnanceChoice : MonoBehaviour , IPointerDownHandler{
	public int index;
	

	public void OnPointerDown (PointerEventData data) {
		GameManager.singleton.addOneOrdnance(index);		
	}
}
