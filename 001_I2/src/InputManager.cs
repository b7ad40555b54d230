/*
 * Treats the first touch and the left mouse button as one pointer, giving per-frame queries for
 * press start, hold, release and drag. Only touch index 0 is read, and either the touch or the
 * mouse alone makes a query return true.
 */
using UnityEngine;

public static class InputManager
{
	
	/// <summary>
	/// Captured when the class is first used. After that, move() overwrites it on each call to
	/// detect mouse motion between calls.
	/// </summary>
	static Vector3 previousMousePos = Input.mousePosition;
    public static bool startClick()
    {
        if((Input.touchCount>0 && Input.touches[0].phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
        {
            return true;
        }
        else
        {
            
            return false;
        }
    }

    public static bool maintainClick()
    {
        if ((Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)) || Input.GetMouseButton(0))
        {
            return true;
        }
        else
        {
          
            return false;
        }
    }

    public static bool endClick()
    {
        if ((Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)) || Input.GetMouseButtonUp(0))
        {

            return true;
        }
        else
        {

            return false;
        }
    }

    public static bool move()
    {
		bool mouseMoved=false;
		if(Input.mousePosition!=previousMousePos)
			mouseMoved=true;
		// This is updated before the touch check, so a second move() call in the same frame sees
		// no mouse motion.
		previousMousePos=Input.mousePosition;
        // A touch counts as a drag only in the Moved phase, with an x or y delta above 2.
        if ((Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved && (Input.touches[0].deltaPosition.x > 2 || Input.touches[0].deltaPosition.y > 2)) || (Input.GetMouseButton(0) && mouseMoved))
        {
			
            return true;
        }
        else
        {
          
            return false;
        }
    }
}
