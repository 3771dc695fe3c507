// Stand-in for PUN's PhotonNetwork client and the Photon cloud: one room server kept in this process (regions,
// lobby, rooms, players, master client). Answers arrive on the next engine frame, and the callbacks
// (OnJoinedRoom, OnPhotonPlayerConnected, ...) are sent by name to every behaviour, as PUN does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    enum State { Disconnected, Connecting, Master, Lobby, Joining, Joined, Leaving }
    static State state;
    static int session;   // bumped on disconnect: answers still queued for the old connection are dropped
    static List<Action> queue = new List<Action>();
    static bool listQueued;
    static int playerViewIds;
    internal static int sceneViewIds;
    internal static readonly List<Room> rooms = new List<Room>();
    internal static Room current;   // the server room the local player is in
    /// <summary>The room property LoadLevel sets for automaticallySyncScene (a remote master loading a level sets it too).</summary>
    public const string SceneKey = "curScn";

    public struct SentRpc { public int viewID; public string method; public PhotonTargets target; public object[] args; }
    /// <summary>Stand-in: every RPC this client sent, in order.</summary>
    public static readonly List<SentRpc> sentRpcs = new List<SentRpc>();
    /// <summary>Stand-in: the round trip GetPing reports.</summary>
    public static int simulatedPing;
    /// <summary>Stand-in: the region ConnectUsingSettings picks as the best one.</summary>
    public static CloudRegionCode bestRegion;

    /// <summary>
    /// Nothing in this class reads offlineMode, BackgroundTimeout or the send rates, so setting
    /// them changes nothing here; in PUN, turning offlineMode on lets rooms be created and joined
    /// with no server.
    /// </summary>
    public static bool offlineMode, automaticallySyncScene;
    public static float BackgroundTimeout;
    public static int sendRate, sendRateOnSerialize;
    public static PhotonPlayer player { get; private set; }
    public static CloudRegionCode CloudRegion { get; private set; }

    static PhotonNetwork()
    {
        EngineHost.BeforeUpdate += Pump;
        EngineHost.ResetEvent += Clear;
        Clear();
    }

    static void Clear()
    {
        state = State.Disconnected; session++; queue.Clear(); listQueued = false;
        rooms.Clear(); current = null; sentRpcs.Clear(); playerViewIds = sceneViewIds = 0;
        player = new PhotonPlayer(true, -1, "");
        simulatedPing = 50; bestRegion = CloudRegionCode.eu; CloudRegion = CloudRegionCode.none;
        offlineMode = automaticallySyncScene = false; BackgroundTimeout = 60f; sendRate = 20; sendRateOnSerialize = 10;
    }

    static void Pump()
    {
        // Losing internet reachability drops the connection in the same frame here, where PUN
        // notices only when its disconnect timeout runs out.
        if (connectedAndReady && Application.internetReachability == NetworkReachability.NotReachable) GoOffline(DisconnectCause.DisconnectByServerTimeout);
        List<Action> now = queue;
        queue = new List<Action>();
        foreach (Action a in now)
            try { a(); } catch (Exception e) { Debug.LogException(e); }
    }

    /// <summary>Runs on the next frame unless the connection is closed first.</summary>
    internal static void Later(Action a) { int s = session; queue.Add(() => { if (s == session) a(); }); }
    internal static void Send(string method, params object[] args) { EngineHost.SendToAll(method, args); }

    /// <summary>Merges the string keys of `from` into `into` (a null value removes the key); returns what was set.</summary>
    internal static Hashtable Merge(Hashtable into, Hashtable from)
    {
        Hashtable changed = new Hashtable();
        if (from == null) return changed;
        foreach (var kv in from)
        {
            if (!(kv.Key is string)) continue;
            changed[kv.Key] = kv.Value;
            if (kv.Value == null) into.Remove(kv.Key); else into[kv.Key] = kv.Value;
        }
        return changed;
    }

    internal static void RoomListChanged()
    {
        if (listQueued) return;
        listQueued = true;
        Later(() => { listQueued = false; if (insideLobby) Send("OnReceivedRoomListUpdate"); });
    }

    public static bool connected { get { return state != State.Disconnected; } }
    public static bool connectedAndReady { get { return state != State.Disconnected && state != State.Connecting; } }
    public static bool insideLobby { get { return state == State.Lobby; } }
    public static bool inRoom { get { return state == State.Joined; } }
    public static Room room { get { return inRoom ? current : null; } }
    public static bool isMasterClient { get { return inRoom && current.masterId == player.ID; } }
    public static PhotonPlayer masterClient { get { return current == null ? null : current.players.FirstOrDefault(p => p.ID == current.masterId); } }
    public static PhotonPlayer[] playerList { get { return inRoom ? current.players.ToArray() : new[] { player }; } }
    public static int GetPing() { return simulatedPing; }

    internal static PhotonPlayer FindPlayer(int id) { return id <= 0 || !inRoom ? null : current.players.FirstOrDefault(p => p.ID == id); }

    public static bool ConnectUsingSettings(string gameVersion) { return ConnectToRegion(bestRegion, gameVersion); }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (state != State.Disconnected) { Debug.LogWarning("ConnectToRegion: already connected"); return false; }
        state = State.Connecting;
        Later(() =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                state = State.Disconnected; session++;
                Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            state = State.Master; CloudRegion = region;
            Send("OnConnectedToPhoton");
            // Both callbacks fire here, followed by OnJoinedLobby; PUN calls OnConnectedToMaster
            // only when autoJoinLobby is off and otherwise goes straight to the lobby.
            Send("OnConnectedToMaster");
            JoinLobbyLater();
        });
        return true;
    }

    static void JoinLobbyLater()
    {
        Later(() =>
        {
            if (state != State.Master) return;
            state = State.Lobby;
            Send("OnJoinedLobby");
            Send("OnReceivedRoomListUpdate");
        });
    }

    public static void Disconnect() { GoOffline(null); }

    static void GoOffline(DisconnectCause? cause)
    {
        if (state == State.Disconnected) return;
        bool wasIn = state == State.Joined || state == State.Leaving;
        Room left = current;
        current = null;
        if (left != null) left.RemovePlayer(player);
        state = State.Disconnected; CloudRegion = CloudRegionCode.none; session++;
        Later(() =>
        {
            if (wasIn) { CleanUp(); Send("OnLeftRoom"); }
            if (cause.HasValue) Send("OnConnectionFail", cause.Value);
            Send("OnDisconnectedFromPhoton");
        });
    }

    // Leaving a room destroys the networked objects this client instantiated.
    static void CleanUp()
    {
        foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>()) if (v.instantiated) UnityEngine.Object.Destroy(v.gameObject);
    }

    static bool ReadyForRoom(string op)
    {
        if (state == State.Master || state == State.Lobby) return true;
        Debug.LogError(op + " failed: the client is not connected to the master server (state " + state + ")");
        return false;
    }

    static IEnumerable<Room> Regional() { return rooms.Where(r => r.region == CloudRegion); }

    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? Regional().Where(r => r.IsVisible).Select(r => r.Listing()).ToArray() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        if (!ReadyForRoom("CreateRoom")) return false;
        options = options ?? new RoomOptions();
        State before = state;
        state = State.Joining;
        Later(() =>
        {
            string n = roomName ?? Guid.NewGuid().ToString();
            if (Regional().Any(r => r.Name == n))
            {
                state = before;
                Send("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            Room r = new Room(n, options.MaxPlayers, options.CustomRoomProperties, CloudRegion) { IsVisible = options.isVisible, lobbyKeys = options.customRoomPropertiesForLobby };
            rooms.Add(r);
            Join(r);
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyForRoom("JoinRoom")) return false;
        State before = state;
        state = State.Joining;
        Later(() =>
        {
            Room r = Regional().FirstOrDefault(x => x.Name == roomName);
            string error = r == null ? "32758:Game does not exist" : !r.IsOpen ? "32764:Game closed" : r.Full ? "32765:Game full" : null;
            if (error != null)
            {
                state = before;
                Send("OnPhotonJoinRoomFailed", (object)new object[] { short.Parse(error.Split(':')[0]), error.Split(':')[1] });
                return;
            }
            Join(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0)
    {
        if (!ReadyForRoom("JoinRandomRoom")) return false;
        State before = state;
        state = State.Joining;
        Later(() =>
        {
            Room r = Regional().FirstOrDefault(x => x.IsOpen && x.IsVisible && !x.Full && (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => Equals(x.Listing().CustomProperties[kv.Key], kv.Value))));
            if (r == null)
            {
                state = before;
                Send("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
                return;
            }
            Join(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    static void Join(Room r)
    {
        r.Enter(player);
        current = r;
        state = State.Joined;
        FollowScene(r);
    }

    // With automaticallySyncScene, a client follows the scene the master loaded with LoadLevel.
    internal static void FollowScene(Room r)
    {
        object s = r.CustomProperties[SceneKey];
        if (!automaticallySyncScene || s == null) return;
        Scene active = SceneManager.GetActiveScene();
        if (s is int i) { if (i != active.buildIndex) SceneManager.LoadScene(i); }
        else if (s + "" != active.name) SceneManager.LoadScene(s + "");
    }

    public static bool LeaveRoom()
    {
        if (!inRoom) { Debug.LogWarning("LeaveRoom: not in a room"); return false; }
        current.RemovePlayer(player);
        return true;
    }

    // The server took the local player out of its room (LeaveRoom, or kicked): OnLeftRoom, then back to the lobby.
    internal static void LocalLeft(Room r)
    {
        if (r != current) return;
        current = null;
        state = State.Leaving;
        Later(() => { state = State.Master; CleanUp(); Send("OnLeftRoom"); JoinLobbyLater(); });
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!isMasterClient || masterClientPlayer == null || masterClientPlayer.room != current) return false;
        Room r = current;
        Later(() =>
        {
            if (masterClientPlayer.room != r) return;
            r.masterId = masterClientPlayer.ID;
            Send("OnMasterClientSwitched", masterClientPlayer);
        });
        return true;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient || kickPlayer == null || kickPlayer.IsLocal || kickPlayer.room != current) return false;
        Room r = current;
        Later(() => r.RemovePlayer(kickPlayer));
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        // group and data are ignored here, and no other client is told of the new object; in PUN,
        // group picks the interest group and data reaches every copy as
        // PhotonView.instantiationData.
        return Spawn(prefabName, position, rotation, player.ID);
    }

    /// <summary>Stand-in: another player in the room instantiates a prefab; the copy arrives here, owned by that player.</summary>
    public static GameObject InstantiateFrom(PhotonPlayer sender, string prefabName, Vector3 position, Quaternion rotation)
    {
        if (sender.room == null || sender.room != current) { Debug.LogError("InstantiateFrom: " + sender + " is not in this room"); return null; }
        return Spawn(prefabName, position, rotation, sender.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient) { Debug.LogError("InstantiateSceneObject " + prefabName + ": only the master client may do this"); return null; }
        // group and data are ignored here, as in Instantiate.
        return Spawn(prefabName, position, rotation, 0);
    }

    // The prefab's views get their ids before the copy is made, so the copy's Awake already sees its owner.
    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        if (!inRoom) { Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": not in a room"); return null; }
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null) { Debug.LogError("PhotonNetwork.Instantiate: no prefab named " + prefabName + " in Resources"); return null; }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate: prefab " + prefabName + " has no PhotonView"); return null; }
        foreach (PhotonView v in views)
        {
            // Ids only count up here and are never reused; PUN skips ids still in use and fails
            // once all of an owner's ids below 1000 are taken.
            v.viewID = ownerId == 0 ? ++sceneViewIds : ownerId * 1000 + ++playerViewIds;
            v.ownerId = ownerId;
            v.instantiated = true;
        }
        try { return (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally { foreach (PhotonView v in views) { v.viewID = v.ownerId = 0; v.instantiated = false; } }
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        PhotonView v = targetGo.GetComponent<PhotonView>();
        // The master client may destroy any player's object here; PUN lets it destroy only room
        // objects and those of players who have left.
        if (inRoom && v != null && !v.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to network-remove " + targetGo.name + ": not owned by this client and not the master client");
            return;
        }
        UnityEngine.Object.Destroy(targetGo);
    }

    public static void DestroyAll()
    {
        if (!isMasterClient) { Debug.LogError("DestroyAll: only the master client may do this"); return; }
        CleanUp();
    }

    public static void LoadLevel(int levelNumber) { SyncScene(levelNumber); SceneManager.LoadScene(levelNumber); }
    static void SyncScene(object scene)
    {
        if (automaticallySyncScene && isMasterClient) current.SetCustomProperties(new Hashtable { { SceneKey, scene } });
    }

    /// <summary>Stand-in: another player's room on the server (in the current region, or the best one when offline).</summary>
    public static Room AddRoom(string roomName, int maxPlayers, Hashtable props, params string[] playerNames)
    {
        Room r = new Room(roomName, maxPlayers, props, CloudRegion != CloudRegionCode.none ? CloudRegion : bestRegion);
        rooms.Add(r);
        foreach (string n in playerNames) r.AddPlayer(n);
        RoomListChanged();
        return r;
    }
}
