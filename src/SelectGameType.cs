using UnityEngine;

/// <summary>
/// Tells whether the match being played is a local (LAN or training) game: it is, unless the player
/// is in a Photon room.
/// </summary>
public class SelectGameType
{
    public static readonly SelectGameType Instance = new SelectGameType();

    public bool _ISlocalGame
    {
        get { return !PhotonNetwork.inRoom; }
    }
}
