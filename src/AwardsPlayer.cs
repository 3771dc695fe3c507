/*
 * Shows in-match award popups and the after-game award board for the local player. Gameplay code
 * calls the Show methods, which throttle each award kind and push task codes 2 to 7 onto
 * TaskQueue. UpdateCycle runs every half second and dequeues one code at a time. AssignContent
 * then fills the popup and raises that award's counter, and AWPlayer keeps the popup visible for
 * Duration seconds. The counters feed CalculateCurrentScore, the JSON summary from GetDataString,
 * and the end-of-match board that SetAwardsData opens by running the award list and XP bar
 * coroutines side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A P  W A R D S   P L A Y E R ^__^
/// </summary>
public class AwardsPlayer : MonoBehaviour
{
    /// <summary>
    /// Written to JSON by GetDataString and read back by both ExtractDataFromString overloads
    /// through JsonUtility, so its public field names are the JSON keys and renaming one changes
    /// the exchanged data.
    /// </summary>
    public class PlayerScore
    {
        public string PlayerName;
        public string PlayerId;
        public int shots = 0;
        public int goals = 0;
        public int saves = 0;
        public int Score = 0;
        public int team;
        public bool isMVP = false;
        public int ClientRtt;
    }

    public Image AwardImage;
    public Text AwardText;
    public Text AwardAmountText;
    public Animator AwardPlayer;
    public AudioSource AwardSoundPlayer;

    #region <-- SETTINGS -->
    [Header("SETTINGS")]
    public static float TimeThroseld = 3;
    /// <summary>
    /// Last event time per award kind, indexed by slot; the throttled Show methods use slots 2 to
    /// 6, and Start fills all seven slots with the load time.
    /// </summary>
    public static List<float> Timestamps = new List<float>();

    public Sprite GoalScore_S;
    public Sprite ShotOnGoalGoalScore_S;
    public Sprite FirstTouchScore_S;
    public Sprite ArialGoal_s;
    public Sprite ClearBall_S;
    public Sprite SaveGoal_s;

    /// <summary>
    /// Points per award kind: CalculateCurrentScore multiplies each by the matching _Count field,
    /// and AssignContent shows it as the "+ n" amount on the popup.
    /// </summary>
    public int GoalScore;
    public int ShotOnGoalGoalScore;
    public int FirstTouchScore;
    public int ArialGoal;
    public int ClearBall;
    public int SaveGoal;


    public int AssitGoalScore_Count;
    /// <summary>
    /// Counters are raised only in AssignContent, when a popup is actually shown, not when it is
    /// queued; throttled or refused events and codes still waiting in TaskQueue are not counted in
    /// any score.
    /// </summary>
    public int GoalScore_Count = 0;
    public int ShotOnGoalGoalScore_Count = 0;
    public int FirstTouchScore_Count = 0;
    public int ArialGoal_Count = 0;
    public int ClearBall_Count = 0;
    public int SaveGoal_Count = 0;

    /// <summary>
    /// While true, UpdateCycle dequeues nothing, so queued popups wait until it turns false.
    /// </summary>
    public bool isTraining = false;

    public float Duration;
    /// <summary>
    /// True from the moment UpdateCycle starts a popup until AWPlayer finishes, so only one popup
    /// is on screen at a time.
    /// </summary>
    public bool ExecutingTask = false;
    #endregion
    #region <--- Utilty Function -->
    //Get instance 
    public static AwardsPlayer _instance;
    public static AwardsPlayer AWP
    {
        get
        {
            return _instance;
        }
    }

    public PlayerScore PlayerSessionAwards;

    public float _ClearBallAwardDistance;
    public float _ShotOnBallAwardDistance;
    #endregion
    #region <--Awards- Management-->
    [Header("AwardManagement")]
    public Image _ProgressBarCurrent;
    public Image _ProgressBarProgressive;
    public Image _OurTeamImage;
    public Image _EnemyTeamImage;
    public Text _Heading;
    public Text _CurrentLevelTXT;
    public Text _NextLevelTXT;
    public Text _CurrentXp;
    public Text _OurText;
    public Text _EnemyText;

    [System.Serializable]
    public class AwardClass
    {
        public int ID;
        public GameObject AwardObject;
        public Text AwardText;
        public string name;
    }
    public List<AwardClass> Awards = new List<AwardClass>();


    private float _Pfillamount;



    public GameObject AfterGameScore;
    public GameObject LevelUpObject;

    public AudioSource _levelup;
    public AudioSource _ProgressTick;

    public Text _LevelUpText;


    float _CurrentScore;
    float _TargetScore;

    int CurrentLevel;
    int NextLevel;

    /// <summary>
    /// CalculateCurrentScore reads ismvp and iswinner for its 50 and 75 bonuses, while
    /// SetAwardsData's mvp and winner parameters only drive the award list, so the fields must be
    /// set on their own; isDraw only overrides the heading.
    /// </summary>
    public bool ismvp;
    public bool iswinner;
    public bool isDraw;

    /// <summary>
    /// Fills the after-game board with heading, team colours, scores and XP text, then starts the
    /// award list and XP bar coroutines together and hides the board 15 seconds later.
    /// </summary>
    public void SetAwardsData(bool mvp,bool winner,string EnemyScore,string OurScore,int ourteam,int level ,float score)
    {
        if (winner)
            _Heading.text = "" + LocalizationLang.Instance.DynamicString("VICTORY")+"";
        else
            _Heading.text = "" + LocalizationLang.Instance.DynamicString("DEFEAT") + "";

        // Checked after the win/loss heading, so a draw replaces either one.
        if (isDraw)
            _Heading.text = "" + LocalizationLang.Instance.DynamicString("DRAW") + "";

        // Team 0 shows our side in the hex colour and the enemy in blue; any other value swaps the
        // two colours.
        if (ourteam == 0)
        {
            _OurTeamImage.color = ProfileManager.Instance.HexToColor("FFB900FF");
            _EnemyTeamImage.color = Color.blue;
        }
        else
        {
            _OurTeamImage.color = Color.blue;
            _EnemyTeamImage.color = ProfileManager.Instance.HexToColor("FFB900FF");
        }

        _CurrentXp.text = ProfileManager.Instance.Pstats.PlayerScore + "xp";
        _OurText.text = OurScore;
        _EnemyText.text = EnemyScore;



        AfterGameScore.SetActive(true);
        StartCoroutine(AwardsPlayerIE(mvp,winner,EnemyScore,OurScore,ourteam));
        StartCoroutine(ProgressbarPlayer(level,score));
        Invoke("DisableAwardBoard", 15);

    }

    public void DisableAwardBoard()
    {
        AfterGameScore.SetActive(false);
    }


    /// <summary>
    /// After 1.5 seconds, animates the XP bar forward from the stored progress by the points earned
    /// this match, taken as a fraction of the score needed for level + 1.
    /// </summary>
    IEnumerator ProgressbarPlayer(int level, float currentscore)
    {

        yield return new WaitForSeconds(1.5f);

        float time = 0;



        _CurrentLevelTXT.text = "" + level + "";
        _NextLevelTXT.text = "" + (level + 1) + "";



        _ProgressBarCurrent.fillAmount = ProfileManager.Instance.GetCurrentFillAmount();
        _ProgressBarProgressive.fillAmount = ProfileManager.Instance.GetCurrentFillAmount();



        // Example: currentscore 100, match score 150 and next level score 500 give progress 0.5
        // and prgress1 0.2; with a fixed step of 0.02 the loop runs about 15 times.
        float TargetScore = currentscore + CalculateCurrentScore();
        float NextLevelScore = ProfileManager.Instance.GetNextLevelScore(level + 1);

        float progress = TargetScore / NextLevelScore;

        float prgress1 = currentscore / NextLevelScore;
        print(progress);
        print(prgress1);

        // prgress1 and the bar fill grow by the same step, so the bar advances by the earned
        // fraction, wrapping to zero when it fills.
        while (prgress1 < progress)
        {
            _ProgressBarProgressive.fillAmount += Time.fixedDeltaTime;

            // Image.fillAmount is clamped to 1. On reaching the top, both bars reset, the next
            // level numbers and level-up banner show for 2 seconds, and then ticking resumes while
            // the loop keeps counting from where it was.
            if (_ProgressBarProgressive.fillAmount == 1)
            {
                _ProgressBarCurrent.fillAmount = 0;
                _ProgressBarProgressive.fillAmount = 0;

                _CurrentLevelTXT.text = "" + (ProfileManager.Instance.Pstats.PlayerLevel + 1) + "";
                _NextLevelTXT.text = "" + (ProfileManager.Instance.Pstats.PlayerLevel + 2) + "";


                _ProgressTick.Stop();

                _LevelUpText.text = "" + (ProfileManager.Instance.Pstats.PlayerLevel + 1) + "";
                _levelup.Play();

                LevelUpObject.SetActive(true);

                yield return new WaitForSeconds(2);
                _ProgressTick.Play();
                _levelup.Stop();
                LevelUpObject.SetActive(false);
            }

            prgress1 += Time.fixedDeltaTime;

            // Each fill step waits six fixed steps, so filling a whole bar takes about six seconds
            // plus any level-up pause.
            yield return new WaitForSeconds(Time.fixedDeltaTime * 6);


        }


        _ProgressTick.Stop();

        // Refreshes the XP label from the profile once the animation ends.
        _CurrentXp.text = ProfileManager.Instance.Pstats.PlayerScore + "xp";


        yield return null;

    }

    /// <summary>
    /// Reveals award entries in list order, half a second apart; the delay applies to every entry,
    /// including ones left hidden and IDs outside 0 to 5.
    /// </summary>
    IEnumerator AwardsPlayerIE(bool mvp,bool winner,string EnemyScore,string OurScore,int ourteam)
    {

        foreach (AwardClass x in Awards)
        {

            switch (x.ID)
            {
                case 0:   // goal
                    if (GoalScore_Count > 0)
                    {
                        x.AwardText.text = "X "+GoalScore_Count;
                        x.AwardObject.SetActive(true);
                    }
                    break;
                case 1:   //shots on goal
                    if (ShotOnGoalGoalScore_Count > 0)
                    {
                        x.AwardText.text = "X " + ShotOnGoalGoalScore_Count;
                        x.AwardObject.SetActive(true);
                    }
                    break;
                case 2:   //saves
                    if (SaveGoal_Count > 0)
                    {
                        x.AwardText.text = "X " + SaveGoal_Count;
                        x.AwardObject.SetActive(true);
                    }
                    break;
                case 3:   //win match
                    if (winner)
                    {
                        x.AwardText.text = "+75xp";
                        x.AwardObject.SetActive(true);
                    }
                    break;
                case 4:   //mvp
                    if (mvp)
                    {
                        x.AwardText.text = "+50xp";
                        x.AwardObject.SetActive(true);
                    }
                    break;
                // ID 5 is always shown. It holds CalculateCurrentScore with its default argument,
                // so a non-winner's total includes the extra 25.
                case 5:

                    // total xp awards
                    x.AwardText.text = "" + CalculateCurrentScore() + "";
                    x.AwardObject.SetActive(true);

                    break;
            }

           yield return new WaitForSeconds(0.5f);
        }




        yield return null;
    }
    #endregion

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // All seven slots start at load time, so a throttled event within TimeThroseld seconds of
        // loading is not queued.
        Timestamps.Clear();
        for (int i = 0; i < 7; i++)
        {
            Timestamps.Add(Time.timeSinceLevelLoad);
        }

        // Polls the popup queue every half second.
        InvokeRepeating("UpdateCycle", 0.0f, 0.5f);
        // Any exception from hiding or destroying the banner is swallowed, so Start always
        // finishes.
        try
        {
            AdmobManager.bannerView.Hide();
            AdmobManager.Instance.DestroyBanerAd();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Starts at most one popup per call, and only when none is running, a code is waiting and the
    /// player is not in training.
    /// </summary>
    void UpdateCycle()
    {
        if (ExecutingTask == false && TaskQueue.Count>0 && isTraining==false)
        {
            ExecutingTask = true;
            AssignContent(TaskQueue.Dequeue());
            StartCoroutine(AWPlayer());
        }
    }

    /// <summary>
    /// Queues code 3 unless the last shot on goal came within TimeThroseld seconds or more than
    /// three codes are waiting. A throttled event still refreshes the timestamp, so a steady stream
    /// keeps extending the window. A full queue returns before the timestamp is refreshed.
    /// </summary>
    public void ShowShotONGoal()
    {

        if (Time.timeSinceLevelLoad - Timestamps[2] > TimeThroseld)
        {
            if (TaskQueue.Count > 3)
            {
                return;
            }
            TaskQueue.Enqueue(3);
        }
        else
        {

        }

        Timestamps[2] = Time.timeSinceLevelLoad;

    }

    /// <summary>
    /// Goals skip both the throttle and the queue limit, so every goal is queued.
    /// </summary>
    public void ShowGoal()
    {
        TaskQueue.Enqueue(2);

    }

    /// <summary>
    /// Same throttle and queue limit as ShowShotONGoal, using slot 3 and code 4.
    /// </summary>
    public void ShowFirstTouch()
    {
        if (Time.timeSinceLevelLoad - Timestamps[3] > TimeThroseld)
        {
            if (TaskQueue.Count > 3)
            {
                return;
            }
            TaskQueue.Enqueue(4);
        }
        else
        {

        }

        Timestamps[3] = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Same throttle and queue limit as ShowShotONGoal, using slot 4 and code 5.
    /// </summary>
    public void ShowAreialGoals()
    {
        if (Time.timeSinceLevelLoad - Timestamps[4] > TimeThroseld)
        {
            if (TaskQueue.Count > 3)
            {
                return;
            }
            TaskQueue.Enqueue(5);
        }
        else
        {

        }

        Timestamps[4] = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Same throttle and queue limit as ShowShotONGoal, using slot 5 and code 6.
    /// </summary>
    public void ShowClearBall()
    {
        if (Time.timeSinceLevelLoad - Timestamps[5] > TimeThroseld)
        {
            if (TaskQueue.Count > 3)
            {
                return;
            }
            TaskQueue.Enqueue(6);
        }
        else
        {


        }
        Timestamps[5] = Time.timeSinceLevelLoad;

    }

    /// <summary>
    /// Same throttle and queue limit as ShowShotONGoal, using slot 6 and code 7.
    /// </summary>
    public void ShowSaveGoal()
    {
        if (Time.timeSinceLevelLoad - Timestamps[6] > TimeThroseld)
        {
            if (TaskQueue.Count > 3)
            {
                return;
            }
            TaskQueue.Enqueue(7);
        }
        else
        {

        }

        Timestamps[6] = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// The 2 is only an initial capacity. The throttled Show methods refuse to enqueue while more
    /// than three codes wait, but ShowGoal can push past that.
    /// </summary>
    public Queue<int> TaskQueue = new Queue<int>(2);

    /// <summary>
    /// Maps a task code to its sprite, localized label and point amount, and raises that kind's
    /// counter. Codes other than 2 to 7 change nothing, though UpdateCycle still plays the popup
    /// with its previous content.
    /// </summary>
    void AssignContent(int task)
    {
        switch (task)
        {
            case 2:
                AwardImage.sprite = GoalScore_S;
                AwardText.text = "" + LocalizationLang.Instance.DynamicString("Goal") + "";
                AwardAmountText.text = "+ " + GoalScore + "";
                GoalScore_Count += 1;
                break;
            case 3:

                AwardImage.sprite = ShotOnGoalGoalScore_S;
                AwardText.text = "" + LocalizationLang.Instance.DynamicString("Shot On Goal") + "";
                AwardAmountText.text = "+ " + ShotOnGoalGoalScore + "";
                ShotOnGoalGoalScore_Count += 1;

                break;
            case 4:

                AwardImage.sprite = FirstTouchScore_S;
                AwardText.text = "" + LocalizationLang.Instance.DynamicString("First Touch") + "";

                AwardAmountText.text = "+ " + FirstTouchScore + "";

                FirstTouchScore_Count += 1;

                break;
            case 5:

                AwardImage.sprite = ArialGoal_s;
                AwardText.text = "" + LocalizationLang.Instance.DynamicString("ArialHit") + "";
                AwardAmountText.text = "+ " + ArialGoal + "";
                ArialGoal_Count += 1;
                break;
            case 6:
                AwardImage.sprite = ClearBall_S;
                AwardText.text = "" + LocalizationLang.Instance.DynamicString("ClearBall") + "";
                AwardAmountText.text = "+ " + ClearBall + "";
                ClearBall_Count += 1;
                break;
            case 7:
                AwardImage.sprite = SaveGoal_s;

                AwardText.text = "" + LocalizationLang.Instance.DynamicString("Save") + "";
                AwardAmountText.text = "+ " + SaveGoal + "";
                SaveGoal_Count += 1;
                break;

        }
    }
   

    void DisableGameObject()
    {
        AwardImage.transform.gameObject.SetActive(false);
        AwardText.transform.gameObject.SetActive(false);
        AwardAmountText.transform.gameObject.SetActive(false);
    }

    void EnableGameObject()
    {
        AwardImage.transform.gameObject.SetActive(true);
        AwardText.transform.gameObject.SetActive(true);
        AwardAmountText.transform.gameObject.SetActive(true);
    }

    void PlayEffects()
    {
        AwardPlayer.Play(0);
        AwardSoundPlayer.Play();
    }

    /// <summary>
    /// Shows the popup and plays its animation and sound. After Duration seconds it hides the popup
    /// and lets UpdateCycle start the next one.
    /// </summary>
    IEnumerator AWPlayer()
    {
        ExecutingTask = true;
        EnableGameObject();
        PlayEffects();
        yield return new WaitForSeconds(Duration);
        DisableGameObject();
        ExecutingTask = false;
    }



    #region Static Management Section ###########################################-------------------------
    /// <summary>
    /// Builds this player's JSON summary, with aerial hits counted as shots and Score from
    /// CalculateCurrentScore(1), which leaves out the 25 non-winner bonus. In a local network game
    /// the id, team and round-trip time come from Wlan_management; otherwise the Photon player ID
    /// is used and team and ClientRtt stay 0.
    /// </summary>
    public string GetDataString()
    {
        PlayerScore ps = new PlayerScore();
        ps.saves = SaveGoal_Count;
        ps.shots = ShotOnGoalGoalScore_Count;
        ps.shots += ArialGoal_Count;
        ps.goals = GoalScore_Count;
        ps.Score = CalculateCurrentScore(1);
        ps.PlayerName = ProfileManager.Instance.Pstats.PlayerName;
        if (SelectGameType.Instance._ISlocalGame)
        {
            ps.PlayerId = Wlan_management.Instance.Mplayer.PlayerIp;
            ps.team = Wlan_management.Instance.Mplayer.PlayerTeam;
            ps.ClientRtt = Wlan_management.Instance.myClient.GetRTT();
        }      
        else
            ps.PlayerId = PhotonNetwork.player.ID + "";       
        return JsonUtility.ToJson(ps);
    }

    /// <summary>
    /// Parses JSON produced by GetDataString and returns the name, id and counts as strings.
    /// </summary>
    public void ExtractDataFromString(string InputJasonData,out string Name, out string Pid, out string Goals,out string Saves, out string Shots)
    {
        PlayerScore ps = JsonUtility.FromJson<PlayerScore>(InputJasonData);
        Name = ps.PlayerName;
        Pid = ps.PlayerId;
        Goals = ps.goals + "";
        Saves = ps.saves + "";
        Shots = ps.shots + "";
    }

    /// <summary>
    /// Shorter overload that returns only saves, shots and total score as strings.
    /// </summary>
    public void ExtractDataFromString(string InputJasonData, out string Saves, out string Shots, out string Score)
    {
        PlayerScore ps = JsonUtility.FromJson<PlayerScore>(InputJasonData);        
        Saves = ps.saves + "";
        Shots = ps.shots + "";
        Score = ps.Score + "";
    }

    /// <summary>
    /// Sums points times count for each kind, then adds 50 if ismvp and 75 if iswinner; a
    /// non-winner gets 25 only when final is left at 99. Example: 2 goals worth 100 each, 1 save
    /// worth 50, ismvp true and iswinner false give 200 + 50 + 50 + 25 = 325, or 300 with final 1.
    /// </summary>
    public int CalculateCurrentScore(int final = 99)
    {
        int result = 0;
        result = GoalScore_Count * GoalScore;
        result += ShotOnGoalGoalScore * ShotOnGoalGoalScore_Count;
        result += ArialGoal * ArialGoal_Count;       
        result += ClearBall * ClearBall_Count;
        result += SaveGoal * SaveGoal_Count;
        result += FirstTouchScore * FirstTouchScore_Count;

        if (ismvp)
        {
            result += 50;
        }
        if (iswinner)
        {
            result += 75;
        }
        else if(final == 99)
        {
            result += 25;
        }
            return result;
    }

    #endregion

}
