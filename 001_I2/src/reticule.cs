/*
 * Draws a screen-space target marker that, unless forUI is set, follows owningShip's projected
 * screen position and destroys itself once that ship is gone. It spins steadily, and after a
 * random start delay it loops a five-step animation on the two images under child 1: spread apart
 * along a curve, hold, close back to the centre, turn child 1 half a circle, pause, repeat.
 */
using UnityEngine;
using UnityEngine.UI;

public class reticule : MonoBehaviour {
    public GameObject owningShip;

    /// <summary>
    /// Animation step from 0 to 4; each step advances timer and moves to the next step once timer
    /// passes 1, with step 4 going back to 0.
    /// </summary>
    int state = 0;
    float timer = 0;
    /// <summary>
    /// Random delay of 0 to 1 second before the loop first starts, so that markers created together
    /// do not move in step.
    /// </summary>
    float preTimer = 0;
    public AnimationCurve cucurve;

    float currentAngle;
    float targetAngle;

    public bool forUI;

    float deltaX;
    float deltaY;
        
	void Start () {
        deltaX = gameObject.GetComponent<RectTransform>().rect.size.x;
        deltaY = gameObject.GetComponent<RectTransform>().rect.size.y;
        preTimer = Random.Range(0f, 1f);
	}

	void LateUpdate () {
        if(!forUI)
        {
            // The marker belongs to its ship, so it removes itself once the ship is destroyed.
            if(owningShip==null)
            {
                Destroy(this.gameObject);
                return;
            }
            Vector3 showPosition;
            // For objects tagged ship the position comes from the child named modele3D rather than
            // the root transform.
            if(owningShip.CompareTag("ship"))
            {
				showPosition =  GameManager.singleton.mainCam.WorldToScreenPoint(owningShip.transform.Find("modele3D").position);
			}else{
				showPosition =  GameManager.singleton.mainCam.WorldToScreenPoint(owningShip.transform.position);
			}
			// Subtracts half the rect size; for example, a screen point at x 400 with a width of
			// 50 gives 375.
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(showPosition.x - (deltaX/2), showPosition.y - (deltaY/2));
        }

        // The spin runs before the delay check, so the marker turns at 20 degrees per second even
        // while it waits.
        gameObject.GetComponent<RectTransform>().localEulerAngles += new Vector3(0, 0, 20 * Time.deltaTime);        

        if(preTimer>0)
        {
            preTimer -= Time.deltaTime;
            return;
        }

        if (state==0)
        {
            timer += Time.deltaTime * 3;
            // With deltaY 100 and a curve value of 1, image 0 sits at y -16 and image 1 at y +16.
            float finalOffset = cucurve.Evaluate(timer) * (deltaY * -0.16f);
            transform.GetChild (1).GetChild (0).gameObject.GetComponent<Image> ().rectTransform.anchoredPosition = new Vector2 (0, finalOffset);
            transform.GetChild (1).GetChild (1).gameObject.GetComponent<Image> ().rectTransform.anchoredPosition = new Vector2 (0, finalOffset*-1);

            // Resetting to 0 drops any overshoot past 1, so each step lasts at least its nominal
            // time.
            if (timer>1)
            {
                timer = 0;
                state = 1;
            }
        }else if (state==1)
        {
            timer += Time.deltaTime;
            if (timer>1)
            {
                timer = 0;
                state = 2;
            }
        }else if (state==2)
        {
            timer += Time.deltaTime * 2;            
            transform.GetChild (1).GetChild (0).gameObject.GetComponent<Image> ().rectTransform.anchoredPosition = Vector2.Lerp (new Vector2 (0, deltaY * -0.16f), new Vector2 (0, 0), timer);
            transform.GetChild (1).GetChild (1).gameObject.GetComponent<Image> ().rectTransform.anchoredPosition = Vector2.Lerp (new Vector2 (0, deltaY * 0.16f), new Vector2 (0, 0), timer);

            if (timer > 1)
            {
                timer = 0;
                state = 3;

                // Reads the current angle so that each pass turns a further 180 degrees from
                // wherever the last one ended.
                currentAngle = transform.GetChild(1).gameObject.GetComponent<RectTransform>().localEulerAngles.z;
                targetAngle = currentAngle - 180;
            }
        }else if (state==3)
        {
            timer += Time.deltaTime;

            // Mathf.Lerp clamps timer to 1, so the last frame lands exactly on targetAngle.
            transform.GetChild (1).gameObject.GetComponent<RectTransform> ().localEulerAngles = new Vector3 (0, 0, Mathf.Lerp (currentAngle, targetAngle, timer));

            if (timer > 1)
            {
                timer = 0;
                state = 4;
            }
        }else if (state==4)
        {
            timer += Time.deltaTime * 3;
            if (timer>1)
            {
                timer = 0;
                state = 0;
            }
        }
    }    
}
