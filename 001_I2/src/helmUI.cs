/*
 * Turns the current ship by dragging a wheel-like UI element. The pointer handlers start and end a
 * drag, and Update turns finger or mouse motion into a signed rotationSpeed. Update then spins
 * this RectTransform by that speed and passes its size to GameManager's rotateShipRight or
 * rotateShipLeft. The angle is measured from straight up to the line running from the screen's
 * right edge, at this object's height, to the pointer. On release a weak or short flick is zeroed;
 * otherwise slowing lets the speed decay frame by frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class helmUI : MonoBehaviour , IPointerUpHandler , IPointerDownHandler , IPointerExitHandler {
	/// <summary>
	/// Set only by OnPointerDown and cleared by OnPointerUp or OnPointerExit; while it is true,
	/// Update follows the pointer.
	/// </summary>
	private bool pointerDown = false;

	public float rotationSpeed;

	public bool posSynced;

	private bool slowing = false;
	bool canTurn = true;

	/// <summary>
	/// Bound for rotationSpeed in both directions whenever it is computed from pointer motion.
	/// </summary>
	private float maxSpeed = 4000f;

	/// <summary>
	/// On release, a speed whose magnitude is below speedLimit, or a turn of less than angleLimit
	/// degrees from startAngle, is thrown away.
	/// </summary>
	public float speedLimit = 300f;
	public float angleLimit = 5f;

	/// <summary>
	/// startAngle is set again whenever the pointer pauses, so angleLimit is checked against the
	/// last resting point rather than the press.
	/// </summary>
	float startAngle;
	float endAngle;

	/// <summary>
	/// Pointer angle from the previous frame or from the press; each speed is derived from the
	/// change since this value.
	/// </summary>
	float previousAngle;


	/// <summary>
	/// Assigned in Awake, so the instance that woke last is the one exposed.
	/// </summary>
	public static helmUI singleton;

	void Awake(){
		singleton = this;
		if(GameManager.singleton.turnPhase != 666) {
			transform.parent.Find("Button").gameObject.SetActive(true);
		}else{
			transform.parent.Find("Button").gameObject.SetActive(false);
		}
		rotationSpeed = 0f;
		canTurn = false;
        
    }

	/// <summary>
	/// Repeats the Awake check so that Button follows turnPhase each time this object is
	/// re-enabled.
	/// </summary>
	void OnEnable(){
		if(GameManager.singleton.turnPhase != 666) {
			transform.parent.Find("Button").gameObject.SetActive(true);
		}else{
			transform.parent.Find("Button").gameObject.SetActive(false);
		}
	}
	
	public void Update () {
		// The ship comes from currentUnit, or from deployingShip when turnPhase is 666.
		GameObject symbolisedShip = GameManager.singleton.turnPhase != 666 ? GameManager.singleton.currentUnit : GameManager.singleton.deployingShip;
		// With no ship, or with acting not allowed outside turnPhase 666, the speed is dropped and
		// nothing turns this frame.
		if(symbolisedShip == null || (GameManager.singleton.CanAct == false && GameManager.singleton.turnPhase != 666)) {
			rotationSpeed = 0;
			return;
		}
		// After release the speed loses 0.625 of itself per second (500/800), e.g. 800 in a 0.02 s
		// frame drops by 10 to 790; because the step is proportional, the zero checks only trigger
		// on a frame longer than 1.6 s.
		if(rotationSpeed != 0 && slowing){
			if(rotationSpeed<0){
				rotationSpeed-=500*(rotationSpeed/800f)*Time.deltaTime;
				if(rotationSpeed > 0){
					rotationSpeed = 0;
					slowing = false;
				}
			}else if(rotationSpeed>0){
				rotationSpeed-=500*(rotationSpeed/800f)*Time.deltaTime;
				if(rotationSpeed < 0){
					rotationSpeed = 0;
					slowing = false;
				}
			}
		}
		if(!canTurn && GameManager.singleton.turnPhase != 666 && !GameManager.singleton.CanAct){
			return;
		}

		if(pointerDown){

			if(Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary
				   || Input.touches[0].phase == TouchPhase.Ended)) {
					// Vector2.Angle is unsigned, from 0 to 180 degrees, measured from up to the
					// line from the right screen edge to the touch.
					float angle = Vector2.Angle(Vector2.up, (Input.touches[0].position - new Vector2(Screen.width, gameObject.transform.position.y)));

					// A stationary touch marks a new starting point for the flick.
					if(Input.touches[0].phase == TouchPhase.Stationary){
						startAngle = angle;
					}
					// The angle change per second is scaled by -7, so gaining 1 degree in a 0.02 s
					// frame gives -350 before clamping to ±4000.
					rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
					rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);	
					previousAngle = angle;

			}else if(Input.GetMouseButton(0)) {
				float angle = Vector2.Angle(Vector2.up, (Input.mousePosition - new Vector3(Screen.width, gameObject.transform.position.y, 0f)));
				// With a mouse, an unchanged angle plays the role of a stationary touch.
				if(angle == previousAngle){
					startAngle = angle;
				}
				rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
				rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);
				
				previousAngle = angle;
			}

		}

		if(rotationSpeed == 0f) {
			return;
		}
	
		// The wheel turns against the sign of rotationSpeed, at 0.15 degrees per second for each
		// unit of speed.
		GetComponent<RectTransform>().Rotate(0f, 0f, rotationSpeed * Time.deltaTime * -0.15f);	
		
		// Each direction receives a positive amount equal to 2% of the magnitude, e.g. 350 gives
		// 7.
		if(rotationSpeed > 0f) {
			GameManager.singleton.rotateShipRight(rotationSpeed * 0.02f);
		}else if(rotationSpeed < 0f) {
			GameManager.singleton.rotateShipLeft(rotationSpeed * -0.02f);
		}
		
	}
	
	public void OnPointerDown(PointerEventData data) {
		pointerDown = true;
		GameManager.singleton.manoeuvering = true;
		// Cancels any leftover spin so the drag starts from rest; manoeuvering stays true until
		// release or exit.
		rotationSpeed = 0f;
		if(Input.touchCount > 0) {
			previousAngle = Vector2.Angle(Vector2.up, (Input.touches[0].position - new Vector2(Screen.width, gameObject.transform.position.y)));
			startAngle = previousAngle;
		}else if(Input.GetMouseButton(0)) {
			previousAngle = Vector2.Angle(Vector2.up, (Input.mousePosition - new Vector3(Screen.width, gameObject.transform.position.y, 0f)));
			startAngle = previousAngle;
		}
		// Turn lines are shown only outside turnPhase 666.
		if(GameManager.singleton.turnPhase != 666){
			GameManager.singleton.showTurnLines();
		}

	}
	
	public void OnPointerUp(PointerEventData data) {
		// Guard so that a release following OnPointerExit, or one without a press, changes
		// nothing.
		if(pointerDown) {
			pointerDown = false;
			GameManager.singleton.manoeuvering = false;
			if(Input.touchCount > 0) {
				float angle = Vector2.Angle(Vector2.up, (Input.touches[0].position - new Vector2(Screen.width, gameObject.transform.position.y)));
				endAngle = angle;
				// The release speed uses only the last frame's change, so a finger held still
				// before lifting gives about zero and is discarded.
				rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
				rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);

				// With speedLimit 300 and angleLimit 5, a release at 250 is zeroed, and so is 500
				// after a 3 degree turn; 500 after 20 degrees keeps spinning.
				if((rotationSpeed < speedLimit && rotationSpeed > -speedLimit) || (startAngle - endAngle < angleLimit && startAngle - endAngle > -angleLimit)){
					rotationSpeed = 0f;
				}

				previousAngle = angle;
				// Hands the remaining speed to the decay in Update.
				slowing = true;
			}else if(Input.GetMouseButtonUp(0)) {
				float angle = Vector2.Angle(Vector2.up, (Input.mousePosition - new Vector3(Screen.width, gameObject.transform.position.y, 0f)));
				endAngle = angle;
				rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
				rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);
				if((rotationSpeed < speedLimit && rotationSpeed > -speedLimit) || (startAngle - endAngle < angleLimit && startAngle - endAngle > -angleLimit)){
					rotationSpeed = 0f;
				}
				previousAngle = angle;
				slowing = true;
			}
		}
	}
	

	/// <summary>
	/// Leaving the element with the pointer down ends the drag just like a release, so the wheel
	/// can be flicked off its edge.
	/// </summary>
	public void OnPointerExit(PointerEventData data) {
		if(pointerDown) {
			pointerDown = false;
			GameManager.singleton.manoeuvering = false;
			if(Input.touchCount > 0) {
				float angle = Vector2.Angle(Vector2.up, (Input.touches[0].position - new Vector2(Screen.width, gameObject.transform.position.y)));
				endAngle = angle;
				rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
				rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);

				if((rotationSpeed < speedLimit && rotationSpeed > -speedLimit) || (startAngle - endAngle < angleLimit && startAngle - endAngle > -angleLimit)){
					rotationSpeed = 0f;
				}

				previousAngle = angle;
				slowing = true;
			}else if(Input.GetMouseButton(0)) {
				float angle = Vector2.Angle(Vector2.up, (Input.mousePosition - new Vector3(Screen.width, gameObject.transform.position.y, 0f)));
				endAngle = angle;
				rotationSpeed = ((angle - previousAngle) * -7f / Time.deltaTime);
				rotationSpeed = Mathf.Clamp(rotationSpeed, -maxSpeed, maxSpeed);
				if((rotationSpeed < speedLimit && rotationSpeed > -speedLimit) || (startAngle - endAngle < angleLimit && startAngle - endAngle > -angleLimit)){
					rotationSpeed = 0f;
				}
				previousAngle = angle;
				slowing = true;
			}
		}
	}
}
