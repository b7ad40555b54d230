/*
 * Handles end-of-challenge flow, mission-objective scoring and the battle camera for the battle
 * manager. When a challenge ends, waitForEndOfChallenge runs the result screens and then either
 * returns to the menu or queues the next challenge. The objective update methods are called with a
 * ship when something happens to it, and they adjust targetCount on the matching objectives of
 * both players' lists. The camera methods share mainCameraFocusPoint, zoomLevel and the
 * cameraZooming flag. The animated moves run as coroutines on the camera's coroutineHolder, and
 * while one is running cameraZooming makes further zoom and rotation requests return early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Main class containing all variables and methods related to battle management
/// </summary>
public partial class GameManager : Photon.MonoBehaviour {

    /// <summary>
    /// Runs the end of a challenge battle in a fixed order: result banner, stats screen, challenge
    /// screen, army cleanup, then loading the next scene. Each yield-returned coroutine finishes
    /// before the next step starts.
    /// </summary>
    IEnumerator waitForEndOfChallenge(bool victory) {
        while (dialogueUI.dialogueDisplaying) yield return null;

        if (victory)
            uiManager.gameObject.transform.Find("victory").gameObject.SetActive(true);
        else
            uiManager.gameObject.transform.Find("defeat").gameObject.SetActive(true);

        // Halts the AI before the stats screen so it cannot keep moving or rotating ships once the
        // battle is over.
        if (AI_Behaviour)
        {
            StopCoroutine("AI_RotateShipCoroutine");
            StopCoroutine("AI_MoveShip");
            AI_Behaviour.StopAllCoroutines();
            AI_Behaviour = null;
        }
        yield return StartCoroutine(_statsScreen(false));
        uiManager.gameObject.transform.Find("statsScreen").gameObject.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(ShowChallengeScreen(victory));
        
        // Clears both armies and the saved battle data for this mode before leaving, so the
        // finished battle is not resumed.
        armyP1.clearArmy();
        armyP2.clearArmy();

        BattleSave.BattleData.Clear(mode.gameModeVar, 0);

        // A defeat or the fifth turn ends the challenge. For example, a win at ChallengeTurn 4
        // raises it to 5 and loads another challenge, while a win at turn 5 clears the challenge
        // and returns to the menu.
        if (Challenge.singleton.ChallengeTurn >= 5 || !victory)
        {
            Challenge.singleton.Clear();
            nextLevelName.levelName = "menu";
            SceneManager.LoadScene("loading");
        }
        else
        {
            Challenge.singleton.ChallengeTurn++;
            nextLevelName.levelName = Challenge.singleton.GetNextChallenge();
            // Saves after the turn counter and next level are set, so the stored challenge already
            // points at the following battle.
            Challenge.singleton.Save();
            SceneManager.LoadScene("loading");
        }
    }

    /// <summary>
    /// Returns part as a whole percentage of total, truncated, e.g. 7 of 9 gives "77". A zero or
    /// negative total gives "0" instead of dividing by zero.
    /// </summary>
    string getPercentage(int part, int total)
    {
        if (total > 0)
            return ((int)(100f * part / total)).ToString();
        else
            return "0";
    }

    /// <summary>
    /// Only resets the waiting flag. It is public so it can be called from outside this class.
    /// </summary>
    public void ValidateEndOfStats()
    {
        waiting = false;
    }

    /// <summary>
    /// Adds one row to the stats table by appending one line to each of the four parallel text
    /// builders, which keeps the columns aligned row for row.
    /// </summary>
    void addLineToStats(string description, string succeeded, string tried, string percentage)
    {
        descFinalText.AppendLine(description);
        okFinalText.AppendLine(succeeded);
        tryFinalText.AppendLine(tried);
        percentageFinalText.AppendLine(percentage);
    }

    /// <summary>
    /// Scores the loss of a ship against both players' objectives. Destruction objectives count it
    /// for either side, but destroyCompare counts only for the side whose original player is the
    /// current player. A ship on a protection objective lowers that count instead.
    /// </summary>
    public void updateDestroyObjective(GameObject ship)
    {
        foreach (missionObjective mo in mission.player1objectives)
        {
            if ((mo.objType == missionObjective.objectiveType.destruction || (mo.objType==missionObjective.objectiveType.destroyCompare && currentPlayer == originalP1)) && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                // Removing the ship from the targets means a second call for the same ship cannot
                // count it again.
                mo.objectiveTargets.Remove(ship);
            }
            else if (mo.objType == missionObjective.objectiveType.protection && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount--;
                mo.objectiveTargets.Remove(ship);
            }
        }
        foreach (missionObjective mo in mission.player2objectives)
        {
            if ((mo.objType == missionObjective.objectiveType.destruction || (mo.objType == missionObjective.objectiveType.destroyCompare && currentPlayer == originalP2)) && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                mo.objectiveTargets.Remove(ship);
            }
            else if (mo.objType == missionObjective.objectiveType.protection && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount--;
                mo.objectiveTargets.Remove(ship);
            }
        }
    }

    /// <summary>
    /// Counts a crippled ship once toward every cripple objective, in either list, that targets it,
    /// then removes it from those targets.
    /// </summary>
    public void updateCripplebjective(GameObject ship)
    {
        foreach (missionObjective mo in mission.player1objectives)
        {
            if (mo.objType == missionObjective.objectiveType.cripple && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                mo.objectiveTargets.Remove(ship);
            }
        }
        foreach (missionObjective mo in mission.player2objectives)
        {
            if (mo.objType == missionObjective.objectiveType.cripple &&  mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                mo.objectiveTargets.Remove(ship);
            }
        }
    }

    /// <summary>
    /// A disengaging ship first scores on disengage objectives. It is then also passed through
    /// updateDestroyObjective, so it counts as a destroyed ship and lowers any protection objective
    /// that covered it.
    /// </summary>
    public void updateDisengageObjective(GameObject ship)
    {
        foreach (missionObjective mo in mission.player1objectives)
        {
            if (mo.objType == missionObjective.objectiveType.disengage && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                mo.objectiveTargets.Remove(ship);
            }
        }
        foreach (missionObjective mo in mission.player2objectives)
        {
            if (mo.objType == missionObjective.objectiveType.disengage && mo.objectiveTargets.Contains(ship))
            {
                mo.targetCount++;
                mo.objectiveTargets.Remove(ship);
            }
        }
        updateDestroyObjective(ship);
    }

    /// <summary>
    /// Scores a recovered ship only on the current player's objectives. Recuperation objectives
    /// count the ship once and drop it from their targets. Protection objectives add one but keep
    /// the ship, so each later recovery of the same ship adds again. checkEventForObjective runs
    /// after every change.
    /// </summary>
    public void updateRecuperationObjective(GameObject ship)
    {
        if (currentPlayer == originalP1)
        {
            foreach (missionObjective mo in mission.player1objectives)
            {
                if (mo.objType == missionObjective.objectiveType.recuperation && mo.objectiveTargets.Contains(ship))
                {
                    mo.targetCount++;
                    mo.objectiveTargets.Remove(ship);
                    checkEventForObjective(mo.gameObject);
                }
                if (mo.objType == missionObjective.objectiveType.protection && mo.objectiveTargets.Contains(ship))
                {
                    mo.targetCount++;
                    checkEventForObjective(mo.gameObject);
                }
            }
        }
        else if (currentPlayer == originalP2)
        {
            foreach (missionObjective mo in mission.player2objectives)
            {
                if (mo.objType == missionObjective.objectiveType.recuperation && mo.objectiveTargets.Contains(ship))
                {
                    mo.targetCount++;
                    mo.objectiveTargets.Remove(ship);
                    checkEventForObjective(mo.gameObject);
                }
                if (mo.objType == missionObjective.objectiveType.protection && mo.objectiveTargets.Contains(ship))
                {
                    mo.targetCount++;
                    checkEventForObjective(mo.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// The recup=true path counts a ship the current player gains and removes it from the target
    /// list. The recup=false path lowers the owner's getAndKeep objectives without checking
    /// targets, because a ship already counted was removed from them. An owner who is neither
    /// original player changes nothing.
    /// </summary>
    public void updateGetAndKeepObjective(GameObject ship, bool recup)
    {
        if (recup)
        {
            if (currentPlayer == originalP1)
            {
                foreach (missionObjective mo in mission.player1objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.getAndKeep && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                        mo.objectiveTargets.Remove(ship);
                    }
                }
            }
            else if (currentPlayer == originalP2)
            {
                foreach (missionObjective mo in mission.player2objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.getAndKeep && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                        mo.objectiveTargets.Remove(ship);
                    }
                }
            }
        }
        else
        {
            // Every getAndKeep objective on the owner's side loses one, even one that never
            // targeted this ship.
            if (ship.GetComponent<ShipProfile>().owner == originalP1)
            {
                foreach (missionObjective mo in mission.player1objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.getAndKeep)
                    {
                        mo.targetCount--;
                    }
                }
            }
            else if (ship.GetComponent<ShipProfile>().owner == originalP2)
            {
                foreach (missionObjective mo in mission.player2objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.getAndKeep)
                    {
                        mo.targetCount--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// keepOrDestroy targets stay in the list, so gaining adds one for the current player. Losing
    /// the ship moves the point to the other side: for a P1-owned ship, P1's count goes from 2 to 1
    /// and P2's from 0 to 1.
    /// </summary>
    public void updateKeepOrDestroyObjective(GameObject ship, bool recup)
    {
        if (recup)
        {
            if (currentPlayer == originalP1)
            {
                foreach (missionObjective mo in mission.player1objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                    }
                }
            }
            else if (currentPlayer == originalP2)
            {
                foreach (missionObjective mo in mission.player2objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                    }
                }
            }
        }
        else
        {
            if (ship.GetComponent<ShipProfile>().owner == originalP1)
            {
                foreach (missionObjective mo in mission.player1objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount--;
                    }
                }
                foreach (missionObjective mo in mission.player2objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                    }
                }
            }
            else if (ship.GetComponent<ShipProfile>().owner == originalP2)
            {
                foreach (missionObjective mo in mission.player2objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount--;
                    }
                }
                foreach (missionObjective mo in mission.player1objectives)
                {
                    if (mo.objType == missionObjective.objectiveType.keepOrDestroy && mo.objectiveTargets.Contains(ship))
                    {
                        mo.targetCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives each domination objective one point per zone that is held without contest at the time
    /// of the call. Repeated calls keep adding, so the count grows each time a zone is still held.
    /// </summary>
    public void updateDominationObjectives()
    {
        foreach (missionObjective mo in mission.player1objectives)
        {
            if (mo.objType == missionObjective.objectiveType.domination)
            {
                foreach (GameObject zone in mo.objectiveZones)
                {
                    // Despite the name, this flag tracks the objective's own player (mo.player),
                    // not a fixed side.
                    bool ownedByP1 = false;
                    bool ownedByOther = false;

                    foreach (GameObject ship in mo.player.units)
                    {
                        // Skips destroyed units (null references) and units with no HP left, so
                        // wrecks cannot hold a zone.
                        if (ship && ship.GetComponent<ShipProfile>().currentHP > 0)
                        {
                            RaycastHit hit;
                            // Casts from one unit above the ship straight down for two units on
                            // the deployment layer. The ship holds the zone only if the first
                            // deployment collider hit is that zone.
                            if (Physics.Raycast(ship.transform.position+Vector3.up, Vector3.up * -1f, out hit, 2f, deploymentLayer))
                            {
                                if (hit.collider.gameObject == zone)
                                    ownedByP1 = true;
                            }
                        }
                    }
					// Any live unit of any other player standing in the zone contests it.
					foreach (GCPlayer p in players)
                    {
						if (p == mo.player)
                            continue;
						foreach (GameObject ship in p.units)
                        {
                            if (ship && ship.GetComponent<ShipProfile>().currentHP > 0)
                            {
                                RaycastHit hit;
                                if (Physics.Raycast(ship.transform.position+Vector3.up, Vector3.up * -1f, out hit, 2f, deploymentLayer))
                                {
                                    if (hit.collider.gameObject == zone)
                                        ownedByOther = true;
                                }
                            }
                        }
                    }

                    // A zone held by both sides, or by neither, scores nothing.
                    if (ownedByP1 && !ownedByOther)
                    {
                        mo.targetCount++;
                    }
                }
            }
        }
        foreach (missionObjective mo in mission.player2objectives)
        {
            if (mo.objType == missionObjective.objectiveType.domination)
            {
                foreach (GameObject zone in mo.objectiveZones)
                {
                    bool ownedByP2 = false;
                    bool ownedByOther = false;

                    foreach (GameObject ship in mo.player.units)
                    {
                        if (ship && ship.GetComponent<ShipProfile>().currentHP > 0)
                        {
                            RaycastHit hit;
                            if (Physics.Raycast(ship.transform.position+Vector3.up, Vector3.up * -1f, out hit, 2f, deploymentLayer))
                            {
                                if (hit.collider.gameObject == zone)
                                    ownedByP2 = true;
                            }
                        }
                    }
					foreach (GCPlayer p in players)
                    {
						if (p == mo.player)
                            continue;
						foreach (GameObject ship in p.units)
                        {
                            if (ship && ship.GetComponent<ShipProfile>().currentHP > 0)
                            {
                                RaycastHit hit;
                                if (Physics.Raycast(ship.transform.position+Vector3.up, Vector3.up * -1f, out hit, 2f, deploymentLayer))
                                {
                                    if (hit.collider.gameObject == zone)
                                        ownedByOther = true;
                                }
                            }
                        }
                    }

                    // Same rule as for player 1: only a zone held by this objective's player alone
                    // scores.
                    if (ownedByP2 && !ownedByOther)
                    {
                        mo.targetCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Steps one zoom level at a time: close uses zoomHeights[0], tactic [1] and strategic [2].
    /// Zooming up moves toward strategic, and a request past either end is ignored.
    /// </summary>
    public void changeZoomLevel(bool up)
    {
        // Ignores the request while a zoom or rotation animation is still running.
        if (cameraZooming)
            return;
        switch (zoomLevel)
        {
            case cameraZoom.strategic:
                if (up)
                    return;
                else
                {
                    zoomLevel = cameraZoom.tactic;
					// The coroutine is started on the camera's coroutineHolder, so it runs on the
					// camera object rather than on this manager.
					mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[1]));
                }
                break;
            case cameraZoom.tactic:
                if (up)
                {
                    zoomLevel = cameraZoom.strategic;
					mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[2]));
                }
                else
                {
                    zoomLevel = cameraZoom.close;
					mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[0]));
                }
                break;
            case cameraZoom.close:
                if (up)
                {
                    zoomLevel = cameraZoom.tactic;
					mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[1]));
                }
                else
                    return;
                break;       
        }
    }

    /// <summary>
    /// Sets a zoom level directly. Unlike the stepping overload it does not check cameraZooming,
    /// and instant=true moves the camera in the same frame without animating.
    /// </summary>
    public void changeZoomLevel(cameraZoom zoom, bool instant)
    {
        switch (zoom)
        {
            case cameraZoom.strategic:
                if(instant)
                    moveCameraToHeightInstant(zoomHeights[2]);
                else
                    mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[2]));
                zoomLevel = cameraZoom.strategic;
                break;
            case cameraZoom.tactic:
                zoomLevel = cameraZoom.tactic;
                if (instant)
                    moveCameraToHeightInstant(zoomHeights[1]);
                else
                    mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[1]));
                break;
            case cameraZoom.close:
                zoomLevel = cameraZoom.close;
                if (instant)
                    moveCameraToHeightInstant(zoomHeights[0]);
                else
                    mainCam.GetComponent<coroutineHolder>().StartCoroutine(moveCameraToHeight(zoomHeights[0]));
                break;
        }
    }

    /// <summary>
    /// Moves the camera over 0.5 s to a point height units behind the focus point along its current
    /// view direction. For example, with focus (10,0,5), forward (0,-1,0) and height 100, the
    /// camera ends at (10,100,5).
    /// </summary>
    IEnumerator moveCameraToHeight(float height)
    {
        // Cancels any panning and marks a camera animation as running, which blocks the other zoom
        // and rotation calls until the animation ends.
        cameraMoving = false;
        cameraZooming = true;
        Vector3 startingPos = mainCam.gameObject.transform.position;
        Vector3 endPos = mainCameraFocusPoint + mainCam.gameObject.transform.forward.normalized * height * -1f;
        float time = 0.5f;
        float i = 0f;
        float rate = 1f / time;
        while (i < 1f)
        {
            // i rises by deltaTime×2 each frame. Vector3.Lerp clamps i above 1, so the last frame
            // lands exactly on endPos.
            i += Time.deltaTime * rate;
            mainCam.gameObject.transform.position = Vector3.Lerp(startingPos, endPos, i);
            yield return null;
        }
        cameraZooming = false;
        // Resets the accumulated two-finger gesture after the animation so the gesture cannot
        // trigger a second zoom right away.
        cumulatedDoubleTouchMagnitude = 0f;
    }

    /// <summary>
    /// Places the camera at once. It leaves cameraZooming and the gesture total unchanged.
    /// </summary>
    void moveCameraToHeightInstant(float height)
    {
        cameraMoving = false;
        mainCam.gameObject.transform.position = mainCameraFocusPoint + mainCam.gameObject.transform.forward.normalized * height * -1f;
    }

    /// <summary>
    /// While the top-down view is active, a rotate request leaves that view instead of orbiting.
    /// Otherwise it turns the view direction 90° around world up, to the right or the left.
    /// </summary>
    void changeCameraRotation(bool right)
    {
        if (cameraZooming)
            return;
        if (cameraUpDown)
        {
            changeCameraRotationUpDown();
        }
        else
        {
            Vector3 desiredForward = Quaternion.AngleAxis(right ? 90f : -90f, Vector3.up) * mainCam.gameObject.transform.forward.normalized;
            mainCam.GetComponent<coroutineHolder>().StartCoroutine(rotateCameraToPosition(desiredForward)); 
        }
    }

    public void changeCamRotationRight() {
        changeCameraRotation(true);
    }

    public void changeCamRotationLeft() {
        changeCameraRotation(false);
    }

    /// <summary>
    /// Toggles a straight-down view. Going down saves the current rotation, and coming back
    /// restores it.
    /// </summary>
    public void changeCameraRotationUpDown()
    {
        if (cameraZooming)
            return;
        Quaternion final;
        if (!cameraUpDown)
        {
            previousCameraRot = mainCam.gameObject.transform.rotation;
            final = Quaternion.LookRotation(Vector3.up * -1f);
        }
        else
            final = previousCameraRot;
        // The flag flips before the animation starts, so cameraUpDown already describes the target
        // view while the camera is still turning.
        cameraUpDown = !cameraUpDown;
        mainCam.GetComponent<coroutineHolder>().StartCoroutine(rotateCameraToPositionUpDown(final));
    }


    /// <summary>
    /// Orbits the camera around the focus point over 0.5 s. Each frame it blends the view direction
    /// and then places the camera at a fixed distance back along that direction, so the focus point
    /// stays centred.
    /// </summary>
    IEnumerator rotateCameraToPosition(Vector3 finalForward)
    {
        cameraMoving = false;
        cameraZooming = true;
        Vector3 pointOrigin = mainCameraFocusPoint;
        Vector3 originalForward = mainCam.transform.forward.normalized;
        float time = 0.5f;
        float i = 0f;
        float rate = 1f / time;
        // 300 is the distance used for an orthographic camera, which matches the offset used in
        // updateCamPosition. A perspective camera uses the height for the current zoom level
        // instead.
        float dist = 300f;
        if (!mainCam.orthographic)
        {
            dist = zoomLevel == cameraZoom.tactic ? zoomHeights[1] : zoomLevel == cameraZoom.close ? zoomHeights[0] : zoomHeights[2];
        }
        while (i < 1f)
        {
            i += Time.deltaTime * rate;
            mainCam.gameObject.transform.forward = Vector3.Lerp(originalForward, finalForward, i);  
            mainCam.gameObject.transform.position = pointOrigin + mainCam.gameObject.transform.forward.normalized * dist * -1f;
            yield return null;         
        }
        cameraZooming = false;
    }
    

    /// <summary>
    /// Same orbit as rotateCameraToPosition, but it blends full rotations with Quaternion.Lerp,
    /// which clamps at 1, so the final frame matches finalRotation.
    /// </summary>
    IEnumerator rotateCameraToPositionUpDown(Quaternion finalRotation)
    {
        cameraMoving = false;
        cameraZooming = true;
        Vector3 pointOrigin = mainCameraFocusPoint;
        Quaternion originalRot = mainCam.transform.rotation;
        float time = 0.5f;
        float i = 0f;
        float rate = 1f / time;
        float dist = 300f;
        if (!mainCam.orthographic)
        {
            dist = zoomLevel == cameraZoom.tactic ? zoomHeights[1] : zoomLevel == cameraZoom.close ? zoomHeights[0] : zoomHeights[2];
        }
        while (i < 1f)
        {
            i += Time.deltaTime * rate;
            mainCam.gameObject.transform.rotation = Quaternion.Lerp(originalRot, finalRotation, i);
            mainCam.gameObject.transform.position = pointOrigin + mainCam.gameObject.transform.forward * dist * -1f;
            yield return null;
        }
        cameraZooming = false;
    }

    /// <summary>
    /// Recentres the view on a world position. The camera keeps its current direction and its
    /// distance for the zoom level, and the new focus point is stored for later zooms and
    /// rotations.
    /// </summary>
    public void updateCamPosition(Vector3 position)
    {
        if (mainCam.orthographic)
        {
            mainCam.transform.position = position + (mainCam.transform.forward.normalized * -300);
            mainCameraFocusPoint = position;
        }
        else
        {
            float dist = zoomLevel == cameraZoom.tactic ? zoomHeights[1] : zoomLevel == cameraZoom.close ? zoomHeights[0] : zoomHeights[2];
            mainCam.transform.position = position + mainCam.transform.forward.normalized * dist * -1f;
            mainCameraFocusPoint = position;
        }
    }

    /// <summary>
    /// Casts up to 500 units along the view on the ground layer and returns the hit flattened to y
    /// = 0. A miss returns Vector3.zero.
    /// </summary>
    public Vector3 getCameraFocusPoint()
    {
        RaycastHit hit;
        if (Physics.Raycast(mainCam.transform.position, mainCam.transform.forward, out hit, 500f, groundLayer))
        {
            return new Vector3(hit.point.x, 0f, hit.point.z);
        }
        return Vector3.zero;
    }


    /// <summary>
    /// Destroys every active object tagged "reticule". Unity removes them at the end of the frame,
    /// not at once.
    /// </summary>
    void removeAllReticules()
    {
        GameObject[] reticules = GameObject.FindGameObjectsWithTag("reticule");
        foreach (GameObject ret in reticules)
        {
            Destroy(ret);
        }
    }

    /// <summary>
    /// A ship can be selected only if the current player owns it and its actionTaken flag is false.
    /// </summary>
    bool canSelectShip(GameObject target)
    {
        if (target.GetComponent<ShipProfile>().owner != currentPlayer || target.GetComponent<CurrentState>().actionTaken == true)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A ship can be targeted only if it is in availableTargets.
    /// </summary>
    public bool canTargetShip(GameObject target)
    {
        if (availableTargets.Contains(target))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Public entry that lets the AI select a ship through the same SelectShip path.
    /// </summary>
    public void AI_SelectShip(GameObject ship)
    {
        SelectShip(ship);
    }
}
