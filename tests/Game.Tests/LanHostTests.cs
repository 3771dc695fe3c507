using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class LanHostTests : EngineTest
    {
        /// <summary>J8: Host opens the lobby with the local player as host, serves port 25004, offers the room by
        /// discovery and refreshes the room data to connected devices every second.</summary>
        [Fact]
        public void HostingOffersTheRoomAndOpensTheLobby()
        {
            Lan.OpenMenu();
            NetworkDiscovery ear = Lan.Discovery();
            Scenes.Click("HostButton");
            LanDevice bob = new LanDevice("Bob");
            Lan.Run(1.1f);
            Assert.Equal(4, Scenes.Ui.GetActive());
            Assert.False(Scenes.Ui.CheckActive(2));
            string room = "127.0.0.1$" + Scenes.Wlan.PlayerName + "'s Room$6$2$5$$";
            Assert.Equal(room + "0/6$0$", Lan.Heard(ear));
            Assert.True(bob.Client.isConnected);
            Assert.Equal(room + "1/6$0$", Assert.Single(bob.Rooms));
            Assert.Equal(Scenes.Wlan.PlayerName + " 's Room", Scenes.Lan.madRoom_txt_MasterClient.text);
            Assert.Equal(Scenes.Wlan.PlayerName, Assert.Single(Lan.Players()).PlayerName.text);
            Assert.True(bob.Players.Last().Ishost);
        }

        /// <summary>J8 error path: the port is taken (another server listens on it): no lobby opens.</summary>
        [Fact]
        public void HostingOnABusyPortOpensNoLobby()
        {
            Lan.OpenMenu();
            NetworkServer.Listen(Wlan_management.wlanListningPort);
            Scenes.Click("HostButton");
            Lan.Run(0.1f);
            Assert.Equal(2, Scenes.Ui.GetActive());
            Assert.False(Scenes.Wlan.Broadcast_running);
            Assert.Empty(Scenes.Lan.MyFriends);
        }

        /// <summary>J10 on the host: each device's data adds or updates its row: name, team (orange first, the divider
        /// under the last orange player), ready state and ping coloured by band; the room data counts them and
        /// averages their pings.</summary>
        [Fact]
        public void DevicesJoinTheHostsPlayerList()
        {
            Lan.OpenMenu();
            Scenes.Click("HostButton");
            string[] pings = { "100", "140", "160", "161" };
            LanDevice[] devices = pings.Select((p, i) => new LanDevice("D" + i)).ToArray();
            devices[3].Client.localAddress = "127.0.1.20";   // D0 is 127.0.1.2
            Lan.Run(0.1f);
            for (int i = 0; i < devices.Length; i++) devices[i].Say(i == 1 ? 0 : 1, i == 0, i == 3 ? "5" : pings[i]);
            Lan.Run(0.1f);
            devices[3].Say(1, false, "161");
            Lan.Run(1.3f); // the next list rebuild
            playerdata[] rows = Lan.Players();
            Assert.Equal(new[] { Scenes.Wlan.PlayerName, "D1", "D0", "D2", "D3" }, rows.Select(r => r.PlayerName.text));
            Assert.Equal(new[] { "LanPlayer0", "LanPlayer0", "LanPlayer1", "LanPlayer1", "LanPlayer1" }, rows.Select(r => r.Team.sprite.name));
            Assert.Equal(new[] { "LanPlayer3", "LanPlayer3", "LanPlayer2", "LanPlayer3", "LanPlayer3" }, rows.Select(r => r.Ready.sprite.name));
            Assert.Equal(new[] { false, true, false, false, false }, rows.Select(r => r.Divider.gameObject.activeSelf));
            Assert.Equal(new[] { "0", "140", "100", "160", "161" }, rows.Select(r => r.ping.text));
            Assert.Equal(new[] { Color.green, Color.yellow, Color.green, Color.yellow, Color.red }, rows.Select(r => r.ping.color));
            Assert.Equal(new[] { 1f, 0.771f, 1f, 0.498f, 0.237f }, rows.Select(r => r.ping.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().fillAmount));
            Assert.EndsWith("$5/6$112$", devices[0].Rooms.Last());
            devices[0].Say(1, true, "100");   // D0's update: its connection is found by its address
            Lan.Run(0.1f);
            Assert.Equal(1, Scenes.Lan.MyFriends.Single(f => f.PlayerName == "D0").PlayerId);
        }
    }
}
