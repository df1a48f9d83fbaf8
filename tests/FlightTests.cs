/*
 * Plays the game scene frame by frame through the Play helpers and checks flight, shooting,
 * damage, wave spawning and generation, enemy patterns and death. Each test starts with Play.Game,
 * which resets the scene and the random seed, and most pass waves: false so the test can place its
 * own waves with Play.Wave. Input is held for each frame by name: an axis, a button or a touch
 * point. Positions are often taken relative to the camera, because the view scrolls while the test
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using Fenrirex.Shmupfest;
using UnityEngine;
using Xunit;

namespace Shmupfest.Tests
{
    public class FlightTests
    {
        [Fact]
        public void Fly_AxesMoveThePlayerKeptInsideTheView_WhileTheWorldScrolls()
        {
            Play.Game(waves: false);
            // Holding up-right for 120 frames gives the player time to reach the view's top-right
            // corner and stay pinned there while the camera moves.
            Play.Frames(120, "Horizontal=1", "Vertical=1");

            var player = Play.Find<PlayerScript>().transform.position;
            // A precision of 1 compares the values after rounding to one decimal; ViewCorner(1, 1)
            // is the top-right corner of the viewport in world units.
            Assert.Equal(Play.ViewCorner(1, 1).x, player.x, 1);
            Assert.Equal(Play.ViewCorner(1, 1).y, player.y, 1);
            // The expected camera x assumes a scroll of 0.05 units per frame: 120 × 0.05 = 6.
            Assert.Equal(120 * 0.05f, Camera.main.transform.position.x, 1);
            // The Scrolling trigger rectangle moves with the camera, so its centre matches the
            // camera's x and y.
            Assert.Equal((Vector2)Camera.main.transform.position, PlayerScript.Scrolling.Trigger.center);
        }

        [Fact]
        public void Fly_TouchMovesThePlayerTowardTheTouchedPoint()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var start = Play.Find<PlayerScript>().transform.position;
            // Play.Reset sets a 1024 × 768 screen, so a touch at pixel (1000, 0) lies near the
            // bottom-right corner, and three frames should carry the player more than half a unit
            // right and down.
            Play.Frames(3, "touch=1000,0");

            var moved = Play.Find<PlayerScript>().transform.position - start;
            Assert.True(moved.x > 0.5f && moved.y < -0.5f);
        }

        [Fact]
        public void Shoot_FireShootsEveryWeaponInItsPowerRangeAtItsRate()
        {
            Play.Game(waves: false);
            Play.Frames(60, "Fire1");
            Assert.Equal(4, Object.FindObjectsOfType<ShotScript>().Length);

            // The two bonuses bring the power to the level that the count below relies on; the
            // four earlier shots are still in the scene, so the new count adds to them.
            Play.PickBonus();
            Play.PickBonus();
            Play.Frames(60, "Fire2");
            // From power 3 the rapid cannon takes over, every 0.15 s, and the two side cannons fire every 0.4 s.
            Assert.Equal(4 + 6 + 2 * 3, Object.FindObjectsOfType<ShotScript>().Length);
        }

        [Fact]
        public void Shots_HurtTheOtherSideOnly_AndAHitMakesThePlayerInvincibleAWhile()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var player = Play.Find<PlayerScript>();
            // The enemy bullet and the player's own shot land on the player in the same frame; hp
            // 2 afterwards means one hit was counted, from the enemy bullet only.
            var enemyBullet = Object.Instantiate(Object.FindObjectOfType<Fenrirex.BulletML.BulletManagerScript>().bulletPrefab);
            enemyBullet.transform.position = player.transform.position;
            // shotPrefab is a Transform, so Instantiate returns the clone's Transform and its
            // position is set directly.
            var ownShot = Object.Instantiate(player.weapons[0].shotPrefab);
            ownShot.position = player.transform.position;
            Play.Frames(1);

            Assert.Equal(2, player.health.hp);
            Assert.True(player.health.IsInvincible);
            Assert.Equal(Color.red, player.GetComponent<SpriteRenderer>().color);
            // The red flash is short: four frames later the sprite is white again, while the
            // invincibility is still on.
            Play.Frames(4);
            Assert.Equal(Color.white, player.GetComponent<SpriteRenderer>().color);

            // Damage taken while invincible is ignored, so hp stays at 2; 90 more frames, 95 since
            // the hit, are enough for the invincibility to end.
            player.health.Damage(1);
            Assert.Equal(2, player.health.hp);
            Play.Frames(90);
            Assert.False(player.health.IsInvincible);
        }

        [Fact]
        public void Waves_TheFirstEnemyInTheTriggerRectSpawnsTheWholeWave()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            // With the wave placed at the view's right edge at y 0, its first enemy is inside the
            // trigger rect after one frame while the fourth lies outside it, yet all four have
            // spawned.
            var wave = Play.Wave("Small snake", new Vector2(Play.ViewCorner(1, 0).x, 0));
            Play.Frames(1);

            var enemies = wave.GetComponentsInChildren<EnemyScript>();
            Assert.Equal(4, enemies.Length);
            Assert.False(PlayerScript.Scrolling.Trigger.Contains(enemies[3].transform.position));
            Assert.All(enemies, e => Assert.True(e.HasSpawned));
        }

        [Fact]
        public void Waves_TheGeneratorBuildsSpacedWavesUnderTheDifficultyCap_ThenTheBoss()
        {
            // With waves on, the generator builds level 1 on the first frame.
            Play.Game();
            Play.Frames(1);

            var waves = Object.FindObjectsOfType<WaveScript>();
            Assert.Equal(20, waves.Length);
            // Level 1 caps a wave at one Small enemy; a Small wave's bounds reach 2 past it, then 2.5 of space (Normal).
            Assert.All(waves, w => Assert.Equal("Lone small", w.name.Split('(', ')')[1]));
            var xs = waves.Select(w => w.transform.position.x).ToList();
            // Zip pairs each x with the one before it, so each gap is a later wave minus the
            // earlier one: 2 + 2.5 = 4.5, to two decimals. This assumes the waves are found in
            // order of x.
            Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), gap => Assert.Equal(2 + 2.5f, gap, 2));
            Assert.True(Play.Find<BossScript>().transform.position.x > xs.Last());
            Assert.True(Play.Logged("GENERATED BOSS 1/4"));
        }

        [Fact]
        public void Waves_WithNoWaveUnderTheCapTheLevelIsNotBuilt_AndAMissingTypeIsSkipped()
        {
            Play.Game();
            var generator = Play.Find<EnemyWaveGenerator>();
            // This must run before the first frame, because the level is built then; with every
            // prefab of difficulty 1 or less removed, nothing fits under level 1's cap, so the
            // generator logs that and places no boss.
            generator.wavesPrefabs.RemoveAll(w => w.Difficulty <= 1);
            Play.Frames(1);
            Assert.True(Play.Logged("Can't find any matching waves"));
            Assert.Null(Play.Find<BossScript>());

            var prefab = generator.wavesPrefabs.Find(w => w.name == "Small duo");
            // This changes the scene's prefab in place. Warpzone has no enemy prefab, so the clone
            // holds one enemy instead of two and the missing type is logged.
            prefab.elements[0].type = SpriteType.Warpzone;
            var wave = Object.Instantiate(prefab);
            Assert.Single(wave.GetComponentsInChildren<EnemyScript>());
            Assert.True(Play.Logged("Missing prefab for type Warpzone"));
        }

        [Fact]
        public void Enemies_FlyTheirPatternPoints_PauseAndAttackThere_AndLeaveWhenDone()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var wave = Play.Wave("Small duo", new Vector2(Play.ViewCorner(0.9f, 0).x, 0));
            var enemy = wave.GetComponentsInChildren<EnemyScript>()[0];
            var source = enemy.GetComponent<Fenrirex.BulletML.BulletSourceScript>();
            // Seen gives the enemy's position relative to the scrolling camera, so the pattern is
            // checked as it appears on screen.
            Vector2 Seen() => enemy.transform.position - Camera.main.transform.position;
            // The points are offsets in screens (13.33 x 10 units) and follow the scrolling view.
            var second = Seen() + new Vector2((-0.3f - 0.2f) * 40 / 3f, (0.2f - 0.3f) * 10);

            // The enemy gets up to 300 frames to come within 0.2 of that point; two more frames
            // let it settle before the pause is sampled.
            Assert.True(Play.Until(() => Vector2.Distance(Seen(), second) < 0.2f, 300));
            Play.Frames(2);
            var paused = Seen();
            Play.Frames(30);
            // Holding still for 30 frames with its bullet source enabled shows the enemy pausing
            // and attacking at the point.
            Assert.True(Vector2.Distance(paused, Seen()) < 0.01f);
            Assert.True(source.enabled);
            // After 60 more frames it has moved more than a unit left on screen with the bullet
            // source off. Within 600 frames after that it is destroyed, and a destroyed object
            // compares equal to null.
            Play.Frames(60);
            Assert.True(Seen().x < paused.x - 1);
            Assert.False(source.enabled);
            Assert.True(Play.Until(() => enemy == null, 600));
        }

        [Fact]
        public void Enemies_AFollowerFirstHeadsForItsLeader_ThenFliesTheLeadersPath_OnEveryPass()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var wave = Play.Wave("Small snake", new Vector2(Play.ViewCorner(0.6f, 0).x, 0));
            var leader = wave.GetComponentsInChildren<EnemyScript>()[0];
            var follower = wave.GetComponentsInChildren<EnemyScript>()[1];
            Play.Frames(10);

            // After 10 frames the leader has climbed while the follower is still at y 0, heading
            // first for its leader; 40 frames later the follower has climbed too.
            Assert.True(leader.transform.position.y > 0.2f);
            Assert.Equal(0, follower.transform.position.y, 2);
            Play.Frames(40);
            Assert.True(follower.transform.position.y > 0.5f);

            // On a looping pattern the follower pauses where its leader paused, on each pass.
            Play.Game(waves: false);
            Play.Frames(1);
            var prefabs = Play.Find<EnemyWaveGenerator>().wavesPrefabs;
            foreach (var element in prefabs.Find(w => w.name == "Small snake").elements)
                element.behavior = prefabs.Find(w => w.name == "Medium loop").elements[0].behavior;
            wave = Play.Wave("Small snake", new Vector2(Play.ViewCorner(0.8f, 0).x, 0));
            var snake = wave.GetComponentsInChildren<EnemyScript>().Take(2).ToArray();
            var stops = new[] { new List<Vector2>(), new List<Vector2>() };
            var still = new int[2];
            var last = new Vector2[2];
            // Over 900 frames, each enemy has a counter of consecutive frames in which its
            // on-screen position moved less than 0.001. The stop is recorded when the counter
            // reaches exactly 20, so a long pause counts once. A destroyed enemy is skipped.
            for (int frame = 0; frame < 900; frame++)
            {
                Play.Frames(1);
                for (int i = 0; i < 2; i++)
                {
                    if (snake[i] == null) continue;
                    Vector2 seen = snake[i].transform.position - Camera.main.transform.position;
                    still[i] = Vector2.Distance(seen, last[i]) < 0.001f ? still[i] + 1 : 0;
                    last[i] = seen;
                    if (still[i] == 20) stops[i].Add(seen);
                }
            }
            // Two stops each means two passes of the pattern. Zip pairs the follower's stops
            // (First) with the leader's (Second), and each pair must lie within 0.25 units.
            Assert.Equal(2, stops[0].Count);
            Assert.Equal(2, stops[1].Count);
            Assert.All(stops[1].Zip(stops[0]), pair => Assert.True(Vector2.Distance(pair.First, pair.Second) < 0.25f));
        }

        [Fact]
        public void Death_AnEnemyRammedByThePlayerDiesWithShakeAndExplosion_AndThePlayerIsHurt()
        {
            Play.Game("Harder", waves: false);
            Play.Frames(1);
            var wave = Play.Wave("Medium loop", new Vector2(Play.ViewCorner(0.9f, 0).x, 0));
            var enemy = wave.GetComponentInChildren<EnemyScript>();
            Play.Frames(1);
            // 4 hp and half as much again at game difficulty 0.5.
            Assert.Equal(6, enemy.Health.hp);

            // Moving the enemy onto the player makes them collide on the next frame; four frames
            // later the enemy's destruction has taken effect and it compares equal to null.
            enemy.transform.position = Play.Find<PlayerScript>().transform.position;
            Play.Frames(1);
            Assert.Equal(2, Play.Find<PlayerScript>().health.hp);
            Assert.NotNull(Play.Find<CameraShaker>());
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "explosion1(Clone)");
            Play.Frames(4);
            Assert.True(enemy == null);
        }
    }
}
