/*
 * Plays the driving scene, build index 3, through GameTest's typed commands and checks parking
 * point by point, crashes, the wheel, arrows and tilt, gears and the spot detector. Begin sets the
 * car name and stores level 0 under "level" in SceneTransaction before Load(3), then returns the
 * GameController found on the object named Game. Drive holds gas for 2 s and then the brake for
 * 1.5 s in gear 3, which is D. Transmission values 0 to 3 stand for P, R, N and D, as
 * GearsMapPedals checks. GearsMapPedals and DetectorNeedsCentreAndNoBorder build their own objects
 * and load no scene.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DrivingTests : GameTest
{
    static GameController Begin()
    {
        PlayerInfo.CurrentCarName = "Sport Coupe";
        SceneTransaction.Instance.Put("level", 0);
        // Both values are set before Load(3), because the scene is built and started inside the
        // frames that Load runs.
        Load(3);
        return Find<GameController>("Game");
    }

    static void Drive()
    {
        Run("set Transmission 3", "press Gas", "wait 2", "release Gas", "press Brake", "wait 1.5", "release Brake");
    }

    static Color Ind(int i)
    {
        // Gives the colour of the i-th indicator image, picked by child order under the object
        // named Indicators.
        return Find<Transform>("Indicators").GetChild(i).GetComponent<Image>().color;
    }

    // parked cars coloured; park at each point in P with hints, indicators and colours, win, then
    // the next level.
    [Fact]
    public void LevelIsParkedPointByPointAndWon()
    {
        GameController g = Begin();
        Material m = MenuTests.Obj("ParkedCarL").GetComponent<MeshRenderer>().material;
        Assert.Contains(m.GetColor("_RedColor"), g.availableCarColors);
        Assert.Equal(0f, m.GetColor("_AlphaColor").a);
        Assert.True(g.driveHelpIndicator.activeSelf);
        Assert.Equal(2, Find<Transform>("Indicators").childCount);
        // Driving brings the car onto the first point in D. This hides the drive hint and shows
        // the parking hint, and the first end point's colour changer turns its target green.
        Drive();
        Assert.False(g.driveHelpIndicator.activeSelf);
        Assert.True(g.transmissionConfig.parkingHelpIndicator.activeSelf);
        Assert.Equal(Color.green, g.levelController.endPoints[0].GetComponent<BasicColorChanger>().target.GetComponent<MeshRenderer>().material.color);
        // Shifting to 0 (P) counts the point: indicator 0 takes reachedColor and indicator 1 keeps
        // inactiveColor.
        Run("set Transmission 0", "wait 0.5");
        Assert.Equal(g.reachedColor, Ind(0));
        Assert.Equal(g.inactiveColor, Ind(1));
        // The same sequence from the first point reaches the second of level 0's two points, and
        // parking there wins the level: LevelReached becomes 1, the time text ends in "sec" and
        // the game container hides.
        Drive();
        Run("set Transmission 0", "wait 0.5");
        Assert.Equal(1, PlayerInfo.LevelReached);
        Assert.EndsWith("sec", TextOf("LevelTime"));
        Assert.False(g.gameContainer.activeSelf);
        // Next level brings three indicators, and the drive hint stays hidden.
        Run("click Next level", "wait 0.1");
        Assert.Equal(3, Find<Transform>("Indicators").childCount);
        Assert.False(Find<GameController>("Game").driveHelpIndicator.activeSelf);
    }

    // a crash fails the level; restart replays it, menu goes to the garage.
    [Fact]
    public void CrashFailsLevel()
    {
        Begin();
        // Eight seconds of full gas in D end in a crash. Restart replays level 0, so LevelReached
        // stays 0 and the two indicators come back.
        Run("set Transmission 3", "press Gas", "wait 8", "click Restart", "wait 0.1");
        Assert.Equal(0, PlayerInfo.LevelReached);
        Assert.Equal(2, Find<Transform>("Indicators").childCount);
        // Choosing Menu after the same crash leads to scene 2, the garage.
        Run("set Transmission 3", "press Gas", "wait 8", "click Menu", "wait 0.1");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    // wheel with its debug text, pedals in each gear, drag, stop lights, cameras and mirrors.
    [Fact]
    public void CarIsDrivenWithWheelPedalsAndGears()
    {
        PlayerInfo.SelectedControlType = PlayerInfo.ControlType.VISUAL_WHEEL_RIGHT;
        GameController g = Begin();
        GameObject car = g.currentCar;
        EVP.VehicleController v = car.GetComponent<EVP.VehicleController>();
        GameObject stop = car.GetComponent<RALNEDEX.VehicleVisuals>().stopLights[0];
        RALNEDEX.VehicleConfig views = car.GetComponent<RALNEDEX.VehicleConfig>();
        Transform cam = Find<Camera>("Main Camera").transform;
        // Pressing the wheel at (1770, 250) and dragging it to (1670, 150) gives a debug angle of
        // 90 and a steer input of 0.45, checked to three places.
        Run("press SteeringWheel 1770 250", "drag SteeringWheel 1670 150", "wait 0.1");
        Assert.Equal(0.45f, v.steerInput, 3);
        Assert.Contains("Angle value: 90 Pressed: True", TextOf("DebugText"));
        // Releasing the wheel brings steering back to 0. One second of gas in D moves the car past
        // z = 2 with the stop lights off, and the shift to 2 (N) follows.
        Run("release SteeringWheel", "wait 0.5", "set Transmission 3", "press Gas", "wait 1", "release Gas", "set Transmission 2");
        Assert.Equal(0f, v.steerInput);
        Assert.True(car.transform.position.z > 2f);
        Assert.False(stop.activeSelf);
        // The main camera trails the car at a fixed offset of (0, 3, -6).
        Assert.True(cam.position == car.transform.position + new Vector3(0f, 3f, -6f));
        float s = car.GetComponent<Rigidbody>().velocity.z;
        Run("wait 1");
        // In N with no pedal pressed, the car must lose more than 0.05 of forward speed in one
        // second.
        Assert.True(car.GetComponent<Rigidbody>().velocity.z < s - 0.05f);
        // Braking and then shifting to 1 (R) lights the stop lights, shows R white and N grey, and
        // moves the main camera and the left mirror camera to their back and mirror views.
        Run("press Brake", "wait 0.1", "set Transmission 1", "wait 0.1");
        Assert.True(stop.activeSelf);
        Assert.Equal(Color.white, Find<Image>("R").color);
        Assert.Equal(Color.grey, Find<Image>("N").color);
        Assert.True(cam.position == views.backView.position);
        Assert.True(Find<Camera>("LeftMirror").transform.position == views.leftMirrorView.position);
        // The stub's default projection is the identity, so -1 at [0, 0] is a value the game set:
        // a mirrored x axis.
        Assert.Equal(-1f, Find<Camera>("RightMirror").projectionMatrix[0, 0]);
        // Even with the mobile input object inactive, a handbrake set straight on the controller
        // reads 0 after 0.1 s.
        g.mobileInput.gameObject.SetActive(false);
        v.handbrakeInput = 1f;
        Run("wait 0.1");
        Assert.Equal(0f, v.handbrakeInput);
    }

    // Arrows on either side and tilt map to the car's steering.
    [Theory]
    [InlineData(0, "press RightArrow", 1f)]
    [InlineData(3, "press LeftArrow", -1f)]
    [InlineData(2, "tilt -0.5", -0.5f)]
    public void ControlTypeSteers(int type, string cmd, float steer)
    {
        // The integer is cast to a control type. Type 0 with RightArrow steers to +1, type 3 with
        // LeftArrow steers to -1, and type 2 follows a tilt of -0.5.
        PlayerInfo.SelectedControlType = (PlayerInfo.ControlType)type;
        GameController g = Begin();
        Run(cmd, "wait 1");
        Assert.Equal(steer, g.currentCar.GetComponent<EVP.VehicleController>().steerInput, 3);
    }

    // P brakes fully, R reverses the throttle, N drops it, D passes it; handbrake in every gear.
    [Fact]
    public void GearsMapPedals()
    {
        // The controller and the mobile input sit on two separate new objects. The test expects
        // that setting a mode alone passes the held inputs to that controller.
        EVP.VehicleController v = new GameObject("v").AddComponent<EVP.VehicleController>();
        VehicleMobileInput m = new GameObject("m").AddComponent<VehicleMobileInput>();
        m.ThrottleInput = 1f;
        m.BrakeInput = 0.5f;
        m.HandbrakeInput = 1f;
        // These are the expected values per mode, indexed by the Transmission value. With throttle
        // 1 and brake 0.5 held, P gives throttle 0 and brake 1, R gives throttle -1, N gives 0 and
        // D gives 1, with the brake at 0.5 outside P.
        float[] t = { 0f, -1f, 0f, 1f };
        float[] b = { 1f, 0.5f, 0.5f, 0.5f };
        for (int i = 0; i < 4; i++)
        {
            m.setCurrentTransmissionMode((VehicleMobileInput.Transmission)i);
            Assert.Equal(t[i], v.throttleInput);
            Assert.Equal(b[i], v.brakeInput);
            Assert.Equal(1f, v.handbrakeInput);
        }
    }

    // A point counts only in P: standing on it in D does not.
    [Fact]
    public void PointCountsOnlyInPark()
    {
        GameController g = Begin();
        Drive();
        // Another second on the point in D leaves the stage index at 0. Only the shift to P moves
        // it to 1.
        Run("wait 1");
        Assert.Equal(0, g.levelController.CurrentStageIndex);
        Run("set Transmission 0", "wait 0.1");
        Assert.Equal(1, g.levelController.CurrentStageIndex);
    }

    // A spot is taken when its centre is covered and no border line is touched.
    [Fact]
    public void DetectorNeedsCentreAndNoBorder()
    {
        GameObject spot = new GameObject("s");
        spot.SetActive(false);
        CollidersDetector d = spot.AddComponent<CollidersDetector>();
        d.centerCollider = Host.Box(Host.Go("c", spot.transform), Vector3.one, true);
        // Taking the vectors as full box sizes, the centre is a unit box at the origin, and the
        // border line is 0.2 deep at z = 2.1, so its near edge is at z = 2.0.
        d.colliders = new Collider[] { Host.Box(Host.Go("l", spot.transform, new Vector3(0f, 0f, 2.1f)), new Vector3(5f, 1f, 0.2f), true) };
        spot.SetActive(true);
        GameObject car = Host.Go("car", null, new Vector3(0f, 0f, 9f));
        car.AddComponent<Rigidbody>();
        Host.Box(car, new Vector3(1f, 1f, 3f), false);
        bool[] want = { false, true, false, true };
        // The car's box is 3 long, so it spans 1.5 either side of z. At 9 it touches nothing. At 0
        // it covers the centre and ends at 1.5, short of the line. At 0.6 it reaches 2.1 and
        // touches the line, so the spot is not taken. Back at 0 the spot is taken again.
        float[] z = { 9f, 0f, 0.6f, 0f };
        for (int i = 0; i < 4; i++)
        {
            car.transform.position = new Vector3(0f, 0f, z[i]);
            Run("wait 0.1");
            Assert.Equal(want[i], d.IsCollided());
        }
        // Reset clears the taken state. On a detector with no colliders assigned, Reset must not
        // throw, and the detector still reports not taken.
        d.Reset();
        Assert.False(d.IsCollided());
        d = new GameObject().AddComponent<CollidersDetector>();
        d.Reset();
        Assert.False(d.IsCollided());
    }
}
