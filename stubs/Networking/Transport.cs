// Stand-in for Unity's LAN networking transport (UnityEngine.Networking): NetworkServer, NetworkClient and
// NetworkConnection inside this process. Servers are reached by port; messages are serialized to bytes on send and
// handed to the receiver's handlers in the next frame (EngineHost.BeforeUpdate).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
    static class NetLoop
    {
        static List<Action> queue = new List<Action>();
        static NetLoop() { EngineHost.BeforeUpdate += Pump; EngineHost.ResetEvent += Reset; }
        internal static void Init() { }
        internal static void Post(Action a) { queue.Add(a); }
        static void Pump()
        {
            List<Action> now = queue;
            queue = new List<Action>();
            foreach (Action a in now)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            NetworkDiscovery.Tick();
        }
        static void Reset()
        {
            NetworkServer.Clear();
            NetworkClient.Clear();
            queue.Clear();
            NetworkDiscovery.live.Clear();
            NetworkManager.singleton = null;
        }
    }

    public class PlayerController
    {
        public short playerControllerId;
        public GameObject gameObject;
    }

    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isConnected;
        public readonly HashSet<NetworkInstanceId> clientOwnedObjects = new HashSet<NetworkInstanceId>();
        public readonly List<PlayerController> playerControllers = new List<PlayerController>();
        internal NetworkConnection peer;
        internal readonly bool onServer;
        readonly Dictionary<short, NetworkMessageDelegate> handlers;

        internal NetworkConnection(int id, string address, Dictionary<short, NetworkMessageDelegate> handlers, bool onServer)
        {
            connectionId = id; this.address = address; this.handlers = handlers; this.onServer = onServer;
        }

        public virtual bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected) { Debug.LogError("Send: connection " + connectionId + " is not connected"); return false; }
            NetworkWriter w = new NetworkWriter();
            w.Write(msgType);
            msg.Serialize(w);
            byte[] bytes = w.ToArray();
            NetworkConnection to = peer;
            NetLoop.Post(() => to.Receive(bytes));
            return true;
        }

        public void Disconnect()
        {
            if (!isConnected) return;
            Close();
            NetworkConnection p = peer;
            if (p != null) NetLoop.Post(p.Dropped);
        }

        void Close() { isConnected = false; if (onServer) NetworkServer.Remove(this); }
        void Dropped() { if (isConnected) { Close(); Invoke(MsgType.Disconnect); } }
        void Receive(byte[] bytes)
        {
            if (!isConnected) return;
            NetworkReader r = new NetworkReader(bytes);
            Invoke(r.ReadInt16(), r);
        }
        internal void Invoke(short msgType, NetworkReader reader = null)
        {
            NetworkMessageDelegate h;
            if (handlers.TryGetValue(msgType, out h))
                h(new NetworkMessage { msgType = msgType, conn = this, reader = reader ?? new NetworkReader(new byte[0]) });
            else if (msgType != MsgType.Connect && msgType != MsgType.Disconnect)
                Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
        }

        public override string ToString() { return "connectionId: " + connectionId + " address: " + address + " isConnected: " + isConnected; }
    }

    public class NetworkClient
    {
        public static readonly List<NetworkClient> allClients = new List<NetworkClient>();
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        /// <summary>This device's address as the server sees it. The game's own client (NetworkManager) has
        /// Network.player.ipAddress; other clients stand for other devices, each with its own loopback address.</summary>
        public string localAddress;
        public string serverIp { get; private set; }
        public int serverPort { get; private set; }
        public NetworkConnection connection { get; internal set; }
        public bool isConnected { get { return connection != null && connection.isConnected; } }
        int attempt;
        static int devices;

        static NetworkClient() { NetLoop.Init(); }
        public NetworkClient() { allClients.Add(this); localAddress = "127.0.1." + ++devices; }
        internal static void Clear() { allClients.Clear(); devices = 0; }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        /// <summary>Connects in the next frame to the server listening on serverPort in this process.</summary>
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp; this.serverPort = serverPort;
            int a = ++attempt;
            // serverIp is only recorded and used as the address of a refused connection: any
            // server listening on serverPort in this process accepts, where Unity connects to the
            // given host.
            NetLoop.Post(() => { if (a == attempt) NetworkServer.Accept(this, serverIp, serverPort); });
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (connection == null) { Debug.LogError("NetworkClient Send with no connection"); return false; }
            return connection.Send(msgType, msg);
        }

        public void Disconnect() { attempt++; if (connection != null) connection.Disconnect(); }
        public void Shutdown() { Disconnect(); allClients.Remove(this); }
        /// <summary>Round-trip time in ms: messages stay in this process, so none.</summary>
        public int GetRTT() { return 0; }

        internal void Refused(string address)
        {
            connection = new NetworkConnection(-1, address, handlers, false);
            connection.Invoke(MsgType.Disconnect);
        }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        internal static int maxConnections = int.MaxValue;
        static uint nextNetId = 1;

        static NetworkServer() { NetLoop.Init(); }
        public static bool active { get; private set; }
        public static int listenPort { get; private set; }
        /// <summary>Indexed by connectionId; a disconnected client leaves a null slot.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections { get { return conns.AsReadOnly(); } }

        public static bool Listen(int serverPort)
        {
            if (active) { Debug.LogError("NetworkServer is already listening on port " + listenPort); return false; }
            active = true; listenPort = serverPort; maxConnections = int.MaxValue;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool ok = true;
            foreach (NetworkConnection c in conns.ToArray()) if (c != null) ok &= c.Send(msgType, msg);
            return ok;
        }

        /// <summary>Stops listening: every client is disconnected and the handlers are dropped.</summary>
        public static void Shutdown()
        {
            foreach (NetworkConnection c in conns.ToArray()) if (c != null) c.Disconnect();
            conns.Clear(); handlers.Clear();
            foreach (NetworkIdentity i in objects.Values.ToArray()) i.Unspawn();
            objects.Clear();
            active = false; listenPort = 0;
        }

        internal static void Clear() { Shutdown(); nextNetId = 1; }

        internal static void Accept(NetworkClient client, string serverIp, int port)
        {
            if (!active || port != listenPort || conns.Skip(1).Count(c => c != null) >= maxConnections) { client.Refused(serverIp); return; }
            int id = 1;
            while (id < conns.Count && conns[id] != null) id++;
            NetworkConnection s = Join(client, id, client.localAddress, serverIp);
            s.Invoke(MsgType.Connect);
            client.connection.Invoke(MsgType.Connect);
        }

        /// <summary>The host's own client, on connection 0, connected at once.</summary>
        internal static NetworkClient ConnectLocal()
        {
            NetworkClient client = new NetworkClient();
            NetworkConnection s = Join(client, 0, "localClient", "localServer");
            NetLoop.Post(() => { s.Invoke(MsgType.Connect); client.connection.Invoke(MsgType.Connect); });
            return client;
        }

        static NetworkConnection Join(NetworkClient client, int id, string clientAddress, string serverAddress)
        {
            NetworkConnection s = new NetworkConnection(id, clientAddress, handlers, true) { isConnected = true };
            NetworkConnection c = new NetworkConnection(id, serverAddress, client.handlers, false) { isConnected = true, peer = s };
            s.peer = c;
            client.connection = c;
            while (conns.Count <= id) conns.Add(null);
            conns[id] = s;
            return s;
        }

        internal static void Remove(NetworkConnection c)
        {
            if (c.connectionId >= 0 && c.connectionId < conns.Count && conns[c.connectionId] == c) conns[c.connectionId] = null;
        }

        internal static uint NextNetId() { return nextNetId++; }

        public static void Spawn(GameObject obj)
        {
            NetworkIdentity id = Identity(obj, "SpawnObject");
            if (id != null) id.Spawn(null, -1);
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id != null) id.Unspawn();
            Object.Destroy(obj);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity id = Identity(player, "AddPlayer");
            if (id == null || conn == null) return false;
            if (conn.playerControllers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            conn.playerControllers.Add(new PlayerController { playerControllerId = playerControllerId, gameObject = player });
            id.Spawn(conn, playerControllerId);
            return true;
        }

        /// <summary>Destroys the connection's players and every object it has authority over.</summary>
        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (NetworkInstanceId n in conn.clientOwnedObjects.ToArray())
            {
                NetworkIdentity i;
                if (objects.TryGetValue(n, out i) && i != null) Destroy(i.gameObject);
            }
            foreach (PlayerController p in conn.playerControllers.ToArray()) if (p.gameObject != null) Destroy(p.gameObject);
            conn.playerControllers.Clear();
            conn.clientOwnedObjects.Clear();
        }

        static NetworkIdentity Identity(GameObject obj, string what)
        {
            if (!active) { Debug.LogError(what + " for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return null; }
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null) Debug.LogError(what + ": " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
            return id;
        }
    }
}
