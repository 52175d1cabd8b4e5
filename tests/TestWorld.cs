using System;
using System.IO;
using GraphoGame;
using GraphoGame.playercreation;
using GraphoGame.playerselector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The shared fixture: a fresh engine with its own persistent folder and the example's scenes, and
/// the Game started as the host starts it.
/// </summary>
public static class TestWorld
{
    public static string Reset()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("gg").FullName;
        Scenes.Register();
        return EngineHost.PersistentDataPath;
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
