// Stand-in for Photon PUN's PhotonNetwork, PhotonPlayer, RoomInfo/Room, RoomOptions, TypedLobby and
// the client state (a game server): plain and in one process. The rooms created here are the server's
// list; offline mode gives a local room; the message callbacks (OnJoinedLobby, OnCreatedRoom,
// OnJoinedRoom, OnPhotonPlayerConnected, OnReceivedRoomListUpdate...) are called by name on every live
// object when the matching thing happens. Instantiate = Resources.Load + Object.Instantiate + a
// PhotonView with a new view id. Another player arriving in the room (nobody else runs in this process)
// is AddRemotePlayer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Imitates PUN's client and one game server in a single process. The static PhotonNetwork keeps
/// the server's room list and this client's connection, lobby and room state. Every request is
/// answered before it returns, by calling the matching message callback by name on live objects,
/// where PUN answers later over the network. Rooms number their players from 1 and give master
/// client to the lowest remaining id, and a room left empty is dropped from the list.
/// </summary>
public enum ClientState
{
    PeerCreated,
    ConnectedToMaster,
    JoinedLobby,
    Joined,
    Disconnected
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public string[] customRoomPropertiesForLobby = new string[0];
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public byte maxPlayers;
}

public class PhotonPlayer
{
    public readonly bool isLocal;
    public int ID { get; internal set; }
    public string name = "";

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name ?? "";
    }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID && PhotonNetwork.room.players.Contains(this); }
    }

    public override string ToString() { return "#" + ID + " '" + name + "'"; }
}

public class RoomInfo
{
    public string name { get; protected set; }
    public ExitGames.Client.Photon.Hashtable customProperties { get; protected set; }

    protected RoomInfo() { }

    internal RoomInfo(string name, ExitGames.Client.Photon.Hashtable customProperties)
    {
        this.name = name;
        this.customProperties = customProperties;
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly string[] propertiesListedInLobby;
    internal readonly byte maxPlayers;
    internal int masterClientId;
    int lastActorId;

    internal Room(string name, RoomOptions options)
    {
        this.name = name;
        customProperties = new ExitGames.Client.Photon.Hashtable();
        if (options != null && options.customRoomProperties != null)
            foreach (KeyValuePair<object, object> kv in options.customRoomProperties)
                customProperties[kv.Key] = kv.Value;
        propertiesListedInLobby = options != null && options.customRoomPropertiesForLobby != null ? options.customRoomPropertiesForLobby : new string[0];
        maxPlayers = options != null ? options.maxPlayers : (byte)0;
    }

    internal bool IsFull { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

    internal void AddPlayer(PhotonPlayer p)
    {
        p.ID = ++lastActorId;
        players.Add(p);
        if (players.Count == 1)
            masterClientId = p.ID;
    }

    /// <summary>Removes the player; the lowest remaining id becomes master client. True when the master changed.</summary>
    internal bool RemovePlayer(PhotonPlayer p)
    {
        players.Remove(p);
        if (players.Count == 0 || players.Any(x => x.ID == masterClientId))
            return false;
        masterClientId = players.Min(x => x.ID);
        return true;
    }

    /// <summary>What a client in the lobby sees: the name and only the properties listed for the lobby.</summary>
    internal RoomInfo LobbyView()
    {
        var listed = new ExitGames.Client.Photon.Hashtable();
        foreach (string key in propertiesListedInLobby)
            if (customProperties.ContainsKey(key))
                listed[key] = customProperties[key];
        return new RoomInfo(name, listed);
    }
}

public static class PhotonNetwork
{
    // the server's side: rooms open in this process
    static readonly List<Room> serverRooms = new List<Room>();

    // this client
    static bool offline;
    static bool connectedOnline;
    static bool inLobby;
    static Room currentRoom;
    static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");
    static int lastViewId = 1000;

    public static bool CrcCheckEnabled;
    public static bool automaticallySyncScene;
    public static bool InstantiateInRoomOnly = true;

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
                return;
            if (value && connectedOnline)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            // Turning offline mode on calls no OnConnectedToMaster in this stub, while PUN sends
            // that callback as soon as offline mode starts.
            offline = value;
            if (!offline && currentRoom != null)
            {
                currentRoom = null;
                localPlayer.ID = -1;
            }
        }
    }

