/*
 * Runs one online match over Photon. Awake snapshots and sorts the room's players and settles the
 * local spawn slot. Start spawns the local car, starts the repeating score and ball checks, then
 * waits until every player reports being in game (or about ten seconds pass) before the ball
 * spawns and the countdown unpauses play. A goal runs a five-second coroutine that pauses play,
 * respawns the car and ball and replays the countdown. When TimeOver runs, results go into the
 * saved profile, networked objects are destroyed and, 22 seconds later, the master client loads
 * scene 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class GameManagerOnline : Photon.MonoBehaviour
{
    static GameManagerOnline _instance;
    /// <summary>
    /// Returns whatever Awake last stored; the null branch does nothing, so this is null until
    /// Awake has run.
    /// </summary>
    public static GameManagerOnline Instance
    {
        get
        {
            if (_instance == null)
            {
            }
            return _instance;
        }
    }


    #region Public Vars	
    /// <summary>
    /// Set by TeamExistCheck. Once true, BallSpawn, CarSpawn, RespawnCar and Goal do nothing and
    /// ScoreBoardUpdate stops publishing SCORES.
    /// </summary>
    [HideInInspector]
    public bool gameOver = false;
    [HideInInspector]
    public bool ballCam = true;
    /// <summary>
    /// Starts true. GameStarting clears it at "GO" and GoalDone sets it again five seconds after a
    /// goal.
    /// </summary>
    [HideInInspector]
    public bool gamePause = true;

    [HideInInspector]
    public string BallName;
    /// <summary>
    /// Found by the "Ball" tag after each BallSpawn; on a non-master client it can be null if the
    /// networked ball has not arrived yet.
    /// </summary>
    public GameObject Ball;
    public GameObject PlayerCar;

    /// <summary>
    /// One entry per player, built in LateStart and matched to players by their ID as a string;
    /// GetPlayerImage fills in the sprites later.
    /// </summary>
    public List<QuadatecPlayer> BitPlayers = new List<QuadatecPlayer>();

    [Serializable]
    public class QuadatecPlayer
    {
        /// <summary>
        /// The Photon actor ID as text, e.g. "3", compared against ID + string.Empty in the
        /// scoreboard.
        /// </summary>
        public string PlayerUID;
        public string PPURL;
        public Sprite PlayerProfile;

        public QuadatecPlayer(string pluid, string url)
        {
            PlayerUID = pluid;
            PPURL = url;
        }
    }

    //Buffers
    [HideInInspector]
    public List<PhotonPlayer> buffered_Players = new List<PhotonPlayer>();
    #endregion Public Vars


    #region Serialized Vars
    /// <summary>
    /// Indexed by PlayerSelectedCar - 1, so a selection of 1 picks Cars[0].
    /// </summary>
    [SerializeField]
    GameObject[] Cars;
    /// <summary>
    /// Indexed by PlayerSpawnPosition, which RespawnCar cycles through 0, 1 and 2.
    /// </summary>
    [SerializeField]
    Transform[] orangeSpawn;
    [SerializeField]
    Transform[] purpleSpawn;
    [SerializeField]
    Image[] teamImages;
    [SerializeField]
    public Sprite[] purpleTeamSprites;
    [SerializeField]
    AudioClip[] clips;
    [SerializeField]
    GameObject scoreBoardPanel;
    [SerializeField]
    GameObject matchOverScoreBoardPanel;
    [SerializeField]
    GameObject quitPanel;

    [SerializeField]
    Text txt_orangeTeamScore;
    [SerializeField]
    Text txt_purpleTeamScore;

    [SerializeField]
    TextMesh[] txtmesh_orangeDisplayScore;
    [SerializeField]
    TextMesh[] txtmesh_purpleDisplayScore;

    [SerializeField]
    Text txt_orangeTotalScore;
    [SerializeField]
    Text txt_purpleTotalScore;

    [SerializeField]
    RectTransform scoreInfoHolder;
    [SerializeField]
    GameObject scorePrefab;

    [SerializeField]
    RectTransform orangeScoreInfoHolder;
    [SerializeField]
    RectTransform purpleScoreInfoHolder;
    [SerializeField]
    GameObject matchOverScorePrefab;
    [SerializeField]
    Sprite orangeCar;
    [SerializeField]
    Sprite purpleCar;
    [SerializeField]
    Sprite orangeWin;
    [SerializeField]
    Sprite purpleWin;
    [SerializeField]
    Sprite matchDraw;

    [SerializeField]
    Font crossedFont;

    [SerializeField]
    GameObject countDown;
    /// <summary>
    /// Read from the local player's "spawn" property in Awake, possibly moved to avoid a teammate,
    /// then advanced on each respawn.
    /// </summary>
    private int PlayerSpawnPosition;
    private GameChat gameChatObject;

    [SerializeField]
    GameObject notification;
    [SerializeField]
    Sprite[] sprt_not;

    [SerializeField]
    Image img_sound;
    [SerializeField]
    Sprite[] sprt_sound;

    [SerializeField]
    Text[] txt_earnmoney;
    #endregion Serialized Vars


    #region Private Vars
    /// <summary>
    /// Taken from the ball prefab's collider so the ball spawns at height BallRadius above the
    /// centre.
    /// </summary>
    private float BallRadius;
    private AudioSource AudioSourceObject;
    /// <summary>
    /// Both handles are kept so TimeOver can stop a countdown or goal reset that is still running;
    /// each stop is wrapped in try/catch.
    /// </summary>
    IEnumerator gameStart;
    IEnumerator goal;
    /// <summary>
    /// Makes Goal count once per goal: set on the first call and cleared only when the next
    /// countdown reaches "GO".
    /// </summary>
    private bool ballInstance = false;


    public class NotificationInfo
    {
        public string n_message = string.Empty;
        public float n_time = 0;
    }


    /// <summary>
    /// Non-generic queue of NotificationInfo, so items are cast back when dequeued.
    /// </summary>
    Queue Not_Queue = new Queue();
    /// <summary>
    /// Drains the queue, showing each message for its n_time seconds. When the queue is empty it
    /// clears ntf_counter, so the next GenerateNotification starts a fresh run.
    /// </summary>
    IEnumerator NotificationHelper()
    {

        while (Not_Queue.Count > 0)
        {
            var nfi = (NotificationInfo)Not_Queue.Dequeue();

            // The last character of each message is a marker, upper-cased with the message: "o"
            // picks the first notification sprite, "p" the second, anything else the third. It is
            // always stripped before display, so callers must append one, and an empty message
            // would throw here.
            if (nfi.n_message.Substring(nfi.n_message.Length - 1) == "O")
            {
                notification.GetComponent<Image>().sprite = sprt_not[0];
            }
            else if (nfi.n_message.Substring(nfi.n_message.Length - 1) == "P")
            {
                notification.GetComponent<Image>().sprite = sprt_not[1];
            }
            else
            {
                notification.GetComponent<Image>().sprite = sprt_not[2];
            }


            nfi.n_message = nfi.n_message.Remove(nfi.n_message.Length - 1);
            // Switching the object off and on makes whatever runs on enable fire again for each
            // message, even if it was already showing.
            notification.SetActive(false);
            notification.transform.GetChild(0).gameObject.GetComponent<Text>().text = nfi.n_message;
            notification.SetActive(true);
            yield return new WaitForSeconds(nfi.n_time);
            // Only the text is cleared after the wait; the object stays active until the next
            // message toggles it.
            notification.transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty;
        }
        ntf_counter = false;
    }

    /// <summary>
    /// True while a NotificationHelper run is in progress.
    /// </summary>
    bool ntf_counter = false;
    string gameData;
    string[] splitArray;
    /// <summary>
    /// The last parsed ping. The colour thresholds in CreateScoreBoard read it for the current row.
    /// </summary>
    int ping;
    bool orngTeamExist = true;
    bool prpleTeamExist = true;
    /// <summary>
    /// "Orange", "Purple" or "Draw", set by CalculateMvp from the room scores; empty until then.
    /// </summary>
    string winningTeam = string.Empty;

    private AudioSource Asource;

    public GameObject WaitingForPlayers;

    #endregion Private Vars

    #region Singleton
    /// <summary>
    /// Set by GoalDone. While it is true, BallValidation no longer replaces a missing ball.
    /// </summary>
    public bool _GoalDone = false;
    #endregion

    #region MonoBehaviour Functions
    void Awake()
    {

        _instance = this;
        // Lets the Photon connection survive about five seconds while the app is in the
        // background.
        PhotonNetwork.BackgroundTimeout = 5f;
        WaitingForPlayers.SetActive(true);
        BallName = "BallOnline";

        // The prefab is loaded only to read its radius; its name must match the one BallSpawn
        // instantiates.
        GameObject BallInfo = Resources.Load(BallName, typeof(GameObject)) as GameObject;

        BallRadius = BallInfo.GetComponent<SphereCollider>().radius;

        gameChatObject = FindObjectOfType<GameChat>().GetComponent<GameChat>();

        //To buffer player list and set their own values
        buffered_Players = new List<PhotonPlayer>(PhotonNetwork.playerList);
        // Sorted by actor ID so every client builds the roster in the same order.
        buffered_Players.Sort((x, y) => x.ID.CompareTo(y.ID));
        foreach (var p in buffered_Players)
        {
            // Resets the per-match flags and seeds goal from the current score; orange means the
            // red team.
            p.leftGame = false;
            p.mvp = false;
            p.goal = p.GetScore();

            if (p.GetTeam() == PunTeams.Team.red)
                p.orange = true;
            else
                p.orange = false;
        }

        // Spawn indexes already claimed by the local player's teammates.
        List<int> StartPostions = new List<int>();

        int orangeteamcount = 0;
        int purpleteamcount = 0;

        foreach (var p in PhotonNetwork.playerList)
        {
            if (p.GetTeam() == PhotonNetwork.player.GetTeam() && !p.IsLocal)
            {
                // Every teammate must carry a numeric "spawn" property: a missing one becomes an
                // empty string, which int.Parse rejects.
                StartPostions.Add(int.Parse(p.CustomProperties["spawn"] + string.Empty));
            }

            if (p.GetTeam() == PunTeams.Team.blue)
                purpleteamcount++;
            else
                orangeteamcount++;
        }
        PlayerSpawnPosition = int.Parse(PhotonNetwork.player.CustomProperties["spawn"] + string.Empty);
        // Two teammates may share a spawn index. The one with the lower actor ID keeps it; the other
        // moves to slot 1 when there is one other teammate, or slot 2 when there are two.
        if (StartPostions.Contains(PlayerSpawnPosition) && PhotonNetwork.playerList.Any(p => p.GetTeam() == PhotonNetwork.player.GetTeam() && p.ID < PhotonNetwork.player.ID && p.CustomProperties["spawn"] + string.Empty == PlayerSpawnPosition + string.Empty))
        {
            // Example: local ID 4 and teammate ID 2 both have spawn 0, so StartPostions is {0},
            // the count is 1, and the local car moves to slot 1. With three or more other
            // teammates the shared slot stays.
            if (StartPostions.Count == 1)
            {
                PlayerSpawnPosition = 1;
            }
            else if (StartPostions.Count == 2)
            {
                PlayerSpawnPosition = 2;
            }
        }
        AudioSourceObject = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Keeps buffered_Players in step with the room: newcomers are appended, and one disconnected
    /// player not flagged leftGame is dropped per call. The break is needed because removing an
    /// item invalidates the foreach enumerator. Any exception is swallowed and the roster is left
    /// as it was.
    /// </summary>
    void SyncPlayers()
    {
        try
        {
            //Add new Player
            foreach (var p in PhotonNetwork.playerList)
            {
                if (!buffered_Players.Contains(p))
                    buffered_Players.Add(p);
            }

            //Remove disconnected Player; one who left the match stays on the board with their goals
            var l_Playerlist = PhotonNetwork.playerList.ToList();
            foreach (var p in buffered_Players)
            {
                if (!l_Playerlist.Contains(p) && !p.leftGame)
                {
                    buffered_Players.Remove(p);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    #endregion MonoBehaviour Functions


    #region Fun Car Function
    /// <summary>
    /// Hides every button in AfterGameDisableButtons once the match is over.
    /// </summary>
    public void DisableButtons()
    {
        foreach (var button in AfterGameDisableButtons)
        {
            button.gameObject.SetActive(false);
        }
    }

    Cloth[] CarFlags;
    /// <summary>
    /// Searches the scene for every Cloth on each call. Goal passes 1 and GameStarting passes 0 at
    /// "GO".
    /// </summary>
    public void FlagCare(int damping)
    {
        CarFlags = FindObjectsOfType<Cloth>();

        foreach (var flag in CarFlags)
        {
            flag.damping = damping;
        }
    }



    /// <summary>
    /// Upper-cases the message before queueing, which is why the marker check compares "O" and "P".
    /// Only a call made while no run is active starts the coroutine; later calls just enqueue.
    /// </summary>
    public void GenerateNotification(string message, float time)
    {
        message = message.ToUpper();
        NotificationInfo nfi = new NotificationInfo();
        nfi.n_message = message;
        nfi.n_time = time;
        Not_Queue.Enqueue(nfi);

        if (!ntf_counter)
        {
            ntf_counter = true;
            StartCoroutine(NotificationHelper());
        }
    }
    #endregion


    #region Fun Car Function


    // Use this for initialization
    void Start()
    {
        // A failure to dismiss ads must not stop the match from starting.
        try
        {
            AdmobManager.Instance.DestroyInsterAds();
        }
        catch (Exception ex)
        {

        }

        // Publishes the in-game flag that WaitForPlayers polls on every client.
        PhotonNetwork.player.SetCustomProperties(RoomProp.CustomPropSet("PlayerInGame", "game"));

        // Depends on Awake having already settled PlayerSpawnPosition.
        CarSpawn();

        InvokeRepeating("TeamScoreUpdate", 0f, 1f);
        InvokeRepeating("ScoreBoardUpdate", 0f, 1f);
        // The ball check starts after 10 seconds and repeats every 6.
        InvokeRepeating("BallValidation", 10, 6f);

        Invoke("LateStart", 3);



        // Marked as left and saved now; MatchOverScoreBoard clears it, so a profile saved
        // mid-match still reads as a left match.
        ProfileManager.Instance.Pstats._IsPlayerLeftMatch = true;
        ProfileManager.Instance.SaveGame();


        StartCoroutine(WaitForPlayers());

        ExitGames.Client.Photon.Hashtable Roomprop = new ExitGames.Client.Photon.Hashtable() { { "isReady", false } };
        PhotonNetwork.player.SetCustomProperties(Roomprop);
    }


    /// <summary>
    /// Polls every 0.5 s until every player's "PlayerInGame" is "game". After 21 polls, about 10.5
    /// s, it starts anyway. It then hides the waiting panel, spawns the ball and runs the
    /// countdown.
    /// </summary>
    IEnumerator WaitForPlayers()
    {
        int PlayerCount = buffered_Players.Count;
        int PlayerNotReadyCount = 0;
        bool canstart = false;

        int MaxCycle = 0;

        while (!canstart)
        {
            MaxCycle++;
            canstart = false;
            PlayerNotReadyCount = 0;
            foreach (var p in PhotonNetwork.playerList)
            {
                if (p.CustomProperties["PlayerInGame"] + string.Empty != "game")
                    PlayerNotReadyCount++;

                if (PlayerNotReadyCount == 0)
                    canstart = true;
                else
                    canstart = false;
            }
            // Timeout so one stalled client cannot hold the match forever.
            if (MaxCycle > 20)
                canstart = true;
            yield return new WaitForSeconds(0.5f);
        }
        WaitingForPlayers.SetActive(false);
        BallSpawn();
        gameStart = GameStarting();
        StartCoroutine(gameStart);

        yield return null;
    }


    /// <summary>
    /// Runs once, three seconds after Start. It adds a BitPlayers entry for each player, then
    /// starts a download only for players whose "PPURL" is not empty.
    /// </summary>
    void LateStart()
    {
        foreach (var p in PhotonNetwork.playerList)
        {
            BitPlayers.Add(new QuadatecPlayer(p.ID + string.Empty, p.CustomProperties["PPURL"] + string.Empty));
        }

        foreach (var p in PhotonNetwork.playerList)
        {
            if (p.CustomProperties["PPURL"] + string.Empty != string.Empty)
            {
                StartCoroutine(GetPlayerImage(p.CustomProperties["PPURL"] + string.Empty, p.ID + string.Empty));
            }
        }
    }

    /// <summary>
    /// Waits half a second, downloads the image and, if there was no error, turns the whole texture
    /// into a sprite pivoted at its bottom-left corner. The sprite goes to the entry whose UID
    /// matches. On an error the profile stays null and the scoreboard keeps the prefab's picture.
    /// </summary>
    IEnumerator GetPlayerImage(string url, string PlayerId)
    {
        yield return new WaitForSeconds(0.5f);
        WWW www = new WWW(url);

        while (!www.isDone)
        {
            yield return null;
        }
        if (www.error == null)
        {
            Sprite spd = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
            foreach (var p in BitPlayers)
            {
                if (PlayerId == p.PlayerUID)
                {
                    p.PlayerProfile = spd;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
        www.Dispose();
    }

    /// <summary>
    /// Master client only. Each check that finds no "Ball"-tagged object raises the counter; it is
    /// reset only when it reaches 2 and respawns the ball, so two empty checks in all, at least 6 s
    /// apart, bring a new ball.
    /// </summary>
    public void BallValidation()
    {
        if (PhotonNetwork.isMasterClient && !_GoalDone)
        {
            var arr = GameObject.FindGameObjectsWithTag("Ball");
            if (arr.Length == 0)
            {
                balllostcounter++;

                if (balllostcounter == 2)
                {
                    balllostcounter = 0;
                    BallSpawn();
                }
            }
        }
    }

    int balllostcounter = 0;
    /// <summary>
    /// Build index 1 is the scene MatchOver and OnLeftRoom load, so nothing spawns there. The
    /// master creates a room-owned ball; every client then looks it up by tag.
    /// </summary>
    void BallSpawn()
    {
        if (
            SceneManager.GetActiveScene().buildIndex != 1 && !gameOver
            )
        {

            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.InstantiateSceneObject(BallName, new Vector3(0f, BallRadius, 0f), Quaternion.identity, 0, null);
            Ball = GameObject.FindGameObjectWithTag("Ball");
        }
    }

    /// <summary>
    /// Red-team players use orangeSpawn and all others purpleSpawn, at PlayerSpawnPosition; the car
    /// is turned to face the centre.
    /// </summary>
    void CarSpawn()
    {
        if (
            SceneManager.GetActiveScene().buildIndex != 1 && !gameOver
            )
        {

            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                PlayerCar = PhotonNetwork.Instantiate(Cars[ProfileManager.Instance.Pstats.PlayerSelectedCar - 1].name, orangeSpawn[PlayerSpawnPosition].position, Quaternion.identity, 0);
            }
            else
            {
                PlayerCar = PhotonNetwork.Instantiate(Cars[ProfileManager.Instance.Pstats.PlayerSelectedCar - 1].name, purpleSpawn[PlayerSpawnPosition].position, Quaternion.identity, 0);
            }
            PlayerCar.transform.LookAt(Vector3.zero);
            // The local car goes by "Player" (ball, boost pads and goals look for that name) and the camera follows it.
            PlayerCar.name = "Player";
            Camera.main.GetComponent<RLCamera>().target = PlayerCar.transform;
        }
    }

    /// <summary>
    /// Moves the existing car instead of recreating it. The controller stays disabled until
    /// GameStarting re-enables it at "GO".
    /// </summary>
    void RespawnCar()
    {
        if (
            SceneManager.GetActiveScene().buildIndex != 1 && !gameOver
            )
        {

            PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
            PlayerCar.GetComponent<FunCarController>().enabled = false;

            // Cycles the slot 0 → 1 → 2 → 0, e.g. a car last at slot 2 returns at slot 0.
            if (PlayerSpawnPosition > 1)
                PlayerSpawnPosition = 0;
            else
                PlayerSpawnPosition++;

            PlayerCar.GetComponent<Rigidbody>().velocity = Vector3.zero;
            PlayerCar.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                PlayerCar.transform.position = orangeSpawn[PlayerSpawnPosition].position;
            }
            else
            {
                PlayerCar.transform.position = purpleSpawn[PlayerSpawnPosition].position;
            }
            PlayerCar.transform.LookAt(Vector3.zero);
        }
    }

    #endregion Fun Car Function


    #region Core Fun

    public void ChangeCamera()
    {
        if (ballCam)
        {
            ballCam = false;
        }
        else
        {
            ballCam = true;
        }
    }


    //Check if game is Restarting
    IEnumerator GameStarting()
    {

        AudioSourceObject.clip = clips[0];
        AudioSourceObject.pitch = 0.8f;
        AudioSourceObject.Play();
        // Refills boost before the countdown so every kickoff starts with the same amount.
        PlayerCar.gameObject.GetComponent<FunCarController>().BoostRefill(2f);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "3";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1f);

        AudioSourceObject.pitch = 0.8f;
        AudioSourceObject.Play();
        countDown.SetActive(false);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "2";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1f);
        AudioSourceObject.pitch = 0.8f;
        AudioSourceObject.Play();
        countDown.SetActive(false);
        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = "1";
        countDown.SetActive(true);
        yield return new WaitForSeconds(1f);
        AudioSourceObject.clip = clips[1];
        AudioSourceObject.pitch = 1.5f;
        AudioSourceObject.Play();
        countDown.SetActive(false);

        countDown.transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty + LocalizationLang.Instance.DynamicString("GO") + string.Empty;


        countDown.SetActive(true);

        FlagCare(0);
        gamePause = false;
        ballInstance = false;

        PlayerCar.GetComponent<FunCarController>().enabled = true;

        yield return new WaitForSeconds(1f);

        countDown.SetActive(false);

        if (Ball)
            Ball.GetComponent<SphereCollider>().enabled = true;
    }

    #endregion Core Fun


    #region Player Functions

    /// <summary>
    /// Ignored after the match ends or while a goal is already being handled; the scoreboard
    /// refresh runs right away.
    /// </summary>
    public void Goal()
    {
        if (!ballInstance && !gameOver)
        {
            ballInstance = true;
            ScoreBoardUpdate();
            goal = GoalDone();
            StartCoroutine(goal);
            FlagCare(1);

            BITANALYZE("INGAME", "GOALEVENT", "GOAL" + System.DateTime.Now.ToString());
        }

    }

    /// <summary>
    /// Five seconds after a goal it pauses play, puts the car back, spawns a ball and restarts the
    /// countdown.
    /// </summary>
    IEnumerator GoalDone()
    {
        _GoalDone = true;
        yield return new WaitForSeconds(5f);
        gamePause = true;
        RespawnCar();
        BallSpawn();
        gameStart = GameStarting();
        StartCoroutine(gameStart);
    }

    /// <summary>
    /// Tallies results before anything is destroyed, then stops pending resets, refreshes scores
    /// and schedules MatchOver for 22 s later. The master destroys all networked objects; each
    /// client also destroys its own car.
    /// </summary>
    public void TimeOver()
    {

        MatchOverScoreBoard();
        try { StopCoroutine(goal); } catch (Exception ex) { }
        try { StopCoroutine(gameStart); } catch (Exception ex) { }
        ScoreBoardUpdate();
        Invoke("MatchOver", 22f);

        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.DestroyAll();
        }
        PhotonNetwork.Destroy(PlayerCar.GetComponent<PhotonView>());
        // No ball is here before the first spawn has arrived or while a goal is being reset.
        if (GameManagerOnline.Instance.Ball)
            PhotonNetwork.Destroy(GameManagerOnline.Instance.Ball.GetComponent<PhotonView>());
    }



    /// <summary>
    /// Only the master loads the lobby scene.
    /// </summary>
    void MatchOver()
    {

        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.LoadLevel(1);
    }

    /// <summary>
    /// Photon callback after leaving the room, e.g. through Quit; it loads scene 1 locally.
    /// </summary>
    void OnLeftRoom()
    {
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Flags the player as left so SyncPlayers keeps their row and goals, refreshes the board, then
    /// checks whether a team has emptied.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        foreach (var p in buffered_Players)
        {
            if (player == p)
            {
                p.leftGame = true;
            }
        }

        //Update ScoreBord
        ScoreBoardUpdate();

        TeamExistCheck();

    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
    }

    #endregion Player Functions

    //Chat
    public void ChatMessage(string s)
    {
        gameChatObject.Message(s);
    }

    /// <summary>
    /// Rebuilds both flags from the current player list; any team other than red counts as purple.
    /// With no players both stay false.
    /// </summary>
    void TeamExistCheck()
    {
        orngTeamExist = false;
        prpleTeamExist = false;
        List<PhotonPlayer> _players = new List<PhotonPlayer>();

        _players = new List<PhotonPlayer>(PhotonNetwork.playerList);

        foreach (var p in _players)
        {
            if (p.GetTeam() == PunTeams.Team.red)
                orngTeamExist = true;
            else
                prpleTeamExist = true;
        }
        // Ends the match early as soon as either team has no players left; a match already over is not ended again.
        if ((!orngTeamExist || !prpleTeamExist) && !gameOver)
        {
            gameOver = true;
            TimeOver();
        }
    }

    #region Team Score Functions
    /// <summary>
    /// Labels are from the local player's view: the orange label always shows their own team. For a
    /// blue player, "purple_score" goes into the orange label.
    /// </summary>
    public void TeamScoreUpdate()
    {
        #region TeamScore


        if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
        {
            txt_orangeTeamScore.text = PhotonNetwork.room.CustomProperties["orange_score"] + string.Empty;
            txt_purpleTeamScore.text = PhotonNetwork.room.CustomProperties["purple_score"] + string.Empty;
        }
        else if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
        {
            txt_purpleTeamScore.text = PhotonNetwork.room.CustomProperties["orange_score"] + string.Empty;
            txt_orangeTeamScore.text = PhotonNetwork.room.CustomProperties["purple_score"] + string.Empty;
        }

        #endregion TeamScore

    }
    #endregion Team Score Functions

    #region Score Board Function

    /// <summary>
    /// Runs every second from Start, and also on goals and disconnects. It refreshes the roster and
    /// each active player's goals, but only redraws rows while the scoreboard panel is visible.
    /// </summary>
    void ScoreBoardUpdate()
    {
        // The local player's match stats, which every scoreboard reads from the SCORES property;
        // after the match the win and MVP bonuses would count in them, so they stay as they were.
        if (!gameOver)
            PhotonNetwork.player.SetCustomProperties(RoomProp.CustomPropSet("SCORES", AwardsPlayer.AWP.GetDataString()));
        SyncPlayers();

        foreach (var p in buffered_Players)
        {
            if (!p.leftGame)
                p.goal = p.GetScore();
        }

        //If ScoreBoard is not Visable
        if (!scoreBoardPanel.activeInHierarchy)
            return;

        if (scoreBoardPanel.activeInHierarchy)
        {
            CreateScoreBoard();
        }
    }


    /// <summary>
    /// Rebuilds every row from buffered_Players, which ends up sorted by goals, highest first. Each
    /// row goes under the orange or purple holder.
    /// </summary>
    void CreateScoreBoard()
    {
        CalculateMvp();

        buffered_Players.Sort((PhotonPlayer x, PhotonPlayer y) => y.name.CompareTo(x.name));
        buffered_Players.Sort((PhotonPlayer x, PhotonPlayer y) => y.goal.CompareTo(x.goal));


        // Destroy only takes effect at the end of the frame, so childCount stays the same while
        // this loop runs.
        for (int i = 0; i < orangeScoreInfoHolder.transform.childCount; i++)//Remove existing Score Data
        {
            Destroy(orangeScoreInfoHolder.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < purpleScoreInfoHolder.transform.childCount; i++)//Remove existing Score Data
        {
            Destroy(purpleScoreInfoHolder.transform.GetChild(i).gameObject);
        }


        for (int i = 0; i < buffered_Players.Count; i++)
        {

            GameObject newScore;

            if (buffered_Players[i].orange)
            {
                newScore = Instantiate(matchOverScorePrefab, new Vector3(matchOverScorePrefab.transform.position.x, 0, matchOverScorePrefab.transform.position.x), Quaternion.identity);
                newScore.transform.SetParent(orangeScoreInfoHolder, false);
                newScore.name = buffered_Players[i].name;
            }
            else
            {
                newScore = Instantiate(matchOverScorePrefab, new Vector3(matchOverScorePrefab.transform.position.x, 0, matchOverScorePrefab.transform.position.x), Quaternion.identity);
                newScore.transform.SetParent(purpleScoreInfoHolder, false);
                newScore.name = buffered_Players[i].name;
            }


            foreach (var pc in BitPlayers)
            {
                if (pc.PlayerUID == buffered_Players[i].ID + string.Empty)
                {
                    if (pc.PlayerProfile != null)
                    {
                        newScore.transform.GetComponent<ScoreDataIngame>().PlayerProfilePic.sprite = pc.PlayerProfile;
                    }
                }
            }


            ScoreDataIngame s = newScore.GetComponent<ScoreDataIngame>();
            if (buffered_Players[i].GetTeam() == PunTeams.Team.red)
            {
                s.ChangeTOorange();
            }
            else
            {
                s.ChangeTOblue();
            }
            s.PlayerName.text = buffered_Players[i].name;
            s.PlayerGoals.text = buffered_Players[i].goal.ToString();

            // Each player must carry a numeric "ping" property for the row to build.
            ping = int.Parse(buffered_Players[i].CustomProperties["ping"] + string.Empty);
            s.PlayerPing_val.text = ping + string.Empty;


            string pShots = "0";
            string pSaves = "0";
            string pScores = "0";

            // Players who have not published SCORES keep "0" for saves, shots and score.
            if (buffered_Players[i].CustomProperties["SCORES"] + string.Empty != string.Empty)
            {
                AwardsPlayer.AWP.ExtractDataFromString(buffered_Players[i].CustomProperties["SCORES"] + string.Empty
               , out pSaves, out pShots, out pScores);
            }
            s.Saves.text = pSaves;
            s.Shots.text = pShots;
            s.Score.text = pScores;
            if (buffered_Players[i].mvp)
            {
                s.Mvp.enabled = true;
            }
            else
            {
                s.Mvp.enabled = false;
            }


            #region Ping Check
            // Example: 80 ms gives a full green bar, 120 a 0.771 yellow bar, 150 a 0.498 yellow
            // bar and 200 a 0.237 red bar.
            if (ping <= 100)
            {
                s.PlayerPing.fillAmount = 1f;
                s.PlayerPing.color = Color.green;
                s.PlayerPing_val.color = Color.green;
            }
            else if (ping <= 140)
            {
                s.PlayerPing.fillAmount = 0.771f;
                s.PlayerPing.color = Color.yellow;
                s.PlayerPing_val.color = Color.yellow;
            }
            else if (ping <= 160)
            {
                s.PlayerPing.fillAmount = 0.498f;
                s.PlayerPing.color = Color.yellow;
                s.PlayerPing_val.color = Color.yellow;
            }
            else
            {
                s.PlayerPing.fillAmount = 0.237f;
                s.PlayerPing.color = Color.red;
                s.PlayerPing_val.color = Color.red;
            }
            #endregion Ping Check


        }

    }

    /// <summary>
    /// Decides winningTeam from the room scores, then marks as MVP every player whose SCORES score
    /// equals the highest. Ties give several MVPs: scores 3, 5, 5 mark two players. If the top
    /// score is 0, the earlier mvp flags are kept. Any parse failure is swallowed, which can leave
    /// flags partly updated.
    /// </summary>
    public void CalculateMvp()
    {
        try
        {
            if (int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty) > int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty))
            {
                winningTeam = "Orange";
            }
            else if (int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty) < int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty))
            {
                winningTeam = "Purple";
            }
            else winningTeam = "Draw";



            int MvpPlayer = 0;
            //find highest score
            foreach (var p in buffered_Players)
            {
                var Getpshots = "0";
                var Getpsaves = "0";
                var Getpscores = "0";

                int PlayerScore = 0;

                AwardsPlayer.AWP.ExtractDataFromString(p.CustomProperties["SCORES"] + string.Empty
                    , out Getpsaves, out Getpshots, out Getpscores);

                PlayerScore = int.Parse(Getpscores);
                if (MvpPlayer < PlayerScore)
                {
                    MvpPlayer = PlayerScore;
                }
            }
            if (MvpPlayer == 0) //no one hit the ball
                return;

            //then mark mvp
            foreach (var p in buffered_Players)
            {
                var Getpshots = "0";
                var Getpsaves = "0";
                var Getpscores = "0";

                int PlayerScore = 0;

                AwardsPlayer.AWP.ExtractDataFromString(p.CustomProperties["SCORES"] + string.Empty
                    , out Getpsaves, out Getpshots, out Getpscores);

                PlayerScore = int.Parse(Getpscores);
                if (PlayerScore >= MvpPlayer)
                {
                    p.mvp = true;
                }
                else
                {
                    p.mvp = false;
                }
            }

        }
        catch (Exception ex)
        {

        }
    }
    #endregion Score Board Function


    public void BITANALYZE(string Event, string key, string value)
    {
    }


    /// <summary>
    /// Runs once, from TimeOver. It hides both panels, settles winner and MVP, and updates the
    /// profile: goals, best goal count and matches played. Then it hands award data to
    /// AwardsPlayer, adds the computed score and currency, saves, and shows the panels again after
    /// 15 s.
    /// </summary>
    void MatchOverScoreBoard()
    {
        scoreBoardPanel.SetActive(false);
        matchOverScoreBoardPanel.SetActive(false);
        CalculateMvp();
        DisableButtons();

        ProfileManager.Instance.Pstats.PlayerGoals += PhotonNetwork.player.GetScore();
        if (ProfileManager.Instance.Pstats.PlayerHigenstGoal < PhotonNetwork.player.GetScore())
        {
            ProfileManager.Instance.Pstats.PlayerHigenstGoal = PhotonNetwork.player.GetScore();
        }
        ProfileManager.Instance.Pstats.PlayerMatchPlayed++;


        bool IsPlayerMvpgp = false;
        bool IsPlayerWinner = false;


        int mypteam = PhotonNetwork.player.GetTeam() == PunTeams.Team.red ? 0 : 1;

        // In offline mode no MVP, win, loss or draw is recorded.
        if (!PhotonNetwork.offlineMode)
        {
            if (PhotonNetwork.player.mvp)
            {
                ProfileManager.Instance.Pstats.PlayerMVP++;
                AwardsPlayer.AWP.ismvp = true;
                IsPlayerMvpgp = true;
            }

            if ((winningTeam == "Orange" && PhotonNetwork.player.GetTeam() == PunTeams.Team.red) ||
                (winningTeam == "Purple" && PhotonNetwork.player.GetTeam() == PunTeams.Team.blue))
            {
                ProfileManager.Instance.Pstats.PlayerMatchWins++;
                IsPlayerWinner = true;
                AwardsPlayer.AWP.iswinner = true;
            }
            else if (winningTeam == "Draw")
            {
                AwardsPlayer.AWP.isDraw = true;
            }
            else
            {
                ProfileManager.Instance.Pstats.PlayerMatchLoses++;
            }

            if (winningTeam == "Draw")
            {
                AwardsPlayer.AWP.isDraw = true;
            }
        }

        // The raw room score strings are shown on the final board and passed to the awards as our
        // and their score.
        string orange = RoomProp.PhotonRoomProp("orange_score");
        string purple = RoomProp.PhotonRoomProp("purple_score");

        string OurTeam = string.Empty;
        string OtherTeam = string.Empty;

        if (mypteam == 0)
        {
            OurTeam = orange;
            OtherTeam = purple;
        }
        else
        {
            OurTeam = purple;
            OtherTeam = orange;
        }

        txt_orangeTotalScore.text = orange;
        txt_purpleTotalScore.text = purple;

        AwardsPlayer.AWP.SetAwardsData(IsPlayerMvpgp, IsPlayerWinner, OtherTeam,
            OurTeam, mypteam, ProfileManager.Instance.Pstats.PlayerLevel, ProfileManager.Instance.Pstats.PlayerScore);


        ProfileManager.Instance.Pstats._IsPlayerLeftMatch = false;

        // The same award calculation feeds both the profile score and Currency1.
        ProfileManager.Instance.Pstats.PlayerScore += AwardsPlayer.AWP.CalculateCurrentScore(99);
        ProfileManager.Instance.Pstats.Currency1 += AwardsPlayer.AWP.CalculateCurrentScore(99);

        ProfileManager.Instance.Pstats.GoalSaves += AwardsPlayer.AWP.SaveGoal_Count;
        ProfileManager.Instance.SetCurrentLevel();
        ProfileManager.Instance.SaveGame();

        SocialManager.Instance.ReportAchivements();

        Invoke("ActiveScreen", 15);

        BITANALYZE("INGAME", "PLAYERSCORE", ProfileManager.Instance.Pstats.PlayerName + ":" + ProfileManager.Instance.Pstats.PlayerScore);
        BITANALYZE("INGAME", "MATCHOVER", "PLAYERCOUNT" + PhotonNetwork.room.PlayerCount);

    }


    //For Score board with chat
    void ActiveScreen()
    {
        scoreBoardPanel.SetActive(true);
        matchOverScoreBoardPanel.SetActive(true);
    }

    /// <summary>
    /// Buttons hidden by DisableButtons when the match ends.
    /// </summary>
    public Button[] AfterGameDisableButtons;

    /// <summary>
    /// Leaving the room triggers OnLeftRoom, which loads scene 1.
    /// </summary>
    public void Quit()
    {
        PhotonNetwork.LeaveRoom();
    }
}
