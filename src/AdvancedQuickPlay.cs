using System.Collections;
using UnityEngine;

/// <summary>
/// Quick match: connects to the room server, joins a random open room waiting in its lobby, and
/// hosts a new room (as NetManOnline.CreateRoom does) when there is none. StopQuickMatch cancels,
/// leaving a room that the search had already asked for.
/// </summary>
public class AdvancedQuickPlay : MonoBehaviour
{
    static AdvancedQuickPlay _instance;
    public bool searching;
    bool pending;
    Coroutine search;

    public static AdvancedQuickPlay Instance
    {
        get
        {
            if (!_instance)
                new GameObject("AdvancedQuickPlay").AddComponent<AdvancedQuickPlay>();
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public void StartQuickPlay()
    {
        if (searching)
            return;
        searching = true;
        Status("SEARCHING...");
        search = StartCoroutine(Search());
    }

    IEnumerator Search()
    {
        if (!PhotonNetwork.connected)
            PhotonNetwork.ConnectUsingSettings(NetManOnline.Instance.GameVersion);
        yield return new WaitUntil(() => PhotonNetwork.insideLobby);
        pending = true;
        var open = new ExitGames.Client.Photon.Hashtable();
        open.Add("status", "InRoom");
        PhotonNetwork.JoinRandomRoom(open, 0);
    }

    public void StopQuickMatch()
    {
        if (!searching)
            return;
        searching = false;
        if (search != null)
            StopCoroutine(search);
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();
        Status(string.Empty);
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        if (!pending)
            return;
        if (!searching)
        {
            pending = false;
            return;
        }
        Status("HOSTING...");
        string[] lobby = { "stadium", "matchTime", "ping", "h_password", "status", "orange_score", "purple_score", "lasttouch" };
        var props = new ExitGames.Client.Photon.Hashtable();
        props.Add("stadium", Random.Range(2, 6));
        props.Add("matchTime", 5);
        props.Add("ping", PhotonNetwork.GetPing());
        props.Add("status", "InRoom");
        props.Add("orange_score", 0);
        props.Add("purple_score", 0);
        RoomOptions ro = new RoomOptions();
        ro.customRoomPropertiesForLobby = lobby;
        ro.CustomRoomProperties = props;
        ro.MaxPlayers = (byte)NetManOnline.Instance.noofplayers;
        ro.cleanupCacheOnLeave = true;
        ro.isVisible = true;
        PhotonNetwork.CreateRoom("#" + Random.Range(9999, 99999) + "-" + ProfileManager.Instance.Pstats.PlayerName, ro, TypedLobby.Default);
    }

    void OnJoinedRoom()
    {
        if (!pending)
            return;
        pending = false;
        if (!searching)
        {
            PhotonNetwork.LeaveRoom();
            return;
        }
        searching = false;
        Status("ROOM FOUND!");
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        if (!pending)
            return;
        pending = false;
        searching = false;
        Status("FAILED!");
    }

    void Status(string s)
    {
        if (UI_Manager.Instance && UI_Manager.Instance.QuickMatchStatus)
            UI_Manager.Instance.QuickMatchStatus.text = s == string.Empty ? s : LocalizationLang.Instance ? LocalizationLang.Instance.DynamicString(s) : s;
    }
}
