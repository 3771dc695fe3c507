// Stand-in for Unity's networked objects (UnityEngine.Networking): NetworkIdentity, NetworkBehaviour and the
// attributes. Spawned objects, player objects and authority are kept in this process; "local" means owned through
// the connection of this game's own client (NetworkManager.singleton.client).
using System;
using System.Linq;

namespace UnityEngine.Networking
{
    public readonly record struct NetworkInstanceId(uint Value)
    {
        public override string ToString() { return Value.ToString(); }
    }

    /// <summary>
    /// These are plain attribute classes that do nothing themselves; in Unity the weaver turns
    /// SyncVar fields into values sent to clients, calling the hook, and turns Command methods into
    /// calls run on the server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;
        [NonSerialized] NetworkInstanceId id;
        [NonSerialized] NetworkConnection owner, player;
        [NonSerialized] short pcid = -1;

        public NetworkInstanceId netId { get { return id; } }
        public NetworkConnection clientAuthorityOwner { get { return owner; } }
        public NetworkConnection connectionToClient { get { return player; } }
        public short playerControllerId { get { return pcid; } }
        public bool isServer { get { return id.Value != 0 && NetworkServer.active && NetworkManager.ServerHere; } }
        public bool isClient { get { NetworkClient c = NetworkManager.GameClient; return id.Value != 0 && c != null && c.isConnected; } }
        public bool isLocalPlayer { get { return NetworkManager.Here(player); } }
        public bool hasAuthority { get { return owner != null ? NetworkManager.Here(owner) : isServer; } }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            // There is no localPlayerAuthority check here; Unity refuses to assign client
            // authority unless localPlayerAuthority is set on the identity.
            if (!OnServer("AssignClientAuthority")) return false;
            if (player != null) { Debug.LogError("AssignClientAuthority cannot be used for player objects"); return false; }
            if (conn == null) { Debug.LogError("AssignClientAuthority for " + gameObject + " owner cannot be null. Use RemoveClientAuthority() instead."); return false; }
            if (owner != null && owner != conn) { Debug.LogError("AssignClientAuthority for " + gameObject + " already has an owner. Use RemoveClientAuthority() first."); return false; }
            owner = conn;
            conn.clientOwnedObjects.Add(id);
            if (NetworkManager.Here(conn)) foreach (NetworkBehaviour b in Behaviours()) b.OnStartAuthority();
            return true;
        }

        public bool RemoveClientAuthority(NetworkConnection conn)
        {
            if (!OnServer("RemoveClientAuthority")) return false;
            if (player != null) { Debug.LogError("RemoveClientAuthority cannot remove authority for player objects"); return false; }
            if (owner == null || owner != conn) { Debug.LogError("RemoveClientAuthority for " + gameObject + " has different owner."); return false; }
            conn.clientOwnedObjects.Remove(id);
            owner = null;
            if (NetworkManager.Here(conn)) foreach (NetworkBehaviour b in Behaviours()) b.OnStopAuthority();
            return true;
        }

        bool OnServer(string what)
        {
            if (id.Value != 0 && NetworkServer.active) return true;
            Debug.LogError(what + " can only be called on the server for spawned objects.");
            return false;
        }

        NetworkBehaviour[] Behaviours() { return GetComponents<NetworkBehaviour>(); }

        internal void Spawn(NetworkConnection conn, short controllerId)
        {
            bool fresh = id.Value == 0;
            if (fresh) { id = new NetworkInstanceId(NetworkServer.NextNetId()); NetworkServer.objects[id] = this; }
            if (conn != null) { player = owner = conn; pcid = controllerId; conn.clientOwnedObjects.Add(id); }
            foreach (NetworkBehaviour b in Behaviours())
            {
                if (fresh && isServer) b.OnStartServer();
                if (fresh && isClient) b.OnStartClient();
                if (conn != null && isLocalPlayer) { b.OnStartAuthority(); b.OnStartLocalPlayer(); }
            }
        }

        internal void Disown()
        {
            if (player == null) return;
            player.playerControllers.RemoveAll(p => p.gameObject == gameObject);
            player.clientOwnedObjects.Remove(id);
            if (owner == player) owner = null;
            player = null; pcid = -1;
        }

        internal void Unspawn()
        {
            if (id.Value == 0) return;
            Disown();
            if (owner != null) owner.clientOwnedObjects.Remove(id);
            NetworkServer.objects.Remove(id);
            owner = null; id = default(NetworkInstanceId);
        }

        void OnDestroy() { Unspawn(); }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity { get { return GetComponentInParent<NetworkIdentity>(); } }
        bool Is(Func<NetworkIdentity, bool> f) { NetworkIdentity i = Identity; return i != null && f(i); }

        public bool isServer { get { return Is(i => i.isServer); } }
        public bool isLocalPlayer { get { return Is(i => i.isLocalPlayer); } }
        public bool hasAuthority { get { return Is(i => i.hasAuthority); } }
        public NetworkInstanceId netId { get { NetworkIdentity i = Identity; return i != null ? i.netId : default(NetworkInstanceId); } }
        public short playerControllerId { get { NetworkIdentity i = Identity; return i != null ? i.playerControllerId : (short)-1; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }
}
