/*
 * Tracks both team scores and writes them into two score texts. Awake swaps those text references
 * for a team-1 player, and Start caches the goalposts and power-ups in the scene, which later
 * calls rely on. Both goal methods add a point and register a normal or wrong goal. DoGoal also
 * broadcasts the goal, while CmdServerGoal plays goal effects, stores the scorer name and raises
 * the goal event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerHandle : MonoBehaviour
{
    public static ServerHandle _instance;
    public Text BTscore;
    public Text OTscore;

    public Image AlternetImage;
    public Sprite AlternetScoreCard;

    public int BlueTeamScore = 0;
    public int OrangeTeamScore = 0;

    private GoalPost[] GoalPosts;
    private powerupID[] Pows;
    public string ScorerName = string.Empty;

    public static ServerHandle Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;

        // Swaps the label references for a team-1 player so each count lands in the other slot.
        if (Wlan_management.Instance.Mplayer.PlayerTeam == 1)
        {
            Text tempTxt = BTscore;
            BTscore = OTscore;
            OTscore = tempTxt;
        }
    }

    private void Start()
    {
        GoalPosts = FindObjectsOfType<GoalPost>();
        Pows = FindObjectsOfType<powerupID>();
    }

    public void DoGoal(int goalpostid, int playerteamid, string playername)
    {
        Wlan_management.Instance.SendGoal(goalpostid, playerteamid, playername);

        // Goalpost 0 adds to orange; any other id adds to blue.
        int i = (goalpostid == 0) ? OrangeTeamScore++ : BlueTeamScore++;

        // Equal goalpost and team ids register a normal goal; any other pair registers a wrong
        // goal.
        if (goalpostid == playerteamid)
        {
            Wlan_management.Instance.RegisterGoalByName(playername);
        }
        else
        {
            Wlan_management.Instance.RegisterWrongGoalByName(playername);
        }

        SetScoreToText();
    }

    public void CmdServerGoal(int GoalpostId,int PlayerTeam,string PlayerName)
    {
        foreach (GoalPost Item in GoalPosts)
        {
            // Plays the effect on every goalpost whose TeamId equals the scorer's team.
            if (Item.TeamId == PlayerTeam)
            {
                Item.GoalEffect();
            }
        }

        int i = (GoalpostId == 0) ? OrangeTeamScore++ : BlueTeamScore++;

        if (PlayerTeam == GoalpostId)
        {
            Wlan_management.Instance.RegisterGoalByName(PlayerName);
        }
        else
        {
            Wlan_management.Instance.RegisterWrongGoalByName(PlayerName);
        }

        ScorerName = PlayerName;
        SetScoreToText();
        GameManager.Instance.EventGoal();
    }

    protected void SetScoreToText()
    {
        this.BTscore.text = BlueTeamScore + string.Empty;
        this.OTscore.text = OrangeTeamScore + string.Empty;
    }

    public void ReactivePowerUP(int id)
    {
        foreach (powerupID Item in Pows)
        {
            // Re-enables the collider of every cached power-up with this id.
            if (Item.UniqueId == id)
            {
                Item.EnableCollider();
            }
        }
    }

    public int ReturnWinnerTeam()
    {
        // A tie goes to 1, e.g. 2–2 returns 1.
        int spr = (OrangeTeamScore > BlueTeamScore) ? 0 : 1;
        return spr;
    }
}
