// Stand-in for the Photon (PUN) data types: players, rooms, room options, the team and score extensions, the RPC
// attribute and ExitGames' Hashtable. Rooms and players live on the in-process room server kept by PhotonNetwork.
using System;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get { object v; TryGetValue(key, out v); return v; } set { base[key] = value; } }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum CloudRegionCode { eu, us, asia, jp, au, sa, none }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }

public class RoomOptions
{
    public byte MaxPlayers;
    public bool isVisible = true, cleanupCacheOnLeave = true;
    public Hashtable CustomRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    // Plain fields the online scoreboard keeps on each player.
    public bool leftGame, mvp, orange;
    public int goal;

    public readonly bool IsLocal;
    public bool isLocal { get { return IsLocal; } }
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public string name { get { return NickName; } set { NickName = value; } }
    public Hashtable CustomProperties { get; } = new Hashtable();
    internal Room room;

    internal PhotonPlayer(bool local, int id, string nickName) { IsLocal = local; ID = id; NickName = nickName; }

    public bool IsMasterClient { get { return room != null && room.masterId == ID; } }
    public bool isMasterClient { get { return IsMasterClient; } }

    /// <summary>Merges string keys (null removes); players in the local player's room raise OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);
        if (room != null && room == PhotonNetwork.current)
            PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, changed }));
    }

    public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

/// <summary>A room as the lobby lists it (a snapshot).</summary>
public class RoomInfo
{
    public string Name { get; protected set; }
    public int MaxPlayers { get; set; }
    public int maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public Hashtable CustomProperties { get; protected set; }
    public Hashtable customProperties { get { return CustomProperties; } }
    public virtual int PlayerCount { get { return count; } }
    public int playerCount { get { return PlayerCount; } }
    int count;

    internal RoomInfo(string name, int maxPlayers, Hashtable props, int playerCount = 0)
    {
        Name = name; MaxPlayers = maxPlayers; CustomProperties = props ?? new Hashtable(); IsOpen = IsVisible = true; count = playerCount;
    }
}

/// <summary>A room on the in-process server, with its players and master client.</summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId, lastActor;
    internal string[] lobbyKeys;   // null: every property is listed
    public CloudRegionCode region;

    internal Room(string name, int maxPlayers, Hashtable props, CloudRegionCode region) : base(name, maxPlayers, new Hashtable())
    {
        PhotonNetwork.Merge(CustomProperties, props);
        this.region = region;
    }

    public override int PlayerCount { get { return players.Count; } }
    internal bool Full { get { return MaxPlayers > 0 && players.Count >= MaxPlayers; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);
        PhotonNetwork.RoomListChanged();
        if (this == PhotonNetwork.current)
            PhotonNetwork.Later(() =>
            {
                PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed);
                if (changed.ContainsKey(PhotonNetwork.SceneKey) && !PhotonNetwork.isMasterClient) PhotonNetwork.FollowScene(this);
            });
    }

    internal RoomInfo Listing()
    {
        Hashtable shown = new Hashtable();
        foreach (var kv in CustomProperties) if (lobbyKeys == null || lobbyKeys.Contains(kv.Key)) shown[kv.Key] = kv.Value;
        return new RoomInfo(Name, MaxPlayers, shown, PlayerCount) { IsOpen = IsOpen, IsVisible = IsVisible };
    }

    internal void Enter(PhotonPlayer p)
    {
        p.ID = ++lastActor;
        p.room = this;
        players.Add(p);
        if (masterId == 0) masterId = p.ID;
        PhotonNetwork.RoomListChanged();
    }

    /// <summary>Stand-in: another player joins this room (null when the room is full or closed).</summary>
    public PhotonPlayer AddPlayer(string nickName, Hashtable props = null)
    {
        if (Full || !IsOpen) return null;
        PhotonPlayer p = new PhotonPlayer(false, 0, nickName);
        PhotonNetwork.Merge(p.CustomProperties, props);
        Enter(p);
        if (this == PhotonNetwork.current) PhotonNetwork.Later(() => PhotonNetwork.Send("OnPhotonPlayerConnected", p));
        return p;
    }

    /// <summary>Stand-in: a player leaves (or is kicked); the lowest actor number takes over as master.</summary>
    public void RemovePlayer(PhotonPlayer p)
    {
        if (!players.Remove(p)) return;
        p.room = null;
        bool wasMaster = masterId == p.ID;
        if (wasMaster) masterId = players.Count > 0 ? players.Min(x => x.ID) : 0;
        if (players.Count == 0) PhotonNetwork.rooms.Remove(this);
        PhotonNetwork.RoomListChanged();
        if (p.IsLocal) { PhotonNetwork.LocalLeft(this); return; }
        if (this != PhotonNetwork.current) return;
        PhotonNetwork.Later(() =>
        {
            if (wasMaster) PhotonNetwork.Send("OnMasterClientSwitched", PhotonNetwork.masterClient);
            PhotonNetwork.Send("OnPhotonPlayerDisconnected", p);
        });
    }
}

public class PunTeams
{
    public enum Team : byte { none, red, blue }
}

/// <summary>The team is kept in the player's "team" property, so every client sees it.</summary>
public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player)
    {
        object t = player.CustomProperties["team"];
        return t == null ? PunTeams.Team.none : (PunTeams.Team)Convert.ToByte(t);
    }
    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
    {
        player.SetCustomProperties(new Hashtable { { "team", (byte)team } });
    }
}

/// <summary>The score is kept in the player's "score" property.</summary>
public static class ScoreExtensions
{
    public static int GetScore(this PhotonPlayer player)
    {
        object s = player.CustomProperties["score"];
        return s == null ? 0 : Convert.ToInt32(s);
    }
    public static void SetScore(this PhotonPlayer player, int score) { player.SetCustomProperties(new Hashtable { { "score", score } }); }
    public static void AddScore(this PhotonPlayer player, int amount) { player.SetScore(player.GetScore() + amount); }
}
