/*
 * Checks the garage scene, build index 2: stepping between cars with > and <, car locks set by
 * PlayerInfo.LevelReached or IsAdmin, the orbit camera and its hint, and the level list reached
 * through Select. Each test sets PlayerInfo before Load(2), so the scene starts with that
 * progress, then clicks buttons by their labels through Run.
 */
using System;
using RALNEDEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GameTest
{
    static GameObject Obj(string name)
    {
        return MenuTests.Obj(name);
    }

    static string Levels()
    {
        Button[] b = Obj("Levels").GetComponentsInChildren<Button>();
        // Each level button becomes its interactable flag followed by its label, joined by commas.
        // With levels 1 and 2 open and 3 locked, this gives "True1,True2,False3".
        return string.Join(",", Array.ConvertAll(b, x => x.interactable + x.GetComponentInChildren<Text>().text));
    }

    // cars in turn with locks, the camera moves to each and orbits on drag, hint once.
    [Fact]
    public void CarsAndOrbitCamera()
    {
        Load(2);
        // One step right lands on a locked car: there is no Select button and the unlock text
        // names level 10. After 1.1 s the camera is 6 units from (12, 0, 0), checked to two
        // places.
        Run("click >", "wait 1.1");
        Assert.Null(Obj("Select"));
        Assert.Equal("Complete 10 level to unlock", TextOf("UnavailableText"));
        Assert.Equal(6f, Vector3.Distance(Camera.main.transform.position, new Vector3(12f, 0f, 0f)), 2);
        // The rotate hint shows after one more second. After a second Load(2) it is gone within
        // 2.5 s.
        Run("wait 1");
        Assert.NotNull(Obj("RotateHelp"));
        Load(2);
        Run("wait 2.5");
        Assert.Null(Obj("RotateHelp"));
        Transform c = Camera.main.transform;
        Vector3 p = c.position;
        // A horizontal swipe of 100 px moves the camera by more than one unit.
        Run("swipe 900 500 1000 500");
        Assert.True(Vector3.Distance(p, c.position) > 1f);
        // An OrbitCamera on the camera itself, targeting that same transform, must let a swipe
        // through with no exception in the output.
        OrbitCamera o = c.gameObject.AddComponent<OrbitCamera>();
        o.mainCamera = Camera.main;
        o.orbitTarget = c;
        Assert.DoesNotContain("Exception", MenuTests.Out(() => Run("swipe 900 500 1000 500")));
    }

    // select saves the car; numbered open and locked levels; back; menu.
    [Fact]
    public void SelectAndLevelList()
    {
        // LevelReached 1 opens levels 1 and 2, and level 3 stays locked.
        PlayerInfo.LevelReached = 1;
        Load(2);
        Run("click Select");
        Assert.Equal("Sport Coupe", PlayerInfo.CurrentCarName);
        Assert.Null(Obj("MainPanel"));
        Assert.Equal("True1,True2,False3", Levels());
        Run("click Back");
        Assert.NotNull(Obj("MainPanel"));
        Run("click Menu", "wait 0.1");
        Assert.Equal(1, MenuTests.Scene());
    }

    // a level button loads the game scene with that level.
    [Fact]
    public void LevelButtonLoadsLevel()
    {
        PlayerInfo.LevelReached = 1;
        Load(2);
        // Level button 2 loads scene 3 with a clone of the Level 2 object.
        Run("click Select", "click 2", "wait 0.1");
        Assert.Equal(3, MenuTests.Scene());
        Assert.NotNull(Obj("Level 2(Clone)"));
    }

    // Car locks by LevelReached; admin opens cars and levels; Next and Previous wrap around.
    [Fact]
    public void LocksAndWrap()
    {
        PlayerInfo.LevelReached = 10;
        Load(2);
        OrbitCamera o = Find<OrbitCamera>("Garage");
        // With LevelReached 10, < wraps from the first spot to CarSpot3, which stays locked until
        // level 20. A second < reaches CarSpot2, which can be selected, and two > return to
        // CarSpot1.
        Run("click <");
        Assert.Equal("CarSpot3", o.orbitTarget.name);
        Assert.Equal("Complete 20 level to unlock", TextOf("UnavailableText"));
        Assert.Null(Obj("Select"));
        Run("click <");
        Assert.NotNull(Obj("Select"));
        Run("click >", "click >");
        Assert.Equal("CarSpot1", o.orbitTarget.name);
        PlayerInfo.LevelReached = 0;
        // As admin with LevelReached 0, the last car can be selected and all three levels are
        // open.
        PlayerInfo.IsAdmin = true;
        Load(2);
        Run("click <", "click Select");
        Assert.Equal("True1,True2,True3", Levels());
    }
}
