using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using M = Wlan_management;

namespace Game.Tests
{
    /// <summary>The LAN menu as the player reaches it: behind the signature check (which quits 2 s after the
    /// menu starts), local play picked. Run asserts each step still ran before that quit.</summary>
    static class Lan
    {
        public static void OpenMenu()
        {
            Scenes.Register();
            EngineHost.LoadScene(Scenes.MainMenu);
            EngineHost.Frame();
            Scenes.Click("LocalPlayButton");
        }

        public static void Run(float seconds)
        {
            EngineHost.Step(seconds);
            Assert.False(EngineHost.QuitRequested, "the signature check quit the game before the step ended");
        }

        public static NetworkDiscovery Discovery(string broadcast = null)
        {
            NetworkDiscovery d = new GameObject("OtherDeviceRadio").AddComponent<NetworkDiscovery>();
            if (broadcast == null) d.StartAsClient(); else { d.broadcastData = broadcast; d.StartAsServer(); }
            return d;
        }

        public static string Heard(NetworkDiscovery ear) { return Encoding.Unicode.GetString(ear.broadcastsReceived.Values.Single().broadcastData); }

        public static playerdata[] Players() { return Scenes.Lan.PlayerSpanParent.GetComponentsInChildren<playerdata>(true); }

        public static int Count(string text, string part) { return (text.Length - text.Replace(part, "").Length) / part.Length; }

        public static M.NetMadPlayer Player(string ip, string name, int team, bool ready, string ping = "0", bool host = false, int stadium = 0)
        {
            return new M.NetMadPlayer { PlayerIP = ip, PlayerName = name, MadTeam = team, Isready = ready, Ping = ping, Ishost = host, PlayerPlatform = "Android", PlayerCarId = 1, _HS_STADIUM = stadium };
        }
    }

    /// <summary>Another device on the LAN, played through the networking stand-in's own client: it records the game's
    /// messages it receives and sends its player data as the game would.</summary>
    sealed class LanDevice
    {
        public readonly NetworkClient Client = new NetworkClient();
        public readonly List<string> Chat = new List<string>(), Rooms = new List<string>();
        public readonly List<M.NetMadPlayer> Players = new List<M.NetMadPlayer>();
        public readonly string Name;

        public LanDevice(string name)
        {
            Name = name;
            Client.RegisterHandler(M.MyMsgType._ChatMsgId, m => Chat.Add(m.ReadMessage<M.NetChat>().Data));
            Client.RegisterHandler(M.MyMsgType._MadRoom, m => Rooms.Add(m.ReadMessage<M.MadRoom>().Data));
            Client.RegisterHandler(M.MyMsgType._MadPlayer, m => Players.Add(m.ReadMessage<M.NetMadPlayer>()));
            Client.Connect(Network.player.ipAddress, M.wlanListningPort);
        }

        public void Say(int team, bool ready, string ping = "20") { Client.Send(M.MyMsgType._MadPlayer, Lan.Player(Client.localAddress, Name, team, ready, ping)); }
        public void Chats(string text) { Client.Send(M.MyMsgType._ChatMsgId, new M.NetChat { Data = Name + " : " + text }); }
    }

    public class LanLobbyTests : EngineTest
    {
        static string History { get { return Scenes.Lan._chathistory.text; } }
        static bool Shown(string button) { return Scenes.Buttons[button].gameObject.activeSelf; }

        /// <summary>J11: the host hosts, joins the blue team and readies from the lobby buttons.</summary>
        [Fact]
        public void TeamAndReadyButtonsChangeThePlayerEverywhere()
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            LanDevice bob = new LanDevice("Bob");
            Lan.Run(0.2f);
            Assert.True(Shown("ReadyButton") && Shown("JoinBlueButton") && !Shown("NotReadyButton") && !Shown("JoinOrangeButton"));
            Scenes.Click("JoinBlueButton");
            Lan.Run(0.2f);
            Assert.True(Shown("JoinOrangeButton") && !Shown("JoinBlueButton"));
            Scenes.Click("ReadyButton");
            Lan.Run(0.2f);
            Assert.True(Shown("NotReadyButton") && !Shown("ReadyButton") && !Shown("JoinOrangeButton") && !Shown("JoinBlueButton"));
            Assert.All(Scenes.Lan.Host_setting_buttons, b => Assert.True(b.gameObject.activeSelf));

            Lan.Run(1.2f); // the next list rebuild
            playerdata row = Assert.Single(Lan.Players());
            Assert.Equal("LanPlayer1", row.Team.sprite.name);
            Assert.Equal("LanPlayer2", row.Ready.sprite.name);
            Assert.All(Scenes.Lan.Host_setting_buttons, b => Assert.False(b.gameObject.activeSelf));
            M.NetMadPlayer sent = bob.Players.Last();
            Assert.True(sent.Ishost && sent.Isready && sent.MadTeam == 1);
        }

