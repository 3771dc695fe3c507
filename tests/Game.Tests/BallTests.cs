/*
 * Tests the match ball and its helpers against a simulated engine. BallPrefab builds a LAN or
 * Photon ball carrying NetworkSphere and BallValidation. Stadium adds an awards board, a camera,
 * two goals with target boxes and a host or Photon session. HitTowardsBlue drives a car into the
 * ball along -z. The ball tests check awards by hit position and speed, the three-second hold at
 * spawn, pushes from the ground, colour by half, the reset when far out, first-touch bookkeeping
 * online and that only the newest ball survives. The last tests cover PredictPath's predicted
 * trajectory and how BallAuthority hands network authority to the last touching car.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests;

public class BallTests : EngineTest
{
    /// <summary>
    /// Shared by every ball built here, so the colour test can read _RimColor straight from Rim
    /// after the ball sets it.
    /// </summary>
    static readonly Material Rim = new Material(Shader.Find("Ball")), Glow = new Material(Shader.Find("Light"));

    static GameObject BallPrefab(bool lan)
    {
        // Built first because the sphere's projection field is pointed at this shadow prefab.
        GameObject shadow = EngineHost.BuildPrefab(() => new GameObject("Projection", typeof(Projector), typeof(Projection)));
        shadow.GetComponent<Projector>().material = new Material(Shader.Find("Projector"));
        return EngineHost.BuildPrefab(() =>
        {
            GameObject b = new GameObject(lan ? "BallLocal" : "BallOnline", typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource), typeof(ConstantForce));
            if (!lan) b.AddComponent<PhotonView>();
            b.tag = "Ball";
            // Starts kinematic with its constant force off. The sleep test expects it to stay
            // kinematic for three seconds, and the colour test expects the force to come on once
            // the ball leaves the floor.
            b.GetComponent<Rigidbody>().isKinematic = true;
            b.GetComponent<SphereCollider>().radius = 1;
            b.GetComponent<ConstantForce>().enabled = false;
            // A child flare whose colour the colour test checks alongside the rim.
            new GameObject("Flare", typeof(LensFlare)).transform.SetParent(b.transform, false);
            NetworkSphere ns = b.AddComponent<NetworkSphere>();
            Rig.Set(ns, "tex", Rim); Rig.Set(ns, "lght", Glow); Rig.Set(ns, "projection", shadow);
            // The colour test expects these two colours on the +z and -z halves.
            ns._COLBlue = Color.blue; ns._COLOrange = new Color(1, 0.5f, 0);
            ns.IsLocalPlay = lan;
            b.AddComponent<BallValidation>();
            return b;
        });
    }

    /// <summary>Awards board, main camera, goals (orange +z, blue -z) with targets, sounds, the session.</summary>
    static AwardsPlayer Stadium(bool lan = true)
    {
        AwardsPlayer awards = AwardsTests.Board();
        new GameObject("Main Camera", typeof(Camera), typeof(RLCamera)).tag = "MainCamera";
        for (int team = 0; team < 2; team++)
        {
            GameObject goal = new GameObject("Goal" + team);
            goal.AddComponent<GoalPost>().TeamId = team;
            // Team 1's goal sits at z = +150 and team 0's at z = -150, each with a 20×10×2 Target
            // box at the same spot.
            goal.transform.position = new Vector3(0, 0, team == 1 ? 150 : -150);
            GameObject target = new GameObject("Target" + team, typeof(BoxCollider)) { tag = "Target" };
            target.GetComponent<BoxCollider>().size = new Vector3(20, 10, 2);
            target.transform.position = goal.transform.position;
        }
        Rig.Sounds();
        if (lan)
        {
            Wlan_management wlan = Rig.Ui<Wlan_management>("Wlan_Management");
            wlan.enabled = false;
            // The LAN player is local and on team 0; Rig.Host then starts the session it plays in.
            wlan.Mplayer = new SystemManager.madPlayers { PlayerTeam = 0, islocal = true };
            Rig.Host();
        }
        else
            Rig.Manager(true);
        return awards;
    }

    static Rigidbody Ball(Vector3 at, bool lan = true)
    {
        return ((GameObject)Object.Instantiate(BallPrefab(lan), at, Quaternion.identity)).GetComponent<Rigidbody>();
    }

    /// <summary>Drives a car into the ball from behind (+z side) towards the blue goal.</summary>
    static GameObject HitTowardsBlue(GameObject car, Rigidbody ball, float speed)
    {
        car.name = "Player";
        // Yaw 180 points the car along -z. Placed 3.5 units on the +z side of the ball and moving
        // at -speed, it meets the ball within the 0.1 s step.
        car.transform.rotation = Quaternion.Euler(0, 180, 0);
        car.transform.position = ball.position + new Vector3(0, 0, 3.5f);
        car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -speed);
        EngineHost.Step(0.1f);
        return car;
    }

    [Theory]
    [InlineData(0f, 100f, 30f, false, "Save")]
    [InlineData(0f, 50f, 30f, false, "ClearBall")]
    [InlineData(18f, -50f, 45f, false, "Shot On Goal")]
    [InlineData(0f, 100f, 30f, true, "")]
    public void CarHitGivesAwardByGoalDistanceAndSpeed(float x, float z, float speed, bool remoteCar, string award)
    {
        AwardsPlayer awards = Stadium();
        // The same 30-speed hit counts as Save at z = 100 but only as ClearBall at z = 50. A
        // 45-speed hit at x = 18, z = -50 counts as Shot On Goal.
        Rigidbody ball = Ball(new Vector3(x, 1, z));
        // 3.3 s lets the ball pass its three-second hold at spawn before the hit.
        EngineHost.Step(3.3f);
        // A car owned by a guest connection, rather than the host's own connection 0, earns no
        // award, so the text stays empty in the last case.
        NetworkConnection conn = remoteCar ? Rig.Guest() : NetworkServer.connections[0];
        HitTowardsBlue(Rig.Spawn(conn, new Vector3(0, 50, 0)), ball, speed);
        EngineHost.Step(0.5f);
        Assert.Equal(award, awards.AwardText.text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HardHitPushesTheBallOnlyFromTheGround(bool grounded)
    {
        Stadium();
        // The 30-speed hit sends the ball faster than 20 towards -z only when there is a floor
        // under it. Held at y 0.8 in the air, it is not pushed that hard.
        if (grounded) Rig.Floor();
        Rigidbody ball = Ball(new Vector3(0, 0.8f, 0));
        // 3.02 s is just past the hold at spawn.
        EngineHost.Step(3.02f);
        HitTowardsBlue(Rig.Spawn(NetworkServer.connections[0], new Vector3(0, 0.8f, 50)), ball, 30);
        Assert.Equal(grounded, ball.velocity.z < -20);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BallSleepsAtSpawnAndWakesAfterThreeSecondsOutsideTraining(bool training)
    {
        Stadium();
        if (training) Rig.Ui<TrainingManager>("TrainingManager").TrainingMode = 1;
        Rigidbody ball = Ball(new Vector3(0, 1, 0));
        // At spawn the body is asleep and kinematic, and at 2.9 s it is still held. By 3.1 s it is
        // released unless TrainingMode is 1, which keeps it kinematic.
        Assert.True(ball.IsSleeping() && ball.isKinematic);
        EngineHost.Step(2.9f);
        Assert.True(ball.isKinematic);
        EngineHost.Step(0.2f);
        Assert.Equal(training, ball.isKinematic);
    }

    [Fact]
    public void BallTakesItsHalfsColourOnceOffTheArenaFloor()
    {
        Stadium();
        Rig.Floor();
        Rigidbody ball = Ball(new Vector3(0, 1, 5));
        // At rest on the floor the rim stays white. Once the ball rises, its constant force
        // switches on and the rim takes the orange of the +z half where it sits (z = 5). After a
        // move to z = -5, rim and flare both turn blue.
        EngineHost.Step(3.2f);
        Assert.Equal(Color.white, Rim.GetColor("_RimColor"));
        ball.velocity = new Vector3(0, 10, 0);
        EngineHost.Step(0.2f);
        Assert.True(ball.GetComponent<ConstantForce>().enabled);
        Assert.Equal(new Color(1, 0.5f, 0), Rim.GetColor("_RimColor"));
        ball.position = new Vector3(0, 5, -5);
        EngineHost.Step(0.5f);
        Assert.Equal(Color.blue, Rim.GetColor("_RimColor"));
        Assert.Equal(Color.blue, ball.GetComponentInChildren<LensFlare>().color);
    }

    [Fact]
    public void BallFarOutIsPutBackAtRest()
    {
        Stadium();
        Rigidbody ball = Ball(new Vector3(0, 1, 0));
        EngineHost.Step(3.1f);
        // Far outside the arena and moving fast, the ball is put back at (0, 7, 0) with zero
        // velocity within 0.4 s.
        ball.position = new Vector3(1200, 0, 0);
        ball.velocity = Vector3.one * 50;
        Assert.True(EngineHost.StepUntil(() => ball.position.x == 0, 0.4f));
        Assert.Equal(new Vector3(0, 7, 0), ball.position);
        Assert.Equal(Vector3.zero, ball.velocity);
    }

    [Fact]
    public void OnlineOnlyTheMatchsFirstTouchIsAwarded()
    {
        AwardsPlayer awards = Stadium(false);
        Rigidbody ball = Ball(new Vector3(0, 1, 0), false);
        EngineHost.Step(3.3f);
        // A bare car from Rig.Body, used for both hits.
        GameObject car = Rig.Body(new Vector3(0, 50, 0)).gameObject;
        HitTowardsBlue(car, ball, 10);
        EngineHost.Step(0.5f);
        Assert.Equal("First Touch", awards.AwardText.text);
        // The first touch is written to the room property FirstT as the Photon player ID followed
        // by " PLAYER".
        Assert.Equal(PhotonNetwork.player.ID + " PLAYER", RoomProp.PhotonRoomProp("FirstT"));
        EngineHost.Step(4);
        // A second touch 4 s later, after the first pop-up is gone, adds no further first-touch
        // award, so the count stays 1.
        HitTowardsBlue(car, ball, 10);
        EngineHost.Step(4);
        Assert.Equal(1, awards.FirstTouchScore_Count);
    }

    [Fact]
    public void NewestBallWins()
    {
        Stadium();
        Rigidbody first = Ball(Vector3.zero), second = Ball(Vector3.zero);
        // Unity's == reports a destroyed object as null. So the older ball has been destroyed, and
        // the singleton points at the newer ball's BallValidation.
        Assert.True(first == null);
        Assert.Same(second.GetComponent<BallValidation>(), BallValidation._instance);
    }

    static PredictPath Path(Vector3 velocity)
    {
        GameObject ball = new GameObject("Ball", typeof(Rigidbody), typeof(SphereCollider));
        Rigidbody rb = ball.GetComponent<Rigidbody>();
        // Gravity is off on the body itself, yet the next test expects the predicted points to
        // fall, so the fall comes from the prediction.
        rb.useGravity = false;
        rb.velocity = velocity;
        ball.transform.position = new Vector3(0, 2, 0);
        PredictPath path = ball.AddComponent<PredictPath>();
        path.GroundTag = "Ground";
        // -1 sets every layer bit, so the prediction collides with anything.
        path.CollisionLayerMask = -1;
        // One frame, so the component computes its first list of points.
        EngineHost.Frame();
        return path;
    }

    [Fact]
    public void PathFallsWithGravityAndBouncesOffTheGround()
    {
        Rig.Floor().tag = "Ground";
        var points = Path(new Vector3(20, 0, 0)).TrajectoryPoints;
        Assert.Equal(20, points.Count);
        // Of the 20 points, the first flagged BouncedGround lies between index 10 and 16. Each
        // earlier point is lower and falling faster than the one before it. The bounce point sits
        // at height 0 with an upward speed above 5, and every later point stays flagged and at or
        // above 0.
        int bounce = points.FindIndex(p => p.BouncedGround);
        Assert.InRange(bounce, 10, 16);
        for (int i = 1; i < bounce; i++)
            Assert.True(points[i].Position.y < points[i - 1].Position.y && points[i].Velocity.y < points[i - 1].Velocity.y);
        Assert.Equal(0, points[bounce].Position.y, 3);
        Assert.True(points[bounce].Velocity.y > 5);
        Assert.True(points.Skip(bounce).All(p => p.BouncedGround && p.Position.y >= 0));
    }

    [Fact]
    public void PathRefreshesOnContactOrOnceThreePointsArePast()
    {
        PredictPath path = Path(new Vector3(1, 0, 0));
        var points = path.TrajectoryPoints;
        // Moving at 1 unit/s with nothing to hit, the path keeps the same list instance after 0.5
        // s.
        EngineHost.Step(0.5f);
        Assert.Same(points, path.TrajectoryPoints);
        new GameObject("Post", typeof(BoxCollider)).transform.position = path.transform.position + Vector3.right;
        // A box one unit ahead of the ball makes the next frame build a new list, whose first
        // point is reached at the current time.
        EngineHost.Frame();
        Assert.NotSame(points, path.TrajectoryPoints);
        points = path.TrajectoryPoints;
        Assert.Equal(Time.time, points[0].ReachTime);
        // points still refers to that list. It is replaced again within 2 s, and at that moment
        // exactly three of its points are marked past.
        Assert.True(EngineHost.StepUntil(() => path.TrajectoryPoints != points, 2));
        Assert.Equal(3, points.Count(p => p.IsPast));
    }

    [Fact]
    public void AuthorityGoesToTheConnectionOfTheCarThatTouchedLast()
    {
        Stadium();
        GameObject car = Rig.Spawn(Rig.Guest(), new Vector3(0, 50, 0));
        GameObject ball = EngineHost.BuildPrefab(() => new GameObject("LanBall", typeof(NetworkIdentity), typeof(BallSync), typeof(BallAuthority)));
        ball = (GameObject)Object.Instantiate(ball);
        BallAuthority ba = ball.GetComponent<BallAuthority>();
        ba.BS = ball.GetComponent<BallSync>();
        NetworkServer.Spawn(ball);
        // Authority starts with the host's own connection 0, whose address ClientAO shows after a
        // tick.
        ball.GetComponent<NetworkIdentity>().AssignClientAuthority(NetworkServer.connections[0]);
        EngineHost.Step(0.1f);
        Assert.Equal(NetworkServer.connections[0].address, ba.ClientAO);
        // Cleared so the assertion below shows the owner change turning interpolation back on.
        ba.BS.canInterpolate = false;
        int netId = (int)car.GetComponent<NetworkIdentity>().netId.Value;
        // RunOnlyOnServer takes the touching car's netId, and the hook call after it applies that
        // id.
        ba.RunOnlyOnServer(netId);
        EngineHost.Call(ba, "UpdateOwner", netId); // the SyncVar hook UNET runs on the host
        EngineHost.Step(0.1f);
        NetworkConnection owner = ball.GetComponent<NetworkIdentity>().clientAuthorityOwner;
        // Authority has moved to the guest car's connection, and ClientAO follows its address.
        Assert.Same(car.GetComponent<NetworkIdentity>().connectionToClient, owner);
        Assert.Equal(owner.address, ba.ClientAO);
        Assert.True(ba.BS.canInterpolate);
        EngineHost.Call(ba, "UpdateOwner", 0); // an owner id that matches no player: no client holds the ball
        EngineHost.Step(0.1f);
        Assert.Equal("", ba.ClientAO);
    }
}
