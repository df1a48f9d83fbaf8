// The scenes as Unity would load them: the objects, components and field values that the game's
// scene and prefab files would hold. Prefabs live under one inactive root.
using System;
using System.Linq;
using Fenrirex.BulletML;
using Fenrirex.Shmupfest;
using UnityEngine;

namespace Shmupfest.Example
{
    public static class Scenes
    {
        /// <summary>
        /// The first Prefab call creates this root, and the static field keeps it for later builds
        /// in the same process.
        /// </summary>
        static GameObject prefabs;

        public static void Register()
        {
            // A reload passes null, so Configuration.Parameters keeps the preset chosen at start.
            Host.Scenes["Game"] = () => BuildGame(null);
            Host.Scenes["Credits"] = BuildCredits;
        }

        /// <summary>
        /// Objects without a parent start inactive until Host.Activate receives them. The Prefabs
        /// root is never passed to it, so the templates under it stay inactive.
        /// </summary>
        static GameObject Make(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            else go.SetActive(false);
            return go;
        }

        static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            // A second Add of the same type configures the component already there instead of
            // adding another.
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            set?.Invoke(component);
            return component;
        }

        static GameObject Prefab(string name, string tag = "Untagged")
        {
            if (prefabs == null) prefabs = Make("Prefabs");
            var go = Make(name, prefabs);
            go.tag = tag;
            return go;
        }

        static EntityBehavior Pattern(int loopCount, params PatternPoint[] points)
        {
            var behavior = ScriptableObject.CreateInstance<EntityBehavior>();
            behavior.loopCount = loopCount;
            behavior.points = points;
            return behavior;
        }

        /// <summary>
        /// attackOnPause is derived from the pause: Point(-0.2f, -0.3f, 1) pauses for 1 second and
        /// attacks during it, while a zero pause never attacks on pause.
        /// </summary>
        static PatternPoint Point(float x, float y, float pause = 0, float speed = 1, bool attackWhileMoving = true)
        {
            return new PatternPoint { distanceScreenPercent = new Vector2(x, y), pauseDuration = pause, attackOnPause = pause > 0, speedPercent = speed, attackWhileMoving = attackWhileMoving };
        }

        /// <summary>
        /// The prefab is named after the type, such as "Small", and tagged "Enemy". Its collider is
        /// a square whose side is the size, and it moves at speed 4.
        /// </summary>
        static GameObject Enemy(SpriteType type, int hp, int value, float size, EntityBehavior behavior)
        {
            var go = Prefab(type.ToString(), "Enemy");
            Add<EnemyScript>(go, e => e.definition = new SpriteDefinition { type = type });
            Add<BehaviorScript>(go, b => { b.speed = 4; b.behavior = behavior; });
            Add<HealthScript>(go, h => h.hp = hp);
            Add<ScoreOnDeathScript>(go, s => s.value = value);
            Add<SpriteRenderer>(go);
            Add<BoxCollider2D>(go, c => c.size = new Vector2(size, size));
            Add<Rigidbody2D>(go);
            return go;
        }

        /// <summary>
        /// Only elements after the first follow the one before: the four-ship snake gets false,
        /// true, true, true. Each element's fire pattern is picked once, here at build time, from
        /// its sprite type.
        /// </summary>
        static WaveScript Wave(string name, EntityBehavior behavior, bool follow, params (SpriteType type, float x, float y)[] elements)
        {
            var go = Prefab(name);
            Add<ScoreOnDeathScript>(go, s => s.value = 100);
            return Add<WaveScript>(go, w => w.elements = elements.Select((e, i) => new WaveElement {
                type = e.type, position = new Vector2(e.x, e.y), behavior = behavior,
                bullteMLPattern = FirePatterns.RandomPattern(e.type), followThePreviousGuy = follow && i > 0 }).ToArray());
        }

