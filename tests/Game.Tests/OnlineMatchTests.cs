/*
 * Plays online matches in the stadium scene. Lobby builds the starting state: connection, room,
 * player properties, then the scene load (the master's LoadLevel, or for a joiner the scene key
 * the master would set). Tests then drive the remote players: they set their properties, hand over
 * the ball's ownership or send RPCs from them. Stepping the engine clock then shows the waiting
 * screen, countdown, goals, time sync, ping handling, chat, boost pads, name tags and leavers. The
 * helpers find UI by GameObject name, so each check depends on the stadium's object names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Team = PunTeams.Team;

namespace Game.Tests
{
    /// <summary>
    /// The online match (J16): the stadium as the lobby leaves things when the master's countdown ends: connected,
    /// in a room made as NetManOnline.CreateRoom makes it, the players' lobby properties set, the profile kept
    /// across scenes, then the master's PhotonNetwork.LoadLevel. Remote players are added through the stand-in.
    /// </summary>
    public class OnlineMatchTests : EngineTest
    {
        /// <summary>
        /// The local player's name, used in the profile, on the Photon player and in the name of a
        /// hosted room.
        /// </summary>
        const string Me = "Ace";
        static GameManagerOnline Gm { get { return GameManagerOnline.Instance; } }

        static Hashtable Props(Team team, int spawn)
        {
            // The full set of lobby properties a player brings into the match: the team as a byte,
            // spawn for the slot within the team, ready, and PlayerInGame still "main".
            return new Hashtable { { "team", (byte)team }, { "spawn", spawn }, { "ping", "60" }, { "score", 0 }, { "isReady", true },
                { "PlayerInGame", "main" }, { "plateform", "Android" }, { "PPURL", "" } };
        }

        /// <summary>Hosts (or joins, when not master) a room with the given others, then the stadium loads.</summary>
        static Room Lobby(int matchTime, Team myTeam, bool master, params (string name, Team team, int spawn)[] others)
        {
            Scenes.Register();
            ProfileManager.Instance.Pstats.PlayerName = Me;
            // Connects and waits for the lobby before it creates or joins a room.
            PhotonNetwork.ConnectUsingSettings("1.0");
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.insideLobby, 0.2f));
            // Scene sync lets a joiner follow the master's level load.
            PhotonNetwork.automaticallySyncScene = true;
            PhotonNetwork.player.name = Me;
            // Room properties in the shape the lobby sets them: stadium 3 and both scores at zero.
            Hashtable room = new Hashtable { { "stadium", 3 }, { "matchTime", matchTime }, { "ping", 50 }, { "status", "InRoom" }, { "orange_score", 0 }, { "purple_score", 0 } };
            Room r;
            if (master)
            {
                PhotonNetwork.CreateRoom("#12345-" + Me, new RoomOptions { MaxPlayers = 6, CustomRoomProperties = room }, TypedLobby.Default);
                Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 0.1f));
                r = PhotonNetwork.room;
                // The others are added after the room exists, so they joined later than me.
                foreach (var o in others) r.AddPlayer(o.name, Props(o.team, o.spawn));
            }
            else
            {
                r = PhotonNetwork.AddRoom("#54321-Host", 6, room);
                foreach (var o in others) r.AddPlayer(o.name, Props(o.team, o.spawn));
                PhotonNetwork.JoinRoom(r.Name);
                Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 0.1f));
            }
            PhotonNetwork.player.SetCustomProperties(Props(myTeam, 0));
            // "0:0" is the status a running lobby countdown leaves in the room.
            RoomProp.PhotonRoomProp("status", "0:0");
            if (master) PhotonNetwork.LoadLevel(3);
            else r.SetCustomProperties(new Hashtable { { PhotonNetwork.SceneKey, 3 } });   // the host's LoadLevel
            // Waits for the stadium's GameManagerOnline; one more frame lets the new scene finish
            // its first update.
            Assert.True(EngineHost.StepUntil(() => Gm, 0.1f));
            EngineHost.Frame();
            return r;
        }

        static PhotonPlayer Other(string name) { return PhotonNetwork.playerList.First(p => p.name == name); }
        /// <summary>
        /// Marks the named players as in the game, which is what the start of the match waits for.
        /// </summary>
        static void InGame(params string[] names) { foreach (string n in names) Other(n).SetCustomProperties(new Hashtable { { "PlayerInGame", "game" } }); }
        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        /// <summary>
        /// The countdown text, or "" while its panel is hidden.
        /// </summary>
        static string Countdown { get { Transform t = GameObject.Find("Canvas").transform.Find("Countdown"); return t.gameObject.activeSelf ? t.GetChild(0).GetComponent<Text>().text : ""; } }

        [Fact]
        public void MatchStartsWhenPlayersAreInGameWithCarOnSlotBallAndCountdown()
        {
            Lobby(1, Team.red, true, ("Bob", Team.blue, 0), ("Cid", Team.red, 1), ("Eve", Team.red, 0));   // Eve shares my slot: the later joiner moves
            // Entering the stadium switches my PlayerInGame from "main" to "game".
            Assert.Equal("game", PhotonNetwork.player.CustomProperties["PlayerInGame"]);
            GameObject car = GameObject.Find("Player");
            Assert.NotNull(car);
            Assert.Equal(GameObject.Find("OrangeSpawn0").transform.position, car.transform.position);
            Assert.Same(car.transform, Camera.main.GetComponent<RLCamera>().target);
            Assert.True(Gm.WaitingForPlayers.activeSelf);
            // While the others have not reported in, 1.2 s later the match is still waiting and
            // there is no ball.
            EngineHost.Step(1.2f);
            Assert.True(Gm.WaitingForPlayers.activeSelf);
            Assert.Null(GameObject.FindGameObjectWithTag("Ball"));
            InGame("Bob", "Cid", "Eve");
            // Once all have reported, the wait ends within about a second, the ball spawns and the
            // countdown shows 3 while the game is paused.
            Assert.True(EngineHost.StepUntil(() => !Gm.WaitingForPlayers.activeSelf, 1.05f));
            Assert.Equal("3", Countdown);
            Assert.NotNull(GameObject.FindGameObjectWithTag("Ball"));
            Assert.True(Gm.gamePause);
            // Two seconds take the countdown from 3 to 1; one more second shows GO and ends the
            // pause.
            EngineHost.Step(2f);
            Assert.Equal("1", Countdown);
            EngineHost.Step(1f);
            Assert.Equal("GO", Countdown);
            Assert.False(Gm.gamePause);
            // The car stays on its slot and stops being kinematic once play starts.
            Assert.Equal(GameObject.Find("OrangeSpawn0").transform.position, car.transform.position);
            Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        }

        static void Kickoff(params string[] others)
        {
            // Marks the given players as in the game and waits until play is unpaused; with no
            // names, it only waits for the next countdown to end.
            InGame(others);
            Assert.True(EngineHost.StepUntil(() => !Gm.gamePause, 5f));
        }
        static Rigidbody Ball { get { return GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>(); } }
        static void Shoot(float goalZ)
        {
            // Puts the ball at 80% of the way toward the goal line at goalZ, moving toward it;
            // goalZ = -Half is the end where orange scores.
            Ball.position = new Vector3(0, 2f, goalZ * 0.8f);
            Ball.velocity = new Vector3(0, 2f, goalZ * 0.4f);
        }
        static string Note { get { return GameObject.Find("Canvas").transform.Find("Notification").GetChild(0).GetComponent<Text>().text; } }
        static string NoteSprite { get { return GameObject.Find("Canvas").transform.Find("Notification").GetComponent<Image>().sprite.name; } }

        [Fact]
        public void GoalScoresForRoomAndScorerThenBallAndCarsComeBackAfterFiveSeconds()
        {
            Room room = Lobby(3, Team.red, true, ("Bob", Team.blue, 0));
            Kickoff("Bob");
            GameObject car = GameObject.Find("Player");
            // The car is moved off its slot, so the reset after the goal can be seen to bring it
            // back.
            car.transform.position = new Vector3(30, 0.3f, 10);
            Shoot(-StadiumScenes.Half);
            Assert.True(EngineHost.StepUntil(() => !GameObject.FindGameObjectWithTag("Ball"), 1f));
            Assert.Equal(1, room.CustomProperties["orange_score"]);
            Assert.Equal(1, PhotonNetwork.player.GetScore());
            Assert.Equal("ACE SCORED!", Note);
            string scoredSprite = NoteSprite;
            // The score label updates one second after the goal.
            EngineHost.Step(1f);
            Assert.Equal("1", Text("OrangeScore"));
            // 4.5 s after the goal there is still no ball; by 5.1 s it is back at the centre,
            // resting at its radius.
            EngineHost.Step(3.5f);
            Assert.Null(GameObject.FindGameObjectWithTag("Ball"));
            EngineHost.Step(0.6f);
            Assert.Equal(new Vector3(0, StadiumScenes.BallRadius, 0), Ball.position);
            // After a goal, my car returns to OrangeSpawn1, not to the kickoff slot OrangeSpawn0.
            Assert.Equal(GameObject.Find("OrangeSpawn1").transform.position, car.transform.position);
            Assert.Equal("3", Countdown);
            Assert.True(Gm.gamePause);

            Kickoff();
            PhotonPlayer bob = Other("Bob");
            Ball.GetComponent<PhotonView>().TransferOwnership(bob);   // Bob's car touched it last
            // Bob is blue, so his shot into this goal is an own goal: orange goes to 2 and Bob's
            // score stays 0.
            Shoot(-StadiumScenes.Half);
            Assert.True(EngineHost.StepUntil(() => !GameObject.FindGameObjectWithTag("Ball"), 1f));
            Assert.Equal(2, room.CustomProperties["orange_score"]);
            Assert.Equal(0, bob.GetScore());
            Assert.Equal("BOB SCORED WRONG!", Note);
            Assert.Equal("Notification2", NoteSprite);
            Assert.Equal("Notification0", scoredSprite);   // "o": orange scorer's style
        }

        /// <summary>
        /// The value of every TimeSync RPC sent so far, in order.
        /// </summary>
        static List<int> TimeSyncs { get { return PhotonNetwork.sentRpcs.Where(r => r.method == "TimeSync").Select(r => (int)r.args[0]).ToList(); } }
        static bool Shown(string name) { return GameObject.Find("Canvas").transform.Find(name).gameObject.activeSelf; }
        /// <summary>
        /// Finds a row by name under the holder and skips destroyed children; returns null when
        /// there is none.
        /// </summary>
        static Transform Row(string holder, string name) { return GameObject.Find(holder).transform.Cast<Transform>().FirstOrDefault(t => t && t.name == name); }

        [Fact]
        public void TimeOverShowsBoardsSavesProfileAndReturnsToLobby()
        {
            Room room = Lobby(1, Team.red, true, ("Bob", Team.blue, 0));
            PhotonPlayer bob = Other("Bob");
            // Bob's match stats come as JSON in his SCORES property, which the boards read.
            bob.SetCustomProperties(new Hashtable { { "SCORES", JsonUtility.ToJson(new AwardsPlayer.PlayerScore { PlayerName = "Bob", saves = 1, shots = 2, Score = 40 }) } });
            Kickoff("Bob");
            Shoot(-StadiumScenes.Half);
            // In a one-minute match the 10-second notice comes well inside 70 s.
            Assert.True(EngineHost.StepUntil(() => Note == "10 SECONDS LEFT!", 70f));
            Assert.Equal("0:10", room.CustomProperties["status"]);
            Assert.Equal(new[] { "0", "10" }, new[] { Text("Minutes"), Text("Seconds") });
            // The master sends TimeSync every ten seconds, from 50 down.
            Assert.Equal(new[] { 50, 40, 30, 20, 10 }, TimeSyncs);
            Assert.True(EngineHost.StepUntil(() => Gm.gameOver, 11f));
            GameObject.Find("NetworkTimer").GetComponent<PhotonView>().RpcFrom(bob, "TimeSync", 0);   // Bob's own zero, just after ours
            EngineHost.Frame();
            // Zero shows as 0:00, with the seconds padded to two digits.
            Assert.Equal(new[] { "0", "00" }, new[] { Text("Minutes"), Text("Seconds") });
            Assert.Equal(0, TimeSyncs.Last());
            Assert.True(Shown("AwardsBoard"));
            Assert.Equal("VICTORY", Text("Heading"));
            // One goal to none, as the Heading's VICTORY says.
            Assert.Equal(new[] { "1", "0" }, new[] { Text("OurGoals"), Text("EnemyGoals") });
            // Chat sending is hidden once the match is over.
            Assert.False(Scenes.Buttons["ChatSend"].gameObject.activeSelf);
            ProfileManager.PlayerProfile saved = JsonUtility.FromJson<ProfileManager.PlayerProfile>(PlayerPrefs.GetString("Pstats"));
            // The saved profile counts one goal, one match played and one win, no MVP, and 75 each
            // for score and currency.
            Assert.Equal(new[] { 1, 1, 1, 0, 0, 75, 75 }, new[] { saved.PlayerGoals, saved.PlayerMatchPlayed, saved.PlayerMatchWins, saved.PlayerMatchLoses, saved.PlayerMVP, saved.PlayerScore, saved.Currency1 });
            Assert.False(saved._IsPlayerLeftMatch);
            // The award lines fill in over three seconds: 75 xp for the win and 75 in total.
            EngineHost.Step(3f);
            Assert.Equal("+75xp", Text("WinAward/Text"));
            Assert.Equal("75", Text("TotalXPAward/Text"));
            EngineHost.Step(13.1f);   // the final board fills on the next one-second refresh
            Assert.False(Shown("AwardsBoard"));
            Assert.True(Shown("ScoreBoard") && Shown("MatchOver"));
            Assert.Equal(new[] { "1", "0" }, new[] { Text("OrangeTotal"), Text("PurpleTotal") });
            Assert.Equal("1", Row("OrangeRows", Me).Find("Goals").GetComponent<Text>().text);
            // The MVP flags are read before the scene changes and checked at the end.
            bool[] mvp = { Row("OrangeRows", Me).Find("MVP").GetComponent<Image>().enabled, Row("PurpleRows", "Bob").Find("MVP").GetComponent<Image>().enabled };
            Assert.Equal("40", Row("PurpleRows", "Bob").Find("Score").GetComponent<Text>().text);
            // Within 7.5 s the game goes back to the menu but stays in the room.
            Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveSceneIndex == Scenes.MainMenu, 7.5f));
            EngineHost.Frame();
            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("InRoom", room.CustomProperties["status"]);
            // The room's status and scores are reset for the next match.
            Assert.Equal(0, room.CustomProperties["orange_score"]);
            Assert.Equal(new[] { false, true }, mvp);   // the board's MVP is the one the match awarded (Bob's 40 points to 0)
        }

        [Fact]
        public void JoinedPlayerTakesFreeSlotAndFollowsMastersTimeCorrections()
        {
            Room room = Lobby(3, Team.blue, false, ("Hal", Team.red, 0), ("Bob", Team.blue, 0));
            Assert.Equal(GameObject.Find("PurpleSpawn1").transform.position, GameObject.Find("Player").transform.position);
            InGame("Bob");   // Hal never reports: the start waits about 10 s for him
            // At 9.5 s the game still waits for Hal, and play starts within five more seconds.
            EngineHost.Step(9.5f);
            Assert.True(Gm.WaitingForPlayers.activeSelf);
            Assert.True(EngineHost.StepUntil(() => !Gm.gamePause, 5f));
            Assert.Null(GameObject.FindGameObjectWithTag("Ball"));   // the master's to spawn
            EngineHost.Step(10.5f);
            // About 10.5 s into a three-minute match, the minutes label shows 2.
            Assert.Equal("2", Text("Minutes"));
            // A joiner sends no TimeSync and leaves the status as the lobby set it.
            Assert.Empty(TimeSyncs);
            Assert.Equal("0:0", room.CustomProperties["status"]);
            // The master's 60 resets my clock to one minute and triggers the notice.
            GameObject.Find("NetworkTimer").GetComponent<PhotonView>().RpcFrom(Other("Hal"), "TimeSync", 60);
            EngineHost.Frame();
            Assert.Equal("1 MINUTE LEFT!", Note);
            EngineHost.Step(1f);
            // One second later the clock reads 0:59.
            Assert.Equal(new[] { "0", "59" }, new[] { Text("Minutes"), Text("Seconds") });
        }

        [Fact]
        public void PingIsPublishedAveragedWarnedAndFiveHighReadingsDisconnect()
        {
            Room room = Lobby(3, Team.red, true, ("Bob", Team.blue, 0));
            // Bob's 100 is the other value in the room average.
            Other("Bob").SetCustomProperties(new Hashtable { { "ping", 100 } });
            Image warning = GameObject.Find("PingWarning").GetComponent<Image>();
            PhotonNetwork.simulatedPing = 300;
            EngineHost.Step(1.5f);
            Assert.Equal(300, PhotonNetwork.player.CustomProperties["ping"]);
            // The room ping averages my 300 and Bob's 100 to 200.
            Assert.Equal(200, room.CustomProperties["ping"]);
            Assert.False(warning.enabled);
            // Staying high for four more seconds turns on the warning and its animation.
            EngineHost.Step(4f);
            Assert.True(warning.enabled && warning.GetComponent<Animator>().enabled);
            PhotonNetwork.simulatedPing = 100;
            // After the ping drops, the warning stays on for four seconds and is off by five.
            EngineHost.Step(4f);
            Assert.True(warning.enabled);
            EngineHost.Step(1f);
            Assert.False(warning.enabled || warning.GetComponent<Animator>().enabled);

            // Four high seconds, one low second, then four high seconds keep the player in the
            // room; a fifth high second in that run disconnects.
            PhotonNetwork.simulatedPing = 650;
            EngineHost.Step(4f);
            PhotonNetwork.simulatedPing = 100;
            EngineHost.Step(1f);
            PhotonNetwork.simulatedPing = 650;
            EngineHost.Step(4f);
            Assert.True(PhotonNetwork.inRoom);
            EngineHost.Step(1f);
            Assert.False(PhotonNetwork.inRoom);   // disconnected, back in the menu (which connects again)
            Assert.Equal(Scenes.MainMenu, EngineHost.ActiveSceneIndex);
        }

        [Fact]
        public void GameChatGoesByRpcThroughTranslationIntoHistory()
        {
            Lobby(3, Team.red, true, ("Bob", Team.blue, 0));
            InputField input = GameObject.Find("ChatInput").GetComponent<InputField>();
            Text history = GameObject.Find("ChatHistory").GetComponent<Text>();
            input.text = "gg <b>wp";
            Scenes.Click("ChatSend");
            PhotonNetwork.SentRpc rpc = PhotonNetwork.sentRpcs.Last();
            Assert.Equal(("GameChatting", PhotonTargets.All), (rpc.method, rpc.target));
            // The '<' is taken out and the name is coloured, with no space before the colon.
            Assert.Equal("<color=#ffb833>Ace</color>:gg b>wp", history.text);
            Assert.True(GameObject.Find("ChatBackground").GetComponent<Image>().enabled);
            int sent = PhotonNetwork.sentRpcs.Count;
            // A second click right after the send sends no RPC.
            Scenes.Click("ChatSend");
            Assert.Equal(sent, PhotonNetwork.sentRpcs.Count);
            GameObject.Find("GameChat").GetComponent<PhotonView>().RpcFrom(Other("Bob"), "GameChatting", "<color=#342DFF>Bob</color>:nice: shot");
            EngineHost.Frame();
            Assert.EndsWith("wp\n<color=#342DFF>Bob</color>:nice: shot", history.text);
            // After seven seconds without messages, the history text is hidden.
            EngineHost.Step(7f);
            Assert.False(history.enabled);
        }

        [Fact]
        public void PowerupRefillsLowBoostOnlyAndComesBackLater()
        {
            Lobby(3, Team.red, true, ("Bob", Team.blue, 0));
            Kickoff("Bob");
            FunCarController car = GameObject.Find("Player").GetComponent<FunCarController>();
            GameObject pad = GameObject.Find("BoostPad0"), pad2 = GameObject.Find("BoostPad2");
            // Boost starts at 2.
            Assert.Equal(2f, car.boostTime);
            void DriveInto(GameObject p)
            {
                // Starts 8 units before the pad, slightly lower, moving along +z at 20; 0.6 s
                // covers 12 units, which carries the car through the pad.
                car.transform.position = p.transform.position + new Vector3(0, -0.2f, -8f);
                car.transform.rotation = Quaternion.identity;
                car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20f);
                EngineHost.Step(0.6f);
            }
            DriveInto(pad);
            // The pickup raises boost from 2 to 7 and counts in the profile; the pad turns off its
            // collider and particles and plays its sound.
            Assert.Equal(7f, car.boostTime);
            Assert.Equal(1, ProfileManager.Instance.Pstats.PlayerBoosts);
            Assert.False(pad.GetComponent<SphereCollider>().enabled);
            Assert.False(pad.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(pad.GetComponent<AudioSource>().isPlaying);
            DriveInto(pad2);
            // With boost at 7, the second pad gives nothing and stays enabled.
            Assert.Equal(7f, car.boostTime);
            Assert.True(pad2.GetComponent<SphereCollider>().enabled);
            // The first pad is still off about 30 s after the pickup and comes back within 21 s
            // more.
            EngineHost.Step(29f);
            Assert.False(pad.GetComponent<SphereCollider>().enabled);
            Assert.True(EngineHost.StepUntil(() => pad.GetComponent<SphereCollider>().enabled, 21f));
            Assert.True(pad.GetComponentInChildren<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void RemoteCarsGetNameTagsInTeamColour()
        {
            Lobby(3, Team.red, true, ("Bob", Team.blue, 0), ("Cid", Team.red, 1));
            // Each car is created as owned by one of the remote players.
            GameObject bobCar = PhotonNetwork.InstantiateFrom(Other("Bob"), "Car2", new Vector3(0, 0, -40), Quaternion.identity);
            PhotonNetwork.InstantiateFrom(Other("Cid"), "Car3", new Vector3(10, 0, 40), Quaternion.identity);
            EngineHost.Frame();
            Image[] tags = GameObject.Find("HUDCanvas").GetComponentsInChildren<Image>();
            // One tag for each remote car, in creation order, and none for my own car.
            Assert.Equal(new[] { "Bob", "Cid" }, tags.Select(t => t.GetComponentInChildren<Text>().text));
            // Blue's tag is blue and red's is orange, both with alpha 100.
            Assert.Equal(new Color32[] { new Color32(0, 0, 255, 100), new Color32(255, 165, 0, 100) }, tags.Select(t => (Color32)t.color));
            Assert.Null(GameObject.Find("Player").GetComponent<HUDBar1>());
            // The tag sits at the screen point four units above the car.
            Assert.Equal(Camera.main.WorldToScreenPoint(bobCar.transform.position + Vector3.up * 4f), tags[0].transform.position);
            bobCar.GetComponentInChildren<Renderer>().enabled = false;
            EngineHost.Frame();
            // Hiding the car's renderer hides its tag.
            Assert.False(tags[0].gameObject.activeSelf);
            PhotonNetwork.Destroy(bobCar);
            EngineHost.Step(0.04f);
            // Destroying the car destroys its tag within 0.04 s.
            Assert.False(tags[0]);
        }

        [Fact]
        public void LeaverKeepsGoalsOnBoardEmptyTeamEndsMatchAndQuitLeavesForMenu()
        {
            Room room = Lobby(3, Team.red, true, ("Bob", Team.blue, 0), ("Dan", Team.blue, 1), ("Cid", Team.red, 1));
            Kickoff("Bob", "Dan", "Cid");
            PhotonPlayer bob = Other("Bob");
            bob.AddScore(2);
            // Steps past a one-second refresh so the board records Bob's two goals while he is
            // still present.
            EngineHost.Step(1.1f);
            room.RemovePlayer(bob);
            Scenes.Click("ScoreBoardButton");
            EngineHost.Step(2.1f);
            // Dan is still on blue, so Bob leaving does not end the match.
            Assert.False(Gm.gameOver);
            // Read before the next removal; ?. gives null if Bob's row is gone.
            string kept = Row("PurpleRows", "Bob")?.Find("Goals").GetComponent<Text>().text;
            room.RemovePlayer(Other("Dan"));
            EngineHost.Step(0.1f);
            // Dan leaving empties blue and ends the match within 0.1 s.
            Assert.True(Gm.gameOver);
            Assert.True(Shown("AwardsBoard"));
            room.RemovePlayer(Other("Cid"));   // after the end: the match is not ended again
            EngineHost.Step(0.1f);
            // Cid leaves after the end, and the profile still counts only one match played.
            Assert.Equal(1, ProfileManager.Instance.Pstats.PlayerMatchPlayed);
            Scenes.Click("QuitButton");
            // Confirming the quit leaves the room and returns to the menu.
            Scenes.Click("QuitYes");
            Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveSceneIndex == Scenes.MainMenu, 0.1f));
            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal("2", kept);   // Bob's row keeps his goals after he left
        }
    }
}
