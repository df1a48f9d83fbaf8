using System.Linq;
using System.Reflection;
using Fenrirex.Shmupfest;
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
            Highscores.AddScore(new ScoreLine("LOW", 10));
            Highscores.AddScore(new ScoreLine("HIGH", 500));
            DropCache();

            Assert.Equal(new[] { "HIGH", "LOW" }, Highscores.Scores.Select(s => s.Name));
            Assert.Equal(500, Highscores.Best);
            Assert.Equal("HIGH", Highscores.LastScore.Name);
            Assert.Equal(0, Highscores.LastRank);
        }
    }
}
