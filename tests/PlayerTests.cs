/*
 * Tests how player stats, saved users and groups behave, running engine frames through EngineHost
 * and writing mini logs with the MiniLogs helpers. One test checks that
 * UpdatePlayerStatsIfRequired waits for frames before answering, stamps the stats version and
 * saves. Another checks that a failed game state load answers false. The last checks that players,
 * groups and progress survive UserHandler.LoadUser, and that a saved server user is loaded instead
 * until its logout.
 */
using System;
using GraphoGame;
using GraphoGame.connection;
using GraphoGame.game;
using GraphoGame.player;
using GraphoGame.player.stats;
using GraphoGame.user;
using UnityEngine;
using Xunit;
using static MiniLogs;

public class PlayerTests
{
    [Fact]
    public void UpdatePlayerStatsIfRequiredProcessesStampsAndSavesOnce()
    {
        Player player = Setup(GameID.Debug_PC);
        // One right and one wrong trial, so the saved overview is expected to read 50 percent
        // correct once processed.
        Write(player, DateTime.Now, 300, "P", "kala", "talo:tola");
        IPlayerStatsProvider provider = GameSettings.PlayerStatsProvider;
        bool? answer = null;

        // Processing waits for the main thread.
        provider.UpdatePlayerStatsIfRequired(player, ok => answer = ok, false);
        // The callback has not run right after the call; two frames are enough for it to answer
        // true.
        Assert.Null(answer);
        EngineHost.Frames(2);
        Assert.True(answer);
        Assert.Equal(ProgressOverview.StatsVersion, player.progressOverview.PlayerStatsVersion);
        // Reloading from disk shows the result was saved, not only held in memory.
        UserHandler.LoadUser();
        Assert.Equal(50f, UserHandler.Instance.CurrentUser.CurrentGroup.players[0].progressOverview.totalCorrectPercentage);

        // Current stats answer at once, without reading the new log.
        Write(player, DateTime.Now, 300, "P", "sika");
        answer = null;
        // The version is already current, so the callback answers during the call and levelsPlayed
        // stays 1 although a second log was written.
        provider.UpdatePlayerStatsIfRequired(player, ok => answer = ok, false);
        Assert.True(answer);
        Assert.Equal(1, player.progressOverview.levelsPlayed);
    }

    [Fact]
    public void FailedGameStateLoadAnswersFalse()
    {
        // The variable is set for this test only and cleared in finally, so later tests don't
        // inherit it.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
        try
        {
            Player player = Setup(GameID.Ekapeli);
            TestWorld.SaveServerUser(GameID.Ekapeli);
            UserHandler.LoadUser();
            GraphoServerConnection.InitServers(GameID.Ekapeli);
            EngineHost.InternetReachability = NetworkReachability.NotReachable;
            bool? answer = null;
            GameSettings.PlayerStatsProvider.UpdatePlayerStatsIfRequired(player, ok => answer = ok, true);
            // Frames run until the callback answers, capped at 500 so a callback that never fires
            // ends in a failed assertion, not a hang.
            for (int i = 0; i < 500 && answer == null; i++)
                EngineHost.Frame();
            Assert.False(answer);
        }
        finally
        {
            EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            // Whatever the outcome, pending sends are awaited and each server connection is shut
            // down before the next test.
            GraphoServerConnection.WaitForImportantSendsToComplete();
            AuthServer.Instance.ShutDownAndWaitToFinish();
            GameServer.Instance.ShutDownAndWaitToFinish();
            LogServer.Instance.ShutDownAndWaitToFinish();
        }
    }

    [Fact]
    public void PlayersGroupsAndProgressSurviveASaveAndANewUserHandler()
    {
        Player player = Setup(GameID.Ekapeli);
        Group group = new Group { id = 7, name = "2b" };
        group.players.Add(player);
        UserHandler.Instance.CurrentUser.Groups.Add(group);
        Write(player, DateTime.Now, 300, "P", "kala", "e:o", "e:o", "e:o");
        Process(player);
        // LoadUser below reads the progress back into new objects, which is how the test sees that
        // it was saved.
        player.ProgressChanged(DataChangeImportance.Normal);

        UserHandler.LoadUser();
        User user = UserHandler.Instance.CurrentUser;
        // Groups[1] is the added group 2b; the player also sits in the current group, and the test
        // expects both lists to hold one loaded instance.
        Player loaded = user.Groups[1].players[0];
        Assert.True(user.isLocal);
        Assert.Equal("2b", user.Groups[1].name);
        Assert.Same(user.CurrentGroup.players[0], loaded);
        Assert.Equal(player.progressOverview.createdDate, loaded.progressOverview.createdDate);
        Assert.Equal(new[] { "E" }, loaded.Alerts.alerts[0].Letters);
        Assert.Equal(100f, ReadingLevelGraph.GetReadingGraphDataFromPlayer(loaded).graphPoints[0].y);

        // A saved server user is loaded instead, until the server's logout brings the local one back.
        TestWorld.SaveServerUser(GameID.Ekapeli);
        UserHandler.LoadUser();
        // The refresh token and the empty player list come from the JSON that SaveServerUser
        // writes.
        Assert.Equal("refresh1", UserHandler.Instance.CurrentUser.refreshToken);
        Assert.Empty(UserHandler.Instance.CurrentUser.CurrentGroup.players);
        // Calling LogoutListener plays the server's logout; the next load finds the local user
        // with its player again.
        AuthServer.LogoutListener();
        UserHandler.LoadUser();
        Assert.True(UserHandler.Instance.CurrentUser.CurrentGroup.ContainsPlayerName("AINO"));
    }
}
