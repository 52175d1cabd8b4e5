using System;
using GraphoGame.player.alerts;
using GraphoGame.user;

namespace GraphoGame.player
{
    public enum Gender
    {
        boy,
        girl
    }

    public enum DataChangeImportance
    {
        Normal
    }

    public class AvatarSettings
    {
        public Gender Gender;
    }

    /// <summary>
    /// One child's profile. Saved as JSON with the groups of its user, so every field here is plain data.
    /// </summary>
    public class Player
    {
        public long localPlayerID;
        /// <summary>
        /// The server's ID of the player; the local ID until the server gives another.
        /// </summary>
        public long playerID;
        public string playerName;
        public Gender gender;
        public bool readOnly;
        public bool excludedFromAnalysis;
        public string passCode;
        public string ImmigrantContentLanguage;
        public string ResearchCode;
        public AvatarSettings avatarSettings = new AvatarSettings();

        public DateTime LatestMinilogOnServer;
        public DateTime LatestDownloadedMinilog;
        public DateTime LatestLogOnServer;
        public DateTime LatestDownloadedLog;
        public string MiniLogCursor;

        public PlayerAlerts Alerts = new PlayerAlerts();
        public ProgressOverview progressOverview = new ProgressOverview();

        public Player(long localPlayerID)
        {
            this.localPlayerID = localPlayerID;
            playerID = localPlayerID;
            progressOverview.createdDate = DateTime.Now;
        }

        public static string CleanPlayerName(string name)
        {
            return name.Trim();
        }

        public void UpdateProgressOverview()
        {
            progressOverview.PlayerStatsVersion = ProgressOverview.StatsVersion;
        }

        public void ProgressChanged(DataChangeImportance importance)
        {
            UserHandler.Instance.Save();
        }
    }
}
