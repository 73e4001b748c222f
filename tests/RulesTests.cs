/*
 * Checks game rules outside the scene flows: XP levels, the version wipe, ad timing and network
 * rotation, the hand-over between music managers, angle clamping and a handful of small
 * components. Private fields of the ad manager are read through reflection by F. Sound builds a
 * music manager on an inactive object so that its fields are in place before Unity runs its
 * start-up callbacks on activation.
 */
using System.Reflection;
using Example;
using RALNEDEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests : GameTest
{
    static object F(object o, string name)
    {
        // Reads a private instance field by name.
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // at most one level a gain, the rest carried over; XPToLevel 0 at 0, 4640 at 4.
    [Fact]
    public void XPAndLevels()
    {
        PlayerInfo.XP += 1300;
        Assert.Equal(1, PlayerInfo.PlayerLevel);
        // After +1300 the player is level 1 with 1700 still needed. A further +5000 stops at level
        // 2 and leaves 3300 carried over.
        Assert.Equal(1700L, PlayerInfo.XPToNextLevel);
        PlayerInfo.XP += 5000;
        Assert.Equal(2, PlayerInfo.PlayerLevel);
        Assert.Equal(3300, PlayerInfo.XP);
        Assert.Equal(0, XPSystem.XPToLevel(0));
        Assert.Equal(4640, XPSystem.XPToLevel(4));
    }

    // The same stored version keeps progress (none stored reads 1); another wipes it.
    [Fact]
    public void VersionWipe()
    {
        PlayerInfo.LevelReached = 4;
        PlayerInfo.XP = 1200;
        PlayerInfo.QualityLevel = 5;
        // A stored version equal to the given one keeps progress; 2 wipes XP, level and levels
        // reached.
        PlayerInfo.Update(1);
        Assert.Equal(4, PlayerInfo.LevelReached);
        PlayerInfo.Update(2);
        Assert.Equal(2, PlayerInfo.Version);
        Assert.Equal(0, PlayerInfo.PlayerLevel + PlayerInfo.XP + PlayerInfo.LevelReached);
        // After the wipe the quality level reads 2 instead of the stored 5.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(3, PlayerInfo.LevelsCount);
    }

    // after the first delay each failed menu ad counts, three move to the next network.
    [Fact]
    public void AdsTimerAndRotation()
    {
        PlayerInfo.MenuTutorialViewed = true;
        Load(0);
        AdsManager a = AdsManager.Instance;
        Run("wait 2", "click Play", "wait 0.1", "click Menu", "wait 0.1");
        // Returns within the first delay do not count as failed ads.
        Assert.Equal(0, F(a, "fail"));
        Run("wait 10");
        for (int i = 0; i < 3; i++)
        {
            Run("click Play", "wait 0.1", "click Menu", "wait 0.1");
        }
        // Three failed menu ads after the delay move to the next network.
        Assert.Equal(Ads.UnityAds, F(a, "curAdsId"));
        a.market = Market.Amazon;
        Assert.Contains("more-apps page", MenuTests.Out(a.ShowMoreGames));
    }

    // Other places and switched-off ads don't count; rotation wraps; rewarded ads cycle.
    [Fact]
    public void AdsRules()
    {
        Load(0);
        AdsManager a = AdsManager.Instance;
        Run("wait 12.1");
        // A Loading ad, and a menu ad with menu ads switched off, leave the fail count at 0.
        a.ShowAds(Location.Loading);
        a.adsInMainMenu = false;
        a.ShowAds(Location.MainMenu);
        Assert.Equal(0, F(a, "fail"));
        for (int i = 0; i < 9; i++)
        {
            a.ShowAds(Location.Garage);
        }
        // Nine failed Garage ads make three moves, wrapping round to AdColony.
        Assert.Equal(Ads.AdColony, F(a, "curAdsId"));
        // A rewarded ad returns false and advances its own rotation: one call leads to UnityAds,
        // two more to AdColony.
        Assert.False(a.ShowAdsReward());
        Assert.Equal(Ads.UnityAds, F(a, "curAdsV4VCId"));
        a.ShowAdsReward();
        a.ShowAdsReward();
        Assert.Equal(Ads.AdColony, F(a, "curAdsV4VCId"));
    }

    // A later manager hands its playlist over, first clip next, and goes; one set to replace takes over
    // and plays on, each clip giving way to the next when it ends.
    [Fact]
    public void SoundHandOver()
    {
        Load(0);
        Run("wait 2");
        StaticSoundManager s = StaticSoundManager.Instance;
        StaticSoundManager n = Sound(false, "X");
        Run("wait 0.1");
        // A manager that is not set to replace hands its clips to the running one and destroys
        // itself, so PlayNext then plays "X".
        Assert.True(n == null);
        Assert.Equal("Theme A", StaticSoundManager.Instance.Audio.clip.name);
        s.PlayNext();
        Assert.Equal("X", s.Audio.clip.name);
        n = Sound(true, "Y");
        Run("wait 0.1");
        Assert.True(s == null);
        Assert.Equal("Y", n.Audio.clip.name);
        // Clips last 0.95 s, so each wait of one second moves Y to Z and back to Y.
        Run("wait 1");
        Assert.Equal("Z", n.Audio.clip.name);
        Run("wait 1");
        Assert.Equal("Y", n.Audio.clip.name);
        n.Stop();
        Run("wait 1");
        Assert.False(n.Audio.isPlaying);
        GameObject g = new GameObject();
        // Assigning the clip while the object is inactive checks that a replacing manager with a
        // clip already set starts without printing an exception.
        g.SetActive(false);
        g.AddComponent<AudioSource>().clip = n.Audio.clip;
        g.AddComponent<StaticSoundManager>().destroyInstance = true;
        Assert.DoesNotContain("Exception", MenuTests.Out(() => { g.SetActive(true); Run("wait 0.1"); }));
    }

    static StaticSoundManager Sound(bool replace, string clip)
    {
        GameObject g = new GameObject("M");
        // On an inactive object, Unity defers Awake until SetActive(true), so every setting below
        // is in place first.
        g.SetActive(false);
        g.AddComponent<AudioSource>();
        StaticSoundManager m = g.AddComponent<StaticSoundManager>();
        m.overrideLoop = true;
        m.destroyInstance = replace;
        m.musicLoop = new AudioClip[] { Host.Clip(clip, 0.95f), Host.Clip("Z", 0.95f) };
        g.SetActive(true);
        return m;
    }

    // Wraps by 360 at most once, then clamps.
    [Fact]
    public void ClampAngle()
    {
        Assert.Equal(10f, OrbitCamera.ClampAngle(370f, 0f, 90f));
        Assert.Equal(-10f, OrbitCamera.ClampAngle(-370f, -90f, 90f));
        // 800 wraps only once, to 440, which lies inside 0 to 500. 5 is clamped up to 10.
        Assert.Equal(440f, OrbitCamera.ClampAngle(800f, 0f, 500f));
        Assert.Equal(10f, OrbitCamera.ClampAngle(5f, 10f, 90f));
    }

    // Small parts and RadioGroup: gears, spot lines veto parking, colours, explosion, card, joiner.
    [Fact]
    public void SmallParts()
    {
        SceneTransaction.Instance.Put("level", 0);
        Load(3);
        RadioGroup r = Find<RadioGroup>("Gears");
        Image[] g = r.GetComponentsInChildren<Image>();
        Run("set Transmission 3", "click R");
        // After R, selecting item 4 leaves the second image white and the fourth grey.
        r.SelectItem(4);
        Assert.Equal(Color.white, g[1].color);
        Assert.Equal(Color.grey, g[3].color);
        Transform car = Find<GameController>("Game").currentCar.transform;
        Material m = MenuTests.Obj("Marking").GetComponent<MeshRenderer>().material;
        // At x = 1.3 the car sits on a spot line and the marking stays white. At x = 0 it turns
        // green.
        car.position = new Vector3(1.3f, 0f, 18.6f);
        Run("wait 0.1");
        Assert.Equal(Color.white, m.color);
        car.position = new Vector3(0f, 0f, 18.6f);
        Run("wait 0.1");
        Assert.Equal(Color.green, m.color);
        car.GetComponent<CarColorChanger>().SetColor(Color.red);
        // SetColor writes the colour to _AlphaColor with alpha 0.
        Assert.Equal(new Color(1f, 0f, 0f, 0f), car.GetComponent<MeshRenderer>().material.GetColor("_AlphaColor"));
        GameObject e = (GameObject)Object.Instantiate(Resources.Load("Explosion"));
        Run("wait 1.9");
        // The explosion still exists at 1.9 s and is gone by 2.1 s.
        Assert.True(e != null);
        Run("wait 0.2");
        Assert.True(e == null);
        PlayerInfoHolder h = new GameObject().AddComponent<PlayerInfoHolder>();
        h.mainPanel = new GameObject();
        h.placeholderObject = new GameObject();
        h.levelText = h.mainPanel.AddComponent<Text>();
        // Clear hides the main panel and resets the level text to "0".
        h.Clear();
        Assert.False(h.mainPanel.activeSelf);
        Assert.Equal("0", h.levelText.text);
        PhotonRelay p = new PhotonRelay();
        System.Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + p.Start(0));
        PhotonClient c = new PhotonClient();
        c.Connect();
        c.CreateRoom("Q", new RoomOptions());
        PhotonNetwork.ConnectUsingSettings("v");
        RoomJoiner j = h.gameObject.AddComponent<RoomJoiner>();
        j.RoomName = "Q";
        // The pauses give the connection and room creation time before and after the join.
        System.Threading.Thread.Sleep(200);
        j.Join();
        System.Threading.Thread.Sleep(200);
        Run("wait 0.1");
        Assert.Equal("Q", PhotonNetwork.room.name);
        p.Stop();
        System.Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
    }
}
