/*
 * Runs the local-network multiplayer lobby: it collects advertised rooms and the players in the
 * joined room, redraws both lists on repeating timers, and starts a countdown into the match scene
 * once the room is ready. Room adverts arrive as '$'-separated strings through OnRoomDataRecived,
 * and player updates arrive through OnPlayerDataRecived. On each player-list tick,
 * UpdatePlayerData sends the local player's state out and ages the remote entries. MyFriends,
 * Myrooms, CurrentRoom and the madReady/madTeam flags are shared by all of these steps.
 * AddLocalPlayer must run before StartPlayerListCreation, which CreateRoom, JoinRoom and
 * RejoinPlayerList all do, and LateUpdate decides each frame whether the countdown runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq; 
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Wlan_management;

#pragma warning disable CS0618 // Type or member is obsolete

/// <summary>
/// Awake stores the live instance in _instance, and other code reaches it through Instance; if more
/// than one exists, the last one to wake replaces the earlier ones.
/// </summary>
public class SystemManager : MonoBehaviour
{
    public static SystemManager _instance;

    [Header("profile")]
    public string playername;
    /// <summary>
    /// False puts the local player on team 0 and true on team 1, as mapped in AddLocalPlayer and
    /// UpdatePlayerData.
    /// </summary>
    public bool madTeam;
    /// <summary>
    /// Copied into the local player entry on every list tick; while it is true, the host's setting
    /// buttons are hidden.
    /// </summary>
    public bool madReady;

    [Header("Uimangement")]  
    public Transform RoomSpanParent;
    public GameObject RoomObject;
    public Transform PlayerSpanParent;
    public GameObject PlayerObject; 
    public Transform NotificationParent;
    public GameObject NotificationObject;
    public ToggleGroup tg;


    public Text madRoom_txt_MasterClient;
    public Text madRoom_txt_MaxPlayers; 
    public Text madRoom_txt_MapTime;
    public Text madRoom_txt_MapName;
    public Image madRoom_img_MapImage;
    public int PlayerTimeOut = 3;

    /// <summary>
    /// Shown only on the host, and only while the host is not ready; always hidden on clients.
    /// </summary>
    public Button[] Host_setting_buttons;
     

     
    public Text madRoom_txtGS_MapName;
    public Image madRoom_imgGS_MapImage; 
    private string madRoom_val_MapName;
    private int madRoom_val_MaxPlayers =  6;
    /// <summary>
    /// The host's chosen map; GameStarter loads scene build index madRoom_val_MapNumber + 1.
    /// </summary>
    [SerializeField] private int madRoom_val_MapNumber =  2;
    private int madRoom_val_MapTime =  5;
    private string madRoom_val_Password;
    /// <summary>
    /// ItemControl indexes these: the time table needs at least 4 entries, the player-cap table 3,
    /// and the name and image tables 5 (map steps use indexes 1 to 4, and InitializeGameSettings
    /// can use 0).
    /// </summary>
    public int[] _MapTimeCollection;
    public int[] _MapMaxPlayerCollection;
    public string[] _MapNameCollection;
    public Sprite[] _MapImageCollection;
    public Text _chathistory; 

    /// <summary>
    /// Ranges kept by ItemControl: [0] cycles 0 to 2, [1] cycles 0 to 3, [2] cycles 1 to 4.
    /// </summary>
    public int[] pointers;      // [0] = players , [1] = time , [2] = map 

    public InputField IF_RoomName;
    /// <summary>
    /// Address of the joined room, set in JoinRoom; list redraws and room adverts use it to refresh
    /// CurrentRoom.
    /// </summary>
    private string MadRoomIP;

    [Header("MISC")]
    public float RoomReCreationTime = 1.5f;
    /// <summary>
    /// Seconds between player-list redraws; also the lifetime of each drawn player row.
    /// </summary>
    public float PlayerReCreationTime = 1.5f; 

    /// <summary>
    /// Rooms are never removed from this list; a room that stops advertising is only skipped once
    /// its RoomTimeOut falls below zero.
    /// </summary>
    public List<madRoom> Myrooms = new List<madRoom>();
    /// <summary>
    /// Includes the local player (islocal); CreatePlayerList re-sorts the list by team on every
    /// tick.
    /// </summary>
    public List<madPlayers> MyFriends = new List<madPlayers>();

    /// <summary>
    /// On clients, its map time and map number come from the advertised room and the host's player
    /// entry; GameStarter reads it when this device is not the server.
    /// </summary>
    public madRoom CurrentRoom;
    public int MadCarId = 1;


    /// <summary>
    /// True for rooms created on this device; copied into the local player's Host flag by
    /// AddLocalPlayer.
    /// </summary>
    public bool MasterClient;
    /// <summary>
    /// True while the GameStarter countdown coroutine is running, so LateUpdate starts it only once
    /// and can stop it.
    /// </summary>
    public bool isstarted;
    /// <summary>
    /// While set, further room adverts return at once without being applied.
    /// </summary>
    private bool ORDR_Running;
    public static SystemManager Instance
    {
        get
        {
                return _instance;
        }
    }


    private void Awake()
    {
        // Keeps the game running when it loses focus and stops the screen from sleeping (-1 is
        // Unity's never-sleep value), so lobby traffic continues.
        _instance = this;
        Application.runInBackground = true;
        Screen.sleepTimeout = -1;
    }
    /// <summary>
    /// Restores the lobby for a client that is still connected when the scene loads, for example
    /// after a match: it reopens the player list, rebinds myClient to the live client, and resumes
    /// broadcasting (server) or listening (client).
    /// </summary>
    private void RejoinPlayerList() {
        UI_Manager.Instance.ExitScreen(0);
        
        UI_Manager.Instance.EnterScreen(4);

        Wlan_management.Instance.myClient = NetworkManager.singleton.client;

        AddLocalPlayer();
        StartPlayerListCreation();

        Wlan_management.Instance.Radio_Broadcaster.Initialize();

        if (Wlan_management.Instance.wlanServer)
        {
            Wlan_management.Instance.StartBroadcastingServerOnly();
        }
        else
        {
            Wlan_management.Instance.StartListning();
        }
    }

    // Use this for initialization
    void Start()
    {
        Wlan_management.Instance.InGame = false;

        // Default player cap; ItemControl changes it through the "mp" setting.
        NetworkManager.singleton.maxConnections = 6;

        MadCarId = ProfileManager.Instance.Pstats.PlayerSelectedCar;
        
        Wlan_management.Instance.PlayerName = ProfileManager.Instance.Pstats.PlayerName;
        IF_RoomName.text = Wlan_management.Instance.PlayerName + "'s Room";
        
        playername = Wlan_management.Instance.PlayerName;

        // Only the third field (0) is applied, so the game-settings map label and image start at
        // map index 0.
        InitializeGameSettings( "0$1$0$");

        // A client that is already connected means the lobby was re-entered during a session, so
        // rejoin instead of starting fresh.
        if (NetworkManager.singleton.client != null && NetworkManager.singleton.client.isConnected)
        {
            RejoinPlayerList();
            AdmobManager.Instance.ShowInterstial();
        }
    }
    
    /// <summary>
    /// "Balanced" means at least one player on each team, not equal counts: teams 0,0,1 pass and
    /// 0,0 fail. A lone player passes, an empty list fails, and the editor always passes.
    /// </summary>
    private void TeambalanceCheck()
    {
        if (Application.isEditor)
        {
            Teambalace = true;
            return;
        }
        int red = 0;
        int white = 0;
        foreach (madPlayers x in MyFriends)
        {
            if (x.PlayerTeam == 0)
            {
                red = 1; 
            }
            else
            {
                white = 1;
            }
        }
        if (white == 1 && red == 1)
        {
            Teambalace = true;  
        }
        else
        {
            Teambalace = false; 
        }


        if (MyFriends.Count == 1 && !Teambalace)
        {
            Teambalace = true;
            return;
        }  
    }

    /// <summary>
    /// Players whose PlayerTimeout is -1 (timed out) are ignored. An empty list counts as all
    /// ready.
    /// </summary>
    private void ReadyCheck()
    {
        int num = 0;
        foreach (madPlayers w in MyFriends)
        {
            if (w.PlayerReady == false && w.PlayerTimeout != -1)
            {
                num++;
            }
        }
        if (num == 0)
        {
            allready = true; 
        }
        else
        {
            allready = false;
        }
    }

    /// <summary>
    /// Evaluated only while a local game's lobby screen (4) is active; everything after the checks
    /// depends on the allready and Teambalace flags they just set.
    /// </summary>
    void LateUpdate()
    {
        if (UI_Manager.Instance._isLocalGame && UI_Manager.Instance.CheckActive(4))
        {
            TeambalanceCheck();
            ReadyCheck();

            
            
            // A. Game Starter 
            if (allready && Teambalace && ((MyFriends.Count > 1) || Application.isEditor))
            {
                // Starts the countdown once; later frames that still meet the conditions leave it
                // running.
                if (!isstarted)
                {
                    Gs_Utility = GameStarter();
                    StartCoroutine(Gs_Utility);
                    isstarted = true;
                }

            }
            else
            {
                // If any condition lapses during the countdown (for example a player un-readies),
                // the coroutine is stopped before it can load the scene.
                if (isstarted)
                {
                    StopCoroutine(Gs_Utility);
                    isstarted = false;
                }
            }


            // B. Error Message 
            if (!allready)
            {
                // Resetting both latches while someone is unready lets each warning be sent again
                // the next time everyone becomes ready.
                temp2 = false;
                temp = false;
            }
            else
            {
                // The two-player warning takes precedence, and neither warning is sent while the
                // countdown runs.
                if ((MyFriends.Count < 2) && !temp2 && !isstarted)
                {
                    Wlan_management.Instance.ServerMsg(RoomProp.RichTextConvert("Minimum 2 Players Required!!!", Color.red), true);
                    temp2 = true;
                }
                else if (!Teambalace && !temp && !isstarted)
                {
                    Wlan_management.Instance.ServerMsg(RoomProp.RichTextConvert("Team Unbalanced!!!", Color.red), true);
                    temp = true;
                }
            }
        }
    }

    //Co routine for Starting Game  ///////      
    bool temp;
    bool temp2;
    public bool Teambalace;
    public bool allready;
    IEnumerator Gs_Utility;
    /// <summary>
    /// Hands the roster, match time, local player entry and car ID to Wlan_management for the match
    /// scene, counts down 4 seconds, stops broadcasting and loads the map's scene. The host uses
    /// its own settings and clients use CurrentRoom; map 2, for example, loads build index 3.
    /// </summary>
    IEnumerator GameStarter()
    {
        Wlan_management.Instance.MadPlayers = MyFriends;
        Wlan_management.Instance.MadGameTime = CurrentRoom.madRoom_val_MapTime;

        if (Wlan_management.Instance.wlanServer) {
            Wlan_management.Instance.MadGameTime = madRoom_val_MapTime;
        }

        for (int i = 0; i < MyFriends.Count; i++)
        {
            if (MyFriends[i].islocal == true)
            {
                Wlan_management.Instance.Mplayer = MyFriends[i];
            }
        } 
        Wlan_management.Instance.madcarid = MadCarId;
        SendServermsg(4);
        yield return new WaitForSeconds(1);
        SendServermsg(3);
        yield return new WaitForSeconds(1);
        SendServermsg(2);
        yield return new WaitForSeconds(1);
        SendServermsg(1);
        yield return new WaitForSeconds(1);

        Wlan_management.Instance.StopBroadcastingSUB();

        if (Wlan_management.Instance.wlanServer)
        {
            SceneManager.LoadScene(madRoom_val_MapNumber+1);
        }
        else
        {
            SceneManager.LoadScene(CurrentRoom.madRoom_val_MapNumber+1);
        }  
           
        yield return null;
    }
    /// <summary>
    /// Only the server sends countdown messages: 4 produces the full sentence, and 3, 2 and 1 send
    /// just the digit.
    /// </summary>
    void SendServermsg(int i)
    {
        if (Wlan_management.Instance.wlanServer == true)
        {
            if (i == 4)
            {
                Wlan_management.Instance.ServerMsg("Game Starts In " + i + " second", true);
            }
            else
            {
                Wlan_management.Instance.ServerMsg("" + i, true);
            }
        }
    }
    /// <summary>
    /// Keys are "mp" (the cap), "mn" (map number), "mt" (map time), "pd" (always empty), "cp"
    /// ("current/max", for example 3 players under cap 6 gives "3/6") and "pg" (average ping). Any
    /// other key returns the room name.
    /// </summary>
    public string ReturnRoomProps(string choose)
    {
        if (choose == "mp")
        {
            return  NetworkManager.singleton.maxConnections + string.Empty;
        }else if (choose == "mn")
        {
            return madRoom_val_MapNumber + string.Empty;
        } else if (choose == "mt")
        {
            return madRoom_val_MapTime + string.Empty;
        }else if (choose == "pd")
        {
            return string.Empty;
        }else if (choose == "cp")
        {
            // Brings the cached cap up to date with NetworkManager before building the
            // "current/max" text.
            if(NetworkManager.singleton!=null)
            madRoom_val_MaxPlayers = NetworkManager.singleton.maxConnections;

            return  MyFriends.Count + "/" + madRoom_val_MaxPlayers;
        } else if (choose == "pg")
        {
            if (NetworkManager.singleton.client != null)
            {
                int num = 0;
                int num2 = 0;
                foreach (madPlayers w in MyFriends)
                {
                    num++; 
                    // An empty ping is written back into the player entry as "0", so it counts
                    // toward the average.
                    if (w.PlayerPing == string.Empty)
                    {
                        w.PlayerPing = "0";
                    }
                    // A ping that is not numeric makes int.Parse throw, and the exception is not
                    // caught here.
                    num2 += int.Parse(w.PlayerPing.ToString());
                }
                if (num == 0)
                {
                    num = 1;
                }
                // Integer average: pings 40 and 61 give 101 / 2 = 50. The guard above prevents
                // division by zero when the list is empty.
                num2 /= num;
                return "" + num2;
            }
            else
            {
                return "0";
            }  
        } 
        return Wlan_management.Instance.RoomName + string.Empty;
    }
    /// <summary>
    /// Data is "n$key" to step forward or "p$key" to step back through a setting. For "mp", a
    /// caller-supplied altctr other than the default 99 sets the player cap directly; either way
    /// the cap is applied to NetworkManager.
    /// </summary>
    public void ItemControl(string data,int altctr=99)
    {
        string[] sData = data.Split('$');

        if (sData[0] == "n")
        {
            if (sData[1] == "mp")
            {
                if (altctr == 99)
                {
                    pointers[0] = pointers[0] + 1;
                    // Steps forward with wrap-around: pointer 2 becomes 3, then 0.
                    pointers[0] = pointers[0] > 2 ? 0 : pointers[0];
                    madRoom_val_MaxPlayers = _MapMaxPlayerCollection[pointers[0]];
                    NetworkManager.singleton.maxConnections = madRoom_val_MaxPlayers;
                }
                else
                {
                    madRoom_val_MaxPlayers = altctr ;
                    NetworkManager.singleton.maxConnections = altctr;
                }
            }else if (sData[1] == "mt")
            {
                pointers[1] = pointers[1] + 1;
                // Map time wraps after index 3 back to 0.
                pointers[1] = pointers[1] > 3 ? 0 : pointers[1];
                madRoom_val_MapTime = _MapTimeCollection[pointers[1]];
            }else if (sData[1] == "mn")
            {
                pointers[2] = pointers[2] + 1;
                // The map pointer wraps from 4 to 1, so stepping never reaches map index 0.
                pointers[2] = pointers[2] >4 ? 1 : pointers[2];
                // The map number is the pointer itself; GameStarter later loads scene map number +
                // 1.
                madRoom_val_MapNumber = pointers[2] ;
                madRoom_val_MapName = _MapNameCollection[pointers[2]];
                madRoom_txt_MapName.text = madRoom_val_MapName;
                madRoom_txtGS_MapName.text = madRoom_val_MapName;
                madRoom_img_MapImage.sprite = _MapImageCollection[madRoom_val_MapNumber];
                madRoom_imgGS_MapImage.sprite = _MapImageCollection[madRoom_val_MapNumber] ;
            }
        }else if (sData[0] == "p")
        {
            if (sData[1] == "mp")
            {
                pointers[0] = pointers[0] - 1;
                // Stepping back from 0 wraps to 2.
                pointers[0] = pointers[0] <0 ? 2 : pointers[0];
                madRoom_val_MaxPlayers = _MapMaxPlayerCollection[pointers[0]];
                NetworkManager.singleton.maxConnections = madRoom_val_MaxPlayers;
            }else if (sData[1] == "mt")
            {
                pointers[1] = pointers[1] - 1;
                // Stepping back from 0 wraps to 3.
                pointers[1] = pointers[1] < 0 ? 3 : pointers[1];
                madRoom_val_MapTime = _MapTimeCollection[pointers[1]];
            }else if (sData[1] == "mn")
            {
                pointers[2] = pointers[2] - 1;
                // Stepping back from 1 wraps to 4, matching the forward range of 1 to 4.
                pointers[2] = pointers[2] <1 ? 4 : pointers[2];
                madRoom_val_MapNumber = pointers[2];
                madRoom_val_MapName = _MapNameCollection[pointers[2]];
                madRoom_txt_MapName.text = madRoom_val_MapName;
                madRoom_txtGS_MapName.text = madRoom_val_MapName;
                madRoom_img_MapImage.sprite = _MapImageCollection[madRoom_val_MapNumber];
                madRoom_imgGS_MapImage.sprite = _MapImageCollection[madRoom_val_MapNumber]; 
            }
        }
    }

    /// <summary>
    /// Expects at least three '$'-separated integers, for example "0$1$0$"; a non-numeric field
    /// makes int.Parse throw. The third value selects the map name and image shown on the
    /// game-settings panel.
    /// </summary>
    public void InitializeGameSettings(string data)
    {
        string[] sData = data.Split('$');
        int[] currentcounter = new int[3];
        currentcounter[0] = int.Parse(sData[0]);
        currentcounter[1] = int.Parse(sData[1]);
        currentcounter[2] = int.Parse(sData[2]);
        madRoom_txtGS_MapName.text = _MapNameCollection[currentcounter[2]];
        madRoom_imgGS_MapImage.sprite = _MapImageCollection[currentcounter[2]];
    }
      
    //Wlan roomData Manager  $$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$  
    public void OnRoomDataRecived(string Data)
    {
        // Advert fields by index: 0 address, 1 name, 2 max players, 3 map number, 4 map time, 5
        // password, 6 "current/max" players, 7 ping. Adverts with fewer than 8 fields, non-numeric
        // numbers or an out-of-range map are dropped.
        if (ORDR_Running)
        {
            return; 
        } 

        if (Data == null)
        {
            return;
        }
        string[] sData = Data.Split('$');
        if (sData.Length < 8)
        {
            return;
        }

        int mapNumber;
        int mapTime;
        int maxPlayers;
        if (!int.TryParse(sData[3], out mapNumber) || !int.TryParse(sData[4], out mapTime) || !int.TryParse(sData[2], out maxPlayers))
        {
            return;
        }
        // This range check lets CreateRoomList index _MapNameCollection with the stored map
        // number.
        if (mapNumber < 0 || mapNumber >= _MapNameCollection.Length)
        {
            return;
        }

        ORDR_Running = true; 
        string RoomIP = sData[0];
        string RoomName = sData[1];
        string MaxPlayers = sData[2];
        string MapNumber = sData[3];
        string timeisAlive = sData[4];
        string Password = sData[5];
        string CurrentPlayers = sData[6];
        string ping = sData[7];

        int _up = 0;

        // A room is matched by address, so repeated adverts update one entry instead of adding
        // duplicates; each update resets its timeout to 6 redraw ticks.
        foreach (madRoom x in Myrooms)
        {
            if (x.RoomIp == RoomIP)
            {
                x.madRoom_val_MapNumber = mapNumber;
                x.madRoom_val_MapTime = mapTime;
                x.madRoom_val_MaxPlayers = maxPlayers;
                x.madRoom_val_Password = Password + string.Empty;
                x.madRoom_val_CurrentPlayers = CurrentPlayers;
                x.madRoom_Ping = ping;
                x.RoomTimeOut = 6;

                _up++;
                // Refreshes CurrentRoom from the joined room's address, not from the room in this
                // advert.
                UpdateCurrentRoom(MadRoomIP);
            }
        }
        // No room matched, so the advert becomes a new entry with the default timeout of 6.
        if (_up == 0)
        {
            madRoom _room = new madRoom();
            _room.RoomName = RoomName;
            _room.RoomIp = RoomIP;
            _room.madRoom_val_MapNumber = mapNumber;
            _room.madRoom_val_MapTime = mapTime;
            _room.madRoom_val_MaxPlayers = maxPlayers;
            _room.madRoom_val_Password = Password + string.Empty;
            _room.madRoom_val_CurrentPlayers = CurrentPlayers;
            _room.madRoom_Ping = ping; 
            Myrooms.Add(_room);
        }
        ORDR_Running = false;
    }
    //Local button$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$ 
    public void ChangeTeam()
    {
        if (madTeam == true)
        {
            madTeam = false; 
        }
        else
        {
            madTeam = true;
        }
    }
    /// <summary>
    /// Only flips the flag; it is picked up on the next player-list tick.
    /// </summary>
    public void ChangeReady()
    {
        if (madReady == true)
        {
            madReady = false; 
        }
        else
        {
            madReady = true;
        }
    }

    //RoomHandling$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$ 

    public void StartRoomCreation()
    {
        // Cancelling first keeps repeated calls from stacking several timers on the same method.
        StopRoomCreation();
        InvokeRepeating("CreateRoomList", 0, RoomReCreationTime);
    }

    public void StopRoomCreation()
    {
        CancelInvoke("CreateRoomList");
    }

    /// <summary>
    /// Rebuilds every room button from Myrooms on each tick, but only while the room browser screen
    /// (3) is active in a local game.
    /// </summary>
    public void CreateRoomList()
    {
        //Create list in race ui//
        if(!UI_Manager.Instance.CheckActive(3)){return;}
        if (!UI_Manager.Instance._isLocalGame) { return; }

          wipedatawipe(RoomSpanParent.transform);

        foreach (madRoom x in Myrooms)
        {
            // Ageing happens here, so a room whose adverts stop is skipped from the 7th redraw on
            // (about 10.5 s at the default 1.5 s); a new advert resets it to 6.
            x.RoomTimeOut--;
            if (x.RoomTimeOut < 0)
            {
                continue;
            }
            GameObject obj = Instantiate(RoomObject, RoomSpanParent.transform.position, Quaternion.identity);
            obj.transform.parent = RoomSpanParent;
            obj.transform.localScale = new Vector3(1, 1, 1);
            roomdata btn = obj.GetComponent<roomdata>();
            btn.RoomName = x.RoomName;
            
            btn.RoomLable.text = x.RoomName;
            btn.RoomIp = x.RoomIp;
            btn.RoomMapNumber = x.madRoom_val_MapNumber+ string.Empty;
            btn.RoomPassword = x.madRoom_val_Password;
            btn.RoomMaxPlayers = x.madRoom_val_MaxPlayers + string.Empty; 
            btn.PingText.text = x.madRoom_Ping;  
            btn.StadiumLabel.text = _MapNameCollection[x.madRoom_val_MapNumber] + string.Empty;
            
            // The team size follows the room's cap, the part after the slash of "current/max" (so
            // "2/6" is "3v3"); any other cap leaves the label unchanged.
            if (x.madRoom_val_CurrentPlayers.EndsWith("/2"))
            {
                btn.PlayersText.text = "1v1";
            }else if (x.madRoom_val_CurrentPlayers.EndsWith("/4"))
            {
                btn.PlayersText.text = "2v2";
            }
            else if (x.madRoom_val_CurrentPlayers.EndsWith("/6"))
            {
                btn.PlayersText.text = "3v3";
            }
            // The lock icon is hidden only when the password is exactly empty.
            if(x.madRoom_val_Password == string.Empty)
            {
                btn.Locked.transform.gameObject.SetActive(false);
            }
        }
    }

    

    /// <summary>
    /// Host path: switches to the lobby, marks this device as host before creating the local entry,
    /// and starts the player-list redraws.
    /// </summary>
    public void CreateRoom()
    {
        UI_Manager.Instance.ExitScreen("LOI");
        UI_Manager.Instance.EnterScreen(4);
        MasterClient = true;
        AddLocalPlayer();
        StartPlayerListCreation();

        AdmobManager.Instance.ShowBanner();
    }
    /// <summary>
    /// Same host setup as CreateRoom, but without screen changes or the banner.
    /// </summary>
    public void CreateRoomTrainning()
    {
        MasterClient = true;
        AddLocalPlayer();
        StartPlayerListCreation();

    }
    private void UpdateCurrentRoom(string roomip)
    {
        // The match time comes from the room advertised at that address.
        foreach (madRoom r in Myrooms)
            if (r.RoomIp == roomip) CurrentRoom.madRoom_val_MapTime = r.madRoom_val_MapTime;
        // The map number and game-settings display follow the host's player entry, and only when
        // its _HS_STADIUM indexes both the name and image tables; otherwise they stay unchanged.
        foreach (madPlayers w in MyFriends)
        {
            if(w.Host == true && w._HS_STADIUM >= 0 && w._HS_STADIUM < _MapNameCollection.Length && w._HS_STADIUM < _MapImageCollection.Length)
            {
                CurrentRoom.madRoom_val_MapNumber = w._HS_STADIUM;
                madRoom_txtGS_MapName.text = _MapNameCollection[w._HS_STADIUM];
                madRoom_imgGS_MapImage.sprite = _MapImageCollection[w._HS_STADIUM]; 
            }
        }
    }

    /// <summary>
    /// Client path: records the room address, stops room browsing and broadcasting, connects a
    /// client to that address, clears the chat, and then opens the lobby with a fresh local entry.
    /// </summary>
    public void JoinRoom(string roomip)
    {
         
        MadRoomIP = roomip;


        UpdateCurrentRoom(roomip);
        MasterClient = false;
        StopRoomCreation();
        _chathistory.text = string.Empty; 
        Wlan_management.Instance.StopBroadcasting(); 
        Wlan_management.Instance.wlanServerPort = roomip;   
        Wlan_management.Instance.SetupClient();     
        UI_Manager.Instance.EnterScreen(4);
        UI_Manager.Instance.ExitScreen(3); 
        AddLocalPlayer();
        StartPlayerListCreation();

        AdmobManager.Instance.ShowBanner();
        UI_Manager.Instance.ExitScreen("LOI"); 

    }


    /// <summary>
    /// Adds a new local entry on every call, with no duplicate check. PlayerIp stays "local" until
    /// UpdatePlayerData replaces it with the device's address.
    /// </summary>
    public void AddLocalPlayer()
    {
        madPlayers pl = new madPlayers();
        pl.islocal = true;
        pl.PlayerIp = "local";
        pl.PlayerName = Wlan_management.Instance.PlayerName;
        pl.PlayerReady = madReady;
        pl.PlayerTeam = madTeam ? 1 : 0;
        pl.Host = MasterClient;
        pl.PlayerCarId = MadCarId;
        pl.PlayerId = 0;

        MyFriends.Add(pl);
    }


    public void StartPlayerListCreation()
    {
        // Cancelling first keeps repeated calls from stacking timers.
        StopPlayerListCreation();
        InvokeRepeating("CreatePlayerList", 0f, PlayerReCreationTime);
    }

    public void StopPlayerListCreation()
    {
        CancelInvoke("CreatePlayerList");
    }
    /// <summary>
    /// Matches a received player to an entry by address. A match refreshes the entry (not its name)
    /// and resets PlayerTimeout to 3; an unknown address adds an entry that keeps the default
    /// timeout of 8. Exceptions are logged and swallowed.
    /// </summary>
    public void OnPlayerDataRecived(NetMadPlayer xPlayer)
    {
        bool _up = false;
        try
        { 
            foreach (madPlayers x in MyFriends)
            {
                if (xPlayer.PlayerIP == x.PlayerIp)
                {
                    x.PlayerTeam = xPlayer.MadTeam;                    
                    x.Host = xPlayer.Ishost;                    
                    x.PlayerReady = xPlayer.Isready;
                    x.PlayerIp = xPlayer.PlayerIP;
                    x.PlayerPlatform = xPlayer.PlayerPlatform;
                    x.PlayerTimeout = 3;
                    x.PlayerPing = xPlayer.Ping;
                    x.PlayerId = xPlayer.PlayerId;
                    x.PlayerCarId = xPlayer.PlayerCarId;
                    x._HS_STADIUM = xPlayer._HS_STADIUM;

                    #pragma warning disable CS0618 // Type or member is obsolete
                    if (Wlan_management.Instance.wlanServer)
                    {
                        // find out correct player index 
                        var counter2 = 0; 
                        // Example: if the connection list is [host, null, client], the client gets
                        // PlayerId 2, because the counter still advances past the empty slot.
                        foreach (var client  in NetworkServer.connections)
                        {
                            // On the host the ID is replaced by the player's position in the
                            // server connection list, matched by the address (which the server may
                            // give in its IPv6-mapped form); a disconnected client leaves an empty slot.
                            if (client != null && (client.address == x.PlayerIp || client.address == "::ffff:" + x.PlayerIp))
                            { 
                                x.PlayerId = counter2;
                            }
                            counter2++;
                        }
                    }
                    _up = true;
                }
            }

            if (!_up)
            {
                madPlayers temp = new madPlayers();
                temp.PlayerName = xPlayer.PlayerName;
                temp.PlayerTeam = xPlayer.MadTeam;
                temp.PlayerCarId = xPlayer.PlayerCarId;
                temp.Host = xPlayer.Ishost;
                temp.PlayerReady = xPlayer.Isready;
                temp.PlayerIp = xPlayer.PlayerIP;
                temp.PlayerPlatform = xPlayer.PlayerPlatform;
                temp.islocal = false;
                temp.PlayerPing = xPlayer.Ping;
                temp.PlayerId = xPlayer.PlayerId;
                temp._HS_STADIUM = xPlayer._HS_STADIUM;
                MyFriends.Add(temp);
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }
    /// <summary>
    /// Refreshes the local entry from the lobby fields and sends it to all peers. The host also
    /// writes its map number into _HS_STADIUM, which clients read in UpdateCurrentRoom.
    /// </summary>
    public void UpdatePlayerData() 
    {
        foreach (var x in MyFriends)
        {
            if (x.islocal == true)
            {
                if (Wlan_management.Instance.wlanServer)
                {
                    x._HS_STADIUM = madRoom_val_MapNumber;
                }
                
                x.PlayerName = Wlan_management.Instance.PlayerName;
                x.PlayerIp = Network.player.ipAddress;
                x.PlayerReady = madReady;                     
                x.PlayerCarId = MadCarId;
                x.PlayerTeam = madTeam ? 1 : 0; 
                // If myClient or its connection is missing, the exception is ignored and the
                // previous ping and ID are kept.
                try
                {
                    x.PlayerPing = Wlan_management.Instance.myClient.GetRTT() + string.Empty;
                    x.PlayerId = Wlan_management.Instance.myClient.connection.connectionId;
                }
                catch (System.Exception)
                {
                   
                } 
                Wlan_management.Instance.SendPlayerDataToAll(x);
            }
            else
            {
                // Remote entries lose one tick of life per redraw. At 0 they are marked -1, which
                // ReadyCheck ignores and CreatePlayerList hides, but they stay in the list until
                // the same address sends an update.
                x.PlayerTimeout--;
                if (x.PlayerTimeout <= 0)
                {
                    x.PlayerTimeout = -1;
                }
            }
        }
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay valid for
    /// the whole loop.
    /// </summary>
    void wipedatawipe(Transform _targettransform)
    {
        int _temp = _targettransform.childCount;
        for (int i = 0; i < _temp; i++)
        {
            Destroy(_targettransform.GetChild(i).transform.gameObject);
        }
    }
    /// <summary>
    /// Counts redraw ticks without a network client on a non-host device; it resets to 0 when a
    /// client exists.
    /// </summary>
    float timeout;
    /// <summary>
    /// Runs only on a local game's lobby screen. It sets the host buttons, refreshes and ages the
    /// player data, sorts by team, and draws one row per live player with ready state, team, ping
    /// and a team divider.
    /// </summary>
    public void CreatePlayerList()
    {
        if (UI_Manager.Instance._isLocalGame != true || !UI_Manager.Instance.CheckActive(4)){return;}

        wipedatawipe(PlayerSpanParent.transform);

        if (Wlan_management.Instance.wlanServer)
        {
            if (madReady)
            {
                foreach (var xx in Host_setting_buttons)
                {
                    xx.gameObject.SetActive(false);
                }
            }
            else
            {
                foreach (var xx in Host_setting_buttons)
                {
                    xx.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (NetworkManager.singleton.client == null)
            {
                timeout++;
                // After more than 6 ticks without a client (about 10.5 s at the default interval),
                // the lobby leaves to the disconnect screens on each further tick.
                if (timeout > 6)
                {
                    UI_Manager.Instance.EnterScreen(0);
                    UI_Manager.Instance.EnterScreen(26);
                    UI_Manager.Instance.DisconnectGame();
                }
            }
            else
            {
                timeout = 0;
            }
                
            foreach (var xx in Host_setting_buttons)
            {
                xx.gameObject.SetActive(false);
            }
        }

        UpdatePlayerData();

        // Team 0 players come first; the divider logic below depends on this order. OrderBy keeps
        // the existing order within a team.
        MyFriends = MyFriends.OrderBy(w => w.PlayerTeam).ToList();
        UpdateCurrentRoom(MadRoomIP);
        foreach (var x in MyFriends)
        { 
            // Hides timed-out entries (-1). The local entry keeps its default timeout of 8, so it
            // is always drawn.
            if (x.PlayerTimeout < 1)
            {
                continue;
            }
            GameObject obj = Instantiate(PlayerObject, PlayerSpanParent.transform.position, Quaternion.identity);
            obj.transform.parent = PlayerSpanParent;
            // Each row also destroys itself after one interval, in addition to being wiped on the
            // next tick.
            Destroy(obj, PlayerReCreationTime);
            obj.transform.localScale = new Vector3(1, 1, 1);
            playerdata p = obj.GetComponent<playerdata>();
            p.PlayerName.text = x.PlayerName;

            if (x.Host)
            {
                // The room title is taken from whichever entry is marked as host.
                madRoom_txt_MasterClient.text = x.PlayerName + " 's Room";
            }
            p.ChangeStatus(x.PlayerReady);
            if(x.PlayerTeam == 0)
            {
                p.ChangeTeam(false);
            }
            else
            {
                p.ChangeTeam(true);
            }
            p.ping.text = x.PlayerPing + string.Empty;
            // An empty ping (no round-trip time yet) reads as 0.
            int _tempPlayerPing = int.Parse("0" + x.PlayerPing);

            // Ping bands: 100 or less is green and full, up to 140 is yellow at 0.771, up to 160
            // is yellow at 0.498, and higher is red at 0.237. A ping of 120, for example, shows
            // yellow.
            if (_tempPlayerPing<=100)
            {
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 1;
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.green;
                p.ping.gameObject.GetComponent<Text>().color = Color.green;
            }
            else if (_tempPlayerPing <= 140)
            {
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.771f;
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                p.ping.gameObject.GetComponent<Text>().color= Color.yellow;
            }
            else if (_tempPlayerPing <= 160)
            {
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.498f;
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                p.ping.gameObject.GetComponent<Text>().color = Color.yellow;
            }
            else
            {
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().fillAmount = 0.237f;
                p.ping.gameObject.transform.GetChild(1).GetComponent<Image>().color = Color.red;
                p.ping.gameObject.GetComponent<Text>().color = Color.red;
            }

            // Because the list is sorted, the last team-0 player is at index count - 1. With teams
            // 0,0,1, count is 2 and the divider goes under index 1; if nobody is on team 0, no
            // divider is shown.
            int count = 0;
            foreach (var x1 in MyFriends)
            {
                if (x1.PlayerTeam == 0)
                {
                    count++;
                }
            }
            if (count != 0)
            {
                if (MyFriends[count - 1] == x)
                {
                    p.Divider.gameObject.SetActive(true);
                }
            }
        }
    }


    public void StartAsHost()
    {
        Wlan_management.Instance.StartBroadcasting();
    }

    public void StartAsClient()
    {
        Wlan_management.Instance.StartListning();
    }

    public void StopLocalNetwork()
    {
        Wlan_management.Instance.StopBroadcasting();
    }

    /// <summary>
    /// One advertised room; RoomTimeOut is counted in room-list redraw ticks, and the room is
    /// hidden once it drops below zero.
    /// </summary>
    [System.Serializable]
    public class madRoom
    { 
        public string RoomName;
        public string RoomIp;  
        public int RoomId ;   
        public int madRoom_val_MaxPlayers;
        public int madRoom_val_MapNumber;
        public int madRoom_val_MapTime;  
        public string madRoom_val_MapName;
        public string madRoom_val_Password; 
        public string madRoom_val_CurrentPlayers;
        public string madRoom_Ping;
        public float RoomTimeOut = 6;
    }

    /// <summary>
    /// One lobby player. PlayerTeam is 0 or 1, PlayerTimeout counts player-list ticks (-1 means
    /// timed out), an empty PlayerPing means no ping yet, and _HS_STADIUM carries the host's map
    /// number.
    /// </summary>
    [System.Serializable]
    public class madPlayers
    { 
        public string PlayerName;
        public int PlayerScore;
        public string PlayerIp;
        public string PlayerPlatform;
        public int PlayerId;
        public int PlayerNetId;
        public bool PlayerReady;
        public int PlayerTeam;
        public int PlayerCarId;
        public int PlayerTimeout=8;
        public string PlayerPing = string.Empty;
        public bool Host;
        public bool islocal; 
        public bool isMVP;
        public int _HS_STADIUM;
    }

}
