using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using M = Wlan_management;

namespace Game.Tests
{
    public class LanRoomListTests : EngineTest
    {
        static roomdata[] Rows() { return Scenes.Lan.RoomSpanParent.GetComponentsInChildren<roomdata>(true); }

        /// <summary>J9: Join listens; another device's broadcast shows as a row in the room list.</summary>
        [Fact]
        public void BroadcastRoomIsListed()
        {
            Lan.OpenMenu();
            Lan.Discovery("127.0.1.9$Ann's Room$4$3$5$$1/4$42$");
            Scenes.Click("JoinButton");
            Lan.Run(1.6f); // the second list rebuild, the room refreshed by its second broadcast
            Assert.Equal(3, Scenes.Ui.GetActive());
            roomdata row = Assert.Single(Rows());
            Assert.Equal("Ann's Room", row.RoomLable.text);
            Assert.Equal("MOONLIGHT", row.StadiumLabel.text);
            Assert.Equal("2v2", row.PlayersText.text);
            Assert.Equal("42", row.PingText.text);
            Assert.False(row.Locked.gameObject.activeSelf);
            Assert.Equal("127.0.1.9", row.RoomIp);
        }

        /// <summary>J9: one row per host, refreshed by its later packets (team size, stadium, lock for a password);
        /// short packets, non-numbers and stadiums out of range are ignored.</summary>
        [Fact]
        public void RoomsAreRefreshedAndBadPacketsIgnored()
        {
            Lan.OpenMenu();
            NetworkDiscovery ann = Lan.Discovery("127.0.1.9$Ann's Room$2$3$5$$1/2$42$");
            foreach (string bad in new[] { "127.0.1.2$Short$2$3$5$$1/2", "127.0.1.3$NaN$2$x$5$$1/2$1$", "127.0.1.4$Far$2$5$5$$1/2$1$", "127.0.1.5$Neg$2$-1$5$$1/2$1$" })
                Lan.Discovery(bad);
            Scenes.Click("JoinButton");
            Lan.Run(0.5f);
            ann.StopBroadcast();
            ann.broadcastData = "127.0.1.9$Ann's Room$6$4$5$secret$2/6$42$";
            ann.StartAsServer();
            Lan.Run(1.1f);
            roomdata row = Assert.Single(Rows());
            Assert.Equal("3v3", row.PlayersText.text);
            Assert.Equal("CLOUD MATRIX", row.StadiumLabel.text);
            Assert.True(row.Locked.gameObject.activeSelf);
            Assert.Equal("secret", row.RoomPassword);
        }

        /// <summary>J9: a new room's empty password is stored with it, so an open room is drawn without the lock from its
        /// first packet.</summary>
        [Fact]
        public void NewOpenRoomIsDrawnWithoutLock()
        {
            Lan.OpenMenu();
            Lan.Discovery("127.0.1.9$Ann's Room$6$3$5$$0/6$42$");
            Scenes.Click("JoinButton");
            Lan.Run(0.1f);
            Assert.False(Assert.Single(Rows()).Locked.gameObject.activeSelf);
        }

        /// <summary>The other device hosts: the test listens on the port with a server that relays player data and
        /// chat as the game's host does.</summary>
        static List<M.NetMadPlayer> HostOnTheOtherDevice()
        {
            List<M.NetMadPlayer> got = new List<M.NetMadPlayer>();
            NetworkServer.Listen(M.wlanListningPort);
            NetworkServer.RegisterHandler(M.MyMsgType._MadPlayer, m => { M.NetMadPlayer p = m.ReadMessage<M.NetMadPlayer>(); got.Add(p); NetworkServer.SendToAll(M.MyMsgType._MadPlayer, p); });
            NetworkServer.RegisterHandler(M.MyMsgType._ChatMsgId, m => NetworkServer.SendToAll(M.MyMsgType._ChatMsgId, m.ReadMessage<M.NetChat>()));
            Lan.Discovery("127.0.1.9$Ann's Room$4$3$5$$1/4$42$");
            return got;
        }

        /// <summary>J10: a room row's join connects to its host, opens the lobby, sends the local player's data every
        /// rebuild and lists the room's players under the host's title.</summary>
        [Fact]
        public void JoiningARoomListsItsPlayers()
        {
            Lan.OpenMenu();
            List<M.NetMadPlayer> got = HostOnTheOtherDevice();
            Scenes.Click("JoinButton");
            Lan.Run(0.04f);
            Rows().Single().join_btn.onClick.Invoke();
            Lan.Run(0.1f);
            Assert.Equal(4, Scenes.Ui.GetActive());
            Assert.False(Scenes.Ui.CheckActive(3));
            M.NetMadPlayer me = Assert.Single(got);
            Assert.True(me.PlayerName == Scenes.Wlan.PlayerName && !me.Ishost && !me.Isready && me.MadTeam == 0);
            NetworkServer.SendToAll(M.MyMsgType._MadPlayer, Lan.Player("127.0.1.9", "Ann", 1, true, "", true, 3));   // no round-trip time yet
            Lan.Run(1.5f);
            Assert.Equal(2, got.Count);
            Assert.Equal("Ann 's Room", Scenes.Lan.madRoom_txt_MasterClient.text);
            Assert.Equal("MOONLIGHT", Scenes.Lan.madRoom_txtGS_MapName.text);
            playerdata[] rows = Lan.Players();
            Assert.Equal(new[] { Scenes.Wlan.PlayerName, "Ann" }, rows.Select(r => r.PlayerName.text));
            Assert.Equal(new[] { "LanPlayer0", "LanPlayer1" }, rows.Select(r => r.Team.sprite.name));
            Assert.True(rows[0].Divider.gameObject.activeSelf);
            Assert.Equal(Color.green, rows[1].ping.color);
            Assert.All(Scenes.Lan.Host_setting_buttons, b => Assert.False(b.gameObject.activeSelf));
        }

        /// <summary>J10/J11: a joined device hands the match the match time its room advertised.</summary>
        [Fact]
        public void JoinedDeviceCarriesTheRoomsMatchTime()
        {
            Lan.OpenMenu();
            HostOnTheOtherDevice();
            Scenes.Click("JoinButton");
            Lan.Run(0.04f);
            Rows().Single().JoinRoom();
            Scenes.Click("ReadyButton");
            Lan.Run(0.04f);
            NetworkServer.SendToAll(M.MyMsgType._MadPlayer, Lan.Player("127.0.1.9", "Ann", 1, true, "30", true, 3));
            Lan.Run(0.2f);
            Assert.True(Scenes.Lan.isstarted);
            Assert.Equal(5, Scenes.Wlan.MadGameTime);
        }
    }
}
