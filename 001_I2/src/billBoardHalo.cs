/*
 * Each frame, after all Update calls, turns this object's forward axis toward the main camera.
 */
using UnityEngine;

public class billBoardHalo : MonoBehaviour
{
	private void LateUpdate()
	{
		if (Camera.main != null)
		{
			base.gameObject.transform.forward = Camera.main.transform.position - base.gameObject.transform.position;
		}
	}
}
