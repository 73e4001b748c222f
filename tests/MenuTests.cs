/*
 * Drives the start-up and main-menu scenes through text commands such as "click", "wait", "set"
 * and "swipe", then checks the scene index, the saved player settings, UI colours, positions and
 * what the game writes to the console. Each test loads its scene itself, so the tests do not
 * depend on one another's order. Out swaps the console writer for the length of one action so that
 * printed ad and URL messages can be asserted. Scene and Obj are shared by RulesTests.
 */
using System;
using System.IO;
using System.Reflection;
using Example;
using RALNEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    public static int Scene()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    public static GameObject Obj(string name)
    {
        return Commands.FindObject(name);
    }

    // What the game prints while a runs.
    public static string Out(Action a)
    {
        // Keeps the previous writer so it can be put back once the action has run.
        TextWriter o = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        a();
        Console.SetOut(o);
        return w.ToString();
    }

    // old progress wiped, admin flag, build info, fader to the menu, music kept.
    [Fact]
    public void StartUp()
    {
        // A stored version of 0 differs from the current one, so loading must wipe the progress
        // and the admin flag set just below.
        PlayerPrefs.SetInt("info_version", 0);
        PlayerInfo.LevelReached = 5;
        PlayerInfo.IsAdmin = true;
        Load(0);
        Assert.Equal(0, PlayerInfo.LevelReached);
        Assert.False(PlayerInfo.IsAdmin);
        Assert.Equal("com.ralnedex.parking", Build.BundleName);
        Image logo = Find<Image>("Logo");
        // After about two seconds the splash has handed over to scene 1, with the logo fully faded
        // out.
        Run("wait 2");
        Assert.Equal(1, Scene());
        Assert.Equal(0f, logo.color.a);
        Assert.True(AdsManager.Instance != null);
        Assert.Equal("Theme A", StaticSoundManager.Instance.Audio.clip.name);
        Assert.True(StaticSoundManager.Instance.Audio.isPlaying);
    }

    // default car shown and saved, the buttons, an ad on entering the menu again.
    [Fact]
    public void MainMenu()
    {
        // Clears the private static launch flag so this load counts as a first launch, which must
        // not show a menu ad.
        typeof(MainMenuController).GetField("isLaunched", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PlayerInfo.MenuTutorialViewed = true;
        Load(0);
        Assert.DoesNotContain("AD at MainMenu", Out(() => Run("wait 2")));
        Assert.NotNull(Obj("Sport Coupe(Clone)"));
        Assert.Equal("Sport Coupe", PlayerInfo.CurrentCarName);
        Assert.Contains("OpenURL: https://play", Out(() => Run("click More Games")));
        PlayerInfo.CurrentCarName = "Truck";
        // The car chosen before Play has to be the one spawned when the menu is entered again.
        Run("click Play", "wait 0.1");
        Assert.Equal(2, Scene());
        Assert.Contains("AD at MainMenu", Out(() => Run("click Menu", "wait 0.1")));
        Assert.NotNull(Obj("Truck(Clone)"));
        Run("click Multiplayer", "wait 0.1");
        Assert.Equal(5, Scene());
        Load(1);
        Run("click Exit");
        Assert.True(PlayerLoop.QuitRequested);
    }

    // quality saved and applied; control type and its side saved, and marked again; the link.
    [Fact]
    public void Options()
    {
        Load(1);
        Run("click Options", "set Quality 1", "click Arrows", "click Left");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(PlayerInfo.ControlType.ARROWS_LEFT, PlayerInfo.SelectedControlType);
        // Choosing a side closes the side picker.
        Assert.Null(Obj("ControlSide"));
        Run("click Wheel", "click Left");
        Assert.Equal(PlayerInfo.ControlType.VISUAL_WHEEL_LEFT, PlayerInfo.SelectedControlType);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/developer", Out(() => Run("click Website")));
        Load(1);
        Run("click Options");
        Assert.Equal(1, Find<Dropdown>("Quality").value);
        // The chosen control is marked grey and the other stays white.
        Assert.Equal(Color.grey, Find<Image>("Arrows").color);
        Assert.Equal(Color.white, Find<Image>("Wheel").color);
        Run("set Quality 0");
        // The level set here is ignored: reloading applies the saved 0.
        QualitySettings.SetQualityLevel(3);
        Load(1);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
    }

    // tutorial on first launch only, blocking swipes; swipes fold and unfold the menu.
    [Fact]
    public void TutorialAndSwipes()
    {
        Load(1);
        Run("wait 0.5");
        Assert.NotNull(Obj("Tutorial"));
        Assert.False(Find<Button>("Play").enabled);
        Transform m = Obj("Menu").transform;
        Run("swipe 100 500 600 500", "wait 0.6");
        // While the tutorial is open, a rightward swipe leaves the menu at 1720. Once it is
        // closed, the same swipe moves it 320 units to 2040, and a leftward swipe brings it back.
        Assert.Equal(1720f, m.position.x);
        Run("click CloseTutorial", "swipe 100 500 600 500", "wait 0.6");
        Assert.Equal(2040f, m.position.x, 1);
        Run("swipe 600 500 100 500", "wait 0.6");
        Assert.Equal(1720f, m.position.x, 1);
        Load(1);
        Run("wait 1");
        Assert.Null(Obj("Tutorial"));
    }

    // the camera flies along one path, fades, then takes the next.
    [Fact]
    public void CameraFlyThrough()
    {
        Load(1);
        Image f = Find<Image>("Fade");
        Transform c = Camera.main.transform;
        Run("wait 1.2");
        Assert.True(f.color.a < 0.1f);
        Assert.InRange(c.position.x, -5f, -4f);
        float a = 0f;
        // Steps single frames for at most 1200 frames, until the camera crosses z = 0 onto the
        // next path. a keeps the fade alpha from the frame before the switch, which must be almost
        // opaque.
        for (int i = 0; i < 1200 && c.position.z < 0f; i++)
        {
            a = f.color.a;
            Commands.Frame();
        }
        Assert.InRange(a, 0.949f, 1f);
        Assert.Equal(6f, c.position.z, 1);
    }
}
