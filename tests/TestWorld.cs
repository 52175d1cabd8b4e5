using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GraphoGame;
using GraphoGame.playercreation;
using GraphoGame.playerselector;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The shared fixture: a fresh engine with its own persistent folder and the example's scenes, and
/// the Game started as the host starts it.
/// </summary>
public static class TestWorld
{
    public static void Reset()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("gg").FullName;
        Scenes.Register();
    }

    // The stand-in on a free loopback port with one user and one player code; GAME_SERVER_URL points at it.
    public static ServerStub StartServer(out string url, double tokenSeconds = 3600)
    {
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        return ServerStub.Start(url, new[] { "teacher:secret:refresh1" }, new[] { "CODE1" }, tokenSeconds);
    }

    // The stand-in's user, saved for the GameID by hand as the README shows.
    public static void SaveServerUser(GameID gameID)
    {
        string folder = Directory.CreateDirectory(Path.Combine(EngineHost.PersistentDataPath, gameID.ToString())).FullName;
        File.WriteAllText(Path.Combine(folder, "ServerUser.json"),
            "{\"name\":\"teacher\",\"refreshToken\":\"refresh1\",\"isLocal\":false,\"Groups\":[{\"id\":0,\"name\":\"Class\",\"players\":[]}]}");
    }

    /// <summary>
    /// Starts the Game with a GameID and runs frames until the player selector is loaded.
    /// </summary>
    public static void StartGame(GameID gameID = GameID.Ekapeli, bool robot = false)
    {
        BasePlayerCreationForm.newPlayer = null;
        BasePlayerCreationForm.AdjustImmigrantContentLanguage = false;
        PlayerSelectorRobot.selectPlayerName = null;
        Scenes.Start(gameID, robot);
        Until(() => Scene == "PlayerSelector");
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    public static void Until(Func<bool> condition, int frames = 3000)
    {
        for (int i = 0; i < frames && !condition(); i++) EngineHost.Frame();
        Assert.True(condition(), "condition not met in " + frames + " frames");
    }

    /// <summary>
    /// Runs commands as typed into the host.
    /// </summary>
    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Host.Command(c);
    }
}
