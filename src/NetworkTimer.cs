/*
 * Runs the match countdown and shows it as minutes and two-digit seconds. Only when
 * Wlan_management reports wlanServer does Start begin a one-second repeating Timer, which ticks
 * down while the game is running and unpaused, sends each new value to all players and applies it
 * locally. Other instances get their value through MessageFromServer. The clock starts paused
 * until StartTimer is called, and TimeSync ends the match once the count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkTimer : MonoBehaviour {

    [SerializeField] Text minuteText;
    [SerializeField] Text secondText;
    private int Minutes;
    [SerializeField] int Seconds;
    int sec;
    [SerializeField] bool gamepause = true;
    public static NetworkTimer _ins;
    public static NetworkTimer INS
    {

        get
        {
            return _ins;
        }
    }

    private void Awake()
    {
        _ins = this;
        Minutes = Wlan_management.Instance.MadGameTime;
        // Converts the configured minutes into seconds, e.g. 5 becomes 300, overwriting any
        // Seconds value set in the inspector.
        Seconds = Minutes * 60;
        minuteText.text = Minutes.ToString();
        secondText.text = "00";
    }

    private void Start()
    {
        if (Wlan_management.Instance.wlanServer)
        {
            InvokeRepeating("Timer", 0f, 1f);
        }
    }
    private void Timer()
    {
        if (GameManager.Instance.gameOver == false && gamepause == false)
        {
            if (Seconds > 0)
            {
                Seconds--;
                Wlan_management.Instance.SendTimeToAll(Seconds);
                // Checked after the decrement, so the notice fires when the clock shows 1:00.
                if (Seconds == 60)
                {
                    GameManager.Instance.GenerateNotification("1 Minute Left!", 2f);
                }
                TimeSync(Seconds);
            }
            else
            {
                // No time left: the match ends as at zero, on the host and on the clients.
                Wlan_management.Instance.SendTimeToAll(0);
                TimeSync(0);
            }
        }
        else
        {
            // Cancels the repeat only once time is spent; while paused with time left, the ticks
            // keep polling so StartTimer can resume.
            if (Seconds <= 0)
            {
                CancelInvoke();
            }
        }
    }

    void TimeSync(int s)
    {
        Seconds = s;
        Minutes = Seconds / 60;
        minuteText.text = Minutes.ToString();
        // For 125 seconds: Minutes is 2, sec is 5, shown as "2" and "05".
        sec = Seconds - 60 * Minutes;
        if (sec > 9)
        {
            secondText.text = sec.ToString();
        }
        else
        {
            secondText.text = "0" + sec.ToString();
        }

        if (s == 0 || s<0)
        {
            // The zero branch in Timer calls this again on later ticks, so this guard keeps
            // AfterGameScoreProcess to a single run.
            if (GameManager.Instance.gameOver == true)
            {
                return;
            }
            GameManager.Instance.gameOver = true;
            GameManager.Instance.AfterGameScoreProcess();
        }
    }

    public void MessageFromServer(int sec)
    {
        TimeSync(sec);
    }

    public void StopTimer()
    {
        this.gamepause = true;
    }

    public void StartTimer()
    {
        this.gamepause = false;
    }

    public void ReduceTime(int s)
    {
        // Only sets the count; the labels refresh on the next TimeSync.
        this.Seconds = s;
    }
}
