/*
 * Plays out the on-screen and turn-state side of weapon fire in a networked turn-based match:
 * plain shots with and without damage, lance and lightning-arc effects, the nova cannon's aiming,
 * scatter, brace prompts and blast damage, and a fading straight laser line. Photon RPCs pass
 * ships as view IDs, which every client resolves with PhotonView.Find before running the same
 * coroutine locally. Inside those coroutines, damage, camera and targeting steps run only offline
 * or on the client whose player ID equals currentPlayer.externalID, while waits and most effects
 * run on every client. Shared fields such as targettedShip, selectedWeapon, availableTargets,
 * novaShip and novaTemplate are read and reset along the way, and clearWeapons ends each shot so
 * the next selection starts empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : Photon.MonoBehaviour
{
    #region Shoot
    /// <summary>
    /// Runs on every client when a shot deals no damage, so the dice UI and weapon state reset
    /// everywhere while only the acting client rebuilds its targeting view.
    /// </summary>
    [PunRPC]
    void shootNoDamageRPC(int shootingShipViewID)
    {
        DiceUI.singleton.fadeAllDice(false);
        GameObject shootingShip = PhotonView.Find(shootingShipViewID).gameObject;
        // Offline there is a single client, so it always acts; online only the current player's
        // client resets reticule, buttons and camera.
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // The target can be a ship or an ordnance wave, each with its own reticule component,
            // chosen by tag; any other tag leaves the reticule untouched.
            if (targettedShip != null)
            {
                if (targettedShip.CompareTag("ship"))
                {
                    targettedShip.GetComponent<CurrentState>().deleteReticule();
                }
                else if (targettedShip.CompareTag("ordnanceWave"))
                {
                    targettedShip.GetComponent<OrdnanceWave>().deleteReticule();
                }
            }
            targettedShip = null;
            uiManager.switchToTargetButtons(false);

            // The camera returns to the shooter at tactic zoom before showTargets, which then
            // lists targets for the next weapon.
            updateCamPosition(shootingShip.transform.position);
            changeZoomLevel(cameraZoom.tactic, true);
            showTargets();
        }
        // These two steps sit outside the player check so that every client clears its weapon
        // selection and allows the next action.
        clearWeapons();
        canAct = true;
    }

    /// <summary>
    /// Damage resolution waits on dice display and dialogue, so the RPC only resolves both view IDs
    /// and hands them to a coroutine.
    /// </summary>
    [PunRPC]
    void shootWithDamageRPC(int shootingShipViewID, int targetShipViewID,int damage)
    {
        GameObject shootingShip = PhotonView.Find(shootingShipViewID).gameObject;
        GameObject targetShip = PhotonView.Find(targetShipViewID).gameObject;
        StartCoroutine(resolveDamageFromShoot(shootingShip, targetShip, damage));
    }

    IEnumerator resolveDamageFromShoot(GameObject shootingShip, GameObject targetShip, int damage)
    {
        // Captured before any damage is applied, so the examen dialogue camera can still centre on
        // where the target stood.
        Vector3 targetPosition = targetShip.transform.position;

        // True only when the target has a ShipProfile, belongs to the tyranid faction and is not
        // of the KRAKEN class; it gates the examen_15 dialogue below.
        bool tytyTuto = false;
        if (targetShip != null && targetShip.GetComponent<ShipProfile>() != null)
        {
            tytyTuto = targetShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids && targetShip.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN;
        }

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            // Both flags require a tyranid shooter: the first needs a lance, the second a battery.
            // The sixth argument is the negation of the first flag, so it is false only for a
            // tyranid lance. selectedWeapon must still be set here, because clearWeapons nulls it
            // only after the wait.
            bool defenseScreen = selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.lance && (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids);
            bool defenseBattery = selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.battery && (shootingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids);
            calculateDamage(targetShip, damage, selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.bombardment, defenseBattery,defenseScreen, !defenseScreen, shootingShip.transform.position - targetShip.transform.position, NumberOfSix);
        }
        // The 3-second pause keeps the dice results on screen before they fade on every client.
        yield return new WaitForSeconds(3f);
        DiceUI.singleton.fadeAllDice(false);
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            if (targettedShip != null)
            {
                targettedShip.GetComponent<CurrentState>().deleteReticule();
            }
            targettedShip = null;
            uiManager.switchToTargetButtons(false);

            // The dialogue object is renamed to "nothing" after use, so GameObject.Find fails on
            // later shots and the dialogue plays once per scene load.
            if(SceneManager.GetActiveScene().name == "examen_00" && GameObject.Find("dial_exam_blast") != null)
            {
                updateCamPosition(targetPosition);
                changeZoomLevel(cameraZoom.close, false);
                dialogueUI.displayDialogue(GameObject.Find("dial_exam_blast").GetComponent<Dialogue>());
                GameObject.Find("dial_exam_blast").name = "nothing";

                // Yields one frame at a time until the dialogue closes, so the camera stays on the
                // target until the player dismisses it.
                while (dialogueUI.dialogueDisplaying) { yield return null; }
            }else if(SceneManager.GetActiveScene().name == "examen_15" && tytyTuto && GameObject.Find("examen_tyranid_damaged") != null)
            {
                updateCamPosition(targetPosition);
                changeZoomLevel(cameraZoom.close, false);
                dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_damaged").GetComponent<Dialogue>());
                GameObject.Find("examen_tyranid_damaged").name = "nothing";

                while (dialogueUI.dialogueDisplaying) { yield return null; }
            }

            // Unity's object truth test is false for a destroyed object, so the camera only moves
            // back if the shooting ship still exists.
            if (shootingShip)
            {
                updateCamPosition(shootingShip.transform.position);
            }
            changeZoomLevel(cameraZoom.tactic, true);
            showTargets();
        }
        clearWeapons();
        canAct = true;
    }

    /// <summary>
    /// Resets the three selection fields and destroys every scene object tagged tempWeapon. It runs
    /// on all clients at the end of each shot.
    /// </summary>
    private void clearWeapons()
    {
        selectedWeapon = null;
        selectedWeaponButton = null;
        selectedWeapons.Clear();

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("tempWeapon"))
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// The coroutine runs on the coroutineHolder component, so stopping coroutines on this
    /// GameManager does not cut the lance animation short.
    /// </summary>
    void createLanceLaser(GameObject lance, GameObject target)
    {
        gameObject.GetComponent<coroutineHolder>().StartCoroutine(lanceLaserAnim(lance, target));
    }

    IEnumerator lanceLaserAnim(GameObject lance, GameObject target)
    {
        GCLineRenderer line = lance.GetComponent<GCLineRenderer>();
        // The point list is rebuilt on each firing: it starts at the lance and ends at a target
        // point chosen by the target's tag.
        line.points.Clear();

        line.points.Add(lance.transform.position);
        if (target.CompareTag("ship"))
        {
            line.points.Add(target.transform.Find("modele3D").position);
        }
        else if (target.CompareTag("ordnanceWave"))
        {
            // For a wave, the end point is the modele3D child of its first ordnance, so the wave
            // needs at least one entry in ordnances.
            line.points.Add(target.GetComponent<OrdnanceWave>().ordnances[0].transform.Find("modele3D").position);
        }
        else
        {
            // For an unknown tag both points sit on the lance, giving a zero-length line that
            // still fades in and out.
            line.points.Add(lance.transform.position);
        }

        // Alpha rises by 3 × deltaTime per frame and reaches 1 in about a third of a second; at 60
        // fps each step is about 0.05, so roughly 21 frames. The line then holds for 0.2 s and
        // fades at the same rate, so the last value set is slightly below zero.
        float timer = 0f;
        while (timer <= 1f)
        {
            timer += Time.deltaTime * 3f;
            line.color = new Color(1, 1, 1, timer);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        timer = 1f;
        while (timer >= 0f)
        {
            timer -= Time.deltaTime * 3f;
            line.color = new Color(1, 1, 1, timer);
            yield return null;
        }
    }
    #endregion
    #region Lightning Arc
    /// <summary>
    /// Raises lightningFirepower up to lightningFirepowerMax inclusive, and refreshes the text only
    /// when the value changes.
    /// </summary>
    public void PlusLightningArc()
    {
        if (lightningFirepower < lightningFirepowerMax)
        {
            lightningFirepower++;
            shipUI.displayLightningArcText(lightningGO);
        }
    }
    /// <summary>
    /// Lowers lightningFirepower but never below zero, refreshing the text only on a change.
    /// </summary>
    public void MinusLightningArc()
    {
        if (lightningFirepower > 0)
        {
            lightningFirepower--;
            shipUI.displayLightningArcText(lightningGO);
        }
    }
    void createLightningArcFX(GameObject arc, GameObject target)
    {
        gameObject.GetComponent<coroutineHolder>().StartCoroutine(lightningArcAnim(arc, target));
    }

    IEnumerator lightningArcAnim(GameObject arc, GameObject target)
    {
        // Snaps the arc back to its parent's origin so each firing starts at the emitter, even if
        // an earlier run left it elsewhere.
        arc.transform.localPosition = Vector3.zero;

        // Play is called only on a stopped system, so a system that is still playing keeps running
        // rather than restarting.
        if (arc.GetComponent<ParticleSystem>().isStopped)
        {
            arc.GetComponent<ParticleSystem>().Play();
        }
        yield return new WaitForSeconds(2f);

        Vector3 nextPos = Vector3.zero;
        // The target point is the first child's position, read once, so the arc heads for where
        // that child was after the 2-second charge.
        Vector3 targetPos = target.transform.GetChild(0).position;
        float timer = 0;
        // Moves at 40 units per second until it arrives or 2 s pass. A point 100 units away is
        // never reached: after 2 s the arc has covered about 80 units and stops there.
        while (nextPos != targetPos && timer < 2f)
        {
            nextPos = Vector3.MoveTowards(arc.transform.position, targetPos, 40f * Time.deltaTime);
            arc.transform.position = nextPos;
            timer += Time.deltaTime;
            yield return null;
        }

        // Stops the particles and returns the arc to its parent's origin, ready for the next call.
        arc.GetComponent<ParticleSystem>().Stop();
        arc.transform.localPosition = Vector3.zero;
    }
    #endregion
    #region Nova cannon
    /// <summary>
    /// Aims the nova cannon: it requires both selectedWeapon and novaShip, and otherwise returns
    /// without changing anything.
    /// </summary>
    public void prepareNovaCannon()
    {
        if (!selectedWeapon || !novaShip)
        {
            return;
        }

        changeZoomLevel(cameraZoom.strategic, false);
        removeTargets();
        hideRangeLines(true);
        shipUI.displayVal(false);

        // Candidates are drawn from every player's units except those of currentPlayer.
        availableTargets.Clear();
        foreach (GCPlayer gp in players)
        {
            if (gp == currentPlayer)
            {
                continue;
            }
            foreach(GameObject go in gp.units)
            {
                float distance = Vector3.Distance(novaShip.transform.position, go.transform.position);

                // InverseTransformPoint expresses the unit in novaShip's local space, so Atan2(x,
                // z) is its bearing from the ship's bow in degrees. A unit at local (10, 0, 10) is
                // at 45° and kept; one at (10, 0, 5) is at about 63° and rejected.
                Vector3 dir = novaShip.transform.InverseTransformPoint(go.transform.position);
                float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;

                // A unit is kept only if it lies 30 to 150 units away, within 45° either side of
                // the bow, and passes outOfView.
                if (distance >= 30 && distance <= 150f && angle <= 45 && angle >= -45 && !outOfView(novaShip, go, distance))
                {
                    availableTargets.Add(go);
                }
            }
        }

        // With several candidates they are sorted nearest first and the nearest becomes
        // targettedShip; with none, targettedShip keeps its previous value.
        if (availableTargets.Count > 1)
        {
            availableTargets.Sort(
                (GameObject ship1, GameObject ship2) => Vector3.Distance(novaShip.transform.position, ship1.transform.position).CompareTo(Vector3.Distance(novaShip.transform.position, ship2.transform.position))
            );
            targettedShip = availableTargets[0];
        }
        else if(availableTargets.Count == 1)
        {
            targettedShip = availableTargets[0];
        }

        // The guide line to the nearest candidate is skipped for a ship with shootAnywhere. Both
        // ends are shifted 0.05 units toward the stern, and the renderer must already hold two
        // points.
        if (availableTargets.Count > 0 && availableTargets[0] != null && !novaShip.GetComponent<CurrentState>().shootAnywhere)
        {
            linesToTarget.SetActive(true);
            linesToTarget.transform.GetChild(0).gameObject.SetActive(true);
            GCLineRenderer line = linesToTarget.transform.GetChild(0).gameObject.GetComponent<GCLineRenderer>();

            line.points[0] = novaShip.transform.position + novaShip.transform.forward * -0.05f;
            line.points[1] = availableTargets[0].transform.position + novaShip.transform.forward * -0.05f;
        }

        novaTemplate.SetActive(true);
        // The template starts 32.5 units straight ahead, just beyond the 30-unit minimum, and
        // drawNovaLines reads this position for the colour of its forbidden line.
        novaTemplate.transform.position = novaShip.transform.position + novaShip.transform.forward * 32.5f;
        drawNovaLines();

        // Each weapon object is switched on, and the particle system and audio source on its first
        // child are started.
        foreach (GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
        {
            go.SetActive(true);
            go.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            go.transform.GetChild(0).GetComponent<AudioSource>().Play();
        }

        // In examen_01 the dialogue plays once, through the rename; for examID 21 dial_nova is
        // shown on every preparation, since it is not renamed.
        if (mode.gameModeVar == gameMode.EGameMode.examen)
        {
            if (SceneManager.GetActiveScene().name == "examen_01" && GameObject.Find("dial_exam_ltd_nova") != null)
            {
                dialogueUI.displayDialogue(GameObject.Find("dial_exam_ltd_nova").GetComponent<Dialogue>());
                GameObject.Find("dial_exam_ltd_nova").name = "nothing";
            }
        }
        if (mode.gameModeVar == gameMode.EGameMode.examen && examID == 21)
        {
            dialogueUI.displayDialogue(GameObject.Find("dial_nova").GetComponent<Dialogue>());
        }
    }

    /// <summary>
    /// Starts novaShoot by its string name with novaShip as the argument, skipping the RPC path so
    /// it runs on this client only.
    /// </summary>
    public void AI_novaShoot()
    {
        StartCoroutine("novaShoot", novaShip);
    }

    [PunRPC]
    void novaShootRPC(int shootingShipViewID)
    {
        GameObject shootingShip = PhotonView.Find(shootingShipViewID).gameObject;
        StartCoroutine(novaShoot(shootingShip));
    }

    /// <summary>
    /// Fires the nova: the acting client may scatter the template and send its final spot to the
    /// others, then every client collects hits, waits for brace decisions, plays the blast, applies
    /// damage on the acting client, and restores the turn UI.
    /// </summary>
    IEnumerator novaShoot(GameObject shootingShip)
    {
        removeTargets();
        hideRangeLines(true);
        if(shipUI != null)
        {
            shipUI.hideAllSubs();
        }
        
        availableTargets.Clear();

        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            selectedWeapon.GetComponent<ShipWeapon>().weaponShot = true;
            // Random.Range with integers excludes the upper bound, so it returns 1, 2 or 3, and
            // the template stays where it was aimed one time in three.
            bool stayHere = UnityEngine.Random.Range(1, 4) == 3;
            // In examen mode, examID below 6 never scatters and examID 6 always scatters; other
            // exams keep the random roll.
            if (mode.gameModeVar == gameMode.EGameMode.examen)
            {
                if (examID < 6)
                {
                    stayHere = true;
                }else if(examID == 6)
                {
                    stayHere = false;
                }
            }
            if (!stayHere)
            {
                // The number of dispersion dice depends on the template's distance from the
                // shooter. Above 60 units it is 3, above 45 it is 2, and from 30 it is 1. At 50
                // units it is 2. Below 30 the coroutine ends here, and nothing after this point
                // runs on this client.
                float templateRange = Vector3.Distance(shootingShip.transform.position, novaTemplate.transform.position);
                int dispersionDice = 0;
                if (templateRange > 60)
                {
                    dispersionDice = 3;
                }
                else if (templateRange > 45)
                {
                    dispersionDice = 2;
                }
                else if (templateRange >= 30)
                {
                    dispersionDice = 1;
                }
                else
                {
                    yield break;
                }
                // templateRange is reused to hold the scatter distance returned by
                // Dice.cumulatedDices; if that call returns 8, the template moves 8 units.
                templateRange = Dice.cumulatedDices(6, dispersionDice);
                if (mode.gameModeVar == gameMode.EGameMode.examen && examID == 6)
                {
                    templateRange = 10f;
                }
                // The integer overload gives whole degrees from -180 to 179, turning world forward
                // into a random direction on the horizontal plane.
                Vector3 scatterDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(-180, 180), Vector3.up) * Vector3.forward;

                float temp = 0f;
                Vector3 initTransform = novaTemplate.transform.position;
                Vector3 destination = novaTemplate.transform.position + scatterDirection.normalized * templateRange;
                // Slides the template over about half a second. On the last frame temp / 0.5 can
                // exceed 1, but Vector3.Lerp clamps t, so the template ends exactly at the
                // destination.
                while (temp <= 0.5f)
                {
                    temp += Time.deltaTime;
                    novaTemplate.transform.position = Vector3.Lerp(initTransform, destination, temp / 0.5f);
                    yield return null;
                }
            }
        }
        // The scatter is random and happens only on the acting client, so online its final
        // position is sent to the other clients before the hit check.
        if (!PhotonNetwork.offlineMode && PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            gameObject.GetPhotonView().RPC("showNovaTemplate", PhotonTargets.Others, novaTemplate.transform.position);
        }
        yield return new WaitForSeconds(1f);

        availableTargets.Clear();

        // Any collider within 2.5 units of the template centre is considered; only those tagged
        // ship or ordnance are used.
        Collider[] novaHit = Physics.OverlapSphere(novaTemplate.transform.position, 2.5f); // Check if Ship collider is hitting the sphere
        foreach (Collider col in novaHit)
        {
            if (col.gameObject.CompareTag("ship") && !availableTargets.Contains(col.gameObject))
            {
                float distance = Vector3.Distance(novaTemplate.transform.position, col.gameObject.transform.position);
                // A ship whose collider touches the sphere but whose centre lies farther than 2.5
                // plus half its baseSize is skipped. With a baseSize of 2, the centre must be
                // within 3.5 units.
                if (col.gameObject.GetComponent<ShipProfile>() != null && distance > 2.5f + col.gameObject.GetComponent<ShipProfile>().baseSize / 2f) { continue; }
                availableTargets.Add(col.gameObject);
            }
            else if (col.gameObject.CompareTag("ordnance") && !availableTargets.Contains(col.gameObject.GetComponent<OrdnanceProfile>().wave))
            {
                availableTargets.Add(col.gameObject.GetComponent<OrdnanceProfile>().wave);
            }
        }
        List<GameObject> shipsToDamage = new List<GameObject>();
        foreach (GameObject target in availableTargets)
        {
            // Only owned, non-hulk ships without the sepulchreOrder critical can brace;
            // decisionBrace is reset first, so a stale choice from an earlier prompt has no
            // effect.
            if (target.CompareTag("ship") && !target.GetComponent<ShipProfile>().isHulk && target.GetComponent<ShipProfile>().owner != null && !target.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.sepulchreOrder))
            {
                target.GetComponent<ShipProfile>().owner.decisionBrace = false;
                // A prompt is skipped for KRAKEN-class ships, ships already under braceForImpact,
                // and ships whose failedBraceAgainst is this shooter.
                if (target.GetComponent<ShipProfile>().ShipClass != ShipProfile.shipClass.KRAKEN && target.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact && target.GetComponent<CurrentState>().failedBraceAgainst != shootingShip && !target.GetComponent<ShipProfile>().isHulk)
                {
                    target.GetComponent<ShipProfile>().owner.hasToTakeDecision = true;
                    braceShip = target;
                    target.GetComponent<CurrentState>().setReticule(orangeColor);
                    updateCamPosition((target.transform.position + target.transform.Find("modele3D").position) / 2f);
                    string braceMessage = target.GetComponent<ShipProfile>().shipName + " " + ScriptLocalization.UI.novaBrace;
                    // Offline, or on the owner's client, the localized brace question is shown;
                    // every other client shows a waiting panel instead.
                    if (PhotonNetwork.offlineMode)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else if (target.GetComponent<ShipProfile>().owner.externalID == PhotonNetwork.player.ID)
                    {
                        uiManager.switchBrace(true, braceMessage);
                    }
                    else
                    {
                        uiManager.switchWaiting(true);
                    }

                    // Yields one frame at a time until the owner's hasToTakeDecision flag is
                    // cleared, so ships are prompted one after another.
                    while (target.GetComponent<ShipProfile>().owner.hasToTakeDecision)
                    {
                        yield return null;
                    }
                    uiManager.switchWaiting(false);
                }
                // If the owner chose to brace, an extra 1.6 s passes before the reticule is
                // removed.
                if (target.GetComponent<ShipProfile>().owner.decisionBrace) { yield return new WaitForSeconds(1.6f); }
                target.GetComponent<CurrentState>().deleteReticule();
            }
            // Every listed target ends up here, whether or not it was prompted, including ordnance
            // waves.
            shipsToDamage.Add(target);
        }

        // The template is hidden, but its position is still used below for the camera, the
        // explosion and the damage distances.
        novaTemplate.SetActive(false);
        if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
        {
            foreach (GameObject go in selectedWeapon.GetComponent<ShipWeapon>().weaponObjects)
            {
                go.SetActive(false);
            }
        }
        updateCamPosition(novaTemplate.transform.position);
        changeZoomLevel(cameraZoom.tactic, false);
        // The blast effect is loaded from Resources on each shot and placed 2 units above the
        // template centre.
        GameObject tempExp = Instantiate(Resources.Load<GameObject>("explosions/FX_nova"));
        tempExp.transform.position = novaTemplate.transform.position + Vector3.up * 2;

        yield return new WaitForSeconds(2);

        // With no target hit, only the acting client places blast markers at the impact point.
        if (shipsToDamage.Count == 0)
        {
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                instantiateBlastMarkersAtPosition(novaTemplate.transform.position);
            }
        }

        foreach (GameObject target in shipsToDamage)
        {
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                // A wave, or a ship that is only grazed, takes 1 damage. A ship whose centre lies
                // within 0.6 plus half its baseSize takes the Dice.cumulatedDices result instead;
                // with a baseSize of 2 that is within 1.6 units.
                int damage = 1;
                if (target.CompareTag("ship") && Vector3.Distance(novaTemplate.transform.position, target.transform.position) <= 0.6f + target.GetComponent<ShipProfile>().baseSize / 2f)
                {
                    damage = Dice.cumulatedDices(6, 1);
                }
                // The direction passed is from the target to the template centre with the
                // template's height set to zero.
                calculateDamage(target, damage, false, false, false, true, new Vector3(novaTemplate.transform.position.x, 0, novaTemplate.transform.position.z) - target.transform.position, 0);
            }

            // Every client waits half a second per target, so the damage steps stay paced on all
            // screens.
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(1);

        DiceUI.singleton.fadeAllDice(false);

        clearWeapons();


        shootingShip.GetComponent<CurrentState>().startedFire = true;

        // The first time this runs on the acting client, the next button switches to
        // nextSprites[1], with nextSprites[2] for the disabled state. Setting the flag keeps it
        // from being rebuilt.
        if (!nextTurnButton)
        {
            if (PhotonNetwork.offlineMode || PhotonNetwork.player.ID == currentPlayer.externalID)
            {
                nextButtonUI.GetComponent<Image>().sprite = nextSprites[1];
                SpriteState nextState = new SpriteState();
                nextState.highlightedSprite = nextSprites[1];
                nextState.pressedSprite = nextSprites[1];
                nextState.disabledSprite = nextSprites[2];
                nextButtonUI.GetComponent<Button>().spriteState = nextState;
                nextTurnButton = true;
            }
        }

        uiManager.switchToNova(false);

        updateCamPosition(shootingShip.transform.position);
        rangeLinesObject.SetActive(true);
        showTargets();
    }

    /// <summary>
    /// Called on the other clients with the final template position, so they show the same impact
    /// point before their own hit check.
    /// </summary>
    [PunRPC]
    void showNovaTemplate(Vector3 position)
    {
        novaTemplate.SetActive(true);
        novaTemplate.transform.position = position;
        updateCamPosition(position);
        changeZoomLevel(cameraZoom.tactic, false);
    }

    /// <summary>
    /// Hides the template on the receiving client and restores its range lines and target markers.
    /// </summary>
    [PunRPC]
    void hideNovaTemplate()
    {
        novaTemplate.SetActive(false);
        rangeLinesObject.SetActive(true);
        showTargets();
    }

    /// <summary>
    /// Draws the nova firing guides around novaShip: two edge lines, arcs at 30, 45, 60 and 150
    /// units, and a line to the template coloured by outOfView.
    /// </summary>
    void drawNovaLines()
    {
        GCLineRenderer lineRight = novaTemplate.transform.Find("LineRight").gameObject.GetComponent<GCLineRenderer>();
        GCLineRenderer lineLeft = novaTemplate.transform.Find("LineLeft").gameObject.GetComponent<GCLineRenderer>();
        GCLineRenderer lineDefaultLimit = novaTemplate.transform.Find("LineShort").gameObject.GetComponent<GCLineRenderer>();
        GCLineRenderer lineDefaultMedium = novaTemplate.transform.Find("LineMedium").gameObject.GetComponent<GCLineRenderer>();
        GCLineRenderer lineDefaultLong = novaTemplate.transform.Find("LineLong").gameObject.GetComponent<GCLineRenderer>();
        GCLineRenderer lineLimit = novaTemplate.transform.Find("LineLimit").gameObject.GetComponent<GCLineRenderer>();

        Vector3 centerPosition = novaShip.transform.position;

        Vector3 startRight, startLeft, end;
        // The edge lines run from 30 to 150 units at 45° either side of the bow, matching the
        // limits used in prepareNovaCannon.
        startRight = (Quaternion.AngleAxis(45, Vector3.up) * novaShip.transform.forward).normalized;
        lineRight.points[0] = centerPosition + startRight * 30;
        lineRight.points[1] = centerPosition + startRight * 150;

        startLeft = (Quaternion.AngleAxis(-45, Vector3.up) * novaShip.transform.forward).normalized;
        lineLeft.points[0] = centerPosition + startLeft * 30;
        lineLeft.points[1] = centerPosition + startLeft * 150;

        // (π/2) / 0.01 is about 157.08, truncated to 157, plus one gives 158 points per arc,
        // spaced 0.01 rad apart across 90°.
        float angleStep = ((Mathf.PI / 2) / 0.01f);
        int angleStepInt = (int)angleStep;
        angleStepInt += 1;

        Vector3 point;
        float radius = 30f;

        lineDefaultLimit.points.Clear();
        // Turns the ship's heading into a signed angle from world forward, in radians, using the
        // sign of the cross product's y component.
        float initAngle = Vector3.Angle(novaShip.transform.forward, Vector3.forward); // angle entre X(for forward) et notre objet
        initAngle *= Mathf.Sign(Vector3.Cross(novaShip.transform.forward, Vector3.forward).y);
        initAngle *= Mathf.Deg2Rad;
        // Each loop adds 0.01 before its first point, so the arc runs from π/4 + initAngle to
        // about 3π/4 + initAngle. For a ship facing +x, initAngle is -π/2, so the arc spans -π/4
        // to π/4 and is centred on +x, straight ahead.
        float angle = (Mathf.PI / 4) - 0.01f + initAngle;

        for (int i = 0; i < angleStepInt; i++)
        {
            angle += 0.01f;
            float x = radius * Mathf.Cos(angle);
            float z = radius * Mathf.Sin(angle);
            x += centerPosition.x;
            z += centerPosition.z;

            // Arc points are placed at height zero whatever the ship's height.
            point = new Vector3(x, 0, z);
            lineDefaultLimit.points.Add(point);
        }

        radius = 45f;
        lineDefaultMedium.points.Clear();
        angle = (Mathf.PI / 4) - 0.01f + initAngle;

        for (int i = 0; i < angleStepInt; i++)
        {
            angle += 0.01f;
            float x = radius * Mathf.Cos(angle);
            float z = radius * Mathf.Sin(angle);
            x += centerPosition.x;
            z += centerPosition.z;

            point = new Vector3(x, 0, z);
            lineDefaultMedium.points.Add(point);
        }

        radius = 60f;
        lineDefaultLong.points.Clear();
        angle = (Mathf.PI / 4) - 0.01f + initAngle;

        for (int i = 0; i < angleStepInt; i++)
        {
            angle += 0.01f;
            float x = radius * Mathf.Cos(angle);
            float z = radius * Mathf.Sin(angle);
            x += centerPosition.x;
            z += centerPosition.z;

            point = new Vector3(x, 0, z);
            lineDefaultLong.points.Add(point);
        }

        radius = 150f;
        lineLimit.points.Clear();
        angle = (Mathf.PI / 4) - 0.01f + initAngle;

        for (int i = 0; i < angleStepInt; i++)
        {
            angle += 0.01f;
            float x = radius * Mathf.Cos(angle);
            float z = radius * Mathf.Sin(angle);
            x += centerPosition.x;
            z += centerPosition.z;

            point = new Vector3(x, 0, z);
            lineLimit.points.Add(point);
        }

        novaTemplate.transform.Find("LineForbidden").gameObject.SetActive(true);
        GCLineRenderer lineForbidden = novaTemplate.transform.Find("LineForbidden").gameObject.GetComponent<GCLineRenderer>();
        lineForbidden.points.Clear();
        lineForbidden.points.Add(novaShip.transform.position);
        lineForbidden.points.Add(novaTemplate.transform.position);
        // The forbidden line turns red when outOfView rejects the template position, and blue
        // otherwise.
        if (outOfView(novaShip, novaTemplate, (novaShip.transform.position - novaTemplate.transform.position).magnitude))
        {
            lineForbidden.color = Color.red;
        }
        else
        {
            lineForbidden.color = blueColor;
        }
    }
    #endregion

    #region Armageddon Beams
    /// <summary>
    /// Starts armageddonShoot by its string name with novaShip as the argument, bypassing the RPC
    /// so it runs on this client only.
    /// </summary>
    public void AI_armageddonShoot()
    {
        StartCoroutine("armageddonShoot", novaShip);
    }

    public void shootArmageddon()
    {
        // PhotonTargets.All includes the sender, so the shooting client also runs
        // armageddonShootRPC for currentUnit.
        gameObject.GetPhotonView().RPC("armageddonShootRPC", PhotonTargets.All, currentUnit.GetPhotonView().viewID);
    }

    [PunRPC]
    void armageddonShootRPC(int shootingShipViewID)
    {
        GameObject shootingShip = PhotonView.Find(shootingShipViewID).gameObject;
        StartCoroutine(armageddonShoot(shootingShip));
    }

    IEnumerator AnimPKLasers(GCLineRenderer line)
    {
        line.points.Clear();
        line.points.Add(line.transform.position);
        line.points.Add(line.transform.position + line.transform.forward * 90f);

        float timer = 0f;
        while (timer <= 1f)
        {
            timer += Time.deltaTime * 3f;
            line.color = new Color(1, 1, 1, timer);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        timer = 1f;
        while (timer >= 0f)
        {
            timer -= Time.deltaTime * 3f;
            line.color = new Color(1, 1, 1, timer);
            yield return null;
        }
    }
    #endregion
}
