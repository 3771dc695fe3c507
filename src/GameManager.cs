/*
 * Runs a LAN match from a single scene object that other scripts reach through Instance. Start
 * schedules repeating checks: every 3 s the match clock is cut while a team has no live player,
 * every second player timeouts tick down, and outside training the score board is rebuilt. On a
 * goal, RestartGame waits 3 s, pauses play and runs Roundstarter, a 3-2-1-GO countdown that gives
 * control back and starts the match timer. At the end, AfterGameScoreProcess records the result in
 * the saved profile, shows the board at 7 s and loads scene 1 at 15 s. Chat lines are shown and
 * each is removed 7 s after a send or receive.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the object that woke last is the one Instance returns.
	/// </summary>
	private static GameManager _instance;
	public static GameManager Instance {
		get {
			return _instance;
		}
	}

	[HideInInspector]
	public GameObject Player;

	[HideInInspector]
	public GameObject Ball;

	GameObject rball;
	float ballrd;

	[HideInInspector]
	public Vector3 LastBallPos;

	[HideInInspector]
	public Vector3 LastBallRot;

	[HideInInspector]
	public Vector3 LastBallVel;

	[HideInInspector]
	public Vector3 BallSpawnLocation;

	[HideInInspector]
	public Vector3 LastBallAngvel;

	public GameObject[] RegisterdCars;
	public Transform[] OrangePosition;
	public Transform[] BluePosition;
	[HideInInspector]
	public bool gamePause;

	[Header ("UI_Management")]
	public GameObject SCREEN_AFTER_GAME_SCORE;
	public GameObject PlayerPrefab;
	public bool gameOver;
	public Transform InGameScorePosOrange;
	public Transform InGameScorePosBlue;
	public GameObject InGameScorePref;
	public Text Txt_Timer;
	public Animator Anim_Timer;
	public AudioClip[] AC_TimerSounds;
	AudioSource Asource;
	[HideInInspector]
	public bool ballCam = true;
	public GameObject NotificationObject;
	public Text NotificationText;
	public Text ChatHistory;
	public Image Chat_Bg;

	public bool IsTrainning;
	public Button[] AfterGameDisableButtons;
	IEnumerator startRound;
	IEnumerator restartGame;
	Cloth[] CarFlags;
	bool BsLock = true;

	public void DisableButtons ()
	{
		foreach (var item in AfterGameDisableButtons) {
			item.gameObject.SetActive (false);
		}
	}


	void Awake ()
	{
		_instance = this;
		rball = (GameObject)Resources.Load ("BallLocal", typeof(GameObject));
		ballrd = rball.GetComponent<SphereCollider> ().radius;
		// The spawn point sits one collider radius above the origin on the y axis.
		BallSpawnLocation = new Vector3 (0, ballrd, 0);
		Asource = GetComponent<AudioSource> ();
	}

	void Start ()
	{
		try {
			// Any exception from the ad call is ignored so the rest of Start still runs.
			AdmobManager.Instance.DestroyInsterAds ();
		} catch (Exception) {
		}
		// Both branches set up the same timers; only a real match also refreshes the score board
		// and spends one Energy, which is saved at once.
		if (!IsTrainning) {
			InvokeRepeating ("LateUpdateOne", 1f, 3f);
			InvokeRepeating ("UpdatePlayers", 10, 1);

			if (Wlan_management.Instance.wlanServer) {
				Invoke ("spawnplayers", 0.5f);
			}
			Wlan_management.Instance.InGame = true;
			InvokeRepeating ("InGameScoreProcess", 1, 1);
			ProfileManager.Instance.Pstats.Energy--;
			ProfileManager.Instance.SaveGame ();
		} else {
			InvokeRepeating ("LateUpdateOne", 1f, 3f);
			InvokeRepeating ("UpdatePlayers", 10, 1);

			if (Wlan_management.Instance.wlanServer) {
				Invoke ("spawnplayers", 0.5f);
			}
			Wlan_management.Instance.InGame = true;
		}
	}

	public void FlagCare (int damping)
	{
		CarFlags = FindObjectsOfType<Cloth> ();
		foreach (var item in CarFlags) {
			item.damping = damping;
		}
	}

	void UpdatePlayers ()
	{
		// Each second a live entry loses one tick; the local entry is put back to 90 and sent to
		// all, so it stays live. A remote entry left at 1 drops to 0, then to -1 on the next call.
		foreach (var item in Wlan_management.Instance.MadPlayers) {
			if (item.PlayerTimeout > 0) {
				item.PlayerTimeout--;
				if (item.islocal) {
					item.PlayerTimeout = 90;
					item.PlayerIp = Network.player.ipAddress;
					Wlan_management.Instance.SendPlayerDataToAll (item);
				}
			} else {
				item.PlayerTimeout = -1;
			}
		}
	}

	void LateUpdateOne ()
	{
		// A lost client connection ends the match for this player.
		if (!Wlan_management.Instance.myClient.isConnected) {
			ExitRoom ();
		}
		int tone = 0;
		int ttwo = 0;
		foreach (var item in Wlan_management.Instance.MadPlayers) {
			// Only players with more than 1 tick left count as present on their team.
			if (item.PlayerTeam == 0 && item.PlayerTimeout > 1) {
				tone++;
			} else if (item.PlayerTeam == 1 && item.PlayerTimeout > 1) {
				ttwo++;
			}
		}

		// After the first 10 s, an empty team takes one unit off the match clock on every 3 s
		// call; training and the editor are exempt.
		if (tone == 0 || ttwo == 0) {
			if (!gameOver && Time.timeSinceLevelLoad > 10) {
				if (IsTrainning || Application.isEditor) {
					return;
				}
				NetworkTimer.INS.ReduceTime (1);
			}

		}
	}

	void spawnplayers ()
	{
		int positionMarkerOrange = 0;
		int positionMarkerBlue = 0;
		foreach (var item in Wlan_management.Instance.MadPlayers) {
			// Team 0 uses OrangePosition, the other team BluePosition, each taking markers in the
			// order players appear in the list.
			Vector3 position = item.PlayerTeam == 0 ? OrangePosition [positionMarkerOrange++].position : BluePosition [positionMarkerBlue++].position;
			// Car ids are 1-based and clamped to indices 0 to 6, so id 9 uses car 6 and id 0 uses
			// car 0.
			var model = Instantiate (RegisterdCars [Mathf.Clamp (item.PlayerCarId - 1, 0, 6)].gameObject, position, Quaternion.identity);
			// PlayerId is both the index into the server connections and the controller id.
			NetworkServer.AddPlayerForConnection (NetworkServer.connections [item.PlayerId], model, (short)item.PlayerId);
		}
	}

	public void CameraChange ()
	{
		ballCam = !ballCam;
	}

	public void BallSpawn ()
	{
		// Keeps one ball: a new one spawns only when none is held, and connection 0 gets authority
		// over it.
		if (Ball != null) {
			return;
		}
		Ball = Instantiate (rball, BallSpawnLocation, Quaternion.identity);
		NetworkServer.Spawn (Ball);
		Ball.GetComponent<NetworkIdentity> ().AssignClientAuthority (NetworkServer.connections [0]);
	}

	public void BallSpawn (int i)
	{		
		// BsLock is false only while this method runs, so a call made during the spawn returns.
		if (!BsLock) {
			return;
		}
		BsLock = false;
		// The ball comes back with the last recorded position, rotation and velocities, not at the
		// centre spot.
		Ball = Instantiate (rball, LastBallPos, Quaternion.Euler (LastBallRot));
		Ball.GetComponent<Rigidbody> ().velocity = LastBallVel;
		Ball.GetComponent<Rigidbody> ().angularVelocity = LastBallAngvel;
		NetworkServer.Spawn (Ball);
		Ball.GetComponent<NetworkIdentity> ().AssignClientAuthority (NetworkServer.connections [0]);
		BsLock = true;
	}

	public void BallValidation ()
	{
		if (Wlan_management.Instance.wlanServer) {
			// On the server, once StartBallValidation runs, this check repeats every 0.5 s after 1
			// s and respawns the ball whenever no object tagged Ball exists.
			int x = GameObject.FindGameObjectsWithTag ("Ball").Length;
			if (x == 0) {
				BallSpawn (1);
			}
		}
	}

	public void StartBallValidation ()
	{
		InvokeRepeating ("BallValidation", 1, 0.5f);
	}

	public void StopBallValidation ()
	{
		CancelInvoke ("BallValidation");
	}


	public void EventGoal ()
	{
		restartGame = RestartGame ();
		StartCoroutine (restartGame);
	}

	IEnumerator RestartGame ()
	{
		// The 3 s gap lets the goal play out before the round is reset.
		yield return new WaitForSeconds (3);
		Instance.RoundOver ();
		Instance.RestartRound ();
		Player.GetComponent<NetworkPlayer> ().ResetCarPosition ();
	}

	public void RestartGame1 ()
	{
		Instance.RoundOver ();
		Instance.RestartRound ();
		Player.GetComponent<NetworkPlayer> ().ResetCarPosition ();
		// A goal's pending restart is dropped, as the round has just restarted.
		if (restartGame != null) {
			StopCoroutine (restartGame);
		}
	}

	public void ExitRoom ()
	{

		// Any failure while leaving still ends in scene 1.
		try {
			Wlan_management.Instance.myClient.Disconnect ();
			Wlan_management.Instance.myClient = null;
			if (Wlan_management.Instance.wlanServer) {
				NetworkManager.singleton.StopHost ();
			}
			Destroy (Wlan_management.Instance.gameObject);
			SceneManager.LoadScene (1);
		} catch (Exception) {
			SceneManager.LoadScene (1);
		}

	}

	void wipedatawipe (Transform x)
	{
		int Sub = x.childCount;
		// Destroy takes effect at the end of the frame, so child indices stay valid through this
		// loop.
		for (int i = 0; i < Sub; i++) {
			Destroy (x.GetChild (i).transform.gameObject);
		}
	}

	public void InGameScoreProcess ()
	{
		if (!SCREEN_AFTER_GAME_SCORE.activeInHierarchy) {
			return;
		}
		wipedatawipe (InGameScorePosBlue);
		wipedatawipe (InGameScorePosOrange);
		var x = FindObjectsOfType<NetworkPlayer> ();
		// The MVP is whoever holds the highest score; ties share it, and with a top score of 0
		// there is none. Scores 5, 5 and 3 give two MVPs.
		int score = 0;
		foreach (var item in x) {
			if (score < item.PlayerScoreData.Score) {
				score = item.PlayerScoreData.Score;
			}
		}
		foreach (var item in x) {
			if (item.PlayerScoreData.Score >= score && score > 0) {
				item.PlayerScoreData.isMVP = true;
			} else {
				item.PlayerScoreData.isMVP = false;
			}
		}
		foreach (var item in Wlan_management.Instance.MadPlayers) {
			NetworkPlayer pd = new NetworkPlayer ();
			foreach (var item1 in x) {
				// Matches by IP; with no match pd stays a new empty player.
				if (item1.MyIP == item.PlayerIp) {
					pd = item1;
				}
			}
			// Players whose timeout ran out get no row.
			if (item.PlayerTimeout < 1) {
				continue;
			}

			var parentObject = item.PlayerTeam == 0 ? InGameScorePosOrange : InGameScorePosBlue;

			GameObject gb = Instantiate (InGameScorePref, parentObject.position, Quaternion.identity);
			gb.transform.parent = parentObject;
			gb.transform.localScale = new Vector3 (1, 1, 1);
			var sg = gb.transform.GetComponent<ScoreDataIngame> ();
			if (item.PlayerTeam == 1) {
				sg.ChangeTOblue ();
			}

			if (pd.PlayerScoreData.isMVP) {
				sg.Mvp.enabled = true;
				item.isMVP = true;
			} else {
				sg.Mvp.enabled = false;
				item.isMVP = false;
			}
			sg.PlayerName.text = item.PlayerName + string.Empty;
			sg.PlayerGoals.text = item.PlayerScore + string.Empty;
			sg.Saves.text = pd.PlayerScoreData.saves + string.Empty;
			sg.Shots.text = pd.PlayerScoreData.shots + string.Empty;
			sg.Score.text = pd.PlayerScoreData.Score + string.Empty;
			sg.PlayerPing_val.text = pd.PlayerScoreData.ClientRtt + string.Empty;
			var clientRtt = pd.PlayerScoreData.ClientRtt;
			// Ping bands: up to 100 gives a full green bar, up to 140 a 0.771 yellow bar, up to
			// 160 a 0.498 yellow bar, and above that a 0.237 red bar; 150 gives the half yellow
			// bar.
			if (clientRtt <= 100) {
				sg.PlayerPing.fillAmount = 1f;
				sg.PlayerPing.color = Color.green;
				sg.PlayerPing_val.color = Color.green;
			} else if (clientRtt <= 140) {
				sg.PlayerPing.fillAmount = 0.771f;
				sg.PlayerPing.color = Color.yellow;
				sg.PlayerPing_val.color = Color.yellow;
				
			} else if (clientRtt <= 160) {
				sg.PlayerPing.fillAmount = 0.498f;
				sg.PlayerPing.color = Color.yellow;
				sg.PlayerPing_val.color = Color.yellow;
			} else {
				sg.PlayerPing.fillAmount = 0.237f;
				sg.PlayerPing.color = Color.red;
				sg.PlayerPing_val.color = Color.red;
			}
			if (item.PlayerTeam == 1) {
				sg.Team = true;
				sg.ChangeTOblue ();
			}
			// Instantiate placed the row at the parent's world position; zeroing the local
			// position after parenting puts it at the parent's origin.
			gb.transform.localPosition = Vector3.zero;

		}

	}

	public void AfterGameScoreProcess ()
	{
		bool MVP = false;
		bool won = false;
		int i = 0;
		string TeamOneGoals = string.Empty;
		string TeamTwoGoals = string.Empty;
		// i is the local player's team and picks the order of the two goal strings sent to the
		// awards.
		i = Wlan_management.Instance.Mplayer.PlayerTeam;

		switch (i) {
		case 0:
			TeamOneGoals = ServerHandle.Instance.BlueTeamScore + string.Empty;
			TeamTwoGoals = ServerHandle.Instance.OrangeTeamScore + string.Empty;

			break;
		default:
			TeamOneGoals = ServerHandle.Instance.OrangeTeamScore + string.Empty;
			TeamTwoGoals = ServerHandle.Instance.BlueTeamScore + string.Empty;
			break;
		}
		bool wonExtraOne = false;
		DisableButtons ();
		ProfileManager.Instance.Pstats.PlayerLocalMatchPlayed++;
		// A win is a higher score for the local player's team: Orange for team 0, Blue for team 1;
		// equal scores take the draw branch, which counts neither a win nor a loss.
		if (ServerHandle.Instance.OrangeTeamScore > ServerHandle.Instance.BlueTeamScore) {
			if (i == 0) {
				wonExtraOne = true;
				ProfileManager.Instance.Pstats.PlayerLocalMatchWins++;
				foreach (var item in Wlan_management.Instance.MadPlayers) {
					if (item.PlayerIp == Wlan_management.Instance.Mplayer.PlayerIp && item.isMVP) {
						ProfileManager.Instance.Pstats.PlayerLocalMVP++;
					}
				}
			} else {
				ProfileManager.Instance.Pstats.PlayerLocalMatchLoses++;
			}

		} else if (ServerHandle.Instance.OrangeTeamScore < ServerHandle.Instance.BlueTeamScore) {
			if (i == 1) {
				wonExtraOne = true;
				ProfileManager.Instance.Pstats.PlayerLocalMatchWins++;
				foreach (var item in Wlan_management.Instance.MadPlayers) {
					if (item.PlayerIp == Wlan_management.Instance.Mplayer.PlayerIp && item.isMVP) {
						// The MVP count goes up on a win or a draw, and the MVP flag only on a
						// draw.
						ProfileManager.Instance.Pstats.PlayerLocalMVP++;
					}
				}
			} else {
				ProfileManager.Instance.Pstats.PlayerLocalMatchLoses++;
			}

		} else {
			AwardsPlayer.AWP.isDraw = true;
			foreach (var item in Wlan_management.Instance.MadPlayers) {
				if (item.PlayerIp == Wlan_management.Instance.Mplayer.PlayerIp && item.isMVP) {
					ProfileManager.Instance.Pstats.PlayerLocalMVP++;
					MVP = true;
				}
			}
		}

		// Only the local entry adds its goals to the profile and may raise the best single-match
		// goal count.
		foreach (var item in Wlan_management.Instance.MadPlayers) {
			if (item.islocal) {
				ProfileManager.Instance.Pstats.PlayerLocalGoals += item.PlayerScore;

				if (ProfileManager.Instance.Pstats.PlayerLocalHigenstGoal < item.PlayerScore) {
					ProfileManager.Instance.Pstats.PlayerLocalHigenstGoal = item.PlayerScore;
				}
			}
		}

		ProfileManager.Instance.Pstats.GoalLocalSaves += AwardsPlayer.AWP.SaveGoal_Count;

		// Energy was spent in Start, so it is kept from going below 0 here.
		if (ProfileManager.Instance.Pstats.Energy < 0) {
			ProfileManager.Instance.Pstats.Energy = 0;
		}
		won = wonExtraOne;
		// The awards' score reads the win from AwardsPlayer, as the online match sets it.
		AwardsPlayer.AWP.iswinner = won;
		AwardsPlayer.AWP.SetAwardsData (MVP, won, TeamOneGoals, TeamTwoGoals, i, ProfileManager.Instance.Pstats.PlayerLevel, ProfileManager.Instance.Pstats.PlayerScore);
		if (!IsTrainning) {
			ProfileManager.Instance.SaveGame ();
		}
		// The board is filled now and shown by EnableScoreBoard after the awards have had 7 s.
		InGameScoreProcess ();
		Invoke ("EnableScoreBoard", 7f);
		Invoke ("ChangeScreen", 15f);



	}

	void EnableScoreBoard ()
	{
		AwardsPlayer.AWP.DisableAwardBoard ();
		SCREEN_AFTER_GAME_SCORE.SetActive (true);
	}

	public void RoundOver ()
	{
		FlagCare (1);
		gamePause = true;
	}

	public void RestartRound ()
	{
		try {
			// Any exception from stopping the last countdown is ignored, e.g. on the first round,
			// when startRound is still null.
			StopCoroutine (startRound);
		} catch (Exception) {
		}

		startRound = Roundstarter ();
		StartCoroutine (startRound);
	}

	IEnumerator Roundstarter ()
	{
		// Timeline from the call: control off at once, "3" at 1 s, "2" at 2 s, "1" at 3 s, "GO" at
		// 4 s with play, timer and control back on, and at 5 s the flags get damping 0 and the
		// text hides.
		Player.GetComponent<FunCarController> ().enabled = false;
		yield return new WaitForSeconds (1);
		if (!IsTrainning) {
			Player.GetComponent<FunCarController> ().BoostRefill (2);
		}
		Txt_Timer.transform.parent.transform.gameObject.SetActive (true);
		Txt_Timer.text = "3";
		Asource.clip = AC_TimerSounds [0];
		Asource.Play ();
		yield return new WaitForSeconds (1);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (false);
		// Turning the parent off and on again shows each step afresh rather than keeping it active
		// the whole time.
		Txt_Timer.transform.parent.transform.gameObject.SetActive (true);
		Txt_Timer.text = "2";
		Asource.Play ();
		yield return new WaitForSeconds (1);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (false);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (true);
		Txt_Timer.text = "1";
		Asource.Play ();
		yield return new WaitForSeconds (1);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (false);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (true);
		Asource.clip = AC_TimerSounds [1];
		Txt_Timer.text = string.Empty + LocalizationLang.Instance.DynamicString ("GO") + string.Empty;
		Asource.Play ();
		gamePause = false;
		NetworkTimer.INS.StartTimer ();
		Player.GetComponent<FunCarController> ().enabled = true;
		yield return new WaitForSeconds (1);
		FlagCare (0);
		Txt_Timer.transform.parent.transform.gameObject.SetActive (false);

	}

	public void GenerateNotification (string data, float time)
	{
		// The text is shown in capitals and hidden again after time seconds.
		data = data.ToUpper ();
		NotificationText.text = data;
		NotificationObject.SetActive (true);
		Invoke ("DisableAnimator", time);
	}

	void DisableAnimator ()
	{
		NotificationObject.SetActive (false);
	}

	void ChangeScreen ()
	{
		SceneManager.LoadScene (1);
	}

	public void ChatSend (string data)
	{
		Wlan_management.Instance.ServerMsg (data);
		BGUpdate ();
		Invoke ("ChatDestroy", 7);

	}

	public void ChatRecieve (string chat)
	{
		ChatHistory.text = ChatHistory.text + chat + "\n";
		BGUpdate ();
		Invoke ("ChatDestroy", 7);

	}

	void ChatDestroy ()
	{
		// Drops the first line. ChatRecieve ends each line with a newline, so "a\nb\n" becomes
		// "b\n" and then "", removing the oldest line on each call.
		var histO = ChatHistory.text.Split ('\n');

		string str = string.Empty;
		for (int i = 0; i < histO.Length; i++) {
			if (i != 0) {
				if (str != string.Empty) {
					str = str + "\n" + histO [i];
				} else {
					str += histO [i];
				}
			}
		}
		ChatHistory.text = str;
		BGUpdate ();
	}

	void BGUpdate ()
	{
		// The background shows only while there is chat text.
		if (ChatHistory.text == string.Empty) {
			Chat_Bg.enabled = false;
		} else {
			Chat_Bg.enabled = true;
		}
	}


}
