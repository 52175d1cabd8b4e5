/*
 * Groups a player's logs by play date into reading-level, play-time and reading-speed figures,
 * then stores three serialized graphs in the player's progress overview. Processing is a sequence:
 * OnPlayerDataProcessBegin resets the date map, each trial and each log end add to the entry that
 * GetPlayDate returns for that log, and OnPlayerDataProcessEnd turns the sorted entries into
 * GraphData objects. The static getters read the stored bytes back under the same names and return
 * null when nothing has been stored.
 */
using System;
using System.Collections.Generic;
using GraphoGame.Protobuf.Logging;
using UnityEngine;

namespace GraphoGame.player.stats
{
    public class ReadingLevelGraph : LearningGraphBase, IProcessPlayerData
    {
        /// <summary>
        /// Progress overview var names
        /// </summary>
        private static string readingGraphName = "wordgraph"; // keeping wordgraph as prefs name for backwards compatibility
        /// <summary>
        /// Keys under which the graphs are stored and read back; renaming one makes the getters
        /// miss data already stored under the old name.
        /// </summary>
        private static string speedGraphName = "speedgraph";
        private static string timesGraphName = "timesgraph";

        #region IProcessPlayerData
        public void OnPlayerDataProcessBegin(Player player)
        {
            ProgressOverview overview = player.progressOverview;
            // Replaced on every pass so dates from an earlier pass are not counted twice; the
            // sorted map keeps the graph points in date order.
            playDates = new SortedDictionary<DateTime, PlayedDate>();
        }
        public bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
        {
            // Per-log handling adds nothing; the work happens per trial and when a log ends.
            return false;
        }
        public bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log)
        {
            // Recomputed at the end of every log, so a date played in several logs holds totals
            // over all trials counted so far. An exception is logged and swallowed, and true is
            // still returned.
            try
            {
                //save reading level
                PlayedDate date = GetPlayDate(log);
                // Sums the whole level time, short trials included; the times graph uses it.
                date.playTime += log.GetLevelTime();

                date.readingLevel = date.readingLevelInfo.ComputeReadingLevel();
                date.readingSpeed = date.readingLevelInfo.ComputeReadingSpeed();
                date.correctAnswers = date.readingLevelInfo.correctAnswers;
                date.totalAnswers = date.readingLevelInfo.totalCount;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
        public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            // Missing targets and targets shorter than three characters are ignored, so a
            // two-letter target such as "ab" adds nothing to level, speed or word time.
            if (trial.target == null || trial.target.Length < 3)
            {
                //skip single letter trials
                return true;
            }

            PlayedDate date = GetPlayDate(log);
            date.readingLevelInfo.Update(trial);

            // Only counted word trials add time here; it becomes the z value of reading and speed
            // graph points.
            date.playTimeWords += trial.trialTime;

            return true;
        }
        public void OnPlayerDataProcessEnd(Player player)
        {
            // Save reading level graphs
            GraphData graphData = new GraphData();
            // Fixed axis because reading level is plotted scaled by 100.
            graphData.yMax = 100f;
            
            foreach (KeyValuePair<DateTime, PlayedDate> pair in playDates)
            {
                // Every date is fed to the graph, including dates that get no point below.
                graphData.feedDate(pair.Key);

                // A date with no counted answers gets no point.
                if (pair.Value.totalAnswers > 0)
                {
                    GraphData.GraphPoint graphPoint = new GraphData.GraphPoint();
                    graphPoint.date = pair.Key;
                    // A level of 0.75, for example, is plotted as 75.
                    graphPoint.y = pair.Value.readingLevel * 100;
                    graphPoint.z = pair.Value.playTimeWords;
                    graphPoint.extraInfo = pair.Value.GetCorrectAnswersString();
                    
                    graphData.graphPoints.Add(graphPoint);
                }
            }

            byte[] bytes = graphData.Serialize();
            Debug.Log("reading graph size " + bytes.Length);
            player.progressOverview.SetVaryingData(readingGraphName, bytes);



            // Save times graph
            GraphData timesGraph = new GraphData();
            // Starting axis of 20; it grows to the largest daily value below.
            timesGraph.yMax = 20f;
            
            foreach (KeyValuePair<DateTime, PlayedDate> pair in playDates)
            {
                timesGraph.feedDate(pair.Key);

                {
                    // Unlike the other two graphs, every date gets a point, even with zero play
                    // time.
                    GraphData.GraphPoint graphPoint = new GraphData.GraphPoint();
                    graphPoint.date = pair.Key;
                    // A playTime of 1500 gives 25, which raises yMax from 20 to 25.
                    graphPoint.y = pair.Value.playTime / 60.0f; //play time in minutes
                    if (graphPoint.y > timesGraph.yMax)
                        timesGraph.yMax = graphPoint.y;
                    
                    timesGraph.graphPoints.Add(graphPoint);
                }
            }

            byte[] times = timesGraph.Serialize();
            Debug.Log("times graph size " + times.Length);
            player.progressOverview.SetVaryingData(timesGraphName, times);

            
            
            // Speed Graph

            GraphData speedGraph = new GraphData();
            speedGraph.yMax = 20f;
            
            foreach (KeyValuePair<DateTime, PlayedDate> pair in playDates)
            {
                speedGraph.feedDate(pair.Key);

                // Needs a positive speed as well as answers, so a date with answers but zero speed
                // has no point.
                if (pair.Value.totalAnswers > 0 && pair.Value.readingSpeed > 0)
                {
                    GraphData.GraphPoint graphPoint = new GraphData.GraphPoint();
                    graphPoint.date = pair.Key;
                    // A speed of 0.5 becomes 30, which lifts yMax from 20 to 30.
                    graphPoint.y = pair.Value.readingSpeed * 60.0f;
                    graphPoint.z = pair.Value.playTimeWords;

                    if (graphPoint.y > speedGraph.yMax)
                        speedGraph.yMax = graphPoint.y;
                    
                    speedGraph.graphPoints.Add(graphPoint);
                }
            }

            byte[] speed = speedGraph.Serialize();
            Debug.Log("speed graph size " + speed.Length);
            player.progressOverview.SetVaryingData(speedGraphName, speed);
        }
        #endregion

        /// <summary>
        /// Returns null until OnPlayerDataProcessEnd has stored a reading graph for this player.
        /// </summary>
        public static GraphData GetReadingGraphDataFromPlayer(Player player)
        {
            byte[] bytes = player.progressOverview.GetVaryingData(readingGraphName);
            if (bytes != null)
                return GraphData.Deserialize(bytes);
            return null;
        }
        
        /// <summary>
        /// Same as the reading graph getter, for the times graph.
        /// </summary>
        public static GraphData GetTimesGraphDataFromPlayer(Player player)
        {
            byte[] bytes = player.progressOverview.GetVaryingData(timesGraphName);
            if (bytes != null)
                return GraphData.Deserialize(bytes);
            return null;
        }
        
        /// <summary>
        /// Same as the reading graph getter, for the speed graph.
        /// </summary>
        public static GraphData GetSpeedGraphDataFromPlayer(Player player)
        {
            byte[] bytes = player.progressOverview.GetVaryingData(speedGraphName);
            if (bytes != null)
                return GraphData.Deserialize(bytes);
            return null;
        }
    }
}
