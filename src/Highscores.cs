/*
 * Keeps one shared list of score lines, sorted by points from high to low and stored through
 * PlayerPrefsHelper, and pushes the lines not yet synced to ServerHighscores. The list loads
 * lazily on the first read of Scores. AddScore stores a line locally, records it as the last
 * score, saves, then tries to send every unsynced line; each send result triggers another save.
 * Update pulls server scores and merges them through the same AddLocal path, so a line already
 * held locally is only marked Synced rather than added twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    [Serializable]
    public class Highscores
    {
        /// <summary>
        /// Null means not loaded yet; Clear resets it to null so the next read loads again from
        /// storage.
        /// </summary>
        static List<ScoreLine> cachedLines;
        static string saveKey = "Highscores";

        public static List<ScoreLine> Scores
        {
            get
            {
                if (cachedLines == null)
                    LoadLocal();
                return cachedLines;
            }
            private set
            {
                cachedLines = value;
            }
        }

        public static void AddScore(ScoreLine newScoreLine)
        {
            AddLocal(newScoreLine);

            LastScore = newScoreLine;

            SaveLocal();
            SendLocalScores();
        }

        public static void LoadLocal()
        {
            Debug.Log("SCORE - Loading Highscores!");

            if (cachedLines == null)
            {
                cachedLines = PlayerPrefsHelper.Load<List<ScoreLine>>(saveKey);

                // A missing or unreadable save falls through to an empty list, so Scores never
                // returns null after loading.
                if (cachedLines == null)
                {
                    Debug.LogWarning("Missing local highscore save!");
                    cachedLines = new List<ScoreLine>();
                }
            }
        }

        public static void SaveLocal()
        {
            Debug.Log("SCORE - Saving Highscores!");

            if (cachedLines != null)
            {
                PlayerPrefsHelper.Save(saveKey, cachedLines);
            }
        }

        static void AddLocal(ScoreLine newScoreLine)
        {
            // Contains relies on ScoreLine.Equals, so lines with the same name, points and date
            // down to the second count as one.
            if (!Scores.Contains(newScoreLine))
            {
                Scores.Add(newScoreLine);
            }
            else
            {
                var l = Scores[Scores.IndexOf(newScoreLine)];
                if (!l.Synced)
                {
                    Debug.Log(l + " Synced!");
                    l.Synced = true;
                }
            }

            // Sorting again after every insert keeps index 0 as the best score, which Best and
            // LastRank read. Points 50, 200, 120 become 200, 120, 50.
            Scores = Scores.OrderByDescending(s => s.Points).ToList();

        }

        public static void SendLocalScores()
        {

            if (cachedLines != null)
            {
                foreach (var scoreLine in cachedLines)
                {
                    // The callback captures this local, so the result is written to the line that
                    // was actually sent.
                    var sl = scoreLine;
                    if (!sl.Synced)
                    {
                        ServerHighscores.Send(sl, (success) =>
                        {
                            // A failed send leaves Synced false, so the next SendLocalScores call
                            // tries that line again.
                            sl.Synced = success;
                            SaveLocal();
                        });
                    }
                }
            }
        }

        public static void Update(Action callback)
        {
            Debug.Log("SERVER - Update Highscores!");

            ServerHighscores.GetAsync((scoreLines) =>
            {
                // When the fetch fails, scoreLines is null: nothing is merged or saved, but the
                // caller's callback still runs.
                if (scoreLines != null)
                {
                    foreach (var scoreLine in scoreLines)
                    {
                        AddLocal(scoreLine);
                    }

                    SaveLocal();
                }

                if (callback != null)
                    callback();
            });
        }

        public static void Clear()
        {
            Debug.Log("HIGHSCOREs - CLEAR LOCAL");

            // Drops only stored data and the cache; the next read of Scores finds no save and
            // starts an empty list.
            PlayerPrefs.DeleteKey(saveKey);
            PlayerPrefs.DeleteKey("LastScore");
            cachedLines = null;
        }

        public static int Best
        {
            get
            {
                if (Scores.Count > 0)
                    return Scores[0].Points;
                return 0;
            }
        }

        public static ScoreLine LastScore
        {
            get
            {
                // Read from storage on every access rather than cached.
                var l = PlayerPrefsHelper.Load<ScoreLine>("LastScore");
                return l;
            }
            set
            {
                PlayerPrefsHelper.Save("LastScore", value);
            }
        }

        public static int LastRank
        {
            get
            {
                var l = LastScore;
                // Zero-based position in the sorted list, or -1 when the last score is not in it,
                // for example after Clear.
                if (Scores.Contains(l))
                    return Scores.IndexOf(l);
                return -1;
            }
        }
    }
}
