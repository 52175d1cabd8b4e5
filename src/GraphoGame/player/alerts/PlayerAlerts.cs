using System;
using System.Collections.Generic;

namespace GraphoGame.player.alerts
{
    public enum PlayerAlertLevel
    {
        NONE,
        LowAlert,
        MediumAlert,
        HighAlert
    }

    public class Alert
    {
        public PlayerAlertLevel AlertLevel;
        public DateTime Timestamp;
        public string Text;
        /// <summary>
        /// The letters a letter mistake alert is about; null for other alerts.
        /// </summary>
        public string[] Letters;

        public Alert(PlayerAlertLevel alertLevel, DateTime timestamp, string text, string[] letters = null)
        {
            AlertLevel = alertLevel;
            Timestamp = timestamp;
            Text = text;
            Letters = letters;
        }
    }

    /// <summary>
    /// The alerts the alert processors raised in the last processing run.
    /// </summary>
    public class PlayerAlerts
    {
        public List<Alert> alerts = new List<Alert>();

        public int AlertCount
        {
            get { return alerts.Count; }
        }

        public PlayerAlertLevel GetHighestAlertLevel()
        {
            PlayerAlertLevel level = PlayerAlertLevel.NONE;
            foreach (Alert alert in alerts)
            {
                if (alert.AlertLevel > level)
                    level = alert.AlertLevel;
            }
            return level;
        }
    }
}
