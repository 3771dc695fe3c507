/*
 * Runs LAN multiplayer over Unity's UNet as one persistent singleton: it advertises a room with
 * NetworkDiscovery, starts a host or client through NetworkManager, and relays chat, player, goal,
 * timer, power-up and room messages. A host calls StartBroadcasting or StartTraining, which build
 * a '$'-separated room string, start discovery, start the host with SetupServer and then hook the
 * host's own client with SetupLocalClient. A joining player calls StartListning; received
 * broadcasts reach OnBroadcastrecived and go to SystemManager, and SetupClient connects to the
 * chosen address. Most server handlers simply rebroadcast to every client with SendToAll, and
 * client handlers pass results to SystemManager, GameManager, NetworkTimer or ServerHandle
 * depending on the active scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Wlan_management : MonoBehaviour
{

    [Header("Profile")]
    public string PlayerName = " ";
    public InputField IF_RoomName;

    public string RoomName = string.Empty;
    public string MyIp = string.Empty;
    /// <summary>
    /// Holds an address, not a port: SetupServer fills it with the local IP and SetupClient uses it
    /// as NetworkManager.networkAddress, so it must hold the host's address before SetupClient
    /// runs.
    /// </summary>
    public string wlanServerPort = string.Empty;

    [Header("Wifi")]
    public NetworkDiscovery Radio_Broadcaster;
    public bool Broadcast_running = false;
    public NetworkClient myClient;
    /// <summary>
    /// Set true by SetupServer; the send methods check it to choose between NetworkServer.SendToAll
    /// (host) and myClient.Send (client).
    /// </summary>
    public bool wlanServer;
    /// <summary>
    /// Static, so host and client use the same listening port without it being copied between
    /// instances.
    /// </summary>
    public static int wlanListningPort = 25004;
    public Text _wlanServerName;
    /// <summary>
    /// Random eight-digit id from Start, stamped on chat and goal messages so OnGoalReciveClient
    /// can ignore goals this peer sent.
    /// </summary>
    int UniqueID;

    [Header("ForServer")]
    public List<SystemManager.madPlayers> MadPlayers = new List<SystemManager.madPlayers>();

    [Header("Notificattion")]
    public GameObject Notification_parent;
    public GameObject Notification_object;
    int calltime;
    float bcast;

    //---Match
    public bool InGame = false;
    public int MadGameTime;
    /// <summary>
    /// The local player's entry; Start reads its team, and RegisterGoalByName compares its IP to
    /// tell the local scorer from others.
    /// </summary>
    public SystemManager.madPlayers Mplayer;
    public int madcarid;

    public static Wlan_management _instance;

    public static Wlan_management Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// A newer copy replaces the older one: it takes over the server flag, car id and local player,
    /// then destroys the old object, so state survives scene loads that bring a fresh copy.
    /// </summary>
    void Awake()
    {


        if (_instance != null)
        {
            // Only promotes the flag; a new copy already marked as server keeps true even if the
            // old one was not.
            if (Instance.wlanServer)
            {
                wlanServer = true;
            }

            madcarid = Instance.madcarid;
            Mplayer = Instance.Mplayer;
            Destroy(_instance.gameObject);
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

    }

    void Start()
    {
        if (wlanServer)
            SystemManager.Instance.MasterClient = true;

        // madTeam is true only when PlayerTeam is 1; any other team value gives false.
        SystemManager.Instance.madTeam = Mplayer.PlayerTeam == 1 ? true : false;

        // The int overload of Random.Range excludes its upper bound, so the id falls between
        // 10000000 and 99999998.
        UniqueID = UnityEngine.Random.Range(10000000, 99999999);
    }

    //--



    public void ChangeGameName()
    {
        PlayerName = SystemManager.Instance.IF_RoomName.text;
        // Replaces broadcastData with just the IP and the name; UpdateBroadcastData never writes
        // broadcastData, so this short form stays until a Start method sets it again.
        Radio_Broadcaster.broadcastData = MyIp + "$" + PlayerName + "$";
    }



    /// <summary>
    /// Called from wwiii_wifi_client.OnReceivedBroadcast; the sender address is ignored because the
    /// room string already begins with the host IP.
    /// </summary>
    public void OnBroadcastrecived(string Pip, string Data)
    {
        SystemManager.Instance.OnRoomDataRecived(Data);
    }




    /// <summary>
    /// Advertises the room without starting a host. It does not call Initialize itself, so
    /// Radio_Broadcaster must already be initialized. The string has eight '$'-terminated fields:
    /// IP, room name, then six room properties read from SystemManager in a fixed order.
    /// </summary>
    public void StartBroadcastingServerOnly()
    {
        MyIp = Network.player.ipAddress;
        string data = MyIp + "$" + SystemManager.Instance.IF_RoomName.text + "$";
        data += SystemManager.Instance.ReturnRoomProps("mp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mn") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mt") + "$";

        data += SystemManager.Instance.ReturnRoomProps("pd") + "$";
        data += SystemManager.Instance.ReturnRoomProps("cp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("pg") + "$";

        // Repeats every second after a one-second delay until StopBroadcasting or
        // StopBroadcastingSUB cancel it; it only sends anything once wlanServer is true.
        InvokeRepeating("UpdateBroadcastData", 1f, 1f);
        Radio_Broadcaster.broadcastData = data;

        try
        {
            Radio_Broadcaster.StartAsServer();
            Broadcast_running = true;
        }
        catch (Exception)
        {
            Broadcast_running = false;
        }
    }


    public void StartBroadcasting()
    {

        Radio_Broadcaster.Initialize();
        MyIp = Network.player.ipAddress;
        string data = MyIp + "$" + SystemManager.Instance.IF_RoomName.text + "$";
        data += SystemManager.Instance.ReturnRoomProps("mp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mn") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mt") + "$";

        data += SystemManager.Instance.ReturnRoomProps("pd") + "$";
        data += SystemManager.Instance.ReturnRoomProps("cp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("pg") + "$";

        InvokeRepeating("UpdateBroadcastData", 1f, 1f);
        Radio_Broadcaster.broadcastData = data;

        try
        {
            Radio_Broadcaster.StartAsServer();
            Broadcast_running = true;

            // SetupServer calls StartHost, which creates NetworkManager.singleton.client, so
            // SetupLocalClient must run after it or myClient would be taken before the host client
            // exists.
            SetupServer();
            SetupLocalClient();
            SystemManager.Instance.MasterClient = true;
            SystemManager.Instance.CreateRoom();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            Broadcast_running = false;
        }
    }

    /// <summary>
    /// Same sequence as StartBroadcasting; the only difference is the final
    /// SystemManager.CreateRoomTrainning call.
    /// </summary>
    public void StartTraining()
    {

        Radio_Broadcaster.Initialize();
        MyIp = Network.player.ipAddress;
        string data = MyIp + "$" + SystemManager.Instance.IF_RoomName.text + "$";
        data += SystemManager.Instance.ReturnRoomProps("mp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mn") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mt") + "$";

        data += SystemManager.Instance.ReturnRoomProps("pd") + "$";
        data += SystemManager.Instance.ReturnRoomProps("cp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("pg") + "$";

        InvokeRepeating("UpdateBroadcastData", 1f, 1f);
        Radio_Broadcaster.broadcastData = data;

        try
        {
            Radio_Broadcaster.StartAsServer();
            Broadcast_running = true;

            SetupServer();
            SetupLocalClient();
            SystemManager.Instance.MasterClient = true;
            SystemManager.Instance.CreateRoomTrainning();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            Broadcast_running = false;
        }
    }


    /// <summary>
    /// Rebuilds the same room string as the start methods every second so changed room properties
    /// reach clients; it is sent as a MadRoom message over the live connection and handled by
    /// OnRoomData.
    /// </summary>
    public void UpdateBroadcastData()
    {
        string data = MyIp + "$" + SystemManager.Instance.IF_RoomName.text + "$";
        data += SystemManager.Instance.ReturnRoomProps("mp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mn") + "$";
        data += SystemManager.Instance.ReturnRoomProps("mt") + "$";

        data += SystemManager.Instance.ReturnRoomProps("pd") + "$";
        data += SystemManager.Instance.ReturnRoomProps("cp") + "$";
        data += SystemManager.Instance.ReturnRoomProps("pg") + "$";

        MadRoom msg = new MadRoom();
        msg.Data = data;
        if (wlanServer)
            NetworkServer.SendToAll(MyMsgType._MadRoom, msg);
    }


    /// <summary>
    /// Listening side of discovery: after StartAsClient, broadcasts arrive through
    /// wwiii_wifi_client. The flag is set first, so an exception leaves it false.
    /// </summary>
    public void StartListning()
    {
        Radio_Broadcaster.Initialize();
        SystemManager.Instance.StartRoomCreation();

        try
        {
            Broadcast_running = true;
            Radio_Broadcaster.StartAsClient();
        }
        catch (Exception)
        {
            Broadcast_running = false;
        }

    }



    /// <summary>
    /// Full teardown: clears room and friend lists, stops the repeating update and discovery, then
    /// drops the connection and, on the host, stops the host.
    /// </summary>
    public void StopBroadcasting()
    {
        SystemManager.Instance.StopRoomCreation();
        SystemManager.Instance.StopPlayerListCreation();
        SystemManager.Instance.Myrooms.Clear();
        SystemManager.Instance.MyFriends.Clear();
        CancelInvoke("UpdateBroadcastData");
        Radio_Broadcaster.StopBroadcast();

        // With no client ever set up, the network connection and host are left alone.
        if (myClient == null) return;
        if (myClient.isConnected)
        {
            myClient.Disconnect();
        }

        if (wlanServer) NetworkManager.singleton.StopHost();
    }

    /// <summary>
    /// Discovery-only teardown: unlike StopBroadcasting it keeps MyFriends and leaves any
    /// connection or host running.
    /// </summary>
    public void StopBroadcastingSUB()
    {
        SystemManager.Instance.StopRoomCreation();
        SystemManager.Instance.StopPlayerListCreation();
        SystemManager.Instance.Myrooms.Clear();
        CancelInvoke("UpdateBroadcastData");
        Radio_Broadcaster.StopBroadcast();
    }

    public void GenerateNotification(string Message, string mtype = "E")
    {


    }


    // Create a server and listen on a port
    public void SetupServer()
    {

        // Handlers are registered before StartHost so the host's NetworkServer routes chat,
        // player, goal and timer messages to this object from the start.
        wlanServerPort = Network.player.ipAddress;
        NetworkServer.RegisterHandler(MyMsgType._ChatMsgId, OnNetworkChatRecivedServer);
        NetworkServer.RegisterHandler(MyMsgType._MadPlayer, OnMadPlayerRecivedOnServer);
        NetworkServer.RegisterHandler(MyMsgType._MadGoal, OnGoalReciveServer);
        NetworkServer.RegisterHandler(MyMsgType._MadTimer, OnTimeReciveServer);

        NetworkServer.RegisterHandler(MsgType.Error, OnError);

        NetworkManager.singleton.networkPort = wlanListningPort;
        NetworkManager.singleton.networkAddress = wlanServerPort;
        NetworkManager.singleton.StartHost();

        // Set only after StartHost returns; if it throws, the flag keeps its previous value.
        wlanServer = true;
    }

    // Create a client and connect to the server port
    public void SetupClient()
    {
        // StartClient creates NetworkManager.singleton.client, and handlers are added only
        // afterwards. This client also handles goal, power-up and room messages, which
        // SetupLocalClient does not register.
        wlanServer = false;
        NetworkManager.singleton.networkAddress = wlanServerPort;
        NetworkManager.singleton.networkPort = wlanListningPort;
        NetworkManager.singleton.StartClient();
        myClient = NetworkManager.singleton.client;

        myClient.RegisterHandler(MsgType.Error, OnError);
        myClient.RegisterHandler(Wlan_management.MyMsgType._ChatMsgId, OnNetworkChatRecived);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadPlayer, OnMadPlayerRecivedOnClient);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadGoal, OnGoalReciveClient);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadTimer, OnTimeReciveClient);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadPower, OnClientPowerUp);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadRoom, OnRoomData);

    }

    /// <summary>
    /// Uses the client created by StartHost and registers only player, chat, timer and error
    /// handlers, so the host's own client has no handler for goal, power-up or room messages.
    /// </summary>
    public void SetupLocalClient()
    {
        myClient = NetworkManager.singleton.client;
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadPlayer, OnMadPlayerRecivedOnClient);
        myClient.RegisterHandler(Wlan_management.MyMsgType._ChatMsgId, OnNetworkChatRecived);
        myClient.RegisterHandler(Wlan_management.MyMsgType._MadTimer, OnTimeReciveClient);
        myClient.RegisterHandler(MsgType.Error, OnError);
    }

    /// <summary>
    /// Message ids shared by every RegisterHandler, Send and SendToAll call; sender and receiver
    /// match only through these constants.
    /// </summary>
    public class MyMsgType
    {
        public const short _ChatMsgId = 48;
        public const short _MadPlayer = 49;
        public const short _MadGoal = 50;
        public const short _MadTimer = 51;
        public const short _MadRoom = 52;
        public const short _MadPower = 53;
    };



    /// <summary>
    /// Serialize and Deserialize must write and read fields in the same order; PlayerID travels as
    /// a packed unsigned int and is cast back to int.
    /// </summary>
    public class NetChat : MessageBase
    {
        public int PlayerID;
        public string Data;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((UInt32)PlayerID);
            writer.Write(Data);
        }

        public override void Deserialize(NetworkReader reader)
        {
            PlayerID = (int)reader.ReadPackedUInt32();
            Data = reader.ReadString();
        }
    }

    public class MadTime : MessageBase
    {
        public int MSecond;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((UInt32)MSecond);
        }

        public override void Deserialize(NetworkReader reader)
        {
            MSecond = (int)reader.ReadPackedUInt32();
           
        }
    }

    /// <summary>
    /// OnClientPowerUp reads only powerID; TurnON is sent but not used by the shown handlers.
    /// </summary>
    public class MadPower : MessageBase
    {
        public int powerID;
        public int TurnON;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((UInt32)powerID);
            writer.WritePackedUInt32((UInt32)TurnON);
        }

        public override void Deserialize(NetworkReader reader)
        {
            powerID = (int)reader.ReadPackedUInt32();
            TurnON = (int)reader.ReadPackedUInt32();
        }
    }

    public class MadRoom : MessageBase
    {
        public string Data;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Data);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Data = reader.ReadString();
        }
    }

    public class NetGoal : MessageBase
    {
        public int SenderId;
        public int PlayerTeam;
        public int TeamId;
        public string PlayerName;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((UInt32)SenderId);
            writer.WritePackedUInt32((UInt32)PlayerTeam);
            writer.WritePackedUInt32((UInt32)TeamId);
            writer.Write(PlayerName);
            
        }

        public override void Deserialize(NetworkReader reader)
        {
            SenderId = (int)reader.ReadPackedUInt32();
            PlayerTeam = (int)reader.ReadPackedUInt32();
            TeamId = (int)reader.ReadPackedUInt32();
            PlayerName = reader.ReadString();
        }
    }

    /// <summary>
    /// Ten fields in a fixed order; adding or reordering a field must change both methods
    /// identically or every later field is misread.
    /// </summary>
    public class NetMadPlayer : MessageBase
    {
        public int PlayerId;
        public string PlayerIP;
        public string PlayerName;
        public string PlayerPlatform;
        public bool Isready;
        public int MadTeam;
        public bool Ishost;
        public string Ping;
        public int PlayerCarId;
        public int _HS_STADIUM;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((UInt32)PlayerId);
            writer.Write(PlayerIP);
            writer.Write(PlayerName);
            writer.Write(PlayerPlatform);
            writer.Write(Isready);
            writer.WritePackedUInt32((UInt32)MadTeam);
            writer.Write(Ishost);
            writer.Write(Ping);
            writer.WritePackedUInt32((UInt32)PlayerCarId);
            writer.WritePackedUInt32((UInt32)_HS_STADIUM);
            
        }

        public override void Deserialize(NetworkReader reader)
        {
            PlayerId = (int)reader.ReadPackedUInt32();
            PlayerIP = reader.ReadString();
            PlayerName = reader.ReadString();
            PlayerPlatform = reader.ReadString();
            Isready = reader.ReadBoolean();
            MadTeam = (int)reader.ReadPackedUInt32();
            Ishost = reader.ReadBoolean();
            Ping = reader.ReadString();
            PlayerCarId = (int)reader.ReadPackedUInt32();
            _HS_STADIUM = (int)reader.ReadPackedUInt32();
        }
    }

    /// <summary>
    /// Connected clients receive room updates here, and they go to the same SystemManager entry
    /// point that discovery broadcasts use.
    /// </summary>
    public void OnRoomData(NetworkMessage netMsg)
    {
        MadRoom msg = netMsg.ReadMessage<MadRoom>();
        SystemManager.Instance.OnRoomDataRecived(msg.Data);
    }

    public void ServerMsg(string data, bool isserver)
    {
        // A null string passes this check; only an exact empty string is dropped.
        if (data == string.Empty) return;
        NetChat msg = new NetChat();
        msg.PlayerID = UniqueID;
        // A non-host message gets the "name : " prefix. A host message is sent as-is, and if
        // isserver is true but this peer is not the server, nothing is sent.
        if (!isserver)
        {
            msg.Data = PlayerName + " : " + data;
            myClient.Send(MyMsgType._ChatMsgId, msg);
        }
        else if (wlanServer)
        {
            msg.Data = data;
            myClient.Send(MyMsgType._ChatMsgId, msg);
        }
    }

    //-
    public void ServerMsg(string data)
    {
        if (data == string.Empty) return;
        NetChat msg = new NetChat();
        msg.PlayerID = UniqueID;
        // RichTextConvert gets 1 for the madTeam side and 0 otherwise; madTeam was set in Start
        // from Mplayer.PlayerTeam.
        if (SystemManager.Instance.madTeam)
            msg.Data = RoomProp.RichTextConvert(PlayerName,1) + " : " + data;
        else
            msg.Data = RoomProp.RichTextConvert(PlayerName, 0) + " : " + data;
        myClient.Send(MyMsgType._ChatMsgId, msg);
    }



    public void OnNetworkChatRecivedServer(NetworkMessage netMsg)
    {
        NetChat msg = netMsg.ReadMessage<NetChat>();
        NetChat newmsg = new NetChat();
        newmsg.PlayerID = msg.PlayerID;
        string NewData = msg.Data;
        // Chat text containing "$end" or "$add" is treated as a timer command and blanked, yet an
        // empty message is still rebroadcast to everyone.
        if (NewData.Contains("$end"))
        {
            NetworkTimer.INS.ReduceTime(5);
            NewData = string.Empty;
        }
        // Checked on the possibly blanked text, so a message containing both markers only triggers
        // ReduceTime(5).
        if (NewData.Contains("$add"))
        {
            NewData = string.Empty;
            NetworkTimer.INS.ReduceTime(360);
        }
        newmsg.Data = NewData;

        NetworkServer.SendToAll(Wlan_management.MyMsgType._ChatMsgId, newmsg);
    }
    public void OnNetworkChatRecived(NetworkMessage netMsg)
    {
        NetChat msg = netMsg.ReadMessage<NetChat>();
        // Build index 1 appends to the SystemManager chat history; every other scene routes the
        // text to GameManager.
        if (SceneManager.GetActiveScene().buildIndex==1)
            SystemManager.Instance._chathistory.text += '\n' + msg.Data;
        if (SceneManager.GetActiveScene().buildIndex != 1)
        {
            GameManager.Instance.ChatRecieve(msg.Data);
        }
    }

    public void SendPlayerDataToAll(SystemManager.madPlayers xPlayer)
    {
        NetMadPlayer msg = new NetMadPlayer();
        msg.PlayerName = xPlayer.PlayerName;
        msg.MadTeam = xPlayer.PlayerTeam;
        msg.Ishost = xPlayer.Host;
        msg.Isready = xPlayer.PlayerReady;
        msg.PlayerIP = xPlayer.PlayerIp;
        msg.PlayerPlatform = xPlayer.PlayerPlatform;
        msg.Ping = xPlayer.PlayerPing;
        msg.PlayerId = xPlayer.PlayerId;
        msg.PlayerCarId = xPlayer.PlayerCarId;
        msg._HS_STADIUM = xPlayer._HS_STADIUM;

        // A null myClient or a failing Send throws into the empty catch, so the update is silently
        // dropped.
        try
        {
            if (myClient.isConnected)
                myClient.Send(MyMsgType._MadPlayer, msg);
        }
        catch (Exception)
        {
        }

    }


    /// <summary>
    /// The server does not inspect player data; it echoes it to every client, including the sender.
    /// </summary>
    public void OnMadPlayerRecivedOnServer(NetworkMessage netMsg)
    {
        NetMadPlayer msg = netMsg.ReadMessage<NetMadPlayer>();
        NetworkServer.SendToAll(MyMsgType._MadPlayer, msg);
    }

    public void OnMadPlayerRecivedOnClient(NetworkMessage netMsg)
    {
        NetMadPlayer msg = netMsg.ReadMessage<NetMadPlayer>();

        // In build index 1 the data goes to SystemManager; elsewhere it only resets PlayerTimeout
        // to 10 on each MadPlayers entry whose IP matches.
        if (SceneManager.GetActiveScene().buildIndex == 1)
            SystemManager.Instance.OnPlayerDataRecived(msg);
        else
        {
            foreach (SystemManager.madPlayers Player in Instance.MadPlayers)
            {
                if (msg.PlayerIP == Player.PlayerIp)
                {
                    Player.PlayerTimeout = 10;
                }
            }
        }
    }



    void OnError(NetworkMessage netMsg)
    {
        NetworkSystem.ErrorMessage m = netMsg.ReadMessage<NetworkSystem.ErrorMessage>();
    }

    /// <summary>
    /// Registers three server handlers on a given client without starting anything; unlike
    /// SetupServer it leaves out the timer handler.
    /// </summary>
    public void Init(NetworkClient client)
    {
        this.myClient = client;


        // Register my callback to handle the message
        NetworkServer.RegisterHandler(Wlan_management.MyMsgType._MadPlayer, OnMadPlayerRecivedOnServer);
        NetworkServer.RegisterHandler(Wlan_management.MyMsgType._ChatMsgId, OnNetworkChatRecivedServer);
        NetworkServer.RegisterHandler(Wlan_management.MyMsgType._MadGoal, OnGoalReciveServer);
    }

    //--
    public void SendTimeToAll(int Seconds)
    {
        MadTime newmsg = new MadTime();
        newmsg.MSecond = Seconds;
        // The host sends straight to all clients; a client sends to the server, and
        // OnTimeReciveServer then rebroadcasts the value.
        if (wlanServer)
        {
            NetworkServer.SendToAll(MyMsgType._MadTimer, newmsg);
        }
        else
        {
            myClient.Send(MyMsgType._MadTimer, newmsg);
        }
    }
    //--
    public void OnTimeReciveClient(NetworkMessage netMsg)
    {
        MadTime msg = netMsg.ReadMessage<MadTime>();
        NetworkTimer.INS.MessageFromServer(msg.MSecond);
    }

    public void OnTimeReciveServer(NetworkMessage netMsg)
    {
        MadTime msg = netMsg.ReadMessage<MadTime>();
        NetworkServer.SendToAll(MyMsgType._MadTimer, msg);
    }
    //--

    public void OnGoalReciveClient(NetworkMessage netMsg)
    {
        NetGoal msg = netMsg.ReadMessage<NetGoal>();
        // A client ignores a goal it sent itself, matched by UniqueID; only SetupClient registers
        // this handler, so the host's local client never runs it.
        if (msg.SenderId != UniqueID)
        {
            ServerHandle.Instance.CmdServerGoal(msg.TeamId, msg.PlayerTeam, msg.PlayerName);
        }
    }

    public void OnGoalReciveServer(NetworkMessage netMsg)
    {
        NetGoal msg = netMsg.ReadMessage<NetGoal>();
        NetworkServer.SendToAll(MyMsgType._MadGoal, msg);
        
    }

    public void SendGoal(int TeamId,int playerteam , string PlayerName)
    {
        NetGoal newmsg = new NetGoal();
        newmsg.SenderId = UniqueID;
        newmsg.PlayerName = PlayerName;
        newmsg.TeamId = TeamId;
        newmsg.PlayerTeam = playerteam;
        if (wlanServer)
        {
            NetworkServer.SendToAll(MyMsgType._MadGoal, newmsg);
        }
        else
        {
            myClient.Send(MyMsgType._MadGoal, newmsg);
        }
        
    }

    /// <summary>
    /// Uses NetworkServer directly, so it only reaches clients when called on the host, as
    /// powerupID.EnableCollider does.
    /// </summary>
    public void SendPowerUpActive(int id)
    {
        MadPower msg = new MadPower();
        msg.powerID = id;
        msg.TurnON = 1;
        NetworkServer.SendToAll(MyMsgType._MadPower, msg);
    }

    public void OnClientPowerUp(NetworkMessage nm)
    {
        MadPower msg = nm.ReadMessage<MadPower>();
        // The id must match a powerupID.UniqueId known to ServerHandle on this client.
        ServerHandle.Instance.ReactivePowerUP(msg.powerID);
    }

    public void NameChange(string name)
    {
        PlayerName = name;
    }

    public void RegisterGoalByName(string gplayer)
    {
        // gplayer is compared with PlayerIp, so callers pass an IP; every entry with that IP gets
        // a notification or award and a score point.
        foreach (var item in Instance.MadPlayers)
        {
            if (item.PlayerIp == gplayer)
            {
                if (item.PlayerIp == Mplayer.PlayerIp)
                {
                    AwardsPlayer.AWP.ShowGoal();
                }
                else
                {
                    GameManager.Instance.GenerateNotification(item.PlayerName + " Scored!", 3.0f);
                }
                item.PlayerScore++;
            }
        }
    }
    /// <summary>
    /// Shows a notification for each matching IP but leaves PlayerScore unchanged.
    /// </summary>
    public void RegisterWrongGoalByName(string gplayer)
    {
        foreach (var item in Instance.MadPlayers)
        {
            if (item.PlayerIp == gplayer)
            {
                GameManager.Instance.GenerateNotification(item.PlayerName + " Scored Wrong!", 3.0f);
            }
        }
    }
}

/// <summary>
/// One row in the player list UI; true picks the blue team sprite or the ready sprite.
/// </summary>
public class playerdata : MonoBehaviour
{
    public Text PlayerName;
    public Text Host;
    public Text ping;
    public Image Team;
    public Image Ready;
    public Sprite TeamOrange;
    public Sprite TeamBlue;
    public Sprite stReady;
    public Sprite stNotReady;
    public Image Divider;


    public void ChangeTeam(bool team)
    {
        Team.sprite = team ? TeamBlue : TeamOrange;
    }

    public void ChangeStatus(bool status)
    {
        Ready.sprite = status ? stReady : stNotReady;
    }

}
