/*
 * Checks scoring and the features around it: kill points scaled by difficulty, chain bonuses for
 * whole waves, bonus pickups, drops and movement, and the boss fight with its life bar and the
 * level and run progression after it. Score reads the live ScoreScript value. LastPopup picks the
 * newest floating score text. SpawnedWave places a named wave inside the right edge of the view
 * and steps one frame so that its enemies exist before they are killed.
 */
using System.Linq;
using Fenrirex.Shmupfest;
using UnityEngine;
using Xunit;

namespace Shmupfest.Tests
{
    public class ScoreTests
    {
        static int Score { get { return Play.Find<ScoreScript>().Value; } }

        static TextMesh LastPopup()
        {
            // Popups are recognised by the clone name of the score prefab, and the last match is
            // used.
            return Object.FindObjectsOfType<TextMesh>().Last(t => t.name == "score(Clone)");
        }

        static EnemyScript[] SpawnedWave(string name)
        {
            // The wave is placed at 0.9 of the view width and at y 0, so it starts inside the
            // view.
            var wave = Play.Wave(name, new Vector2(Play.ViewCorner(0.9f, 0).x, 0));
            Play.Frames(1);
            return wave.GetComponentsInChildren<EnemyScript>();
        }

        [Fact]
        public void Score_AKillScoresValueTimesTheDifficultyMultiplier_WithAPopup_AndTheHudShowsIt()
        {
            Play.Game("HARDCORE", waves: false);
            Play.Frames(1);
            SpawnedWave("Lone small")[0].Health.Kill();
            Play.Frames(1);

            // HARDCORE multiplies points by 5, so a small enemy worth 10 scores 50.
            Assert.Equal(10 * 5, Score);
            Assert.Equal("+50", LastPopup().text);
            // Two HUD labels read 00000050, matching the SCORE and HIGHSCORE value slots.
            Assert.Equal(2, Host.Labels.Count(l => l == "00000050"));
        }

        [Fact]
        public void ChainBonus_ComesWhenTheWholeWaveDiesWithinTheCooldown_NotAfterIt()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            // Killing both enemies of the duo at once scores 10 + 10 plus a 100 chain bonus.
            foreach (var enemy in SpawnedWave("Small duo")) enemy.Health.Kill();
            Play.Frames(10);
            Assert.Equal(10 + 10 + 100, Score);
            Assert.Equal("CHAIN+100", LastPopup().text);

            var late = SpawnedWave("Small duo");
            late[0].Health.Kill();
            // With 160 frames between the two kills the cooldown has passed, so only 10 + 10 is
            // added to the earlier 120.
            Play.Frames(160);
            late[1].Health.Kill();
            Play.Frames(10);
            Assert.Equal(120 + 10 + 10, Score);
        }

        [Fact]
        public void Bonus_PickingGivesPointsAndPower_TenTimesInYellowAtMaxPower()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            Play.PickBonus();
            // One pickup raises power from 1 to 2 and gives 50 points.
            Assert.Equal(2, Play.Find<PlayerScript>().WeaponPowerLevel);
            Assert.Equal(50, Score);

