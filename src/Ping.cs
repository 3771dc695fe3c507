/*
 * Publishes this player's round-trip time as the player's ping property, once at Start and then
 * every second while in a room outside offline mode. Five consecutive readings of 600 or more
 * disconnect the client. The master client also averages every player's ping property and
 * publishes the result as the room's ping.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;

public class Ping : Photon.MonoBehaviour
{
    private int ping;
    private int roomPing;
    private int counter;
    private int maxping;
    // Use this for initialization
    void Start()
    {
        Hashtable hash = new Hashtable();
        hash.Add("ping", PhotonNetwork.GetPing() + string.Empty);
        PhotonNetwork.player.SetCustomProperties(hash);

        InvokeRepeating("PingUpdate", 1f, 1f);
    }
    void PingUpdate()
    {
        if (PhotonNetwork.offlineMode)
            return;

        if (PhotonNetwork.inRoom)
        {
            ping = PhotonNetwork.GetPing();
            Hashtable hash = new Hashtable();
            hash.Add("ping", ping);
            PhotonNetwork.player.SetCustomProperties(hash);

            // maxping counts consecutive slow ticks, and one faster reading resets it, so a
            // disconnect needs five slow seconds in a row.
            if (ping >= 600)
            {
                maxping += 1;
            }
            else
            {
                maxping = 0;
            }
            if (maxping == 5)
            {

                PhotonNetwork.Disconnect();
            }

            if (PhotonNetwork.isMasterClient)
            {
                List<PhotonPlayer> pl = new List<PhotonPlayer>();
                pl = new List<PhotonPlayer>(PhotonNetwork.playerList);

                // Cleared first, so a sum left by a tick that threw below does not count again.
                roomPing = 0;
                foreach (PhotonPlayer p in pl)
                {
                    // Converting through text accepts the string written in Start as well as the
                    // integers written later.
                    roomPing += int.Parse(p.CustomProperties["ping"] + string.Empty);
                }
                // Integer division: pings of 80 and 121 sum to 201 and give 100.
                roomPing = roomPing / pl.Count;

                Hashtable h = new Hashtable();
                h.Add("ping", roomPing);
                PhotonNetwork.room.SetCustomProperties(h);
                roomPing = 0;
            }
        }
    }


}
