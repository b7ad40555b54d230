/*
 * Turns a Slider into a spring-loaded throttle: while the pointer is held, Update moves the
 * current unit forward or backward through GameManager according to how far the value is from the
 * centre, and releasing snaps it back to 0.5. Values from 0.45 to 0.55 are a dead zone. The
 * reactor flag keeps displayReactors from being called every frame.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class throttleUI : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

    [HideInInspector]
    public Slider throttleScrollBar;

    bool pointerDown = false;
    bool reactor = false;

    public static throttleUI singleton;

    void Awake()
    {

        throttleScrollBar = gameObject.GetComponent<Slider>();
        singleton = this;
    }

    // Update is called once per frame
    public void Update() {

        if (!pointerDown || GameManager.singleton.currentUnit == null || ! GameManager.singleton.CanAct)
            return;
        if(throttleScrollBar.value > 0.55f)
        {
            if (!reactor)
            {
                GameManager.singleton.endTurning();
                reactor = true;
                GameManager.singleton.displayReactors(GameManager.singleton.currentUnit, true);
            }
            // Speed grows from 1.2 just above 0.55 to 4.8 at 1.0; for example a value of 0.8 gives
            // 8 × 0.4 = 3.2.
            GameManager.singleton.moveShipForward(8f * (throttleScrollBar.value - 0.4f));
        }
        else if(throttleScrollBar.value < 0.45f)
        {
            GameManager.singleton.endTurning();
            // Mirrors the forward case: 0.45 gives 1.2 and 0 gives 4.8.
            GameManager.singleton.moveShipBackward(8f * (0.6f-throttleScrollBar.value));
        }
        if( reactor && throttleScrollBar.value <= 0.55f)
        {
            reactor = false;
            GameManager.singleton.displayReactors(GameManager.singleton.currentUnit, false);
        }
    }


    public void OnPointerDown(PointerEventData data)
    {
        pointerDown = true;
        GameManager.singleton.manoeuvering = true;
        GameManager.singleton.mainCameraFocusPoint = GameManager.singleton.getCameraFocusPoint();
    }

    public void OnPointerUp(PointerEventData data)
    {
        pointerDown = false;
        GameManager.singleton.manoeuvering = false;
        throttleScrollBar.value = 0.5f;
        reactor = false;
        GameManager.singleton.displayReactors(GameManager.singleton.currentUnit, false);
    }
}
