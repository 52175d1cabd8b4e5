/*
 * Alert rules over a player's mini logs. OnPlayerDataProcessBegin resets each rule's counters, the
 * log and trial methods feed them, and OnPlayerDataProcessEnd compares them to a threshold and
 * adds at most one alert. The base records the local time of every log it is passed, and Raise
 * stamps each alert with that time. Because the counters are reset at begin, one instance can
 * serve repeated runs.
 */
using System;
using System.Collections.Generic;
using GraphoGame.game;
using GraphoGame.player.stats;
using GraphoGame.Protobuf.Logging;
using GraphoGame.ui.menus;

namespace GraphoGame.player.alerts
{
    /// <summary>
    /// Base of the alert processors: each checks its one rule at the end of the run and raises an
    /// alert stamped with the local time of the last log it read.
    /// </summary>
    public abstract class AlertProcessor : IProcessPlayerData
    {
        protected DateTime lastLog;

        public virtual void OnPlayerDataProcessBegin(Player player)
        {
            // MinValue marks that no log has been read yet; LastPlayedAlertProcessor checks for
            // it.
            lastLog = DateTime.MinValue;
        }

        public virtual bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
        {
            lastLog = log.timestamp.ToLocalTime();
            return false;
        }

        public virtual bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            return true;
        }

