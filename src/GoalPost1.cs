/*
 * Scores a goal when the ball enters this trigger. Only the master client does this: it adds a
 * point for the opposing team in the room's custom properties, builds a message naming the ball's
 * owner, and sends it through the Goal RPC. Every client then plays the sound, updates the game
 * manager, spawns a brief wave and pushes players away from a point below the goal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GoalPost1 : Photon.MonoBehaviour {
    [SerializeField]
    private GameObject wave;

    private string lastTouchPlayer;
    private Vector3 explosionPos;

    private AudioSource ad;

    void Awake()
    {
        // The blast point is 30 units below the goal, so a goal at (10, 0, 50) gives (10, -30, 50)
        // and players are pushed upward.
        explosionPos = new Vector3(transform.position.x, -30f, transform.position.z);
        ad = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider col)
    {
        // Only the master handles scoring, so a goal is counted once and not once per client.
        if (col.gameObject.tag=="Ball" && PhotonNetwork.isMasterClient)
        {
            // Disabling the ball's collider stops further trigger entries before the ball is
            // destroyed.
            GameManagerOnline.Instance.Ball.GetComponent<SphereCollider>().enabled = false;

            int newScore;

            // A ball in the orange goal adds to purple's score; any other goal adds to orange's.
            if (this.gameObject.name == "GoalPostOrange")
            {
                Hashtable props = new Hashtable();
                // Appending string.Empty turns the stored object into a string for int.Parse; if
                // the key is absent, parsing throws.
                newScore = int.Parse(PhotonNetwork.room.customProperties["purple_score"] + string.Empty);
                newScore++;
                props.Add("purple_score", newScore);
                PhotonNetwork.room.SetCustomProperties(props);
            }
            else
            {
                Hashtable props = new Hashtable();
                newScore = int.Parse(PhotonNetwork.room.customProperties["orange_score"] + string.Empty);
                newScore++;
                props.Add("orange_score", newScore);
                PhotonNetwork.room.SetCustomProperties(props);
            }

            // The scorer is taken to be the current owner of the ball's PhotonView.
            PhotonPlayer p = GameManagerOnline.Instance.Ball.GetComponent<PhotonView>().owner;

            // A blue owner earns a point unless this is the purple goal; any other owner earns one
            // unless this is the orange goal.
            if(p.GetTeam() == PunTeams.Team.blue)
            {
                lastTouchPlayer = p.name;
                if (this.gameObject.name != "GoalPostPurple")
                {
                    p.AddScore(1);
                    lastTouchPlayer = lastTouchPlayer + " Scored!p";
                }
                else
                {
                    lastTouchPlayer = lastTouchPlayer + " Scored Wrong!r";
                }
                
            }
            else
            {
                lastTouchPlayer = p.name;
                if (this.gameObject.name != "GoalPostOrange")
                {
                    p.AddScore(1);
                    lastTouchPlayer = lastTouchPlayer + " Scored!o";
                }
                else
                {
                    lastTouchPlayer = lastTouchPlayer + " Scored Wrong!r";
                }
            }

            // PhotonTargets.All runs Goal on every client, the master included.
            photonView.RPC("Goal", PhotonTargets.All, lastTouchPlayer);
        }
    }

    [PunRPC]
    void Goal(string s)
    {
        ad.Play();

        // The master's network destroy removes the ball on every client; others may not destroy it.
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.Destroy(GameManagerOnline.Instance.Ball.GetComponent<PhotonView>());

        GameManagerOnline.Instance.Goal();
        GameManagerOnline.Instance.GenerateNotification(s, 5f);
        GameManagerOnline.Instance.TeamScoreUpdate();

        // The wave sits at the goal's x and z, 2 units up, and is destroyed after 3 seconds.
        Destroy(Instantiate(wave, new Vector3(this.transform.position.x, 2, this.transform.position.z), Quaternion.identity), 3f);

        Collider[] hitColliders = Physics.OverlapSphere(explosionPos, 500);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            Collider hitCollider = hitColliders[i];
            // Only objects named exactly "Player" within 500 units are pushed.
            if (hitCollider.gameObject.name == "Player")
            {
                Rigidbody rb = hitCollider.GetComponent<Rigidbody>();
                // Zeroing the motion first makes every player fly from rest.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.AddExplosionForce(800000, explosionPos, 500f);
            }
        }

    }
    
}
