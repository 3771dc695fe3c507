/*
 * Drives the online lobby through the menu's own UI. Each test loads the menu and joins or hosts a
 * room through the OnlineTest helpers. It then changes buttons, room or player properties and
 * RPCs, and checks the lobby's player rows, chat history and Photon properties. Remote players and
 * their properties come from Room.AddPlayer and SetCustomProperties, so a test can change another
 * player's state between engine steps. EngineHost.Step and StepUntil advance the engine clock, and
 * several checks sit in time windows counted from a click or from a countdown's start.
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
    /// The online lobby (screen 4). One second after online play opens, NetManOnline runs its Start again and, in a
    /// room, resets the player's ready state and the chat; the signature check opens online play at once, so
    /// checks of ready state and chat happen in the first second.
    /// </summary>
    public class OnlineLobbyTests : OnlineTest
    {
        /// <summary>
        /// Rows of the player list on screen 4, with destroyed children filtered out so rows
        /// removed by a refresh are not counted.
        /// </summary>
        static List<Transform> PlayerRows() { return Rows(Part(4, "PlayerListContent")); }
        /// <summary>
        /// In the expectations below, child 0 of a row carries a Platform sprite, child 2 a car
        /// sprite and child 3 a Light sprite.
        /// </summary>
        static string Sprite(Transform row, int child) { return row.GetChild(child).GetComponent<Image>().sprite.name; }
        /// <summary>
        /// activeSelf ignores the parents, so a button inside a hidden panel still reads as active.
        /// </summary>
        static bool Active(string button) { return Scenes.Buttons[button].gameObject.activeSelf; }

        [Fact]
        public void JoiningShowsLobbyWithPlayerRows()
        {
            Menu();
            // Set before joining so that the join copies it into the player's PPURL property.
            ProfileManager.Instance.Pstats.PlayerProfileURL = "https://pictures.example/me.png";
            Room room = PhotonNetwork.AddRoom("Arena", 6, RoomProps(3, 90));
            room.AddPlayer("Bob", PlayerProps(Team.red, 90, true, "Windows"));
            room.AddPlayer("Carl", PlayerProps(Team.blue, 150, false, "IOS"));
            JoinByTap("Arena");
            // One frame lets the lobby build its player rows after the join.
            EngineHost.Frame();

            Assert.True(Shown("WaitingLobbyPanel"));
            Assert.False(Shown("LOI"));
            Hashtable mine = PhotonNetwork.player.CustomProperties;
            Assert.Equal("https://pictures.example/me.png", mine["PPURL"]);
            Assert.Equal("main", mine["PlayerInGame"]);
            Assert.Equal(false, mine["isReady"]);
            // Bob, the first player added to the room, is the one the owner label names.
            Assert.Equal("Bob's Room", Part(4, "RoomOwner").GetComponent<Text>().text);

            List<Transform> rows = PlayerRows();
            // The local player's row comes first, then the others in the order they were added.
            Assert.Equal(new[] { Me, "Bob", "Carl" }, rows.Select(r => r.GetChild(1).GetComponent<Text>().text));
            // Android, Windows and IOS map to Platform0, Platform2 and Platform1.
            Assert.Equal(new[] { "Platform0", "Platform2", "Platform1" }, rows.Select(r => Sprite(r, 0)));
            // Red players (me and Bob) get OrangeCar and blue Carl gets PurpleCar.
            Assert.Equal(new[] { "OrangeCar", "OrangeCar", "PurpleCar" }, rows.Select(r => Sprite(r, 2)));
            // Ready Bob shows Light0; the two players who are not ready show Light1.
            Assert.Equal(new[] { "Light1", "Light0", "Light1" }, rows.Select(r => Sprite(r, 3)));
            Assert.Equal(new[] { "50", "90", "150" }, rows.Select(r => r.GetChild(4).GetComponent<Text>().text));
            // Pings 50 and 90 fill the signal bar completely, while 150 fills it to 0.498.
            Assert.Equal(new[] { 1f, 1f, 0.498f }, rows.Select(r => r.GetChild(4).GetChild(1).GetComponent<Image>().fillAmount));
            Assert.Equal(new[] { false, true, false }, rows.Select(r => r.GetChild(5).gameObject.activeSelf));   // under the last red player
            // Only the local player's row is tinted, with alpha 0.3.
            Assert.Equal(new[] { 0.3f, 0f, 0f }, rows.Select(r => r.GetComponent<Image>().color.a));
            // A player who joins and is not master gets no host settings button.
            Assert.False(Active("HostSettingpmn"));
        }

        [Fact]
        public void PlayerWithoutTeamJoinsTheSmallerTeam()
        {
            Menu();
            Room room = PhotonNetwork.AddRoom("Arena", 6, RoomProps(3, 90));
            room.AddPlayer("Bob", PlayerProps(Team.red));
            room.AddPlayer("Dan", PlayerProps(Team.red));
            room.AddPlayer("Carl", PlayerProps(Team.blue));
            PhotonNetwork.player.SetTeam(Team.none);   // the menu's Start sets red; a player whose team was never set
            JoinByTap("Arena");
            // With two red and one blue, the team-less joiner is put on blue, the smaller team.
            Assert.Equal(Team.blue, PhotonNetwork.player.GetTeam());
        }

        [Fact]
        public void ReadyTeamAndMasterStadiumReachTheJoinedPlayersLobby()
        {
            Menu();
            Room room = PhotonNetwork.AddRoom("Arena", 6, RoomProps(3, 90));
            PhotonPlayer bob = room.AddPlayer("Bob", PlayerProps(Team.blue));
            JoinByTap("Arena");

            // The click sets isReady at once, without waiting for a refresh.
            Scenes.Click("ReadyButton");
            Assert.Equal(true, PhotonNetwork.player.CustomProperties["isReady"]);
            // The Ready and NotReady buttons swap within 0.12 s.
            EngineHost.Step(0.12f);
            Assert.False(Active("ReadyButton"));
            Assert.True(Active("NotReadyButton"));
            Scenes.Click("NotReadyButton");
            Assert.Equal(false, PhotonNetwork.player.CustomProperties["isReady"]);

            Ui.ChangeTeam();   // its buttons are hidden online (SmartButton), the call is the menu's
            Assert.Equal(Team.blue, PhotonNetwork.player.GetTeam());
            room.SetCustomProperties(new Hashtable { { "stadium", "4" } });   // Bob, the master, picks MOONLIGHT
            // The rows only pick up changes on their refresh, so this waits up to 1.2 s for my row
            // to show PurpleCar, the blue car.
            Assert.True(EngineHost.StepUntil(() => PlayerRows().Any(r => r.name == Me && Sprite(r, 2) == "PurpleCar"), 1.2f));
            // The same refresh reads the room's stadium 4 and names it MOONLIGHT.
            Assert.Equal("MOONLIGHT", Part(4, "GameSettingsMap").GetComponent<Text>().text);
        }

        [Fact]
        public void HostReadyAloneHidesSettingsAndWarnsOncePerReadyPeriod()
        {
            Menu();
            Host("Arena");
            const string warning = "Minimum 2 Players Required!!!";
            Assert.True(Active("HostSettingpmn"));

            Scenes.Click("ReadyButton");
            // Once the host is ready, both stadium buttons are hidden, so the stadium cannot
            // change.
            Assert.False(Active("HostSettingpmn") || Active("HostSettingnmt"));
            EngineHost.Step(0.1f);
            // A single warning for this ready period, however many updates ran in the 0.1 s.
            Assert.Equal(1, Count(Chat, warning));
            Scenes.Click("NotReadyButton");
            Assert.True(Active("HostSettingpmn"));
            EngineHost.Step(0.1f);
            Scenes.Click("ReadyButton");
            EngineHost.Step(0.1f);
            // Going not-ready and then ready again opens a new period, so a second warning
            // appears.
            Assert.Equal(2, Count(Chat, warning));
            // Alone in the room, no countdown starts, so the status stays InRoom.
            Assert.Equal("InRoom", PhotonNetwork.room.CustomProperties["status"]);
        }

        [Fact]
        public void AllReadyStartsCountdownThatStopsWhenSomeoneUnreadies()
        {
            Menu();
            Room room = PhotonNetwork.AddRoom("Arena", 6, RoomProps(3, 90));
            PhotonPlayer bob = room.AddPlayer("Bob", PlayerProps(Team.red, 60, true));
            JoinByTap("Arena");
            const string five = "<color=#33ff33>5</color>", four = "<color=#33ff33>4</color>", unbalanced = "Team Is Unbalanced!!!";

            Scenes.Click("ReadyButton");
            // The countdown's start time, used for the window in the last check.
            float start = Time.time;
            EngineHost.Frame();
            Assert.Equal(1, Count(Chat, five));
            Assert.Equal(1, Count(Chat, unbalanced));   // two red, none blue: the countdown still runs
            // The status "0:0" in the room marks a running countdown.
            Assert.Equal("0:0", room.CustomProperties["status"]);

            // Bob unreadies, so the countdown stops and the status goes back to InRoom.
            bob.SetCustomProperties(new Hashtable { { "isReady", false } });
            EngineHost.Step(0.06f);
            Assert.Equal("InRoom", room.CustomProperties["status"]);
            // Ready again restarts the countdown: a second 5 and a second warning appear in the
            // chat.
            bob.SetCustomProperties(new Hashtable { { "isReady", true } });
            EngineHost.Step(0.06f);
            Assert.Equal(2, Count(Chat, five));
            Assert.Equal(2, Count(Chat, unbalanced));

            // The stopped countdown would say 4 one second after it began; the new one is not there yet.
            Assert.False(EngineHost.StepUntil(() => Count(Chat, four) > 0, start + 1.06f - Time.time));
        }

        [Fact]
        public void MasterMovesOnePlayerPerBalanceCall()
        {
            Menu();
            Host("Arena");
            foreach (string n in new[] { "R1", "R2", "R3" }) PhotonNetwork.room.AddPlayer(n, PlayerProps(Team.red));

            // The host starts on red, so four players are red; in 1.3 s the master balances once
            // and moves exactly one of them to blue.
            EngineHost.Step(1.3f);
            Assert.Equal(1, PhotonNetwork.playerList.Count(p => p.GetTeam() == Team.blue));
            Assert.Equal(3, PhotonNetwork.playerList.Count(p => p.GetTeam() == Team.red));
        }

        [Fact]
        public void HostStadiumButtonsWrapAndPushToRoom()
        {
            Menu();
            Host("Arena");
            Text map = Part(4, "GameSettingsMap").GetComponent<Text>();
            // This button wraps round to stadium 5, the last one, and writes it to the room; the
            // next button then wraps to stadium 2.
            Scenes.Click("HostSettingpmn");
            Assert.Equal("CLOUD MATRIX", map.text);
            // Appending "" compares the values as text, whether the property is stored as an int
            // or a string.
            Assert.Equal("5", PhotonNetwork.room.CustomProperties["stadium"] + "");
            Scenes.Click("HostSettingnmn");
            Assert.Equal("MOSAIC PARK", map.text);
            Assert.Equal("2", PhotonNetwork.room.CustomProperties["stadium"] + "");
        }

        [Fact]
        public void GameSettingsStadiumStaysWithinTheStadiums()
        {
            Menu();
            Host("Arena");
            Text map = Part(4, "GameSettingsMap").GetComponent<Text>();
            Image image = Part(4, "GameSettingsMapImage").GetComponent<Image>();
            // Five clicks upward stop at stadium 5 instead of going past it, and the image index
            // stadium - 1 gives Stadium4.
            for (int i = 0; i < 5; i++) Scenes.Click("GameSetting01");
            Assert.Equal("Stadium4", image.sprite.name);   // stadiumImages is read with stadium - 1
            EngineHost.Step(1.05f);   // the player list's refresh reads the room's stadium back
            Assert.Equal("CLOUD MATRIX", map.text);
            Assert.Equal("5", PhotonNetwork.room.CustomProperties["stadium"] + "");
            // Five clicks downward stop at stadium 2, the lowest, which shows as MOSAIC PARK with
            // image Stadium1.
            for (int i = 0; i < 5; i++) Scenes.Click("GameSetting00");
            Assert.Equal("MOSAIC PARK", map.text);
            Assert.Equal("Stadium1", image.sprite.name);
        }

        [Theory]
        [InlineData("KickPlayer", " Kicked By Host")]
        [InlineData("MakeHost", " Is Now Host")]
        public void HostActsOnTheTappedPlayerRow(string button, string message)
        {
            Menu();
            Host("Arena");
            PhotonPlayer bob = PhotonNetwork.room.AddPlayer("Bob", PlayerProps(Team.blue));
            // Waits until Bob's row exists, because rows only appear on a refresh of the list.
            Assert.True(EngineHost.StepUntil(() => PlayerRows().Any(r => r.name == "Bob"), 0.5f));
            // Tapping the row makes Bob the target of the host's Kick and MakeHost buttons.
            PlayerRows().First(r => r.name == "Bob").GetComponent<Button>().onClick.Invoke();
            Scenes.Click(button);
            EngineHost.Frame();
            Assert.Contains("Bob" + message, Chat);
            // Kick removes Bob from the player list, while MakeHost keeps him there and makes him
            // master; neither button does both.
            Assert.Equal(button == "KickPlayer", !PhotonNetwork.playerList.Contains(bob));
            Assert.Equal(button == "MakeHost", bob.IsMasterClient);
        }

        [Fact]
        public void LobbyChatGoesByRpcThroughTranslationIntoHistory()
        {
            Menu();
            Room room = PhotonNetwork.AddRoom("Arena", 6, RoomProps(3, 90));
            PhotonPlayer bob = room.AddPlayer("Bob", PlayerProps(Team.blue));
            JoinByTap("Arena");

            Scenes.ChatInput.text = "hi <b>there";
            Scenes.Click("SendChatButton");
            // The message goes out as a LobbyChatting RPC to All, so the sender also receives
            // their own line.
            PhotonNetwork.SentRpc rpc = PhotonNetwork.sentRpcs.Last();
            Assert.Equal("LobbyChatting", rpc.method);
            Assert.Equal(PhotonTargets.All, rpc.target);
            // The '<' is taken out of the typed text, so "<b>there" becomes "b>there", and the
            // sender's name is coloured.
            Assert.EndsWith("\n<color=#ffb833>" + Me + "</color> : hi b>there", Chat);

            int sent = PhotonNetwork.sentRpcs.Count;
            // With empty input, the click sends no RPC.
            Scenes.ChatInput.text = "";
            Scenes.Click("SendChatButton");
            Assert.Equal(sent, PhotonNetwork.sentRpcs.Count);

            // Bob's line comes in through the same RPC and is added unchanged, including the colon
            // inside the text.
            Scenes.Chat.GetComponent<PhotonView>().RpcFrom(bob, "LobbyChatting", "<color=#342DFF>Bob</color> : gg: wp");
            EngineHost.Frame();
            Assert.EndsWith("\n<color=#342DFF>Bob</color> : gg: wp", Chat);
        }
    }
}
