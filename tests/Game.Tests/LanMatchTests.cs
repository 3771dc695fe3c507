using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using M = Wlan_management;

namespace Game.Tests
{
    /// <summary>J12 on the host. The lobby's own start hands the players over (both ready: the countdown sets the
    /// carried players, match time, local player and car); its 4 s countdown cannot finish before the menu's signature
    /// check quits, so the stadium is loaded as the lobby's start then does. Bob (blue, car 3) is another device
    /// played through a raw client that sends its player data each second, as a device in a match does.</summary>
    public class LanMatchTests : EngineTest
    {
        LanDevice bob;
        readonly List<int> clock = new List<int>(), powers = new List<int>();
        readonly List<M.NetGoal> goals = new List<M.NetGoal>();
        bool bobTalks = true;
        AwardsPlayer.PlayerScore bobScore;

        static GameManager Gm { get { return GameManager.Instance; } }
        static ServerHandle Sh { get { return ServerHandle.Instance; } }
        static GameObject Ball { get { return GameObject.FindGameObjectWithTag("Ball"); } }
        static NetworkPlayer Car(bool local) { return Object.FindObjectsOfType<NetworkPlayer>().Single(p => p.isLocalPlayer == local); }
        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        static string Clock { get { return Text("Minutes") + ":" + Text("Seconds"); } }
        static ProfileManager.PlayerProfile P { get { return ProfileManager.Instance.Pstats; } }

        void Say()
        {
            M.NetMadPlayer m = Lan.Player(bob.Client.localAddress, "Bob", 1, true);
            m.PlayerId = bob.Client.connection.connectionId;
            m.PlayerCarId = 3;
            bob.Client.Send(M.MyMsgType._MadPlayer, m);
            if (bobScore != null)
                bob.Client.Send(NetworkPlayer.ScoreDataMsg, new NetworkPlayer.ScoreDataMessage { netId = Car(false).netId.Value, data = JsonUtility.ToJson(bobScore) });
        }

        void Start(int minutes = 5, string bobIp = null)
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            Scenes.Click("ReadyButton");
            bob = new LanDevice("Bob");
            if (bobIp != null) bob.Client.localAddress = bobIp;
            bob.Client.RegisterHandler(M.MyMsgType._MadTimer, m => clock.Add(m.ReadMessage<M.MadTime>().MSecond));
            bob.Client.RegisterHandler(M.MyMsgType._MadGoal, m => goals.Add(m.ReadMessage<M.NetGoal>()));
            bob.Client.RegisterHandler(M.MyMsgType._MadPower, m => powers.Add(m.ReadMessage<M.MadPower>().powerID));
            Lan.Run(0.1f);
            Say();
            Lan.Run(0.15f);
            Assert.True(Scenes.Lan.isstarted);
            Scenes.Wlan.MadGameTime = minutes;
            Scenes.Wlan.StopBroadcastingSUB();
            SceneManager.LoadScene(int.Parse(Scenes.Lan.ReturnRoomProps("mn")) + 1);
            EngineHost.Frame();
        }

