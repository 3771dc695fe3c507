/*
 * On Awake, activates or hides this object from the local player's team and its Attack flag, using
 * the Photon team when in a room and Wlan_management's player team otherwise. For the blue team,
 * or team 1 offline, team-1 objects show only when not attacking and team-0 objects only when
 * attacking; any other team gets the reverse.
 */
using UnityEngine;

public class TeameBasedAsset : MonoBehaviour 
{

    /// <summary>
    /// Only 0 and 1 are handled; any other value leaves the object's active state unchanged.
    /// </summary>
    public int TeamID;
    public bool Attack;
    /// <summary>
    /// Runs once, so a team change after Awake does not update the object.
    /// </summary>
    void Awake()
    {


        if (PhotonNetwork.inRoom)
        {
            // Any team other than blue, including none, takes the reversed else branch; e.g. a red
            // player with TeamID 0 and Attack true hides the object.
            if (TeamExtensions.GetTeam(PhotonNetwork.player)== PunTeams.Team.blue)
            {
                if (TeamID == 1)
                {
                    if (Attack)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                if (TeamID == 0)
                {
                    if (Attack)
                    {
                        gameObject.SetActive(true);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {

                if (TeamID == 1)
                {
                    if (!Attack)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                if (TeamID == 0)
                {
                    if (!Attack)
                    {
                        gameObject.SetActive(true);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }

            }
        }
        else
        {

            // Offline, team number 1 takes the role blue has online and every other value takes
            // the reversed branch.
            if (Wlan_management.Instance.Mplayer.PlayerTeam == 1)
            {
                if (TeamID == 1)
                {
                    if (Attack)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                if (TeamID == 0)
                {
                    if (Attack)
                    {
                        gameObject.SetActive(true);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {

                if (TeamID == 1)
                {
                    if (!Attack)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                if (TeamID == 0)
                {
                    if (!Attack)
                    {
                        gameObject.SetActive(true);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }

            }
        }
    }
}
