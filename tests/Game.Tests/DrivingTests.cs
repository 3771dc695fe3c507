/*
 * Tests the in-match car: throttle and steering, boost, jumps, engine pitch, wheel spin on other
 * players' cars, and exhaust particles. Rig builds each scene piece by hand: a SoundHolder with
 * named clips, a floor, a UNET host and guest, a car prefab, and a Photon room with a disabled
 * match manager. LocalCar hosts a LAN game and spawns a car for the host's own connection. Tests
 * feed CrossPlatformInputManager axes or button presses, advance time with EngineHost.Step, then
 * read controller, audio or transform state. Clip names let assertions tell which clip an
 * AudioSource holds.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Game.Tests;

/// <summary>Builders shared by the in-game component tests.</summary>
static class Rig
{
    /// <summary>
    /// The clip has seconds × 1000 samples at 1000 Hz mono, so its length equals the seconds given;
    /// for example, 0.4f gives 400 samples.
    /// </summary>
    public static AudioClip Clip(string n, float seconds = 1f) { return AudioClip.Create(n, (int)(seconds * 1000), 1, 1000, false); }
    /// <summary>
    /// GetField returns null for a name absent from the runtime type, and SetValue then throws a
    /// NullReferenceException.
    /// </summary>
    public static void Set(object o, string field, object v) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, v); }
    public static T Ui<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    public static SoundHolder Sounds()
    {
        SoundHolder s = Ui<SoundHolder>("SoundHolder");
        // Order matters: local cars are expected to play "engine1" (index 0) and remote cars
        // "engine4" (index 3).
        s.CarEngineLoop = new[] { Clip("engine1"), Clip("engine2"), Clip("engine3"), Clip("engine4") };
        // The start clip is shorter (0.4 s) than the loop and stop clips, which last 1 s.
        s.CarBoostSounds = new[] { Clip("boostStart", 0.4f), Clip("boostLoop"), Clip("boostStop") };
        s.JumpSounds = new[] { Clip("jump0"), Clip("jump1") };
        s.Crowd = Clip("crowd");
        return s;
    }

    public static void Host()
    {
        Ui<NetworkManager>("NetworkManager").StartHost();
        // One frame lets the host's own connection appear before Spawn reads
        // NetworkServer.connections.
        EngineHost.Frame();
    }

    /// <summary>Another device joining the host: its connection on the server.</summary>
    public static NetworkConnection Guest()
    {
        new NetworkClient().Connect("localhost", NetworkManager.singleton.networkPort);
        EngineHost.Frame();
        // The newest connection is taken as the guest, so guests must join one at a time after
        // Host.
        return NetworkServer.connections[NetworkServer.connections.Count - 1];
    }

    /// <summary>A car prefab as the stadium registers it (engine source first, one wheel).</summary>
    public static GameObject CarPrefab()
    {
        return EngineHost.BuildPrefab(() =>
        {
            GameObject car = new GameObject("Car1", typeof(Rigidbody), typeof(BoxCollider), typeof(NetworkIdentity), typeof(AudioSource), typeof(FunCarController), typeof(CarSound));
            car.tag = "Player";
            car.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4);
            car.GetComponent<AudioSource>().loop = true;
            new GameObject("Wheel", typeof(WheelRotate)).transform.SetParent(car.transform, false);
            return car;
        });
    }

    /// <summary>Spawns a car for a connection as GameManager.spawnplayers does.</summary>
    public static GameObject Spawn(NetworkConnection conn, Vector3 at)
    {
        // A "Car1" resource is preferred; the hand-built prefab is used only when Resources.Load
        // returns null.
        GameObject car = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Car1") ?? CarPrefab(), at, Quaternion.identity);
        NetworkServer.AddPlayerForConnection(conn, car, 0);
        EngineHost.Frame();
        return car;
    }

    /// <summary>A car body for the cameras and the ball: no network identity, so it is the player's own.</summary>
    public static FunCarController Body(Vector3 at, string name = "Player")
    {
        GameObject car = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider));
        car.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        car.transform.position = at;
        return car.AddComponent<FunCarController>();
    }

    public static void Room()
    {
        PhotonNetwork.ConnectUsingSettings("1");
        // Each wait is bounded by StepUntil's second argument.
        EngineHost.StepUntil(() => PhotonNetwork.insideLobby, 2);
        PhotonNetwork.CreateRoom("room", null, null);
        EngineHost.StepUntil(() => PhotonNetwork.inRoom, 2);
    }

    /// <summary>The match manager of a LAN or online match, holding the ball-cam switch; its match loop is left off.</summary>
    public static void Manager(bool online)
    {
        // The online path returns early, so no BallLocal prefab is built for it; disabling the
        // newly added manager keeps Unity from calling its Start and Update.
        if (online) { Room(); Ui<GameManagerOnline>("GameManagerOnline").enabled = false; return; }
        EngineHost.BuildPrefab(() => new GameObject("BallLocal", typeof(SphereCollider)));
        Ui<GameManager>("GameManager").enabled = false;
    }

    public static GameObject Floor()
    {
        GameObject f = new GameObject("Arena", typeof(BoxCollider));
        f.GetComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        // The 1-unit-thick box centred at y = -0.5 puts its top at y = 0, just under cars spawned
        // at y = 0.8.
        f.transform.position = new Vector3(0, -0.5f, 0);
        return f;
    }
}

public class DrivingTests : EngineTest
{
    GameObject LocalCar()
    {
        Rig.Sounds(); Rig.Floor(); Rig.Host();
        // Connection 0 is the host's own local connection, so this car belongs to the local
        // player.
        return Rig.Spawn(NetworkServer.connections[0], new Vector3(0, 0.8f, 0));
    }

    [Fact]
    public void ThrottleAndSteeringDriveTheCar()
    {
        GameObject car = LocalCar();
        FunCarController fcc = car.GetComponent<FunCarController>();
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        EngineHost.Step(2);
        Assert.Equal(4, fcc.tiresOnGround);
        Assert.Equal(0, fcc.airTime);
        // After 2 s at full throttle the car is expected past z = 10, at 60–100 km/h.
        Assert.True(car.transform.position.z > 10);
        Assert.InRange(fcc.SpeedKMP, 60, 100);
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        EngineHost.Step(0.5f);
        // Half a second of full right steering should turn the car 30–90 degrees.
        Assert.InRange(car.transform.eulerAngles.y, 30, 90);
        Assert.True(car.transform.position.x > 0.5f);
    }

    [Fact]
    public void BoostSpendsBoostTimeWithStartLoopAndStopSounds()
    {
        GameObject car = LocalCar();
        FunCarController fcc = car.GetComponent<FunCarController>();
        AudioSource[] ad = car.GetComponent<CarSound>().ad;
        // Boost time 1.5 runs out within the 0.1 + 0.2 + 1.5 = 1.8 s stepped below.
        fcc.BoostRefill(1.5f);
        CrossPlatformInputManager.SetButtonDown("Boost");
        EngineHost.Step(0.1f);
        Assert.True(fcc.speedboostON);
        // ad[2] plays the one-shot start and stop clips, while ad[1] carries the looping boost
        // sound.
        Assert.Equal("boostStart", ad[2].clip.name);
        Assert.True(ad[2].isPlaying && !ad[1].isPlaying);
        EngineHost.Step(0.2f);
        Assert.True(ad[1].isPlaying && ad[1].loop);
        Assert.Equal("boostLoop", ad[1].clip.name);
        EngineHost.Step(1.5f);
        Assert.Equal(0, fcc.boostTime);
        Assert.False(fcc.speedboostON);
        Assert.False(ad[1].isPlaying);
        Assert.Equal("boostStop", ad[2].clip.name);
        Assert.True(ad[2].isPlaying);
    }

    [Fact]
    public void JumpLiftsTheCarThenDoubleJumps()
    {
        GameObject car = LocalCar();
        FunCarController fcc = car.GetComponent<FunCarController>();
        CarSound sound = car.GetComponent<CarSound>();
        Input.PressButton("Jump");
        EngineHost.Step(0.3f);
        Assert.Equal("jump0", sound.CarMovements.clip.name);
        Assert.Equal(0, fcc.tiresOnGround);
        Assert.True(car.transform.position.y > 2);
        // A second press while airborne is the double jump, which plays "jump1".
        Input.PressButton("Jump");
        EngineHost.Step(0.3f);
        Assert.Equal("jump1", sound.CarMovements.clip.name);
        Assert.True(car.GetComponent<Rigidbody>().velocity.y > 3);
        // Two 0.3 s steps give about 0.6 s of air time.
        Assert.InRange(fcc.airTime, 0.5f, 0.7f);
        EngineHost.Step(3);
        Assert.Equal(4, fcc.tiresOnGround);
    }

    [Theory]
    [InlineData(1f, 2.1f)]
    [InlineData(0f, 0.8f)]
    public void EnginePitchFollowsThrottleElseSpeed(float throttle, float pitch)
    {
        GameObject car = LocalCar();
        CrossPlatformInputManager.SetAxis("Vertical", throttle);
        EngineHost.Step(1);
        AudioSource engine = car.GetComponent<CarSound>().ad[0];
        Assert.Equal("engine1", engine.clip.name);
        Assert.True(engine.isPlaying);
        // Full throttle is expected to give pitch 2.1 and no throttle 0.8, each to two decimals.
        Assert.Equal(pitch, engine.pitch, 2);
    }

    [Fact]
    public void RemoteCarUsesClipThreeAndSpinsItsWheels()
    {
        LocalCar();
        GameObject remote = Rig.Spawn(Rig.Guest(), new Vector3(10, 0.8f, 0));
        Assert.Equal("engine4", remote.GetComponent<CarSound>().ad[0].clip.name);
        WheelRotate wheel = remote.GetComponentInChildren<WheelRotate>();
        Assert.True(wheel.enabled);
        remote.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        EngineHost.Frame();
        // One frame at 5 m/s forward is expected to turn the wheel 9–10.5 degrees about x.
        Assert.InRange(wheel.transform.localEulerAngles.x, 9, 10.5f);
    }

    [Fact]
    public void OnlineOnlyOtherPlayersCarsSpinTheirWheels()
    {
        Rig.Room();
        EngineHost.BuildPrefab(() =>
        {
            GameObject car = new GameObject("OnlineCar", typeof(Rigidbody), typeof(PhotonView));
            new GameObject("Wheel", typeof(WheelRotate)).transform.SetParent(car.transform, false);
            return car;
        });
        GameObject mine = PhotonNetwork.Instantiate("OnlineCar", Vector3.zero, Quaternion.identity, 0);
        GameObject theirs = PhotonNetwork.InstantiateFrom(PhotonNetwork.room.AddPlayer("Bob"), "OnlineCar", Vector3.zero, Quaternion.identity);
        // The local player's own car keeps its WheelRotate disabled; only the car instantiated for
        // "Bob" spins.
        Assert.False(mine.GetComponentInChildren<WheelRotate>().enabled);
        theirs.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        EngineHost.Frame();
        Assert.InRange(theirs.transform.GetChild(0).localEulerAngles.x, 9, 10.5f);
    }

    [Fact]
    public void ExhaustPlaysOncePerPushAndStops()
    {
        // One object carries two particle systems and the player component that drives both.
        GameObject exhaust = new GameObject("Exhaust", typeof(ParticleSystem), typeof(ParticleSystem), typeof(ParticleSystemPlayer));
        ParticleSystem[] ps = exhaust.GetComponents<ParticleSystem>();
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        EngineHost.Frame();
        Assert.True(ps[0].isPlaying && ps[1].isPlaying);
        EngineHost.Step(0.8f);
        // Both systems stop within 0.8 s even with throttle held, and stay stopped for another
        // second: one play per push.
        Assert.False(ps[0].isPlaying || ps[1].isPlaying);
        EngineHost.Step(1);
        Assert.False(ps[0].isPlaying);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        EngineHost.Frame();
        // Releasing the throttle and pressing again, even at half throttle, replays the exhaust.
        CrossPlatformInputManager.SetAxis("Vertical", 0.5f);
        EngineHost.Frame();
        Assert.True(ps[1].isPlaying);
    }
}
