/*
 * Drives how a selected ordnance wave is previewed, moved and resolved on contact during a turn.
 * SelectOrdnance is the entry point: it makes the wave the current unit and shares that over
 * Photon. Torpedo waves and mines get a straight-line bar preview (ordnanceMovementBar,
 * ShowMovementOrdnance). Other waves get a growing range circle (ordnanceCircleGrow,
 * drawOrdnanceCircle) and are moved along a list of placed nodes. validateOrdnanceMovement and its
 * AI twin then run MoveOrdnance or FollowNodes, which animate frame by frame, update movedThisTurn
 * and the camera, and hand control back through canAct, ordnanceMovementOver and selectNextShip.
 * Collision handlers stop every running coroutine and route hits to ship, torpedo or craft
 * resolution.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class GameManager : Photon.MonoBehaviour
{
    public void SelectOrdnance(GameObject ordnance)
    {
        // Waves that do not belong to the current player are ignored, so nothing below runs for
        // them.
        if (!currentPlayer.ordnanceWaves.Contains(ordnance))
            return;

        // In the "examen_00" scene the "dial_exam_torp" dialogue is shown once. Renaming the
        // object afterwards means later GameObject.Find calls return null, so it never fires
        // again.
        if (SceneManager.GetActiveScene().name == "examen_00" && GameObject.Find("dial_exam_torp") != null)
        {
            dialogueUI.displayDialogue(GameObject.Find("dial_exam_torp").GetComponent<Dialogue>());
            GameObject.Find("dial_exam_torp").name = "nothing";
        }

        currentUnit = ordnance;
        showShipSelectedText(false, ordnance);
        // Other clients are told which unit is current by its PhotonView ID, because the
        // GameObject reference itself cannot be sent.
        photonView.RPC("setCurrentUnit", PhotonTargets.Others, ordnance.GetPhotonView().viewID);

        // Preview setup only happens while the wave still has its action this turn. The
        // type-specific handling further down runs either way.
        if (!ordnance.GetComponent<OrdnanceWave>().actionTaken)
        {
            // The wave's type is read from its first ordnance, so the wave must hold at least one
            // ordnance.
            if (ordnance.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.mine)
            {
                // Collects every unit of every player other than the wave's owner, so a mine is
                // aimed at the closest enemy unit.
                List<GameObject> enemies = new List<GameObject>();

                foreach (GCPlayer player in this.players)
                {
                    if (player != ordnance.GetComponent<OrdnanceWave>().owner)
                        enemies.AddRange(player.units);
                }
                if (enemies.Count > 0)
                {
                    // Sorting by squared distance gives the same order as true distance without a
                    // square root. For example, 9 versus 16 orders the same as 3 versus 4.
                    enemies.Sort(
                        delegate (GameObject ship1, GameObject ship2)
                        {

                            Vector3 ship1Vector = ship1.transform.position - ordnance.transform.position;
                            Vector3 ship2Vector = ship2.transform.position - ordnance.transform.position;

                            float distShip1 = ship1Vector.sqrMagnitude;
                            float distShip2 = ship2Vector.sqrMagnitude;

                            return distShip1.CompareTo(distShip2);
                        }
                    );
                    // Only turns the mine toward the nearest enemy. If no other player has units,
                    // its heading is left as it is.
                    ordnance.transform.LookAt(enemies[0].transform.position, Vector3.up);
                }

                // Stored so cancelOrdnanceMovement can restore the mine to where it was when
                // selected.
                initialShipPosition = ordnance.transform.position;
                initialShipRotation = ordnance.transform.rotation;
                ShowMovementOrdnance(ordnance);
            }
            else
            {
                if (!ordnance.GetComponent<OrdnanceWave>().torpedoeWave)
                {
                    // Non-torpedo waves are planned from an empty node list. The running preview
                    // coroutines are stopped by name first, so two animations never draw at once.
                    ordnanceNodes.Clear();

                    StopCoroutine("ordnanceMovementBar");
                    StopCoroutine("ordnanceCircleGrow");

                    // The growing circle is only animated for a human player.
                    if (currentPlayer.human)
                        StartCoroutine("ordnanceCircleGrow", ordnance);
                }
                else
                {
                    // Torpedo waves store their start pose for cancelOrdnanceMovement. refRotation
                    // also takes the starting rotation.
                    initialShipPosition = ordnance.transform.position;
                    initialShipRotation = ordnance.transform.rotation;
                    refRotation = initialShipRotation;

                    StopCoroutine("ordnanceMovementBar");
                    StopCoroutine("ordnanceCircleGrow");
                    // Started by string name so the StopCoroutine calls above and in the validate
                    // methods can stop it.
                    StartCoroutine("ordnanceMovementBar", ordnance);
                }
            }
        }

        if (ordnance.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe)
        {
            // A torpedo wave that may still turn gets the helm UI and waits for input. One that
            // cannot turn starts its straight move immediately.
            if (ordnance.GetComponent<OrdnanceWave>().canTurn)
            {
                if (ordnance.GetComponent<OrdnanceWave>().owner.human)
                {
                    shipUI.displayVal(false);
                    shipUI.showHelm(true);
                }

                // Turn lines are drawn only when maxTurn is below 300.
                if (ordnance.GetComponent<OrdnanceWave>().maxTurn < 300.0f)
                    showTurnLines();
            }
            else
            {
                // Auto-movement of a non-turning torpedo wave is started here only for a human
                // current player.
                if (currentPlayer.human)
                    StartCoroutine(MoveOrdnance(ordnance.GetComponent<OrdnanceWave>().speed));
            }
        }
        else if (ordnance.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe)
        {
            if (ordnance.GetComponent<OrdnanceWave>().owner.human)
            {
                shipUI.displayVal(false);
                shipUI.showHelm(true);
            }

            if (ordnance.GetComponent<OrdnanceWave>().maxTurn < 300.0f)
                showTurnLines();
        }
        else if (ordnance.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.mine)
        {
            // Mines always start MoveOrdnance here. MoveOrdnance itself stops early and selects
            // the next ship when the current unit is not a torpedo wave.
            StartCoroutine(MoveOrdnance(ordnance.GetComponent<OrdnanceWave>().speed));
        }
        else
        {
            // For any other ordnance type only the value display is hidden; movement is planned
            // with nodes.
            if (ordnance.GetComponent<OrdnanceWave>().owner.human)
                shipUI.displayVal(false);
        }
    }

    /// <summary>
    /// Animates the range circle of a node-moved wave growing from radius 0 to its full speed over
    /// roughly one second. It then hands off to drawOrdnanceCircle for the static circle.
    /// </summary>
    private IEnumerator ordnanceCircleGrow(GameObject ordnance)
    {
        float timer = 0.0f;
        // Resets the distance used this turn, so the final circle drawn by drawOrdnanceCircle
        // starts from the full speed.
        ordnance.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;

        // The centre is captured once, so the circle stays put even if the ordnance moves during
        // the animation.
        Vector3 originPosition = ordnance.transform.position;

        //draw movement circle
        float theta_scale = 0.01f;
        circleOrdnance.enabled = true;
        // With a step of 0.01 rad, 2π / 0.01 ≈ 628.3, truncated to 628 plus 1 gives 629 points.
        // Theta then runs from 0.01 to 6.29, just past 2π, so the outline closes.
        float sizeValue = (2.0f * Mathf.PI) / theta_scale;
        int size = (int)sizeValue + 1;
        float radius = ordnance.GetComponent<OrdnanceWave>().speed;

        // Stops early if the ordnance is destroyed or loses its OrdnanceWave component. Otherwise
        // the loop runs until about one second of frame time has passed.
        while(timer < 1.0f && ordnance && ordnance.GetComponent<OrdnanceWave>())
        {
            // The radius is recomputed from speed each frame. For example, speed 20 at timer 0.5
            // gives radius 10.
            radius = Mathf.Lerp(0.0f, ordnance.GetComponent<OrdnanceWave>().speed, timer);

            circleOrdnance.points.Clear();
            float theta = 0f;

            for (int i = 0; i < size; i++)
            {
                theta += theta_scale;

                float x = radius * Mathf.Cos(theta);
                float y = radius * Mathf.Sin(theta);
                x += originPosition.x;
                // The circle lies in the XZ plane at height 0, so the 2D y value goes into world
                // z.
                y += originPosition.z;

                circleOrdnance.points.Add(new Vector3(x, 0.0f, y));
            }

            timer += Time.deltaTime;

            yield return null;
        }
        // drawOrdnanceCircle returns at once for a destroyed ordnance. Otherwise it redraws the
        // circle at the full remaining radius.
        drawOrdnanceCircle(ordnance, true);
    }

    /// <summary>
    /// Recomputes movedThisTurn as the length of the planned path through ordnanceNodes and links
    /// each node's line segment to the point before it. When circle is true it draws the reachable
    /// range around the path's end; when false it only hides the circle.
    /// </summary>
    private void drawOrdnanceCircle(GameObject ordnance, bool circle)
    {
        if (ordnance == null)
            return;

        ordnance.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;

        // The first segment starts at the ordnance and each later one at the previous node. For
        // example, with the ordnance at (0,0,0) and nodes at (3,0,4) and (3,0,10), movedThisTurn
        // becomes 5 + 6 = 11.
        for (int i = 0; i < ordnanceNodes.Count; i++)
        {
            if (i == 0)
            {
                ordnance.GetComponent<OrdnanceWave>().movedThisTurn += Vector3.Distance(ordnance.transform.position, ordnanceNodes[i].transform.position);
                ordnanceNodes[i].GetComponent<GCLineRenderer>().points[0] = ordnance.transform.position;
                ordnanceNodes[i].GetComponent<GCLineRenderer>().points[1] = ordnanceNodes[i].transform.position;
            }
            else
            {
                ordnance.GetComponent<OrdnanceWave>().movedThisTurn += Vector3.Distance(ordnanceNodes[i - 1].transform.position, ordnanceNodes[i].transform.position);
                ordnanceNodes[i].GetComponent<GCLineRenderer>().points[0] = ordnanceNodes[i - 1].transform.position;
                ordnanceNodes[i].GetComponent<GCLineRenderer>().points[1] = ordnanceNodes[i].transform.position;
            }
        }

        // The circle is centred on the last planned node, or on the ordnance itself when no nodes
        // exist yet.
        Vector3 originPosition = ordnanceNodes.Count > 0 ? ordnanceNodes[ordnanceNodes.Count - 1].transform.position : ordnance.transform.position;

        //draw movement circle
        if (circle)
        {
            float theta_scale = 0.01f;
            circleOrdnance.enabled = true;
            float sizeValue = (2.0f * Mathf.PI) / theta_scale;
            int size = (int)sizeValue + 1;
            // Radius is what remains of the move. Continuing the example, speed 20 minus 11 used
            // gives a circle of radius 9 around (3,0,10).
            float radius = ordnance.GetComponent<OrdnanceWave>().speed - ordnance.GetComponent<OrdnanceWave>().movedThisTurn;

            circleOrdnance.points.Clear();
            float theta = 0f;

            for (int i = 0; i < size; i++)
            {
                theta += theta_scale;

                float x = radius * Mathf.Cos(theta);
                float y = radius * Mathf.Sin(theta);
                x += originPosition.x;
                y += originPosition.z;

                circleOrdnance.points.Add(new Vector3(x, 0.0f, y));
            }
        }
        else
        {
            circleOrdnance.enabled = false;
        }
    }


    /// <summary>
    /// Plays the preview for a torpedo wave: a mandatory bar grows along its heading to the full
    /// speed length, then a capsule widens over it. It finishes by calling ShowMovementOrdnance,
    /// which sets the same layout from the distance left this turn. Non-torpedo waves end
    /// immediately.
    /// </summary>
    private IEnumerator ordnanceMovementBar(GameObject ordnance)
    {
        OrdnanceWave profile = ordnance.GetComponent<OrdnanceWave>();

        if (!profile.torpedoeWave)
            yield break;

        float mandatorySize = profile.speed;
        float currentSize = 0.0f;

        MvtMandatory.SetActive(true);
        // The bar takes the ordnance's heading, then gets a further (90, 180, 0) rotation on top
        // of it.
        MvtMandatory.transform.rotation = ordnance.transform.rotation;
        MvtMandatory.transform.Rotate(new Vector3(90.0f, 180.0f, 0.0f));
        // The bar is placed half its length ahead of the ordnance and lifted 0.05 along the
        // ordnance's up axis.
        MvtMandatory.transform.position = ordnance.transform.position + ordnance.transform.forward * (mandatorySize / 2.0f) + ordnance.transform.up.normalized * 0.05f;

        //Mandatory move bar animation
        while (currentSize < mandatorySize && ordnance != null)
        {
            MvtMandatory.transform.position = ordnance.transform.position + ordnance.transform.forward.normalized * (currentSize / 2.0f) + ordnance.transform.up.normalized * 0.05f;
            MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector3(1.0f, currentSize);
            // Grows at 30 units per second. For example, a speed of 15 takes about half a second
            // to draw.
            currentSize += 30.0f * Time.deltaTime; // Changer le 30 si on veut faire varier la vitesse de la barre.

            yield return null;
        }
        // Once grown, the bar is snapped to its exact final size, since the last frame's step can
        // overshoot it. The capsule is then placed on it with zero width.
        if (ordnance != null)
        {
            MvtMandatory.transform.position = ordnance.transform.position + ordnance.transform.forward.normalized * (mandatorySize / 2.0f) + ordnance.transform.up.normalized * 0.05f;
            MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector3(1.0f, mandatorySize);

            //Optional
            MvtCapsule.SetActive(true);
            MvtCapsule.transform.position = ordnance.transform.position + ordnance.transform.forward.normalized * (mandatorySize / 2.0f) + ordnance.transform.up.normalized * 0.05f;
            MvtCapsule.transform.rotation = MvtMandatory.transform.rotation;
            MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, mandatorySize);
        }

        //Optionnal movement capsule animation
        currentSize = 0.0f;

        // Widens the capsule to 2.5 at 8 units per second, about 0.3 s. Each frame's step is
        // capped at 2.5 so a long frame cannot jump far past the end.
        while (currentSize < 2.5f && ordnance != null)
        {
            MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(currentSize, mandatorySize);
            currentSize += Mathf.Min(8.0f * Time.deltaTime, 2.5f);    // Changer le 8 si on veut faire varier la vitesse de la capsule.

            yield return null;
        }
        // Returns immediately if the ordnance was destroyed during the animation.
        ShowMovementOrdnance(ordnance);
    }

    /// <summary>
    /// Lays out both bars from the distance still left this turn. It is called every frame while a
    /// wave moves or rotates, so the preview shrinks as movement is used.
    /// </summary>
    public void ShowMovementOrdnance(GameObject ordnance)
    {
        if (ordnance == null || ordnance.GetComponent<OrdnanceWave>() == null)
            return;

        OrdnanceWave waveProfile = ordnance.GetComponent<OrdnanceWave>();

        MvtMandatory.SetActive(true);
        MvtCapsule.SetActive(true);
        // For example, speed 20 with 12 already moved gives bars 8 long, centred 4 units ahead.
        float distanceLeft = waveProfile.speed - waveProfile.movedThisTurn;

        MvtMandatory.transform.rotation = ordnance.transform.rotation;
        MvtMandatory.transform.Rotate(new Vector3(90.0f, 180.0f, 0.0f));
        MvtMandatory.transform.position = ordnance.transform.position + ordnance.transform.forward * (distanceLeft / 2.0f) + ordnance.transform.up.normalized * 0.05f;

        MvtMandatory.GetComponent<RectTransform>().sizeDelta = new Vector2(1.0f, distanceLeft);
        MvtCapsule.transform.position = ordnance.transform.position + ordnance.transform.forward.normalized * (distanceLeft / 2.0f) + ordnance.transform.up.normalized * 0.05f;
        MvtCapsule.transform.rotation = MvtMandatory.transform.rotation;
        MvtCapsule.GetComponent<RectTransform>().sizeDelta = new Vector2(2.5f, distanceLeft);
    }

    /// <summary>
    /// Turns the current unit by angle degrees at a fixed 30 degrees per second, refreshing the
    /// preview and camera each frame. The last frame may turn slightly past the requested angle.
    /// </summary>
    private IEnumerator AI_RotateOrdnance(float angle)       //applies rotation to the ship then displays movement
    {
        CanAct = false;
        // Only the sign gives the direction. Working on the absolute value lets one countdown
        // serve both left and right turns.
        float sign = (angle > 0.0f) ? 1 : -1;
        angle = Mathf.Abs(angle);
        float speed = 30.0f;

        while (currentUnit != null && angle > 0.0f)
        {
            float rotation = speed * Time.deltaTime;
            currentUnit.transform.Rotate(new Vector3(0.0f, rotation * sign, 0.0f));
            angle -= rotation;
            ShowMovementOrdnance(currentUnit);
            updateCamPosition(currentUnit.transform.position);
            yield return null;
        }
        CanAct = true;

        // If the unit disappeared mid-turn, ordnanceMovementOver is left unset.
        if (currentUnit == null)
            yield break;
        
        ordnanceMovementOver = true;

        yield return null;
    }

    /// <summary>
    /// Moves the current torpedo wave straight ahead by distance, adding each step to
    /// movedThisTurn. It then ends the wave's movement once its full speed is used, releases
    /// control and, for humans, selects the next ship.
    /// </summary>
    public IEnumerator MoveOrdnance(float distance)
    {
        // Movement waits, polling every 0.1 s, while the phase-change panel or a dialogue is on
        // screen.
        while (chgtPhase.singleton.gameObject.activeSelf ||  dialogueUI.dialogueDisplaying)
            yield return new WaitForSeconds(0.1f);

        // Anything other than a torpedo wave is not moved here; a human player just moves on to
        // the next ship.
        if (currentUnit == null || !currentUnit.GetComponent<OrdnanceWave>().torpedoeWave)
        {
            if (currentPlayer.human)
                selectNextShip();
            yield break;
        }
        hideTurnLines();

        if (currentUnit.CompareTag("ship"))
        {
            UnselectShip();
            yield break;
        }

        ordnanceMovementOver = false;
        OrdnanceWave profile = currentUnit.GetComponent<OrdnanceWave>();
        canAct = false;
        displayReactors(currentUnit, true);

        //movement animation
        float speed = Mathf.Max(8.0f, (distance / 8.0f) * 2.0f);

        while (currentUnit != null && distance > 0.0f)
        {
            float movement = speed * Time.deltaTime;
            // The last frame can step slightly past the requested distance, so movedThisTurn may
            // end a little above speed.
            currentUnit.transform.position += currentUnit.transform.forward * movement;
            profile.movedThisTurn += movement;
            distance -= movement;
            ShowMovementOrdnance(currentUnit);
            updateCamPosition(currentUnit.transform.position);
            yield return null;
        }
        displayReactors(currentUnit, false);

        // finishMovement is only called once the whole speed has been used, not for a partial
        // move.
        if (profile != null && profile.movedThisTurn >= profile.speed)
            finishMovement();

        canAct = true;
        ordnanceMovementOver = true;
        
        // Clears the handle stored by AI_validateOrdnanceMovement, marking the AI's move as done.
        if (AI_Behaviour)
            AI_Behaviour.moveRoutine = null;

        if (currentPlayer.human)
            selectNextShip();
    }

    /// <summary>
    /// Moves a node-planned wave through ordnanceNodes in order at 10 units per second per segment,
    /// destroying each node on arrival. It then clears any leftovers, ends the movement and, for
    /// humans, selects the next ship.
    /// </summary>
    private IEnumerator FollowNodes()
    {
        canAct = false;

        currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 15.0f;

        displayReactors(currentUnit, true);
        displayNodes(true);

        if (ordnanceNodes.Count > 0)
        {
            float lerp = 0.0f;
            Vector3 originalPosition = currentUnit.transform.position;
            float step = Vector3.Distance(originalPosition, ordnanceNodes[0].transform.position);
            // The wave is turned to face each node before travelling toward it.
            currentUnit.transform.forward = ordnanceNodes[0].transform.position - currentUnit.transform.position;

            while (currentUnit != null && ordnanceNodes.Count > 0)
            {
                // Interpolates in XZ only and keeps the wave's own height, so node height never
                // moves it vertically.
                currentUnit.transform.position = Vector3.Lerp(originalPosition, new Vector3(ordnanceNodes[0].transform.position.x, currentUnit.transform.position.y, ordnanceNodes[0].transform.position.z), lerp);
                // Dividing by the segment length makes the speed constant. For example, a 20-unit
                // segment takes 2 s.
                lerp += Time.deltaTime * (10.0f / step);

                if (lerp >= 1.0f)
                {
                    // Destroy runs at the end of the frame, but the node is also removed from the
                    // list now, so index 0 is already the next target.
                    Destroy(ordnanceNodes[0]);
                    ordnanceNodes.RemoveAt(0);
                    originalPosition = currentUnit.transform.position;
                    if (ordnanceNodes.Count > 0)
                    {
                        currentUnit.transform.forward = ordnanceNodes[0].transform.position - currentUnit.transform.position;
                        step = Vector3.Distance(originalPosition, ordnanceNodes[0].transform.position);
                    }
                    lerp = 0.0f;
                }
                // With circle false this only rebuilds the line segments from the wave to the
                // remaining nodes, recalculates movedThisTurn from them and keeps the range circle
                // hidden.
                drawOrdnanceCircle(currentUnit, false);
                updateCamPosition(currentUnit.transform.position);
                yield return null;

            }
        }
        shipUI.hideAllSubs();
        // Destroys any nodes left in the list, for example if the unit vanished mid-path, and
        // hides the circle.
        clearOrdnanceNodes();
        displayReactors(currentUnit, false);
        finishMovement();

        canAct = true;
        ordnanceMovementOver = true;

        if (currentPlayer.human)
            selectNextShip();
    }

    public void displayNodes(bool display)
    {
        foreach (GameObject node in ordnanceNodes)
        {
            node.SetActive(display);
        }
    }

    /// <summary>
    /// Commits the planned move for a human. Torpedo waves run MoveOrdnance over their full speed,
    /// started by name so it can be stopped by name. Other waves follow their placed nodes.
    /// </summary>
    public void validateOrdnanceMovement()
    {
        ordnanceMovementOver = false;
        // Only acts when the current unit is tagged "ordnanceWave"; otherwise just the
        // ordnanceMovementOver reset above happens.
        if (!currentUnit.CompareTag("ordnanceWave"))
            return;

        // Preview animations are stopped first so they stop redrawing the bars or circle once the
        // real move starts.
        StopCoroutine("ordnanceMovementBar");
        StopCoroutine("ordnanceCircleGrow");
        
        if (currentUnit.GetComponent<OrdnanceWave>().torpedoeWave)
        {
            currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;
            StartCoroutine("MoveOrdnance", currentUnit.GetComponent<OrdnanceWave>().speed);
            shipUI.hideAllSubs();
            return;
        }
        else
        {
            currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;
            shipUI.hideAllSubs();
            StartCoroutine(FollowNodes());
        }
    }

    /// <summary>
    /// Same commit as validateOrdnanceMovement, but the coroutine handle is kept in
    /// AI_Behaviour.moveRoutine. MoveOrdnance clears it when it ends. Without an AI_Behaviour
    /// nothing starts.
    /// </summary>
    public void AI_validateOrdnanceMovement()
    {
        ordnanceMovementOver = false;

        if (!currentUnit.CompareTag("ordnanceWave"))
            return;

        StopCoroutine("ordnanceMovementBar");
        StopCoroutine("ordnanceCircleGrow");

        if (AI_Behaviour)
        {
            if (currentUnit.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;
                AI_Behaviour.moveRoutine = StartCoroutine("MoveOrdnance", currentUnit.GetComponent<OrdnanceWave>().speed);
                shipUI.hideAllSubs();
                return;
            }
            else
            {
                currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;
                shipUI.hideAllSubs();
                AI_Behaviour.moveRoutine = StartCoroutine(FollowNodes());
            }
        }
    }

    /// <summary>
    /// Undoes a planned move of the current ordnance wave and deselects it.
    /// </summary>
    private void cancelOrdnanceMovement()
    {
        if (!currentUnit.CompareTag("ordnanceWave"))
            return;

        shipUI.hideAllSubs();

        if (currentUnit.GetComponent<OrdnanceWave>().torpedoeWave)
        {
            // Restores the pose saved in SelectOrdnance and sends it to the other clients, unless
            // Photon runs offline.
            currentUnit.transform.position = initialShipPosition;
            currentUnit.transform.rotation = initialShipRotation;
            if (!PhotonNetwork.offlineMode)
                photonView.RPC("cancelMoveRPC", PhotonTargets.Others, currentUnit.GetPhotonView().viewID, currentUnit.transform.position, currentUnit.transform.rotation);
            currentUnit.GetComponent<OrdnanceWave>().movedThisTurn = 0.0f;

            // A turn used during planning is given back, so the wave may turn again.
            if (currentUnit.GetComponent<OrdnanceWave>().hasTurned)
            {
                currentUnit.GetComponent<OrdnanceWave>().canTurn = true;
                currentUnit.GetComponent<OrdnanceWave>().hasTurned = false;
            }

            currentUnit.GetComponent<OrdnanceWave>().goneThroughBlastMarker = false;
            
            MvtMandatory.SetActive(false);
            MvtOptional.SetActive(false);
            MvtCapsule.SetActive(false);
            UnselectShip();
        }
        else
        {
            // Node-planned waves have not moved, so only their nodes and circle are removed.
            clearOrdnanceNodes();
            UnselectShip();
        }
    }

    /// <summary>
    /// Destroys every planned node, empties the list and hides the range circle, leaving the
    /// node-based plan blank.
    /// </summary>
    private void clearOrdnanceNodes()
    {
        foreach (GameObject node in ordnanceNodes)
        {
            Destroy(node);
        }
        ordnanceNodes.Clear();
        circleOrdnance.enabled = false;
    }

    [PunRPC]
    void RPCShareTorpedoesTouchedStat(int nbPlayer, int number)
    {
        // Adds number to the torpedo-hit counter of player index nbPlayer; nbPlayer must be a
        // valid index into playersData.
        statsData.playersData[nbPlayer].numberOfTorpedoesTouched += number;
    }

    /// <summary>
    /// Routes a torpedo wave's contact by the target's tag. A ship starts hit resolution on every
    /// client. A torpedo wave starts torpedo-versus-torpedo resolution. An enemy wave carrying
    /// fighters or thunderhawks starts a craft clash. Any other tag just gives control back.
    /// </summary>
    public void torpedoeWaveCollide(GameObject ordTarget, GameObject wave)
    {
        if (ordTarget == null || wave == null)
            return;

        if (ordTarget.CompareTag("ship"))
        {
            OrdnanceColliding = true;
            // Stops every coroutine on this manager, including the running movement, before
            // resolution starts.
            StopAllCoroutines();
            if (throttleUI.singleton != null)
                throttleUI.singleton.throttleScrollBar.value = 0.5f;
            if (helmUI.singleton != null)
                helmUI.singleton.rotationSpeed = 0.0f;
            // The wave's ordnance count is sent with the RPC, so every client resolves with the
            // same value.
            stats[0] = wave.GetComponent<OrdnanceWave>().ordnances.Count;
            photonView.RPC("torpProcess", PhotonTargets.All, wave.GetPhotonView().viewID, ordTarget.GetPhotonView().viewID, stats[0]);

        }
        else if (ordTarget.CompareTag("ordnance"))
        {
            if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                StopAllCoroutines();
                OrdnanceColliding = true;
                StartCoroutine(twotorpedoeWavesCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
            }
            else
            if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().owner != wave.GetComponent<OrdnanceWave>().owner)
            {
                if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0)
                {
                    StopAllCoroutines();
                    OrdnanceColliding = true;
                    StartCoroutine(torpedoeWaveCraftWaveCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
                }
            }
        }
        else
        {
            canAct = true;
        }

    }

    /// <summary>
    /// Same routing as torpedoeWaveCollide, except a ship counts only if it has a different owner.
    /// </summary>
    public void boardingTorpedoeCollide(GameObject ordTarget, GameObject wave)
    {
        if (ordTarget == null || wave == null)
            return;

        // A friendly ship fails this test. It is not tagged "ordnance" either, so it falls through
        // to the final else and only sets canAct.
        if (ordTarget.CompareTag("ship") && wave.GetComponent<OrdnanceWave>().owner != ordTarget.GetComponent<ShipProfile>().owner)
        {
            StopAllCoroutines();
            OrdnanceColliding = true;
            if (throttleUI.singleton != null)
                throttleUI.singleton.throttleScrollBar.value = 0.5f;
            if (helmUI.singleton != null)
                helmUI.singleton.rotationSpeed = 0.0f;
            stats[0] = wave.GetComponent<OrdnanceWave>().ordnances.Count;
            photonView.RPC("torpProcess", PhotonTargets.All, wave.GetPhotonView().viewID, ordTarget.GetPhotonView().viewID, stats[0]);
        }
        else if (ordTarget.CompareTag("ordnance"))
        {
            if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().torpedoeWave)
            {
                StopAllCoroutines();
                OrdnanceColliding = true;
                StartCoroutine(twotorpedoeWavesCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
            }
            else
            if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().owner != wave.GetComponent<OrdnanceWave>().owner)
            {
                if (ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getFighters().Count > 0 || ordTarget.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().getThunderhawks().Count > 0)
                {
                    StopAllCoroutines();
                    OrdnanceColliding = true;
                    StartCoroutine(torpedoeWaveCraftWaveCollide(wave, ordTarget.GetComponent<OrdnanceProfile>().wave));
                }
            }
        }
        else
        {
            canAct = true;
        }
    }

    /// <summary>
    /// Runs on every client, including the sender. It looks up the wave and ship by view ID, stores
    /// the shared ordnance count in stats[0] and then starts resolveTorp.
    /// </summary>
    [PunRPC]
    void torpProcess(int ordnanceViewID, int targetShipViewID, int stats0)
    {
        GameObject ordnance = PhotonView.Find(ordnanceViewID).gameObject;
        GameObject ship = PhotonView.Find(targetShipViewID).gameObject;
        stats[0] = stats0;
        StartCoroutine(resolveTorp(ordnance, ship));
    }
}
