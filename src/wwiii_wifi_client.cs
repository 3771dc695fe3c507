/*
 * Subclasses NetworkDiscovery so every received LAN broadcast is forwarded to
 * Wlan_management.OnBroadcastrecived.
 */
using UnityEngine;
using UnityEngine.Networking;

public class wwiii_wifi_client : NetworkDiscovery
{
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        Wlan_management.Instance.OnBroadcastrecived (fromAddress, data);
        
    }
	
}
