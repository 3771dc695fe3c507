// The LAN and training goal (GoalPost1 is the online one). TeamId is the team that scores in it (0 orange, 1 blue).
// The ball entering its trigger is a goal: the effect plays and the ball is removed (the server's ball validation
// brings a new one to the kickoff spot). In a LAN match only the host decides a goal: it reports it through
// ServerHandle.DoGoal, which tells the other devices, and restarts the round; the others learn it from that message.
using UnityEngine;

public class GoalPost : MonoBehaviour
{
	public int TeamId;
	[SerializeField]
	private GameObject wave;

	public void GoalEffect ()
	{
		AudioSource ad = GetComponent<AudioSource> ();
		if (ad)
			ad.Play ();
		if (wave)
			Destroy (Instantiate (wave, new Vector3 (transform.position.x, 2f, transform.position.z), Quaternion.identity), 3f);
	}

	void OnTriggerEnter (Collider col)
	{
		// Online the goal is GoalPost1's.
		if (!col.CompareTag ("Ball") || !SelectGameType.Instance._ISlocalGame)
			return;
		GameManager gm = GameManager.Instance;
		bool match = !gm.IsTrainning;
		if (match && (!Wlan_management.Instance.wlanServer || gm.gameOver))
			return;
		// The ball's collider goes off so this ball counts once.
		col.enabled = false;
		GoalEffect ();
		gm.LastBallPos = gm.BallSpawnLocation;
		gm.LastBallRot = gm.LastBallVel = gm.LastBallAngvel = Vector3.zero;
		Destroy (col.gameObject);
		if (!match)
			return;

		// The scorer is the last car to touch the ball (kept on the ball by NetworkPlayer); unknown, it counts for TeamId.
		int team = TeamId;
		string ip = string.Empty;
		BallAuthority ba = col.GetComponent<BallAuthority> ();
		if (ba != null) {
			string last = ba.LastPlayerTeam == 0 ? ba.OrangePlayerIP : ba.BluePlayerIp;
			if (!string.IsNullOrEmpty (last)) {
				team = ba.LastPlayerTeam;
				ip = last;
			}
		}
		ServerHandle.Instance.DoGoal (TeamId, team, ip);
		ServerHandle.Instance.ScorerName = ip;
		gm.EventGoal ();
	}
}
