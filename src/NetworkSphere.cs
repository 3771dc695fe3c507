/*
 * Drives the game ball: on spawn it resets its shared materials, makes itself the camera's look
 * target, finds both goals and the local player's team, and, online, takes network ownership on
 * the master client. Timers started in Start blink its lens flares, move a ground projection along
 * with it, release its rigidbody after three seconds and refresh its distances to both goals every
 * 0.3 s. Each car hit measures how closely the car faces each goal and how fast it moved, grants
 * awards from those values, may add an extra push and plays a hit sound. After it first leaves the
 * arena geometry it turns on a constant force and recolors itself by field half.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;

public class NetworkSphere : MonoBehaviour
{

    [SerializeField]
    private GameObject projection;
    [SerializeField]
    private GameObject GoalParticleEffect;
    [SerializeField]
    private Material tex, lght;
    /// <summary>
    /// Scene instance made from the projection prefab in Start; the serialized field above stays
    /// the prefab itself.
    /// </summary>
    private GameObject Projection;
    /// <summary>
    /// orng and prple record which half's colors were last applied, so ColorEffect repaints only
    /// when the ball crosses z = 0. ballStable starts true and is cleared on the first exit from
    /// the arena.
    /// </summary>
    private bool orng, prple, ballStable = true;
    private Rigidbody rgb;
    private LensFlare[] lights;
    private AudioSource ad;
    public Color _COLBlue, _COLOrange;
    public bool IsLocalPlay;
    /// <summary>
    /// Velocity of the car in the latest hit, in m/s; GetCurrentSpeed and the push force both read
    /// it.
    /// </summary>
    public Vector3 BallhitMagnitude;
    public Vector3 PlayerForward;
    public GoalPost[] GoalPosts;
    public Transform GoalpostBlue;
    public Transform GoalpostOrange;
    /// <summary>
    /// Dot products of the hitting car's forward direction with the direction from the ball to each
    /// goal: 1 means facing the goal exactly, 0 means side-on.
    /// </summary>
    public float OrangeNormal;
    public float BlueNormal;
    /// <summary>
    /// Filled by DistanceCalculator every 0.3 s, so during a collision they can be up to 0.3 s old.
    /// </summary>
    public float OrangeDistance;
    public float BlueDistance;
    /// <summary>
    /// 0 attacks the blue goal and defends the orange one; 1 does the reverse.
    /// </summary>
    int PlayerTeam;
    public LineRenderer LR;
    public AudioSource AudioPlayer;
    public float _ClearBallAwardDistance;
    public float _ShotOnBallAwardDistance;


    void Awake()
    {
        _ClearBallAwardDistance = AwardsPlayer.AWP._ClearBallAwardDistance;
        _ShotOnBallAwardDistance = AwardsPlayer.AWP._ShotOnBallAwardDistance;
        lights = gameObject.GetComponentsInChildren<LensFlare>();
        // tex and lght are material assets shared by every renderer that uses them, so this resets
        // the team color left by ColorEffect to white.
        tex.SetColor("_RimColor", new Color32(255, 255, 255, 255));
        lght.SetColor("_Color", new Color32(255, 255, 255, 255));
        Camera.main.GetComponent<RLCamera>().lookatTarget = transform;
        rgb = GetComponent<Rigidbody>();
        ad = GetComponent<AudioSource>();
        // Starts the rigidbody asleep; EnableCollider later turns off isKinematic.
        rgb.Sleep();
        // Needs at least two GoalPost objects; indexes 0 and 1 are read directly, and a TeamId of
        // 1 means the orange goal while any other value means blue.
        GoalPosts = FindObjectsOfType<GoalPost>();
        if (GoalPosts[0].TeamId == 1)
        {
            GoalpostOrange = GoalPosts[0].transform;
        }
        else
        {
            GoalpostBlue = GoalPosts[0].transform;
        }
        if (GoalPosts[1].TeamId == 1)
        {
            GoalpostOrange = GoalPosts[1].transform;
        }
        else
        {
            GoalpostBlue = GoalPosts[1].transform;
        }
        if (!IsLocalPlay)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Online, the master client takes the ball and stores its own player ID under
                // "SLBT".
                GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.player.ID);
                RoomProp.PhotonRoomProp("SLBT", GetComponent<PhotonView>().owner.ID);
            }
            GameManagerOnline.Instance._GoalDone = false;
            // The red Photon team maps to team 0, and every other team to 1.
            if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
            {
                PlayerTeam = 0;
            }
            else
            {
                PlayerTeam = 1;
            }
        }
        else
        {
            PlayerTeam = Wlan_management.Instance.Mplayer.PlayerTeam;
        }

        // A second AudioSource, separate from the hit sound in ad, plays the crowd clip when a
        // save or clearance is awarded online.
        AudioPlayer = gameObject.AddComponent<AudioSource>();
        AudioPlayer.playOnAwake = false;
        AudioPlayer.priority = 15;
        AudioPlayer.outputAudioMixerGroup = SoundHolder.Instance.Am1;
        AudioPlayer.clip = SoundHolder.Instance.Crowd;

    }
    void Start()
    {
        // Toggling every 0.5 s makes the flares blink on one second and off the next.
        InvokeRepeating("LightEffect", 0, 0.5f);
        Projection = Instantiate(projection, transform.position, projection.transform.rotation) as GameObject;
        Projection.GetComponent<Projection>().target = transform;
        // After 3 s the rigidbody becomes dynamic, but not in training, where a TrainingManager
        // exists.
        Invoke("EnableCollider", 3.0f);
        InvokeRepeating("DistanceCalculator", 1, 0.3f);
    }

    /// <summary>
    /// When the ball gets more than 1000 units from the origin it is stopped, its sphere collider
    /// is turned on and it is placed at (0, 7, 0). The goal distances are then updated in every
    /// case.
    /// </summary>
    void DistanceCalculator()
    {
        if (Vector3.Distance(transform.position, Vector3.zero) > 1000)
        {
            transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<SphereCollider>().enabled = true;
            transform.position = new Vector3(0, 7, 0);
        }
        OrangeDistance = Vector3.Distance(transform.position, GoalpostOrange.position);
        BlueDistance = Vector3.Distance(transform.position, GoalpostBlue.position);
    }

    void OnDestroy()
    {

    }

    void EnableCollider()
    {
        int Trainingcheck = FindObjectsOfType<TrainingManager>().Length;
        if (Trainingcheck == 0)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }
    float GetCurrentSpeed()
    {
        // Converts m/s to km/h: a car hitting at 50 m/s gives 180 km/h.
        return BallhitMagnitude.magnitude * 3.6f;
    }

    void OnCollisionEnter(Collision col)
    {
        // Only objects named exactly "Player" count as car hits. The collider is expected to carry
        // a Rigidbody and a FunCarController.
        if (col.gameObject.name == "Player")
        {
            PlayerForward = col.gameObject.transform.forward;

            // Example: with the car's forward vector pointing straight at the orange goal,
            // OrangeNormal is 1. At a 0.98 threshold the car may be off by about 11.5 degrees.
            Vector3 dirOrange = GoalpostOrange.position - this.gameObject.transform.position;
            dirOrange.Normalize();
            OrangeNormal = Vector3.Dot(PlayerForward.normalized, dirOrange);

            Vector3 dirblue = GoalpostBlue.position - this.gameObject.transform.position;
            dirblue.Normalize();
            BlueNormal = Vector3.Dot(PlayerForward.normalized, dirblue);
            BallhitMagnitude = col.gameObject.GetComponent<Rigidbody>().velocity;

            if (!IsLocalPlay)
            {

                // A client that is not the owner stores the current owner's ID under "SLBT" before
                // taking ownership, so the room keeps the previous toucher.
                if (!GetComponent<PhotonView>().isMine)
                {
                    RoomProp.PhotonRoomProp("SLBT", GetComponent<PhotonView>().owner.ID);
                    GetComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
                    GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.player.ID);
                }
                // A missing "FirstT" property reads as an empty string, so only the first car hit
                // in the room grants the first-touch award and stores the toucher's ID.
                if (RoomProp.PhotonRoomProp("FirstT") == string.Empty)
                {
                    AwardsPlayer.AWP.ShowFirstTouch();
                    RoomProp.PhotonRoomProp("FirstT", PhotonNetwork.player.ID + " PLAYER");
                }

                //Shot on Goal Award


                if (PlayerTeam == 0 && BlueNormal >= 0.98f && GetCurrentSpeed() > 150f)
                {
                    RaycastHit hitresult;
                    // A shot on goal needs a hit faster than 150 km/h, aimed within about 11.5
                    // degrees of the opponent goal. The ray must also reach a collider tagged
                    // "Target" within 550 units; if it misses, hitresult.collider stays null and
                    // nothing happens.
                    Physics.Raycast(gameObject.transform.position, GoalpostBlue.transform.position - gameObject.transform.position, out hitresult, 550);

                    if (hitresult.collider != null && hitresult.collider.gameObject.tag == "Target")
                    {
                        AwardsPlayer.AWP.ShowShotONGoal();
                    }
                    else if (hitresult.collider != null)
                    {
                        print("HIT : NAME" + hitresult.collider.gameObject.name);
                    }
                }
                if (PlayerTeam == 1 && OrangeNormal >= 0.98f && GetCurrentSpeed() > 150f)
                {
                    RaycastHit hitresult;
                    Physics.Raycast(gameObject.transform.position, GoalpostOrange.transform.position - gameObject.transform.position, out hitresult, 550);

                    if (hitresult.collider != null && hitresult.collider.gameObject.tag == "Target")
                    {
                        AwardsPlayer.AWP.ShowShotONGoal();
                    }
                    else if (hitresult.collider != null)
                    {
                        print("HIT : NAME" + hitresult.collider.gameObject.name);
                    }
                }



                //Clear Ball & Save Goal Award

                if (PlayerTeam == 0 && OrangeDistance <= 120f && BlueNormal > 0.15f && GetCurrentSpeed() > 90f)
                {
                    if (OrangeDistance <= 67f)
                    {
                        AwardsPlayer.AWP.ShowSaveGoal();
                        if (!AudioPlayer.isPlaying)
                        {
                            AudioPlayer.Play();
                        }
                    }

                    else
                    {
                        AwardsPlayer.AWP.ShowClearBall();
                        if (!AudioPlayer.isPlaying)
                        {
                            AudioPlayer.Play();
                        }
                    }
                }


                if (PlayerTeam == 1 && BlueDistance <= 120f && OrangeNormal > 0.15f && GetCurrentSpeed() > 90f)
                {
                    if (BlueDistance <= 67f)
                    {
                        AwardsPlayer.AWP.ShowSaveGoal();
                        if (!AudioPlayer.isPlaying)
                        {
                            AudioPlayer.Play();
                        }
                    }
                    else
                    {
                        AwardsPlayer.AWP.ShowClearBall();
                        if (!AudioPlayer.isPlaying)
                        {
                            AudioPlayer.Play();
                        }
                    }
                }

                //Areial Goal 


                if (PlayerTeam == 0 && BlueNormal >= 0.88f && col.transform.gameObject.GetComponent<FunCarController>().airTime >= 2.4f)
                {
                    AwardsPlayer.AWP.ShowAreialGoals();

                }


                if (PlayerTeam == 1 && OrangeNormal >= 0.88f && col.transform.gameObject.GetComponent<FunCarController>().airTime >= 2.4f)
                {
                    AwardsPlayer.AWP.ShowAreialGoals();

                }
            }
            else // For Local Play
            {
                // Local play only judges hits by this machine's own car, uses a 0.1 alignment
                // threshold for save and clear, and does not play the crowd sound.
                if (col.gameObject.GetComponent<NetworkIdentity>().isLocalPlayer)
                {



                    //Shot on Goal Award

                    if (PlayerTeam == 0 && BlueNormal >= 0.98f && GetCurrentSpeed() > 150f)
                    {
                        RaycastHit hitresult;
                        Physics.Raycast(gameObject.transform.position, GoalpostBlue.transform.position - gameObject.transform.position, out hitresult, 550);

                        if (hitresult.collider != null && hitresult.collider.gameObject.tag == "Target")
                        {
                            AwardsPlayer.AWP.ShowShotONGoal();
                        }
                        else if (hitresult.collider != null)
                        {
                            print("HIT : NAME" + hitresult.collider.gameObject.name);
                        }
                    }
                    if (PlayerTeam == 1 && OrangeNormal >= 0.98f && GetCurrentSpeed() > 150f)
                    {
                        RaycastHit hitresult;
                        Physics.Raycast(gameObject.transform.position, GoalpostOrange.transform.position - gameObject.transform.position, out hitresult, 550);

                        if (hitresult.collider != null && hitresult.collider.gameObject.tag == "Target")
                        {
                            AwardsPlayer.AWP.ShowShotONGoal();
                        }
                        else if (hitresult.collider != null)
                        {
                            print("HIT : NAME" + hitresult.collider.gameObject.name);
                        }
                    }
                    //Clear Ball & Save Goal Award


                    if (PlayerTeam == 0 && OrangeDistance <= 120f && BlueNormal > 0.1f && GetCurrentSpeed() > 90f)
                    {
                        if (OrangeDistance <= 67f)
                        { AwardsPlayer.AWP.ShowSaveGoal(); }

                        else if (OrangeDistance > 67f) { AwardsPlayer.AWP.ShowClearBall(); }

                    }
                    if (PlayerTeam == 1 && BlueDistance <= 120f && OrangeNormal > 0.1f && GetCurrentSpeed() > 90f)
                    {
                        if (BlueDistance <= 67f)
                        { AwardsPlayer.AWP.ShowSaveGoal(); }

                        else
                        { AwardsPlayer.AWP.ShowClearBall(); }

                    }

                    //Areial Goal 
                    if (PlayerTeam == 0 && BlueNormal >= 0.88f && col.transform.gameObject.GetComponent<FunCarController>().airTime >= 2.4f)
                    {
                        AwardsPlayer.AWP.ShowAreialGoals();

                    }
                    if (PlayerTeam == 1 && OrangeNormal >= 0.88f && col.transform.gameObject.GetComponent<FunCarController>().airTime >= 2.4f)
                    {
                        AwardsPlayer.AWP.ShowAreialGoals();

                    }
                }

            }
            float fForce = 0;
            // Horizontal push factor grows 0.01 per km/h from 0.5, e.g. 100 km/h gives 1.5; above
            // 220 km/h it is fixed at 2.7.
            if (BallhitMagnitude.magnitude * 3.6f > 220) { fForce = 2.7f; }
            else { fForce = 0.50f + BallhitMagnitude.magnitude * 3.6f * 0.01f; }
            if (col.gameObject.GetComponent<FunCarController>().SpeedKMP > 90 && col.gameObject.GetComponent<FunCarController>().tiresOnGround > 0)
            {
                // Pushes along the first contact normal, with the horizontal parts scaled by
                // fForce and the vertical part by 0.2, all multiplied by hit speed × 80. This only
                // happens when the car is above 90 km/h with at least one tire grounded. Example:
                // at 30 m/s (108 km/h), fForce is 1.58 and the scale is 2400.
                rgb.AddForce(new Vector3(col.contacts[0].normal.x * fForce, col.contacts[0].normal.y * 0.2f, col.contacts[0].normal.z * fForce) * BallhitMagnitude.magnitude * 80);
            }

            // A car hit always restarts the hit sound at full pitch. Other impacts use a lower
            // pitch and never cut off a sound that is still playing.
            ad.pitch = 1;
            ad.Play();
        }
        
        else
        {
            if (!ad.isPlaying)
            {
                ad.pitch = 0.7f;
                ad.Play();
            }
        }
    }

    void OnCollisionExit(Collision col)
    {
        // Only the first exit from an object whose root is named "Arena" starts the constant force
        // and the recoloring loop. After that, ballStable stays false.
        if (ballStable && col.gameObject.transform.root.gameObject.name == "Arena")
        {
            ballStable = false;
            GetComponent<ConstantForce>().enabled = true;
            InvokeRepeating("ColorEffect", 0f, 0.5f);
            
        }
    }

    void ColorEffect()
    {
 
        // The z > 0 half gives orange and the rest blue. The team color goes to the rim, the
        // emission, the projection prefab's Projector material and every lens flare.
        if (transform.position.z > 0f)
        {
            if (!orng)
            {
                orng = true;
                prple = false;
                tex.SetColor("_RimColor", (_COLOrange));
                lght.SetColor("_EmissionColor", (_COLOrange));
                projection.GetComponent<Projector>().material.SetColor("_Color", (_COLOrange));
                foreach (LensFlare f in lights)
                {
                    f.color = _COLOrange;
                }
            }
        }
        else
        {
            if (!prple)
            {
                prple = true;
                orng = false;
                tex.SetColor("_RimColor", (_COLBlue));
                lght.SetColor("_EmissionColor", (_COLBlue));
                projection.GetComponent<Projector>().material.SetColor("_Color", (_COLBlue));
                foreach (LensFlare f in lights)
                {
                    f.color = _COLBlue;
                }
            }
        }
    }

    void LightEffect()
    {
        foreach (LensFlare f in lights)
        {
            f.enabled = !(f.enabled);
        }
    }
}
