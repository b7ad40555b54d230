/*
 * Works out how many torpedoes or attack craft a ship or its squadron can launch, lets the player
 * split that number across the selected weapon's ordnance types, and spawns the resulting wave
 * over Photon. Group fire goes through launchOrdnance, and solo fire goes through the
 * SquadronLaunchProcess coroutine. Both paths reach showOrdnanceChoice, which fills the choice
 * panel. Each click calls addOneOrdnance, and launchWaveGenerated creates the wave and its
 * members. These steps share preparedWave (ordnance slot index to count), ordnancesSelected,
 * ordnancesMax, squadOrdnanceGroup, squadronOtherWeapons and launchingBySquadron. The order
 * matters: launchWaveGenerated reads values set earlier in the flow.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Totals the Force of every torpedo and every ordnance weapon across all the squadron's ships
    /// and returns the total for the selected weapon's type. A weapon counts only if it has not
    /// fired this turn, is not waiting to reload, and sits in an arc without the matching critical
    /// damage. It also refills squadronOtherWeapons with the counted weapons of the selected type
    /// on ships other than currentUnit, so launchWaveGenerated can mark them as fired too.
    /// </summary>
    public int getSquadronOrdnanceForce(GameObject squadron)
    {
        // Both totals are reset because they are shared fields that getOrdnancesMax reads later in
        // group mode.
        squadTorpForce = 0;
        squadCraftForce = 0;
        // The selected weapon's type decides which list of other weapons is collected and which
        // total is returned. The craft total is still computed in torpedo mode, and the reverse is
        // also true.
        bool torpsMode = selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe;
        // Clearing prevents weapons from an earlier call being marked as fired by the next launch.
        squadronOtherWeapons.Clear();
        foreach (GameObject ship in squadron.GetComponent<Squadron>().ships)
        {
            //Weapons frontaux

            if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.prowArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.prowArmamentWounded))
            {
                // Front arc: the weapons here count only if neither of the two prow critical
                // damages is present. The three blocks below repeat the same test for the port,
                // starboard and dorsal arcs with their own damage pairs.
                foreach (GameObject weapon in ship.GetComponent<ShipProfile>().frontWeapons)
                {
                    // A torpedo or ordnance weapon counts only if it is both unfired and loaded.
                    // Any other weapon type adds nothing.
                    if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadTorpForce += weapon.GetComponent<ShipWeapon>().Force;
                        // The current unit's own weapon is left out of squadronOtherWeapons
                        // because launchWaveGenerated handles selectedWeapon separately.
                        if (torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                    else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadCraftForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (!torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                }
            }

            //Weapons babord
            if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portsideArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.portArmamentWounded))
            {
                // Port arc, gated by the port critical damages.
                foreach (GameObject weapon in ship.GetComponent<ShipProfile>().portsideWeapons)
                {
                    if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadTorpForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                    else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadCraftForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (!torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                }
            }

            //Weapons tribord
            if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starboardArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.starBoardArmamentWounded))
            {
                // Starboard arc, gated by the starboard critical damages.
                foreach (GameObject weapon in ship.GetComponent<ShipProfile>().starboardWeapons)
                {
                    if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadTorpForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                    else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadCraftForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (!torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                }
            }

            //Weapons dorsaux
            if (!ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.dorsalArmamentDamaged) && !ship.GetComponent<ShipProfile>().criticalDamages.Contains(criticalDamage.thoraxArmamentWounded))
            {
                // Dorsal arc, gated by the dorsal and thorax critical damages.
                foreach (GameObject weapon in ship.GetComponent<ShipProfile>().dorsalWeapons)
                {
                    if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadTorpForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                    else if (weapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance && !weapon.GetComponent<ShipWeapon>().weaponShot && !weapon.GetComponent<ShipWeapon>().needReload)
                    {
                        squadCraftForce += weapon.GetComponent<ShipWeapon>().Force;
                        if (!torpsMode && ship != currentUnit)
                        {
                            squadronOtherWeapons.Add(weapon);
                        }
                    }
                }
            }
        }
        // Craft launches are capped by the player's remaining ordnance allowance. Example: a raw
        // total of 6, a limit of 8 and 4 already in play gives min(8 - 4, 6) = 4. Torpedoes are
        // not capped here.
        squadCraftForce = Mathf.Min(currentPlayer.ordnanceLimit() - currentPlayer.ordnanceCount(), squadCraftForce);
        // The returned value depends only on the selected weapon's type. Both fields stay set for
        // later use.
        return torpsMode ? squadTorpForce : squadCraftForce;
    }

    /// <summary>
    /// Button handler for firing with the whole squadron. It does nothing while CanAct is false.
    /// </summary>
    public void ordnanceChooseGroupFire()
    {
        if (!CanAct)
            return;

        // This flag makes getOrdnancesMax use the squadron totals and makes launchWaveGenerated
        // spawn at averagePosition.
        squadOrdnanceGroup = true;
        shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").gameObject.SetActive(false);
        // The group-or-solo prompt is hidden before the launch continues.
        launchOrdnance();
    }

    /// <summary>
    /// Button handler for firing with the current ship alone, ignoring its squadron mates.
    /// </summary>
    public void ordnanceChooseSoloFire()
    {
        if (!CanAct)
            return;

        // The squadron weapons gathered by getSquadronOrdnanceForce are dropped so that a solo
        // launch does not mark them as fired.
        squadronOtherWeapons.Clear();
        squadOrdnanceGroup = false;
        shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").gameObject.SetActive(false);
        // The solo path continues in a coroutine that receives the current unit's squadron.
        StartCoroutine(SquadronLaunchProcess(currentUnit.GetComponent<ShipProfile>().squadron));
    }

    /// <summary>
    /// Returns how many more ordnances can still be added to the wave. In group mode the cap comes
    /// from the squadron totals. In solo mode it comes from the number shown in the torpedo or
    /// ordnance sub-panel text, which must parse as an integer or Int32.Parse throws.
    /// </summary>
    public int getOrdnancesMax()
    {
        int ordnanceCap = squadOrdnanceGroup ? (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe ?
                        squadTorpForce : squadCraftForce) : (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe ?
                        Int32.Parse(shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("torpedoe_pannel").Find("Text").gameObject.GetComponent<Text>().text) :
                        Int32.Parse(shipUI.gameObject.transform.Find("Image").Find("Sub_special_weapons").Find("ordnance_pannel").Find("Text").gameObject.GetComponent<Text>().text));
        // Example: a cap of 4 with 1 already selected leaves 3.
        return ordnanceCap - ordnancesSelected;
    }

    /// <summary>
    /// Rebuilds preparedWave with one zero entry per ordnance type of the selected weapon, at most
    /// three. The keys stay contiguous from 0, and getOrdnanceSum depends on that.
    /// </summary>
    public void clearAndPrepareOrdnances()
    {
        preparedWave.Clear();
        // Slot 0 always exists, so the selected weapon must list at least one ordnance type.
        preparedWave.Add(0, 0);
        if (selectedWeapon.GetComponent<ShipWeapon>().ordnances.Count > 1)
        {
            preparedWave.Add(1, 0);
        }
        if (selectedWeapon.GetComponent<ShipWeapon>().ordnances.Count > 2)
        {
            preparedWave.Add(2, 0);
        }
    }

    /// <summary>
    /// Opens the ordnance choice panel for the selected weapon. It sets ordnancesMax and shows up
    /// to three slots, each with a sprite, a counter starting at 0, the max, and help text.
    /// preparedWave gets one zero entry per shown slot.
    /// </summary>
    public void showOrdnanceChoice()
    {
        // In exam mode a scripted dialogue is shown once. Afterwards the dialogue object is
        // renamed, so GameObject.Find no longer finds it on later calls.
        if (mode.gameModeVar == gameMode.EGameMode.examen)
        {
            if (SceneManager.GetActiveScene().name == "examen_01" && GameObject.Find("dial_exam_ltd_crafts") != null)
            {
                dialogueUI.displayDialogue(GameObject.Find("dial_exam_ltd_crafts").GetComponent<Dialogue>());
                GameObject.Find("dial_exam_ltd_crafts").name = "nothing";
            }
            else if (examID == 7 && GameObject.Find("dial_mixte") != null)
            {
                dialogueUI.displayDialogue(GameObject.Find("dial_mixte").GetComponent<Dialogue>());
                GameObject.Find("dial_mixte").name = "nothing";
            }
        }

        // ordnancesMax is fixed here for this panel session. addOneOrdnance and
        // launchWaveGenerated compare the running sum against it.
        int ordnanceCap = getOrdnancesMax();

        ordnancesMax = ordnanceCap;
        removeTargets();
        // Clearing drops counts from an earlier wave. The panel can be reopened after a partial
        // launch, and the counts start again from zero.
        preparedWave.Clear();

        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").gameObject.SetActive(true);
        shipUI.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(true);
        // The Validate button and the count panels appear only for ordnance weapons. For
        // torpedoes, a single click on a slot launches at once through addOneOrdnance.
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("Validate").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
        // Slot 0 always exists, so ordnances[0] below must be present.
        preparedWave.Add(0, 0);

        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
        // The first slot always shows ordnances[0]. The second and third slots are shown only when
        // the weapon has that many ordnance types.
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first").gameObject.GetComponent<Image>().sprite = getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first_pannel").Find("Max").gameObject.GetComponent<Text>().text = ordnancesMax.ToString();
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
        shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getOrdnanceTypeHelp(selectedWeapon.GetComponent<ShipWeapon>().ordnances[0]);

        // The second slot is filled and registered in preparedWave only when the weapon has a
        // second ordnance type.
        if (selectedWeapon.GetComponent<ShipWeapon>().ordnances.Count > 1)
        {
            preparedWave.Add(1, 0);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second").gameObject.SetActive(true);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second").gameObject.GetComponent<Image>().sprite = getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[1]);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").Find("Max").gameObject.GetComponent<Text>().text = ordnancesMax.ToString();
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getOrdnanceTypeHelp(selectedWeapon.GetComponent<ShipWeapon>().ordnances[1]);
        }
        else
        {
            // Otherwise the second slot and its counter are hidden, so no stale entry from an
            // earlier weapon stays visible.
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second").gameObject.SetActive(false);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").gameObject.SetActive(false);
        }

        if (selectedWeapon.GetComponent<ShipWeapon>().ordnances.Count > 2)
        {
            preparedWave.Add(2, 0);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third").gameObject.SetActive(true);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third").gameObject.GetComponent<Image>().sprite = getOrdSpriteById(selectedWeapon.GetComponent<ShipWeapon>().ordnances[2]);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").Find("Max").gameObject.GetComponent<Text>().text = ordnancesMax.ToString();
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").gameObject.SetActive(selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.ordnance);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third").Find("help").Find("subObject").Find("text").gameObject.GetComponent<TextMeshProUGUI>().text = getOrdnanceTypeHelp(selectedWeapon.GetComponent<ShipWeapon>().ordnances[2]);
        }
        else
        {
            // The third slot is hidden the same way when the weapon has fewer than three types.
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third").gameObject.SetActive(false);
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps an ordnance name to a localized help text key. The names starting with "torpedoe" or
    /// "boarding" are matched by prefix before the exact names are checked.
    /// </summary>
    public string getOrdnanceTypeHelp(string type)
    {
        if (type.StartsWith("torpedoe"))
        {
            return ScriptLocalization.Get("helpText/torpedoe");
        }
        else if (type.StartsWith("boarding"))
        {
            return ScriptLocalization.Get("helpText/boardTorp");
        }
        else if (type == "Starhawk" || type == "CH_Doomfire")
        {
            return ScriptLocalization.Get("helpText/craftBomber");
        }
        else if (type == "Shark" || type == "CH_Dreadclaw")
        {
            return ScriptLocalization.Get("helpText/craftAssault");
        }
        else if (type == "Thunderhawk")
        {
            return ScriptLocalization.Get("helpText/thunderhawk");
        }
        else if (type == "Harridan")
        {
            return ScriptLocalization.Get("helpText/craftAssault");
        }
        else
        {
            // Any name not matched above falls back to the fighter help text.
            return ScriptLocalization.Get("helpText/craftFighter");
        }
    }

    /// <summary>
    /// Click handler for a slot. A click does nothing once the running sum reaches ordnancesMax.
    /// For torpedoes, one click fills the slot with the whole allowance and launches immediately.
    /// For craft, each click adds one to that slot and updates its counter.
    /// </summary>
    public void addOneOrdnance(int index)
    {
        // Example: with ordnancesMax 3 and slots {0:2, 1:1}, the sum is 3, so the click is
        // ignored.
        if (getOrdnanceSum() >= ordnancesMax)
        {
            return;
        }
        if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
        {
            // ordnancesSelected is reset before getOrdnancesMax runs so the full cap is returned.
            // ordnancesMax then equals the value put into the slot, which ensures that
            // launchWaveGenerated takes its finished branch.
            ordnancesSelected = 0;
            ordnancesMax = getOrdnancesMax();
            preparedWave[index] = ordnancesMax;

            // Player index 0 is originalP1 and index 1 is the other player. The same index is sent
            // to the other clients so their stats match.
            int numberId = currentPlayer == originalP1 ? 0 : 1;
            statsData.playersData[numberId].numberOfTorpedoesLaunched += ordnancesMax;
            GetComponent<PhotonView>().RPC("RPCShareTorpedoesStats", PhotonTargets.Others, numberId, ordnancesMax);
            launchWaveGenerated();
        }
        else
        {
            // Only indexes 0 to 2 are handled. Any other index changes nothing.
            switch (index)
            {
                case 0:
                    // The slot count and ordnancesSelected rise together. getOrdnancesMax
                    // subtracts ordnancesSelected, and cancelWaveGeneration subtracts the slot
                    // counts back.
                    preparedWave[0] += 1;
                    ordnancesSelected += 1;
                    shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first_pannel").Find("Text").gameObject.GetComponent<Text>().text = preparedWave[0].ToString();
                    break;
                case 1:
                    preparedWave[1] += 1;
                    ordnancesSelected += 1;
                    shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").Find("Text").gameObject.GetComponent<Text>().text = preparedWave[1].ToString();
                    break;
                case 2:
                    preparedWave[2] += 1;
                    ordnancesSelected += 1;
                    shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").Find("Text").gameObject.GetComponent<Text>().text = preparedWave[2].ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// Adds the counts in every preparedWave slot. Reading by index 0..Count-1 relies on the keys
    /// being contiguous from 0, as clearAndPrepareOrdnances and showOrdnanceChoice build them.
    /// </summary>
    int getOrdnanceSum()
    {
        int sum = 0;
        for (int i = 0; i < preparedWave.Keys.Count; i++)
        {
            sum += preparedWave[i];
        }
        return sum;
    }

    /// <summary>
    /// The cancel button works in two stages. If the counts are not all zero, it resets them to
    /// zero and keeps the panel open. If nothing is selected, it closes the panel and returns to
    /// the previous step.
    /// </summary>
    public void cancelWaveGeneration()
    {
        if (getOrdnanceSum() == 0)
        {
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").gameObject.SetActive(false);
            // In group mode, closing the panel brings back the group-or-solo prompt. In solo mode
            // it brings back target display for a lone ship or for a squadron.
            if (squadOrdnanceGroup)
            {
                shipUI.gameObject.transform.Find("Image").Find("Group_ordnance").gameObject.SetActive(true);
            }
            else
            {
                // During a squadron launch, cancelling only clears the flag. The method returns
                // before showing targets and before re-enabling CanAct.
                if (launchingBySquadron)
                {
                    launchingBySquadron = false;
                    return;
                }
                if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
                {
                    showTargets();
                }
                else
                {
                    showTargetsSquadron();
                }
            }
            CanAct = true;
        }
        else
        {
            // Each slot's count is taken back out of ordnancesSelected before the slot is zeroed,
            // so getOrdnancesMax again reports the full cap.
            for (int i = 0; i < preparedWave.Keys.Count; i++)
            {
                ordnancesSelected -= preparedWave[i];
                preparedWave[i] = 0;
            }
            // All three counters are reset even when the second and third slots are hidden.
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("first_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("second_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").Find("third_pannel").Find("Text").gameObject.GetComponent<Text>().text = "0";
        }
    }

    /// <summary>
    /// Spawns one ordnanceWave and one network object per selected ordnance, marks the launching
    /// weapons as fired, and decides whether the panel closes or reopens. It does nothing when no
    /// ordnance is selected.
    /// </summary>
    public void launchWaveGenerated()
    {
        if (getOrdnanceSum() == 0)
        {
            return;
        }

        GameObject launchingShip = selectedWeapon.GetComponent<ShipWeapon>().owningShip;
        // The sound index depends on whether the launching ship is tyranid and on the weapon type.
        // The same index is sent to other clients through playLaunchSound.
        int sfxId = 0;
        if (launchingShip.GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
        {
            if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                sfxId = 6;
            }
            else
            {
                sfxId = 3;
            }
        }
        else
        {
            if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                sfxId = 0;
            }
            else
            {
                sfxId = 1;
            }
        }
        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[sfxId]);
        if (!PhotonNetwork.offlineMode)
        {
            GetComponent<PhotonView>().RPC("playLaunchSound", PhotonTargets.All, sfxId);
        }
        Vector3 instantiatePosition = new Vector3(0, 0, 0);
        Quaternion instantiateQuaternion = Quaternion.identity;

        // In group mode the wave starts from the squadron's averaged position and facing. In solo
        // mode it starts from the launching ship's position and facing.
        if (squadOrdnanceGroup)
        {
            if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe)
            {
                // Torpedoes appear ahead of the base. Example: baseSize 2 places them
                // averageForward × (1 + 2/2) = 2 units in front. Craft appear at the position
                // itself.
                instantiatePosition = averagePosition + (averageForward * (1 + launchingShip.GetComponent<ShipProfile>().baseSize / 2f));
                instantiateQuaternion = Quaternion.LookRotation(averageForward, Vector3.up);
            }
            else
            {
                instantiatePosition = averagePosition;
                instantiateQuaternion = Quaternion.LookRotation(averageForward, Vector3.up);
            }
        }
        else
        {
            // A defense launcher always releases from its own position, even for
            // torpedoes.
            if (selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe && launchingShip.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
            {
                instantiatePosition = launchingShip.transform.position + (launchingShip.transform.forward * (1 + launchingShip.GetComponent<ShipProfile>().baseSize / 2f));
                instantiateQuaternion = Quaternion.LookRotation(launchingShip.transform.forward, Vector3.up);
            }
            else
            {
                instantiatePosition = launchingShip.transform.position;
                instantiateQuaternion = Quaternion.LookRotation(launchingShip.transform.forward, Vector3.up);
            }
        }

        // The wave is created through PhotonNetwork.Instantiate so that it exists on every client.
        // Its members are linked to it below by view ID.
        GameObject wave = PhotonNetwork.Instantiate("ordnanceWave", instantiatePosition, instantiateQuaternion, 0);
        // A wave launched by a defense can turn freely.
        if (launchingShip.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.defense)
        {
            wave.GetComponent<OrdnanceWave>().maxTurn = 360f;
        }

        // Defense launchers never enter the reload state; every other launcher has to
        // reload after firing.
        if (selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
        {
            selectedWeapon.GetComponent<ShipWeapon>().needReload = true;
            selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().hasToReload = true;
        }
        // The selected weapon is marked as fired for all launcher types, and
        // getSquadronOrdnanceForce skips it for the rest of the turn.
        selectedWeapon.GetComponent<ShipWeapon>().weaponShot = true;
        selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<CurrentState>().startedFire = true;
        // The wave is recorded as already met by its own launcher.
        selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<CurrentState>().ordnanceAlreadyEncountered.Add(wave);

        // The next-turn button sprites are swapped only once, the first time anything is fired.
        // The nextTurnButton flag prevents repeating the swap.
        if (!nextTurnButton)
        {
            nextButtonUI.GetComponent<Image>().sprite = nextSprites[1];
            SpriteState ss2;
            ss2 = new SpriteState();
            ss2.highlightedSprite = nextSprites[1];
            ss2.pressedSprite = nextSprites[1];
            ss2.disabledSprite = nextSprites[2];
            nextButtonUI.GetComponent<Button>().spriteState = ss2;
            nextTurnButton = true;
        }

        // Every weapon in selectedWeapons is marked as fired. It also needs to reload unless the
        // selected weapon's owner is a defense.
        foreach (GameObject weapon in selectedWeapons)
        {
            if (selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
            }
            weapon.GetComponent<ShipWeapon>().weaponShot = true;
        }

        // The squadron mates' weapons gathered for group fire are marked the same way. Their
        // owning ships also start fire and record the wave as met.
        foreach (GameObject weapon in squadronOtherWeapons)
        {
            if (selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.defense)
            {
                weapon.GetComponent<ShipWeapon>().needReload = true;
                weapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().hasToReload = true;
            }
            weapon.GetComponent<ShipWeapon>().weaponShot = true;
            weapon.GetComponent<ShipWeapon>().owningShip.GetComponent<CurrentState>().startedFire = true;

            weapon.GetComponent<ShipWeapon>().owningShip.GetComponent<CurrentState>().ordnanceAlreadyEncountered.Add(wave);
        }

        // The wave's owner is set locally first, then sent to other clients by RPC while online,
        // so every client links the wave to the same player.
        setWavePlayer(wave.GetPhotonView().viewID, currentPlayer.GetComponent<PhotonView>().viewID);
        if (!PhotonNetwork.offlineMode)
        {
            GetComponent<PhotonView>().RPC("setWavePlayer", PhotonTargets.Others, wave.GetPhotonView().viewID, currentPlayer.GetComponent<PhotonView>().viewID);
        }
        // Spawns preparedWave[i] copies of ordnances[i] for each slot. Example: {0:2, 1:1} creates
        // two of the first type and one of the second, all at the same position and rotation.
        for (int i = 0; i < preparedWave.Keys.Count; i++)
        {
            for (int j = 0; j < preparedWave[i]; j++)
            {
                string ordnanceType = selectedWeapon.GetComponent<ShipWeapon>().ordnances[i];
                GameObject ord = PhotonNetwork.Instantiate(ordnanceType, instantiatePosition, instantiateQuaternion, 0);
                bool hasPilots = false;
                // The pilots boost card on the launcher's ship is passed to every spawned
                // ordnance.
                if (selectedWeapon.GetComponent<ShipWeapon>().owningShip.GetComponent<ShipProfile>().boostCards.Contains(ShipProfile.EBoostCard.crew4_pilots))
                {
                    hasPilots = true;
                }
                setOrdnancePlayer(ord.GetPhotonView().viewID, wave.GetPhotonView().viewID, currentPlayer.GetComponent<PhotonView>().viewID, selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe, hasPilots);
                if (!PhotonNetwork.offlineMode)
                {
                    GetComponent<PhotonView>().RPC("setOrdnancePlayer", PhotonTargets.Others, ord.GetPhotonView().viewID, wave.GetPhotonView().viewID, currentPlayer.GetComponent<PhotonView>().viewID, selectedWeapon.GetComponent<ShipWeapon>().type == ShipWeapon.weaponType.torpedoe, hasPilots);
                }
            }
        }
        // The list is cleared after use so that a later solo launch cannot mark these weapons
        // again.
        squadronOtherWeapons.Clear();

        // The wave is finished when the sum reaches ordnancesMax. Outside a squadron launch, this
        // closes the panel, shows targets again for a human player, and re-enables CanAct.
        if (getOrdnanceSum() >= ordnancesMax && !launchingBySquadron)
        {
            shipUI.gameObject.transform.Find("Image").Find("Choice_ordnances").gameObject.SetActive(false);
            shipUI.gameObject.transform.Find("Image").Find("Image").gameObject.SetActive(false);
            if (currentPlayer.GetComponent<GCPlayer>().human)
            {
                if (currentUnit.GetComponent<ShipProfile>().notInSquadron)
                {
                    showTargets();
                }
                else
                {
                    showTargetsSquadron();
                }
            }
            CanAct = true;
        }
        else if (getOrdnanceSum() >= ordnancesMax && launchingBySquadron)
        {
            // During a squadron launch, reaching the cap only clears the flag and leaves the panel
            // as it is.
            launchingBySquadron = false;
        }
        else
        {
            // When the cap is not reached, a human player gets the panel again. showOrdnanceChoice
            // clears preparedWave, so the next wave starts empty and the cap is recomputed from
            // ordnancesSelected.
            if (currentPlayer.GetComponent<GCPlayer>().human)
            {
                showOrdnanceChoice();
            }
        }
    }

    /// <summary>
    /// RPC target that plays the launch sound at the index chosen in launchWaveGenerated.
    /// </summary>
    [PunRPC]
    void playLaunchSound(int ind)
    {
        SFXManager.singleton.source.PlayOneShot(SFXManager.singleton.ordnancesSFX[ind]);
    }

    /// <summary>
    /// Chooses a panel sprite using the same name rules as getOrdnanceTypeHelp. Prefix matches come
    /// first, then exact names, and several names share a texture index.
    /// </summary>
    private Sprite getOrdSpriteById(string ordnanceName)
    {
        if (ordnanceName.StartsWith("torpedoe"))
        {
            return shipUI.ordnanceTextures[4];
        }
        else if (ordnanceName.StartsWith("boarding"))
        {
            return shipUI.ordnanceTextures[5];
        }
        else if (ordnanceName == "Starhawk" || ordnanceName == "CH_Doomfire")
        {
            return shipUI.ordnanceTextures[1];
        }
        else if (ordnanceName == "Shark" || ordnanceName == "CH_Dreadclaw")
        {
            return shipUI.ordnanceTextures[2];
        }
        else if (ordnanceName == "Thunderhawk")
        {
            return shipUI.ordnanceTextures[3];
        }
        else if (ordnanceName == "Harridan")
        {
            return shipUI.ordnanceTextures[2];
        }
        else
        {
            // Any name not matched above uses texture 0, which pairs with the fighter help text
            // fallback.
            return shipUI.ordnanceTextures[0];
        }
    }
}
