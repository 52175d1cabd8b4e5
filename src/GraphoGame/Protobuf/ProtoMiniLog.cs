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
        [ProtoMember(1, DataFormat = DataFormat.WellKnown)]
        public DateTime timestamp; // UTC
        [ProtoMember(2)]
        public string category;
        [ProtoMember(3)]
        public long levelTimeMs;
        [ProtoMember(4)]
        public List<ProtoMiniLogTrial> trials = new List<ProtoMiniLogTrial>();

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
        [ProtoMember(4)]
        public float trialTime;
    }
}