        /// <summary>
        /// Health and score scale with the level: the level-4 final boss has 80 hp and is worth
        /// 4000. The lifebar textures are named so that the HUD lists them.
        /// </summary>
        static BossScript Boss(string name, int level, SpriteType type, GameObject bonus)
        {
            var go = Prefab(name, "Enemy");
            var boss = Add<BossScript>(go, b => {
                b.level = level; b.bonus = bonus; b.bonusRate = 4; b.enableShootingOnSpawn = true;
                b.lifebar = new Texture2D(1, 1) { name = "boss lifebar" };
                b.lifebarFrame = new Texture2D(1, 1) { name = "boss lifebar frame" };
            });
            // The zero direction means the boss does not drift on its own.
            Add<MoveScript>(go, m => { m.speed = 3; m.direction = Vector2.zero; });
            Add<HealthScript>(go, h => h.hp = 20 * level);
            Add<BulletSourceScript>(go, b => b.xmlFile = FirePatterns.RandomPattern(type));
            Add<ScoreOnDeathScript>(go, s => s.value = 1000 * level);
            boss.definition = new SpriteDefinition { type = type };
            Add<SpriteRenderer>(go);
            Add<BoxCollider2D>(go, c => c.size = new Vector2(1.9f, 1.9f));
            Add<Rigidbody2D>(go);
            return boss;
        }

        /// <summary>
        /// Any non-null text, even an empty one as for "score" and "level up", gives a TextMesh;
        /// only null gives a sprite.
        /// </summary>
        static GameObject Effect(string name, string text = null)
        {
            var go = Prefab(name);
            if (text != null) Add<TextMesh>(go, t => t.text = text);
            else Add<SpriteRenderer>(go);
            return go;
        }

