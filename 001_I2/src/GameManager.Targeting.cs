/*
 * Runs the targeting and firing flow for the unit whose turn it is. It builds the ordnance button
 * total, draws animated lines from each shooting ship to its targets, selects a target and mirrors
 * that choice to other clients over Photon, works out a weapon's two dice values against a target,
 * and fires through an RPC that every client runs. The availableTargets and squadronsTargetted
 * lists feed displayRangeLines and are emptied by removeTargets. The linesToTarget children form a
 * pool whose active lines are kept together at the front. shootOnTarget sends the weapon's stats
 * values, as getWeaponStats writes them, so all clients resolve the shot with the same numbers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Adds one weapon's ordnance to the shared ordnance button, for human players only. The first
    /// call that finds the button inactive resets its linked weapon and total; later calls add to
    /// the total. The total is capped at ordnanceLimit() minus ordnanceCount(). Example: limit 6
    /// and count 2 leave 4. A first weapon with Force 3 shows 3 in white, and a second with Force 2
    /// gives min(5, 4) = 4 in red.
    /// </summary>
    private void createOrdnanceButton(GameObject weapon, GameObject shootingShip)
    {
        if (!currentPlayer.human)
            return;

        shipUI.displaySpecialWeapons();
        // The armageddon button is always hidden here, whichever branch follows.
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("armageddon").gameObject.SetActive(false);
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(true);
        shipUI.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);

        // A weapon that must reload or has already fired shows the ordnance button disabled and
        // adds nothing to the total or the linked weapons.
        if (weapon.GetComponent<ShipWeapon>().needReload || weapon.GetComponent<ShipWeapon>().weaponShot)
        {
            shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.SetActive(true);
            shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").gameObject.SetActive(true);
            shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<Button>().interactable = false;
        }
        else // available
        {
            int ordnanceAvailable = currentPlayer.ordnanceLimit() - currentPlayer.ordnanceCount();
            
            // The button's active state marks whether this is the first weapon of the batch.
            // targetShip deactivates the button, so a new selection starts the total again from
            // zero.
            if (!shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.activeSelf)
            {
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.SetActive(true);
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").gameObject.SetActive(true);
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<Button>().interactable = true;
                // linkedWeapon keeps only the first weapon, while linkedWeapons collects every
                // weapon added to the button.
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<weaponUI>().linkedWeapon = weapon;
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<weaponUI>().linkedWeapons.Add(weapon);

                int ordnanceCount = weapon.GetComponent<ShipWeapon>().Force;
                // Mathf.Min keeps the shown count within what the player can still launch.
                int ordnanceCountFinal = Mathf.Min(ordnanceCount, ordnanceAvailable);
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().text = ordnanceCountFinal.ToString();
                // Red signals that the weapons could launch more than the remaining allowance.
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().color = ((ordnanceCountFinal < ordnanceCount) ? Color.red : Color.white);
            }
            else
            {
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<weaponUI>().linkedWeapons.Add(weapon);
                // The running total is read back from the label text, so that text must hold only
                // the integer written by an earlier call.
                int ordnanceCount = int.Parse(shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().text);
                ordnanceCount += weapon.GetComponent<ShipWeapon>().Force;
                // The stored value is the capped one, so later additions start from the cap. For
                // example, 4 + 1 is capped back to 4.
                int ordnanceCountFinal = Mathf.Min(ordnanceCount, ordnanceAvailable);

                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().text = ordnanceCountFinal.ToString();
                shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().color = ((ordnanceCountFinal < ordnanceCount) ? Color.red : Color.white);

            }
        }
    }

    /// <summary>
    /// Undoes the current targeting. It clears the targettedBy lists on targets and on ships
    /// targeted by each squadron, unlinks weapons from the ordnance and torpedo buttons, empties
    /// both target lists, removes reticules and hides the sub-panels.
    /// </summary>
    public void removeTargets()
    {
        // Stopping by string name works because displayRangeLines starts this coroutine by name.
        // It keeps the coroutine from setting reticules on targets after they are cleared.
        StopCoroutine("traceRangeLines");
        foreach (GameObject target in availableTargets)
        {
            // Unity's bool conversion is false for destroyed objects, so targets destroyed since
            // they were listed are skipped.
            if (target)
                if (target.CompareTag("ship"))
                {
                    target.GetComponent<CurrentState>().targettedBy.Clear();
                    target.GetComponent<CurrentState>().targettedByShips.Clear();
                }
                else if (target.CompareTag("ordnanceWave"))
                {
                    target.GetComponent<OrdnanceWave>().targettedBy.Clear();
                    target.GetComponent<OrdnanceWave>().targettedByShips.Clear();
                }
        }

        foreach (GameObject squad in squadronsTargetted)
        {
            if (squad != null)
            {
                foreach (GameObject ship in squad.GetComponent<Squadron>().targettedShips)
                {
                    if (ship != null)
                    {
                        ship.GetComponent<CurrentState>().targettedBy.Clear();
                        ship.GetComponent<CurrentState>().targettedByShips.Clear();
                    }
                }
                // Clearing the squadron's own list after its ships drops the links in both
                // directions.
                squad.GetComponent<Squadron>().targettedShips.Clear();
            }
        }

        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<weaponUI>().linkedWeapon = null;
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();

        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe").gameObject.GetComponent<weaponUI>().linkedWeapon = null;
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe").gameObject.GetComponent<weaponUI>().linkedWeapons.Clear();

        // The lists are emptied only after every entry has been reset, since the loops above read
        // them.
        availableTargets.Clear();
        squadronsTargetted.Clear();
        removeAllReticules();

        shipUI.hideAllSubs();
    }

    /// <summary>
    /// Draws one line for each pair of target and shooting ship, then starts the trace animation. i
    /// counts pairs and indexes the linesToTarget pool. Existing children are reused and new ones
    /// are created only when the pool runs short.
    /// </summary>
    public void displayRangeLines()
    {
        // The current unit's ranges are shown together with the lines. hideRangeLines hides them
        // again by default.
        showRanges(currentUnit);
        
        linesToTarget.SetActive(true);
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(true);
        
        int i = 0;

        GCLineRenderer lineRenderer;
        
        foreach (GameObject target in availableTargets)
        {
            if (target.CompareTag("ship"))
            {
                foreach (GameObject shootingShip in target.GetComponent<CurrentState>().targettedByShips)
                {
                    // The pool is reused from the first child. With 2 children and 3 pairs, pairs
                    // 0 and 1 reuse children 0 and 1, and pair 2 creates a third.
                    if (linesToTarget.transform.childCount > i)
                    {
                        linesToTarget.transform.GetChild(i).gameObject.SetActive(true);
                        lineRenderer = (linesToTarget.transform.GetChild(i).gameObject.GetComponent<GCLineRenderer>());
                        // The 0.05 offset along each object's up axis lifts both ends slightly
                        // above the ships.
                        linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().origin = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                        linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().destination = target.transform.position + target.transform.up * 0.05f;
                    }
                    else
                    {
                        GameObject lineTarget = Instantiate(Resources.Load<GameObject>("UI/lineTarget"));
                        lineTarget.transform.SetParent(linesToTarget.transform);
                        // The new line is placed first, which keeps every active line ahead of the
                        // inactive ones. traceRangeLines and hideRangeLines stop at the first
                        // inactive child and rely on this.
                        lineTarget.transform.SetAsFirstSibling();
                        lineRenderer = (lineTarget.GetComponent<GCLineRenderer>());
                        lineTarget.GetComponent<lineTargetDestination>().origin = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                        lineTarget.GetComponent<lineTargetDestination>().destination = target.transform.position + target.transform.up * 0.05f;
                    }

                    // Both points start at the shooter, so the line begins at zero length and
                    // traceRangeLines stretches points[1] toward the target.
                    lineRenderer.points[0] = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                    lineRenderer.points[1] = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                    i++;
                }
            }
            else if(target.CompareTag("ordnanceWave"))
            {
                foreach (GameObject shootingShip in target.GetComponent<OrdnanceWave>().targettedByShips)
                {
                    if (linesToTarget.transform.childCount > i)
                    {
                        linesToTarget.transform.GetChild(i).gameObject.SetActive(true);
                        lineRenderer = (linesToTarget.transform.GetChild(i).gameObject.GetComponent<GCLineRenderer>());
                        linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().origin = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                        linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().destination = target.transform.position + target.transform.up * 0.05f;
                    }
                    else
                    {
                        GameObject lineTarget = Instantiate(Resources.Load<GameObject>("UI/lineTarget"));
                        lineTarget.transform.SetParent(linesToTarget.transform);
                        lineTarget.transform.SetAsFirstSibling();
                        lineRenderer = (lineTarget.GetComponent<GCLineRenderer>());
                        lineTarget.GetComponent<lineTargetDestination>().origin = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                        lineTarget.GetComponent<lineTargetDestination>().destination = target.transform.position + target.transform.up * 0.05f;
                    }

                    lineRenderer.points[0] = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                    lineRenderer.points[1] = shootingShip.transform.position + shootingShip.transform.up * 0.05f;
                    i++;
                }
            }
        }
        // The coroutine is started by name so removeTargets can stop it with
        // StopCoroutine("traceRangeLines").
        StartCoroutine("traceRangeLines");
    }

    /// <summary>
    /// Grows each active line from its origin to its destination over about two thirds of a second.
    /// After that it marks every available target with the orange reticule.
    /// </summary>
    IEnumerator traceRangeLines()
    {
        // Let the lines trace themselves
        float timer = 0f;
        
        while (timer < 1f)
        {
            // At 1.5 per second the timer reaches 1 after about 0.67 s. A final value above 1 is
            // harmless, because Vector3.Lerp clamps t to 1 and the line ends exactly at the
            // destination.
            timer += Time.deltaTime * 1.5f;

            for (int i = 0; i < linesToTarget.transform.childCount; i++)
            {
                // The loop stops at the first inactive child, since active lines sit together at
                // the front of the pool.
                if (linesToTarget.transform.GetChild(i).gameObject.activeSelf)
                {
                    GCLineRenderer lineRenderer = (linesToTarget.transform.GetChild(i).gameObject.GetComponent<GCLineRenderer>());
                    lineRenderer.points[1] = Vector3.Lerp(linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().origin, linesToTarget.transform.GetChild(i).gameObject.GetComponent<lineTargetDestination>().destination, timer);
                }
                else
                    break;
            }
            // Yields once per frame, so each line advances by that frame's deltaTime.
            yield return null;
        }
        foreach (GameObject target in availableTargets)
        {
            if (target.CompareTag("ship"))
            {
                target.GetComponent<CurrentState>().setReticule(orangeColor);
            }
            else if(target.CompareTag("ordnanceWave"))
            {
                target.GetComponent<OrdnanceWave>().setReticule(orangeColor);
            }
        }
    }

    /// <summary>
    /// Hides the special weapons panel and every active line, and by default the range display as
    /// well. Passing false keeps the ranges visible.
    /// </summary>
    private void hideRangeLines(bool hideRange = true)
    {
        if (hideRange)
            hideRanges();

        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(false);
        for (int i = 0; i < linesToTarget.transform.childCount; i++)
        {
            // Only the leading active lines are deactivated, and the loop stops at the first
            // inactive child. They stay in the pool for displayRangeLines to reuse.
            if (linesToTarget.transform.GetChild(i).gameObject.activeSelf)
            {
                linesToTarget.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
                break;
        }

        linesToTarget.SetActive(false);
    }

    /// <summary>
    /// Selects a target for the current unit. It hides the special weapon buttons, stores
    /// targettedShip, moves the camera in close, opens the matching weapon panel, tells other
    /// clients over Photon and lets the events manager react.
    /// </summary>
    public void targetShip(GameObject target)
    {
        // Hide special uis
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("nova").gameObject.SetActive(false);
        // Hiding the ordnance button resets the first-weapon marker used by createOrdnanceButton.
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance").gameObject.SetActive(false);
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe").gameObject.SetActive(false);
        shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").gameObject.SetActive(false);

        targettedShip = target;
        showShipSelectedText(true, target);
        uiManager.switchToTargetButtons(true);
        // For ships, the camera centres on the midpoint between the root and its "modele3D" child.
        // Other targets use their own position.
        if(target.CompareTag("ship"))
            updateCamPosition((target.transform.position + target.transform.Find("modele3D").position) / 2f);
        else
            updateCamPosition((target.transform.position));
        changeZoomLevel(cameraZoom.close, false);
        
        shipUI.hideAllSubs();
        // The tag is checked first, so ShipProfile is read only for units that are not ordnance
        // waves. Squadron members get the squadron panel.
        if (currentUnit.CompareTag("ordnanceWave") || currentUnit.GetComponent<ShipProfile>().notInSquadron)
        {
            shipUI.showWeaponTarget(target);
        }
        else
        {
            shipUI.showWeaponTargetSquadron(target);
        }

        // PhotonTargets.Others skips this client, which has already applied the selection locally.
        // In offline mode no RPC is sent.
        if (!PhotonNetwork.offlineMode)
            photonView.RPC("targetSyncRPC", PhotonTargets.Others, currentUnit.GetPhotonView().viewID, target.GetPhotonView().viewID);

        if (eventsManager != null)
        {
            checkEventForTarget();
        }
    }

    /// <summary>
    /// Mirrors a target selection on other clients. It replaces all reticules with an orange one on
    /// the target and frames the shooter and target together at tactic zoom.
    /// </summary>
    [PunRPC]
    void targetSyncRPC(int shootingShipID, int targetShipViewID)
    {
        removeAllReticules();

        // Objects are resolved from Photon view IDs, since GameObject references cannot be sent
        // over the network.
        var target = PhotonView.Find(targetShipViewID).gameObject;
        var shootingShip = PhotonView.Find(shootingShipID).gameObject;

        targettedShip = target;
        if (target.CompareTag("ship"))
        {
            target.GetComponent<CurrentState>().setReticule(orangeColor);
        }
        else if(target.CompareTag("ordnanceWave"))
        {
            target.GetComponent<OrdnanceWave>().setReticule(orangeColor);
        }

        updateCamPosition((shootingShip.transform.position + target.transform.position) / 2f);
        changeZoomLevel(cameraZoom.tactic, false);
    }

    /// <summary>
    /// Writes a pair of values for the weapon against the target into both the shared stats array
    /// and the weapon's own stats. stats[0] is a count and stats[1] is a threshold; which one
    /// depends on the weapon type.
    /// </summary>
    public void getWeaponStats(GameObject target, GameObject weapon)
    {
        var weaponComponent = weapon.GetComponent<ShipWeapon>();

        switch (weaponComponent.type)
        {
            case ShipWeapon.weaponType.lance:
                // Lances and gauss weapons use their Force with 4, or 6 against ordnance waves.
                var dice4 = (target.CompareTag("ordnanceWave")) ? 6 : 4;
                stats[0] = weaponComponent.Force;
                stats[1] = dice4;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.gauss:
                var dice4_gauss = (target.CompareTag("ordnanceWave")) ? 6 : 4;
                stats[0] = weaponComponent.Force;
                stats[1] = dice4_gauss;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.battery:
                // The facing is measured from currentUnit, not from the weapon's owningShip.
                var sideBattery = sideShot(target, currentUnit);
                var dice5 = cannonage(target, weaponComponent.Force, sideBattery, weaponComponent.owningShip);
                // An ordnance wave gives 6. A shot into the front facing uses FrontArmor. Any
                // other facing uses Armor.
                var dice6 = (target.CompareTag("ordnanceWave")) ? 6 : (sideBattery == shipSide.front) ? target.GetComponent<ShipProfile>().FrontArmor : target.GetComponent<ShipProfile>().Armor;
                stats[0] = dice5;
                stats[1] = dice6;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.lightningarc:
                var sideLightning = sideShot(target, currentUnit);
                // Lightning arcs pass lightningFirepower and a fixed front facing to cannonage.
                // The armour value still follows the real facing.
                var dice5Lightning = cannonage(target, lightningFirepower, shipSide.front, weaponComponent.owningShip);
                var dice6Lightning = (target.CompareTag("ordnanceWave")) ? 6 : (sideLightning == shipSide.front) ? target.GetComponent<ShipProfile>().FrontArmor : target.GetComponent<ShipProfile>().Armor;
                stats[0] = dice5Lightning;
                stats[1] = dice6Lightning;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.bombardment:
                var sideBombardment = sideShot(target, currentUnit);
                var dice5b = cannonage(target, weaponComponent.Force, sideBombardment, weaponComponent.owningShip);
                // Bombardment always uses 4, whatever the target's facing or armour.
                var dice6b = 4;
                stats[0] = dice5b;
                stats[1] = dice6b;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.claws:
                stats[0] = 2;
                stats[1] = 4;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.tentacle:
                stats[0] = 1;
                stats[1] = 0;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            case ShipWeapon.weaponType.sepulchre:
                stats[0] = weaponComponent.Force;
                // Sepulchre compares Force against the target's LeaderShip value instead of
                // armour.
                stats[1] = target.GetComponent<ShipProfile>().LeaderShip;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;
            // Any weapon type not listed, including nova, falls back to 1 and 6.
            default:
                stats[0] = 1;
                stats[1] = 6;
                weaponComponent.stats[0] = stats[0];
                weaponComponent.stats[1] = stats[1];
                break;

        }
        

    }

    // returns the shot side of the target
    public shipSide aiSideShot(GameObject target, GameObject origin)
    {
        return sideShot(target, origin);
    }
    /// <summary>
    /// Returns which facing of the target the origin lies in. Missing objects and ordnance count as
    /// front.
    /// </summary>
    private shipSide sideShot(GameObject target, GameObject origin)
    {
        if ((!target) || (!origin))
            return shipSide.front;

        if (target.GetComponent<OrdnanceProfile>() != null)// ordnance has no side
            return shipSide.front;

        // The origin is converted into the target's local space, so the result follows the
        // target's rotation.
        Vector3 localPos = target.transform.InverseTransformPoint(origin.transform.position);
        // Atan2(x, z) measures the angle from the target's forward (z) axis, positive toward its
        // right (x). Height is ignored. Example: local (5, 0, 0) gives 90 (right), (0, 0, -5)
        // gives 180 (back) and (-5, 0, 5) gives -45.
        float angle = Mathf.Atan2(localPos.x, localPos.z) * Mathf.Rad2Deg;

        // Each boundary at ±45 belongs to front and each at ±135 to the side facings. Anything
        // beyond ±135 falls through to back.
        if (angle <= 45f && angle >= -45f)
            return shipSide.front;
        if (angle > 45f && angle <= 135f)
            return shipSide.right;
        if (angle < -45f && angle >= -135f)
            return shipSide.left;

        return shipSide.back;
    }

    /// <summary>
    /// Fires the selected weapon at targettedShip if the unit can act. Novas branch off to their
    /// own coroutine. Otherwise the targeting visuals are cleared, the weapons are marked as shot
    /// and shootProcess is run on every client.
    /// </summary>
    public void shootOnTarget()
    {
        if (!CanAct)
            return;

        if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.nova)
        {
            // Nova shots return right away, so they skip the weaponShot flags, the RPC and the
            // next-turn button update below.
            StartCoroutine(novaShoot(currentUnit));
            return;
        }
        shipUI.hideAllSubs();

        removeAllReticules();
        hideRangeLines();
        var newWeapon = selectedWeapon.GetComponent<ShipWeapon>();
        newWeapon.weaponShot = true;
        if(newWeapon.type == ShipWeapon.weaponType.lightningarc)
            lightningFirepowerShootedThisShip += lightningFirepower;

        foreach(GameObject weapon in selectedWeapons)
        {
                weapon.GetComponent<ShipWeapon>().weaponShot = true;
        }
        // PhotonTargets.All includes this client, so resolution runs here through the same RPC as
        // everywhere else. The stats are sent from the weapon so every client uses the sender's
        // values.
        photonView.RPC("shootProcess", PhotonTargets.All, currentUnit.GetPhotonView().viewID, targettedShip.GetPhotonView().viewID, newWeapon.stats[0], newWeapon.stats[1]);
        
        if (selectedWeaponButton)
            selectedWeaponButton.GetComponent<weaponUI>().deactivate();

        currentUnit.GetComponent<CurrentState>().startedFire = true;

        // nextTurnButton ensures the next-button sprites are swapped only once, on the first shot.
        if (!nextTurnButton)
        {
            nextButtonUI.GetComponent<Image>().sprite = nextSprites[1];
            SpriteState spriteState;

            spriteState = new SpriteState()
            {
                highlightedSprite = nextSprites[1],
                pressedSprite = nextSprites[1],
                disabledSprite = nextSprites[2]
            };

            nextButtonUI.GetComponent<Button>().spriteState = spriteState;
            nextTurnButton = true;
        }
    }

    /// <summary>
    /// Runs on every client, including the sender. It loads the sent values into the shared stats
    /// array before resolveShooting starts, so each client resolves the shot with the same numbers.
    /// </summary>
    [PunRPC]
    void shootProcess(int shootingShipViewID, int targetShipViewID, int stats0, int stats1)
    {
        var shootingShip = PhotonView.Find(shootingShipViewID).gameObject;
        var target = PhotonView.Find(targetShipViewID).gameObject;

        stats[0] = stats0;
        stats[1] = stats1;
        StartCoroutine(resolveShooting(shootingShip, target));
    }
}
