// The LAN car's network script (global NetworkPlayer, not UnityEngine.NetworkPlayer): wires up the local player's car,
// starts the first kickoff (and on the host the kickoff ball), keeps the player's address and match score for the
// scoreboard (each device's own car sends its score to the host, which passes it on), and records on the host who
// touched the ball last (BallAuthority) so a goal has a scorer and the ball's authority follows that car.
using UnityEngine;
using UnityEngine.Networking;

public class NetworkPlayer : NetworkBehaviour
{
	public const short ScoreDataMsg = 61;
	public AwardsPlayer.PlayerScore PlayerScoreData = new AwardsPlayer.PlayerScore ();
	public string MyIP = string.Empty;

	public class ScoreDataMessage : MessageBase
	{
		public uint netId;
		public string data;

		public override void Serialize (NetworkWriter writer)
		{
			writer.WritePackedUInt32 (netId);
			writer.Write (data);
		}

		public override void Deserialize (NetworkReader reader)
		{
			netId = reader.ReadPackedUInt32 ();
			data = reader.ReadString ();
		}
	}

	SystemManager.madPlayers owner;
	Vector3 spawnPosition;
	Quaternion spawnRotation;

	void Start ()
	{
		// The spawn spot is where the host placed the car; it faces the centre spot.
		spawnPosition = transform.position;
		Vector3 toCentre = new Vector3 (-spawnPosition.x, 0f, -spawnPosition.z);
		spawnRotation = toCentre.sqrMagnitude > 0.01f ? Quaternion.LookRotation (toCentre) : transform.rotation;
		transform.rotation = spawnRotation;

		// The host spawned each car for the connection whose index is the player's PlayerId.
		Wlan_management wlan = Wlan_management.Instance;
		if (isLocalPlayer)
			owner = wlan.Mplayer;
		else
			owner = wlan.MadPlayers.Find (p => !p.islocal && p.PlayerId == playerControllerId);
		RefreshIP ();
		if (!isLocalPlayer)
			return;

		gameObject.name = "Player";
		GameManager.Instance.Player = gameObject;
		if (Camera.main && Camera.main.GetComponent<RLCamera> ())
			Camera.main.GetComponent<RLCamera> ().target = transform;
		if (isServer) {
			GameManager.Instance.BallSpawn ();
			GameManager.Instance.StartBallValidation ();
		}
		GameManager.Instance.RoundOver ();
		GameManager.Instance.RestartRound ();
		InvokeRepeating ("UpdateScoreData", 1f, 1f);
	}

	void RefreshIP ()
	{
		if (owner != null && !string.IsNullOrEmpty (owner.PlayerIp))
			MyIP = owner.PlayerIp;
		else if (isLocalPlayer)
			MyIP = Network.player.ipAddress;
	}

	// The local player's awards so far, as AwardsPlayer packs them for the other players; after the match the win
	// bonus would count in them, so they stay as they were.
	void UpdateScoreData ()
	{
		RefreshIP ();
		if (AwardsPlayer.AWP && !GameManager.Instance.gameOver)
			PlayerScoreData = JsonUtility.FromJson<AwardsPlayer.PlayerScore> (AwardsPlayer.AWP.GetDataString ());
		// The host keeps each device's score data on that device's car and passes it on to the clients.
		ScoreDataMessage m = new ScoreDataMessage { netId = netId.Value, data = JsonUtility.ToJson (PlayerScoreData) };
		if (isServer)
			NetworkServer.SendToAll (ScoreDataMsg, m);
		else
			NetworkManager.singleton.client.Send (ScoreDataMsg, m);
	}

	public override void OnStartServer ()
	{
		NetworkServer.RegisterHandler (ScoreDataMsg, OnServerScoreData);
	}

	public override void OnStartClient ()
	{
		if (NetworkManager.singleton && NetworkManager.singleton.client != null)
			NetworkManager.singleton.client.RegisterHandler (ScoreDataMsg, OnClientScoreData);
	}

	static void OnServerScoreData (NetworkMessage msg)
	{
		ScoreDataMessage m = msg.ReadMessage<ScoreDataMessage> ();
		if (KeepScoreData (m))
			NetworkServer.SendToAll (ScoreDataMsg, m);
	}

	static void OnClientScoreData (NetworkMessage msg)
	{
		if (!NetworkServer.active)
			KeepScoreData (msg.ReadMessage<ScoreDataMessage> ());
	}

	// Another device's car takes the data it sent; this device's own car keeps its own.
	static bool KeepScoreData (ScoreDataMessage m)
	{
		foreach (NetworkPlayer p in FindObjectsOfType<NetworkPlayer> ()) {
			if (p.netId.Value == m.netId && !p.isLocalPlayer) {
				p.PlayerScoreData = JsonUtility.FromJson<AwardsPlayer.PlayerScore> (m.data);
				return true;
			}
		}
		return false;
	}

	public void ResetCarPosition ()
	{
		Rigidbody rb = GetComponent<Rigidbody> ();
		if (rb) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		transform.position = spawnPosition;
		transform.rotation = spawnRotation;
	}

	void OnCollisionEnter (Collision col)
	{
		if (!isServer || owner == null || !col.gameObject.CompareTag ("Ball"))
			return;
		BallAuthority ba = col.gameObject.GetComponent<BallAuthority> ();
		if (ba == null)
			return;
		RefreshIP ();
		ba.CmdServerUpdate (owner.PlayerTeam, MyIP);
		ba.RunOnlyOnServer ((int)netId.Value);
		// The SyncVar hook that marks the team on the host (UpdateOrange/UpdateBlue) is not run here.
		ba.LastPlayerTeam = owner.PlayerTeam;
	}
}
