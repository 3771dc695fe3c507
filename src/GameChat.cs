using UnityEngine;
using UnityEngine.UI;
using Photon;

///\This script actually Stores and Passes the text got from the input into Output mesh and Image with the component activation and Deactivation respectively.
public class GameChat : Photon.MonoBehaviour
{
    [SerializeField]
    ///\References to deactivate the object based on the result
    InputField if_chat;
    [SerializeField]
    Text txt_chatHistory;
    [SerializeField]
    Image img_chatBG;

    string s;   ///\buffer Storage Variaable to store the result

    public string Name;

    public void Send()
    {
        // Empty input sends nothing. Removing '<' keeps player text from opening rich-text tags.
        if (if_chat.text != string.Empty)
        {
            /// Preventing Stupidity XD :3 
            if_chat.text = if_chat.text.Replace("<", string.Empty);

            /// conditional to assign a color based on the boolean value recieved.
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
            {
                // RichTextConvert gets 1 for the blue team and 0 otherwise.
                s = RoomProp.RichTextConvert(PhotonNetwork.player.name, 1) + ":" + if_chat.text;
            }
            else
            {
                s = RoomProp.RichTextConvert(PhotonNetwork.player.name, 0) + ":" + if_chat.text;
            }

            // PhotonTargets.All includes the sender, so the sender's own history updates through
            // the same RPC path.
            photonView.RPC("GameChatting", PhotonTargets.All, s); /// Sending the result to all the Players in room
        }
    }

    [PunRPC]
    ///\Photon Input Converter
    void GameChatting(string c)
    {
        string[] s = c.Split(new char[] { ':' }, 2);
        Name = s[0];
        c = s[1];
        // The display happens later, in GameTraslatedResult, which reads Name from this field. The
        // next message may set Name first, so each translation brings back its own message's name.
        BitTranslate.OrignalText = c;
        string name = Name;
        BitTranslate.Instance.Convert(t => { Name = name; GameTraslatedResult(t); });
    }

    public void GameTraslatedResult(string c)
    {
        txt_chatHistory.enabled = true;

        if (txt_chatHistory.text != string.Empty)
        {
            // A newline goes only between entries, never before the first.
            txt_chatHistory.text += "\n" + Name + ":" + c;
        }
        else
        {
            txt_chatHistory.text += Name + ":" + c;
        }
        BGUpdate();
        // Each message schedules its own 7 s hide. The earliest pending one hides the history, but
        // the text is kept and shows again with the next message.
        Invoke("ChatDestroy", 7.0f);
    }

    public void LocalMessage(string a)
    {
        txt_chatHistory.enabled = true;
        if (txt_chatHistory.text != string.Empty)
        {
            txt_chatHistory.text += "\n" + a;
        }
        else
        {
            txt_chatHistory.text += a;
        }
        BGUpdate();
        Invoke("ChatDestroy", 7.0f);
    }

    public void Message(string a)
    {
        photonView.RPC("GameChatting", PhotonTargets.All, a);
    }

    void ChatDestroy()
    {
        txt_chatHistory.enabled = false;
        BGUpdate();
    }

    /// <summary>
    /// The background is shown only while the history is shown and holds text.
    /// </summary>
    void BGUpdate()
    {
        if(txt_chatHistory.text == string.Empty || !txt_chatHistory.enabled)
            img_chatBG.enabled = false;
        else
            img_chatBG.enabled = true;
    }
}