        /// <summary>The game scene; difficulty names a Configuration preset (Normal when null or unknown).</summary>
        public static void BuildGame(string difficulty)
        {
            // The name is matched ignoring case. An unknown name makes FirstOrDefault assign null,
            // while a null difficulty leaves the current preset in place.
            if (difficulty != null)
                Configuration.Parameters = Configuration.Configurations.FirstOrDefault(c => c.name.Equals(difficulty, StringComparison.OrdinalIgnoreCase));

            var camera = Make("Main Camera");
            Add<Camera>(camera);
            // At z -10 the camera sits in front of the z 0 plane where entities are placed.
            camera.transform.position = new Vector3(0, 0, -10);

            // Player shots fly right at speed 15 and last 2 seconds.
            var shot = Prefab("Player shot", "Player");
            Add<SpriteRenderer>(shot);
            Add<BoxCollider2D>(shot, c => { c.isTrigger = true; c.size = new Vector2(0.3f, 0.1f); });
            Add<Rigidbody2D>(shot);
            Add<MoveScript>(shot, m => { m.speed = 15; m.direction = new Vector2(1, 0); });
            Add<ShotScript>(shot, s => s.timeToLiveInSeconds = 2);

            // BulletSourceScript instantiates the manager's bulletPrefab and reads its
            // BulletScript, so that component must be on this prefab. Enemy bullets last 5
            // seconds.
            var bullet = Prefab("Enemy bullet", "Enemy");
            Add<SpriteRenderer>(bullet);
            Add<BoxCollider2D>(bullet, c => { c.isTrigger = true; c.size = new Vector2(0.2f, 0.2f); });
            Add<BulletScript>(bullet);
            Add<ShotScript>(bullet, s => s.timeToLiveInSeconds = 5);
            var bulletManager = Make("BulletML");
            Add<BulletManagerScript>(bulletManager, m => m.bulletPrefab = bullet);

            // The pause text is a root object handed to PlayerScript, and is activated along with
            // the other roots.
            var pause = Make("Pause");
            Add<TextMesh>(pause, t => t.text = "PAUSE");

            var player = Make("Player");
            player.tag = "Player";
            player.transform.position = new Vector3(-4, 0, 0);
            Add<SpriteRenderer>(player);
            Add<BoxCollider2D>(player, c => c.size = new Vector2(0.64f, 0.48f));
            Add<Rigidbody2D>(player);
            // A bonus ratio of zero keeps the player's health out of difficulty scaling; each hit
            // gives 1.5 seconds of invincibility.
            Add<HealthScript>(player, h => { h.HealthDifficultyBonusRatio = 0; h.invincibleTimeInSeconds = 1.5f; });
            Add<ScoreScript>(player);
            Add<LogicalScrollingScript>(player, s => s.direction = new Vector2(1, 0));
            Add<Animator>(player);
            Add<PlayerScript>(player, p => p.pauseObject = pause);
            // Each weapon is a child of the player with a power-level range and a fire rate. The
            // basic cannon covers levels 1 to 2; the others cover 3 to 6, with the upper and lower
            // cannons turned 10 degrees either way about z.
            foreach (var (name, angle, min, max, rate) in new[] { ("Cannon", 0f, 1, 2, 0.25f), ("Rapid cannon", 0f, 3, 6, 0.15f), ("Upper cannon", 10f, 3, 6, 0.4f), ("Lower cannon", -10f, 3, 6, 0.4f) })
            {
                var weapon = Make(name, player);
                weapon.transform.Rotate(0, 0, angle);
                Add<WeaponScript>(weapon, w => { w.shotPrefab = shot.transform; w.shootingRate = rate; w.minPowerLevel = min; w.maxPowerLevel = max; });
            }

            // The HUD hides only textures named "white", so these named lifebar textures appear in
            // it.
            var gui = Make("GUI");
            Add<GUIScript>(gui, g => {
                g.guiSkin = new GUISkin(); g.borneGuiSkin = new GUISkin();
                g.lifebar = new Texture2D(1, 1) { name = "lifebar" };
                g.lifebarFrame = new Texture2D(1, 1) { name = "lifebar frame" };
            });

            // Points are distances in screen percent. The single point at -1.2 carries a ship past
            // the full screen width to the left. The loop pattern's count is 2, and the dive's
            // last leg runs at speed 1.5 without attacking.
            var straight = Pattern(0, Point(-1.2f, 0));
            var dive = Pattern(0, Point(-0.3f, 0.2f), Point(-0.2f, -0.3f, 1), Point(-0.8f, 0.1f, 0, 1.5f, false));
            var loop = Pattern(2, Point(-0.2f, 0.2f, 0.5f), Point(0.1f, -0.3f, 0, 0.5f), Point(-0.2f, 0.1f));
            // Each sprite type maps to one enemy prefab, and the small one is built first.
            var small = Enemy(SpriteType.Small, 1, 10, 0.48f, straight);
            var sprites = Make("Sprite prefabs");
            Add<SpritePrefabs>(sprites, s => s.data = new[] {
                new SpritePrefab { type = SpriteType.Small, prefab = small },
                new SpritePrefab { type = SpriteType.Medium, prefab = Enemy(SpriteType.Medium, 4, 50, 0.64f, straight) },
                new SpritePrefab { type = SpriteType.Large, prefab = Enemy(SpriteType.Large, 10, 150, 0.96f, straight) },
                new SpritePrefab { type = SpriteType.Fat, prefab = Enemy(SpriteType.Fat, 20, 300, 1.28f, straight) } });

            var bonus = Prefab("Bonus");
            // The bonus bounces inside the screen for 8 seconds and is worth 50.
            Add<BonusScript>(bonus, b => { b.bounceOnScreenBounds = true; b.timeToLive = 8; b.randomMoveSpeed = new Vector2(-0.03f, 0.02f); });
            Add<SpriteRenderer>(bonus);
            Add<BoxCollider2D>(bonus, c => { c.isTrigger = true; c.size = new Vector2(0.5f, 0.5f); });
            Add<ScoreOnDeathScript>(bonus, s => s.value = 50);

            // The warp-zone ship is named "Warpzone", which the effect printer lists. The Konami
            // code spawns it, with 3 hp and 5000 points.
            var warp = Enemy(SpriteType.Warpzone, 3, 5000, 0.64f, straight);

            var generator = Make("Enemy generator");
            Add<EnemyWaveGenerator>(generator, g => {
                g.BonusPrefab = bonus;
                g.konamiCodeShip = warp;
                g.wavesPrefabs = new[] {
                    Wave("Lone small", straight, false, (SpriteType.Small, 0, 0)),
                    Wave("Small duo", dive, false, (SpriteType.Small, 0, 1), (SpriteType.Small, 0, -1)),
                    Wave("Small snake", dive, true, (SpriteType.Small, 0, 0), (SpriteType.Small, 1, 0), (SpriteType.Small, 2, 0), (SpriteType.Small, 3, 0)),
                    Wave("Medium loop", loop, false, (SpriteType.Medium, 0, 0)),
                    Wave("Large", straight, false, (SpriteType.Large, 0, 0)),
                    Wave("Fat", straight, false, (SpriteType.Fat, 0, 0)) }.ToList();
                // Bosses 1 to 3 share one sprite type, and the final boss is level 4. All of them
                // drop the same bonus prefab at rate 4.
                g.bossPrefabs = new[] { Boss("Boss 1", 1, SpriteType.Boss, bonus), Boss("Boss 2", 2, SpriteType.Boss, bonus), Boss("Boss 3", 3, SpriteType.Boss, bonus) }.ToList();
                g.finalBoss = Boss("Final boss", 4, SpriteType.Final_Boss, bonus);
            });

            // The game-over effect carries "up" and "down" sprite children.
            var gameOver = Effect("game over", "GAME OVER");
            Make("up", gameOver).AddComponent<SpriteRenderer>();
            Make("down", gameOver).AddComponent<SpriteRenderer>();
            var currentMusic = Prefab("currentMusic");
            Add<GUIText>(currentMusic);
            var effects = Make("Special effects");
            // MakeEffect finds these by prefab name, so each name here is the one game code must
            // pass to it.
            Add<SpecialEffectsBank>(effects, b => b.effects = new[] {
                Effect("explosion1"), Effect("explosion2"), Effect("explosionboss"), Effect("bonus"), Effect("warning boss"),
                Effect("score", ""), Effect("level up", ""), Effect("highscore char", "_"), gameOver, currentMusic });

            var musics = Make("Musics");
            Add<Musics>(musics);

            var star = Prefab("Star");
            Add<SpriteRenderer>(star);
            var background = Make("Background");
            Add<GenerateBackgroundScript>(background, b => b.prefab = star);

            var konami = Make("Konami code");
            Add<KonamiCodeScript>(konami);

            // Only these roots become active, so everything under the Prefabs root stays an
            // inactive template.
            Host.Activate(camera, bulletManager, player, gui, sprites, generator, effects, musics, background, konami, pause);
        }

        /// <summary>The credits: the backers' list, scrolled by the camera, then the next scene.</summary>
        public static void BuildCredits()
        {
            var camera = Make("Main Camera");
            Add<Camera>(camera);
            camera.transform.position = new Vector3(0, 0, -10);

            // Each backer entry is a text with a sprite child, instantiated by BackersListScript.
            var backer = Prefab("Backer");
            Add<TextMesh>(backer);
            Make("Sprite", backer).AddComponent<SpriteRenderer>();

            var credits = Make("Credits");
            Add<CreditsScript>(credits);
            var list = Make("List", credits);
            var backers = Make("Backers", list);
            // The list starts 3 units up, under Credits.
            backers.transform.position = new Vector3(0, 3, 0);
            Add<BackersListScript>(backers, b => b.backerPrefab = backer);

            var scrolling = Make("Scrolling");
            // The scrolling object moves down at 0.1 units a second.
            Add<LogicalScrollingScript>(scrolling, s => { s.direction = new Vector2(0, -1); s.speed = 0.1f; });

            // Only the camera, the credits and the scrolling object are activated here.
            Host.Activate(camera, credits, scrolling);
        }
    }
}
