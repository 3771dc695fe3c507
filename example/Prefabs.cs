// The prefabs the stadium and training scripts Instantiate, PhotonNetwork.Instantiate or Resources.Load: the cars
// (LAN "CarLocal1..7", online "Car1..7"), the balls ("BallLocal", "BallOnline"), the ball's ground projection, the goal
// wave, the scoreboard row and the online name bar. Blank placeholders for the art.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Scenes;

public static partial class StadiumScenes
{
    /// <summary>
    /// BallFloat is the share of the ball's weight the upward ConstantForce cancels when enabled.
    /// </summary>
    public const float BallRadius = 1.5f, BallMass = 2f, BallFloat = 0.4f;
    public static GameObject[] LanCars, OnlineCars;
    public static GameObject ScoreRow, GoalWave, NameBar;
    /// <summary>
    /// Created once in RegisterPrefabs and shared by both ball prefabs.
    /// </summary>
    static Material ballRim, ballLight;

    public static void RegisterPrefabs()
    {
        ballRim = Mat("BallRim", Color.white);
        ballLight = Mat("BallLight", Color.white);
        GoalWave = Prefab(() => new GameObject("GoalWave", typeof(ParticleSystem)));
        NameBar = Prefab(() => { GameObject g = new GameObject("NameBar", typeof(Image)); Label("Name", g.transform); return g; });
        ScoreRow = Prefab(Row);
        // One shadow prefab is shared by the LAN and online balls.
        GameObject shadow = Prefab(() =>
        {
            GameObject g = new GameObject("BallProjection", typeof(Projection));
            g.AddComponent<Projector>().material = Mat("BallShadow", Color.white);
            return g;
        });
        Ball("BallLocal", false, shadow);
        Ball("BallOnline", true, shadow);
        LanCars = new GameObject[7];
        OnlineCars = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            // id copies i so each lambda builds its own car number, 1 to 7, rather than the final
            // loop value.
            int id = i + 1;
            LanCars[i] = Prefab(() => Car("CarLocal" + id, id, false));
            OnlineCars[i] = Prefab(() => Car("Car" + id, id, true));
        }
    }

    static void EnsurePrefabs()
    {
        // Registers again when the LAN ball can't be loaded by name through Resources or the car
        // arrays are still unset.
        if (Resources.Load("BallLocal") == null || LanCars == null) RegisterPrefabs();
    }

    /// <summary>
    /// Mono clip at 44100 Hz; the default one second gives 44100 samples, 0.5 s would give 22050.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    static AudioSource Src(GameObject g, string clip)
    {
        AudioSource a = g.AddComponent<AudioSource>();
        // Off so the sound plays only when a script starts it.
        a.playOnAwake = false;
        a.clip = Clip(clip);
        return a;
    }

    static Text Txt(string name, Transform parent, string text = "", bool active = true)
    {
        Text t = Make<Text>(name, parent, active);
        t.text = text;
        return t;
    }

    static GameObject Row()
    {
        GameObject g = new GameObject("ScoreRow");
        ScoreDataIngame s = g.AddComponent<ScoreDataIngame>();
        Transform t = g.transform;
        s.PlayerBG = g.AddComponent<Image>();
        s.BorderColor = Make<Image>("Border", t);
        s.PlayerProfilePic = Make<Image>("Picture", t);
        s.PlayerPing = Make<Image>("PingBar", t);
        s.Mvp = Make<Image>("MVP", t);
        s.PlayerName = Txt("Name", t);
        s.PlayerGoals = Txt("Goals", t, "0");
        s.Shots = Txt("Shots", t, "0");
        s.Saves = Txt("Saves", t, "0");
        s.Score = Txt("Score", t, "0");
        s.PlayerPing_val = Txt("Ping", t, "0");
        s.OrangeBorder = Spr("OrangeBorder");
        s.BlueBorder = Spr("BlueBorder");
        s.CarBL = Spr("CarBlue");
        // Same orange as the ball's _COLOrange.
        s.OrangeColor = new Color(1f, 0.73f, 0f);
        s.BlueColor = Color.blue;
        return g;
    }

    static GameObject Ball(string name, bool online, GameObject shadow)
    {
        return Prefab(() =>
        {
            GameObject g = new GameObject(name) { tag = "Ball" };
            Rigidbody rb = g.AddComponent<Rigidbody>();
            rb.mass = BallMass;
            rb.isKinematic = true; // held until NetworkSphere.EnableCollider, 3 s after spawn
            g.AddComponent<SphereCollider>().radius = BallRadius;
            Src(g, "BallHit");
            ConstantForce up = g.AddComponent<ConstantForce>();
            // Opposes part of gravity: with Unity's default gravity of -9.81 on y, 9.81 × 2 × 0.4
            // gives an upward force of about 7.85. Starts disabled.
            up.force = -Physics.gravity * BallMass * BallFloat;
            up.enabled = false;
            for (int i = 0; i < 2; i++) Make<LensFlare>("Light" + i, g.transform);
            NetworkSphere s = g.AddComponent<NetworkSphere>();
            s.IsLocalPlay = !online;
            s._COLOrange = new Color(1f, 0.73f, 0f);
            s._COLBlue = Color.blue;
            s.LR = g.AddComponent<LineRenderer>();
            Set(s, "projection", shadow);
            Set(s, "tex", ballRim);
            Set(s, "lght", ballLight);
            Set(s, "GoalParticleEffect", GoalWave);
            g.AddComponent<BallValidation>();
            PredictPath p = g.AddComponent<PredictPath>();
            p.GroundTag = "Ground";
            // Mask 1 selects layer 0 only.
            p.CollisionLayerMask = 1;
            // The online ball stops here with a PhotonView; only the LAN ball gets the networking
            // and authority components below.
            if (online) { g.AddComponent<PhotonView>(); return g; }
            g.AddComponent<NetworkIdentity>();
            g.AddComponent<BallAuthority>().BS = g.AddComponent<BallSync>();
            return g;
        });
    }

    static GameObject Car(string name, int id, bool online)
    {
        GameObject g = new GameObject(name) { tag = "Player" };
        Rigidbody body = g.AddComponent<Rigidbody>();
        body.mass = 1000;
        body.isKinematic = online; // held as a disabled FunCarController holds it, until its OnEnable at GO
        BoxCollider box = g.AddComponent<BoxCollider>();
        // A 2 × 1 × 4 box centred 0.5 up, so its bottom sits at the car's origin.
        box.size = new Vector3(2f, 1f, 4f);
        box.center = new Vector3(0, 0.5f, 0);
        Src(g, "Engine").loop = true;
        Src(g, "Boost");
        // Online the car waits for the kickoff's GO (GameManagerOnline.GameStarting switches it on).
        g.AddComponent<FunCarController>().enabled = !online;
        g.AddComponent<CarSound>();
        // Colour shifts with id: car 1 gets about (0.14, 0.3, 0.86), car 7 gets (1, 0.3, 0).
        Make<MeshRenderer>("Body", g.transform).sharedMaterial = Mat("Car" + id, new Color(id / 7f, 0.3f, 1f - id / 7f));
        for (int i = 0; i < 4; i++)
            Make<WheelRotate>("Wheel" + i, g.transform).transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, 0.3f, i < 2 ? -1.4f : 1.4f);
        GameObject exhaust = Obj("Exhaust", g.transform);
        exhaust.AddComponent<ParticleSystem>();
        exhaust.AddComponent<ParticleSystemPlayer>();
        Make<Cloth>("Flag", g.transform);
        if (online)
        {
            g.AddComponent<PhotonView>();
            Set(g.AddComponent<HUDBar1>(), "HUDPrefab", NameBar);
        }
        else
        {
            // The LAN car takes local player authority, so its owning client drives it.
            g.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
            g.AddComponent<NetworkPlayer>();
        }
        return g;
    }
}