            for (int i = 0; i < 4; i++) Play.PickBonus();
            Assert.True(Play.Find<PlayerScript>().HasMaxPower);
            Play.PickBonus();
            // Four more pickups reach max power. The sixth pays ten times 50, making 5 × 50 + 500
            // = 750, and its popup is yellow.
            Assert.Equal(5 * 50 + 500, Score);
            Assert.Equal(Color.yellow, LastPopup().color);
        }

        [Fact]
        public void BonusDrops_EveryFiveKillsAtPower1WithNoBonusShown_ElseEveryFifteen()
        {
            Play.Game();
            Play.Frames(1);
            var enemies = Object.FindObjectsOfType<EnemyScript>();
            // Kills the enemies at indexes from up to but not including to.
            void Kill(int from, int to) { for (int i = from; i < to; i++) enemies[i].Health.Kill(); }

            // At power 1 with no bonus shown, the fifth kill drops a bonus. After that, the next
            // drop comes at the fifteenth kill.
            Kill(0, 4);
            Assert.Empty(Object.FindObjectsOfType<BonusScript>());
            Kill(4, 5);
            Assert.Single(Object.FindObjectsOfType<BonusScript>());
            Kill(5, 14);
            Assert.Single(Object.FindObjectsOfType<BonusScript>());
            Kill(14, 15);
            Assert.Equal(2, Object.FindObjectsOfType<BonusScript>().Length);
        }

        [Fact]
        public void Bonus_BouncesOnTheViewBorders_ExpiresAfterItsTimeToLive_OrLeavesWithTheView()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var generator = Play.Find<EnemyWaveGenerator>();
            var bonus = Object.Instantiate(generator.BonusPrefab).GetComponent<BonusScript>();
            // Starting just under the top edge, within ten frames the bonus has bounced downwards
            // and has stayed inside the view.
            bonus.transform.position = Play.ViewCorner(0.5f, 0.99f);
            Play.Frames(10);
            Assert.True(bonus.randomMoveSpeed.y < 0);
            Assert.True(bonus.transform.position.y <= Play.ViewCorner(0, 1).y);
            // 8 * 60 + 2 frames allow an 8 s lifetime plus two frames. Time.time above 7.9 shows
            // the bonus did not vanish early.
            Assert.True(Play.Until(() => bonus == null, 8 * 60 + 2));
            Assert.True(Time.time > 7.9f);

            var leaving = Object.Instantiate(generator.BonusPrefab).GetComponent<BonusScript>();
            leaving.bounceOnScreenBounds = false;
            // With bouncing turned off, a bonus half a view to the left of the screen is removed
            // within two frames.
            leaving.transform.position = Play.ViewCorner(-0.5f, 0.5f);
            Play.Frames(2);
            Assert.True(leaving == null);
        }

        [Fact]
        public void Boss_WarnsStopsTheScrollAndFights_ThenDiesHealsThePlayerAndStartsTheNextLevel()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var boss = Play.Find<BossScript>();
            var player = Play.Find<PlayerScript>();
            // Waits up to 1500 frames for the boss to spawn.
            Assert.True(Play.Until(() => boss.HasSpawned, 1500));
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "warning boss(Clone)");
            Play.Frames(2);
            // Two frames after the warning, the scroll has stopped.
            Assert.Equal(Vector3.zero, PlayerScript.Scrolling.ScrollFrameValue);

            // After 300 frames the boss collides, is inside the view and has let bonuses appear.
            Play.Frames(300);
            Assert.True(boss.collider2D.enabled);
            Assert.True(boss.transform.position.x < Play.ViewCorner(1, 0).x);
            Assert.NotEmpty(Object.FindObjectsOfType<BonusScript>());
            // The player is left at 1 hp so that the heal after the boss dies shows up as hp 3.
            player.health.hp = 1;
            boss.Health.Kill();
            Play.Frames(1);
            Assert.Empty(Object.FindObjectsOfType<Fenrirex.BulletML.BulletScript>());
            // Bullets vanish at once, but the next level has not started yet.
            Assert.False(Play.Logged("LEVEL: 2"));

            // 215 frames later the boss is gone, level 2 of run 1 is logged and scrolling resumes.
            Play.Frames(215);
            Assert.True(boss == null);
            Assert.Equal(3, player.health.hp);
            Assert.True(Play.Logged("LEVEL: 2 RUN 1"));
            Assert.NotEqual(Vector3.zero, PlayerScript.Scrolling.ScrollFrameValue);
        }

        [Fact]
        public void BossLifeBar_ShrinksWithHp_HalfSizeOnSmallScreens_GoneAtZero()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var boss = Play.Find<BossScript>();
            Assert.True(Play.Until(() => boss.HasSpawned, 1500));
            float Bar(string name) => Host.Textures.Single(t => t.texture.name == name).rect.width;
            // The full bar is 76 wide. Damage(10) halves it to 38, so a second Damage(10) reaches
            // zero and removes the bar.
            Assert.Equal(76, Bar("boss lifebar"));

            boss.Health.Damage(10);
            Play.Frames(1);
            Assert.Equal(38, Bar("boss lifebar"));
            Screen.SetResolution(320, 240, false);
            Play.Frames(1);
            // On 320x240 the bar is drawn at half size, giving 19, and its frame is 40 wide.
            Assert.Equal(19, Bar("boss lifebar"));
            Assert.Equal(40, Bar("boss lifebar frame"));

            boss.Health.Damage(10);
            Play.Frames(1);
            Assert.DoesNotContain(Host.Textures, t => t.texture.name == "boss lifebar");
        }

        [Fact]
        public void Runs_StartAtLevels5And9_EachRunsBossesGoFrom1ToTheFinalBoss_DifficultyGrows()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            // Kills eight bosses, waiting 215 frames after each as in the boss test. That leaves
            // difficulty at 8 × 0.05 − 2 × 0.1 = 0.2.
            for (int level = 1; level <= 8; level++)
            {
                Play.Find<BossScript>().Health.Kill();
                Play.Frames(215);
            }

            Assert.True(Play.Logged("LEVEL: 5 RUN 2"));
            Assert.True(Play.Logged("LEVEL: 9 RUN 3"));
            // The final boss, boss 4 of 4, comes at levels 4 and 8. The boss for level 9 starts
            // again at 1 of 4.
            Assert.Equal(2, Host.Log.Count(l => l == "GENERATED BOSS 4/4"));
            Assert.Equal("GENERATED BOSS 1/4", Host.Log.Last(l => l.StartsWith("GENERATED BOSS")));
            Assert.Equal(0, Host.Errors);
            // Each boss adds 0.05, each new run takes 0.1 back.
            Assert.Equal(8 * 0.05f - 2 * 0.1f, EnemyWaveGenerator.GameDifficulty, 3);
        }
    }
}
