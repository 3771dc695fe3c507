/*
 * Wraps Photon room custom properties behind static overloads that read a value as text or as an
 * integer, or send a single key and value to the room. It also builds one-entry property tables
 * without sending them, and wraps text in rich-text color tags. The constants list the property
 * keys used across the game.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomProp : MonoBehaviour
{
    public const string OrangeTeamScore = "orange_score"; // PhotonNetwork.room.customProperties["orange_score"]
    public const string BlueTeamScore = "purple_score"; // PhotonNetwork.room.customProperties["purple_score"]
    public const string StadiumID = "stadium";
    public const string RoomStatus = "status";
    public const string MatchTime = "matchTime";
    public const string LastBallTouchPlayer = "LBT";
    /// <summary>
    /// Same string as the "SLBT" literal used by the ball's ownership code.
    /// </summary>
    public const string SecondLastPlayer = "SLBT";
    public const string Ping = "ping";
    public const string FirstTouchPlayer = "FirstT";
    public const string PlayerInGame = "PlayerInGame";



    public static string PhotonRoomProp(string input)
    {
        // A missing key yields null, which concatenation turns into an empty string.
        return PhotonNetwork.room.CustomProperties[input] + string.Empty;
    }

    /// <summary>
    /// val is never read. A call with only a key binds to the string overload, so reaching this one
    /// needs a second numeric argument. A missing or non-numeric value returns -1.
    /// </summary>
    public static int PhotonRoomProp(string input, double val = 2)
    {
        try
        {
            return int.Parse(PhotonNetwork.room.CustomProperties[input] + string.Empty);
        }
        catch (System.Exception)
        {
            return -1;
        }
    }
    /// <summary>
    /// Each setter sends a one-entry table through SetCustomProperties, leaving the room's other
    /// properties untouched.
    /// </summary>
    public static void PhotonRoomProp(string key, string value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);


        PhotonNetwork.room.SetCustomProperties(eventData);
        print("DataSet " + key);
    }
    public static void PhotonRoomProp(string key, int value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        PhotonNetwork.room.SetCustomProperties(eventData);
        print("DataSet " + key);
    }
    public static void PhotonRoomProp(string key, float value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        PhotonNetwork.room.SetCustomProperties(eventData);
        print("DataSet " + key);
    }
    public static void PhotonRoomProp(string key, bool value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        PhotonNetwork.room.SetCustomProperties(eventData);
        print("DataSet " + key);
    }
    /// <summary>
    /// These overloads only build the one-entry table and leave sending it to the caller.
    /// </summary>
    public static Hashtable CustomPropSet(string key, string value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        return eventData;
    }

    public static Hashtable CustomPropSet(string key, bool value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        return eventData;
    }

    public static Hashtable CustomPropSet(string key, int value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        return eventData;
    }

    public static Hashtable CustomPropSet(string key, float value)
    {
        Hashtable eventData = new Hashtable();
        eventData.Add(key, value);
        return eventData;
    }


    public static string RichTextConvert(string Data, int colorid)
    {
        // A colorid of 0, or any value other than 1, gets the same tag; 1 gets the second one.
        if (colorid == 0)
        {
            return "<color=#ffb833>" + Data + "</color>";

        }
        else if (colorid == 1)
        {

            return "<color=#342DFF>" + Data + "</color>";
        }
        return "<color=#ffb833>" + Data + "</color>";
    }
    public static string RichTextConvert(string Data, Color colorid)
    {
        // Unlike the integer overload, this result ends with a trailing space.
        string hex = ProfileManager.Instance.ColorToHex(colorid);
        return "<color=#" + hex + ">" + Data + "</color> ";
    }
}
