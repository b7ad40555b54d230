/*
 * Builds the starting state of a battle. The coroutine spawns each player's GCPlayer, ships, boost
 * cards and squadrons through Photon and mirrors them to other clients with RPCs. It then waits
 * until two players are registered in players, which it clears first and expects the addPlayer RPC
 * to fill. Next it hands the ships, squadrons, ordnance waves and celestial objects already placed
 * in the scene to those players. After every expected ship has arrived it sets the sun, deployment
 * state, deployment zones, optional terrain and starting camera. The helpers below generate
 * terrain cells and pick random points inside deployment zones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;
using TMPro;

public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// this method initializes the game.
    /// </summary>
    IEnumerator createArmies()
    {
        // The list is emptied because the addPlayer RPCs sent below refill it, and the wait
        // further down polls its count until two players are present.
        players.Clear();

        //concerning ships that do exist before the game (hangar, marker, etc...)
        List<GameObject> preExistingShips = new List<GameObject>();
        // This snapshot is taken before anything is spawned, so ships placed in the scene stay
        // separate from ships created here. They only get owners after both players exist and are
        // sorted.
        preExistingShips.AddRange(GameObject.FindGameObjectsWithTag("ship"));

        List<GameObject> preExistingCelestials = new List<GameObject>();
        // Celestial objects are collected now and given an owner once players[0] and players[1]
        // are known.
        preExistingCelestials.AddRange(GameObject.FindGameObjectsWithTag("celestial"));

        //concerning squadrons
        // list of squadron that exists before the game (not in a squadron of a fleet)
        List<GameObject> preExistingSquadrons = new List<GameObject>();
        // Squadrons placed in the scene have their ship counts, point values and circles rebuilt
        // after ownership is settled.
        preExistingSquadrons.AddRange(GameObject.FindGameObjectsWithTag("squadron"));

        //concerning ordnances waves
        List<GameObject> preExistingWaves = new List<GameObject>();
        // Ordnance waves placed in the scene are later split into reinforcements, player one waves
        // and player two waves.
        preExistingWaves.AddRange(GameObject.FindGameObjectsWithTag("ordnanceWave"));

        // The player object is created with PhotonNetwork.Instantiate, so every client gets a
        // copy. Its view ID identifies this player in each RPC below.
        GameObject tempPlayer = PhotonNetwork.Instantiate("GCPlayer", Vector3.zero, Quaternion.identity, 0);

        // This is true only for a networked client that is not the master. Some campaign scenes
        // force it to true regardless of who is master.
        bool secondPlayer = !PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient;
        // In campaign, scenes whose names start with MS, MB or battle mark the local player as
        // second player, even offline or on the master.
        if (this.mode.gameModeVar == gameMode.EGameMode.campaign)
        {
            if (SceneManager.GetActiveScene().name.StartsWith("MS")
                || SceneManager.GetActiveScene().name.StartsWith("MB")
                || SceneManager.GetActiveScene().name.StartsWith("battle"))
            {
                secondPlayer = true;
            }
        }

        int reroll = 0;
        // The reroll count comes from the stored "Last Exam" value. For example, 15 or more gives
        // 3, 9 to 14 gives 2, 1 to 8 gives 1, and 0, a negative value or a missing key gives 0.
        if (PlayerPrefs.GetInt("Last Exam", 0) > 14)
        {
            reroll = 3;
        }
        else if (PlayerPrefs.GetInt("Last Exam", 0) > 8)
        {
            reroll = 2;
        }
        else if (PlayerPrefs.GetInt("Last Exam", 0) > 0)
        {
            reroll = 1;
        }


        // The local player is blue offline or when secondPlayer is false, and yellow otherwise.
        if (PhotonNetwork.offlineMode || !secondPlayer)
        {
            tempPlayer.GetComponent<GCPlayer>().color = blueColor;
        }
        else
        {
            tempPlayer.GetComponent<GCPlayer>().color = yellowColor;
        }

        // Offline the name is the localized "Player One"; online it is the Photon nickname.
        // Campaign and challenge then replace either one with the localized "Player" alone.
        string playerName = PhotonNetwork.offlineMode ? ScriptLocalization.UI.Player + " " + ScriptLocalization.UI.One : PhotonNetwork.player.name;
        if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.challenge)
        {
            playerName = ScriptLocalization.UI.Player;
        }

        // The RPC targets All, including the sender, so this client also runs addPlayer and its
        // own player reaches players. Offline the external ID is 0 and the second player's is 1,
        // which fixes their order in the sort later. The expected ship count is
        // armyP1.numberOfShips, or 0 without an army.
        gameObject.GetPhotonView().RPC("addPlayer", PhotonTargets.All, tempPlayer.GetPhotonView().viewID, PhotonNetwork.offlineMode ? 0 : PhotonNetwork.player.ID, playerName, secondPlayer, armyP1 != null ? armyP1.numberOfShips : 0, reroll);

        GameObject tempShip;

        if (armyP1 != null)
        { //creation of ships for player 1

            // In challenge mode the challenge's LoadArmy runs before armyP1's lists are read by
            // the loops below.
            if (mode.gameModeVar == gameMode.EGameMode.challenge)
            {
                Challenge.singleton.LoadArmy();
            }

            for (int k = 0; k < armyP1.shipPrefabs.Count; k++)
            {
                // Ships sit 10 units apart, centred on x = 0. For 4 ships, x = -20 + k*10 gives
                // -20, -10, 0 and 10. The master or an offline game places them at z = -55, and a
                // remote client places them at z = 55.
                float x = -(armyP1.shipPrefabs.Count / 2f) * 10 + k * 10;
                float z = (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient) ? -55 : 55;


                Vector3 fwdShip = Vector3.forward;
                tempShip = PhotonNetwork.Instantiate(armyP1.shipPrefabs[k], new Vector3(x, 0, z), Quaternion.LookRotation(fwdShip), 0);

                string name = armyP1.shipNames[k];

                int leadership;
                // Campaign and examen keep the prefab's baseLeadership. Every other mode computes
                // leadership with calculateCdt from the spawned profile.
                if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen)
                {
                    leadership = tempShip.GetComponent<ShipProfile>().baseLeadership;
                }
                else
                {
                    leadership = calculateCdt(tempShip.GetComponent<ShipProfile>());
                }

                tempShip.GetComponent<ShipProfile>().shipName = name;
                tempShip.GetComponent<ShipProfile>().LeaderShip = leadership;
                tempShip.GetComponent<ShipProfile>().owner = tempPlayer.GetComponent<GCPlayer>();
                // Units are appended in shipPrefabs order. The integer slots in shipOptions and
                // squadrons are indices into this list, so they depend on that order.
                tempPlayer.GetComponent<GCPlayer>().units.Add(tempShip);
                createCompass(tempShip);
                // The camera is first centred on the first spawned ship. It is moved again at the
                // end once deployment has run.
                if (k == 0)
                {
                    updateCamPosition(tempShip.transform.position);
                }

                // This goes to Others only because the local copy is already configured. Remote
                // clients look up player and ship by view ID and apply the same name and
                // leadership.
                gameObject.GetPhotonView().RPC("addShipToPlayerRPC", PhotonTargets.Others, tempPlayer.GetPhotonView().viewID, tempShip.GetPhotonView().viewID, name, leadership);
            }


            // Each key of shipOptions is a unit slot. Each card name loads a prefab from
            // Resources/BoostCards, and its cardEffect is stored on the ship and sent as an int so
            // remote clients can add the same boost.
            foreach (int slot in armyP1.shipOptions.Keys)
            {
                GameObject ship = tempPlayer.GetComponent<GCPlayer>().units[slot];
                foreach (string cardName in armyP1.shipOptions[slot])
                {
                    ShipProfile.EBoostCard boost = Resources.Load<GameObject>("BoostCards/" + cardName).GetComponent<BoostCard>().cardEffect;
                    ship.GetComponent<ShipProfile>().boostCards.Add(boost);
                    gameObject.GetPhotonView().RPC("addBoostToShipRPC", PhotonTargets.Others, ship.GetPhotonView().viewID, (int)boost);
                }
            }

            GameObject tempSquadron;
            for (int k = 0; k < armyP1.squadrons.Count; k++)
            {
                // One networked squadron object is created for each entry of armyP1.squadrons.
                // Each listed slot adds its ship, raises the ship count and point total, and links
                // the ship back to the squadron.
                tempSquadron = PhotonNetwork.Instantiate("squadron", Vector3.zero, Quaternion.identity, 0);

                foreach (int slot in armyP1.squadrons[k])
                {
                    GameObject ship = tempPlayer.GetComponent<GCPlayer>().units[slot];
                    tempSquadron.GetComponent<Squadron>().ships.Add(ship);
                    tempSquadron.GetComponent<Squadron>().originalNumberOfShips++;
                    tempSquadron.GetComponent<Squadron>().totalPointValue += ship.GetComponent<ShipProfile>().pointValue;
                    ship.GetComponent<ShipProfile>().squadron = tempSquadron;

                    // The circle is created with plain Instantiate, not through Photon, so it
                    // exists only on this client. SetParent with worldPositionStays false, then a
                    // zero localPosition, centres it on the ship.
                    GameObject temp = Instantiate(Resources.Load<GameObject>("UI/squadronCircle"), Vector3.zero, Quaternion.identity);
                    temp.transform.SetParent(ship.transform, false);
                    temp.transform.localPosition = Vector3.zero;
                    temp.name = "squadronCircle";

                    temp.GetComponent<squadronCircle>().updatePos();

                    gameObject.GetPhotonView().RPC("addShipToSquadronRPC", PhotonTargets.Others, tempSquadron.GetPhotonView().viewID, ship.GetPhotonView().viewID);
                }
                // Lines are drawn only after every ship has joined the squadron. The RPC then asks
                // other clients to draw them for the same squadron view ID.
                tempSquadron.GetComponent<Squadron>().createLines();
                gameObject.GetPhotonView().RPC("createLinesSquadronRPC", PhotonTargets.Others, tempSquadron.GetPhotonView().viewID);
            }
        }
        else
        {
            // Without an army, an empty ArmyList on a new GameObject stands in with zero ships.
            // The pre-existing ship loop below increments armyP1.numberOfShips and needs an object
            // to exist.
            GameObject obj = new GameObject();
            armyP1 = obj.AddComponent<ArmyList>();
            armyP1.numberOfShips = 0;
        }

        if (PhotonNetwork.offlineMode)
        {//the same for second player if the game is not in network mode

            // Offline, both players live on this machine, so the second GCPlayer is created here
            // as well. It is always yellow.
            tempPlayer = PhotonNetwork.Instantiate("GCPlayer", Vector3.zero, Quaternion.identity, 0);
            tempPlayer.GetComponent<GCPlayer>().color = yellowColor;

            // The second player gets the opposite secondPlayer of the first, except in campaign scenes
            // whose name starts with "MS".
            secondPlayer = true;
            // For example, offline in a campaign scene starting with MS, the first player ends
            // with secondPlayer true and this one false, which swaps their roles.
            if (this.mode.gameModeVar == gameMode.EGameMode.campaign)
            {
                if (SceneManager.GetActiveScene().name.StartsWith("MS"))
                {
                    secondPlayer = false;
                }
            }

            reroll = 0;
            if (PlayerPrefs.GetInt("Last Exam", 0) > 14)
            {
                reroll = 3;
            }
            else if (PlayerPrefs.GetInt("Last Exam", 0) > 8)
            {
                reroll = 2;
            }
            else if (PlayerPrefs.GetInt("Last Exam", 0) > 0)
            {
                reroll = 1;
            }

            // External ID 1 sorts this player after the first, whose offline ID is 0. The name is
            // the localized "Player Two".
            gameObject.GetPhotonView().RPC("addPlayer", PhotonTargets.All, tempPlayer.GetPhotonView().viewID, PhotonNetwork.offlineMode ? 1 : PhotonNetwork.player.ID, PhotonNetwork.offlineMode ? ScriptLocalization.UI.Player + " " + ScriptLocalization.UI.Two : PhotonNetwork.player.name, secondPlayer, armyP2 != null ? armyP2.numberOfShips : 0, reroll);

            // In these modes the second player is not human. That flag later decides whether a
            // faction AI behaviour is attached.
            if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen || mode.gameModeVar == gameMode.EGameMode.skirmish || mode.gameModeVar == gameMode.EGameMode.challenge)
            {
                tempPlayer.GetComponent<GCPlayer>().human = false;
            }

            if (armyP2 != null)
            {
                for (int h = 0; h < armyP2.shipPrefabs.Count; h++)
                {

                    // The spacing is the same as for player one, but these ships always start at z
                    // = 55. No addShipToPlayerRPC is sent because this branch runs only offline.
                    float x = -(armyP2.shipPrefabs.Count / 2f) * 10 + h * 10;
                    float z = 55;

                    Vector3 fwd = Vector3.forward;
                    tempShip = PhotonNetwork.Instantiate(armyP2.shipPrefabs[h], new Vector3(x, 0, z), Quaternion.LookRotation(fwd), 0);

                    string name = armyP2.shipNames[h];

                    int leadership;
                    if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen)
                    {
                        leadership = tempShip.GetComponent<ShipProfile>().baseLeadership;
                    }
                    else
                    {
                        leadership = calculateCdt(tempShip.GetComponent<ShipProfile>());
                    }

                    tempShip.GetComponent<ShipProfile>().shipName = name;
                    tempShip.GetComponent<ShipProfile>().LeaderShip = leadership;
                    tempShip.GetComponent<ShipProfile>().owner = tempPlayer.GetComponent<GCPlayer>();
                    tempPlayer.GetComponent<GCPlayer>().units.Add(tempShip);
                    createCompass(tempShip);
                }

                foreach (int slot in armyP2.shipOptions.Keys)
                {
                    GameObject ship = tempPlayer.GetComponent<GCPlayer>().units[slot];
                    foreach (string cardName in armyP2.shipOptions[slot])
                    {
                        ShipProfile.EBoostCard boost = Resources.Load<GameObject>("BoostCards/" + cardName).GetComponent<BoostCard>().cardEffect;
                        ship.GetComponent<ShipProfile>().boostCards.Add(boost);
                        gameObject.GetPhotonView().RPC("addBoostToShipRPC", PhotonTargets.Others, ship.GetPhotonView().viewID, (int)boost);
                    }
                }

                GameObject tempSquadron;
                for (int k = 0; k < armyP2.squadrons.Count; k++)
                {
                    tempSquadron = PhotonNetwork.Instantiate("squadron", Vector3.zero, Quaternion.identity, 0);
                    // The count is reset to 0 before the slots are counted, so
                    // originalNumberOfShips equals the number of slots listed for this squadron.
                    tempSquadron.GetComponent<Squadron>().originalNumberOfShips = 0;
                    foreach (int slot in armyP2.squadrons[k])
                    {
                        GameObject ship = tempPlayer.GetComponent<GCPlayer>().units[slot];
                        tempSquadron.GetComponent<Squadron>().ships.Add(ship);
                        tempSquadron.GetComponent<Squadron>().originalNumberOfShips++;
                        tempSquadron.GetComponent<Squadron>().totalPointValue += ship.GetComponent<ShipProfile>().pointValue;
                        ship.GetComponent<ShipProfile>().squadron = tempSquadron;

                        GameObject temp = Instantiate(Resources.Load<GameObject>("UI/squadronCircle"), Vector3.zero, Quaternion.identity);
                        temp.transform.SetParent(ship.transform, false);
                        temp.transform.localPosition = Vector3.zero;
                        temp.name = "squadronCircle";

                        temp.GetComponent<squadronCircle>().updatePos();
                    }
                    tempSquadron.GetComponent<Squadron>().createLines();
                }
            }
            else
            {
                GameObject obj = new GameObject();
                armyP2 = obj.AddComponent<ArmyList>();
                armyP2.numberOfShips = 0;
            }

        }

        // The coroutine waits frame by frame until addPlayer has registered two players. Online
        // this includes the remote client's player arriving over the network.
        while (players.Count < 2)
        {
            yield return null;
        }

        // Sorting by externalID gives players[0] and players[1] the same order on every client.
        // Offline the IDs are 0 and 1; online the lower Photon player ID comes first.
        players.Sort((GCPlayer p1, GCPlayer p2) => { return p1.externalID.CompareTo(p2.externalID); });

        // The sorted pair is kept as originalP1 and originalP2. The AI choice and the faction
        // lookup at the end read these.
        originalP1 = players[0];
        originalP2 = players[1];

        {//we create the list of players

            // Ships are checked in priority order: reinforcement, then startDown, then
            // preExistForPlayer1, else player two. Reinforcement ships are hidden and queued, and
            // startDown ships get no owner. Owned ships raise both the army count and
            // playerNumberOfShips, keeping the arrival wait below balanced.
            foreach (GameObject ship in preExistingShips)
            {
                //we determine here if preEx must belong to a player or not
                if (ship.GetComponent<ShipProfile>().reinforcement)
                {
                    createCompass(ship);
                    shipsToReinforcement.Add(ship);
                    ship.SetActive(false);
                }
                else if (ship.GetComponent<ShipProfile>().startDown)
                {
                    shipsToNoOne.Add(ship);
                    createCompass(ship);
                }
                else if (ship.GetComponent<ShipProfile>().preExistForPlayer1)
                {
                    ship.GetComponent<ShipProfile>().owner = players[0];
                    players[0].units.Add(ship);
                    armyP1.numberOfShips++;
                    players[0].playerNumberOfShips++;
                    createCompass(ship);
                }
                else
                {
                    ship.GetComponent<ShipProfile>().owner = players[1];
                    players[1].units.Add(ship);
                    armyP2.numberOfShips++;
                    players[1].playerNumberOfShips++;
                    createCompass(ship);
                }
            }
            // Examen always uses AI_Imperium. Otherwise, when originalP2 is not human, the faction
            // of its first unit picks the AI; fleshTearer shares AI_SpaceMarines. That unit must
            // exist, and a faction outside this list leaves AI_Behaviour unchanged.
            if (mode.gameModeVar == gameMode.EGameMode.examen)
            {
                AI_Behaviour = gameObject.AddComponent<AI_Imperium>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.tyranids)
            {
                AI_Behaviour = gameObject.AddComponent<AI_Tyranid>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.imperium)
            {
                AI_Behaviour = gameObject.AddComponent<AI_Imperium>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines)
            {
                AI_Behaviour = gameObject.AddComponent<AI_SpaceMarines>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.fleshTearer)
            {
                AI_Behaviour = gameObject.AddComponent<AI_SpaceMarines>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.necron)
            {
                AI_Behaviour = gameObject.AddComponent<AI_Necron>();
            }
            else if (!originalP2.human && originalP2.units[0].GetComponent<ShipProfile>().faction == ArmyList.faction.chaos)
            {
                AI_Behaviour = gameObject.AddComponent<AI_Chaos>();
            }


            // The ship count of each scene squadron is reset and recounted from its ships list,
            // while their point values are added to totalPointValue. Circles of reinforcement
            // ships start hidden.
            foreach (GameObject squadron in preExistingSquadrons)
            {
                squadron.GetComponent<Squadron>().originalNumberOfShips = 0;
                foreach (GameObject ship in squadron.GetComponent<Squadron>().ships)
                {
                    squadron.GetComponent<Squadron>().originalNumberOfShips++;
                    squadron.GetComponent<Squadron>().totalPointValue += ship.GetComponent<ShipProfile>().pointValue;
                    ship.GetComponent<ShipProfile>().squadron = squadron;
                    GameObject temp = Instantiate(Resources.Load<GameObject>("UI/squadronCircle"), Vector3.zero, Quaternion.identity);
                    temp.transform.SetParent(ship.transform, false);
                    temp.transform.localPosition = Vector3.zero;
                    temp.name = "squadronCircle";
                    temp.GetComponent<squadronCircle>().updatePos();

                    if (ship.GetComponent<ShipProfile>().reinforcement)
                    {
                        temp.SetActive(false);
                    }
                }
                squadron.GetComponent<Squadron>().createLines();
                squadron.GetComponent<Squadron>().refreshSquadron();

                // A squadron whose first ship is a reinforcement is hidden along with its circles,
                // to match the reinforcement ships disabled above.
                if (squadron && squadron.GetComponent<Squadron>().ships.Count > 0 && squadron.GetComponent<Squadron>().ships[0].GetComponent<ShipProfile>().reinforcement)
                {
                    squadron.SetActive(false);
                }
            }

            //We explore here every pre-created ordnance waves on scene (therefore not owned by any player yet)
            //and redistribute it to the appropriate player
            foreach (GameObject wave in preExistingWaves)
            {
                // Reinforcement waves are reset, queued and hidden. Waves flagged existForPlayer1
                // go to players[0] along with each of their ordnances. All other waves go to
                // players[1].
                if (wave.GetComponent<OrdnanceWave>().reinforcement)
                {
                    wave.GetComponent<OrdnanceWave>().resetOrdnancesPosition();
                    waveToReinforcement.Add(wave);
                    wave.SetActive(false);
                }
                else if (wave.GetComponent<OrdnanceWave>().existForPlayer1)
                {
                    wave.GetComponent<OrdnanceWave>().owner = players[0];
                    players[0].ordnanceWaves.Add(wave);
                    foreach (GameObject ordnance in wave.GetComponent<OrdnanceWave>().ordnances)
                    {
                        ordnance.GetComponent<OrdnanceProfile>().owner = players[0];
                    }
                    wave.GetComponent<OrdnanceWave>().resetOrdnancesPosition();
                }
                else
                {
                    wave.GetComponent<OrdnanceWave>().owner = players[1];
                    players[1].ordnanceWaves.Add(wave);
                    // Only non-torpedo waves of player two get per-ordnance owners and a yellow
                    // line colour; torpedo waves keep their ordnances as they are. Each branch
                    // ends by resetting ordnance positions.
                    if (!wave.GetComponent<OrdnanceWave>().torpedoeWave)
                    {
                        foreach (GameObject ordnance in wave.GetComponent<OrdnanceWave>().ordnances)
                        {
                            ordnance.GetComponent<OrdnanceProfile>().owner = players[1];
                            ordnance.GetComponent<GCLineRenderer>().color = yellowColor;
                        }
                    }
                    wave.GetComponent<OrdnanceWave>().resetOrdnancesPosition();
                }
            }

            // Every celestial object goes to players[1] in challenge mode and to players[0] in any
            // other mode.
            foreach (GameObject celestialObject in preExistingCelestials)
            {
                if (mode.gameModeVar == gameMode.EGameMode.challenge)
                {
                    celestialObject.GetComponent<celestian>().owner = players[1];
                }
                else
                {
                    celestialObject.GetComponent<celestian>().owner = players[0];
                }
            }
        }

        if (!PhotonNetwork.offlineMode)
        {
            // Online, the waiting panel stays up while the other client's ships are still
            // arriving.
            uiManager.switchWaiting(true);
        }

        // The wait ends once each player's units list holds at least playerNumberOfShips ships.
        // Remote ships count toward this only as their addShipToPlayerRPC calls are handled.
        while (players[0].units.Count < players[0].playerNumberOfShips ||
               players[1].units.Count < players[1].playerNumberOfShips)
        {
            yield return null;
        }

        if (!PhotonNetwork.offlineMode)
        {
            uiManager.switchWaiting(false);
        }

        // The ship value display is hidden before play begins.
        shipUI.displayVal(false);

        colorBases();

        // Outside challenge, only the master, or an offline game, rolls the sun, and the result is
        // sent to the others through syncSolar.
        if (mode.gameModeVar != gameMode.EGameMode.campaign && mode.gameModeVar != gameMode.EGameMode.examen
            && mode.gameModeVar != gameMode.EGameMode.challenge && (PhotonNetwork.offlineMode || PhotonNetwork.player.isMasterClient))
        {
            // One six-sided die sets the sun side: 1 gives left, 6 gives right, 2 or 3 gives
            // front, and 4 or 5 gives back. Random.Range(0, 6) on ints returns 0 to 5, which is
            // cast to spaceRegion.
            int dice = Dice.cumulatedDices(6, 1);
            if (dice == 1)
            {
                solarDirection = shipSide.left;
            }
            else if (dice == 6)
            {
                solarDirection = shipSide.right;
            }
            else if (dice < 4)
            {
                solarDirection = shipSide.front;
            }
            else
            {
                solarDirection = shipSide.back;
            }

            solarRegion = (spaceRegion)UnityEngine.Random.Range(0, 6);

            // Only this branch sends syncSolar, so remote clients get the roller's values instead
            // of rolling their own.
            gameObject.GetPhotonView().RPC("syncSolar", PhotonTargets.Others, (int)solarDirection, (int)solarRegion);

            initSunLight();
        }
        else if (SceneManager.GetActiveScene().name == "battle" || mode.gameModeVar == gameMode.EGameMode.challenge)
        {
            // This branch is reached when the scene is named "battle" or the mode is challenge and
            // the first branch did not apply. It rolls the sun side the same way, but reads the
            // region from the "orbit" preference and sends no syncSolar.
            int dice = Dice.cumulatedDices(6, 1);
            if (dice == 1)
            {
                solarDirection = shipSide.left;
            }
            else if (dice == 6)
            {
                solarDirection = shipSide.right;
            }
            else if (dice < 4)
            {
                solarDirection = shipSide.front;
            }
            else
            {
                solarDirection = shipSide.back;
            }


            // The default of 6 falls to the final else. For example, orbit 3 or 4 gives
            // primaryBiosphere, and any value above 5 or below 0 gives deepSpace.
            int tempOrbit = PlayerPrefs.GetInt("orbit", 6);
            if (tempOrbit == 0)
            {
                solarRegion = spaceRegion.flareRegion;
            }
            else if (tempOrbit == 1)
            {
                solarRegion = spaceRegion.mercurialZone;
            }
            else if (tempOrbit == 2)
            {
                solarRegion = spaceRegion.innerBiosphere;
            }
            else if (tempOrbit == 3 || tempOrbit == 4)
            {
                solarRegion = spaceRegion.primaryBiosphere;
            }
            else if (tempOrbit == 5)
            {
                solarRegion = spaceRegion.outerReaches;
            }
            else
            {
                solarRegion = spaceRegion.deepSpace;
            }
            

            initSunLight();
        }
        else if (mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen)
        {
            // Other campaign and examen scenes roll nothing and light the sun from the current
            // solarDirection and solarRegion.
            initSunLight();
        }

        // Examen skips deployment for both players. Otherwise a player counts as deployed unless
        // at least one of their units has needsDeployment set.
        if (mode.gameModeVar == gameMode.EGameMode.examen)
        {
            players[0].deploymentDone = true;
            players[1].deploymentDone = true;
        }
        else
        {
            foreach (GCPlayer player in players)
            {
                bool needDeployment = false;
                foreach (GameObject ship in player.units)
                {
                    if (ship.GetComponent<ShipProfile>().needsDeployment)
                    {
                        needDeployment = true;
                        break;
                    }
                }

                player.deploymentDone = !needDeployment;
            }
        }

        // Outside hotseat, ships are placed straight into their mission zones when zones exist,
        // and the deployment label is hidden.
        if (mode.gameModeVar != gameMode.EGameMode.hotseatbattle)
        {

            if (mission.player1DeploymentZones.Count > 0)
            {
                deployShipsInZones(mission.player1DeploymentZones, players[0].units);
            }

            if (mission.player2DeploymentZones.Count > 0)
            {
                deployShipsInZones(mission.player2DeploymentZones, players[1].units);
            }

            uiManager.transform.Find("deploymentState").gameObject.SetActive(false);
        }
        else
        {
            if (mission.player1DeploymentZones.Count > 0)
            {
                deployShipsInZones(mission.player1DeploymentZones, players[0].units);
            }

            // Each ship is pushed 30 units further from the origin along the line from the centre.
            // For example, (0,0,-55) has direction (0,0,1) and moves to (0,0,-85). Squadron
            // circles and lines follow the moved ship.
            players[0].units.ForEach(delegate (GameObject obj)
            {
                Vector3 dirToCenter = new Vector3(0, 0, 0) - obj.transform.position;

                dirToCenter.Normalize();

                obj.transform.position -= dirToCenter * 30.0f;

                if (obj.GetComponent<ShipProfile>().squadron)
                {
                    obj.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                    obj.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                }
            });

            if (mission.player2DeploymentZones.Count > 0)
            {
                deployShipsInZones(mission.player2DeploymentZones, players[1].units);
            }

            players[1].units.ForEach(delegate (GameObject obj)
            {
                Vector3 dirToCenter = new Vector3(0, 0, 0) - obj.transform.position;

                dirToCenter.Normalize();

                obj.transform.position -= dirToCenter * 30.0f;

                if (obj.GetComponent<ShipProfile>().squadron)
                {
                    obj.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                    obj.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                }
            });

            // Player two's ships and their squadrons are hidden, so player one deploys alone in
            // hotseat. The label then announces player one's deployment.
            players[1].units.ForEach(delegate (GameObject obj)
            {
                obj.SetActive(false);
                if (obj.GetComponent<ShipProfile>().squadron)
                {
                    obj.GetComponent<ShipProfile>().squadron.SetActive(false);
                }
            });


            GameObject tabP1 = uiManager.transform.Find("deploymentState").gameObject;
            tabP1.SetActive(true);
            tabP1.GetComponent<TextMeshProUGUI>().SetText(ScriptLocalization.Get("UI/Deployment") + "\n" + ScriptLocalization.Get("UI/Player") + " " + ScriptLocalization.Get("UI/One"));

        }


        // Terrain comes only from hotseat, skirmish, the campaign "battle" scene, or the master in
        // a network battle. Its pieces are Photon-instantiated, so the master's terrain reaches
        // the other client.
        if (mode.gameModeVar == gameMode.EGameMode.hotseatbattle
            || mode.gameModeVar == gameMode.EGameMode.skirmish
            || (mode.gameModeVar == gameMode.EGameMode.campaign && SceneManager.GetActiveScene().name == "battle")
            || (mode.gameModeVar == gameMode.EGameMode.networkbattle && PhotonNetwork.isMasterClient))
        {//generation of random asteroids 
            generateTerrain();
        }

        // The camera starts on player one's first unit, else player two's, else the origin.
        if (players[0].units.Count > 0)
        {
            updateCamPosition(players[0].units[0].transform.position);
        }
        else if (players[1].units.Count > 0)
        {
            updateCamPosition(players[1].units[0].transform.position);
        }
        else
        {
            updateCamPosition(Vector3.zero);
        }


        // This reads originalP1's first unit, so player one needs at least one unit by now.
        originalP1Faction = originalP1.units[0].GetComponent<ShipProfile>().faction;
    }

    /// <summary>
    /// Divides the play area into 3 columns and 2 rows and may place one terrain piece in each
    /// cell. Size comes from the largest x and z among the BoxColliders on TableLimit, with depP2's
    /// y scale plus 40 taken off the length.
    /// </summary>
    void generateTerrain()
    {
        GameObject tableLimit = GameObject.Find("TableLimit");

        int tableLenght = 0;
        int tableWidth = 0;
        foreach (BoxCollider borderWall in tableLimit.GetComponents<BoxCollider>())
        {
            if (borderWall.size.x > tableWidth)
                tableWidth = (int)borderWall.size.x;
            if (borderWall.size.z > tableLenght)
                tableLenght = (int)borderWall.size.z;
        }

        GameObject dep2 = GameObject.Find("depP2");
        // For example, a length of 200 and a depP2 y scale of 20 gives 200 - 60 = 140, which the
        // shifts below halve to 70. A width of 120 halves to 60.
        tableLenght = tableLenght - ((int)dep2.transform.localScale.y + 40);
        tableWidth = tableWidth >> 1;
        tableLenght = tableLenght >> 1;


        // The rectangle is centred on the origin. With the values above it is (-60, -70, 120,
        // 140), and its cells are 40 by 70. The rect's y axis is used as world z.
        Rect tableRect = new Rect(-tableWidth, -tableLenght, tableWidth << 1, tableLenght << 1);

        List<Rect> terrainCells = new List<Rect>();

        Vector2 dimRect = new Vector2(3, 2);//3 columns, 2 rows

        int wRect = (int)tableRect.width / (int)dimRect.x;
        int hRect = (int)tableRect.height / (int)dimRect.y;

        int xRect = (int)tableRect.xMin;
        int yRect = (int)tableRect.yMin;

        for (int x = 0; x < dimRect.x; x++)
        {
            for (int y = 0; y < dimRect.y; y++)
            {
                Rect newRect = new Rect(xRect + wRect * x, yRect + hRect * y, wRect, hRect);
                terrainCells.Add(newRect);
            }
        }



        foreach (Rect cell in terrainCells)
        {
            // Type 0 is ice asteroids, type 1 is rock asteroids and type 2 is cloud. Network and
            // hotseat battles pick a random type for each cell. The campaign "battle" scene picks the type
            // from the sun region, and any other case keeps ice.
            int groundType = 0;
            if (mode.gameModeVar == gameMode.EGameMode.hotseatbattle || mode.gameModeVar == gameMode.EGameMode.networkbattle)
            {
                groundType = UnityEngine.Random.Range(0, 3);
            }
            else if (mode.gameModeVar == gameMode.EGameMode.campaign)
            {
                if (SceneManager.GetActiveScene().name == "battle")
                {
                    if (solarRegion == spaceRegion.flareRegion || solarRegion == spaceRegion.innerBiosphere || solarRegion == spaceRegion.mercurialZone)
                    {
                        groundType = 0;
                    }
                    else if (solarRegion == spaceRegion.primaryBiosphere)
                    {
                        groundType = 1;
                    }
                    else
                    {
                        groundType = 2;
                    }
                }
            }

            string groundName = string.Empty;
            if (groundType == 0)
            {
                groundName = "asteroids_ice";
            }
            else if (groundType == 1)
            {
                groundName = "asteroids_rock";
            }
            else if (groundType == 2)
            {
                groundName = "cloud";
            }

            int rdValue;
            // Random.Range(0, 3) on ints returns 0, 1 or 2, so a cell gets one piece with chance
            // 1/3 and none otherwise. The loop body runs rdValue times.
            if (UnityEngine.Random.Range(0, 3) == 0) { rdValue = 1; } else { rdValue = 0; }
            for (int j = rdValue, len = 0; len < j; len++)
            {

                // The position is uniform within the cell's bounds, with the rect's y bounds used
                // for z.
                Vector3 randomPos = new Vector3(UnityEngine.Random.Range(cell.xMin, cell.xMax), 0, UnityEngine.Random.Range(cell.yMin, cell.yMax));

                // Each piece is network-instantiated with a random rotation about the vertical
                // axis.
                PhotonNetwork.Instantiate(groundName, randomPos, Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0)), 0);
            }
        }
    }



    /// <summary>
    /// Makes a single attempt at a point within the x range width and the z range height. If that
    /// point is outside the zone, the zone's own position is returned.
    /// </summary>
    Vector3 getRandomPos(GameObject zone, Vector2 width, Vector2 height)
    {
        Vector3 posToCheck = new Vector3(UnityEngine.Random.Range(width.x, width.y), 0, UnityEngine.Random.Range(height.x, height.y));

        if (isPositionInDepZone(zone, posToCheck))
        {
            return posToCheck;
        }

        return zone.transform.position;
    }

    /// <summary>
    /// Draws points in a box centred on pos. After each point that falls outside the zone, width
    /// and height shrink by 1, so later tries move closer to pos. The zone position is returned
    /// only if a size ends below zero; a start of 2.5 goes 1.5, 0.5, -0.5 and falls back.
    /// </summary>
    Vector3 getRandomPos(GameObject zone, Vector3 pos, float width, float height)
    {
        Vector3 posToCheck = new Vector3(pos.x + (UnityEngine.Random.Range(0, width) - width / 2), 0, pos.z + (UnityEngine.Random.Range(0, height) - height / 2));

        while (!isPositionInDepZone(zone, posToCheck) && (width > 0 && height > 0))
        {
            posToCheck = new Vector3(pos.x + (UnityEngine.Random.Range(0, width) - width / 2), 0, pos.z + (UnityEngine.Random.Range(0, height) - height / 2));
            width--;
            height--;
        }

        if (width < 0 || height < 0)
        {
            return zone.transform.position;
        }
        else
        {
            return posToCheck;
        }

    }

    /// <summary>
    /// Returns true when any ship in escortToCheck is closer to pos than twice the radius minus 2.
    /// For example, radius 5 gives a threshold of 8 units.
    /// </summary>
    bool isCollidingCircle(Vector3 pos, float radius)
    {
        foreach (GameObject ship in escortToCheck)
        {
            if (Vector3.Distance(pos, ship.transform.position) < radius * 2 - 2)
            {
                Debug.Log(Vector3.Distance(pos, ship.transform.position));
                Debug.Log(radius * 2 - 2);
                Debug.Break();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each candidate lies exactly radius units from pos, because the random direction is
    /// normalized. After each point that falls outside the zone the radius drops by 0.5. Once it
    /// reaches 0 or below, the zone's position is returned instead.
    /// </summary>
    Vector3 getRandomPos(GameObject zone, Vector3 pos, float radius)
    {
        Vector2 tempPos = UnityEngine.Random.insideUnitCircle.normalized * radius;
        Vector3 posToCheck = new Vector3(pos.x + tempPos.x, 0, pos.z + tempPos.y);

        while (!isPositionInDepZone(zone, posToCheck) && radius > 0)
        {
            posToCheck = new Vector3(pos.x + tempPos.x, 0, pos.z + tempPos.y);
            tempPos = UnityEngine.Random.insideUnitCircle.normalized * radius;
            radius -= .5f;
        }

        if (radius <= 0)
        {
            return zone.transform.position;
        }
        else
        {
            return posToCheck;
        }

    }
}
