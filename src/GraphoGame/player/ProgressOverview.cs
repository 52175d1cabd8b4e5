using System;
using System.Collections.Generic;

namespace GraphoGame.player
{
    /// <summary>
    /// What the stats providers and graphs computed from the player's mini logs, kept with the player.
    /// </summary>
    public class ProgressOverview
    {
        /// <summary>
        /// Raise when the stats computed from the logs change, so saved players are processed again.
        /// </summary>
        public const int StatsVersion = 1;

        public int PlayerStatsVersion;
        public DateTime createdDate;
        public DateTime lastPlayedDate;
        /// <summary>
        /// Seconds in levels, all logs and the last day played.
        /// </summary>
        public float totalPlayTime;
        public float lastDayLevelTime;
        public int levelsPlayed;
        public int daysPlayed;
        public float totalCorrectPercentage;
        public Dictionary<string, byte[]> varyingData = new Dictionary<string, byte[]>();

        public byte[] GetVaryingData(string name)
        {
            byte[] data;
            varyingData.TryGetValue(name, out data);
            return data;
        }

        public void SetVaryingData(string name, byte[] data)
        {
            varyingData[name] = data;
        }
    }
}
