/*
 * Tests the multiplayer room screen built by RoomScreen against rooms registered with
 * RoomScreen.RivalRoom: listing, joining with a password, creating a room and starting its mission
 * when a second player arrives, and the room list filters. Each test sets the screen's dropdowns
 * and fields, then calls roomMaking.singleton directly and waits a frame for the list to refresh.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The multiplayer room on the Photon stand-in; then the password check and the room list filter.</summary>
public class RoomTests : GameTest
{
    [Fact]
    public void ARoomIsListedJoinedAndCreatedAndTheSecondPlayerStartsItsMission()
    {
        RoomScreen.RivalRoom("Rival", "domination", 1000, 8, "secret");
        var screen = new RoomScreen();
        Frames(1);
        // Lock filter 1 keeps the rooms with a password, as the filter theory shows: value 0 lists
        // A and B, value 1 lists C and D.
        screen.publicFilter.value = 1;
        roomMaking.singleton.FilterRoomList();
        Frames(1);

        NetworkGame line = Assert.Single(screen.Lines);
        Assert.Equal(new[] { "domination", "created by Rival", "1000 pts", "8 turns" },
            Enumerable.Range(0, 4).Select(i => line.transform.GetChild(i).GetComponent<Text>().text));
        // The line's fifth child is shown for this password room.
        Assert.True(line.transform.GetChild(4).gameObject.activeSelf);

        line.LaunchRoom();
        screen.passwordField.text = "secret";
        // The right password joins the rival's room, which then holds two players.
        roomMaking.singleton.validatePassword();
        screen.ChooseFleet();
        Assert.Equal("Rival", PhotonNetwork.room.name);
        Assert.Equal(2, PhotonNetwork.playerList.Length);

        roomMaking.singleton.cancelWaiting();
        // The creation dropdowns map indexes differently from the filters: mission 2 is capture
        // and points 2 is 1500, while filter index 2 picks domination and 1000 points.
        screen.mission.value = 2;
        screen.pointsLimit.value = 2;
        roomMaking.singleton.createBFGRoom(true);
        screen.passwordField.text = "1234";
        roomMaking.singleton.validatePassword();
        screen.ChooseFleet();
        var settings = PhotonNetwork.room.customProperties;
        Assert.Equal(new object[] { "capture", 1500, 8, "1234" }, new[] { settings["ms"], settings["pt"], settings["ts"], settings["ps"] });
        Assert.True(screen.waiting.activeSelf);

        // One frame after the second player arrives, the mission's scene is active.
        PhotonNetwork.AddRemotePlayer("Second");
        Frames(1);
        Assert.Equal("capture", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AWrongPasswordDoesNotJoin()
    {
        RoomScreen.RivalRoom("Rival", "destruction", 1000, 6, "secret");
        var screen = new RoomScreen();
        Frames(1);
        screen.publicFilter.value = 1;
        roomMaking.singleton.FilterRoomList();
        Frames(1);

        screen.Lines[0].LaunchRoom();
        screen.passwordField.text = "guess";
        // A wrong password must show the error, clear the field and join no room.
        roomMaking.singleton.validatePassword();

        Assert.True(screen.password.transform.Find("error").gameObject.activeSelf);
        Assert.Equal("", screen.passwordField.text);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void ASavedFleetThatNamesACardNoLongerListedIsLoadedWithoutIt()
    {
        var screen = new RoomScreen();
        // Adds an unlisted card name to the first saved fleet and saves it; the created room's
        // fleet must still load, holding only its Lunar ship.
        saveArmyDescription.ArmyDescription.armiesSaved.armySaved[0].cardPrefabNames.Add("gone");
        saveArmyDescription.ArmyDescription.Save();
        Frames(1);
        roomMaking.singleton.createBFGRoom(true);
        screen.passwordField.text = "1234";
        roomMaking.singleton.validatePassword();
        screen.ChooseFleet();

        Assert.Equal(new[] { "Lunar" }, GameObject.Find("ArmyListP1").GetComponent<ArmyList>().shipPrefabs);
        Assert.True(screen.waiting.activeSelf);
    }

    [Theory]
    [InlineData(0, 0, 0, 0, "A B")]
    [InlineData(0, 0, 0, 1, "C D")]
    [InlineData(2, 0, 0, 0, "B")]
    [InlineData(0, 3, 0, 1, "C")]
    [InlineData(0, 0, 2, 1, "D")]
    [InlineData(1, 2, 2, 1, "D")]
    public void TheRoomListShowsTheRoomsOfTheChosenMissionPointsTurnsAndLock(int mission, int points, int turns, int locked, string shown)
    {
        RoomScreen.RivalRoom("A", "destruction", 500, 6, "");
        RoomScreen.RivalRoom("B", "domination", 1000, 8, "");
        RoomScreen.RivalRoom("C", "capture", 1500, 10, "pw");
        RoomScreen.RivalRoom("D", "destruction", 1000, 8, "pw");
        var screen = new RoomScreen();
        Frames(1);

        // Index 0 of each filter keeps every room; the case 1, 2, 2, 1 asks for destruction, 1000
        // points, 8 turns and a password, which only D matches.
        screen.armyFilter.value = mission;
        screen.pointFilter.value = points;
        screen.turnFilter.value = turns;
        screen.publicFilter.value = locked;
        roomMaking.singleton.FilterRoomList();
        Frames(1);

        Assert.Equal(shown, string.Join(" ", screen.Lines.Select(l => l.room.name)));
    }
}
