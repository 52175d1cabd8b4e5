/*
 * Tests the stats pipeline. MiniLogs writes protobuf mini logs into a player's synced or unsynced
 * folder, and the PlayerDataProcessor from GameSettings reads them and feeds the listeners that
 * build graphs, alerts and stat rows. Setup resets the world, loads a GameID's settings and makes
 * player Aino. Each test then writes logs with chosen times, categories and trials, runs Process,
 * and reads results from ReadingLevelGraph, LetterLearnedGraph or the IPlayerStatsProvider. The
 * Recorder listener logs each callback to show the processing order and how the processor obeys
 * the skip and stop return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GraphoGame;
using GraphoGame.files;
using GraphoGame.game;
using GraphoGame.player;
using GraphoGame.player.alerts;
using GraphoGame.player.stats;
using GraphoGame.Protobuf.Logging;
using GraphoGame.user;
using ProtoBuf;
using UnityEngine;
using Xunit;
using static MiniLogs;
using static PlayerManagerExpandedElement;

// Players with mini logs written as the levels would, processed by the listeners GameSettings joins.
static class MiniLogs
{
    public static Player Setup(GameID gameID)
    {
        TestWorld.Reset();
        // Cleared so that Write uses the unsynced folder unless a test sets it.
        synched = false;
        GameSettings.LoadSettings(gameID);
        Loom.Initialize();
        UserHandler.LoadUser();
        return NewPlayer("Aino");
    }

    public static Player NewPlayer(string name)
    {
        // A temporary unique id; the player is put in the current group but not saved.
        Player player = new Player(PlayerHandler.GetUniqueTempPlayerID()) { playerName = name };
        UserHandler.Instance.CurrentUser.CurrentGroup.players.Add(player);
        return player;
    }

    /// <summary>
    /// Chooses the folder Write uses: false for unsent logs, true for synced ones.
    /// </summary>
    public static bool synched;

    // Trials are "target" (right) or "target:answer" (wrong), two seconds each.
    public static void Write(Player player, DateTime time, int levelSeconds, string category, params string[] trials)
    {
        // The time is stored in UTC and the level time in milliseconds, so 300 seconds becomes
        // 300000.
        ProtoMiniLog log = new ProtoMiniLog { timestamp = time.ToUniversalTime(), category = category, levelTimeMs = levelSeconds * 1000L };
        // A right trial splits into one part, so target and answer are equal and correct is true;
        // "talo:tola" gives target talo, answer tola and correct false.
        foreach (string[] t in trials.Select(t => t.Split(':')))
            log.trials.Add(new ProtoMiniLogTrial { target = t[0], answer = t[t.Length - 1], correct = t.Length == 1, trialTime = 2f });
        // The file name is the time's Ticks, so names sort as the times do; writing twice with the
        // same time overwrites the first file.
        using (FileStream file = File.Create(Path.Combine(DataStorage.Instance.GetMiniLogDir(player, synched).FullName, time.Ticks + ".minilog")))
            Serializer.Serialize(file, log);
    }

    public static PlayerAlertLevel[] Process(Player player)
    {
        // Returns the alert levels in the order the alerts list holds them after processing.
        GameSettings.PlayerDataProcessor.ProcessPlayerData(player);
        return player.Alerts.alerts.Select(a => a.AlertLevel).ToArray();
    }
}

public class StatsTests
{
    [Fact]
    public void ReadingLevelGraphGivesReadingTimesAndSpeedByDay()
    {
        Player player = Setup(GameID.Ekapeli);
        DateTime day = DateTime.Today.AddDays(-3).AddHours(12);
        Write(player, day, 900, "Words", "kala", "talo:tola", "ab", "a:e");
        Write(player, day.AddHours(1), 300, "Words", "sika");
        Write(player, day.AddDays(1), 60, "P", "a", "b");
        Write(player, day.AddDays(2), 1800, "Words", "kuusi");
        Process(player);

        // Two and three letter targets: only the latter count; the day of letters has no point.
        GraphData reading = ReadingLevelGraph.GetReadingGraphDataFromPlayer(player);
        // The first day is expected to give 66.7 and the third day 100 from its single right
        // trial; firstDate and lastDate cover both days at midnight.
        Assert.Equal(new[] { 66.7, 100 }, reading.graphPoints.Select(p => Math.Round(p.y, 1)));
        Assert.Equal(6f, reading.graphPoints[0].z);
        Assert.Equal((day.Date, day.Date.AddDays(2)), (reading.firstDate, reading.lastDate));

        GraphData times = ReadingLevelGraph.GetTimesGraphDataFromPlayer(player);
        // Minutes a day from levelTimeMs: 900 plus 300 s is 20, 60 s is 1, 1800 s is 30, and yMax
        // equals the largest, 30.
        Assert.Equal(new[] { 20f, 1f, 30f, 30f }, times.graphPoints.Select(p => p.y).Append(times.yMax));

        // Correct answers per second of answering, per minute: 2 in 6 s, then 1 in 2 s.
        GraphData speed = ReadingLevelGraph.GetSpeedGraphDataFromPlayer(player);
        Assert.Equal(new[] { 20.0, 30.0, 30.0 }, speed.graphPoints.Select(p => Math.Round(p.y, 3)).Append(speed.yMax));
    }

    [Fact]
    public void AlertProcessorsRaiseOnlyOnLogsThatBreakTheirRule()
    {
        Player keeps = Setup(GameID.Debug_PC), breaks = NewPlayer("Beni");
        // Half correct, 600 s a day, six days ago: each just inside its rule.
        Write(keeps, DateTime.Now.AddDays(-6), 600, "P", "kala", "talo:tola");
        // Beni goes just past each rule: one right in three, 599 s, eight days ago, and three
        // alerts follow.
        Write(breaks, DateTime.Now.AddDays(-8), 599, "P", "kala", "talo:tola", "sika:sikka");
        IPlayerStatsProvider provider = GameSettings.PlayerStatsProvider;

        Assert.Empty(Process(keeps));
        Assert.Equal(new[] { PlayerAlertLevel.HighAlert, PlayerAlertLevel.MediumAlert, PlayerAlertLevel.LowAlert }, Process(breaks));
        // A second run still gives three alerts, so repeated processing doesn't pile them up.
        Assert.Equal(3, Process(breaks).Length);
        // The provider's level is HighAlert, the highest of the three, and its count matches the
        // list.
        Assert.Equal(PlayerAlertLevel.HighAlert, provider.GetPlayerAlertLevel(breaks));
        Assert.Equal(3, provider.GetPlayerAlertsCount(breaks));

        keeps = Setup(GameID.Ekapeli);
        breaks = NewPlayer("Beni");
        // A wrong once in four, B in only two trials, two reversals, half right in AuditoryDuration.
        Write(keeps, DateTime.Now, 600, "P", "a", "a:e", "a", "a", "b:d", "b:d", "kala:alak", "talo:olat", "sika:kaki");
        Write(keeps, DateTime.Now.AddMinutes(1), 60, "AuditoryDuration", "tuli", "tuuli:tuli");
        // Beni steps over each rule: two of three a answers wrong, three reversed words, and one
        // right in three AuditoryDuration trials.
        Write(breaks, DateTime.Now, 600, "P", "a:e", "A:o", "a", "kala:alak", "talo:olat", "sika:akis");
        Write(breaks, DateTime.Now.AddMinutes(1), 60, "AuditoryDuration", "tuli", "tuuli:tuli", "tuli:tuuli");

        Assert.Empty(Process(keeps));
        Assert.Equal(new[] { PlayerAlertLevel.MediumAlert, PlayerAlertLevel.LowAlert, PlayerAlertLevel.HighAlert }, Process(breaks));
        // The first alert names the letter of the uppercase target A.
        Assert.Equal(new[] { "A" }, breaks.Alerts.alerts[0].Letters);
        Assert.Equal(PlayerAlertLevel.HighAlert, GameSettings.PlayerStatsProvider.GetPlayerAlertLevel(breaks));
    }

    [Fact]
    public void ProvidersGiveStatRowsAlertRowsAndLettersLearned()
    {
        Player player = Setup(GameID.Ekapeli);
        DateTime day = DateTime.Today.AddDays(-1).AddHours(12);
        Write(player, day, 600, "P", "a", "a", "a", "b", "b", "d", "d", "e:o", "e:o", "e:o");
        Write(player, day.AddDays(1), 600, "P", "b", "kala:alak");
        IPlayerStatsProvider provider = GameSettings.PlayerStatsProvider;
        Process(player);

        // A on the first day, B with its third right answer on the second; D has only two.
        Assert.Equal(2f / 23, provider.GetPlayerMainProgress(player));
        Assert.Equal(new[] { 1f, 2f }, LetterLearnedGraph.GetLetterGraphDataFromPlayer(player).graphPoints.Select(p => p.y));
        List<BasicStatRow> rows = provider.GetBasicStatRows(player);
        // 67 % is 8 right of the 12 trials in both logs; the two graph rows carry no value, hence
        // the nulls.
        Assert.Equal(new[] { "2", "2", "67 %", "2 / 23", null, null, null, null }, rows.Select(r => r.statValue));
        Assert.Equal(2, rows.OfType<GraphRow>().Count());
        Assert.IsType<CustomAlertRow>(Assert.Single(provider.GetAlertRows(player)));

        // GG: the totals only, alerts as text rows.
        player = Setup(GameID.Debug_PC);
        Write(player, DateTime.Now, 60, "P", "kala", "talo:tola", "sika:sikka");
        Process(player);
        // Fetched again because Setup loaded another GameID's settings.
        provider = GameSettings.PlayerStatsProvider;
        // Debug_PC gives only three rows; 33 % is one right of three.
        Assert.Equal(new[] { "1", "1", "33 %" }, provider.GetBasicStatRows(player).Select(r => r.statValue));
        // The second alert row reflects the 60 s level.
        Assert.Equal("Plays only 1 min a day", provider.GetAlertRows(player)[1].alertText);
    }

    /// <summary>
    /// Logs every callback. A log in category skip returns true and the trace shows its trials are
    /// not read; a trial with target stop returns false and the rest of that log's trials are
    /// dropped, though its end call still comes.
    /// </summary>
    class Recorder : IProcessPlayerData
    {
        public List<string> seen = new List<string>();
        public void OnPlayerDataProcessBegin(Player player) { seen.Add("begin"); }
        public bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log) { seen.Add(log.category); return log.category == "skip"; }
        public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log) { seen.Add(trial.target); return trial.target != "stop"; }
        public bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log) { seen.Add("/"); return false; }
        public void OnPlayerDataProcessEnd(Player player) { seen.Add("end"); }
    }

    [Fact]
    public void ProcessorReadsBothFoldersOldestFirstInListenerOrder()
    {
        // DefaultSettings is loaded, and the test builds its own processor with only the two
        // recorders.
        Player player = Setup(GameID.DefaultSettings);
        DateTime t = DateTime.Now;
        Write(player, t.AddMinutes(2), 60, "b", "x", "stop", "y");
        Write(player, t.AddMinutes(3), 60, "skip", "x");
        Write(player, t.AddMinutes(4), 60, "c", "x");
        // One log in both folders: the longer copy is read, once.
        synched = true;
        Write(player, t.AddMinutes(1), 60, "a", "x");
        Write(player, t.AddMinutes(4), 60, "c", "x", "y");
        // A file with no mini log name or content; the trace shows no callback for it.
        File.Create(Path.Combine(DataStorage.Instance.GetMiniLogDir(player, false).FullName, "empty")).Dispose();
        // The old alert survives a run with plain listeners; once a listener is added with true,
        // the next run leaves none.
        player.Alerts.alerts.Add(new Alert(PlayerAlertLevel.LowAlert, t, "old"));

        PlayerDataProcessor processor = new PlayerDataProcessor();
        Recorder first = new Recorder(), second = new Recorder();
        processor.AddListener(first);
        processor.AddListener(second);
        processor.ProcessPlayerData(player);
        Assert.Equal("begin a x / b x stop / skip / c x y / end", string.Join(" ", first.seen));
        // Both listeners see an identical sequence.
        Assert.Equal(first.seen, second.seen);
        Assert.Equal(1, player.Alerts.AlertCount);

        processor.AddListener(new Recorder(), true);
        processor.ProcessPlayerData(player);
        Assert.Equal(0, player.Alerts.AlertCount);
    }
}