        public bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log)
        {
            return false;
        }

        public abstract void OnPlayerDataProcessEnd(Player player);

        protected void Raise(Player player, PlayerAlertLevel level, string textKey, object value, string[] letters = null)
        {
            // The key's text is used as a format string with value as its {0}, and letters go into
            // the alert unchanged.
            player.Alerts.alerts.Add(new Alert(level, lastLog, string.Format(Language.Get(textKey), value), letters));
        }
    }

    /// <summary>
    /// Fewer than half of all answers correct.
    /// </summary>
    public class OverallPercentageAlertProcessor : AlertProcessor
    {
        private int answers, correct;

        protected virtual string TextKey
        {
            get { return "alert_overallPercentage"; }
        }

        public override void OnPlayerDataProcessBegin(Player player)
        {
            base.OnPlayerDataProcessBegin(player);
            answers = correct = 0;
        }

        public override bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            answers++;
            if (trial.correct)
                correct++;
            return true;
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            // This tests for fewer than half correct without dividing: 4 correct out of 10 gives 8
            // < 10 and raises 40. With no answers, 0 < 0 is false, so the percentage is never
            // computed with a zero divisor.
            if (correct * 2 < answers)
                Raise(player, PlayerAlertLevel.HighAlert, TextKey, Math.Round(100f * correct / answers));
        }
    }

    /// <summary>
    /// Fewer than half of the answers correct in the AuditoryDuration levels.
    /// </summary>
    public class AuditoryDurationAlertProcessor : OverallPercentageAlertProcessor
    {
        public const string Category = "AuditoryDuration";

        protected override string TextKey
        {
            get { return "alert_auditoryDuration"; }
        }

        public override bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
        {
            // Logs of other categories return true without reaching the base, so lastLog, and with
            // it the alert's stamp, follows only AuditoryDuration logs.
            return log.category != Category || base.OnPlayerDataProcessLog(player, log);
        }
    }

    /// <summary>
    /// The last level played DAYS or more days ago.
    /// </summary>
    public class LastPlayedAlertProcessor : AlertProcessor
    {
        public const int DAYS = 7;

        public override void OnPlayerDataProcessEnd(Player player)
        {
            // Days are whole and truncated: a last log 9.5 days ago gives 9, which raises the
            // alert, while 6.9 days gives 6, which does not. The MinValue check keeps a run with
            // no logs from counting the days since year 1.
            int days = (int)(DateTime.Now - lastLog).TotalDays;
            if (lastLog != DateTime.MinValue && days >= DAYS)
                Raise(player, PlayerAlertLevel.MediumAlert, "alert_lastPlayed", days);
        }
    }

    /// <summary>
    /// Fewer level seconds a day played, on average, than GameSettings.SessionLevelTimeSeconds.
    /// </summary>
    public class LevelTimeAlertProcessor : AlertProcessor
    {
        private int days;
        private float levelTime;

        public override void OnPlayerDataProcessBegin(Player player)
        {
            base.OnPlayerDataProcessBegin(player);
            days = 0;
            levelTime = 0f;
        }

        public override bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
        {
            // This must run before the base call overwrites lastLog. The first log's date always
            // differs from MinValue's, and each later change of local date adds one, which counts
            // distinct days when the logs come in time order.
            if (log.timestamp.ToLocalTime().Date != lastLog.Date)
                days++;
            levelTime += log.GetLevelTime();
            return base.OnPlayerDataProcessLog(player, log);
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            // For example, 3 days with 1800 level seconds average 600; if that is below the
            // setting, the value shown is 600 / 60 = 10. The days > 0 check avoids dividing by
            // zero.
            if (days > 0 && levelTime / days < GameSettings.SessionLevelTimeSeconds)
                Raise(player, PlayerAlertLevel.LowAlert, "alert_levelTime", Math.Round(levelTime / days / 60f));
        }
    }

    /// <summary>
    /// Letters of the list answered wrong in at least half of their trials, once tried MIN_TRIALS times.
    /// </summary>
    public class LetterMistakeAlertProcessor : AlertProcessor
    {
        public const int MIN_TRIALS = 3;

        private string[] letters;
        private Dictionary<string, int> trials, mistakes;

        public LetterMistakeAlertProcessor(string[] letters)
        {
            this.letters = letters;
        }

        public override void OnPlayerDataProcessBegin(Player player)
        {
            base.OnPlayerDataProcessBegin(player);
            trials = new Dictionary<string, int>();
            mistakes = new Dictionary<string, int>();
            // Every listed letter starts at zero, so the end check can index both dictionaries
            // without a missing key.
            foreach (string letter in letters)
                trials[letter] = mistakes[letter] = 0;
        }

        public override bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            // Targets are upper-cased with the invariant culture, but the keys keep the list's
            // spelling, so only letters listed in upper case can match; targets not in the list
            // are ignored.
            string letter = trial.target == null ? null : trial.target.ToUpperInvariant();
            if (letter != null && trials.ContainsKey(letter))
            {
                trials[letter]++;
                if (!trial.correct)
                    mistakes[letter]++;
            }
            return true;
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            // For example, a letter tried 4 times with 2 mistakes passes both 4 >= 3 and 4 >= 4
            // and is listed; a letter tried only twice is never listed.
            string[] wrong = Array.FindAll(letters, l => trials[l] >= MIN_TRIALS && mistakes[l] * 2 >= trials[l]);
            if (wrong.Length > 0)
                Raise(player, PlayerAlertLevel.MediumAlert, "alert_letterMistakes", string.Join(", ", wrong), wrong);
        }
    }

    /// <summary>
    /// MIN_ANSWERS or more wrong answers that are the target read backwards.
    /// </summary>
    public class ReverseReadingAlertProcessor : AlertProcessor
    {
        public const int MIN_ANSWERS = 3;

        private int reversed;

        public override void OnPlayerDataProcessBegin(Player player)
        {
            base.OnPlayerDataProcessBegin(player);
            reversed = 0;
        }

        public override bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            // A one-character target reversed is the same target, so only targets of two or more
            // characters are checked; for example, target "ab" answered "ba" counts.
            if (!trial.correct && trial.target != null && trial.target.Length > 1)
            {
                char[] chars = trial.target.ToCharArray();
                Array.Reverse(chars);
                if (new string(chars).EqualsIgnoreCase(trial.answer))
                    reversed++;
            }
            return true;
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            if (reversed >= MIN_ANSWERS)
                Raise(player, PlayerAlertLevel.LowAlert, "alert_reverseReading", reversed);
        }
    }
}
