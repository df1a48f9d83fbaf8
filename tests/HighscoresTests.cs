/*
 * Checks the score table kept by Highscores: saving and ordering, how equal lines merge, and
 * syncing with a ScoreServer on the port that Play points the game at. Each test begins with
 * Play.Reset, which empties PlayerPrefs and the table. DropCache clears the private static
 * cachedLines field by reflection before the reads that check what was saved.
 */
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Fenrirex.Shmupfest;
using HighscoreServer;
using UnityEngine;
using Xunit;

namespace Shmupfest.Tests
{
    public class HighscoresTests
    {
        static void DropCache()
        {
            typeof(Highscores).GetField("cachedLines", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void LocalHighscores_AddedScoresAreSavedInPlayerPrefsAndComeBackOrdered()
        {
            Play.Reset();
            // The low score is added first, so the ordered names, and LastRank 0 for the last
            // added line, show that the table sorts by score.
            Highscores.AddScore(new ScoreLine("LOW", 10));
            Highscores.AddScore(new ScoreLine("HIGH", 500));
            DropCache();

            Assert.Equal(new[] { "HIGH", "LOW" }, Highscores.Scores.Select(s => s.Name));
            Assert.Equal(500, Highscores.Best);
            Assert.Equal("HIGH", Highscores.LastScore.Name);
            Assert.Equal(0, Highscores.LastRank);
        }

        [Fact]
        public void ScoreLines_AreEqualToTheSecond_SoAnEqualLineMarksTheKeptOneSyncedInsteadOfAddingIt()
        {
            Play.Reset();
            // The second line is dated 800 ms later, at .900 of the same second, so it equals the
            // first and only marks it synced. Adding 1 s gives .100 of the next second, which is
            // not equal.
            var line = new ScoreLine("SAME", 100) { Date = new System.DateTime(2026, 1, 2, 3, 4, 5, 100) };
            Highscores.AddScore(line);
            Highscores.AddScore(new ScoreLine("SAME", 100) { Date = line.Date.AddMilliseconds(800) });

            Assert.Single(Highscores.Scores);
            Assert.True(Highscores.Scores[0].Synced);
            Assert.False(line.Equals(new ScoreLine("SAME", 100) { Date = line.Date.AddSeconds(1) }));
            // CompareTo returns -1 against a higher score, and against the same score dated a day
            // later.
            Assert.Equal(-1, line.CompareTo(new ScoreLine("MORE", 101)));
            Assert.Equal(-1, line.CompareTo(new ScoreLine("SAME", 100) { Date = line.Date.AddDays(1) }));
        }

        [Fact]
        public void OnlineHighscores_ScoresAreSentWithTheirHash_AndTheServersListIsMergedOrderedAndSaved()
        {
            Play.Reset();
            // The server listens on the free port that Play set in SHMUPFEST_SERVER, so the game's
            // requests reach it; two frames are expected to be enough for the send to finish.
            using (new ScoreServer(Play.ServerPort))
            {
                Highscores.AddScore(new ScoreLine("MINE", 100));
                Play.Frames(2);
                Assert.True(Highscores.Scores[0].Synced);

                // THEM goes to the server directly with no callback, so it reaches the local table
                // only through Update merging the server's list.
                ServerHighscores.Send(new ScoreLine("THEM", 300), null);
                var updated = false;
                Highscores.Update(() => updated = true);
                Play.Frames(2);
                Assert.True(updated);
            }
            DropCache();

            Assert.Equal(new[] { "THEM", "MINE" }, Highscores.Scores.Select(s => s.Name));
            Assert.True(Highscores.Scores[0].IsFromServer && Highscores.Scores.All(s => s.Synced));
        }

        [Fact]
        public async System.Threading.Tasks.Task OnlineHighscores_WithoutTheServerAScoreStaysUnsynced_AndIsSentWithTheNextOnes()
        {
            Play.Reset();
            // No server is listening yet, so the send fails, the line stays unsynced and the
            // failure is logged. Once the server is up, SendLocalScores sends the line, and the
            // server's list is read over HTTP to find the name.
            Highscores.AddScore(new ScoreLine("LATE", 100));
            Play.Frames(2);
            Assert.False(Highscores.Scores[0].Synced);
            Assert.True(Play.Logged("SERVER - Score was NOT sent!"));

            using (new ScoreServer(Play.ServerPort))
            {
                Highscores.SendLocalScores();
                Play.Frames(2);
                Assert.True(Highscores.Scores[0].Synced);
                var list = await new HttpClient().GetStringAsync("http://127.0.0.1:" + Play.ServerPort + "/highscores/get");
                Assert.Contains("\"LATE\"", list);
            }
        }
    }
}
