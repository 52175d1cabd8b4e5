using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GraphoGame.player.stats
{
    /// <summary>
    /// Points by date for a graph row; saved in the progress overview as JSON bytes.
    /// </summary>
    public class GraphData
    {
        public enum GraphType
        {
            points,
            bars
        }

        public class GraphPoint
        {
            public DateTime date;
            public float y;
            public float z;
            public string extraInfo;
        }

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public List<GraphPoint> graphPoints = new List<GraphPoint>();
        /// <summary>
        /// The days the x axis spans, fed by feedDate.
        /// </summary>
        public DateTime firstDate = DateTime.MaxValue;
        public DateTime lastDate = DateTime.MinValue;
        public float yMax;
        public string yName;
        public GraphType graphType;

        public void feedDate(DateTime date)
        {
            if (date < firstDate)
                firstDate = date;
            if (date > lastDate)
                lastDate = date;
        }

        public byte[] Serialize()
        {
            return JsonSerializer.SerializeToUtf8Bytes(this, options);
        }

        public static GraphData Deserialize(byte[] bytes)
        {
            return JsonSerializer.Deserialize<GraphData>(bytes, options);
        }
    }
}
