/*
 * Tests the cameras by stepping simulated time and checking positions and directions. It covers
 * RLCamera's ball and car views, with the switch made through the offline or online game manager,
 * and the guide arrow that follows the car view. It also covers the axis-driven free camera with
 * its field-of-view limits and the anchored camera that reads its saved height and distance from
 * PlayerPrefs. A projection following its target and being destroyed with it closes the file.
 * MainCamera and Ball build the minimal tagged camera and ball each test needs.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class CameraTests : EngineTest
{
    static RLCamera MainCamera(Transform car, Transform ball)
    {
        RLCamera cam = new GameObject("Main Camera", typeof(Camera)).AddComponent<RLCamera>();
        // Tagged MainCamera so code looking up the main camera finds this one. It follows the car
        // and looks at the ball.
        cam.tag = "MainCamera";
        cam.target = car;
        cam.lookatTarget = ball;
        return cam;
    }

    static Transform Ball(Vector3 at)
    {
        GameObject ball = new GameObject("Ball");
        ball.tag = "Ball";
        ball.transform.position = at;
        return ball.transform;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SwitchTurnsBallCamIntoCarCam(bool online)
    {
        Rig.Manager(online);
        Rig.Floor();
        FunCarController car = Rig.Body(new Vector3(0, 0.8f, 0));
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        RLCamera cam = MainCamera(car.transform, Ball(new Vector3(0, 0.5f, 20)));
        // The car faces +x while the ball lies 20 ahead on +z. In ball view the camera settles at
        // (0, 2.8, -8), 8 behind the car on the ball-to-car line and 2.8 up, looking along +z.
        // After the switch and 3 s it sits at (-8, 2.8, 0), 8 behind the car's own heading,
        // looking along +x.
        EngineHost.Step(0.5f);
        Assert.True((cam.transform.position - new Vector3(0, 2.8f, -8)).magnitude < 0.1f);
        Assert.True(cam.transform.forward.z > 0.95f);
        if (online) GameManagerOnline.Instance.ChangeCamera(); else GameManager.Instance.CameraChange();
        EngineHost.Step(3);
        Assert.True((cam.transform.position - new Vector3(-8, 2.8f, 0)).magnitude < 0.3f);
        Assert.True(cam.transform.forward.x > 0.9f);
    }

    [Fact]
    public void CarCamHoldsItsAngleInTheAir()
    {
        Rig.Manager(false);
        GameManager.Instance.CameraChange();
        Rig.Floor();
        FunCarController car = Rig.Body(new Vector3(0, 0.8f, 0));
        RLCamera cam = MainCamera(car.transform, Ball(new Vector3(0, 0.5f, 20)));
        EngineHost.Step(2);
        // Car view is chosen before the car exists. After 2 s on the ground facing +z, the car is
        // lifted to y 30 and turned to +x with no tyre down. Yet the camera stays more than 7.5
        // units behind it on -z, holding the earlier angle.
        car.transform.position = new Vector3(0, 30, 0);
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Step(1);
        Assert.Equal(0, car.tiresOnGround);
        Vector3 behind = car.transform.position - cam.transform.position;
        Assert.True(Mathf.Abs(behind.x) < 0.5f && behind.z > 7.5f);
    }

    [Fact]
    public void GuideArrowRidesThePlayersCarAndPointsAtTheBallOutsideBallCam()
    {
        Rig.Manager(false);
        FunCarController car = Rig.Body(new Vector3(0, 30, 0));
        Transform ball = Ball(new Vector3(20, 30, 0));
        MainCamera(car.transform, ball);
        GameObject arrow = new GameObject("Arrow");
        GameObject mesh = new GameObject("ArrowMesh");
        mesh.transform.SetParent(arrow.transform);
        arrow.AddComponent<BallGuidedAero>();
        EngineHost.Step(0.1f);
        // In the default ball view the arrow mesh is hidden.
        Assert.False(mesh.activeSelf);
        GameManager.Instance.CameraChange();
        EngineHost.Step(2);
        // In car view the arrow is parented to the car 1.68 above it, shown and aimed at the ball.
        // Switching back hides it within a frame.
        Assert.Same(car.transform, arrow.transform.parent);
        Assert.Equal(1.68f, arrow.transform.localPosition.y, 3);
        Assert.True(mesh.activeSelf);
        Assert.True((arrow.transform.forward - (ball.position - arrow.transform.position).normalized).magnitude < 0.01f);
        GameManager.Instance.CameraChange();
        EngineHost.Frame();
        Assert.False(mesh.activeSelf);
    }

    [Fact]
    public void FreeCameraMovesWithTheAxesAndZoomsWithinItsLimits()
    {
        GameObject go = new GameObject("FreeCam", typeof(Camera));
        Camera camera = go.GetComponent<Camera>();
        camera.fieldOfView = 40;
        CamSmoothLookAt look = go.AddComponent<CamSmoothLookAt>();
        look.target = Ball(new Vector3(0, 0, 10));
        // These axes are set on the test host's input. Horizontal 1 moves the camera more than 3
        // units along x in 3 s. Fire +1 zooms in to minFov, and -1 zooms out to maxFov.
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Fire", 1);
        EngineHost.Step(3);
        Assert.True(go.transform.position.x > 3);
        Assert.Equal(look.minFov, camera.fieldOfView, 1);
        Input.SetAxis("Fire", -1);
        EngineHost.Step(3);
        Assert.Equal(look.maxFov, camera.fieldOfView, 1);
        // Disabling the component puts the field of view back to the 40 it had before.
        look.enabled = false;
        Assert.Equal(40, camera.fieldOfView);
    }

    [Theory]
    [InlineData(false, 3.4f, 3.8f)]
    [InlineData(true, 5f, 6f)]
    public void AnchoredCameraKeepsSavedHeightAndDistanceAndRisesWhenACarBlocks(bool blocked, float low, float high)
    {
        // SetCameraHeight and SetCameraDistance read this saved height of 1 and distance of 0.
        PlayerPrefs.SetFloat("CameraHeight", 1);
        PlayerPrefs.SetFloat("CameraDistance", 0);
        Transform anchor = new GameObject("Anchor").transform;
        GameObject target = new GameObject("ShowCar", typeof(Rigidbody));
        target.GetComponent<Rigidbody>().isKinematic = true;
        target.transform.position = new Vector3(0, 1, 20);
        if (blocked)
        {
            // A box on the Car layer, scaled by 3, stands between the anchor and the target at z =
            // 20. With it the camera settles between 5 and 6 high instead of 3.4 to 3.8. In both
            // cases it ends between 6.5 and 7.1 back on -z.
            GameObject other = new GameObject("OtherCar") { layer = LayerMask.NameToLayer("Car") };
            other.transform.position = new Vector3(0, 2, 2);
            new GameObject("Body", typeof(BoxCollider)).transform.SetParent(other.transform, false);
            other.transform.localScale = Vector3.one * 3;
        }
        CamSmoothLookAtFromPos cam = new GameObject("ShowCam").AddComponent<CamSmoothLookAtFromPos>();
        cam.pos = anchor;
        cam.carViewBlockTest = true;
        cam.SetCameraHeight();
        cam.SetCameraDistance();
        cam.SetTarget(target.transform);
        EngineHost.Step(10);
        Assert.InRange(cam.transform.position.y, low, high);
        Assert.InRange(cam.transform.position.z, -7.1f, -6.5f);
    }

    [Fact]
    public void ProjectionFollowsItsTargetAndGoesWithIt()
    {
        Transform ball = Ball(Vector3.zero);
        Projection shadow = Rig.Ui<Projection>("Projection");
        shadow.target = ball;
        ball.position = new Vector3(3, 4, 5);
        EngineHost.Frame();
        // The projection copies its target's position each frame and is destroyed within 0.1 s of
        // the target being destroyed.
        Assert.Equal(ball.position, shadow.transform.position);
        Object.Destroy(ball.gameObject);
        EngineHost.Step(0.1f);
        Assert.True(shadow == null);
    }
}
