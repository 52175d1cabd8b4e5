/*
 * Tallies one processing run of a player's mini logs and stores the totals in the player's
 * progress overview. OnPlayerDataProcessBegin zeroes the running counters, each log adds a level
 * and its time, each trial adds an answer, and OnPlayerDataProcessEnd copies the totals over. The
 * row methods read only the stored overview, so they show the result of the last completed run.
 */
using System;
using System.Collections.Generic;
using GraphoGame.player.alerts;
using GraphoGame.Protobuf.Logging;
using GraphoGame.ui.menus;
using static PlayerManagerExpandedElement;

namespace GraphoGame.player.stats
{
  /// <summary>
  /// Totals of all the mini logs into the progress overview, shown as basic stat rows, and the
  /// player's alerts as text rows.
  /// </summary>
  public class GGPlayerStatsProvider : DefaultPlayerStatsProvider
  {
    /// <summary>
    /// Running totals of the current run; they are only meaningful between Begin and End.
    /// </summary>
    private int levels, days, answers, correct;
    private float playTime, dayTime;
    /// <summary>
    /// Local time of the latest log seen; starting at MinValue makes the first log open a new day.
    /// </summary>
    private DateTime lastPlayed;

    protected override int CurrentStatsVersion
    {
      get { return ProgressOverview.StatsVersion; }
    }

    public override void OnPlayerDataProcessBegin(Player player)
    {
      levels = days = answers = correct = 0;
      playTime = dayTime = 0f;
      lastPlayed = DateTime.MinValue;
    }

    public override bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
    {
      // Logs come oldest first, so a new local date starts the next day played.
      if (log.timestamp.ToLocalTime().Date != lastPlayed.Date)
      {
        // Example: logs of 60 s and 40 s on one day, then 30 s the next, give days 2, playTime 130
        // and dayTime 30, because dayTime restarts on each new day.
        days++;
        dayTime = 0f;
      }
      levels++;
      playTime += log.GetLevelTime();
      dayTime += log.GetLevelTime();
      lastPlayed = log.timestamp.ToLocalTime();
      // False lets the processor hand over this log's trials.
      return false;
    }

    public override bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
    {
      answers++;
      if (trial.correct)
      {
        correct++;
      }
      // True keeps the trials coming, so every trial of each log is counted.
      return true;
    }

    public override void OnPlayerDataProcessEnd(Player player)
    {
      ProgressOverview overview = player.progressOverview;
      overview.levelsPlayed = levels;
      overview.daysPlayed = days;
      // Example: 7 correct of 9 answers gives about 77.8; with no answers the share is 0 instead
      // of a division by zero.
      overview.totalCorrectPercentage = answers > 0 ? 100f * correct / answers : 0f;
      overview.totalPlayTime = playTime;
      overview.lastDayLevelTime = dayTime;
      overview.lastPlayedDate = lastPlayed;
    }

    public override List<BasicStatRow> GetBasicStatRows(Player player)
    {
      ProgressOverview overview = player.progressOverview;
      return new List<BasicStatRow>
      {
        new BasicStatRow(Language.Get("playerManager_levelsPlayed"), overview.levelsPlayed.ToString()),
        new BasicStatRow(Language.Get("playerManager_daysPlayed"), overview.daysPlayed.ToString()),
        new BasicStatRow(Language.Get("playerManager_correctPercentage"), Math.Round(overview.totalCorrectPercentage) + " %", Language.Get("playerManager_correctPercentageTooltip"))
      };
    }

    public override List<AlertRow> GetAlertRows(Player player)
    {
      // Every alert becomes a plain text row; letter mistakes get no custom row here.
      return player.Alerts.alerts.ConvertAll(alert => new AlertRow(alert.Text, alert.AlertLevel, alert.Timestamp));
    }
  }
}