        /// <summary>J11: the host's room settings wrap around, show the stadium's name and image and go out in the
        /// room data the host sends each second.</summary>
        [Fact]
        public void HostSettingsWrapAroundAndReachTheRoomData()
        {
            Lan.OpenMenu();
            GameObject.Find("1v1").GetComponent<Toggle>().isOn = true;
            Scenes.Click("HostButton");
            LanDevice bob = new LanDevice("Bob");
            string[] names = { "MOONLIGHT", "CLOUD MATRIX", "MOSAIC PARK" };
            foreach (string name in names)
            {
                Scenes.Click("HostSettingnmn");
                Assert.Equal(name, Scenes.Lan.madRoom_txtGS_MapName.text);
                Assert.Equal(name, Scenes.Lan.madRoom_txt_MapName.text);
            }
            Assert.Equal("Map1", Scenes.Lan.madRoom_imgGS_MapImage.sprite.name);
            Scenes.Click("HostSettingpmn");
            Assert.Equal("CLOUD MATRIX", Scenes.Lan.madRoom_txtGS_MapName.text);
            Assert.Equal("Map4", Scenes.Lan.madRoom_img_MapImage.sprite.name);
            for (int i = 0; i < 3; i++) Scenes.Click("HostSettingnmt"); // 5 -> 7 -> 8 -> 3
            Scenes.Click("HostSettingpmt");                            // 3 -> 8
            Scenes.Click("HostSettingpmt");                            // 8 -> 7
            Lan.Run(1.1f);
            Assert.Equal("127.0.0.1$" + Scenes.Wlan.PlayerName + "'s Room$2$4$7$$1/2$0$", bob.Rooms.Last());
            Scenes.Ui.ItemControl("p$mp");   // players 6 -> 4
            Assert.Equal(("4", "1/4"), (Scenes.Lan.ReturnRoomProps("mp"), Scenes.Lan.ReturnRoomProps("cp")));
        }

        /// <summary>J11: chat lines go through the server to every device, the sender's name in its team colour.</summary>
        [Fact]
        public void ChatReachesEveryDeviceInTeamColour()
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            LanDevice bob = new LanDevice("Bob");
            Lan.Run(0.1f);
            string me = Scenes.Wlan.PlayerName;
            Scenes.ChatInput.text = "hi";
            Scenes.Click("SendChatButton");
            Scenes.Click("JoinBlueButton");
            Scenes.Ui.SendChat("go blue");
            Scenes.Ui.SendChat("");
            bob.Chats("yo");
            Lan.Run(0.2f);
            string[] lines = { "<color=#ffb833>" + me + "</color> : hi", "<color=#342DFF>" + me + "</color> : go blue", "Bob : yo" };
            Assert.Equal("\n" + string.Join("\n", lines), History);
            Assert.Equal(lines, bob.Chat);
        }

        /// <summary>J11: with everyone ready, the start waits for a second player, then for both teams; each warning
        /// goes out once while everyone stays ready and again after someone un-readies.</summary>
        [Fact]
        public void StartWarningsGoOutOncePerReadyPeriod()
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            Scenes.Click("ReadyButton");
            LanDevice bob = new LanDevice("Bob");
            Lan.Run(0.3f);
            Assert.Equal(1, Lan.Count(History, "Minimum 2 Players Required!!!"));
            Assert.Contains(bob.Chat, c => c.Contains("Minimum 2 Players Required!!!"));
            bob.Say(0, true);
            Lan.Run(0.3f);
            bob.Say(0, false);
            Lan.Run(0.1f);
            bob.Say(0, true);
            Lan.Run(0.3f);
            Assert.Equal(2, Lan.Count(History, "Team Unbalanced!!!"));
            Assert.Equal(1, Lan.Count(History, "Minimum 2 Players Required!!!"));
            Assert.DoesNotContain("Game Starts", History);
        }

        /// <summary>The host readies, then Bob joins the blue team ready: the countdown starts.</summary>
        static LanDevice BothTeamsReady()
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            Scenes.Click("ReadyButton");
            LanDevice bob = new LanDevice("Bob");
            Lan.Run(0.1f);
            bob.Say(1, true);
            Lan.Run(0.15f);
            return bob;
        }

        /// <summary>J11: all ready on both teams: the host counts down 4, 3... on every device and hands the players,
        /// match time, local player and car to the match. (The 4 s countdown and the stadium load cannot finish
        /// before the signature check quits.)</summary>
        [Fact]
        public void CountdownStartsWhenBothTeamsAreReady()
        {
            LanDevice bob = BothTeamsReady();
            Assert.Equal("\nGame Starts In 4 second", History.Substring(History.IndexOf('\n', 1)));
            Assert.Equal(2, Scenes.Wlan.MadPlayers.Count);
            Assert.True(Scenes.Wlan.Mplayer.islocal);
            Assert.Equal(5, Scenes.Wlan.MadGameTime);
            Assert.Equal(1, Scenes.Wlan.madcarid);
            Lan.Run(1f);
            Assert.EndsWith("Game Starts In 4 second\n3", History);
            Assert.Equal("3", bob.Chat.Last());
        }

        /// <summary>J11: a player un-readying stops the countdown; readying again starts it afresh.</summary>
        [Fact]
        public void UnreadyingStopsTheCountdown()
        {
            LanDevice bob = BothTeamsReady();
            bob.Say(1, false);
            Lan.Run(1.1f);
            Assert.EndsWith("Game Starts In 4 second", History);
            bob.Say(1, true);
            Lan.Run(0.15f);
            Assert.Equal(2, Lan.Count(History, "Game Starts In 4 second"));
        }
    }
}
