/*
 * Counts correct answers per listed letter during a processing run and notes, on each local day
 * played, which letters reached LEARNED_AFTER. At the end it builds a cumulative graph and saves
 * its JSON bytes in the progress overview, where GetLetterGraphDataFromPlayer reads them back.
 * OnPlayerDataProcessBegin has to run before any trial, since it creates the counters.
 */
using System;
using System.Collections.Generic;
using GraphoGame.Protobuf.Logging;

namespace GraphoGame.player.stats
{
    /// <summary>
    /// Letters learned by each day played. A letter of the list counts as learned on the day of
    /// its LEARNED_AFTER-th correct answer.
    /// </summary>
    public class LetterLearnedGraph : LearningGraphBase, IProcessPlayerData
    {
        /// <summary>
        /// A letter is recorded on the day of exactly this many correct answers; later ones add
        /// nothing.
        /// </summary>
        public const int LEARNED_AFTER = 3;

        private static string letterGraphName = "lettergraph";

        private string[] letters;
        private Dictionary<string, int> correctCounts;

        public LetterLearnedGraph(string[] letters)
        {
            this.letters = letters;
        }

        public void OnPlayerDataProcessBegin(Player player)
        {
            // Fresh collections per run, so days and counts of an earlier run don't carry over.
            playDates = new SortedDictionary<DateTime, PlayedDate>();
            correctCounts = new Dictionary<string, int>();
            // Only listed letters get a counter; the lookup upper-cases targets, so only
            // upper-case list entries can match.
            foreach (string letter in letters)
                correctCounts[letter] = 0;
        }

        public bool OnPlayerDataProcessLog(Player player, ProtoMiniLog log)
        {
            // Every day played is on the axis, also days without letter trials.
            GetPlayDate(log);
            return false;
        }

        public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
        {
            // Trials without a target are skipped.
            string letter = trial.target == null ? null : trial.target.ToUpperInvariant();
            int count;
            if (trial.correct && letter != null && correctCounts.TryGetValue(letter, out count))
            {
                correctCounts[letter] = ++count;
                // Equality rather than at-least, so each letter is added once.
                if (count == LEARNED_AFTER)
                    GetPlayDate(log).lettersLearned.Add(letter);
            }
            return true;
        }

        public bool OnPlayerDataEndProcessLog(Player player, ProtoMiniLog log)
        {
            return false;
        }

        public void OnPlayerDataProcessEnd(Player player)
        {
            // y is the count learned by the end of that day, out of all the letters
            GraphData graphData = new GraphData();
            graphData.yMax = letters.Length;
            int learned = 0;
            foreach (KeyValuePair<DateTime, PlayedDate> pair in playDates)
            {
                graphData.feedDate(pair.Key);
                // Example: A and B learned on day one, none on day two, C on day three give y
                // values 2, 2 and 3, with extraInfo "A, B", empty, and "C".
                learned += pair.Value.lettersLearned.Count;

                GraphData.GraphPoint graphPoint = new GraphData.GraphPoint();
                graphPoint.date = pair.Key;
                graphPoint.y = learned;
                graphPoint.extraInfo = string.Join(", ", pair.Value.lettersLearned);
                graphData.graphPoints.Add(graphPoint);
            }
            player.progressOverview.SetVaryingData(letterGraphName, graphData.Serialize());
        }

        public static GraphData GetLetterGraphDataFromPlayer(Player player)
        {
            // Null until a run has saved the graph for this player.
            byte[] bytes = player.progressOverview.GetVaryingData(letterGraphName);
            if (bytes != null)
                return GraphData.Deserialize(bytes);
            return null;
        }
    }
}
