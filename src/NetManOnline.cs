/*
 * Runs the online lobby of a two-team Photon game. It connects to the Photon cloud, lists and
 * searches open rooms, creates and joins rooms, and inside a room syncs each player's ready state,
 * team, platform, ping and spawn slot through player custom properties. Start sets up repeating
 * timers: CreateRoomList and CreatePlayerList run every second, and AutoReady and AutobalanceTeam
 * run every two seconds. LateUpdate reads the ready and team state each frame and runs the
 * LetsPlay countdown once everyone is ready. Room-wide settings such as stadium, match time and
 * status live in room custom properties, which the master client updates and other clients read
 * back in GameSettingUpdate and Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class NetManOnline : Photon.MonoBehaviour
{
    /// <summary>
    /// Passed to ConnectUsingSettings. Photon only matches clients that connect with the same
    /// version string.
    /// </summary>
    public string GameVersion = "sslv1.0";
   
    [SerializeField]
    InputField if_playerName, if_roomName,if_searchRoom;
    [SerializeField]
    ScrollRect sv_chat;
    [SerializeField]
    Text txt_chatHistory;
    [SerializeField]
    Text txt_stadium,txt_roomOwner,txt_playeroption;
    [SerializeField]
    Text[] txt_connectionstate;
    AudioSource ac;
    [SerializeField]
    RectTransform playerInfoHolder;
    [SerializeField]
    GameObject playerInfoPrefab;
    [SerializeField]
    RectTransform roomInfoHolder;
    [SerializeField]
    GameObject roomInfoPrefab;
    [SerializeField]
    GameObject emptyRoomPrefab;
    public GameObject[] panels;
    /// <summary>
    /// totalPlayers is refreshed from the room player count every LateUpdate. ping is overwritten
    /// row by row while CreatePlayerList draws the list.
    /// </summary>
    int totalPlayers, tmpSelectedCar, ping;
    [SerializeField]
    RectTransform notificationHolder;
    [SerializeField]
    GameObject notificationPrefab;
    /// <summary>
    /// Max player count that CreateRoom gives a new room, cast to byte.
    /// </summary>
    public int noofplayers = 6;
    /// <summary>
    /// Host-side settings edited through GameSettingsChange. gsstadium is also reloaded from the
    /// room property every second by GameSettingUpdate.
    /// </summary>
    int gsmatchTime;
    int gsstadium;
    /// <summary>
    /// Values written into a new room by CreateRoom. Stadium() cycles stadium over 2 to 5.
    /// </summary>
    int matchTime = 5, stadium = 2;
    string roomname = string.Empty;
    /// <summary>
    /// Indexed directly by stadium number, so entries 0 and 1 stay blank and numbers 2 to 5 map to
    /// the four names. The same number is used as the scene build index in LetsPlay and, minus one,
    /// as the index into stadiumImages.
    /// </summary>
    string[] stadiumNames = { string.Empty , string.Empty ,    "MOSAIC PARK",
                                                                "DENNFIELD"
                                                                ,"MOONLIGHT"
                                                                ,"CLOUD MATRIX", };

    /// <summary>
    /// Host's chosen room size. RoomSettingUpdate pushes it to the room's MaxPlayers, and
    /// GameSettingsChange keeps it between the current player count (at least 2) and 6.
    /// </summary>
    public int gsnoofplayers = 6;
    /// <summary>
    /// Chooses the comparator in CreateRoomList: 0 sorts by name, 1 by stadium, 3 by free seats
    /// with the most first, 4 by ping. Any other value falls back to name.
    /// </summary>
    public int sort = 4;
    /// <summary>
    /// Set when a row in the player list is tapped; PlayerOption acts on it.
    /// </summary>
    PhotonPlayer selectedPlayer;
    [SerializeField]
    Image readyBtn, teamBtn;
    [SerializeField]
    Sprite orangeCar, purpleCar, ready, notReady, orangeTeamBtn, purpleTeamBtn;
    [SerializeField]
    Sprite[] sprt_plateforms;
    [SerializeField]
    Sprite[] sprt_lights;
    [SerializeField]
    Text[] sortBtns;
    [SerializeField]
    Text[] txt_gameSettings;
    [SerializeField]
    GameObject[] hostSettingBtns;
    [SerializeField]
    Image hostsett, gamsett;
    [SerializeField]
    Sprite[] stadiumImages;
    bool mobilePlateform;
    bool connected;
    /// <summary>
    /// teamBalance is recomputed every frame by TeamBalanceCheck, and allReady by CheckReadyStatus.
    /// </summary>
    bool teamBalance;
    bool allReady;
    public bool isReady;
    /// <summary>
    /// gameStarted keeps LetsPlay from being started twice; gameStart holds that coroutine so it
    /// can be stopped.
    /// </summary>
    bool gameStarted;
    IEnumerator gameStart;
    /// <summary>
    /// Local player's position within its own team, worked out in CreatePlayerList and published as
    /// the "spawn" player property.
    /// </summary>
    int SpawnPoints;
    [SerializeField]
    AudioClip[] sounds;
    public LobbyChat LobbyChatObject;

    private static NetManOnline _instance;
    /// <summary>
    /// Awake assigns _instance, so each newly awakened component replaces the previous one. When
    /// none exists, the getter adds the component to a new GameObject; AddComponent runs Awake at
    /// once, which fills _instance before it is returned.
    /// </summary>
    public static NetManOnline Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject _Obj = new GameObject("_NetworkManager");
                _Obj.AddComponent<NetManOnline>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// ntf_counter marks a running NotificationHelper. tmp and tmp2 latch the unbalanced-team and
    /// minimum-player chat warnings, so each one appears only once per all-ready period.
    /// </summary>
    bool ntf_counter, tmp, tmp2, tmp3;
    int tmp4;
    IEnumerator connectingg, quick, find;
    [SerializeField]
    Text txt_find;
    bool quickfind;
    /// <summary>
    /// True only for the blue team; red, none or anything else gives false.
    /// </summary>
    public bool PTEAM
    {
        get
        {
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
                return false;
            else if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
                return true;
            else return false;
        }
    }
     
    /// <summary>
    /// Serializes RoomSeatData to JSON under the room property "SEATS". DataSaver delays the write
    /// until the client is actually in a room.
    /// </summary>
    public void SaveRoomSeatDataToRoom()
    {
        var props = new ExitGames.Client.Photon.Hashtable();
        props.Add("SEATS", JsonUtility.ToJson(RoomSeatData));
        StartCoroutine(DataSaver(props));
    }

    /// <summary>
    /// WaitWhile checks once per frame, so the property is set on the first frame inRoom is true.
    /// It keeps waiting for as long as the client stays out of a room.
    /// </summary>
    IEnumerator DataSaver(ExitGames.Client.Photon.Hashtable prop)
    {
        yield return new WaitWhile(() => !PhotonNetwork.inRoom);
        print("We are In Room");
        PhotonNetwork.room.SetCustomProperties(prop);

        yield return null;
    }

    /// <summary>
    /// A room where the seats were never saved has no "SEATS" key; the lookup then gives null and
    /// nothing is loaded.
    /// </summary>
    public void LoadRoomSeatData()
    {
        // Reads PhotonNetwork.room directly, so this must only be called while in a room.
        string json = PhotonNetwork.room.CustomProperties["SEATS"] as string;
        if (json != null)
        {
            RoomSeatData = JsonUtility.FromJson<RoomSeats>(json);
            print("Loaded");
        }
    }

    /// <summary>
    /// One queued message: its text, its colour, and how many seconds it stays on screen.
    /// </summary>
    public class NotificationInfo
    {
        public string n_message = string.Empty;
        public Color n_color;
        public float n_time;
    }

    /// <summary>
    /// Non-generic queue, so NotificationHelper casts each item back to NotificationInfo.
    /// </summary>
    Queue Not_Queue = new Queue();

    /// <summary>
    /// Enqueues the message and starts the helper only if it is not already running. For example,
    /// three quick calls with times 1, 2 and 1 are shown back to back over about four seconds.
    /// </summary>
    public void GenerateNotification(string message,float time,Color col)
    {
        NotificationInfo info = new NotificationInfo();
        info.n_message = message;
        info.n_color = col;
        info.n_time = time;
        Not_Queue.Enqueue(info);
        if (!ntf_counter)
        {
            ntf_counter = true;
            StartCoroutine(NotificationHelper());
        }
    }

    /// <summary>
    /// Shows one message at a time and destroys it after its time runs out. Messages enqueued
    /// during a wait are picked up by the same loop, and ntf_counter is cleared only once the queue
    /// is empty.
    /// </summary>
    IEnumerator NotificationHelper()
    {
        while(Not_Queue.Count > 0)
        {
            NotificationInfo nfi = (NotificationInfo)Not_Queue.Dequeue();
            // SetParent with worldPositionStays false keeps the prefab's local layout under
            // notificationHolder.
            GameObject ob = Instantiate(notificationPrefab, notificationPrefab.transform.position, Quaternion.identity);
            ob.gameObject.transform.SetParent(notificationHolder, false);
            ob.GetComponentInChildren<Text>().text = nfi.n_message;
            ob.GetComponentInChildren<Text>().color = nfi.n_color;
            yield return new WaitForSeconds(nfi.n_time);
            Destroy(ob);
        }
        ntf_counter = false;
    }

    void Awake()
    {
        _instance = this;

        // Makes the other clients follow the master's LoadLevel, which LetsPlay calls on the
        // master only.
        PhotonNetwork.automaticallySyncScene = true;
        // Lets the connection survive ten seconds while the app is in the background;
        // runInBackground keeps the update loop going meanwhile.
        PhotonNetwork.BackgroundTimeout = 10f;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        mobilePlateform = Application.isMobilePlatform;
    }
    
	/// <summary>
	/// Handles two cases. If the client is already in a room (for example, back from a match
	/// scene), it rebuilds the room screen. Otherwise it prepares the local player's name, team,
	/// ready state and platform. Both paths then reset spawn and score and start the repeating
	/// timers.
	/// </summary>
	void Start ()
    {
        // startagain calls Start again on every OnEnable. Cancelling first keeps the
        // InvokeRepeating timers from piling up.
        CancelInvoke();
        if (!PhotonNetwork.connected)
        {
            // Clears the stored best-region choice so the connection picks its region again.
            PlayerPrefs.DeleteKey("PUNCloudBestRegion");
            PhotonNetwork.ConnectUsingSettings(GameVersion);
            // Thirty network updates per second, ten of them carrying serialized object state.
            PhotonNetwork.sendRate = 30;
            PhotonNetwork.sendRateOnSerialize = 10;
        }
        if (PhotonNetwork.inRoom)
        {
            AdmobManager.Instance.ShowBanner();
            AdmobManager.Instance.ShowInterstial();
            // The master resets status and both scores so the room list shows the room as waiting
            // again.
            if (PhotonNetwork.isMasterClient)
            {
                var props = new ExitGames.Client.Photon.Hashtable();
                props.Add("status", "InRoom");
                props.Add("orange_score", 0);
                props.Add("purple_score", 0);
                PhotonNetwork.room.SetCustomProperties(props);
                
            }
            // The join callback does not fire again for a room the client is already in, so it is
            // called here to rebuild the lobby UI.
            OnJoinedRoom();
            UI_Manager.Instance.EnterScreen(4);
            // A missing or unparsable stadium property is ignored and leaves the earlier stadium
            // value in place.
            try
            {
                gsnoofplayers = PhotonNetwork.room.MaxPlayers;
                stadium = int.Parse(PhotonNetwork.room.CustomProperties["stadium"] + string.Empty);
            }
            catch (System.Exception) { }
        }
        else
        {
            PhotonNetwork.player.name = ProfileManager.Instance.Pstats.PlayerName;
            // Starts outside a room on red. OnJoinedRoom only auto-assigns a team when the team is
            // none.
            PhotonNetwork.player.SetTeam(PunTeams.Team.red);
            ReadyUpdate();
            SetPlayerPlateform();
        }
        SetPlayerSpawnPoints();
        PhotonNetwork.player.SetScore(0);
        // Both lists are rebuilt from scratch once a second, and the ready and balance checks run
        // every two seconds.
        InvokeRepeating("CreateRoomList", 0, 1);
        InvokeRepeating("CreatePlayerList", 0, 1);
        StadiumUpdate();
        InvokeRepeating("AutoReady", 0, 2);
        InvokeRepeating("AutobalanceTeam", 0, 2);
    }
    /// <summary>
    /// Countdown in seconds. AutoReady subtracts 2 on each call, which matches its two-second
    /// repeat.
    /// </summary>
    float MaxTimeOut = 10;
    /// <summary>
    /// Runs on the master only. While teams are balanced and the room is full, the countdown falls
    /// 10, 8, 6, 4, 2, 0, -2; on that sixth call (about 12 seconds) every player's isReady is set
    /// true. It is then pinned at 0, so the next call goes negative and sets it again. Any call
    /// with the room not full or teams unbalanced resets the countdown to 10.
    /// </summary>
    private void AutoReady()
    {
        if(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            ///Getting Status That All 6 Members In Room
            if (teamBalance)
            {
                bool legit = false;
                legit = (PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers) ? true : false;
                MaxTimeOut -= 2;
                if (MaxTimeOut < 0 && legit)
                {
                    MaxTimeOut = 0;
                    foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                    {
                        pp.SetCustomProperties(RoomProp.CustomPropSet("isReady", true));
                    }
                }
                if (legit)
                {

                }
                else
                {
                    MaxTimeOut = 10;
                }
            }
            else
            {
                MaxTimeOut = 10;
            }
        }
    }

    /// <summary>
    /// Fires when any player's properties change, but mirrors only the local player's "isReady"
    /// into isReady. This lets a host-forced ready from AutoReady reach the local toggle. A parse
    /// failure leaves isReady unchanged.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] props)
    {
        try
        {
            isReady = bool.Parse(PhotonNetwork.player.CustomProperties["isReady"] + string.Empty);
        }
        catch (System.Exception) { }
    }

    /// <summary>
    /// Runs on the master only, and only while TeamBalanceCheck reports unbalanced teams. Each call
    /// moves one player, counting anyone not red as blue. Example: 4 red and 0 blue becomes 3/1 on
    /// one call and 2/2 on the next.
    /// </summary>
    private void AutobalanceTeam()
    {
        if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            int red = 0, blue = 0,total = 0;
            if (!teamBalance)
            {
                foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                {
                    if (pp.GetTeam() == PunTeams.Team.red)
                        red++;
                    else
                        blue++;
                    total++;
                }
                if(total % 2 == 0)
                {
                    List<PhotonPlayer> pps = PhotonNetwork.playerList.ToList();
                    // Sorts by the team name as a string, in descending order: red, then none,
                    // then blue. After this, index red-1 is the last red player and index
                    // red+blue-2 falls among the players after the reds.
                    pps.Sort((x, y) => (y.GetTeam() + string.Empty).CompareTo(x.GetTeam() + string.Empty));
                    if (red > blue)
                        (pps[red - 1]).SetTeam(PunTeams.Team.blue);
                    else if (red < blue)
                        (pps[red - 1 + (blue - 1)]).SetTeam(PunTeams.Team.red);
                }
                else
                {
                    // An odd total with a one-player gap is as close as teams can get, so nothing
                    // is moved.
                    if (Mathf.Abs(red - blue) == 1)
                        return;
                    List<PhotonPlayer> pps = PhotonNetwork.playerList.ToList();
                    pps.Sort((x, y) => (y.GetTeam() + string.Empty).CompareTo(x.GetTeam() + string.Empty));
                    if (red > blue)
                        (pps[red - 1]).SetTeam(PunTeams.Team.blue);
                    else if (red < blue)
                        (pps[red - 1 + (blue - 1)]).SetTeam(PunTeams.Team.red);
                }
               
            }
        }
    }

    /// <summary>
    /// Runs on every enable, including the first one, where Unity calls it before Start. Because of
    /// this, Start also runs a second time one second later.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(startagain());
    }

    IEnumerator startagain()
    {
        Awake();
        yield return new WaitForSeconds(1);
        Start();
    }

    private IEnumerator StartPart()
    {
        yield return new WaitWhile(() => PhotonNetwork.inRoom);
    }

    void OnConnectedToServer()
    {
        SetDropdownBasedOnCRC();
    }

    /// <summary>
    /// Leaves at once when not in a room. Otherwise it refreshes the player count, the ready state
    /// and the team balance, then starts or cancels the countdown and posts the warning chat lines.
    /// </summary>
    void LateUpdate()
    {
        if (PhotonNetwork.inRoom)
        {
            totalPlayers = PhotonNetwork.room.PlayerCount;
            CheckReadyStatus();
            TeamBalanceCheck();
        }
        else return;
        if (allReady && PhotonNetwork.inRoom)
        {
            // Offline mode allows a one-player start; online play needs at least two players.
            if (PhotonNetwork.offlineMode || totalPlayers > 1)
            {
                if (!gameStarted)
                {
                    gameStarted = true;
                    gameStart = LetsPlay();
                    StartCoroutine(gameStart);
                    // The status becomes the match time followed by ":00" (a "matchTime" of 5
                    // gives "5:00"). The room list then shows it in place of a join button.
                    if (PhotonNetwork.isMasterClient)
                    {
                        var props = new ExitGames.Client.Photon.Hashtable();
                        props.Add("status", PhotonNetwork.room.CustomProperties["matchTime"] + ":00");
                        PhotonNetwork.room.SetCustomProperties(props);
                    }
                }
            }
            else
            {
                // Everyone is ready but only one player is online, so a running countdown is
                // cancelled and the status goes back to waiting.
                if (gameStarted)
                {
                    RoomProp.PhotonRoomProp("status", "InRoom");
                    gameStarted = false;
                    // Exceptions from stopping the coroutine are ignored.
                    try
                    {
                        StopCoroutine(gameStart);
                    }
                    catch (System.Exception) { }
                    if (PhotonNetwork.isMasterClient)
                    {
                        var props = new ExitGames.Client.Photon.Hashtable();
                        props.Add("status", "InRoom");
                        PhotonNetwork.room.SetCustomProperties(props);
                    }
                }
            }
        }
        else
        {
            // Someone stopped being ready, so a running countdown is cancelled and the room is
            // marked as waiting again.
            if (gameStarted)
            {
                RoomProp.PhotonRoomProp("status", "InRoom");
                gameStarted = false;
                try
                {
                    StopCoroutine(gameStart);
                }
                catch (System.Exception) { }
                if (PhotonNetwork.isMasterClient)
                {
                    var props = new ExitGames.Client.Photon.Hashtable();
                    props.Add("status", "InRoom");
                    PhotonNetwork.room.SetCustomProperties(props);
                }
            }
        }
        // The flags are cleared whenever not everyone is ready, so each warning can appear again
        // after the next all-ready moment.
        if (!PhotonNetwork.offlineMode)
        {
            if (!allReady)
            {
                tmp = false;
                tmp2 = false;
            }
            else
            {
                if (!teamBalance && !tmp)
                {
                    tmp = true;
                    LobbyChatObject.LocalMessage("<color=#ff3333>Team Is Unbalanced!!!</color>");
                }
                if (totalPlayers < 2 && !tmp2)
                {
                    tmp2 = true;
                    LobbyChatObject.LocalMessage("<color=#ff3333>Minimum 2 Players Required!!!</color>");
                }
            }
        }

    }

    /// <summary>
    /// Posts 5 to 1 in the chat one second apart, then the start message, and after about five
    /// seconds the master loads the scene whose build index equals the room's stadium number. If
    /// LateUpdate stops the coroutine first, no scene is loaded.
    /// </summary>
    IEnumerator LetsPlay()
    {
        // StartCoroutine runs up to the first yield right away, so this write goes out before
        // LateUpdate's master status write.
        RoomProp.PhotonRoomProp("status", "0:0");
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + "5" + "</color>";
        // A vertical scrollbar value of 0 is the bottom, so the newest line stays in view.
        sv_chat.verticalScrollbar.value = 0;
        yield return new WaitForSeconds(1);
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + "4" + "</color>";
        sv_chat.verticalScrollbar.value = 0;
        yield return new WaitForSeconds(1);
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + "3" + "</color>";
        sv_chat.verticalScrollbar.value = 0;
        yield return new WaitForSeconds(1);
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + "2" + "</color>";
        sv_chat.verticalScrollbar.value = 0;
        yield return new WaitForSeconds(1);
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + "1" + "</color>";
        sv_chat.verticalScrollbar.value = 0;
        yield return new WaitForSeconds(1);
        txt_chatHistory.text += "\n" + "<color=#33ff33>" + LocalizationLang.Instance.DynamicString("LET'S PLAY") + "</color>";
        sv_chat.verticalScrollbar.value = 0;
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.LoadLevel(int.Parse(PhotonNetwork.room.CustomProperties["stadium"] + string.Empty));
    }

    /// <summary>
    /// An empty name field shows a notification and closes the loading overlay. The Photon room is
    /// named "#", a random number from 9999 to 99998, "-" and the profile name, for example
    /// "#12345-" followed by that name.
    /// </summary>
    public void CreateRoom()
    {
        if (if_roomName.text == string.Empty)
        {
            GenerateNotification("Enter Room Name!", 1, Color.red);
            UI_Manager.Instance.ExitScreen("LOI");
            return;
        }
        RoomOptions ro = new RoomOptions();
        // Only keys listed here reach RoomInfo.CustomProperties in the lobby list, which is where
        // CreateRoomList reads "stadium", "ping" and "status".
        string[] lobby = { "stadium","matchTime","ping","h_password"
            ,"status","orange_score","purple_score","lasttouch"};
        ro.customRoomPropertiesForLobby = lobby;
        var props = new ExitGames.Client.Photon.Hashtable();
        props.Add("stadium", stadium);
        props.Add("matchTime", matchTime);
        // The creator's ping at creation time is stored once and shown to everyone as the room's
        // ping.
        props.Add("ping", PhotonNetwork.GetPing());
        props.Add("status", "InRoom");
        props.Add("orange_score", 0);
        props.Add("purple_score", 0);
        ro.CustomRoomProperties = props;
        ro.MaxPlayers = (byte)noofplayers;
        // When a player leaves, the player's buffered events are removed.
        ro.cleanupCacheOnLeave = true;
        ro.isVisible = true;

        PhotonNetwork.CreateRoom("#" + Random.RandomRange(9999, 99999) + "-" + ProfileManager.Instance.Pstats.PlayerName, ro, TypedLobby.Default);
        RoomSettingUpdate();
    }

    string gameData;
    string[] splitArray;

    public void SetDropdownBasedOnCRC()
    {

    }

    /// <summary>
    /// Rebuilds the room list every second when the join screen (index 3) is open. With no internet
    /// reachability it shows a single message row instead.
    /// </summary>
    public void CreateRoomList()
    {
        if (UI_Manager.Instance._isLocalGame)
            return;
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // during this loop.
        for (int i = 0; i < roomInfoHolder.transform.childCount; i++)
        {
            Destroy(roomInfoHolder.transform.GetChild(i).gameObject);
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameObject ob = Instantiate(emptyRoomPrefab, new Vector3(emptyRoomPrefab.transform.position.x, 0, emptyRoomPrefab.transform.position.z), Quaternion.identity);
            ob.transform.SetParent(roomInfoHolder, false);
            ob.transform.GetChild(0).transform.GetComponent<Text>().text = "" + LocalizationLang.Instance.DynamicString("FAILED TO CONNECT SERVER.. PLEASE CHECK YOUR INTERNET CONNECTION!") + "";
            return;
        }
        if (!UI_Manager.Instance.CheckActive(3))
            return;
        if (PhotonNetwork.insideLobby)
        {
            SetDropdownBasedOnCRC();
            List<RoomInfo> dbsearch = new List<RoomInfo>();
            dbsearch = new List<RoomInfo>(PhotonNetwork.GetRoomList());
            // Each call parses the properties again. With sort 1 and rooms on stadiums 4 and 2,
            // the stadium 2 room comes first.
            dbsearch.Sort((a, b) =>
            {
                if (sort==0)
                {
                    return a.Name.CompareTo(b.Name);
                }
                else if (sort == 1)
                {
                    return int.Parse(a.CustomProperties["stadium"] + string.Empty).CompareTo(int.Parse(b.CustomProperties["stadium"] + string.Empty));
                }
                else if (sort == 3)
                {
                    // b is compared with a, so rooms with more free seats come first.
                    return (b.MaxPlayers - b.PlayerCount).CompareTo(a.MaxPlayers - a.PlayerCount);
                }
                else if (sort == 4)
                {
                    return int.Parse(a.CustomProperties["ping"] + string.Empty).CompareTo(int.Parse(b.CustomProperties["ping"] + string.Empty));
                }

                return a.Name.CompareTo(b.Name);

            });
            int total = 0;
            int cond = 0;
            if (dbsearch.Count > 0)
            {
                for (int i = 0; i < dbsearch.Count; i++)
                {
                    // The search is a case-insensitive substring match on the room name. Rooms
                    // that do not match are skipped before any counting.
                    if (if_searchRoom.text != string.Empty)
                    {

                        if (dbsearch[i].Name.ToLower().Contains(if_searchRoom.text.ToLower()))
                        {
                            total++;
                        }
                        else
                            continue;
                    }
                    else total = i;
                    // The first nine matching rooms are drawn whatever their status. From the
                    // tenth on, only rooms whose status is "InRoom" are drawn.
                    cond++;
                    if (cond > 9 && dbsearch[i].CustomProperties["status"].ToString() != "InRoom")
                        continue;
                    // Copied into a loop-local variable so each row's click handler keeps its own
                    // room name.
                    var rname = dbsearch[i].Name;
                    GameObject ob = Instantiate(roomInfoPrefab, new Vector3(roomInfoPrefab.transform.position.x, 0, roomInfoPrefab.transform.position.z), Quaternion.identity);
                    ob.transform.SetParent(roomInfoHolder, false);
                    var btn = ob.GetComponent<Button>();
                    // Listeners run in the order they were added, so roomname is set before the
                    // JoinRoom listener added below reads it.
                    btn.onClick.AddListener(() => roomname = rname);
                    var roomdata = ob.transform.GetComponent<roomdata>();
                    // A room that is counting down or playing shows its status text in place of a
                    // join button and gets no join listener. A full room shows "FULL!" the same
                    // way.
                    if (dbsearch[i].CustomProperties["status"].ToString() != "InRoom")
                    {
                        roomdata.join_btn.image.enabled = false;
                        roomdata.join_btn.image.transform.GetComponentInChildren<Text>().text = dbsearch[i].CustomProperties["status"].ToString();
                        roomdata.join_btn.image.transform.GetComponentInChildren<Text>().color = Color.green;
                    }
                    else if (dbsearch[i].PlayerCount >= dbsearch[i].MaxPlayers)
                    {
                        roomdata.join_btn.image.enabled = false;
                        roomdata.join_btn.image.transform.GetComponentInChildren<Text>().text = "FULL!";
                        roomdata.join_btn.image.transform.GetComponentInChildren<Text>().color = Color.green;
                    }
                    else btn.onClick.AddListener(() => JoinRoom());
                    roomdata.RoomLable.text = dbsearch[i].Name;
                    roomdata.StadiumLabel.text = stadiumNames[int.Parse(dbsearch[i].CustomProperties["stadium"] + string.Empty)];
                    int good = dbsearch[i].MaxPlayers;
                    roomdata.PlayersText.text = dbsearch[i].PlayerCount + "/" + good;
                    roomdata.PingText.text = dbsearch[i].CustomProperties["ping"] + string.Empty;
                    // Ping bands: 100 or less is a full green bar; up to 140 a 0.771 yellow bar;
                    // up to 160 a 0.498 yellow bar; anything higher a 0.237 red bar. For example,
                    // 150 gives the half-filled yellow bar.
                    int ping = int.Parse(dbsearch[i].CustomProperties["ping"] + string.Empty);
                    if (ping <= 100)
                    {
                        roomdata.PingSignal.fillAmount = 1;
                        roomdata.PingSignal.color = Color.green;
                        roomdata.PingText.color = Color.green;
                    }
                    else if (ping <= 140)
                    {
                        roomdata.PingSignal.fillAmount = 0.771f;
                        roomdata.PingSignal.color = Color.yellow;
                        roomdata.PingText.color = Color.yellow;
                    }
                    else if (ping <= 160)
                    {
                        roomdata.PingSignal.fillAmount = 0.498f;
                        roomdata.PingSignal.color = Color.yellow;
                        roomdata.PingText.color = Color.yellow;
                    }
                    else
                    {
                        roomdata.PingSignal.fillAmount = 0.237f;
                        roomdata.PingSignal.color = Color.red;
                        roomdata.PingText.color = Color.red;
                    }


                }
            }
            else
            {
                // Shown only when the lobby has no rooms at all, not when the search text filters
                // every room out.
                GameObject ob = Instantiate(emptyRoomPrefab, new Vector3(emptyRoomPrefab.transform.position.x, 0, emptyRoomPrefab.transform.position.z), Quaternion.identity);
                ob.transform.SetParent(roomInfoHolder, false);
                ob.transform.GetChild(0).transform.GetComponent<Text>().text = "" + LocalizationLang.Instance.DynamicString("NO ROOMS AVAILABLE RIGHT NOW... PLEASE HOST THE MATCH AND WAIT FOR OTHER JOIN") + "";
            }
        }
    }

    /// <summary>
    /// Redraws the player list every second while the room screen (index 4) is open. Along the way
    /// it derives the local spawn slot and syncs the stadium display.
    /// </summary>
    void CreatePlayerList()
    {

        if (!UI_Manager.Instance.CheckActive(4))
            return;

        if (UI_Manager.Instance._isLocalGame)
            return;

        if (PhotonNetwork.inRoom)
        {
            int orange = 0;
            int blue = 0;
            int mypos = 0;
            for (int i = 0; i < playerInfoHolder.transform.childCount; i++)
            {
                Destroy(playerInfoHolder.transform.GetChild(i).gameObject);
            }
            List<PhotonPlayer> pps = PhotonNetwork.playerList.ToList();
            // The master repairs a room size below 2 to 6. It also sets the status to "5:00" when
            // the room is full and to "InRoom" otherwise.
            if (PhotonNetwork.player.IsMasterClient)
            {
                if (PhotonNetwork.room.maxPlayers < 2 || PhotonNetwork.room.MaxPlayers < 2)
                {
                    PhotonNetwork.room.maxPlayers = 6;
                    PhotonNetwork.room.MaxPlayers = 6;
                }
                if (PhotonNetwork.room.maxPlayers == PhotonNetwork.room.PlayerCount || PhotonNetwork.room.MaxPlayers == PhotonNetwork.room.PlayerCount)
                    RoomProp.PhotonRoomProp("status", "5:00");
                else
                    RoomProp.PhotonRoomProp("status", "InRoom");
            }
            pps.Sort((x, y) => (y.name + string.Empty).CompareTo(x.name + string.Empty));
            // The list ends up grouped red first, then none, then blue, which the spawn-slot and
            // badge logic below depend on.
            pps.Sort((x, y) => (y.GetTeam() + string.Empty).CompareTo(x.GetTeam() + string.Empty));
            for (int i = 0; i < pps.Count; i++)
            {
                if (pps[i].isMasterClient)
                {
                    txt_roomOwner.text = pps[i].name + string.Empty + LocalizationLang.Instance.DynamicString("'s Room") + string.Empty;
                }
                GameObject ob = Instantiate(playerInfoPrefab, new Vector3(playerInfoPrefab.transform.position.x, 0, playerInfoPrefab.transform.position.z), Quaternion.identity);
                ob.transform.SetParent(playerInfoHolder, false);
                ob.name = pps[i].name;
                // Tapping a row selects that player for PlayerOption (kick or hand over host).
                PhotonPlayer rowPlayer = pps[i];
                ob.GetComponent<Button>().onClick.AddListener(() => selectedPlayer = rowPlayer);
                // The local player's row gets a faint 0.3-alpha highlight; other rows are fully
                // transparent.
                if (pps[i].isLocal)
                {
                    Color c = ob.GetComponent<Image>().color;
                    c.a = 0.3f;
                    ob.GetComponent<Image>().color = c;
                }
                else
                {
                    Color c = ob.GetComponent<Image>().color;
                    c.a = 0f;
                    ob.GetComponent<Image>().color = c;
                }
                // Prefab children by position: 0 is the platform icon, 1 the name, 2 the team car,
                // 3 the ready light, 4 the ping text with its bar as child 1, and 5 a badge.
                for (int j = 0; j < ob.transform.childCount; j++)
                {
                    if (j == 0)
                    {
                        string plateform = "" + pps[i].CustomProperties["plateform"] + "";
                        // These strings must match the ones SetPlayerPlateform publishes. Any
                        // other value uses the fourth sprite.
                        if (plateform == "Android")
                        {
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_plateforms[0];
                        }
                        else if (plateform == "IOS")
                        {
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_plateforms[1];
                        }
                        else if (plateform == "Windows")
                        {
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_plateforms[2];
                        }
                        else
                        {
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_plateforms[3];
                        }
                    }
                    else if (j == 1)
                    {
                        ob.transform.GetChild(j).gameObject.GetComponent<Text>().text = pps[i].name;
                    }
                    else if (j == 2)
                    {
                        if (pps[i].GetTeam() == PunTeams.Team.red)
                        {
                            // mypos becomes the local player's index among its own team, counting
                            // in list order. Example: with two reds listed before the local red
                            // player, mypos is 2.
                            if (pps[i].isLocal)
                                mypos = orange;
                            orange++;
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = orangeCar;
                        }
                        else
                        {
                            if (pps[i].isLocal)
                                mypos = blue;
                            blue++;
                            ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = purpleCar;
                        }
                    }
                    else if (j == 3)
                    {
                        try
                        {
                            // If "isReady" is missing or not a bool, the light keeps the prefab's
                            // sprite.
                            if (bool.Parse(pps[i].CustomProperties["isReady"] + string.Empty))
                            {
                                ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_lights[0];

                            }
                            else
                            {
                                ob.transform.GetChild(j).gameObject.GetComponent<Image>().sprite = sprt_lights[1];

                            }
                        }
                        catch (System.Exception) { }

                    }

                    else if (j == 4)
                    {
                        if (!PhotonNetwork.offlineMode)
                        {

                            ping = int.Parse(pps[i].CustomProperties["ping"] + string.Empty);
                            if (ping <= 100)
                            {
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 1;
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.green;
                                ob.transform.GetChild(j).gameObject.GetComponent<Text>().color = Color.green;

                            }
                            else if (ping <= 140)
                            {
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.771f;
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                                ob.transform.GetChild(j).gameObject.GetComponent<Text>().color = Color.yellow;

                            }
                            else if (ping <= 160)
                            {
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.498f;
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                                ob.transform.GetChild(j).gameObject.GetComponent<Text>().color = Color.yellow;
                            }
                            else
                            {
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.237f;
                                ob.transform.GetChild(j).gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.red;
                                ob.transform.GetChild(j).gameObject.GetComponent<Text>().color = Color.red;

                            }
                            ob.transform.GetChild(j).gameObject.GetComponent<Text>().text = ping.ToString();
                            
                        }
                        else
                            ob.transform.GetChild(j).gameObject.GetComponent<Text>().text = "---";
                    }
                    else if (j == 5)
                    {

                        // Because reds come first, index check-1 is the last red row, so only that
                        // row's badge is switched on. Non-red rows leave child 5 as the prefab has
                        // it.
                        if (pps[i].GetTeam() == PunTeams.Team.red)
                        {
                            int check = 0;
                            foreach(PhotonPlayer pp in pps)
                            {
                                if (pp.GetTeam() == PunTeams.Team.red)
                                    ++check;
                            }
                            if (pps[check - 1] == pps[i])
                                ob.transform.GetChild(j).gameObject.SetActive(true);
                            else
                                ob.transform.GetChild(j).gameObject.SetActive(false);

                        }
                    }
                }
            }
            // The "spawn" property is re-sent only when the slot actually changes.
            if (mypos != SpawnPoints)
            {
                SpawnPoints = mypos;
                SetPlayerSpawnPoints();
            }
            GameSettingUpdate();
        }
    }

    /// <summary>
    /// 0 disconnects selectedPlayer from the room; any other value makes selectedPlayer the master.
    /// Either way the result is announced in the chat. A row must have been tapped first.
    /// </summary>
    public void PlayerOption(int i)
    {
        if (i == 0)
        {
            PhotonNetwork.CloseConnection(selectedPlayer);
            LobbyChatObject.Message("<color=#ff3333>" + selectedPlayer.name + " Kicked By Host" + "</color>");
        }
        else
        {
            PhotonNetwork.SetMasterClient(selectedPlayer);
            LobbyChatObject.Message("<color=#33ff33>" + selectedPlayer.name + " Is Now Host" + "</color>");
        }
    }
    /// <summary>
    /// Publishes SpawnPoints as the "spawn" property.
    /// </summary>
    void SetPlayerSpawnPoints()
    {
        var props = new ExitGames.Client.Photon.Hashtable();
        props.Add("spawn", SpawnPoints);
        PhotonNetwork.player.SetCustomProperties(props);
    }

    void SetPlayerReadyProperty()
    {
        var props = new ExitGames.Client.Photon.Hashtable();
        props.Add("isReady", isReady);
        PhotonNetwork.player.SetCustomProperties(props);
    }

    /// <summary>
    /// Tags the local player with a platform string for the icon in CreatePlayerList. OSXPlayer is
    /// tagged "IOS", and any unlisted platform, the editor included, is tagged "Android".
    /// </summary>
    void SetPlayerPlateform()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("plateform", "Android");
            PhotonNetwork.player.SetCustomProperties(props);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("plateform", "IOS");
            PhotonNetwork.player.SetCustomProperties(props);
        }
        else if (Application.platform == RuntimePlatform.WSAPlayerARM ||
           Application.platform == RuntimePlatform.WSAPlayerX64 ||
           Application.platform == RuntimePlatform.WSAPlayerX86 ||
           Application.platform == RuntimePlatform.WP8Player ||
           Application.platform == RuntimePlatform.WindowsPlayer)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("plateform", "Windows");
            PhotonNetwork.player.SetCustomProperties(props);
        }
        else
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("plateform", "Android");
            PhotonNetwork.player.SetCustomProperties(props);
        }
    }

    /// <summary>
    /// Toggles readiness. The host's setting buttons are hidden while the host is ready and shown
    /// again when it is not. The new state is then published.
    /// </summary>
    public void ReadyStatusChange()
    {
        if (isReady)
        {
            isReady = false;
            if (PhotonNetwork.isMasterClient)
            {
                for (int i = 0; i < hostSettingBtns.Length; i++)
                {
                    hostSettingBtns[i].SetActive(true);
                }
            }
        }
        else
        {
            isReady = true;
            if (PhotonNetwork.isMasterClient)
            {
                for (int i = 0; i < hostSettingBtns.Length; i++)
                {
                    hostSettingBtns[i].SetActive(false);
                }
            }
        }
        ReadyUpdate();
    }

    void ReadyUpdate()
    {
        SetPlayerReadyProperty();
    }

    /// <summary>
    /// Blue goes to red; red or none goes to blue. While teams are unbalanced, the master's
    /// AutobalanceTeam may move players again.
    /// </summary>
    public void ChangeTeam()
    {
        if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
            PhotonNetwork.player.SetTeam(PunTeams.Team.red);
        else
            PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
    }

    void TeamUpdate()
    {
    }

    /// <summary>
    /// allReady becomes true only when every player's "isReady" parses as true. An empty player
    /// list returns early, and a missing or unparsable value on any player throws out of the try;
    /// both leave allReady as it was.
    /// </summary>
    void CheckReadyStatus()
    {
        try
        {
            PhotonPlayer[] pps = PhotonNetwork.playerList;
            int noofReadys = 0;

            //No of Ready Players
            for (int i = 0; i < pps.Length; i++)
            {
                if (bool.Parse(pps[i].CustomProperties["isReady"] + string.Empty))
                {
                    noofReadys++;
                }
            }

            //Getting Status That All In Room Are Ready
            if (noofReadys == pps.Length)
            {
                if (noofReadys == 0)
                    return;
                else
                    allReady = true;
            }
            else allReady = false;
        }
        catch (System.Exception) { }
    }

    /// <summary>
    /// Anyone not red counts as purple. Teams count as balanced when the gap is under 2, so 3
    /// against 2 passes and 4 against 2 does not.
    /// </summary>
    void TeamBalanceCheck()
    {
        PhotonPlayer[] pps = PhotonNetwork.playerList;
        int orange = 0, purple = 0;

        //No of Players In Both Team
        for (int i = 0; i < pps.Length; i++)
        {
            if (pps[i].GetTeam() == PunTeams.Team.red)
                orange++;
            else
                purple++;
        }

        //If Teams Are Balanced
        if (Mathf.Abs(orange - purple) < 2)
        {
            if (!teamBalance)
                teamBalance = true;
        }
        else
        {

            if (teamBalance)
                teamBalance = false;
        }

    }

    /// <summary>
    /// Takes a two-character code. The first character picks the setting (0 stadium, 1 player
    /// count, anything else match time); a second character of "0" decreases it and anything else
    /// increases it. Example: "01" moves to the next stadium. Shorter strings make Substring throw.
    /// </summary>
    public void GameSettingsChange(string s)
    {
        if (s.Substring(0, 1) == "0")
        {
            if (s.Substring(1, 1) == "0")
            {
                // Unlike Stadium(), this stepping stops at the ends instead of wrapping around.
                if (gsstadium > 2)
                {
                    gsstadium--;
                    txt_gameSettings[0].text = stadiumNames[gsstadium];
                    gamsett.sprite = stadiumImages[gsstadium - 1];
                }
            }
            else
            {
                // Stadiums are 2 to 5, the last entry of stadiumNames.
                if (gsstadium < stadiumNames.Length - 1)
                {
                    gsstadium++;
                    txt_gameSettings[0].text = stadiumNames[gsstadium];
                    gamsett.sprite = stadiumImages[gsstadium - 1];
                }
            }
        }
        else if (s.Substring(0, 1) == "1")
        {

            if (s.Substring(1, 1) == "0")
            {
                // Never goes below the players already in the room, nor below 2. With 4 players in
                // the room and 6 set, it can only drop to 4.
                if (gsnoofplayers > PhotonNetwork.room.playerCount && gsnoofplayers > 2)
                    gsnoofplayers--;
            }
            else
            {
                if (gsnoofplayers < 6)
                    gsnoofplayers++;
            }
        }
        else
        {
            if (s.Substring(1, 1) == "0")
            {
                // Goes down only while above 3 and up only while below 8.
                if (gsmatchTime > 3)
                    gsmatchTime--;
            }
            else
            {
                if (gsmatchTime < 8)
                    gsmatchTime++;
            }
        }
        RoomSettingUpdate();
    }

    /// <summary>
    /// Master only. It sends the stadium (as a string) only when it differs from the room value,
    /// and sets MaxPlayers only when it differs. Every reader parses the value through
    /// int.Parse(value + ""), so both the string stored here and the int stored by CreateRoom work.
    /// </summary>
    public void RoomSettingUpdate()
    {
        if (PhotonNetwork.isMasterClient)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            if (int.Parse(PhotonNetwork.room.CustomProperties["stadium"] + string.Empty) != gsstadium)
                props.Add("stadium", gsstadium + string.Empty);
            PhotonNetwork.room.SetCustomProperties(props);
            if (gsnoofplayers != PhotonNetwork.room.MaxPlayers)
                PhotonNetwork.room.MaxPlayers = gsnoofplayers;
        }
    }

    /// <summary>
    /// Copies the room's stadium into gsstadium and the settings display. Because it runs every
    /// second, non-host screens follow the host's choice.
    /// </summary>
    public void GameSettingUpdate()
    {
        gsstadium = int.Parse(PhotonNetwork.room.CustomProperties["stadium"] + string.Empty);
        txt_gameSettings[0].text = stadiumNames[gsstadium];
        gamsett.sprite = stadiumImages[gsstadium - 1];
    }

    /// <summary>
    /// Closes the newcomer's connection when the room now holds more players than MaxPlayers, for
    /// example after the host has lowered the size.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (PhotonNetwork.room.MaxPlayers < PhotonNetwork.room.PlayerCount)
        {
            PhotonNetwork.CloseConnection(player);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
    }

    /// <summary>
    /// Two team lists that are saved to and loaded from the room's "SEATS" property as JSON.
    /// </summary>
    [System.Serializable]
    public class RoomSeats
    {
        public List<PhotonPlayer> OrangePlayers = new List<PhotonPlayer>();
        public List<PhotonPlayer> BluePlayers = new List<PhotonPlayer>();

        public int JoinBlue(PhotonPlayer x)
        {
            return 0;
        }
        public int JoinRed(PhotonPlayer x)
        {
            return 0;
        }

        /// <summary>
        /// Iterates over copies so that Remove does not break the enumeration. Every entry with a
        /// matching ID is removed from both lists.
        /// </summary>
        public void RemovePlayer(PhotonPlayer x)
        {
            List<PhotonPlayer> rc = new List<PhotonPlayer>(OrangePlayers);
            foreach (PhotonPlayer pp in rc)
            {
                if (pp.ID == x.ID)
                {
                    OrangePlayers.Remove(pp);
                }
            }
            List<PhotonPlayer> rc1 = new List<PhotonPlayer>(BluePlayers);
            foreach (PhotonPlayer pp in rc1)
            {
                if (pp.ID == x.ID)
                {
                    BluePlayers.Remove(pp);
                }
            }
        }

    }

    public RoomSeats RoomSeatData = new RoomSeats();

    /// <summary>
    /// Called by Photon on joining and by Start when returning to a room. It publishes profile
    /// data, resets ready and balance state, opens the waiting screen, shows or hides the host
    /// controls, and puts a player without a team on the smaller team.
    /// </summary>
    void OnJoinedRoom()
    {
        AdmobManager.Instance.ShowBanner();
        // The profile URL is published only when one is set.
        if (ProfileManager.Instance.Pstats.PlayerProfileURL != string.Empty)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("PPURL", ProfileManager.Instance.Pstats.PlayerProfileURL);
            PhotonNetwork.player.SetCustomProperties(props);
        }
        PhotonNetwork.player.SetCustomProperties(RoomProp.CustomPropSet("PlayerInGame", "main"));
        isReady = false;
        teamBalance = false;
        ReadyUpdate();
        txt_chatHistory.text = string.Empty;
        UI_Manager.Instance.EnterScreen("WaitingLobbyPanel");
        UI_Manager.Instance.ExitScreen("JoinORHostPanel");
        UI_Manager.Instance.ExitScreen("LOI");
        PhotonNetwork.player.SetCustomProperties(RoomProp.CustomPropSet("isReady", false));
        CreatePlayerList();
        if (PhotonNetwork.isMasterClient == true)
        {
            for (int i = 0; i < hostSettingBtns.Length; i++)
            {
                hostSettingBtns[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < hostSettingBtns.Length; i++)
            {
                hostSettingBtns[i].SetActive(false);
            }
        }

        if(PhotonNetwork.player.GetTeam() == PunTeams.Team.none)
        {
            int q1 = 0, q2 = 0;
            foreach(PhotonPlayer pp in PhotonNetwork.playerList)
            {
                if (pp.GetTeam() == PunTeams.Team.red)
                    q1++;
                if (pp.GetTeam() == PunTeams.Team.blue)
                    q2++;
            }
            // Joins blue only when red has more players; ties go to red. Example: 3 red and 2 blue
            // gives blue, and 2 and 2 gives red.
            if (q1 > q2)
                PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
            else
                PhotonNetwork.player.SetTeam(PunTeams.Team.red);
        }
    }

    /// <summary>
    /// Closes the loading overlay so the user can try again after a failed create or join.
    /// </summary>
    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        UI_Manager.Instance.ExitScreen("LOI");
    }
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        UI_Manager.Instance.ExitScreen("LOI");
    }

    /// <summary>
    /// Clears the chat, returns to the first screen and stops any countdown. If a step inside the
    /// try throws, the steps after it are skipped.
    /// </summary>
    void OnLeftRoom()
    {
        txt_chatHistory.text = string.Empty;
        try
        {
            UI_Manager.Instance.DisconnectGame();
            UI_Manager.Instance.EnterScreen(0);
            StopCoroutine(gameStart);
        }
        catch (System.Exception) { }



    }

    /// <summary>
    /// After a host change, shows the setting buttons on the new master and hides them elsewhere.
    /// </summary>
    void OnMasterClientSwitched()
    {
        if (PhotonNetwork.isMasterClient == true)
        {
            for (int i = 0; i < hostSettingBtns.Length; i++)
            {
                hostSettingBtns[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < hostSettingBtns.Length; i++)
            {
                hostSettingBtns[i].SetActive(false);
            }
        }
    }


    /// <summary>
    /// Joins using roomname, which the row's earlier click listener has just set, and shows the
    /// loading overlay until the join succeeds or fails.
    /// </summary>
    void JoinRoom()
    {
        UI_Manager.Instance.EnterScreen("LOI");
        PhotonNetwork.JoinRoom(roomname);
    }

    public void LeftRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

   
    /// <summary>
    /// Wraps within 2 to 5: going left from 2 gives 5, and going right from 5 gives 2.
    /// </summary>
    public void Stadium(bool left)
    {
        if (left)
        {
            if (stadium > 2)
            {
                stadium--;
            }
            else
            {
                stadium = 5;
            }
        }
        else
        {
            if (stadium < 5)
            {
                stadium++;
            }
            else
            {
                stadium = 2;
            }
        }
        StadiumUpdate();
    }

    /// <summary>
    /// Updates both stadium labels and images, copies stadium into gsstadium, and pushes it to the
    /// room when this client is master.
    /// </summary>
    void StadiumUpdate()
    {
        txt_stadium.text = stadiumNames[stadium];
        txt_gameSettings[0].text = stadiumNames[stadium];
        hostsett.sprite = stadiumImages[stadium - 1];
        gamsett.sprite =  stadiumImages[stadium - 1];
        gsstadium = stadium;
        RoomSettingUpdate();
    }
}
