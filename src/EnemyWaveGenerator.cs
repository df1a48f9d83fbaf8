/*
 * Builds each level ahead of the scrolling camera: a run of randomly chosen enemy waves laid along
 * the x axis, then a boss and a trigger for its warning. After the first level, new levels come
 * only from BossDestroyed, which levels up, raises the shared BulletML difficulty and generates
 * again. lastSpawnPosition is the shared cursor that waves and the boss advance and BossDestroyed
 * resets. level, run and bossCount together decide how many waves a level gets and which boss ends
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fenrirex.BulletML;

namespace Fenrirex.Shmupfest
{
    public class EnemyWaveGenerator : MonoBehaviour
    {
        public GameObject BonusPrefab;
        public bool debugMode = false;

        public int wavesBaseCount = 10;
        public int wavesPerLevelBonusCount = 10;
        public int wavesDifficultyRatio = 20;
        public int bonusForEnemiesRatio = 10;
        public float difficultyBonusAfterBoss = .05f;
        public float bossScreenDistance = 2.5f;
        public float spaceBetweenWaves = 5f;

        public List<WaveScript> wavesPrefabs;
        public List<BossScript> bossPrefabs;
        public BossScript finalBoss;

        /// <summary>
        /// level counts from 1 across all runs and never resets. run starts at 1 and grows each
        /// time bossCount more levels have passed.
        /// </summary>
        private int level, killCount;
        /// <summary>
        /// Number of levels per run: one for each entry of bossPrefabs, plus the final boss.
        /// </summary>
        private int bossCount;
        private int warpZoneCount;
        /// <summary>
        /// wavesCount numbers the waves within the current level and is reset once its boss is
        /// built. wavesTotalCount keeps growing for the whole game.
        /// </summary>
        private int wavesCount;
        private int wavesTotalCount;
        private int run = 1;
        private Vector2 screenSizeInWorld, lastSpawnPosition, lastBossPosition;
        private PlayerScript player;

        /// <summary>
        /// Cached lookup shared by all generators. A destroyed manager compares equal to null under
        /// Unity's equality, so a new scene repeats the lookup. With no BulletManagerScript, the
        /// getter returns 0 and the setter does nothing.
        /// </summary>
        private static BulletManagerScript bulletml;
        public static float GameDifficulty {
            get {
                var value = 0f;
                if (bulletml == null) {
                    bulletml = FindObjectOfType<BulletManagerScript>();
                }
                if (bulletml != null) {
                    value = bulletml.gameDifficulty;
                }
                return value;
            }
            set {
                if (bulletml == null) {
                    bulletml = FindObjectOfType<BulletManagerScript>();
                }
                if (bulletml != null) {
                    bulletml.gameDifficulty = value;
                    Debug.Log("NEW Game difficulty " + GameDifficulty);
                }
            }
        }
        public GameObject konamiCodeShip;

        /// <summary>
        /// Weight of one enemy of the given type. It is used both to sum a wave's difficulty and to
        /// rank enemy types; any type not listed, such as Boss, weighs 0.
        /// </summary>
        public static int DifficultyForType(SpriteType type)
        {
            switch (type)
            {
                case SpriteType.Small:
                    return 1;
                case SpriteType.Medium:
                    return 5;
                case SpriteType.Large:
                    return 15;
                case SpriteType.Fat:
                    return 30;
            }

            return 0;
        }

        void Awake()
        {
            if (wavesPrefabs == null || wavesPrefabs.Count < 1)
            {
                Debug.LogError("Not enough data (prefabs, points, etc) for the enemy generator!");
            }

            if (bossPrefabs == null || bossPrefabs.Count < 1)
            {
                Debug.LogError("Bosses ?!");
            }

            if (finalBoss == null)
            {
                Debug.LogError("Final Boss ?!");
            }

            if (BonusPrefab == null)
            {
                Debug.LogError("Missing BonusPrefab prefab.");
            }

            if (konamiCodeShip == null)
            {
                Debug.LogError("Missing WarpZone prefab.");
            }

            player = FindObjectOfType<PlayerScript>();
        }

        void Start()
        {
            // The x of this point is the world x of the viewport's right edge, and boss placement
            // uses it as the screen unit.
            screenSizeInWorld = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
            // The first wave starts one viewport width past the right edge (viewport x = 2), with
            // y forced to 0.
            lastSpawnPosition = (Vector2)Camera.main.ViewportToWorldPoint(new Vector3(2, 0, 0));
            lastSpawnPosition.y = 0;


            bossCount = bossPrefabs.Count + 1;
            if (debugMode)
            {
                Debug.Log("BOSS COUNT: " + bossCount);
            }

            run = 1;
            level = 0;
            // LevelUp runs before GenerateWave so the first level is generated as level 1.
            LevelUp();

            GenerateWave();
        }

        private void GenerateWave()
        {
            StartCoroutine(GenerateWavesInBackground());
        }

        private void LevelUp()
        {
            level++;

            // Changing level at the beginning of the next level after display is enough
            StartCoroutine(Timer.Start(2, () =>
            {
                // Runs two seconds after LevelUp and reads the level field at that time, not a
                // copy taken now.
                GUIScript.SetLevel(level);
                var levelUp = SpecialEffectsBank.MakeEffect("level up", Vector3Ex.CurrentMiddleScreen());
                var levelText = levelUp.GetComponent<TextMesh>();
                if (levelText != null)
                {
                    levelText.text = "LEVEL " + level;
                }
            }));

            // With 3 boss prefabs bossCount is 4, so the run advances at levels 5, 9, 13. The
            // boss kill that triggers this adds difficultyBonusAfterBoss, so the net change at a
            // run boundary is minus one bonus.
            if (bossCount > 0 && level > 1 && (level - 1) % bossCount == 0)
            {
                run++;
                GameDifficulty -= 2 * difficultyBonusAfterBoss;

                Debug.Log("RUN " + run);
            }

            Debug.Log("LEVEL: " + level + " RUN " + run);
        }

        private IEnumerator GenerateWavesInBackground()
        {
            var levelObject = new GameObject("Level " + level);
            levelObject.transform.parent = this.transform;

            // max difficulty
            int maxDifficulty = 0;
            // The cap on a wave's summed difficulty is 1, 5, 15 and 30 for levels 1 to 4, then 300
            // from level 5 on in every run, since level never resets. It is then scaled by
            // GameDifficulty and truncated: at level 3 with difficulty 0.1, the cap is 15 +
            // (int)1.5 = 16.
            if (level >= 1)
            {
                maxDifficulty = DifficultyForType(SpriteType.Small);
            }
            if (level >= 2)
            {
                maxDifficulty = DifficultyForType(SpriteType.Medium);
            }
            if (level >= 3)
            {
                maxDifficulty = DifficultyForType(SpriteType.Large);
            }
            if (level >= 4)
            {
                maxDifficulty = DifficultyForType(SpriteType.Fat);
            }
            if (level >= 5)
            {
                maxDifficulty = 10 * DifficultyForType(SpriteType.Fat);
            }

            maxDifficulty = maxDifficulty + (int)(maxDifficulty * GameDifficulty);

            List<WaveScript> availableWaves = new List<WaveScript>();
            foreach (var w in wavesPrefabs)
            {
                if (w.Difficulty <= maxDifficulty)
                {
                    availableWaves.Add(w);
                }
            }
            // With no eligible wave the coroutine stops here, so neither waves nor a boss are
            // built for this level.
            if (availableWaves.Count == 0)
            {
                Debug.LogError("Can't find any matching waves?!");
                yield break;
            }
            // Bonus waves depend on the level within the current run. With bossCount 4 and both
            // counts at their default of 10, level 1 gives 10 + 10 = 20 waves and level 4 gives
            // 50. Level 5, the first of run 2, is back to 20.
            int wavesBonus = (level - bossCount * (run - 1)) * wavesPerLevelBonusCount;
            int wavesToGenerate = wavesBaseCount + wavesBonus;
            for (int i = 0; i < wavesToGenerate; ++i)
            {
                wavesCount++;
                wavesTotalCount++;
                int index = UnityEngine.Random.Range(0, availableWaves.Count);
                var waveModel = availableWaves[index];
                var wave = Instantiate(waveModel.gameObject) as GameObject;
                wave.name = "Wave " + wavesCount + " (" + waveModel.name + ")";
                wave.transform.parent = levelObject.transform;

                // Only x changes to be able to scroll with the screen
                lastSpawnPosition.y = 0;
                wave.transform.position = (Vector3)lastSpawnPosition;

                WaveScript waveScript = wave.GetComponent<WaveScript>();
                // Initialize builds the enemies only while they are still missing. So this call
                // does nothing after Awake, and it ensures the enemies exist before they are read
                // below.
                waveScript.Initialize();

                var highestType = SpriteType.Small;
                foreach (EnemyScript enemy in waveScript.GetComponentsInChildren<EnemyScript>())
                {
                    enemy.Health.Destroyed += EnemyDestroyed;

                    enemy.ApplySprite(RandomSprite(enemy.definition.type));

                    // highest type
                    if (DifficultyForType(highestType) < DifficultyForType(enemy.definition.type))
                    {
                        highestType = enemy.definition.type;
                    }
                }

                // Bounds are taken after the wave is placed, so they are in world space. The next
                // wave starts past their right edge plus the gap.
                var waveRect = waveScript.GetWaveBounds();
                var space = spaceBetweenWaves;
                // With this option, a wave whose strongest enemy is Small uses half the gap and
                // one whose strongest is Medium uses two thirds: 2.5 or about 3.33 with the
                // default of 5.
                if (Configuration.Parameters.reduceSpaceForSmall)
                {
                    switch (highestType)
                    {
                        case SpriteType.Small:
                            space =  space / 2;
                            break;
                        case SpriteType.Medium:
                            space = 2 * space / 3;
                            break;
                    }
                }
                lastSpawnPosition = new Vector2(waveRect.xMax + space, 0);
            }
            Debug.Log("GENERATED " + wavesCount + " waves (Total: " + wavesTotalCount + ")");

            // Boss index within the run, from 1 to bossCount. For example, level 6 with bossCount
            // 4 falls in run 2 and gets boss 2.
            int bossLevel = level - (run - 1) * bossCount;
            // CreateBoss sets lastBossPosition, so the warning trigger must be placed after this
            // call.
            var boss = CreateBoss(bossLevel);
            boss.transform.parent = levelObject.transform;
            var triggerGo = new GameObject("Trigger boss warning");
            triggerGo.transform.parent = levelObject.transform;
            triggerGo.transform.position = (Vector3)lastBossPosition;
            var trigger = triggerGo.AddComponent<TriggerScript>();
            trigger.receiver = gameObject;
            trigger.message = "TriggerWarning";
            
            Debug.Log("GENERATED BOSS " + bossLevel + "/" + bossCount);

            wavesCount = 0;
            // All the work above runs at once inside StartCoroutine, before this first yield.
            yield return null;
        }

        private SpriteDefinition RandomSprite(SpriteType type)
        {
            // Calls LoadSpritesFromResources on each use and returns null when the type has no
            // sprites.
            var sprites = SpriteDefinition.LoadSpritesFromResources();
            var availableSprites = sprites[type];
            if ( availableSprites.Count > 0 )
            {
                return availableSprites[Random.Range(0, availableSprites.Count)];
            }
            return null;
        }

        GameObject GenerateBonus()
        {
            var bonus = Instantiate(BonusPrefab) as GameObject;
            bonus.SetActive(false);
            return bonus;
        }

        GameObject CreateBoss(int level)
        {
            // Valid levels are 1 to bossCount. The last one gets finalBoss and the others get
            // bossPrefabs[level - 1].
            if(level <= 0 || level > bossCount)
            {
                Debug.LogError("Cannot generate boss for level " + level + ". Required: level >= 1 && level <= " + bossCount);
                return null;
            }

            SpriteType bossType = SpriteType.Boss;
            BossScript bossPrefab = null;
            if (level == bossCount)
            {
                bossType = SpriteType.Final_Boss;
                bossPrefab = finalBoss;
                Debug.Log("FINAL BOSS! PREPARE TO DIE YOU FOOL");
            }
            else
            {
                bossType = SpriteType.Boss;
                bossPrefab = bossPrefabs[level - 1];
            }
            if (bossPrefab == null)
            {
                Debug.LogError("No boss prefab found for level " + level + "... :(");
            }

            var definition = RandomSprite(bossType);
            float newSpawnPositionOffsetX = 2 * definition.sprite.bounds.size.x;

            // The warning trigger sits one screen unit past the cursor. The boss sits
            // bossScreenDistance screen units past it, plus twice its sprite width. With a screen
            // x of 8, the trigger is 8 past the cursor and the boss 20 plus twice its width.
            lastBossPosition = lastSpawnPosition + new Vector2(screenSizeInWorld.x, 0);

            lastSpawnPosition += new Vector2(bossScreenDistance * screenSizeInWorld.x, 0);
            lastSpawnPosition.x += newSpawnPositionOffsetX;
            lastSpawnPosition.y = 0;

            var boss = Instantiate(bossPrefab.gameObject) as GameObject;
            boss.transform.position = (Vector3)lastSpawnPosition;
            var sr = boss.GetComponentInChildren<SpriteRenderer>();
            if (sr==null)
            {
                Debug.LogError("Missing SpriteRenderer on " + boss + "!");
            }

            if (definition == null || definition.sprite == null)
            {
                Debug.LogError("Missing SpriteDefinition for " + bossType + "!");
            }

            sr.sprite = definition.sprite;
            var enemyScript = boss.GetComponent<EnemyScript>();
            if (enemyScript != null)
            {
                enemyScript.definition = definition;
            }

            var bossScript = boss.GetComponent<BossScript>();
            bossScript.OnObliteration += BossDestroyed;

            return boss;
        }

        public void KonamiCode()
        {
            warpZoneCount++;

            SoundsBank.PlaySound("warpzone");
            var go = Instantiate(konamiCodeShip) as GameObject;
            // Spawns just beyond the right edge at mid-height. z is reset because
            // ViewportToWorldPoint with z 0 returns a point on the camera's plane.
            Vector3 spawnPosition = Camera.main.ViewportToWorldPoint(new Vector3(1.2f, 0.5f, 0));
            spawnPosition.z = 0;
            go.transform.position = spawnPosition;
            var sr = go.GetComponentInChildren<SpriteRenderer>();
            if (sr != null)
            {
                var definition = RandomSprite(SpriteType.Warpzone);
                if (definition != null)
                {
                    sr.sprite = definition.sprite;
                }
            }

            var scoreOnDeath = go.GetComponent<ScoreOnDeathScript>();
            if (scoreOnDeath != null)
            {
                // Each warp pays less than the one before: a value of 900 gives 900, then 450,
                // then 300.
                scoreOnDeath.value /= warpZoneCount;
            }
        }

        void EnemyDestroyed(HealthScript health)
        {
            
            // A bonus drops every ratio kills, computed with integer math. With a base of 10,
            // power 1 gives 15, power 2 gives 20 and power 3 gives 25. At power 1 or less with no
            // bonus in the scene, ratio falls to 5. A base below 2 can make ratio 0, and the
            // modulo then throws.
            int ratio = bonusForEnemiesRatio + bonusForEnemiesRatio * player.WeaponPowerLevel / 2;
            if (player.WeaponPowerLevel <= 1 && FindObjectOfType<BonusScript>() == null)
            {
                ratio = bonusForEnemiesRatio / 2;
            }
            killCount++;
            if (killCount > 0 && killCount % ratio == 0)
            {
                var bonus = GenerateBonus();
                bonus.transform.position = health.transform.position;
                bonus.SetActive(true);
            }
        }

        void BossDestroyed()
        {
            // Restarts the cursor half a viewport beyond the right edge at kill time. LevelUp must
            // run before the difficulty bonus and GenerateWave, since generation reads the new
            // level, run and difficulty.
            lastSpawnPosition = (Vector2)Camera.main.ViewportToWorldPoint(new Vector3(1.5f, 0, 0));
            lastSpawnPosition.y = 0;
            LevelUp();
            GameDifficulty += difficultyBonusAfterBoss;
            GenerateWave();
        }

        public void TriggerWarning()
        {
            // Target of the trigger message set up in GenerateWavesInBackground. It shows the
            // warning at the trigger's position.
            SpecialEffectsBank.MakeEffect("warning boss", lastBossPosition);
        }
    }
}
