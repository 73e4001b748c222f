using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts each test on a fresh engine, a fresh PlayerPrefs file and the host's scenes and
/// Resources, then drives the game with the host's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.GetTempFileName());
        PhotonNetwork.Client.Reset();
        PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = false;
        PlayerLoop.Reset();
        PlayerPrefs.Reload();
        SceneTransaction.Instance.Clear();
        Host.Register();
    }

    public void Dispose()
    {
        PhotonNetwork.Client.Reset();
        PlayerLoop.Reset();
    }

    /// <summary>
    /// Loads a scene as the engine would at the end of a frame and lets it start.
    /// </summary>
    protected static void Load(int scene)
    {
        SceneManager.LoadScene(scene);
        Commands.Frames(0.1f);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Assert.True(Commands.Run(line), line);
        }
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Commands.Find<T>(name)[0];
    }

    protected static string TextOf(string name)
    {
        return Find<UnityEngine.UI.Text>(name).text;
    }
}
