/*
 * One row of the room list: it holds labels and the discovered room's fields, and both join
 * methods pass RoomIp to SystemManager.JoinRoom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class roomdata : MonoBehaviour
{
    public Text RoomLable;
    public Text StadiumLabel;
    public Text PlayersText;
    public Text PingText;
    public Text MapTimeText;
    public Image Locked;
    public Image PingSignal;
    public Button join_btn;

    public string RoomName = string.Empty;
    /// <summary>
    /// Defaults to loopback until the list code fills in the discovered host address.
    /// </summary>
    public string RoomIp = "127.0.0.1";
    public string RoomPassword = string.Empty;
    public string RoomMaxPlayers = string.Empty;
    public string RoomMapTime = string.Empty;
    public string RoomMapNumber = string.Empty;

    public void JoinRoom()
    {
        SystemManager.Instance.JoinRoom(RoomIp);
    }

    public void JoinRoomWithPwd()
    {
        SystemManager.Instance.JoinRoom(RoomIp);
    }

}
