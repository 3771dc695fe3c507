using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tiny chatbox for game and lobby.
/// </summary>
public class LobbyChat : Photon.MonoBehaviour
{
    // Reference to LobbyChat Scrollrect
    [SerializeField]
    private ScrollRect sv_chat;

    // Reference to LobbyChat input field
    [SerializeField]
    private InputField if_chat;

    // Reference to LobbyChat ChatHistory Text
    [SerializeField]
    private Text txt_chatHistory;

    private string s;
    public string Name;

    /// <summary>
    ///Sending the current chat
    /// </summary>
    public void Send()
    {
        // Empty input sends nothing; a message of only "<" characters still goes out with an empty
        // body.
        if (if_chat.text != string.Empty)
        {
            // i was on a lot trouble using the "<" character, so i restricted it to avoid any error
            if_chat.text = if_chat.text.Replace("<", string.Empty);

            // finally commit the chat message to be sent across all the connected users.

            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
            {
                //changes the name color to blue
                s = RoomProp.RichTextConvert(PhotonNetwork.player.name, 1) + " : " + if_chat.text;
            }
            else
            {
                //changes the name color to red
                s = RoomProp.RichTextConvert(PhotonNetwork.player.name, 0) + " : " + if_chat.text;
            }
            // PhotonTargets.All includes the sender, so the local history is also filled through
            // the RPC.
            photonView.RPC("LobbyChatting", PhotonTargets.All, s);
        }
    }

    /// <summary>
    /// Adds a message to the local chat history only.
    /// </summary>
    /// <param name="a"></param>
    public void LocalMessage(string a)
    {
        // Change the chat and scroll bar a little bit.
        txt_chatHistory.text = txt_chatHistory.text + "\n" + a;
        // Zero is the bottom of a vertical scrollbar, so the view jumps to the newest line.
        sv_chat.verticalScrollbar.value = 0;
    }
    /// <summary>
    /// Converting the local message to RPC calls to all the available connections.
    /// used for system notifications start, end, etc.
    /// </summary>
    /// <param name="a"></param>
    public void Message(string a)
    {
        photonView.RPC("LobbyChatting", PhotonTargets.All, a);
    }

    /// <summary>
    /// Receives a chat message from a peer and passes its text to the translator.
    /// </summary>
    /// <param name="c">Contains the name of the player and string message</param>
    [PunRPC]
    public void LobbyChatting(string c)
    {
        // Splits on the first ':' only, so a colon typed in the message body stays in the text. A
        // sent message "Bob : hi: there" gives name "Bob " and text " hi: there".
        string[] x = c.Split(new char[] { ':' }, 2);
        if (x.Length > 1)
        {
            Name = x[0];
            BitTranslate.OrignalText = x[1];
        }
        else
        {
            // A system notice with no ':' gets an empty name, so the history line still starts
            // with ":".
            Name = string.Empty;
            BitTranslate.OrignalText = x[0];
        }
        // The translated text arrives later through LobbyTraslatedResult, which reads Name. The
        // next message may set Name first, so each translation brings back its own message's name.
        string name = Name;
        BitTranslate.Instance.Convert(t => { Name = name; LobbyTraslatedResult(t); });
    }

    public void LobbyTraslatedResult(string c)
    {
        try
        {
            //Here Assigning Chat Data to the Text component in the Scene
            txt_chatHistory.text = txt_chatHistory.text + "\n" + Name + ":" + c;
            sv_chat.verticalScrollbar.value = 0;
        }
        catch (System.Exception) { }
    }
}
