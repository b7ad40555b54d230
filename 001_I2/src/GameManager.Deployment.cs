/*
 * Places computer-side ships in deployment zones, applies the sun direction and builds the player,
 * ship and squadron records that Photon RPCs deliver, then runs the choice of who plays first and
 * the per-frame game loop. deployShipsInZones keeps the ships flagged for deployment, sorts them
 * by category into three lists and hands zones to deployAIShips, which takes ships off those lists
 * as it positions them. addPlayer, addShipToPlayerRPC and addShipToSquadronRPC fill the shared
 * players list, unit lists and squadrons. Once both players finish deployment, Update calls
 * orderPlayers a single time. On the master client that leads to either selectFirstPlayerRPC or
 * startBattle, and startBattle sets currentPlayer so that PlayerUpdate and the AI can run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Tests whether a point lies inside a zone on the x/z plane. The zone's localScale.x is used
    /// as its width and localScale.y as its depth. The rectangle's lower edges are moved 5 units
    /// inward while the width and height shrink by only 5, so the upper edges stay where they are.
    /// For example, a zone centred at x = 0 with scale 40 gives x from -15 to 20.
    /// </summary>
    bool isPositionInDepZone(GameObject zone, Vector3 pos)
    {
        Rect rect1 = new Rect(zone.transform.position.x - zone.transform.localScale.x / 2f + 5, zone.transform.position.z - zone.transform.localScale.y / 2f + 5, zone.transform.localScale.x - 5, zone.transform.localScale.y - 5);
        // The point is treated as a 0.1 by 0.1 square so that Rect.Overlaps can be used for the
        // test.
        Rect rect2 = new Rect(pos.x, pos.z, 0.1f, 0.1f);
        return rect1.Overlaps(rect2);
    }

    /// <summary>
    /// Fills one zone from the front of the three lists. The lists are passed by ref and each
    /// placed ship is removed from them, so later calls on other zones see only the ships left
    /// over. Every ship is turned to face the world origin. The shared escortToCheck list is
    /// cleared and refilled here with the ships just placed.
    /// </summary>
    private void deployAIShips(ref List<GameObject> battleshipList, ref List<GameObject> cruiserList, ref List<GameObject> escortList, GameObject zone)
    {
        Vector3 zonePos = new Vector3(zone.transform.position.x, 0, zone.transform.position.z);

        // Random spot within the whole zone, used only for the battleship at the front of the
        // list; at most one battleship is placed per call.
        Vector3 pos = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);

        if (battleshipList.Count > 0)
        {
            GameObject ship = battleshipList[0];
            battleshipList.Remove(ship);

            ship.transform.position = pos;
            ship.transform.LookAt(Vector3.zero);
        }

        // The cruiser pass runs only while the ship at the front of cruiserList is a cruiser. The
        // check at the bottom of the loop ends it as soon as a ship of another category reaches
        // the front.
        bool checkEscortBS = true;
        if (cruiserList.Count <= 0)
            checkEscortBS = false;

        while (checkEscortBS && cruiserList.Count > 0)
        {
            GameObject ship = cruiserList[0];
            escortToCheck.Clear();

            if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
            {
                // A cruiser in a squadron has all of its squadron's ships placed as a chain: each
                // ship is placed within 7.5 units of the previous ship's spot, starting from one
                // random spot in the zone.
                if (ship.GetComponent<ShipProfile>().squadron)
                {
                    Vector3 pos2 = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);

                    foreach (GameObject escort in ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                    {
                        Vector3 pos3 = getRandomPos(zone, pos2, 7.5f);

                        escortToCheck.Add(escort);
                        escort.transform.position = pos3;
                        pos2 = pos3;
                        escort.transform.LookAt(Vector3.zero);
                        // Each squadron member is taken off cruiserList here, including the ship
                        // at the front, which is what moves the outer loop on to the next ship.
                        cruiserList.Remove(escort);

                        escort.GetComponentInChildren<squadronCircle>().updatePos();
                        escort.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                        escort.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                    }
                }
                else
                {
                    ship.transform.position = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);
                    ship.transform.LookAt(Vector3.zero);
                    cruiserList.Remove(ship);
                }

                // After each cruiser group, escort squadrons are placed from the front of
                // escortList. This stops only when the front ship is not an escorter. The lists
                // built in deployShipsInZones hold only escorters, so this pass runs until
                // escortList is empty.
                bool checkCruise = true;
                escortToCheck.Clear();

                while (checkCruise && escortList.Count > 0)
                {
                    GameObject ship2 = escortList[0];

                    if (ship2.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                    {
                        int escortCount = 1;

                        Vector3 pos2 = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);

                        foreach (GameObject escort in ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                        {
                            // The spacing between links in an escort chain is the ship's own
                            // baseSize, so larger bases are spread further apart.
                            Vector3 pos3 = getRandomPos(zone, pos2, escort.GetComponent<ShipProfile>().baseSize);

                            escort.transform.position = pos3;
                            pos2 = pos3;
                            escort.transform.LookAt(Vector3.zero);
                            escort.GetComponentInChildren<squadronCircle>().updatePos();
                            escortToCheck.Add(escort);
                            escortList.Remove(escort);
                            escortCount++;
                        }

                        // Squadron lines and the lead ship's circle are refreshed once, after
                        // every member has moved.
                        ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                        ship2.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                    }

                    if (ship2.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                        checkCruise = false;
                }
            }
            else
            {
                // Reached when the front of cruiserList is not a cruiser. Escorts are placed the
                // same way, and the head check below then ends the outer loop.
                bool checkCruise = true;
                escortToCheck.Clear();

                while (checkCruise && escortList.Count > 0)
                {
                    GameObject ship2 = escortList[0];

                    if (ship2.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                    {
                        Vector3 pos2 = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);

                        foreach (GameObject escort in ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                        {
                            Vector3 pos3 = getRandomPos(zone, pos2, escort.GetComponent<ShipProfile>().baseSize);

                            escort.transform.position = pos3;
                            pos2 = pos3;
                            escort.transform.LookAt(Vector3.zero);
                            escort.GetComponentInChildren<squadronCircle>().updatePos();
                            escortToCheck.Add(escort);
                            escortList.Remove(escort);
                        }

                        ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                        ship2.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                    }

                    if (ship2.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                        checkCruise = false;
                }
            }
            // With the cruiser-only list from deployShipsInZones, this check stays true. The first
            // call that finds cruisers therefore places every remaining cruiser, and the escorts,
            // in its zone.
            if (cruiserList.Count > 0)
            {
                if (cruiserList[0].GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.cruiser)
                    checkEscortBS = false;
            }
        }

        // Places escorts that were not handled by a cruiser pass, such as when cruiserList was
        // empty. Each escort chain link is spaced a fixed 8 units from the previous one.
        if (escortList.Count > 0)
        {
            bool checkEscort = true;
            escortToCheck.Clear();

            while (checkEscort && escortList.Count > 0)
            {
                GameObject ship2 = escortList[0];

                if (ship2.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                {
                    Vector3 pos2 = getRandomPos(zone, zonePos, zone.transform.localScale.x, zone.transform.localScale.y);

                    foreach (GameObject escort in ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships)
                    {
                        Vector3 pos3 = getRandomPos(zone, pos2, 8f);

                        escort.transform.position = pos3;
                        pos2 = pos3;
                        escort.transform.LookAt(Vector3.zero);
                        escort.GetComponentInChildren<squadronCircle>().updatePos();
                        escortToCheck.Add(escort);
                        escortList.Remove(escort);
                    }

                    ship2.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
                    ship2.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                }

                if (ship2.GetComponent<ShipProfile>().ShipCategory != ShipProfile.shipCategory.escorter)
                    checkEscort = false;
            }
        }
    }

    /// <summary>
    /// Sends every ship with needsDeployment to the given zones. zonesList must hold at least one
    /// zone: an empty list fails on zonesToUse[0], or with a division by zero in the modulo branch.
    /// </summary>
    private void deployShipsInZones(List<GameObject> zonesList, List<GameObject> ships)
    {
        List<GameObject> shipsToDeploy = new List<GameObject>();
        List<GameObject> zonesToUse = new List<GameObject>();
        // A copy is made so that removing used zones below does not change the caller's list.
        zonesToUse.AddRange(zonesList);

        foreach (GameObject ship in ships)
        {
            if (ship.GetComponent<ShipProfile>().needsDeployment)
                shipsToDeploy.Add(ship);
        }

        List<GameObject> battleshipList = new List<GameObject>();
        List<GameObject> cruiserList = new List<GameObject>();
        List<GameObject> escortList = new List<GameObject>();

        // The categories are sorted into separate lists so that deployAIShips can take
        // battleships, cruisers and escorts in that order.
        foreach (GameObject ship in shipsToDeploy)
        {
            if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.battleship)
                battleshipList.Add(ship);
            if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.cruiser)
                cruiserList.Add(ship);
            if (ship.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.escorter)
                escortList.Add(ship);
        }

        if (battleshipList.Count > 0)
        {
            List<GameObject> toRemove = new List<GameObject>();
            toRemove.AddRange(shipsToDeploy);

            // With more zones than battleships, each battleship gets its own random zone. That
            // zone is then removed so it cannot be picked again. For example, 3 zones and 2
            // battleships use 2 distinct random zones.
            if (zonesToUse.Count > battleshipList.Count)
            {
                // The count is read once at the start. Each deployAIShips call removes one
                // battleship, so the loop makes one call per battleship.
                for (int i = battleshipList.Count; i > 0; i--)
                {
                    GameObject zone = zonesToUse[Random.Range(0, zonesToUse.Count)];
                    deployAIShips(ref battleshipList, ref cruiserList, ref escortList, zone);
                    zonesToUse.Remove(zone);
                }
            }
            else if (zonesToUse.Count == battleshipList.Count)
            {
                // With equal counts, each zone is used exactly once, in list order.
                foreach (GameObject zone in zonesToUse)
                {
                    deployAIShips(ref battleshipList, ref cruiserList, ref escortList, zone);
                }
            }
            else
            {
                GameObject zone = zonesToUse[0];

                // With fewer zones than battleships, zones are reused by index modulo. For
                // example, 3 battleships and 2 zones count i down 3, 2, 1, giving zones 1, 0, 1.
                for (int i = battleshipList.Count; i > 0; i--)
                {
                    zone = zonesToUse[i % zonesToUse.Count];
                    deployAIShips(ref battleshipList, ref cruiserList, ref escortList, zone);
                }
            }
        }
        else
        {
            // With no battleships, every cruiser and escort goes into the first zone.
            deployAIShips(ref battleshipList, ref cruiserList, ref escortList, zonesToUse[0]);
        }
    }


    #region RPC
    /// <summary>
    /// The sun side and region arrive as ints and are cast back to their enums before the lighting
    /// is applied.
    /// </summary>
    [PunRPC]
    void syncSolar(int dir, int reg)
    {
        solarDirection = (shipSide)dir;
        solarRegion = (spaceRegion)reg;
        initSunLight();
    }

    /// <summary>
    /// Each side sets three things to agree: the compass, which is laid flat by its 90 degree x
    /// rotation and turned by y; the direction vector; and the yaw of the object named "LIGHTS". A
    /// value outside the four cases leaves all three unchanged.
    /// </summary>
    void initSunLight()
    {
        switch (solarDirection)
        {
            case shipSide.front:
                sunDirectionCompass.transform.eulerAngles = new Vector3(90, 0, 0);
                sunDirectionVector = Vector3.forward;
                GameObject.Find("LIGHTS").transform.eulerAngles = new Vector3(0, -90, 0);
                break;
            case shipSide.back:
                sunDirectionCompass.transform.eulerAngles = new Vector3(90, 180, 0);
                sunDirectionVector = Vector3.forward * -1;
                GameObject.Find("LIGHTS").transform.eulerAngles = new Vector3(0, 90, 0);
                break;
            case shipSide.left:
                sunDirectionCompass.transform.eulerAngles = new Vector3(90, -90, 0);
                sunDirectionVector = Vector3.right * -1;
                GameObject.Find("LIGHTS").transform.eulerAngles = new Vector3(0, 180, 0);
                break;
            case shipSide.right:
                sunDirectionCompass.transform.eulerAngles = new Vector3(90, 90, 0);
                sunDirectionVector = Vector3.right;
                GameObject.Find("LIGHTS").transform.eulerAngles = new Vector3(0, 0, 0);
                break;
        }
    }

    /// <summary>
    /// Fills in the GCPlayer found by its view ID and appends it to players. A repeated call adds
    /// the same player twice.
    /// </summary>
    [PunRPC]
    void addPlayer(int playerViewID, int extID, string playerName, bool sec, int numberOfShips, int rerolls)
    {
        GCPlayer newPlayer = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
		newPlayer.externalID = extID;
        newPlayer.prettyName = playerName;
        newPlayer.secondus = sec;
        newPlayer.playerNumberOfShips = numberOfShips;
        newPlayer.orderReroll = rerolls;
        // Side colours are assigned only online, where secondus picks yellow over blue. Offline
        // players keep the colour they already have.
        if(!PhotonNetwork.offlineMode)
        newPlayer.color = sec ? yellowColor : blueColor;
        players.Add(newPlayer);
    }
    #region PLAYER

    [PunRPC]
    void addBoostToShipRPC(int shipViewID, int boostID)
    {
        // The int is cast to the EBoostCard enum and added to the ship's boost cards.
        GameObject ship = PhotonView.Find(shipViewID).gameObject;
        ship.GetComponent<ShipProfile>().boostCards.Add((ShipProfile.EBoostCard)boostID);
    }

    /// <summary>
    /// Sorting by externalID gives every client the same player order, whatever order the RPCs
    /// arrived in. The method needs at least two players, because players[1] is read.
    /// </summary>
    void orderPlayers()
    {
        players.Sort(delegate(GCPlayer p1, GCPlayer p2)
        {
            return p1.externalID.CompareTo(p2.externalID);
        });

        // Objectives are bound to player objects here. A later reversal of the list in startBattle
        // does not swap them.
        foreach (missionObjective objective in mission.player1objectives)
        {
            objective.player = players[0];
        }

        foreach (missionObjective objective in mission.player2objectives)
        {
            objective.player = players[1];
        }

        // Only the master client decides who goes first, and it broadcasts the result to every
        // client.
        if (PhotonNetwork.player.isMasterClient)
        {
            switch (mission.firstPlayer)
            {
                // Any other firstPlayer value lets a randomly chosen player decide.
                default:
                    GCPlayer first = players[Random.Range(0, players.Count)];
                    GetComponent<PhotonView>().RPC("selectFirstPlayerRPC", PhotonTargets.All, PhotonView.Get(first.gameObject).viewID);
                    break;
                case gameMission.whoPlayFirst.alwaysPlayerOne:
                    originalTurnPlayer = players[0];
                    // startBattle(false) keeps players[0] first, while true below reverses the
                    // list so that players[1] plays first.
                    GetComponent<PhotonView>().RPC("startBattle", PhotonTargets.All, false);
                    break;
                case gameMission.whoPlayFirst.alwaysPlayerTwo:
                    originalTurnPlayer = players[1];
                    GetComponent<PhotonView>().RPC("startBattle", PhotonTargets.All, true);
                    break;
                case gameMission.whoPlayFirst.playerOneDecide:
                    GCPlayer one = players[0];
                    GetComponent<PhotonView>().RPC("selectFirstPlayerRPC", PhotonTargets.All, PhotonView.Get(one.gameObject).viewID);
                    break;
                case gameMission.whoPlayFirst.playerTwoDecide:
                    GCPlayer two = players[1];
                    GetComponent<PhotonView>().RPC("selectFirstPlayerRPC", PhotonTargets.All, PhotonView.Get(two.gameObject).viewID);
                    break;
            }
        }
    }

    [PunRPC]
    void addShipToPlayerRPC(int playerViewID, int shipViewID, string shipName, int cdt)
    {
        // Sets the ship's name and leadership value and builds its base compass. It then links the
        // ship and its owning player both ways.
        GameObject ship = PhotonView.Find(shipViewID).gameObject;

        ship.GetComponent<ShipProfile>().shipName = shipName;
        ship.GetComponent<ShipProfile>().LeaderShip = cdt;
        createCompass(ship);

        GCPlayer player = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();

        ship.GetComponent<ShipProfile>().owner = player;

        player.units.Add(ship);
    }

    /// <summary>
    /// Builds the base UI under the ship. The prefab is picked by baseSize truncated to an int, so
    /// a baseSize of 4.7 loads "UI/base_4".
    /// </summary>
    void createCompass(GameObject ship)
    {
        int circleSize = (int)(ship.GetComponent<ShipProfile>().baseSize);

        GameObject compass = Instantiate(Resources.Load<GameObject>("UI/base_" + circleSize), Vector3.zero, ship.transform.rotation);
        // The compass is pointed straight down and then parented with worldPositionStays false, so
        // its rotation is kept relative to the ship.
        compass.transform.forward = Vector3.up * -1;
        compass.transform.SetParent(ship.transform, false);
        // The line's second point is set from the negated local height of the "modele3D" child.
        compass.GetComponent<GCLineRenderer>().points[1] = new Vector3(0, 0, ship.transform.Find("modele3D").localPosition.y * -1);
        compass.name = "Compass";
        compass.transform.localPosition = Vector3.zero;
        // The "Instinct" part of the base is kept only for tyranid ships.
        if (ship.GetComponent<ShipProfile>().faction != ArmyList.faction.tyranids)
            Destroy(compass.transform.Find("Instinct").gameObject);
        compass.GetComponent<baseUI>().ship = ship;
        compass.GetComponent<baseUI>().updateData();
    }

    /// <summary>
    /// Leadership by faction and category. Space marines get 10, 9 or 8 for battleship, cruiser or
    /// other. Tyranids get 9 for a battleship and 7 otherwise. Other factions get 10 for a
    /// battleship whose prettyCategory is also battleship, 9 for other battleships, 8 for cruisers
    /// and 7 otherwise.
    /// </summary>
    int calculateCdt(ShipProfile profile)
    {
        switch (profile.faction)
        {
            case ArmyList.faction.spaceMarines:
                return profile.ShipCategory == ShipProfile.shipCategory.battleship ? 10 : profile.ShipCategory == ShipProfile.shipCategory.cruiser ? 9 : 8;
            case ArmyList.faction.tyranids:
                return profile.ShipCategory == ShipProfile.shipCategory.battleship ? 9 : 7;
            default:
                return profile.ShipCategory == ShipProfile.shipCategory.battleship ? profile.prettyCategory == ShipProfile.EprettyCategory.battleship ? 10 : 9 : profile.ShipCategory == ShipProfile.shipCategory.cruiser ? 8 : 7;
        }
    }

    /// <summary>
    /// Adds the ship to the squadron, raising the original ship count and adding its point value.
    /// The ship also keeps a back-reference to the squadron.
    /// </summary>
    [PunRPC]
    void addShipToSquadronRPC(int squadronViewID, int shipViewID)
    {
        GameObject ship = (PhotonView.Find(shipViewID)).gameObject;

        GameObject squadron = (PhotonView.Find(squadronViewID)).gameObject;
        squadron.GetComponent<Squadron>().ships.Add(ship);
        squadron.GetComponent<Squadron>().originalNumberOfShips++;
        squadron.GetComponent<Squadron>().totalPointValue += ship.GetComponent<ShipProfile>().pointValue;
        ship.GetComponent<ShipProfile>().squadron = squadron;

        GameObject sq = Instantiate(Resources.Load<GameObject>("UI/squadronCircle"), Vector3.zero, Quaternion.identity);
        sq.transform.SetParent(ship.transform, false);
        sq.transform.localPosition = Vector3.zero;
        // The fixed name matters, because deployment and position syncing look this child up with
        // transform.Find("squadronCircle").
        sq.name = "squadronCircle";
        sq.GetComponent<squadronCircle>().updatePos();
    }

    [PunRPC]
    void createLinesSquadronRPC(int squadronViewID)
    {
        GameObject squadron = (PhotonView.Find(squadronViewID)).gameObject;
        squadron.GetComponent<Squadron>().createLines();
    }
    #endregion

    /// <summary>
    /// Paints each player's bases in that player's colour and sets the "_secondus" shader flag on
    /// space marine meshes. Neutral ships in shipsToNoOne are greyed out. Each base UI is refreshed
    /// afterwards.
    /// </summary>
    void colorBases()
    {
        foreach (GameObject unit in players[0].units)
        {
            unit.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = players[0].color;
            if (unit.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines)
            {
                List<MeshRenderer> meshes = new List<MeshRenderer>();
                unit.transform.GetComponentsInChildren<MeshRenderer>(true, meshes);
                foreach (MeshRenderer mesh in meshes)
                {
                    // Going through mesh.materials gives per-renderer material instances, so the
                    // flag does not change the shared material assets.
                    foreach (Material mat in mesh.materials)
                    {
                        mat.SetFloat("_secondus", players[0].secondus ? 1 : 0);
                    }
                }
            }
            unit.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }
        foreach (GameObject unit in players[1].units)
        {
            unit.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = players[1].color;
            if (unit.GetComponent<ShipProfile>().faction == ArmyList.faction.spaceMarines)
            {
                List<MeshRenderer> meshes = new List<MeshRenderer>();
                unit.transform.GetComponentsInChildren<MeshRenderer>(true, meshes);
                foreach (MeshRenderer mesh in meshes)
                {
                    foreach (Material mat in mesh.materials)
                    {
                        mat.SetFloat("_secondus", players[1].secondus ? 1 : 0);
                    }
                }
            }
            unit.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }

        foreach (GameObject waves in players[0].ordnanceWaves)
        {
            // In a torpedo wave the line is coloured once, on the wave, and mine waves are
            // skipped. Here ordnances[0] is read only when torpedoeWave is true.
            if(waves.GetComponent<OrdnanceWave>().torpedoeWave && waves.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine)
                waves.GetComponent<GCLineRenderer>().color = players[0].color;
            foreach (GameObject ordnance in waves.GetComponent<OrdnanceWave>().ordnances)
            {
                // For the first player, ordnance outside torpedo waves gets the line colour on
                // each ordnance item.
                if (!waves.GetComponent<OrdnanceWave>().torpedoeWave) 
                ordnance.GetComponent<GCLineRenderer>().color = players[0].color;
                if (ordnance.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.spaceMarines && players[0].secondus)
                {
                    List<MeshRenderer> meshes = new List<MeshRenderer>();
                    ordnance.transform.GetComponentsInChildren<MeshRenderer>(true, meshes);
                    foreach (MeshRenderer mesh in meshes)
                    {
                        mesh.material.SetFloat("_secondus", 1);
                    }
                }
            }
        }

        foreach (GameObject waves in players[1].ordnanceWaves)
        {
            if (waves.GetComponent<OrdnanceWave>().torpedoeWave && waves.GetComponent<OrdnanceWave>().ordnances[0].GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine)
                waves.GetComponent<GCLineRenderer>().color = players[1].color;
            foreach (GameObject ordnance in waves.GetComponent<OrdnanceWave>().ordnances)
            {
                // For the second player, the per-item colour and the shader flag are both applied
                // only to space marine ordnance when that player is secondus.
                if (ordnance.GetComponent<OrdnanceProfile>().faction == ArmyList.faction.spaceMarines && players[1].secondus)
                {
                    if (!waves.GetComponent<OrdnanceWave>().torpedoeWave)
                        ordnance.GetComponent<GCLineRenderer>().color = players[1].color;
                    List<MeshRenderer> meshes = new List<MeshRenderer>();
                    ordnance.transform.GetComponentsInChildren<MeshRenderer>(true, meshes);
                    foreach (MeshRenderer mesh in meshes)
                    {
                        mesh.material.SetFloat("_secondus", 1);
                    }
                }
            }
        }

        foreach (GameObject shipNeutre in shipsToNoOne)
        {
            shipNeutre.transform.Find("Compass").Find("hp_circle").GetComponent<Image>().color = Color.gray;
            shipNeutre.transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }
    }

    /// <summary>
    /// Sets up the scenario for the current examID. Ids 0, 3 and 13 block orders for the first
    /// player. Ids listed in nextPhaseExam move on one phase. Several ids damage the first unit,
    /// and those cases assume that unit exists.
    /// </summary>
    void setSpecialStuffExam()
    {
        if (examID == 0 || examID == 3 || examID == 13)
        {
            players[0].canGiveOrder = false;
        }

        if (nextPhaseExam.Contains(examID))
        {
            nextPhase();
        }

        if (examID == 0)
        {
            // In exam 0, up to the first two units of the first player are marked as having passed
            // the morale check for targets and may shoot anywhere.
            if (players[0].units.Count > 0)
            {
                players[0].units[0].GetComponent<CurrentState>().moraleForTargetsDone = true;
                players[0].units[0].GetComponent<CurrentState>().shootAnywhere = true;
            }
            if (players[0].units.Count > 1)
            {
                players[0].units[1].GetComponent<CurrentState>().moraleForTargetsDone = true;
                players[0].units[1].GetComponent<CurrentState>().shootAnywhere = true;
            }
        }

        if (examID == 0 || examID == 1 || examID == 2 || examID == 4 || examID == 5 || examID == 11 || examID == 14)
        {
            foreach (GameObject ship in players[1].units)
            {
                // The second player's ships get movedThisTurn set to 10 in these exams.
                ship.GetComponent<CurrentState>().movedThisTurn = 10;
            }
        }

        if (examID == 4)
        {
            players[1].units[0].GetComponent<ShipProfile>().currentHP--;
            // After each HP change the compass UI is refreshed so that the base shows the new
            // value.
            players[1].units[0].transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }
        else if (examID == 12)
        {
            // Exam 12 takes 2 HP from the first player's first ship and adds three critical
            // damages: fire, engine room and portside armament.
            players[0].units[0].GetComponent<ShipProfile>().currentHP = players[0].units[0].GetComponent<ShipProfile>().currentHP - 2;
            players[0].units[0].GetComponent<ShipProfile>().criticalDamages.Add(GameManager.criticalDamage.fire);
            players[0].units[0].GetComponent<ShipProfile>().criticalDamages.Add(GameManager.criticalDamage.engineRoomDamaged);
            players[0].units[0].GetComponent<ShipProfile>().criticalDamages.Add(GameManager.criticalDamage.portsideArmamentDamaged);
            players[0].units[0].transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }
        else if (examID == 13)
        {
            players[0].units[0].GetComponent<ShipProfile>().currentHP = players[0].units[0].GetComponent<ShipProfile>().currentHP - 6;
            players[0].units[0].transform.Find("Compass").gameObject.GetComponent<baseUI>().updateData();
        }
    }

    GCPlayer getPlayerByPhoton()
    {
        // Returns the player whose externalID equals the local Photon player's ID, or null when
        // none matches.
        return players.Find(x => x.externalID == PhotonNetwork.player.ID);
    }

    [PunRPC]
    void endDeployment(int playerViewID)
    {
        GCPlayer player = (PhotonView.Find(playerViewID)).gameObject.GetComponent<GCPlayer>();
        // Update keeps running deployment input until both players have this flag set.
        player.deploymentDone = true;
    }

    [PunRPC]
    void syncShipPos(int shipViewID, Vector3 position, Vector3 euler)
    {
        GameObject ship = PhotonView.Find(shipViewID).gameObject;

        ship.transform.position = position;
        ship.transform.eulerAngles = euler;
        if (ship.GetComponent<GCsyncMovement>() != null)
        {
            // The start and end of the sync pose are both set to the new pose, so interpolation
            // between them holds the ship at that pose.
            ship.GetComponent<GCsyncMovement>().syncStartPosition = ship.transform.position;
            ship.GetComponent<GCsyncMovement>().syncEndPosition = ship.transform.position;
            ship.GetComponent<GCsyncMovement>().syncStartRotation = ship.transform.rotation;
            ship.GetComponent<GCsyncMovement>().syncEndRotation = ship.transform.rotation;
        }
        // Squadron visuals are updated only for ships that have a profile and belong to a
        // squadron.
        if (ship.GetComponent<ShipProfile>() != null)
            if (ship.GetComponent<ShipProfile>().squadron != null)
            {
                ship.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
                ship.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
            }
    }
    #region Game start
    [PunRPC]
    void selectFirstPlayerRPC(int playerViewID)
    {
        // Runs on every client, because the RPC goes to all targets. Each client stores who
        // decides and starts waiting for the decision.
        originalTurnPlayer = PhotonView.Find(playerViewID).gameObject.GetComponent<GCPlayer>();
        StartCoroutine(selectFirstPlayer());
    }

    /// <summary>
    /// Offline, a human decider gets the choice screen and an AI decider flips a coin. Online, only
    /// the client whose Photon ID matches the decider acts on it, and every other client shows the
    /// waiting screen.
    /// </summary>
    IEnumerator selectFirstPlayer()
    {
        originalTurnPlayer.hasToTakeDecision = true;
        string braceMessage = originalTurnPlayer.prettyName + " " + ScriptLocalization.UI.firstSecond;
        if (PhotonNetwork.offlineMode)
        {
            if (originalTurnPlayer.GetComponent<GCPlayer>().human)
            {
                uiManager.switchFirstPlayerSelection(true, braceMessage);
            }
            else
            {
                if (Random.Range(0, 2) == 0)
                {
                    goFirst();
                }
                else
                {
                    goSecond();
                }
            }
        }
        else
        {
            if (originalTurnPlayer.externalID == PhotonNetwork.player.ID)
            {
                if (originalTurnPlayer.GetComponent<GCPlayer>().human)
                {
                    uiManager.switchFirstPlayerSelection(true, braceMessage);
                }
                else
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        goFirst();
                    }
                    else
                    {
                        goSecond();
                    }
                }
            }
            else
            {
                uiManager.switchWaiting(true);
            }
        }

        // The wait lasts until startBattle clears hasToTakeDecision, after which the waiting
        // screen is hidden.
        while (originalTurnPlayer.hasToTakeDecision)
        {
            yield return null;
        }
        uiManager.switchWaiting(false);
    }

    public void goFirst()
    {
        uiManager.switchFirstPlayerSelection(false, string.Empty);
        // The list is reversed only when the decider is not already at index 0, so the decider
        // plays first. For example, a decider at players[1] gives true, and the reversal moves
        // them to the front.
        GetComponent<PhotonView>().RPC("startBattle", PhotonTargets.All, players[0] != originalTurnPlayer);
    }

    public void goSecond()
    {
        uiManager.switchFirstPlayerSelection(false, string.Empty);
        // The list is reversed only when the decider is at index 0, so the other player moves to
        // the front and plays first.
        GetComponent<PhotonView>().RPC("startBattle", PhotonTargets.All, players[0] == originalTurnPlayer);
    }

    [PunRPC]
    void startBattle(bool reverse)
    {
        // Clearing the flag ends the wait loop in selectFirstPlayer.
        if (originalTurnPlayer != null)
            originalTurnPlayer.hasToTakeDecision = false;
        if (reverse)
        {
            players.Reverse();
        }
        // Whoever is at index 0 after the optional reversal becomes the current and original turn
        // player before the first phase starts.
        currentPlayer = players[0];
        originalTurnPlayer = currentPlayer;
        originalTurnPlayer.hasToTakeDecision = false;
        showTurnChange();
        initPhase(true);
    }

    #endregion
    #endregion

    void Update()
    {
        // W triggers cheatBattle on every frame it is pressed.
        if(Input.GetKeyDown(KeyCode.W))
            cheatBattle();

        // While turnPhase is 666, the circles of the squadron being deployed turn by 3 each frame.
        if (turnPhase == 666 && currentSquadronDeployed)
        {
            currentSquadronDeployed.GetComponent<Squadron>().ships.ForEach(obj =>
            {
                obj.transform.Find("squadronCircle").GetComponent<squadronCircle>().Rotate(3f);
            });
        }

        // Nothing else runs until two players exist, and it stops once the battle has ended.
        if (players.Count < 2 || battleEnded)
            return;

        if (eventsManager != null && !nextLevelName.battleLoaded)
        {
            checkEventForStart();
        }

        // An open dialogue pauses all of the input and turn logic below.
        if (dialogueUI.dialogueDisplaying)
            return;

        if (!players[0].deploymentDone || !players[1].deploymentDone)
        {
            touchInputDeployment();
            return;
        }

        // While selectTimer counts down, acting is blocked. When it reaches zero, it is clamped to
        // 0, the selection result is applied and acting is allowed again.
        if (selectTimer > 0)
        {
            CanAct = false;
            selectTimer -= Time.deltaTime;
            if (selectTimer > 0)
                return;
            else
            {
                selectTimer = 0;
                selectNextShipResult();
                CanAct = true;
            }
        }

        // A one-time setup after deployment, guarded by playerSelected. currentPlayer stays null
        // until the startBattle RPC arrives, so without the flag orderPlayers would run again
        // every frame.
        if (!currentPlayer && !playerSelected)
        {
            currentSquadronDeployed = null;
            if (turnPhase == 666)
            {
                askDepYes();
            }
            shipUI.hideAllSubs();
            playerSelected = true;
            orderPlayers();
            uiManager.setTurnPhase();
            if (mode.gameModeVar == gameMode.EGameMode.examen)
            {
                setSpecialStuffExam();
            }
            uiManager.switchWaiting(false);

            // The camera centres on the first player's first unit, else the second player's first
            // unit, else the origin.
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

            return;
        }

        if (!currentPlayer)
            return;

        // Human turns need CanAct, while AI players always update.
        if (CanAct || !currentPlayer.human)
            PlayerUpdate();

        camInput();

        I_ArtificialIntelligence AI = GetComponent<I_ArtificialIntelligence>();
        if (AI != null && braceShip != null)
        {
            AI.CheckBraceForImpact();
        }
        if (AI != null)
        {
            // The AI's CustomUpdate runs only when it has no turn routine in progress and the
            // phase is neither 3 nor 5.
            if (AI.turnRoutine == null && turnPhase != 5 && turnPhase != 3)
            {
                AI.CustomUpdate();
            }
        }
    }
}
