// Stand-in for Unity's NetworkDiscovery (UnityEngine.Networking): LAN room broadcasts inside this process. A running
// StartAsServer offers its broadcastData (as bytes) every broadcastInterval ms to every StartAsClient listening on
// the same broadcastPort/key/version, which gets OnReceivedBroadcast(fromAddress, data).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkBroadcastResult
    {
        public string serverAddress;
        public byte[] broadcastData;
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        internal static readonly List<NetworkDiscovery> live = new List<NetworkDiscovery>();
        public int broadcastPort = 47777, broadcastKey = 2222, broadcastVersion = 1, broadcastInterval = 1000;
        public string broadcastData = "HELLO";
        [NonSerialized] bool run, server, client;
        [NonSerialized] byte[] payload;
        [NonSerialized] float next;
        [NonSerialized] Dictionary<string, NetworkBroadcastResult> received;

        static NetworkDiscovery() { NetLoop.Init(); }
        public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get { return received; } }

        public bool Initialize()
        {
            if (broadcastData.Length >= 1024) { Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024"); return false; }
            return true;
        }

        public bool StartAsServer()
        {
            if (!Begin("StartAsServer")) return false;
            payload = Encoding.Unicode.GetBytes(broadcastData ?? "");
            next = Time.time;
            server = true;
            return true;
        }

        public bool StartAsClient()
        {
            if (!Begin("StartAsClient")) return false;
            received = new Dictionary<string, NetworkBroadcastResult>();
            client = true;
            return true;
        }

        /// <summary>
        /// Starting needs no Initialize call here, whereas Unity's StartAsServer and StartAsClient
        /// log that discovery is not initialized and return false until Initialize has run.
        /// </summary>
        bool Begin(string what)
        {
            if (run) { Debug.LogWarning("NetworkDiscovery " + what + " already started"); return false; }
            run = true;
            live.Add(this);
            return true;
        }

        public void StopBroadcast()
        {
            if (!run) { Debug.LogError("NetworkDiscovery StopBroadcast not initialized"); return; }
            live.Remove(this);
            run = server = client = false;
            received = null;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        void OnDestroy() { if (run) StopBroadcast(); }

        internal static void Tick()
        {
            foreach (NetworkDiscovery s in live.ToArray())
            {
                if (!s.server || Time.time + 1e-4f < s.next) continue;
                s.next = Mathf.Max(s.next + s.broadcastInterval / 1000f, Time.time);
                // Every broadcast names the loopback address as its sender, where Unity reports
                // the address each packet came from.
                string from = Network.player.ipAddress;
                foreach (NetworkDiscovery c in live.ToArray())
                {
                    if (!c.client || !c.isActiveAndEnabled || c.broadcastPort != s.broadcastPort || c.broadcastKey != s.broadcastKey || c.broadcastVersion != s.broadcastVersion) continue;
                    c.received[from] = new NetworkBroadcastResult { serverAddress = from, broadcastData = s.payload };
                    try { c.OnReceivedBroadcast(from, Encoding.Unicode.GetString(s.payload)); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