        void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.001f; t += 0.5f)
            {
                EngineHost.Step(Mathf.Min(0.5f, seconds - t));
                if (bobTalks && bob.Client.isConnected && Mathf.Repeat(Time.time, 1f) < 0.5f) Say();
            }
        }

        /// <summary>Runs until the kickoff countdown's GO.</summary>
        void Kickoff() { Run(0.1f); while (!Gm.Player || Gm.gamePause) Run(0.5f); }

        /// <summary>The car drives straight at a point (the player steering at it), coasting the last 15 m, until the
        /// condition holds.</summary>
        void Drive(GameObject car, Vector3 to, System.Func<bool> until)
        {
            car.transform.LookAt(new Vector3(to.x, car.transform.position.y, to.z));
            Input.SetAxis("Vertical", 1f);
            EngineHost.StepUntil(() => until() || Vector3.Distance(car.transform.position, to) < 15f, 8f);
            Input.SetAxis("Vertical", 0f);
            Assert.True(EngineHost.StepUntil(until, 4f), "the car did not get there");
        }

        /// <summary>A shot from the kickoff spot into the goal at z (the ball flies there by itself).</summary>
        static void Shoot(float z) { Ball.GetComponent<Rigidbody>().velocity = new Vector3(0, 5f, Mathf.Sign(z) * 80f); }

        /// <summary>Bob's car (placed by his device) touches the ball and goes back.</summary>
        void BobTouches()
        {
            GameObject other = Car(false).gameObject;
            Vector3 spot = other.transform.position;
            other.transform.position = Ball.transform.position;
            Run(0.1f);
            other.transform.position = spot;
        }

        static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.05f, "expected " + expected + ", was " + actual); }

        /// <summary>The players' cars on their team's spawns with their cars, the local one named Player and followed by
        /// the camera; one energy spent and saved; the kickoff ball; 3-2-1-GO; the clock sent to the devices.</summary>
        [Fact]
        public void MatchStartsWithCarsBallKickoffAndClock()
        {
            Start(2);
            Run(0.6f);
            Assert.Equal(3, EngineHost.ActiveSceneIndex);
            Assert.Equal(9, P.Energy);
            Assert.Contains("\"Energy\":9,", PlayerPrefs.GetString("Pstats"));
            NetworkPlayer me = Car(true), other = Car(false);
            Assert.Equal("Player", me.name);
            Assert.Equal("Car1", me.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
            Assert.Equal("Car3", other.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
            Near(new Vector3(-20, 0, 60), me.transform.position);
            Near(new Vector3(-20, 0.3f, -60), other.transform.position);
            Assert.Same(me.gameObject, Gm.Player);
            Assert.Same(me.transform, Camera.main.GetComponent<RLCamera>().target);
            Near(new Vector3(0, StadiumScenes.BallRadius, 0), Ball.transform.position);
            Assert.True(Ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal("2:00", Clock);
            string count = "";
            for (int i = 0; i < 40 && Gm.gamePause; i++) { Run(0.1f); if (!count.EndsWith(Gm.Txt_Timer.text)) count += Gm.Txt_Timer.text; }
            Assert.Equal("321GO", count);
            Assert.True(me.GetComponent<FunCarController>().enabled);
            Run(3f);
            Assert.Equal("1:57", Clock);
            Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
            Assert.True(me.GetComponent<CarSound>().ad[0].isPlaying);
            Assert.Equal(new[] { 119, 118, 117 }, clock);
            while (!Gm.NotificationObject.activeSelf && Time.time < 70f) Run(0.5f);
            Assert.Equal(("1:00", "1 MINUTE LEFT!"), (Clock, Gm.NotificationText.text));
            NetworkTimer.INS.ReduceTime(0);   // no time left: the match ends as at 0:00
            Run(1f);
            Assert.Equal((0, "0:00"), (clock.Last(), Clock));
            Assert.True(AwardsPlayer.AWP.AfterGameScore.activeSelf);
        }

        /// <summary>The host's boosted shot from the centre line at a ball lying on the pitch and his goal (both awards),
        /// Bob's goal (notification) and Bob's own goal: the last car to touch the ball scores; score texts, the goal
        /// message to the devices, the round restarting 3 s later.</summary>
        [Fact]
        public void GoalsScoreForTheLastToucherAndRestartTheRound()
        {
            Start();
            Kickoff();
            GameObject me = Gm.Player, other = Car(false).gameObject;
            Ball.transform.position = new Vector3(6, StadiumScenes.BallRadius, -40);   // lying off-centre
            me.transform.position = new Vector3(10, me.transform.position.y, 0);   // on the centre line, in line with the blue goal
            me.transform.LookAt(new Vector3(0, me.transform.position.y, -StadiumScenes.Half));
            Input.SetAxis("Vertical", 1f);
            Input.SetButtonDown("Boost");
            Assert.True(EngineHost.StepUntil(() => Ball.GetComponent<BallAuthority>().OrangePlayerIP == "127.0.0.1", 3f));
            Input.ResetInputAxes();
            Assert.Equal((int)me.GetComponent<NetworkIdentity>().netId.Value, Ball.GetComponent<BallAuthority>().OwnerId);
            Shoot(-StadiumScenes.Half);
            Assert.True(EngineHost.StepUntil(() => Sh.OrangeTeamScore == 1, 2f));
            Assert.Equal(new[] { "1", "0" }, new[] { Text("OrangeScore"), Text("BlueScore") });
            Assert.True(GameObject.Find("GoalPostPurple").GetComponent<AudioSource>().isPlaying);
            Run(0.6f);
            Assert.Equal(1, Scenes.Wlan.Mplayer.PlayerScore);
            M.NetGoal g = Assert.Single(goals);
            Assert.Equal((0, 0, "127.0.0.1"), (g.TeamId, g.PlayerTeam, g.PlayerName));
            Near(new Vector3(0, StadiumScenes.BallRadius, 0), Ball.transform.position);
            Assert.False(Gm.gamePause);
            Run(2.5f);
            Assert.True(Gm.gamePause);
            Assert.Equal((1, 1), (AwardsPlayer.AWP.ShotOnGoalGoalScore_Count, AwardsPlayer.AWP.GoalScore_Count)); // both awards were shown
            Near(new Vector3(-20, 0, 60), me.transform.position);
            Assert.Equal(Vector3.zero, me.GetComponent<Rigidbody>().velocity);

            List<string> notes = new List<string>();
            foreach (float goal in new[] { StadiumScenes.Half, -StadiumScenes.Half })
            {
                while (!Ball || Ball.GetComponent<Rigidbody>().isKinematic) Run(0.5f);   // the new ball is let go
                BobTouches();
                Shoot(goal);
                Run(2f);
                notes.Add(Gm.NotificationObject.activeSelf ? Gm.NotificationText.text : "");
            }
            Assert.Equal((2, 1), (Sh.OrangeTeamScore, Sh.BlueTeamScore));
            Assert.Equal(new[] { "2", "1" }, new[] { Text("OrangeScore"), Text("BlueScore") });
            Assert.Equal(1, Scenes.Wlan.MadPlayers.Single(p => !p.islocal).PlayerScore);
            Assert.Equal(new[] { "BOB SCORED!", "BOB SCORED WRONG!" }, notes);
            Assert.Equal(new[] { "127.0.0.1", "127.0.1.2", "127.0.1.2" }, goals.Select(x => x.PlayerName));
            Gm.RestartGame1();   // a restart while the last goal's restart waits: one countdown
            Run(4.5f);
            Assert.False(Gm.gamePause);
        }

        /// <summary>Driving over a boost pad refills the local car's boost; the pad goes dark and comes back 10-18 s
        /// later, telling the devices.</summary>
        [Fact]
        public void PowerUpRefillsBoostAndComesBack()
        {
            Start();
            Kickoff();
            FunCarController car = Gm.Player.GetComponent<FunCarController>();
            GameObject pad = GameObject.Find("BoostPad4");
            Assert.Equal(2f, car.boostTime);
            Drive(Gm.Player, pad.transform.position, () => !pad.GetComponent<SphereCollider>().enabled);
            Assert.Equal(7f, car.boostTime);
            Assert.False(pad.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(pad.GetComponent<AudioSource>().isPlaying);
            Run(9.9f);
            Assert.False(pad.GetComponent<SphereCollider>().enabled);
            Assert.Empty(powers);
            Run(8.2f);
            Assert.True(pad.GetComponent<SphereCollider>().enabled);
            Assert.True(pad.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.Equal(new[] { 4 }, powers);
        }

        /// <summary>Chat lines reach everyone and fade 7 s later; "$add" and "$end" set the host's clock to 6:00 and
        /// 0:05, and a match ending level is a draw.</summary>
        [Fact]
        public void ChatCommandsSetTheClockOnTheHost()
        {
            Start();
            Kickoff();
            string me = Scenes.Wlan.PlayerName;
            bob.Chats("gg");
            Run(0.5f);
            GameObject.Find("ChatInput").GetComponent<InputField>().text = "hi";
            Scenes.Click("ChatSend");
            Run(0.5f);
            string hi = "<color=#ffb833>" + me + "</color> : hi";
            Assert.Equal("Bob : gg\n" + hi + "\n", Gm.ChatHistory.text);
            Assert.True(Gm.Chat_Bg.enabled);
            Assert.Equal(new[] { "Bob : gg", hi }, bob.Chat.Skip(bob.Chat.Count - 2));
            bob.Chats("$add");
            Run(1f);
            Assert.Equal("5:59", Clock);
            Assert.Equal("", bob.Chat.Last());
            Run(5.1f);
            Assert.StartsWith(hi, Gm.ChatHistory.text);
            Gm.ChatSend("$end");
            Run(1f);
            Assert.Equal("0:04", Clock);
            Run(4f);
            Assert.True(Gm.gameOver);
            Assert.Equal("DRAW", AwardsPlayer.AWP._Heading.text);
        }

        /// <summary>A ball shot out of the stadium comes back above the kickoff spot, at rest.</summary>
        [Fact]
        public void LostBallIsBroughtBack()
        {
            Start();
            Kickoff();
            GameObject ball = Ball;
            ball.GetComponent<Rigidbody>().velocity = new Vector3(400f, 30f, 0);
            Run(2f);
            Assert.True(ball.transform.position.x > 500f);
            Assert.True(EngineHost.StepUntil(() => ball.transform.position.x < 500f, 2f));
            Near(new Vector3(0, 7f, 0), ball.transform.position);
            Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
            Assert.Same(ball, Ball);
        }

        /// <summary>Bob scores, then his device goes silent: once his team has been empty for about 10 s the clock is
        /// cut and the match ends (a defeat for the host).</summary>
        [Fact]
        public void EmptyTeamCutsTheClock()
        {
            Start();
            Kickoff();
            BobTouches();
            Shoot(StadiumScenes.Half);
            Run(1f);
            bobTalks = false;
            float silent = Time.time;
            Run(6f);
            Assert.False(Gm.gameOver);
            Assert.True(EngineHost.StepUntil(() => Gm.gameOver, 12f));
            Assert.InRange(Time.time - silent, 9f, 16f);
            Assert.Equal("0:00", Clock);
            Assert.Equal("DEFEAT", AwardsPlayer.AWP._Heading.text);
            Assert.Equal((1, 0, 1), (P.PlayerLocalMatchPlayed, P.PlayerLocalMatchWins, P.PlayerLocalMatchLoses));
        }

        /// <summary>ExitRoom: the host stops, the devices are dropped and the menu loads.</summary>
        [Fact]
        public void ExitLeavesToTheMenu()
        {
            Start();
            Kickoff();
            Scenes.Click("ExitButton");
            Run(0.1f);
            Assert.Equal(Scenes.MainMenu, EngineHost.ActiveSceneIndex);
            Assert.False(NetworkServer.active);
            Assert.False(bob.Client.isConnected);
            Assert.True(Scenes.Ui.CheckActive(0));
            Assert.False(Scenes.Ui.CheckActive(4));
        }

        /// <summary>Time up after the host's goal: victory with its awards and XP bar, the scoreboard at 7 s, the LAN
        /// stats saved, the menu at 15 s. The winner's +75xp must be in the total. Bob's device sends its score data each
        /// second: his row shows it, and he, top scorer, gets the MVP badge; the host passes its own data on to him.</summary>
        [Fact]
        public void TimeUpShowsResultsScoreboardSavesStatsAndReturnsToMenu()
        {
            Start(5, "127.0.0.10");   // the host's address, 127.0.0.1, begins Bob's
            var hostScores = new List<AwardsPlayer.PlayerScore>();
            bob.Client.RegisterHandler(NetworkPlayer.ScoreDataMsg, m => hostScores.Add(JsonUtility.FromJson<AwardsPlayer.PlayerScore>(m.ReadMessage<NetworkPlayer.ScoreDataMessage>().data)));
            Kickoff();
            bobScore = new AwardsPlayer.PlayerScore { PlayerName = "Bob", saves = 2, shots = 1, Score = 150, ClientRtt = 150 };
            Drive(Gm.Player, Vector3.zero, () => Ball.GetComponent<BallAuthority>().OrangePlayerIP == "127.0.0.1");
            Shoot(-StadiumScenes.Half);
            Run(3f);
            Gm.ChatSend("$end");
            Assert.True(EngineHost.StepUntil(() => Gm.gameOver, 6f));
            float end = Time.time;
            AwardsPlayer a = AwardsPlayer.AWP;
            Assert.Equal(new[] { "VICTORY", "1", "0" }, new[] { a._Heading.text, a._OurText.text, a._EnemyText.text });
            Assert.True(a.AfterGameScore.activeSelf);
            Assert.False(Scenes.Buttons["ChatSend"].gameObject.activeSelf || Scenes.Buttons["CameraButton"].gameObject.activeSelf);
            Run(4f);
            string[] shown = a.Awards.Where(x => x.AwardObject.activeSelf).Select(x => x.name + " " + x.AwardText.text).ToArray();
            Assert.Equal(new[] { "Goals", "Win" }, shown.Take(2).Select(x => x.Split(' ')[0]));
            Assert.Equal("X 1", a.Awards[0].AwardText.text);
            Assert.Equal("+75xp", a.Awards[3].AwardText.text);
            int total = int.Parse(a.Awards[5].AwardText.text);
            Assert.Equal(total / 1000f, a._ProgressBarProgressive.fillAmount, 1);
            bool mvpAward = a.Awards[4].AwardObject.activeSelf;

            Run(end + 8.5f - Time.time);
            Assert.False(a.AfterGameScore.activeSelf);
            ScoreDataIngame mine = Gm.InGameScorePosOrange.GetComponentInChildren<ScoreDataIngame>();
            ScoreDataIngame his = Gm.InGameScorePosBlue.GetComponentInChildren<ScoreDataIngame>();
            Assert.Equal(new[] { Scenes.Wlan.PlayerName, "1", "0", "0", "100", "0" }, new[] { mine.PlayerName, mine.PlayerGoals, mine.Saves, mine.Shots, mine.Score, mine.PlayerPing_val }.Select(t => t.text));
            Assert.Equal(new[] { "Bob", "0", "2", "1", "150", "150" }, new[] { his.PlayerName, his.PlayerGoals, his.Saves, his.Shots, his.Score, his.PlayerPing_val }.Select(t => t.text));
            Assert.Equal((1f, Color.green), (mine.PlayerPing.fillAmount, mine.PlayerPing.color));
            Assert.Equal((0.498f, Color.yellow), (his.PlayerPing.fillAmount, his.PlayerPing.color));
            Assert.False(mine.Mvp.enabled);
            Assert.True(his.Mvp.enabled);
            Assert.Equal(100, hostScores.Last(x => x.PlayerName == Scenes.Wlan.PlayerName).Score);
            Assert.Equal(his.BlueColor, his.PlayerBG.color);

            ProfileManager.PlayerProfile saved = JsonUtility.FromJson<ProfileManager.PlayerProfile>(PlayerPrefs.GetString("Pstats"));
            Assert.Equal((1, 1, 0, 1, 1, 9), (saved.PlayerLocalMatchPlayed, saved.PlayerLocalMatchWins, saved.PlayerLocalMatchLoses, saved.PlayerLocalGoals, saved.PlayerLocalHigenstGoal, saved.Energy));
            Run(end + 14.8f - Time.time);
            Assert.Equal(3, EngineHost.ActiveSceneIndex);
            Run(0.4f);
            Assert.Equal(Scenes.MainMenu, EngineHost.ActiveSceneIndex);

            Assert.Equal(100 + 75 + (mvpAward ? 50 : 0), total);
        }
    }
}
