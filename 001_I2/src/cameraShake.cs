using UnityEngine;
using System.Collections;

public class cameraShake : MonoBehaviour
{
	public bool shakePosition;	// If you want to shake the transforms position (default)
	public float shakeIntensity;	// The intensity of the camera pos shake
	public float duration;	// How long the screen will shake

	private Vector3 OriginalPos;
	private bool isShakeRunning;	// A bool to check if the shake coroutine is running or not

	
	public void DoTimedShake(float intensity, float duration)
	{
		// Input is scaled down tenfold, so intensity 10 moves the camera at most one unit.
		shakeIntensity = intensity/10;
		this.duration = duration;
		StartCoroutine ("ProcessTimedShake");	// Call coroutine to do the timed shake
	}
	
	IEnumerator ProcessTimedShake()
	{
		// A call made while a shake runs is dropped, so OriginalPos is never overwritten with an
		// already shaken position.
		if(!isShakeRunning)	// Check if the shake is currently occuring to stop trying to run multiple shakes. This is needed this time because of the chance of shaking infinitely
		{
			OriginalPos = transform.position;	// Save the camera's current position so we have something to return to after the shake is cancelled
			isShakeRunning = true;
			float currentShakeIntensity = shakeIntensity;
			float decayRate = shakeIntensity/duration;
			
			while(currentShakeIntensity > 0)
			{
				if(shakePosition)
				{
					Vector2 rand = Random.insideUnitCircle;
					// Only x and y move; z is kept so the camera depth stays the same.
					transform.position = new Vector3(OriginalPos.x + rand.x * currentShakeIntensity, OriginalPos.y + rand.y * currentShakeIntensity, OriginalPos.z);
				}
				// Intensity falls linearly to zero over duration seconds; intensity 5 gives 0.5
				// units at the start.
				currentShakeIntensity -= decayRate * Time.deltaTime;	// Countdown based on how long we last want the shake to go on for
				yield return null;
			}
			isShakeRunning = false;
			transform.position = OriginalPos;	// Reset the transform back to its original position
		}
	}
}