    public static PhotonPlayer player { get { return localPlayer; } }
    public static Room room { get { return currentRoom; } }
    public static bool connected { get { return offline || connectedOnline; } }
    public static bool insideLobby { get { return inLobby; } }
    public static bool isMasterClient { get { return offline || localPlayer.isMasterClient; } }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? currentRoom.players.ToArray() : new[] { localPlayer }; }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (currentRoom != null) return ClientState.Joined;
            if (inLobby) return ClientState.JoinedLobby;
            if (connected) return ClientState.ConnectedToMaster;
            return everConnected ? ClientState.Disconnected : ClientState.PeerCreated;
        }
    }
    static bool everConnected;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        if (connectedOnline)
            return false;
        connectedOnline = true;
        everConnected = true;
        // OnConnectedToMaster comes before this call returns here, while PUN connects in the
        // background and calls it later, so code run after the call and code in the callback
        // happen in the other order.
        Raise("OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offlineMode = false;
            Raise("OnDisconnectedFromPhoton");
            return;
        }
        if (!connectedOnline)
            return;
        if (currentRoom != null)
            LeaveServerRoom();
        inLobby = false;
        connectedOnline = false;
        Raise("OnDisconnectedFromPhoton");
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connectedOnline || currentRoom != null)
            return false;
        inLobby = true;
        Raise("OnJoinedLobby");
        Raise("OnReceivedRoomListUpdate");
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        if (!inLobby)
            return new RoomInfo[0];
        return serverRooms.Select(r => r.LobbyView()).ToArray();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
            return EnterOfflineRoom(roomName, roomOptions, true);
        if (!connectedOnline || currentRoom != null)
        {
            Debug.LogError("CreateRoom failed: not connected to the master server, or already in a room.");
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
            roomName = Guid.NewGuid().ToString();
        if (serverRooms.Any(r => r.name == roomName))
        {
            // The failure callback for an existing name is raised before the call returns, and the
            // call still returns true, as PUN does when the request is sent and the failure
            // arrives later from the server.
            Raise("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        Room created = new Room(roomName, roomOptions);
        serverRooms.Add(created);
        EnterServerRoom(created, true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline)
            return EnterOfflineRoom(roomName, null, false);
        if (!connectedOnline || currentRoom != null)
        {
            Debug.LogError("JoinRoom failed: not connected to the master server, or already in a room.");
            return false;
        }
        Room found = serverRooms.FirstOrDefault(r => r.name == roomName);
        if (found == null)
            Raise("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
        else if (found.IsFull)
            Raise("OnPhotonJoinRoomFailed", (object)new object[] { (short)32765, "Game full" });
        else
            EnterServerRoom(found, false);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
            return EnterOfflineRoom(roomName, roomOptions, true);
        if (!connectedOnline || currentRoom != null)
        {
            Debug.LogError("JoinOrCreateRoom failed: not connected to the master server, or already in a room.");
            return false;
        }
        Room found = serverRooms.FirstOrDefault(r => r.name == roomName);
        if (found == null)
            return CreateRoom(roomName, roomOptions, typedLobby);
        if (found.IsFull)
            Raise("OnPhotonJoinRoomFailed", (object)new object[] { (short)32765, "Game full" });
        else
            EnterServerRoom(found, false);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room.");
            return false;
        }
        if (offline)
        {
            currentRoom = null;
            localPlayer.ID = -1;
        }
        else
            LeaveServerRoom();
        Raise("OnLeftRoom");
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        // automaticallySyncScene is not read and incoming messages are not paused: PUN's
        // LoadLevel, with automatic scene sync on, has the master client publish the scene to the
        // room, and it stops the message queue while the level loads.
        SceneManager.LoadScene(levelName);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!connected || (InstantiateInRoomOnly && currentRoom == null))
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return InstantiateWithView(prefabName, position, rotation, null);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || currentRoom == null || !isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room and be the master client.");
            return null;
        }
        return InstantiateWithView(prefabName, position, rotation, data);
    }

    /// <summary>
    /// Another player arrives in the current room (the other side of the server: no other client runs
    /// in this process). OnPhotonPlayerConnected is called with the new player. Null when not in an
    /// online room or when the room is full.
    /// </summary>
    public static PhotonPlayer AddRemotePlayer(string playerName)
    {
        if (currentRoom == null || offline)
        {
            Debug.LogError("AddRemotePlayer: not in an online room.");
            return null;
        }
        if (currentRoom.IsFull)
        {
            Debug.LogError("AddRemotePlayer: the room is full.");
            return null;
        }
        PhotonPlayer newPlayer = new PhotonPlayer(false, 0, playerName);
        currentRoom.AddPlayer(newPlayer);
        Raise("OnPhotonPlayerConnected", newPlayer);
        return newPlayer;
    }

    static bool EnterOfflineRoom(string roomName, RoomOptions roomOptions, bool created)
    {
        if (currentRoom != null)
        {
            Debug.LogError("In offline mode, the client is already in a room.");
            return false;
        }
        currentRoom = new Room(roomName, roomOptions);
        currentRoom.AddPlayer(localPlayer);
        if (created)
            Raise("OnCreatedRoom");
        Raise("OnJoinedRoom");
        return true;
    }

    static void EnterServerRoom(Room target, bool created)
    {
        inLobby = false;
        target.AddPlayer(localPlayer);
        currentRoom = target;
        if (created)
            Raise("OnCreatedRoom");
        Raise("OnJoinedRoom");
    }

    static void LeaveServerRoom()
    {
        Room left = currentRoom;
        left.RemovePlayer(localPlayer);
        if (left.players.Count == 0)
            serverRooms.Remove(left);
        currentRoom = null;
        localPlayer.ID = -1;
    }

    static GameObject InstantiateWithView(string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        // A prefab without a PhotonView gets one added here, while PUN refuses such a prefab,
        // logging an error and returning null.
        if (views.Length == 0)
            views = new[] { go.AddComponent<PhotonView>() };
        foreach (PhotonView view in views)
            view.viewID = ++lastViewId;
        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, views[0]);
        Engine.SendMessageTo(go, "OnPhotonInstantiate", info);
        return go;
    }

    /// <summary>Calls a Photon message callback by name on every live, active object.</summary>
    internal static void Raise(string callback, params object[] args)
    {
        foreach (GameObject go in Engine.AllObjects.ToList())
            if (go != null && go.activeInHierarchy)
                Engine.SendMessageTo(go, callback, args);
    }

    /// <summary>Forgets the rooms, the connection and the local player's state (with the engine's world).</summary>
    internal static void Reset()
    {
        serverRooms.Clear();
        offline = false;
        connectedOnline = false;
        everConnected = false;
        inLobby = false;
        currentRoom = null;
        localPlayer = new PhotonPlayer(true, -1, "");
        CrcCheckEnabled = false;
        automaticallySyncScene = false;
        InstantiateInRoomOnly = true;
    }
}
