// Stand-in for Unity's legacy UnityEngine.Network as the scripts use it: Network.player.ipAddress, this machine's
// loopback address (the LAN is simulated inside this process). The address type is nested so it never clashes with
// the game's own NetworkPlayer class.
using System.Net;

namespace UnityEngine
{
    public static class Network
    {
        public static Address player { get { return new Address(); } }
        public struct Address
        {
            public string ipAddress { get { return IPAddress.Loopback.ToString(); } }
        }
    }
}
