/*
 * Pulses a UI Image's uniform scale by running a looping one-second timer through an animation
 * curve.
 */
using UnityEngine;

public class blipAnim : MonoBehaviour
{
	public AnimationCurve curve;

	private float timer;

	private void Update()
	{
		timer += Time.deltaTime;
		// Resetting to zero keeps curve samples within 0 to 1.
		if (timer > 1f)
		{
			timer = 0f;
		}

		float num = curve.Evaluate(timer);
        gameObject.transform.GetComponent<UnityEngine.UI.Image>().rectTransform.localScale = new Vector3(num, num, num);
	}
}
