using System;
using System.Collections.Generic;
using GraphoGame.Protobuf.Logging;

namespace GraphoGame.player.stats
{
    /// <summary>
    /// Base of the graphs that gather the mini logs by the local day they were played.
    /// </summary>
    public abstract class LearningGraphBase
    {
        protected SortedDictionary<DateTime, PlayedDate> playDates = new SortedDictionary<DateTime, PlayedDate>();

        protected PlayedDate GetPlayDate(ProtoMiniLog log)
        {
            DateTime day = log.timestamp.ToLocalTime().Date;
            PlayedDate date;
            if (!playDates.TryGetValue(day, out date))
            {
                date = new PlayedDate();
                playDates[day] = date;
            }
            return date;
        }
    }

    /// <summary>
    /// Running totals of one day; times in seconds.
    /// </summary>
    public class PlayedDate
    {
        public float playTime;
        public float playTimeWords;
        public float readingLevel;
        public float readingSpeed;
        public int correctAnswers;
        public int totalAnswers;
        public ReadingLevelInfo readingLevelInfo = new ReadingLevelInfo();
        public List<string> lettersLearned = new List<string>();

        public string GetCorrectAnswersString()
        {
            return correctAnswers + " / " + totalAnswers;
        }
    }

    public class ReadingLevelInfo
    {
        public int correctAnswers;
        public int totalCount;
        public float totalTime;

        public void Update(ProtoMiniLogTrial trial)
        {
            totalCount++;
            totalTime += trial.trialTime;
            if (trial.correct)
                correctAnswers++;
        }

        /// <summary>
        /// Share of correct answers, 0 to 1.
        /// </summary>
        public float ComputeReadingLevel()
        {
            return totalCount > 0 ? (float)correctAnswers / totalCount : 0f;
        }

        /// <summary>
        /// Correct answers per second of answering.
        /// </summary>
        public float ComputeReadingSpeed()
        {
            return totalTime > 0 ? correctAnswers / totalTime : 0f;
        }
    }
}
