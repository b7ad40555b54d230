/*
 * Runs the online lobby for two-player games over Photon: it connects, joins the default lobby,
 * lists rooms filtered by four dropdowns, and lets the player create or join a room. createBFGRoom
 * and joinBFGRoom set the shared fields creation, maxPoints, chosenPassword and roomNameToJoin,
 * then open the password panel or go straight to the army load panel. Picking a saved army in
 * loadSavedArmy fills the player's ArmyList through setArmy, which sends the create or join
 * request and shows the spinning waiting object. Once the room holds two players,
 * OnPhotonPlayerConnected loads the scene named by the room's mission property.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class roomMaking : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector because Start replaces it with the object found by name.
    /// </summary>
    [HideInInspector]
    public GameObject roomUI;
    public GameObject roomButton;
    public GameObject waiting;
    public GameObject password;

    /// <summary>
    /// Holds the last room list from Photon. FilterRoomList replaces it with the filtered array,
    /// and DisplayRoomList builds its rows from that array.
    /// </summary>
    private RoomInfo[] roomsList;
    ArmyList armyP1;
    GameObject GameSettings;
    SkirmishCreation skirmish;
    GameObject roomListDisplay;

    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one other scripts reach.
    /// </summary>
    public static roomMaking singleton
    {
        get;
        private set;
    }

    void Awake()
    {
        singleton = this;
    }

    // Use this for initialization
    void Start()
    {
        // Each lookup is by object name. If a name is missing, Find returns null and the
        // GetComponent or later use throws a NullReferenceException.
        skirmish = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>();
        roomUI = GameObject.Find("roomUI");
        GameSettings = GameObject.Find("Creation");
        roomListDisplay = GameObject.Find("Content");
        armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();

        PhotonNetwork.CrcCheckEnabled = true;

        PhotonNetwork.ConnectUsingSettings("1.2");

        // With scene sync on, the LoadLevel call in OnPhotonPlayerConnected also moves the other
        // client in the room to the same scene.
        PhotonNetwork.automaticallySyncScene = true;

        PhotonNetwork.JoinLobby(TypedLobby.Default); //OnReceivedRoomListUpdate is fired when Joining default lobby

        // showOneSaveLine indexes this array with armyIndex - 1, so it must hold one sprite per
        // faction in armyIndex order.
        armySprite = ArmyUI.transform.Find("BASE MAP UI").Find("CARDS").Find("ArmyUI").GetComponent<genericArmyCreator>().armySprite;

        // Must run after skirmish and GameSettings are assigned above, because it writes to both.
        initGameSettings();
    }

    void Update()
    {
        // Refreshes the status label every frame. When not connected, it shows Photon's detailed
        // state name instead of a fixed text.
        if (PhotonNetwork.connected)
        {
            roomUI.transform.Find("Interactions").Find("connexion").gameObject.GetComponent<Text>().color = Color.green;
            roomUI.transform.Find("Interactions").Find("connexion").gameObject.GetComponent<Text>().text = "Connected";
        }
        else
        {
            roomUI.transform.Find("Interactions").Find("connexion").gameObject.GetComponent<Text>().color = Color.red;
            roomUI.transform.Find("Interactions").Find("connexion").gameObject.GetComponent<Text>().text = PhotonNetwork.connectionStateDetailed.ToString();
        }

        // Spins the waiting indicator at 40 degrees per second while a create or join request is
        // pending.
        if (waiting.activeSelf)
            waiting.transform.localEulerAngles -= new Vector3(0f, 0f, 40f) * Time.deltaTime;
    }

    //CREATE ROOM
    public void createBFGRoom(bool pass)
    {
        // Ignores new create requests while one is already pending.
        if (waiting.activeSelf)
            return;
        // mission() runs first because it also resets the TurnLimit dropdown, which turnLimit()
        // then reads. For example, mission index 1 gives "domination" and TurnLimit 1, so Turns
        // becomes 8.
        mission();
        turnLimit();
        PointsLimit();
        // Cleared so that a public room stores an empty password. validatePassword fills it in
        // when pass is true.
        chosenPassword = string.Empty;

        creation = true;
        // Caps both the armies offered in the load panel and the pointValue given to the ArmyList
        // in setArmy.
        maxPoints = skirmish.ArmyPoints;
        if (pass)
            showPassword(true);
        else
            showLoadPanel(true);
    }

    void CreateRoomFinal()
    {
        // The name also becomes the room name in CreateRoom below. Without a signed-in social user
        // it is "Guest" plus the Photon player ID.
        PhotonNetwork.player.name = Social.localUser.authenticated ? Social.localUser.userName : "Guest" + PhotonNetwork.player.ID;

        // Only properties listed here are sent to the lobby. FilterRoomList reads all four keys
        // from each RoomInfo: mission, points, turns and password.
        RoomOptions roomCreation = new RoomOptions
        {
            customRoomPropertiesForLobby = new string[] { "ms", "pt", "ts", "ps" }
        };
        ExitGames.Client.Photon.Hashtable TableRoomOption = new ExitGames.Client.Photon.Hashtable();
        TableRoomOption.Add("ms", skirmish.Mission);
        TableRoomOption.Add("pt", skirmish.ArmyPoints);
        TableRoomOption.Add("ts", skirmish.Turns);
        TableRoomOption.Add("ps", chosenPassword);
        roomCreation.customRoomProperties = TableRoomOption;
        // Two players matches the count that OnPhotonPlayerConnected waits for before loading the
        // mission.
        roomCreation.maxPlayers = 2;

        // The waiting indicator appears only if Photon accepted the create request.
        if (PhotonNetwork.CreateRoom(PhotonNetwork.player.name, roomCreation, TypedLobby.Default))
            waiting.SetActive(true);
    }

    public void joinBFGRoom(string roomName, int maxPTS, string pass)
    {
        if (waiting.activeSelf)
            return;

        roomNameToJoin = roomName;
        creation = false;
        maxPoints = maxPTS;

        // An empty password marks a public room, so the password step is skipped. Otherwise the
        // room's password is kept for the comparison in validatePassword.
        if (pass == string.Empty)
            showLoadPanel(true);
        else
        {
            chosenPassword = pass;
            showPassword(true);
        }
    }

    void joinRoomFinal()
    {
        PhotonNetwork.player.name = Social.localUser.authenticated ? Social.localUser.userName : "Guest" + PhotonNetwork.player.ID;

        if (PhotonNetwork.JoinRoom(roomNameToJoin))
            waiting.SetActive(true);
    }

    /// <summary>
    /// Leaves and disconnects, then reconnects and rejoins the lobby. Because the reconnect is
    /// asynchronous, FilterRoomList may stop at its lobby guard here. In that case the list is
    /// rebuilt when OnReceivedRoomListUpdate fires.
    /// </summary>
    public void cancelWaiting()
    {
        waiting.SetActive(false);

        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();

        PhotonNetwork.ConnectUsingSettings("1.2");

        PhotonNetwork.JoinLobby(TypedLobby.Default);

        FilterRoomList();
    }

    /// <summary>
    /// Photon callback for another player entering the room. The room's "ms" value is used directly
    /// as the scene name to load.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.playerList.Length == 2)
        {
            string mission = PhotonNetwork.room.customProperties["ms"].ToString();
            PhotonNetwork.LoadLevel(mission);
        }
    }

    public void leaveRoomMaking()
    {
        // While a request is pending, leaving only cancels it and keeps the lobby screen.
        // Otherwise it disconnects and goes to the loading scene with "menu" as the next level.
        if (waiting.activeSelf)
        {
            cancelWaiting();
            return;
        }

        PhotonNetwork.Disconnect();

        nextLevelName.levelName = "menu";
        SceneManager.LoadScene("loading");
    }

    //ROOM DISPLAY
    void OnReceivedRoomListUpdate()
    {
        FilterRoomList();
    }

    /// <summary>
    /// Applies the dropdown filters in sequence to a copy of the lobby list. A value of 0 in the
    /// mission, points or turn dropdown means no filter for that property.
    /// </summary>
    public void FilterRoomList()
    {
        if (!PhotonNetwork.insideLobby)
        {
            Debug.Log("Not in a lobby");
            return;
        }

        roomsList = PhotonNetwork.GetRoomList();
        List<RoomInfo> lri = new List<RoomInfo>();
        lri.AddRange(roomsList);

        // Filter values 1 to 4 are the mission dropdown's indices 0 to 3 plus one. For example,
        // value 3 keeps only rooms whose "ms" is "capture".
        if (armyFilter.value != 0)
        { 
            string miss = "destruction";
            switch (armyFilter.value)
            {
                case 1:
                    miss = "destruction";
                    break;
                case 2:
                    miss = "domination";
                    break;
                case 3:
                    miss = "capture";
                    break;
                case 4:
                    miss = "mastering";
                    break;
            }

            lri.RemoveAll(rf => rf.customProperties["ms"].ToString() != miss);
        }

        if (pointFilter.value != 0)
        {
            int point = 500;
            switch (pointFilter.value)
            {
                case 1:
                    point = 500;
                    break;
                case 2:
                    point = 1000;
                    break;
                case 3:
                    point = 1500;
                    break;
            }

            // The cast unboxes the value that CreateRoomFinal stored from skirmish.ArmyPoints.
            lri.RemoveAll(rf => (int)rf.customProperties["pt"] != point);
        }

        if (turnFilter.value != 0)
        {
            int turn = 6;
            switch (turnFilter.value)
            {
                case 1:
                    turn = 6;
                    break;
                case 2:
                    turn = 8;
                    break;
                case 3:
                    turn = 10;
                    break;
            }
            lri.RemoveAll(rf => (int)rf.customProperties["ts"] != turn);
        }

        // This filter has no "all" option: value 0 keeps only rooms without a password, and any
        // other value keeps only rooms with one.
        if (publicFilter.value == 0)
            lri.RemoveAll(rf => rf.customProperties["ps"].ToString() != string.Empty);
        else
            lri.RemoveAll(rf => rf.customProperties["ps"].ToString() == string.Empty);

        roomsList = lri.ToArray();

        DisplayRoomList();
    }

    void DisplayRoomList()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink while this
        // loop runs.
        for (int i = 0; i < roomListDisplay.transform.childCount; i++)
        {
            Destroy(roomListDisplay.transform.GetChild(i).gameObject);
        }

        // Gives each row a fifth of the screen height. For example, 3 rooms on a 1080-pixel screen
        // make the content 648 pixels tall.
        roomListDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, roomsList.Length * (Screen.height / 5f));

        for (int i = 0; i < roomsList.Length; i++)
        {
            GameObject newLine = Instantiate(roomButton, roomListDisplay.transform);
            newLine.GetComponent<NetworkGame>().room = roomsList[i];
            newLine.GetComponent<NetworkGame>().UpdateDisplay();
        }
    }

    /// <summary>
    /// Swaps the room screen for the army creator. When the creator opens, its point limit is set
    /// to 1000.
    /// </summary>
    public void switchArmy(bool display)
    {
        roomUI.SetActive(!display);
        ArmyUI.SetActive(display);
        if (display)
            SetMaxArmy(1000);
    }

    #region Passworld
    /// <summary>
    /// Child 0 is the wrong-password message. It is hidden every time the panel is shown or hidden.
    /// </summary>
    public void showPassword(bool disp)
    {
        password.SetActive(disp);
        password.transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// When creating a room, any text typed, including none, becomes the room's password. When
    /// joining, the text must match the stored password; a mismatch clears the field and shows the
    /// message.
    /// </summary>
    public void validatePassword()
    {
        password.transform.GetChild(0).gameObject.SetActive(false);
        if (creation)
        {
            chosenPassword = password.transform.Find("armyName").GetComponent<InputField>().text;
            showPassword(false);
            showLoadPanel(true);
        }
        else
        {
            if (password.transform.Find("armyName").GetComponent<InputField>().text == chosenPassword)
            {
                showPassword(false);
                showLoadPanel(true);
            }
            else
            {
                password.transform.Find("armyName").GetComponent<InputField>().text = string.Empty;
                password.transform.GetChild(0).gameObject.SetActive(true);
            }
        }

    }
    #endregion

    #region Load
    private string[] missionNames = new string[] { "domination", "destruction", "mastering", "capture" };
    public GameObject ArmyUI;
    public GameObject ArmyChoice;
    Sprite[] armySprite;
    /// <summary>
    /// Index in tempArmies of the first of the five visible army rows.
    /// </summary>
    int startIndexSelectedCard;
    bool creation = true;
    string roomNameToJoin = string.Empty;
    string chosenPassword = string.Empty;

    List<GameObject> selectedCards = new List<GameObject>();
    int maxPoints = 1000;

    List<GameObject> shipCardList = new List<GameObject>();

    /// <summary>
    /// Saved armies at or under maxPoints. This is the list the load panel pages through, five rows
    /// at a time.
    /// </summary>
    List<saveArmyDescription.ArmiesSaved.armySavedData> tempArmies = new List<saveArmyDescription.ArmiesSaved.armySavedData>();

    public Dropdown armyFilter;
    public Dropdown pointFilter;
    public Dropdown turnFilter;
    public Dropdown publicFilter;

    /// <summary>
    /// Returns without showing anything if the saves fail to load. With init true, it rebuilds
    /// tempArmies and scrolls back to the top. For example, with 7 fitting armies and start 2, rows
    /// show armies 2 to 6, UP is shown, and DOWN is hidden because 7 is not greater than 7.
    /// </summary>
    public void showLoadPanel(bool init)
    {
        if (!loadAllArmies())
            return;

        if (init)
        {
            tempArmies.Clear();
            tempArmies.AddRange(saveArmyDescription.ArmyDescription.armiesSaved.armySaved);
            tempArmies.RemoveAll(dat => dat.armyPoints > maxPoints);

            startIndexSelectedCard = 0;
        }
        ArmyChoice.SetActive(true);

        // The warning appears when no saved army fits under maxPoints.
        ArmyChoice.transform.Find("warning").gameObject.SetActive(tempArmies.Count <= 0);

        if (tempArmies.Count > 0)
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine1").gameObject.SetActive(true);
            showOneSaveLine(ArmyChoice.transform.Find("Panel").Find("armyLine1").gameObject, tempArmies[startIndexSelectedCard]);
        }
        else
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine1").gameObject.SetActive(false);
        }

        if (tempArmies.Count > 1)
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine2").gameObject.SetActive(true);
            showOneSaveLine(ArmyChoice.transform.Find("Panel").Find("armyLine2").gameObject, tempArmies[startIndexSelectedCard + 1]);
        }
        else
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine2").gameObject.SetActive(false);
        }

        if (tempArmies.Count > 2)
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine3").gameObject.SetActive(true);
            showOneSaveLine(ArmyChoice.transform.Find("Panel").Find("armyLine3").gameObject, tempArmies[startIndexSelectedCard + 2]);
        }
        else
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine3").gameObject.SetActive(false);
        }

        if (tempArmies.Count > 3)
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine4").gameObject.SetActive(true);
            showOneSaveLine(ArmyChoice.transform.Find("Panel").Find("armyLine4").gameObject, tempArmies[startIndexSelectedCard + 3]);
        }
        else
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine4").gameObject.SetActive(false);
        }

        if (tempArmies.Count > 4)
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine5").gameObject.SetActive(true);
            showOneSaveLine(ArmyChoice.transform.Find("Panel").Find("armyLine5").gameObject, tempArmies[startIndexSelectedCard + 4]);
        }
        else
        {
            ArmyChoice.transform.Find("Panel").Find("armyLine5").gameObject.SetActive(false);
        }

        if (startIndexSelectedCard > 0)
        {
            ArmyChoice.transform.Find("UP").gameObject.SetActive(true);
        }
        else
        {
            ArmyChoice.transform.Find("UP").gameObject.SetActive(false);
        }

        // DOWN is shown only when at least one army lies below the fifth visible row.
        if (tempArmies.Count > startIndexSelectedCard + 5)
        {
            ArmyChoice.transform.Find("DOWN").gameObject.SetActive(true);
        }
        else
        {
            ArmyChoice.transform.Find("DOWN").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the save data on the row's armySave component and fills in its name, points and
    /// faction icon. armyIndex 1 maps to sprite 0.
    /// </summary>
    void showOneSaveLine(GameObject armyLine, saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        armyLine.GetComponent<armySave>().saveData = saveData;

        armyLine.transform.Find("Image").Find("Name").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = saveData.armyName;
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = saveData.armyPoints.ToString() + " points";
        armyLine.transform.Find("Image").Find("Points").gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        armyLine.transform.Find("Image").Find("Text").gameObject.SetActive(true);
        armyLine.transform.Find("Image").Find("Icon").gameObject.GetComponent<Image>().sprite = armySprite[saveData.armyIndex - 1];

    }

    /// <summary>
    /// Scrolls down one row. The bound uses the full saved-army count, not the filtered tempArmies
    /// count.
    /// </summary>
    public void startIndexLoadDOWN()
    {
        if (startIndexSelectedCard < saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count - 5)
        {
            startIndexSelectedCard++;
            showLoadPanel(false);
        }
    }

    /// <summary>
    /// Scrolls up one row and redraws the panel without rebuilding the list.
    /// </summary>
    public void startIndexLoadUP()
    {
        if (saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Count > 0)
        {
            startIndexSelectedCard--;
            showLoadPanel(false);
        }
    }

    public void hideLoadPanel()
    {
        ArmyChoice.SetActive(false);
    }

    bool loadAllArmies()
    {
        if (saveArmyDescription.ArmyDescription.Load())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// When the army creator is open, loading is handed to it. Otherwise the faction's card pool is
    /// chosen from armyIndex 1 to 5. Each saved name is matched against a card's object name or its
    /// cardID, and names with no match are dropped with a log line. Picking an army is the step
    /// that finally sends the create or join request, through setArmy.
    /// </summary>
    public void loadSavedArmy(saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        if (ArmyUI.activeSelf)
        {
            genericArmyCreator.singleton.loadSavedArmy(saveData);
            return;
        }

        selectedCards.Clear();

        int index = saveData.armyIndex;

        shipCardList.Clear();

        if (index == 1)
            shipCardList.AddRange(GameObject.Find("impCards").GetComponent<MapPlayer>().shipCards);
        else if (index == 2)
            shipCardList.AddRange(GameObject.Find("smCards").GetComponent<MapPlayer>().shipCards);
        else if (index == 3)
            shipCardList.AddRange(GameObject.Find("tyCards").GetComponent<MapPlayer>().shipCards);
        else if (index == 4)
            shipCardList.AddRange(GameObject.Find("ftCards").GetComponent<MapPlayer>().shipCards);
        else if (index == 5)
            shipCardList.AddRange(GameObject.Find("necronCards").GetComponent<MapPlayer>().shipCards);

        foreach (string cardName in saveData.cardPrefabNames)
        {
            GameObject foundCard = shipCardList.Find(card => card.name == cardName || card.GetComponent<ShipCard>().cardID == cardName);
            if (foundCard == null)
                Debug.Log("what the fuck");
            else
                selectedCards.Add(foundCard);
        }

        hideLoadPanel();

        setArmy(armyP1, selectedCards);
    }

    /// <summary>
    /// Removes the save, writes the saves to disk, then reopens the panel from the top with a
    /// rebuilt list.
    /// </summary>
    public void deleteSavedArmy(saveArmyDescription.ArmiesSaved.armySavedData saveData)
    {
        if (ArmyUI.activeSelf)
        {
            genericArmyCreator.singleton.deleteSavedArmy(saveData);
            return;
        }

        saveArmyDescription.ArmyDescription.armiesSaved.armySaved.Remove(saveData);

        saveArmyDescription.ArmyDescription.Save();

        showLoadPanel(true);
    }

    /// <summary>
    /// Cards with one prefab add one ship. Cards with several prefabs add all their ships and a
    /// squadron entry listing those ships' positions in shipPrefabs. For example, cards [single,
    /// 3-ship, single] give 5 prefabs and squadrons {0: [1, 2, 3]}.
    /// </summary>
    public void setArmy(ArmyList army, List<GameObject> selectedCardsList)
    {
        army.clearArmy();
        army.pointValue = maxPoints;

        int shipSortOrder = 0;
        int squadronIndex = 0;
        foreach (GameObject card in selectedCardsList)
        {
            ShipCard shipCard = card.GetComponent<ShipCard>();
            if (shipCard.prefabLinks.Count == 1)
            {
                army.shipPrefabs.Add(shipCard.prefabLinks[0].name);
                army.shipNames.Add(shipCard.shipNames[0]);
                army.numberOfShips += 1;

                shipSortOrder += 1;
            }
            else
            {
                army.squadrons.Add(squadronIndex, new List<int>());
                army.squadrons[squadronIndex].Clear();
                for (int j = 0; j < shipCard.prefabLinks.Count; j++)
                {
                    army.shipPrefabs.Add(shipCard.prefabLinks[j].name);
                    army.shipNames.Add(shipCard.shipNames[j]);

                    army.squadrons[squadronIndex].Add(shipSortOrder);
                    army.numberOfShips += 1;

                    shipSortOrder += 1;
                }
                squadronIndex += 1;
            }
        }

        // The creation flag set by createBFGRoom or joinBFGRoom decides which request is sent.
        if (creation)
            CreateRoomFinal();
        else
            joinRoomFinal();
    }

    /// <summary>
    /// Pushes the limit to the army creator and has it recompute its points and refilter its card
    /// list.
    /// </summary>
    public void SetMaxArmy(int value)
    {
        genericArmyCreator.singleton.maxArmy = value;
        genericArmyCreator.singleton.updatePointValue();
        genericArmyCreator.singleton.setCardListAccordingToFilters();
    }
    #endregion

    #region creation
    /// <summary>
    /// Dropdown indices 0, 0 and 1 correspond to the defaults written to skirmish, 6 turns,
    /// destruction and 1000 points, through the mappings in turnLimit, mission and PointsLimit.
    /// </summary>
    private void initGameSettings()
    {
        skirmish.ArmyPoints = 1000;
        skirmish.Mission = "destruction";
        skirmish.P1Fleet = 0;
        skirmish.P2Fleet = 0;
        skirmish.Turns = 6;

        GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 0;
        GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value = 0;
        GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value = 1;
    }

    /// <summary>
    /// Wraps from maxMission back to 0. previousMission wraps the other way.
    /// </summary>
    public void nextMission(int maxMission)
    {
        if (GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value == maxMission)
            GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value = 0;
        else
            GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value++;
    }
    public void previousMission(int maxMission)
    {
        if (GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value == 0)
            GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value = maxMission;
        else
            GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value--;
    }

    public void nextTurn()
    {
        if (GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value == 2)
            GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 0;
        else
            GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value++;
    }

    public void previousTurn()
    {
        if (GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value == 0)
            GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 2;
        else
            GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value--;
    }

    /// <summary>
    /// Maps indices 0, 1 and 2 to 6, 8 and 10 turns. Any other value leaves Turns unchanged.
    /// </summary>
    public void turnLimit()
    {
        switch (GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value)
        {
            case 0:
                skirmish.Turns = 6;
                break;
            case 1:
                skirmish.Turns = 8;
                break;
            case 2:
                skirmish.Turns = 10;
                break;
        }
    }

    /// <summary>
    /// Choosing a mission also forces the turn dropdown: destruction and mastering use index 0 (6
    /// turns), while domination and capture use index 1 (8 turns).
    /// </summary>
    public void mission()
    {
        switch (GameSettings.transform.Find("Mission").GetComponent<Dropdown>().value)
        {
            case 0:
                skirmish.Mission = "destruction"; GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 0;
                break;
            case 1:
                skirmish.Mission = "domination"; GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 1;
                break;
            case 2:
                skirmish.Mission = "capture"; GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 1;
                break;
            case 3:
                skirmish.Mission = "mastering"; GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 0;
                break;
            default:
                skirmish.Mission = "destruction"; GameSettings.transform.Find("TurnLimit").GetComponent<Dropdown>().value = 0;
                break;
        }
    }

    public void nextPoints()
    {
        if (GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value == 2)
            GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value = 0;
        else
            GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value++;
    }

    public void previousPoints()
    {
        if (GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value == 0)
            GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value = 2;
        else
            GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value--;
    }

    /// <summary>
    /// Maps indices 0, 1 and 2 to 500, 1000 and 1500, the same values the points filter uses for
    /// its options 1 to 3.
    /// </summary>
    public void PointsLimit()
    {
        switch (GameSettings.transform.Find("PointsLimit").GetComponent<Dropdown>().value)
        {
            case 0:
                skirmish.ArmyPoints = 500;
                break;
            case 1:
                skirmish.ArmyPoints = 1000;
                break;
            case 2:
                skirmish.ArmyPoints = 1500;
                break;
        }
    }
    #endregion
}
