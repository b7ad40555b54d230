using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Campaign map singleton. The map's cells are its children: GetChild(x).GetChild(y) is the cell
/// at map position (x, y), and each cell carries a caseInput. Fleets and missions are MapObjects
/// placed on a cell. The map state is what mapData.ContainedMapData saves, in the file of the
/// campaign being played (nextLevelName.campaign).
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager singleton;

    [HideInInspector]
    public ArmyList armyP1;
    [HideInInspector]
    public ArmyList armyP2;

    public MapPlayer player;                        //Flottes et cartes du joueur

    public GameObject playerFleetPrefab;            //Flotte du joueur posée sur une case (avec un MapObject)

    public GameObject tyranidFleetPrefab;           //Flotte tyranide posée sur une case (avec un MapObject)

    public List<GameObject> missionPrefabs = new List<GameObject>();   //Missions de la map, dans l'ordre de l'histoire

    public GameObject mainUI;

    public GameObject previewCam;

    public DialogueDisplay dialogueUI;

    public missionDone missionDoneUI;

    public armyCardsCreator armyCardsUI;            //Constructeur de flotte ouvert par armyCreator

    public ObjectDetail objectDetailUI;             //Panneau d'une mission touchée sur la map

    public Sprite[] spriteMission;                  //0 : mission principale, 1 : mission secondaire

    public bool Vitria;                             //Cette map est Vitria (sinon Cryptus ou une autre campagne)

    public int chapter;

    [HideInInspector]
    public bool CanAct = true;

    [HideInInspector]
    public string levelToLoad;

    [HideInInspector]
    public bool processingEndOfTurn;

    [HideInInspector]
    public int lastMainMissionDone;                 //Nombre de missions principales terminées

    [HideInInspector]
    public GameObject currentUnit;                  //Flotte du joueur qui doit bouger

    [HideInInspector]
    public List<GameObject> availableCases = new List<GameObject>();

    [HideInInspector]
    public List<GameObject> mapMissionDone = new List<GameObject>();

    [HideInInspector]
    public List<string> favoriteCardsID = new List<string>();
    [HideInInspector]
    public List<string> favoriteBonusCardsID = new List<string>();

    /// <summary>
    /// 0 Cryptus, 1 Vitria (both campaign 1, saved in one file), 2 Flesh Tearers or 3 Necrons, as
    /// planetCharges reads it; it names the save file.
    /// </summary>
    public int CurrentMap
    {
        get { return nextLevelName.campaign == 1 && !Vitria ? 0 : nextLevelName.campaign; }
    }

    private MapPlayer tyranid;

    private int turnNumber;

    private bool playerIsCurrent = true;

    private List<GameObject> mapMissions = new List<GameObject>();

    private Dictionary<GameObject, ArmyList.faction> fleetsFaction = new Dictionary<GameObject, ArmyList.faction>();

    private List<GameObject> fleetsActionTaken = new List<GameObject>();

    private List<ContainedMapData.shipCardData> shipCardsOfOtherMaps = new List<ContainedMapData.shipCardData>();

    void Awake()
    {
        singleton = this;

        if (GameObject.Find("ArmyListP1") != null)
        {
            armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
        }
        if (GameObject.Find("ArmyListP2") != null)
        {
            armyP2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();
        }
    }

    /// <summary>
    /// Restores the saved map, then applies what the mission or battle just played handed back
    /// through ArmyListP1, then goes on with the turn.
    /// </summary>
    void Start()
    {
        tyranid = GameObject.Find("Tyranid").GetComponent<MapPlayer>();

        // Like the army builders do for GameMode, the map makes its own data holder when none
        // came from an earlier scene, and reads into it its campaign's file.
        if (mapData.MapData == null)
        {
            GameObject data = new GameObject("mapData");
            data.AddComponent<mapData>();
            mapData.MapData.Load(CurrentMap);
        }

        if (mapData.MapData.savedMapData.loaded)
        {
            loadMap(mapData.MapData.savedMapData);
        }
        else
        {
            popMissions();
        }

        if (armyP1 != null && armyP1.backFromCampaignMission)
        {
            armyP1.backFromCampaignMission = false;
            if (armyP1.currentCampaignMissionID == "battle")
            {
                destroyFleets(armyP1.caseBattle, armyP1.mapFleetsToDestroy[0], armyP1.mapFleetsToDestroy[1]);
            }
            else
            {
                missionResult(armyP1.currentCampaignMissionID, armyP1.currentMissionFirstObjectiveDone, armyP1.currentMissionSecondObjectiveDone);
            }
        }

        if (processingEndOfTurn)
        {
            processNextBattle();
        }
        else
        {
            selectNextFleet();
            saveMap();
        }
    }

    //Déplace la flotte sélectionnée sur une case accessible
    public void moveFleet(Vector2 caseVector)
    {
        currentUnit.GetComponent<MapObject>().mapPosition = caseVector;
        currentUnit.transform.position = getCase(caseVector).transform.position;
        fleetsActionTaken.Add(currentUnit);

        // The map turn ends once every fleet of the player has moved.
        selectNextFleet();
        if (currentUnit == null)
        {
            endOfTurn();
        }
    }

    /// <summary>
    /// Adds a fleet of the given side and faction on a cell. A fleet that has taken its action
    /// waits for the next map turn before it moves or fights.
    /// </summary>
    public void generateFleetReinforcement(bool isForPlayer, ArmyList.faction faction, Vector2 mapPosition, bool actionTaken)
    {
        GameObject prefab = isForPlayer ? playerFleetPrefab : tyranidFleetPrefab;
        GameObject fleet = Instantiate(prefab, getCase(mapPosition).transform.position, prefab.transform.rotation);
        fleet.GetComponent<MapObject>().mapPosition = mapPosition;
        (isForPlayer ? player : tyranid).fleets.Add(fleet);
        fleetsFaction[fleet] = faction;
        if (actionTaken)
        {
            fleetsActionTaken.Add(fleet);
        }
    }

    /// <summary>
    /// Opens the fleet builder: the player picks ships within points, and an AI fleet within
    /// pointsTyty is built by the builder when the battle is launched (none for 0).
    /// </summary>
    public void armyCreator(int points, int pointsTyty)
    {
        mainUI.SetActive(false);
        armyCardsUI.maxArmy = points;
        armyCardsUI.AI_maxArmy = pointsTyty;
        // closeArmyBuilder empties the selection but leaves its points, so they start again here.
        armyCardsUI.currentArmy = 0;
        armyCardsUI.openCardUI();
    }

    /// <summary>
    /// ArmyListP1/ArmyListP2 hold the fleets (empty when the mission deploys its own); the map is
    /// saved so that it opens again as it was, and the level is opened through the loading scene.
    /// </summary>
    public void setArmyAndLaunchBattle()
    {
        saveMap();
        nextLevelName.levelName = levelToLoad;
        SceneManager.LoadScene("loading");
    }

    /// <summary>
    /// Fights the battle on armyP1.caseBattle without playing it: each side scores a random part of
    /// its own points, and loses one fleet for every 150 points the other side scored, as a played
    /// battle counts it (GameManager.endBattle).
    /// </summary>
    public void battleAuto()
    {
        int playerPoints = fleetPoints(fleetsAt(player, armyP1.caseBattle).Count);
        int tyranidPoints = fleetPoints(fleetsAt(tyranid, armyP1.caseBattle).Count);
        int playerScore = Random.Range(0, playerPoints + 1);
        int tyranidScore = Random.Range(0, tyranidPoints + 1);
        destroyFleets(armyP1.caseBattle, Mathf.FloorToInt(tyranidScore / 150f), Mathf.FloorToInt(playerScore / 150f));
        // The builder that called this closes itself after the call, so the next battle waits a frame.
        StartCoroutine(processNextBattleNextFrame());
    }

    private IEnumerator processNextBattleNextFrame()
    {
        yield return null;
        processNextBattle();
    }

    private void endOfTurn()
    {
        processingEndOfTurn = true;
        playerIsCurrent = false;
        processNextBattle();
    }

    /// <summary>
    /// A cell holding fleets of both sides is a battle, fought once a turn: the tyranid fleets
    /// there are marked as having acted. The player builds a fleet for it, or closing the builder
    /// fights it with battleAuto. With no battle left, the turn ends.
    /// </summary>
    private void processNextBattle()
    {
        foreach (GameObject fleet in player.fleets)
        {
            Vector2 pos = fleet.GetComponent<MapObject>().mapPosition;
            List<GameObject> tyranidFleets = fleetsAt(tyranid, pos);
            if (tyranidFleets.Exists(f => !fleetsActionTaken.Contains(f)))
            {
                foreach (GameObject tyranidFleet in tyranidFleets)
                {
                    if (!fleetsActionTaken.Contains(tyranidFleet))
                    {
                        fleetsActionTaken.Add(tyranidFleet);
                    }
                }
                armyP1.clearArmy();
                armyP2.clearArmy();
                armyP1.caseBattle = pos;
                levelToLoad = "battle";
                armyCreator(fleetPoints(fleetsAt(player, pos).Count), fleetPoints(tyranidFleets.Count));
                return;
            }
        }

        turnNumber++;
        fleetsActionTaken.Clear();
        // A dot for each side with a fleet on an orbit's cell; four bring that side's reinforcement.
        if (planetCharges.singleton != null)
        {
            foreach (int orbit in new List<int>(planetCharges.singleton.charges.Keys))
            {
                Vector2 pos = Vitria ? planetCharges.singleton.planetPositionInVitriaOrbit[orbit] : planetCharges.singleton.planetPositionInCryptusOrbit[orbit];
                if (fleetsAt(player, pos).Count > 0)
                {
                    planetCharges.singleton.addOneDot(orbit, true);
                }
                if (fleetsAt(tyranid, pos).Count > 0)
                {
                    planetCharges.singleton.addOneDot(orbit, false);
                }
            }
        }
        popMissions();
        processingEndOfTurn = false;
        playerIsCurrent = true;
        selectNextFleet();
        saveMap();
    }

    /// <summary>
    /// Points of a side with this many fleets on a battle cell: 200, 350, 500... so that 150
    /// points scored against a side is one of its fleets (GameManager.endBattle), and one or two
    /// tyranid fleets are the 200 and 350 rows of the builder's duel table.
    /// </summary>
    private static int fleetPoints(int fleets)
    {
        return 50 + 150 * fleets;
    }

    private void destroyFleets(Vector2 mapPosition, int playerFleets, int tyranidFleets)
    {
        List<GameObject> fleets = fleetsAt(player, mapPosition);
        for (int i = 0; i < playerFleets && i < fleets.Count; i++)
        {
            removeFleet(player, fleets[i]);
        }
        fleets = fleetsAt(tyranid, mapPosition);
        for (int i = 0; i < tyranidFleets && i < fleets.Count; i++)
        {
            removeFleet(tyranid, fleets[i]);
        }
    }

    private void removeFleet(MapPlayer side, GameObject fleet)
    {
        side.fleets.Remove(fleet);
        fleetsFaction.Remove(fleet);
        fleetsActionTaken.Remove(fleet);
        Destroy(fleet);
    }

    private List<GameObject> fleetsAt(MapPlayer side, Vector2 mapPosition)
    {
        return side.fleets.FindAll(f => f.GetComponent<MapObject>().mapPosition == mapPosition);
    }

    private GameObject getCase(Vector2 mapPosition)
    {
        return transform.GetChild((int)mapPosition.x).GetChild((int)mapPosition.y).gameObject;
    }

    //Sélectionne la prochaine flotte du joueur qui n'a pas bougé et les cases qu'elle peut atteindre
    private void selectNextFleet()
    {
        currentUnit = player.fleets.Find(f => !fleetsActionTaken.Contains(f));
        availableCases.Clear();
        if (currentUnit == null)
        {
            return;
        }
        // The fleet's own cell and the cells next to it, diagonals included.
        Vector2 pos = currentUnit.GetComponent<MapObject>().mapPosition;
        for (int x = (int)pos.x - 1; x <= (int)pos.x + 1; x++)
        {
            for (int y = (int)pos.y - 1; y <= (int)pos.y + 1; y++)
            {
                if (x >= 0 && x < transform.childCount && y >= 0 && y < transform.GetChild(x).childCount)
                {
                    availableCases.Add(transform.GetChild(x).GetChild(y).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Puts on the map the missions whose turn has come and that are not there yet; main missions
    /// come one at a time, in the order of missionPrefabs: only the first one not done yet.
    /// </summary>
    private void popMissions()
    {
        bool nextMainFound = false;
        foreach (GameObject prefab in missionPrefabs)
        {
            Mission mission = prefab.GetComponent<Mission>();
            GameObject missionObj = findMission(prefab.name);
            if (mission.mainMission)
            {
                if ((missionObj != null && missionObj.GetComponent<Mission>().missionDone) || nextMainFound)
                {
                    continue;
                }
                nextMainFound = true;
            }
            if (missionObj == null && turnNumber >= mission.minimumTurnToPop)
            {
                missionObj = createMission(prefab);
                missionObj.GetComponent<Mission>().turnPoped = turnNumber;
                mapMissions.Add(missionObj);
            }
        }
    }

    private GameObject createMission(GameObject prefab)
    {
        GameObject missionObj = Instantiate(prefab, getCase(prefab.GetComponent<Mission>().mapPosition).transform.position, prefab.transform.rotation);
        missionObj.name = prefab.name;
        return missionObj;
    }

    private GameObject findMission(string prefabName)
    {
        GameObject missionObj = mapMissions.Find(m => m.name == prefabName);
        if (missionObj == null)
        {
            missionObj = mapMissionDone.Find(m => m.name == prefabName);
        }
        return missionObj;
    }

    /// <summary>
    /// A mission is done when one of its objectives is (a campaign victory); objective 1 gives its
    /// main reward and objective 2 its bonus reward, once each. A done mission leaves the map for
    /// the list of done missions, where it can be played again.
    /// </summary>
    private void missionResult(string missionID, bool firstObjectiveDone, bool secondObjectiveDone)
    {
        GameObject missionObj = mapMissions.Find(m => m.GetComponent<Mission>().missionID == missionID);
        if (missionObj == null)
        {
            missionObj = mapMissionDone.Find(m => m.GetComponent<Mission>().missionID == missionID);
        }
        if (missionObj == null)
        {
            return;
        }
        Mission mission = missionObj.GetComponent<Mission>();

        if (firstObjectiveDone && !mission.objective1rewarded && mission.reward1 != null)
        {
            addCard(mission.reward1);
            mission.objective1rewarded = true;
        }
        if (secondObjectiveDone && !mission.bonusRewardObtained && mission.bonusReward != null)
        {
            addCard(mission.bonusReward);
            mission.bonusRewardObtained = true;
        }

        if ((firstObjectiveDone || secondObjectiveDone) && !mission.missionDone)
        {
            mission.missionDone = true;
            if (mission.mainMission)
            {
                lastMainMissionDone++;
            }
            mapMissions.Remove(missionObj);
            mapMissionDone.Add(missionObj);
            missionObj.SetActive(false);
            popMissions();
        }
    }

    private void addCard(GameObject reward)
    {
        GameObject card = Instantiate(reward);
        if (card.GetComponent<ShipCard>() != null)
        {
            player.shipCards.Add(card);
        }
        else
        {
            player.boostCards.Add(card);
        }
    }

    private static string prefabName(GameObject obj)
    {
        return obj.name.Replace("(Clone)", string.Empty);
    }

    private void saveMap()
    {
        ContainedMapData data = mapData.MapData.savedMapData;

        data.loaded = true;
        data.turnNumber = turnNumber;
        data.chapter = chapter;
        data.lastMainMission = lastMainMissionDone;
        data.vitria = Vitria;
        data.turnEndProcessing = processingEndOfTurn;
        data.playerIsCurrent = playerIsCurrent;

        // Missions of the other map of the campaign (Vitria or Cryptus) are kept as they were saved.
        data.missions.RemoveAll(m => missionPrefabs.Exists(p => p.name == m.prefabName));
        List<GameObject> missions = new List<GameObject>(mapMissionDone);
        missions.AddRange(mapMissions);
        foreach (GameObject missionObj in missions)
        {
            Mission mission = missionObj.GetComponent<Mission>();
            ContainedMapData.missionData missionSaved = new ContainedMapData.missionData();
            missionSaved.prefabName = prefabName(missionObj);
            missionSaved.missionDone = mission.missionDone;
            missionSaved.objective1rewarded = mission.objective1rewarded;
            missionSaved.bonusRewardObtained = mission.bonusRewardObtained;
            missionSaved.turnPoped = mission.turnPoped;
            data.missions.Add(missionSaved);
        }

        // Boost cards are kept by cardID, the name of their prefab in Resources/BoostCards.
        data.boostCards.Clear();
        foreach (GameObject card in player.boostCards)
        {
            ContainedMapData.boostCardData cardSaved = new ContainedMapData.boostCardData();
            cardSaved.prefabName = card.GetComponent<BoostCard>().cardID;
            cardSaved.favorite = favoriteBonusCardsID.Contains(cardSaved.prefabName);
            data.boostCards.Add(cardSaved);
        }

        // Ship cards this map has no prefab for (won on the other map) are kept as they were saved.
        data.shipCardsImp.RemoveAll(c => !shipCardsOfOtherMaps.Contains(c));
        data.shipCardsBlood.RemoveAll(c => !shipCardsOfOtherMaps.Contains(c));
        foreach (GameObject card in player.shipCards)
        {
            ContainedMapData.shipCardData cardSaved = new ContainedMapData.shipCardData();
            cardSaved.prefabName = prefabName(card);
            cardSaved.favorite = favoriteCardsID.Contains(card.GetComponent<ShipCard>().cardID);
            ArmyList.faction faction = card.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().faction;
            if (faction == ArmyList.faction.spaceMarines || faction == ArmyList.faction.fleshTearer)
            {
                data.shipCardsBlood.Add(cardSaved);
            }
            else
            {
                data.shipCardsImp.Add(cardSaved);
            }
        }

        data.tyranidShipCards.Clear();
        foreach (GameObject card in tyranid.shipCards)
        {
            data.tyranidShipCards.Add(prefabName(card));
        }

        data.playerFleets.Clear();
        foreach (GameObject fleet in player.fleets)
        {
            data.playerFleets.Add(saveFleet(fleet, ArmyList.faction.imperium));
        }
        data.tyranidFleets.Clear();
        foreach (GameObject fleet in tyranid.fleets)
        {
            data.tyranidFleets.Add(saveFleet(fleet, ArmyList.faction.tyranids));
        }

        if (planetCharges.singleton != null)
        {
            for (int i = 0; i < data.planetChargesVitra.Length; i++)
            {
                data.planetChargesVitra[i] = planetCharges.singleton.chargesVitria[i];
            }
            for (int i = 0; i < data.planetChargesCryptus.Length; i++)
            {
                data.planetChargesCryptus[i] = planetCharges.singleton.chargesCryptus[i];
            }
        }

        mapData.MapData.Save(CurrentMap);
    }

    /// <summary>
    /// A fleet placed in the scene has no faction given: it is the side's own (imperium for the
    /// player, tyranids).
    /// </summary>
    private ContainedMapData.fleetData saveFleet(GameObject fleet, ArmyList.faction sideFaction)
    {
        ContainedMapData.fleetData fleetSaved = new ContainedMapData.fleetData();
        ArmyList.faction faction;
        fleetSaved.faction = (int)(fleetsFaction.TryGetValue(fleet, out faction) ? faction : sideFaction);
        Vector2 pos = fleet.GetComponent<MapObject>().mapPosition;
        fleetSaved.mapPosition = new int[] { (int)pos.x, (int)pos.y };
        fleetSaved.actionTaken = fleetsActionTaken.Contains(fleet);
        return fleetSaved;
    }

    /// <summary>
    /// Cards, favorites, progress, this map's missions and the planet charges (kept per planet
    /// system) come back whatever the map; a ship card this map has no prefab for stays saved, to
    /// come back on the map that has it. Fleets come back only on the map they were saved on
    /// (Vitria or not); coming from the other map, this one keeps the fleets of its scene.
    /// </summary>
    private void loadMap(ContainedMapData data)
    {
        turnNumber = data.turnNumber;
        chapter = data.chapter;
        lastMainMissionDone = data.lastMainMission;
        processingEndOfTurn = data.turnEndProcessing;
        playerIsCurrent = data.playerIsCurrent;

        // Ship cards are found by prefab name among the cards the map knows: the player's own and
        // the missions' rewards.
        List<GameObject> knownCards = new List<GameObject>(player.shipCards);
        foreach (GameObject prefab in missionPrefabs)
        {
            if (prefab.GetComponent<Mission>().reward1 != null)
            {
                knownCards.Add(prefab.GetComponent<Mission>().reward1);
            }
            if (prefab.GetComponent<Mission>().bonusReward != null)
            {
                knownCards.Add(prefab.GetComponent<Mission>().bonusReward);
            }
        }
        List<ContainedMapData.shipCardData> shipCardsSaved = new List<ContainedMapData.shipCardData>(data.shipCardsImp);
        shipCardsSaved.AddRange(data.shipCardsBlood);
        player.shipCards.Clear();
        favoriteCardsID.Clear();
        foreach (ContainedMapData.shipCardData cardSaved in shipCardsSaved)
        {
            GameObject prefab = knownCards.Find(c => prefabName(c) == cardSaved.prefabName);
            if (prefab == null)
            {
                shipCardsOfOtherMaps.Add(cardSaved);
                continue;
            }
            GameObject card = Instantiate(prefab);
            player.shipCards.Add(card);
            string cardID = card.GetComponent<ShipCard>().cardID;
            if (cardSaved.favorite && !favoriteCardsID.Contains(cardID))
            {
                favoriteCardsID.Add(cardID);
            }
        }

        player.boostCards.Clear();
        favoriteBonusCardsID.Clear();
        foreach (ContainedMapData.boostCardData cardSaved in data.boostCards)
        {
            player.boostCards.Add(Instantiate(Resources.Load<GameObject>("BoostCards/" + cardSaved.prefabName)));
            if (cardSaved.favorite && !favoriteBonusCardsID.Contains(cardSaved.prefabName))
            {
                favoriteBonusCardsID.Add(cardSaved.prefabName);
            }
        }

        List<GameObject> tyranidCards = new List<GameObject>(tyranid.shipCards);
        tyranid.shipCards.Clear();
        foreach (string cardName in data.tyranidShipCards)
        {
            GameObject card = tyranidCards.Find(c => prefabName(c) == cardName);
            if (card != null)
            {
                tyranidCards.Remove(card);
                tyranid.shipCards.Add(card);
            }
        }

        foreach (ContainedMapData.missionData missionSaved in data.missions)
        {
            GameObject prefab = missionPrefabs.Find(m => m.name == missionSaved.prefabName);
            if (prefab == null)
            {
                continue;
            }
            GameObject missionObj = createMission(prefab);
            Mission mission = missionObj.GetComponent<Mission>();
            mission.missionDone = missionSaved.missionDone;
            mission.objective1rewarded = missionSaved.objective1rewarded;
            mission.bonusRewardObtained = missionSaved.bonusRewardObtained;
            mission.turnPoped = missionSaved.turnPoped;
            if (mission.missionDone)
            {
                missionObj.SetActive(false);
                mapMissionDone.Add(missionObj);
            }
            else
            {
                mapMissions.Add(missionObj);
            }
        }
        popMissions();

        if (planetCharges.singleton != null)
        {
            for (int i = 0; i < data.planetChargesVitra.Length; i++)
            {
                planetCharges.singleton.chargesVitria[i] = data.planetChargesVitra[i];
            }
            for (int i = 0; i < data.planetChargesCryptus.Length; i++)
            {
                planetCharges.singleton.chargesCryptus[i] = data.planetChargesCryptus[i];
            }
            planetCharges.singleton.resetChargesSprites();
        }

        if (data.vitria != Vitria)
        {
            processingEndOfTurn = false;
            playerIsCurrent = true;
            return;
        }

        foreach (GameObject fleet in new List<GameObject>(player.fleets))
        {
            removeFleet(player, fleet);
        }
        foreach (GameObject fleet in new List<GameObject>(tyranid.fleets))
        {
            removeFleet(tyranid, fleet);
        }
        foreach (ContainedMapData.fleetData fleetSaved in data.playerFleets)
        {
            generateFleetReinforcement(true, (ArmyList.faction)fleetSaved.faction, new Vector2(fleetSaved.mapPosition[0], fleetSaved.mapPosition[1]), fleetSaved.actionTaken);
        }
        foreach (ContainedMapData.fleetData fleetSaved in data.tyranidFleets)
        {
            generateFleetReinforcement(false, (ArmyList.faction)fleetSaved.faction, new Vector2(fleetSaved.mapPosition[0], fleetSaved.mapPosition[1]), fleetSaved.actionTaken);
        }
    }
}
