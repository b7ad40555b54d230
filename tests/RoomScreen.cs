/*
 * Builds, in one constructor, the objects the multiplayer room screen is handed or finds by name:
 * the settings holder, a "roomUI/Interactions/connexion" text, the creation dropdowns, the room
 * list's Content, a saved fleet with its matching imperial card, the inactive ArmyUI and
 * ArmyChoice panels, a room-button template and the filter dropdowns. The roomMaking component is
 * added only after all of these exist, and its fields are then pointed at them. Lines reads the
 * rooms placed under Content, and ChooseFleet clicks the first fleet line. Child and Options are
 * the two helpers every part is made with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The objects the multiplayer room screen (roomMaking) looks up: the settings, the room list, the
/// password and fleet panels, one saved fleet (an imperial card of 900 points), and the rooms other
/// players opened on the server.
/// </summary>
public class RoomScreen
{
    public readonly Dropdown mission, pointsLimit, armyFilter, pointFilter, turnFilter, publicFilter;
    public readonly GameObject content, waiting, password;
    public readonly InputField passwordField;
    readonly GameObject fleetLine;

    public RoomScreen()
    {
        new GameObject("GameSettings", typeof(SkirmishCreation));
        Child(Child(new GameObject("roomUI"), "Interactions"), "connexion", typeof(Text));
        GameObject creation = new GameObject("Creation");
        // TurnLimit gets three options but no field; Mission has four and PointsLimit three.
        Options(Child(creation, "TurnLimit", typeof(Dropdown)), 3);
        mission = Options(Child(creation, "Mission", typeof(Dropdown)), 4);
        pointsLimit = Options(Child(creation, "PointsLimit", typeof(Dropdown)), 3);
        content = new GameObject("Content");
        new GameObject("ArmyListP1", typeof(ArmyList));

        var saves = new GameObject("saves").AddComponent<saveArmyDescription>();
        // The saved fleet names its card "lunar", the same cardID as the ShipCard below in the
        // impCards set.
        saves.armiesSaved.armySaved.Add(new saveArmyDescription.ArmiesSaved.armySavedData { armyName = "Home fleet", armyIndex = 1, armyPoints = 900, cardPrefabNames = { "lunar" } });
        saves.Save();
        var card = new GameObject("lunarCard").AddComponent<ShipCard>();
        card.cardID = "lunar";
        card.prefabLinks.Add(new GameObject("Lunar"));
        card.shipNames.Add("Lunar");
        new GameObject("impCards").AddComponent<MapPlayer>().shipCards.Add(card.gameObject);

        GameObject armyUI = new GameObject("ArmyUI");
        // ArmyUI is made inactive before the builder is added under it, so Unity does not run that
        // genericArmyCreator's Awake here.
        armyUI.SetActive(false);
        Child(Child(Child(armyUI, "BASE MAP UI"), "CARDS"), "ArmyUI", typeof(genericArmyCreator));

        // A template for one room line, with the mission, creator, points and turns texts and a
        // lock child.
        GameObject roomButton = new GameObject("roomButton", typeof(LayoutElement), typeof(NetworkGame));
        foreach (string name in new[] { "mission", "creator", "points", "turns" })
            Child(roomButton, name, typeof(Text));
        Child(roomButton, "lock");

        waiting = new GameObject("waiting");
        waiting.SetActive(false);
        password = new GameObject("password");
        password.SetActive(false);
        Child(password, "error");
        passwordField = Child(password, "armyName", typeof(InputField)).GetComponent<InputField>();

        GameObject armyChoice = new GameObject("ArmyChoice");
        armyChoice.SetActive(false);
        foreach (string name in new[] { "warning", "UP", "DOWN" })
            Child(armyChoice, name);
        GameObject panel = Child(armyChoice, "Panel");
        // Five fleet lines, armyLine1 to armyLine5, each with an Image holding Name, Points, Text
        // and Icon, and a load child carrying both a Button and an armyLoadLine.
        for (int i = 1; i <= 5; i++)
        {
            GameObject line = Child(panel, "armyLine" + i, typeof(armySave));
            GameObject image = Child(line, "Image");
            Child(image, "Name", typeof(TextMeshProUGUI));
            Child(image, "Points", typeof(TextMeshProUGUI));
            Child(image, "Text");
            Child(image, "Icon", typeof(Image));
            Child(line, "load", typeof(Button), typeof(armyLoadLine));
        }
        // Only the first line's load button is kept, since ChooseFleet clicks only that one.
        fleetLine = panel.transform.Find("armyLine1/load").gameObject;

        GameObject filters = new GameObject("filters");
        armyFilter = Options(Child(filters, "army", typeof(Dropdown)), 5);
        pointFilter = Options(Child(filters, "points", typeof(Dropdown)), 4);
        turnFilter = Options(Child(filters, "turns", typeof(Dropdown)), 4);
        publicFilter = Options(Child(filters, "public", typeof(Dropdown)), 2);

        roomMaking room = new GameObject("roomMaking").AddComponent<roomMaking>();
        room.roomButton = roomButton;
        room.waiting = waiting;
        room.password = password;
        room.ArmyUI = armyUI;
        room.ArmyChoice = armyChoice;
        room.armyFilter = armyFilter;
        room.pointFilter = pointFilter;
        room.turnFilter = turnFilter;
        room.publicFilter = publicFilter;
    }

    /// <summary>The rooms shown in the list (after the frame that removes the old lines).</summary>
    public List<NetworkGame> Lines
    {
        // GetComponentsInChildren skips inactive objects by default, so hidden lines are not
        // counted.
        get { return content.GetComponentsInChildren<NetworkGame>().ToList(); }
    }

    /// <summary>A click on the saved fleet's line in the fleet panel.</summary>
    public void ChooseFleet()
    {
        // The handler is called directly with an event that has no EventSystem, so no real pointer
        // input is needed.
        fleetLine.GetComponent<armyLoadLine>().OnPointerDown(new PointerEventData(null));
    }

    /// <summary>
    /// Another player's client opens a room with the settings roomMaking puts in a room. Nobody else
    /// runs in this process: this client creates it, the other player arrives, and this client leaves
    /// it to them. Call it before the room screen exists.
    /// </summary>
    public static void RivalRoom(string rival, string mission, int points, int turns, string pass)
    {
        PhotonNetwork.ConnectUsingSettings("1.2");
        // The four keys are listed for the lobby so that clients outside the room can read
        // mission, points, turns and password. maxPlayers 2 means the rival and one joiner fill
        // the room.
        var options = new RoomOptions { customRoomPropertiesForLobby = new[] { "ms", "pt", "ts", "ps" }, maxPlayers = 2 };
        options.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "ms", mission }, { "pt", points }, { "ts", turns }, { "ps", pass } };
        PhotonNetwork.CreateRoom(rival, options, TypedLobby.Default);
        PhotonNetwork.AddRemotePlayer(rival);
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Unlike the other fixtures' path helpers, this one always makes a new object and never looks
    /// up an existing child, so repeated names give siblings.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (Type t in types)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Options appends to the dropdown's list; a count of 4 adds the labels "0", "1", "2" and "3".
    /// </summary>
    static Dropdown Options(GameObject go, int count)
    {
        Dropdown dropdown = go.GetComponent<Dropdown>();
        for (int i = 0; i < count; i++)
            dropdown.options.Add(new Dropdown.OptionData(i.ToString()));
        return dropdown;
    }
}
