// Stand-in for Unity's NetworkManager (UnityEngine.Networking): the scene's singleton that starts the server
// (listening on networkPort in this process), the host (server plus a local client on connection 0) or a client.
using System;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;
        public bool dontDestroyOnLoad = true;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] bool serving;

        static NetworkManager() { NetLoop.Init(); }

        void Awake()
        {
            if (dontDestroyOnLoad && singleton != null && singleton != this)
            {
                Debug.LogWarning("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        public bool StartServer()
        {
            if (!NetworkServer.Listen(networkPort)) return false;
            NetworkServer.maxConnections = maxConnections;
            NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
            serving = true;
            return true;
        }

        public NetworkClient StartHost()
        {
            if (!StartServer()) return null;
            StopClient();
            return client = Hook(NetworkServer.ConnectLocal());
        }

        public NetworkClient StartClient()
        {
            StopClient();
            client = Hook(new NetworkClient { localAddress = Network.player.ipAddress });
            client.Connect(networkAddress, networkPort);
            return client;
        }

        NetworkClient Hook(NetworkClient c)
        {
            c.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
            c.RegisterHandler(MsgType.Disconnect, m => { if (client == c) OnClientDisconnect(m.conn); });
            return c;
        }

        public void StopHost() { StopServer(); StopClient(); }

        public void StopServer()
        {
            if (!serving) return;
            serving = false;
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            if (client == null) return;
            client.Shutdown();
            client = null;
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        /// <summary>
        /// Empty here; Unity's default marks the client ready and, with autoCreatePlayer on, asks
        /// the server for a player object.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

        // This game's side of the shared process: the server counts as ours when our manager started it (or there is
        // no manager), and a server-side connection is ours when its other end is our manager's client.
        internal static bool ServerHere { get { return singleton == null || singleton.serving; } }
        internal static NetworkClient GameClient
        {
            get { return singleton != null ? singleton.client : NetworkClient.allClients.Find(c => c.isConnected); }
        }
        internal static bool Here(NetworkConnection serverSide)
        {
            if (serverSide == null || serverSide.peer == null) return false;
            NetworkClient c = GameClient;
            return c != null && c.connection == serverSide.peer;
        }
    }
}
