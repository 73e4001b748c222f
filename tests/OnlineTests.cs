/*
 * Runs the online lobby, room and race flows against a relay started on a free local port, with a
 * second scripted client, "Bob", acting as the other player. The constructor points the game at
 * the relay through PHOTON_SERVER and connects Bob with rating, win and loss, car and ready
 * properties. Dispose resets Bob and stops the relay. Until advances game frames and dispatches
 * Bob's network traffic until a condition holds, so Bob's RPCs, serialized moves and property
 * changes reach the game and the game's messages reach Bob's log. Lobby, Join and Race build on
 * one another: Race joins Bob's room, loads a race and waits out the shared countdown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Example;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests : GameTest, IDisposable
{
    /// <summary>
    /// One drive: third gear, two seconds of gas, one and a half seconds of braking, then gear 0.
    /// </summary>
    static readonly string[] Drive = { "set Transmission 3", "press Gas", "wait 2", "release Gas", "press Brake", "wait 1.5", "release Brake", "set Transmission 0", "wait 0.5" };
    PhotonRelay relay = new PhotonRelay();
    PhotonClient o = new PhotonClient();

    public OnlineTests()
    {
        // The relay is started on port 0, and the address is built from what Start returns.
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + relay.Start(0));
        o.LocalPlayer.name = "Bob";
        o.LocalPlayer.SetCustomProperties(new Hashtable { { "rating", 10f }, { "wins", 3 }, { "looses", 1 }, { "car_index", 2 }, { "car_color", 0 }, { "player_level", 4 }, { "ready", false } });
        o.Connect();
    }

    public new void Dispose()
    {
        base.Dispose();
        o.Reset();
        relay.Stop();
    }

    void Until(Func<bool> c)
    {
        Stopwatch w = Stopwatch.StartNew();
        while (!c())
        {
            // Fails the test when a condition has not held within three seconds.
            Assert.True(w.ElapsedMilliseconds < 3000, "timed out");
            Commands.Frame();
            o.Dispatch();
            Thread.Sleep(1);
        }
    }

    static bool Shown(string name)
    {
        return Commands.FindObject(name) != null;
    }

    bool Got(string method, int view)
    {
        // A view of 0 matches an RPC sent on any view.
        return o.Log.Exists(e => e.Method == method && (view == 0 || e.ViewID == view));
    }

    void Lobby()
    {
        PlayerInfo.CurrentCarName = "Sport Coupe";
        Load(5);
        Run("type Nickname Ann", "click Connect");
        Until(() => Shown("LobbyPanel"));
    }

    void Join()
    {
        // Bob's room allows two players, so the game's Quick join has to land in it.
        o.CreateRoom("Bob", new RoomOptions { maxPlayers = 2 });
        Until(() => o.CurrentRoom != null);
        Lobby();
        Run("click Quick");
        Until(() => Shown("RoomPanel"));
    }

    void Race(int level)
    {
        Join();
        // View 1 is used for the track and load RPCs and view 2 for the countdown, which is given
        // as an absolute network time half a second ahead.
        o.RPC(1, "UpdateTrack", level);
        o.RPC(1, "LoadRace");
        Until(() => Shown("Sport Coupe(Clone)"));
        o.Instantiate("Cars/Truck", Vector3.zero, Quaternion.identity);
        double t = o.Time + 0.5;
        o.RPC(2, "StartCountdown", t);
        Until(() => Shown("Countdown"));
        Assert.Equal("1", TextOf("Countdown"));
        Until(() => TextOf("Countdown") == "GO!");
        // "GO!" must not show before the agreed start time.
        Assert.True(o.Time >= t);
        Run("wait 1.1");
    }

    // nickname, connect, own card, room list, join, quick game, taken name retried.
    [Fact]
    public void LobbyListsJoinsAndCreatesRooms()
    {
        // Bob's room is named "Ann", which the lobby lists as "Ann | 1/2".
        o.CreateRoom("Ann", new RoomOptions { maxPlayers = 2 });
        Until(() => o.CurrentRoom != null);
        Load(5);
        // Connect stays disabled until a nickname is typed.
        Assert.False(Find<UnityEngine.UI.Button>("Connect").interactable);
        Run("type Nickname Ann", "click Connect");
        Assert.Equal("Connecting...", TextOf("PreloaderText"));
        Until(() => Shown("RoomButton(Clone)"));
        Assert.False(Shown("Preloader") || Shown("NoRooms"));
        Assert.Equal("Ann", TextOf("Name"));
        Assert.Equal("0.00%", TextOf("WinRate"));
        Assert.Equal("Earn 1000 XP to reach next level", TextOf("EarnXP"));
        // Joining a room that does not exist only has to clear the preloader and leave the lobby
        // usable.
        Find<PUNMenu>("Lobby").JoinRoom("X");
        Until(() => !Shown("Preloader"));
        foreach (string b in new string[] { "Ann | 1/2", "Quick" })
        {
            Run("click " + b);
            Until(() => Shown("RoomPanel"));
            Assert.Equal("Ann", PhotonNetwork.room.name);
            Run("click Back");
            Until(() => Shown("LobbyPanel"));
        }
        Run("click Create");
        Until(() => Shown("RoomPanel"));
        // A created room's name carries a positive number after its first three characters.
        Assert.True(float.Parse(PhotonNetwork.room.name.Substring(3)) > 0f);
    }

    // cards, track kept in step, ready, start.
    [Fact]
    public void RoomSyncsTrackAndStartsWhenGuestIsReady()
    {
        Lobby();
        Run("click Create");
        PUNMenu m = Find<PUNMenu>("Lobby");
        Until(() => m.hostHolder.NameText.text == "Ann");
        Assert.True(Shown("Waiting"));
        // Picking a track before the guest joins still has to reach him: he logs UpdateTrack with
        // 1 on joining.
        Run("click NextTrack");
        o.JoinRoom("Ann");
        Until(() => Got("UpdateTrack", 1) && m.playerHolder.NameText.text == "Bob");
        Assert.Equal(1, o.Log.Find(e => e.Method == "UpdateTrack").Args[0]);
        // Bob's 3 wins and 1 loss give 3 / (3 + 1) = 75.00%.
        Assert.Equal("75.00%", m.playerHolder.winLooseRate.text);
        Assert.False(Shown("Start") || Shown("Ready"));
        Run("click NextTrack");
        Until(() => Equals(o.CurrentRoom.customProperties["track"], 3));
        Assert.Equal("3", TextOf("TrackNumber"));
        // At the last track NextTrack is hidden.
        Assert.False(Shown("NextTrack"));
        o.LocalPlayer.SetCustomProperties(new Hashtable { { "ready", true } });
        // Start appears only once the guest sets ready.
        Until(() => Shown("Start"));
        Run("click Start");
        // Starting sends LoadRace, spawns the track, closes the room and moves to scene 6.
        Until(() => Got("LoadRace", 0) && Shown("Level 3(Clone)") && !o.CurrentRoom.open);
        Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
    }

    // back out one layer at a time; a failed or lost connection returns to the nickname.
    [Fact]
    public void BackStepsOutAndConnectionFailureReturnsToNickname()
    {
        Lobby();
        // Back pressed straight after Create does not cancel the creation; the room panel still
        // opens.
        Run("click Create", "click Back");
        Assert.False(Shown("Preloader"));
        Until(() => Shown("RoomPanel"));
        Run("click Back");
        Until(() => Shown("LobbyPanel") && !Shown("RoomPanel"));
        Run("click Back");
        Until(() => Shown("NicknamePanel") && !Shown("LobbyPanel"));
        Run("click Connect");
        Until(() => Shown("LobbyPanel"));
        Run("click Create");
        Until(() => Shown("RoomPanel"));
        // Stopping the relay cuts the connection, and the game must fall back to the nickname
        // panel.
        relay.Stop();
        Until(() => Shown("NicknamePanel"));
        Assert.False(Shown("RoomPanel"));
        // Connecting with the relay down fails and only clears the preloader. Back then leaves for
        // scene 1.
        Run("click Connect");
        Until(() => !Shown("Preloader"));
        Run("click Back");
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
    }

    // shared countdown, timer, both cars, synced moves, win by parking, XP and level up, back to the lobby.
    [Fact]
    public void RaceWinByParking()
    {
        // 950 + 100 XP for the win crosses into level 1.
        PlayerInfo.XP = 950;
        Race(0);
        GameObject car = Commands.FindObject("Sport Coupe(Clone)"), opp = Commands.FindObject("Truck(Clone)");
        // The own car is on layer 10 and the opponent on layer 11, with the opponent material.
        Assert.Equal(10, car.layer);
        Assert.Equal(11, opp.layer);
        Assert.Equal("Opponent", opp.GetComponent<MeshRenderer>().material.name);
        // A serialized pose for view 1001 must move the opponent.
        o.SendSerialize(1001, new Vector3(3f, 0f, 9f), Quaternion.identity);
        Until(() => opp.transform.position.x == 3f);
        Run(Drive);
        Assert.Matches("^4\\.\\d\\d$", TextOf("Timer"));
        Run(Drive);
        Assert.True(Shown("CompletePanel"));
        Assert.Equal("Earned 100 RP", TextOf("Rating"));
        Assert.Equal("+ 100 XP", TextOf("XP"));
        Assert.Equal("Level 1 reached!", TextOf("LevelUp"));
        Assert.Equal(1, PlayerInfo.OnlineWins);
        // Bob must see StopGameFail on view 2, the own car instantiated over the network and a
        // serialized position past z = 30.
        Until(() => Got("StopGameFail", 2) && Got("Cars/Sport Coupe", 0) && o.Log.Exists(e => e.Name == "Serialize" && ((Vector3)e.Args[0]).z > 30f));
        Run("click Close");
        Until(() => Shown("RoomPanel"));
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
    }

    // Race endings: the other parks first, a crash, leaving, the other disconnecting; rating floors at 0.
    [Theory]
    [InlineData(0, "FailedPanel", "You loss 50 RP", "+ 50 XP", 0f)]
    [InlineData(1, "FailedPanel", "You loss 100 RP", "+ 25 XP", 0f)]
    [InlineData(2, "CompletePanel", "Earned 50 RP", "+ 50 XP", 80f)]
    [InlineData(3, "RoomPanel", null, null, 0f)]
    public void RaceEnds(int how, string panel, string rating, string xp, float left)
    {
        // From a rating of 30, losing 50 or 100 floors at 0, while a win of 50 gives 80.
        PlayerInfo.OnlineRating = 30f;
        Race(0);
        if (how == 0)
            o.RPC(2, "StopGameFail", true);
        if (how == 1)
            Run("set Transmission 3", "press Gas", "wait 6");
        if (how == 2)
            o.Reset();
        if (how == 3)
            Run("click Leave");
        Until(() => Shown(panel));
        Assert.Equal(left, PlayerInfo.OnlineRating);
        Assert.Equal(how == 2 ? 0 : 1, PlayerInfo.OnlineLooses);
        if (how == 3)
            Until(() => o.Log.Exists(e => e.Method == "StopGameWin" && !(bool)e.Args[0]));
        else
        {
            Assert.Equal(rating, TextOf("Rating"));
            Assert.Equal(xp, TextOf("XP"));
            Assert.Equal("", TextOf("LevelUp"));
        }
        if (how == 1)
            Until(() => o.Log.Exists(e => e.Method == "StopGameWin" && (bool)e.Args[0]));
    }

    // ammo, max speed for a time, slow-down, own bullet ignored, spin, explosions sent to the others.
    [Fact]
    public void BulletsAndCollectablesInARace()
    {
        Race(2);
        GameObject car = Commands.FindObject("Sport Coupe(Clone)"), s = Commands.FindObject("SpinBullet");
        // The spin bullet is made the player's own, so driving through it must not spin the car.
        s.GetComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
        Run(Drive);
        Assert.Equal(5, car.GetComponent<WeaponManager>().weapons[0].ammo);
        // A collectable raises top speed from 25 to 37.5 for a while. By the second drive it is
        // back at 25.
        Assert.Equal(37.5f, car.GetComponent<EVP.VehicleController>().maxSpeedForward);
        Assert.InRange(car.transform.position.z, 16f, 18f);
        Assert.False(Shown("SlowDownBullet"));
        Run(Drive);
        Assert.Equal(25f, car.GetComponent<EVP.VehicleController>().maxSpeedForward);
        Assert.True(car.transform.position.z > 30f && car.transform.forward.z > 0.99f && Shown("SpinBullet"));
        // With the owner cleared, the same bullet must spin the car, disappear and leave an
        // explosion.
        s.GetComponent<PhotonView>().ownerId = 0;
        s.transform.position = car.transform.position;
        Run("wait 1");
        Assert.True(car.transform.forward.z < 0.9f && !Shown("SpinBullet") && Shown("Explosion(Clone)"));
        // Each of views 901 to 904 has to report Finish to Bob.
        Until(() => Got("Finish", 901) && Got("Finish", 902) && Got("Finish", 903) && Got("Finish", 904));
    }

    // staged values reach the room and the player only on Save, and the other player reads them back.
    [Fact]
    public void HoldersSaveStagedValues()
    {
        Join();
        PhotonRoomHolder r = new PhotonRoomHolder();
        // The holder's room is set by reflection.
        typeof(PhotonRoomHolder).GetProperty("PhotonRoom").SetValue(r, PhotonNetwork.room);
        PhotonPlayerHolder p = PhotonPlayerHolder.With(PhotonNetwork.player);
        r.SetType(PhotonRoomType.Simple).SetMap(2);
        p.Car = 1;
        p.CarColor = 3;
        // Before Save the holders still read the stored values: map and car -1, colour 0.
        Assert.Equal(-1, r.Map);
        Assert.Equal(-1, p.Car);
        Assert.Equal(0, p.CarColor);
        r.Save();
        p.Save();
        Assert.Equal(2, r.Map);
        Assert.Equal(PhotonRoomType.Simple, r.Type);
        PhotonPlayerHolder q = PhotonPlayerHolder.With(o.GetPlayer(2));
        // Bob must read the saved car, colour and map, with Simple stored as room_type 0.
        Until(() => q.Car == 1 && q.CarColor == 3 && Equals(o.CurrentRoom.customProperties["map"], 2) && Equals(o.CurrentRoom.customProperties["room_type"], 0));
    }

    // PUNMenu.UpdateTrack drops indices outside the loaded levels.
    [Fact]
    public void UpdateTrackDropsOutOfRangeIndices()
    {
        Load(5);
        PUNMenu m = Find<PUNMenu>("Lobby");
        m.UpdateTrack(2);
        m.UpdateTrack(3);
        m.UpdateTrack(-1);
        // Index 2 shows as "3", while 3 and -1 are dropped and leave it unchanged.
        Assert.Equal("3", m.trackNumberText.text);
    }
}
