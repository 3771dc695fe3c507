/*
 * Runs a match countdown shown as minute and second texts, ticking once a second from Start. Awake
 * reads the match length in minutes from the room's matchTime property. Each tick, the master
 * client republishes the clock as the room's status property, and every ten seconds it sends
 * TimeSync to all players so their Seconds match its own. Ticks stop while the game manager
 * reports pause or game over, and reaching zero marks the game over and sends a final TimeSync(0).
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public class NetworkTimerOnline : Photon.MonoBehaviour
{
    [SerializeField]
    private Text minuteText;
    [SerializeField]
    private Text secondText;
    [SerializeField]
    private AudioClip[] ui;
    private AudioSource ad;
    private int Minutes;
    public int Seconds;
    private int sec;
    /// <summary>
    /// Suffix appended to notification texts: 'p' for the blue team, 'o' otherwise.
    /// </summary>
    private char team = 'o';

    void Awake()
    {
        // Appending an empty string turns the property into text before parsing, so a stored
        // number or string both work.
        Minutes = int.Parse(PhotonNetwork.room.customProperties["matchTime"] + string.Empty);
        Seconds = Minutes * 60;
        minuteText.text = Minutes.ToString();
        secondText.text = "00";
        ad = GetComponent<AudioSource>();
        if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
        {
            team = 'p';
        }
        // Seeds the room status shown to others before the first tick replaces it.
        if (PhotonNetwork.player.isMasterClient)
        {
            Hashtable hash = new Hashtable();
            hash.Add("status", "5:00");
            PhotonNetwork.room.SetCustomProperties(hash);
        }
    }

    void Start()
    {
        InvokeRepeating("Timer", 0f, 1f);
    }

    void Timer()
    {
        if (GameManagerOnline.Instance.gameOver || GameManagerOnline.Instance.gamePause)
            return;

        if (Seconds > 0)
        {
            Seconds -= 1;
            // Worked example: Seconds 125 drops to 124, giving Minutes 2 and sec 4, shown as 2 and
            // 04.
            Minutes = Seconds / 60;
            minuteText.text = Minutes.ToString();
            sec = Seconds - 60 * Minutes;
            if (sec > 9)
            {
                secondText.text = sec.ToString();
            }
            else
            {
                secondText.text = "0" + sec.ToString();
            }
            // Since ten divides 60, the master's sync at 60 seconds is what raises the one-minute
            // notice in TimeSync on every client.
            if (PhotonNetwork.isMasterClient && Seconds % 10 == 0)
            {
                photonView.RPC("TimeSync", PhotonTargets.All, Seconds);
            }
            if (Seconds == 10)
            {
                GameManagerOnline.Instance.GenerateNotification("10 Seconds Left!" + team.ToString(), 2f);
            }
            if (PhotonNetwork.isMasterClient)
            {
                Hashtable hash = new Hashtable();
                hash.Add("status", minuteText.text + ":" + secondText.text);
                PhotonNetwork.room.SetCustomProperties(hash);
            }
        }
        else
        {
            if (PhotonNetwork.isMasterClient)
            {
                Hashtable hash = new Hashtable();
                hash.Add("status", minuteText.text + ":" + secondText.text);
                PhotonNetwork.room.SetCustomProperties(hash);
            }
            photonView.RPC("TimeSync", PhotonTargets.All, 0);
            GameManagerOnline.Instance.gameOver = true;
        }
    }

    [PunRPC]
    public void TimeSync(int s)
    {
        Seconds = s;
        // Only a synced value of exactly 60 shows this notice, so it depends on the master's
        // periodic sync rather than the local tick.
        if (s == 60)
        {
            GameManagerOnline.Instance.GenerateNotification("1 Minute Left!" + team.ToString(), 2f);
        }
        else if (s <= 0)
        {
            // Every player whose clock reaches zero sends one; the match ends once.
            if (GameManagerOnline.Instance.gameOver)
                return;
            GameManagerOnline.Instance.gameOver = true;
            // Forces the display to 0:00 on every client, whatever its local clock showed.
            Minutes = 0;
            Seconds = 0;
            minuteText.text = "0";
            secondText.text = "00";
            GameManagerOnline.Instance.TimeOver();
        }
    }

    public void AudioManager(int i)
    {
    }
}
