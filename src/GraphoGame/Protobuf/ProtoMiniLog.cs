using System;
using System.Collections.Generic;
using ProtoBuf;

namespace GraphoGame.Protobuf.Logging
{
    /// <summary>
    /// The short log of one played level: one message per mini log file.
    /// </summary>
    [ProtoContract]
    public class ProtoMiniLog
    {
        /// <summary>
        /// UTC: protobuf-net stores the ticks as they are and reads them back as UTC.
        /// </summary>
        [ProtoMember(1, DataFormat = DataFormat.WellKnown)]
        public DateTime timestamp;
        [ProtoMember(2)]
        public string category;
        [ProtoMember(3)]
        public long levelTimeMs;
        [ProtoMember(4)]
        public List<ProtoMiniLogTrial> trials = new List<ProtoMiniLogTrial>();

        /// <summary>
        /// Seconds spent in the level.
        /// </summary>
        public float GetLevelTime()
        {
            return levelTimeMs / 1000f;
        }
    }

    [ProtoContract]
    public class ProtoMiniLogTrial
    {
        [ProtoMember(1)]
        public string target;
        [ProtoMember(2)]
        public string answer;
        [ProtoMember(3)]
        public bool correct;
        /// <summary>
        /// Seconds from the question to the answer.
        /// </summary>
        [ProtoMember(4)]
        public float trialTime;
    }
}
