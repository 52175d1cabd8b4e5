using System;
using GraphoGame;
using GraphoGame.game;
using GraphoGame.player;
using GraphoGame.player.stats;
using UnityEngine;
using Xunit;

public class GameSettingsTests
{
    [Theory]
    [InlineData(GameID.Ekapeli, "EkapeliAlkuPlayerStatsProvider", true, true, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, true)]
    [InlineData(GameID.Debug_PC, "GGPlayerStatsProvider", false, false, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, false)]
    [InlineData(GameID.Debug_Android, "GGPlayerStatsProvider", true, true, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, false)]
    [InlineData(GameID.Release_EinkTablets, "GGPlayerStatsProvider", false, false, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, false)]
    [InlineData(GameID.Competition_Android, "GGPlayerStatsProvider", false, true, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, false)]
    [InlineData(GameID.Eink, null, true, null, LoggingLevel.FullLogs, false)]
    [InlineData(GameID.Eink_Android, null, true, null, LoggingLevel.MiniLogs | LoggingLevel.FullLogs, false)]
    [InlineData(GameID.FeedbackWebTool, null, true, null, LoggingLevel.None, false)]
    [InlineData(GameID.DefaultSettings, null, true, null, LoggingLevel.None, false)]
    public void LoadSettingsConfiguresEachGameID(GameID gameID, string provider, bool useServers, bool? sendLogs, LoggingLevel logging, bool readingGraph)
    {
        TestWorld.Reset();
        // A server URL has to be set for useServers to come out true; the finally block clears it
        // again even if LoadSettings throws.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
        // LoadSettings only ever turns the PIN setting on, so an earlier load's value goes first.
        typeof(GameSettings).GetProperty(nameof(GameSettings.enablePinSetting)).SetValue(null, false);
        try
        {
            GameSettings.LoadSettings(gameID);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        }

        Assert.Equal(useServers, GameSettings.useServers);
        if (sendLogs != null)
            Assert.Equal(sendLogs, GameSettings.SendLogs);
        if (provider != null)
        {
            Assert.Equal(provider, GameSettings.PlayerStatsProvider.GetType().Name);
            // The correct-percentage sorting is on only with GGPlayerStatsProvider.
            Assert.Equal(provider == "GGPlayerStatsProvider", GameSettings.PlayerStatsProvider.showCorrectPercentageSorting);
        }
        // A null provider expects false here, so only the GGPlayerStatsProvider rows turn the PIN
        // setting on.
        Assert.Equal(provider == "GGPlayerStatsProvider", GameSettings.enablePinSetting);
        Assert.Equal(logging != LoggingLevel.None, GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs));
        // Requesting several levels is true only if all of them are on. For Eink, which has only
        // FullLogs, a check of FullLogs gives true, while MiniLogs with FullLogs gives false.
        Assert.Equal(logging.HasFlag(LoggingLevel.MiniLogs), GameSettings.CheckLoggingLevel(LoggingLevel.MiniLogs | LoggingLevel.FullLogs));
        Assert.False(GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs | LoggingLevel.Console));

        // Only the Ekapeli cases register the reading level graph among their data listeners.
        Player player = new Player(1);
        GameSettings.PlayerDataProcessor.ProcessPlayerData(player);
        Assert.Equal(readingGraph, ReadingLevelGraph.GetReadingGraphDataFromPlayer(player) != null);
    }

    [Fact]
    public void WithoutServerAddressTheGameIsPlayedLocally()
    {
        TestWorld.Reset();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);

        GameSettings.LoadSettings(GameID.Debug_Android);

        // With a URL set, Debug_Android uses the servers, as in the data rows above; without one
        // it plays locally.
        Assert.False(GameSettings.useServers);
    }
}
