/*
 * Holds the shared base for the online menu tests and the tests of hosting, the room list, quick
 * match and region choice. OnlineTest loads the menu and finds UI by screen id and child name. It
 * builds property tables in the shape the game reads and clicks through the paths that open the
 * room list, join by tapping a row or host a named room. Each helper waits with StepUntil under a
 * short limit, so a slow step fails an assertion instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Tests
{
    /// <summary>
    /// The main menu as the engine loads it, with online play on the room-server stand-in. The signature check
    /// quits the game 2 s after the menu starts, so every test acts within that time.
    /// </summary>
    public abstract class OnlineTest : EngineTest
    {
        protected static UI_Manager Ui { get { return Scenes.Ui; } }
        protected static string Me { get { return ProfileManager.Instance.Pstats.PlayerName; } }

        /// <summary>Loads the menu; the signature check opens online play, which connects to the server's lobby.</summary>
        protected static void Menu()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.MainMenu);
            // Waits at most 0.2 s for the lobby; every later step assumes the connection is up.
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.insideLobby, 0.2f));
        }

        protected static bool Shown(string screen) { return Ui.CheckActive(screen); }
        /// <summary>
        /// Finds a child by name or path under the screen with that id; First throws if no screen
        /// has the id.
        /// </summary>
        protected static Transform Part(int screen, string name) { return Ui.GameScreens.First(s => s.ScreenId == screen).Screen.transform.Find(name); }
        /// <summary>
        /// Children in order, with destroyed ones filtered out.
        /// </summary>
        protected static List<Transform> Rows(Transform holder) { return Enumerable.Range(0, holder.childCount).Select(holder.GetChild).Where(t => t).ToList(); }
        protected static string Chat { get { return Part(4, "Chat").Find("ChatHistory").GetComponent<Text>().text; } }
        /// <summary>
        /// Counts occurrences of the literal text; Escape stops rich-text characters from acting as
        /// regex syntax.
        /// </summary>
        protected static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

        protected static Hashtable RoomProps(int stadium, int ping, string status = "InRoom")
        {
            // matchTime is always 5; status defaults to InRoom, the value the join tests treat as
            // open.
            return new Hashtable { { "stadium", stadium }, { "matchTime", 5 }, { "ping", ping }, { "status", status } };
        }
        protected static Hashtable PlayerProps(PunTeams.Team team, int ping = 60, bool ready = false, string platform = "Android")
        {
            // The team goes in as a byte.
            return new Hashtable { { "team", (byte)team }, { "ping", ping }, { "isReady", ready }, { "plateform", platform } };
        }

        /// <summary>Play, online play, room list: the rows the list shows (the old ones are gone after a frame).</summary>
        protected static List<roomdata> OpenRoomList()
        {
            Scenes.Click("PlayButton");
            Scenes.Click("OnlinePlayButton");
            Scenes.Click("JoinButton");
            EngineHost.Frame();
            return Rows(Part(3, "RoomListContent")).Select(t => t.GetComponent<roomdata>()).ToList();
        }
        /// <summary>
        /// The room labels in list order, joined by spaces.
        /// </summary>
        protected static string Listed() { return string.Join(" ", OpenRoomList().Select(r => r.RoomLable.text)); }
        protected static void Tap(roomdata row) { row.GetComponent<Button>().onClick.Invoke(); }

        protected static void JoinByTap(string room)
        {
            // First throws if the room is not listed.
            Tap(OpenRoomList().First(r => r.RoomLable.text == room));
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 0.1f));
        }

        protected static void Host(string roomName)
        {
            Scenes.Click("PlayButton");
            Scenes.Click("OnlinePlayButton");
            Scenes.RoomNameInput.text = roomName;
            Scenes.Click("HostButton");
            // Hosting gets up to one second to put the player in the room.
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 1f));
        }
    }

    public class OnlineRoomTests : OnlineTest
    {
        [Fact]
        public void HostButtonCreatesNumberedRoomWithChosenSettings()
        {
            Menu();
            // Ping 80 ends up in the room's ping property.
            PhotonNetwork.simulatedPing = 80;
            Scenes.Click("PlayButton");
            Scenes.Click("OnlinePlayButton");
            // 2v2 limits the room to four players.
            Part(2, "2v2").GetComponent<Toggle>().isOn = true;
            // Next shows DENNFIELD, which the room stores as stadium 3.
            Scenes.Click("StadiumNext");
            Assert.Equal("DENNFIELD", Part(2, "StadiumName").GetComponent<Text>().text);
            Scenes.RoomNameInput.text = "Arena";
            Scenes.Click("HostButton");
            Assert.True(Shown("LOI"));

            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 1f));
            Room room = PhotonNetwork.room;
            // The name is '#', four or five digits, '-', then the player name.
            Assert.Matches("^#\\d{4,5}-" + Regex.Escape(Me) + "$", room.Name);
            Assert.Equal(4, room.MaxPlayers);
            string[] expected = { "stadium", "3", "matchTime", "5", "ping", "80", "status", "InRoom", "orange_score", "0", "purple_score", "0" };
            // Compared as text, so an int or a string value both match.
            for (int i = 0; i < expected.Length; i += 2) Assert.Equal(expected[i + 1], room.CustomProperties[expected[i]] + "");
            Assert.True(Shown("WaitingLobbyPanel"));
            Assert.False(Shown("LOI") || Shown("JoinORHostPanel"));
        }

        [Fact]
        public void HostingWithoutRoomNameNotifiesAndCreatesNothing()
        {
            Menu();
            Scenes.Click("PlayButton");
            Scenes.Click("OnlinePlayButton");
            Scenes.RoomNameInput.text = "";
            Scenes.Click("HostButton");
            EngineHost.Step(0.6f);

            // Exactly one notification; Single throws if there are more or none.
            Text note = Rows(Ui.Canvas.transform.Find("Notifications")).Single().GetComponentInChildren<Text>();
            Assert.Equal("Enter Room Name!", note.text);
            Assert.Equal(Color.red, note.color);
            Assert.False(Shown("LOI"));
            Assert.False(PhotonNetwork.inRoom);
            Assert.Empty(PhotonNetwork.GetRoomList());
        }

        [Fact]
        public void WithoutNetworkHostShowsErrorAndListShowsConnectionMessage()
        {
            Menu();
            // The finally block restores reachability so later tests still have a network.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Scenes.Click("PlayButton");
                Scenes.Click("OnlinePlayButton");
                Scenes.RoomNameInput.text = "Arena";
                Scenes.Click("HostButton");
                // E404 is shown instead of LOI.
                Assert.True(Shown("E404"));
                Assert.False(Shown("LOI"));

                OpenRoomList();
                Transform message = Rows(Part(3, "RoomListContent")).Single();
                Assert.StartsWith("FAILED TO CONNECT SERVER", message.GetComponentInChildren<Text>().text);
                // No join happens later either.
                EngineHost.Step(0.6f);
                Assert.False(PhotonNetwork.inRoom);
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void RoomListShowsEmptyMessageThenSortsAndFilters()
        {
            Menu();
            OpenRoomList();
            // With no rooms, the list shows a single message row.
            Assert.StartsWith("NO ROOMS AVAILABLE", Rows(Part(3, "RoomListContent")).Single().GetComponentInChildren<Text>().text);

            PhotonNetwork.AddRoom("Alpha", 6, RoomProps(4, 120), "a1");
            PhotonNetwork.AddRoom("Bravo", 4, RoomProps(2, 180), "b1", "b2");
            PhotonNetwork.AddRoom("Charlie", 6, RoomProps(5, 30), "c1", "c2", "c3");
            Assert.Equal("Charlie Alpha Bravo", Listed());   // by ping, the list's first order
            // Pairs of sort button and expected order: NAME alphabetical; STADIUM 2, 4, 5; FREE by
            // most free seats (5, 3, 2); PING 30, 120, 180.
            string[] sorts = { "NAME", "Alpha Bravo Charlie", "STADIUM", "Bravo Alpha Charlie", "FREE", "Alpha Charlie Bravo", "PING", "Charlie Alpha Bravo" };
            for (int i = 0; i < sorts.Length; i += 2)
            {
                Scenes.Click("Sort" + sorts[i]);
                Assert.Equal(sorts[i + 1], Listed());
            }
            // "LIE" finds Charlie, so the search ignores case.
            Part(3, "SearchRoom").GetComponent<InputField>().text = "LIE";
            Assert.Equal("Charlie", Listed());
        }

        [Fact]
        public void RoomRowsShowSeatsStatusAndPingAndOnlyOpenRoomsJoin()
        {
            Menu();
            PhotonNetwork.AddRoom("A-Full", 2, RoomProps(2, 100), "a1", "a2");
            PhotonNetwork.AddRoom("B-Playing", 6, RoomProps(3, 140, "3:00"), "b1");
            PhotonNetwork.AddRoom("C-Open", 4, RoomProps(5, 160), "c1", "c2");
            PhotonNetwork.AddRoom("D-Far", 6, RoomProps(4, 161), "d1");
            Scenes.Click("PlayButton");
            Scenes.Click("OnlinePlayButton");
            Scenes.Click("SortNAME");
            List<roomdata> rows = OpenRoomList();

            // A full room shows FULL!, a room in play shows its status time, and only open rooms
            // keep an active join button.
            Assert.Equal(new[] { "FULL!", "3:00", "JoinButton", "JoinButton" }, rows.Select(r => r.join_btn.GetComponentInChildren<Text>().text));
            Assert.Equal(new[] { false, false, true, true }, rows.Select(r => r.join_btn.image.enabled));
            Assert.Equal(new[] { "2/2", "1/6", "2/4", "1/6" }, rows.Select(r => r.PlayersText.text));
            Assert.Equal(new[] { "MOSAIC PARK", "DENNFIELD", "CLOUD MATRIX", "MOONLIGHT" }, rows.Select(r => r.StadiumLabel.text));
            Assert.Equal(new[] { "100", "140", "160", "161" }, rows.Select(r => r.PingText.text));
            // Pings 100, 140, 160 and 161 give fills of 1, 0.771, 0.498 and 0.237; the colour goes
            // from yellow to red between 160 and 161.
            Assert.Equal(new[] { 1f, 0.771f, 0.498f, 0.237f }, rows.Select(r => r.PingSignal.fillAmount));
            Assert.Equal(new[] { Color.green, Color.yellow, Color.yellow, Color.red }, rows.Select(r => r.PingText.color));

            // Tapping the full row and the playing row does nothing.
            Tap(rows[0]);
            Tap(rows[1]);
            EngineHost.Step(0.1f);
            Assert.False(PhotonNetwork.inRoom);
            Assert.False(Shown("LOI"));
        }

        [Fact]
        public void TappingRoomThatFilledMeanwhileReturnsToList()
        {
            Menu();
            Room room = PhotonNetwork.AddRoom("Arena", 2, RoomProps(2, 50), "Bob");
            Tap(OpenRoomList().Single());
            Assert.True(Shown("LOI"));
            // Eve fills the room after the tap but before the join completes.
            room.AddPlayer("Eve");

            EngineHost.Step(0.1f);
            Assert.False(PhotonNetwork.inRoom);
            Assert.False(Shown("LOI"));
            // The player is sent back to the room list.
            Assert.True(Shown("RoomList"));
        }

        [Fact]
        public void QuickMatchJoinsAnOpenRoom()
        {
            Menu();
            PhotonNetwork.AddRoom("Busy", 6, RoomProps(2, 50, "3:00"), "b1");
            Room open = PhotonNetwork.AddRoom("Open", 6, RoomProps(3, 50), "o1");
            Scenes.Click("QuickMatchButton");
            Assert.Equal("SEARCHING...", Ui.QuickMatchStatus.text);

            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 0.2f));
            // The busy room, with status "3:00", is passed over.
            Assert.Same(open, PhotonNetwork.room);
            Assert.Equal("ROOM FOUND!", Ui.QuickMatchStatus.text);
            Assert.True(Shown("WaitingLobbyPanel"));
        }

        [Fact]
        public void QuickMatchHostsWhenNoRoomIsOpen()
        {
            Menu();
            PhotonNetwork.AddRoom("Busy", 6, RoomProps(2, 50, "3:00"), "b1");
            PhotonNetwork.AddRoom("Full", 2, RoomProps(2, 50), "f1", "f2");
            Scenes.Click("QuickMatchButton");

            // With no open room, the status changes to HOSTING....
            Assert.True(EngineHost.StepUntil(() => Ui.QuickMatchStatus.text == "HOSTING...", 0.2f));
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.inRoom, 0.2f));
            Room room = PhotonNetwork.room;
            Assert.Matches("^#\\d{4,5}-" + Regex.Escape(Me) + "$", room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            // A room hosted by quick match takes six players.
            Assert.Equal(6, room.MaxPlayers);
            Assert.Equal("InRoom", room.CustomProperties["status"]);
            Assert.Equal("ROOM FOUND!", Ui.QuickMatchStatus.text);
        }

        [Fact]
        public void StopQuickPlayAfterTheRequestLeavesTheFoundRoom()
        {
            Menu();
            Room open = PhotonNetwork.AddRoom("Open", 6, RoomProps(3, 50), "o1");
            Scenes.Click("QuickMatchButton");
            EngineHost.Frame();   // the join request is on its way
            Scenes.Click("StopQuickMatchButton");
            // Stopping clears the status at once.
            Assert.Equal("", Ui.QuickMatchStatus.text);

            EngineHost.Step(0.2f);
            Assert.False(PhotonNetwork.inRoom);
            // Open still holds only o1, so the local player is not in it.
            Assert.Equal(1, open.PlayerCount);
            Assert.Equal("", Ui.QuickMatchStatus.text);
        }

        [Fact]
        public void RegionChoiceReconnectsAndListsThatRegionsRooms()
        {
            Menu();
            PhotonNetwork.AddRoom("EuRoom", 6, RoomProps(2, 50), "e1");
            // The menu starts in the region where EuRoom is listed.
            Assert.Equal("EuRoom", Listed());
            Dropdown regions = Ui.RegionSelectDropDown2;
            regions.value = 1;   // EUROPE, already connected there: the connection stays
            Assert.True(PhotonNetwork.insideLobby);

            regions.value = 2;   // USA
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.insideLobby, 0.3f));
            Assert.Equal(CloudRegionCode.us, PhotonNetwork.CloudRegion);
            PhotonNetwork.AddRoom("UsRoom", 6, RoomProps(2, 50), "u1");
            Assert.Equal("UsRoom", Listed());

            // bestRegion decides where AUTO connects.
            PhotonNetwork.bestRegion = CloudRegionCode.eu;
            regions.value = 0;   // AUTO: the best region
            // AUTO leaves the lobby at once to reconnect.
            Assert.False(PhotonNetwork.insideLobby);
            Assert.True(EngineHost.StepUntil(() => PhotonNetwork.insideLobby, 0.7f));
            Assert.Equal(CloudRegionCode.eu, PhotonNetwork.CloudRegion);
            // Back in EU, the earlier room is listed again.
            Assert.Equal("EuRoom", Listed());
        }
    }
}
