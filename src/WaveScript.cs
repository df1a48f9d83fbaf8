/*
 * Defines a wave as a list of WaveElement slots. WaveScript builds one enemy child per slot that
 * has a prefab, wires in its BulletML pattern and movement behavior, and chains followers to
 * earlier enemies. After TriggerWave spawns the wave, Update runs a chain timer that keeps
 * ScoreOnDeathScript enabled while kills keep coming. Once every child is gone, it pays out the
 * chain and destroys the wave. EnemyWaveGenerator reads Difficulty to filter waves and
 * GetWaveBounds to space them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Fenrirex.BulletML;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// One enemy slot, placed at position relative to the wave. With followThePreviousGuy, its
    /// behavior follows the nearest earlier slot whose enemy had a BehaviorScript, or follows
    /// nothing if none did.
    /// </summary>
    [Serializable]
    public class WaveElement
    {
        public Vector2 position;
        public SpriteType type;
        public EntityBehavior behavior;
        public TextAsset bullteMLPattern;
        public bool followThePreviousGuy = false;
    }

    public class WaveScript : MonoBehaviour
    {
        public WaveElement[] elements;

        public float chainCooldown = 2.5f;
        int difficulty = -1;

        bool hasSpawned;
        EnemyScript[] enemies;

        ScoreOnDeathScript chainScore;
        bool chainStarted;
        int previousChildCount;
        float chainRemainingTime;
        Vector3 lastEnemyPosition;

        void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Runs only while enemies is null, so the call from Awake and any later calls build
            // the wave once.
            if (enemies == null)
            {
                BehaviorScript leaderScript = null;

                foreach (var wave in elements)
                {
                    var type = wave.type;
                    var prefab = SpritePrefabs.Get(type);
                    // Slots whose type has no prefab are skipped without an error.
                    if (prefab != null)
                    {
                        var enemy = Instantiate(prefab) as GameObject;
                        enemy.transform.parent = transform;

                        enemy.transform.localPosition = wave.position;

                        var bullmlSource = enemy.GetComponentInChildren<BulletSourceScript>();
                        if (bullmlSource != null)
                        {
                            bullmlSource.xmlFile = wave.bullteMLPattern;
                        }

                        var behaviorScript = enemy.GetComponentInChildren<BehaviorScript>();
                        if (behaviorScript != null)
                        {
                            behaviorScript.behavior = wave.behavior;
                            behaviorScript.guyImFollowing = wave.followThePreviousGuy ? leaderScript : null;

                            leaderScript = behaviorScript;
                        }
                    }
                }

                // Collects every EnemyScript below the wave, including any the prefab already
                // held.
                this.enemies = GetComponentsInChildren<EnemyScript>();

                hasSpawned = false;

                chainRemainingTime = chainCooldown;
                chainScore = GetComponent<ScoreOnDeathScript>();
                previousChildCount = transform.childCount;
            }
        }

        public int Difficulty
        {
            get
            {
                // Cached on first read, with -1 marking it unset. Two Small enemies and one Medium
                // give 1 + 1 + 5 = 7.
                if (difficulty < 0)
                {
                    difficulty = 0;
                    foreach (var wave in elements)
                    {
                        difficulty += EnemyWaveGenerator.DifficultyForType(wave.type);
                    }
                }
                return difficulty;
            }
        }

        public void TriggerWave(EnemyScript trigger)
        {
            hasSpawned = true;
            chainStarted = false;
            foreach( var e in enemies )
            {
                // The triggering enemy and any enemy already spawned are left alone.
                if(e!=trigger && !e.HasSpawned)
                {
                    e.Spawn(false);
                }
            }
        }

        void Update()
        {
            if(hasSpawned)
            {
                if(chainScore != null && chainScore.enabled)
                {
                    // Any change in child count, such as a destroyed enemy, starts the chain or
                    // restarts its cooldown. A gap longer than chainCooldown disables the chain
                    // score.
                    if(previousChildCount != transform.childCount)
                    {
                        chainStarted = true;
                        chainRemainingTime = chainCooldown;
                    }
                    if(chainStarted)
                    {
                        chainRemainingTime -= Time.deltaTime;
                        if(chainRemainingTime<0)
                        {
                            chainScore.enabled = false;
                        }
                    }
                }
                if (transform.childCount == 0)
                {
                    // move the wave to the last destroyed position
                    transform.position = lastEnemyPosition;
                    // The wave is moved before the chain score is consumed, so the object holding
                    // that score sits at the last enemy's position at that moment.
                    if(chainScore!=null && chainScore.enabled)
                    {
                        chainScore.ConsumePoints(1, Color.Lerp(Color.white, Color.blue, 0.5f), true);
                    }
                    Destroy(gameObject);
                }
            }

            previousChildCount = transform.childCount;

            // Records the position of the last enemy still alive, in array order; destroyed
            // enemies compare equal to null.
            if (enemies.Length > 0)
            {
                foreach (var e in enemies)
                {
                    if(e != null)
                    {
                        lastEnemyPosition = e.transform.position;
                    }
                }
            }
        }

        public Rect GetWaveBounds()
        {
            if (enemies == null || enemies.Length == 0)
            {
                return new Rect();
            }
            var enemyTransforms = (from e in enemies where e != null select e.transform.position).ToList();
            if (enemyTransforms.Count == 0)
            {
                return new Rect();
            }
            // Each side is inflated by 2. Enemies at x 10 and 14 and y -1 and 3 give Rect(8, -3,
            // 8, 8), and the generator places the next wave from its xMax of 16.
            return GetBounds(enemyTransforms, 2);
        }

        Rect GetBounds(List<Vector3> positions, float inflate)
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);

            foreach (var t in positions)
            {
                min.x = Mathf.Min(min.x, t.x);
                min.y = Mathf.Min(min.y, t.y);
                max.x = Mathf.Max(max.x, t.x);
                max.y = Mathf.Max(max.y, t.y);
            }

            return new Rect(min.x - inflate, min.y - inflate, max.x - min.x + 2 * inflate, max.y - min.y + 2 * inflate);
        }
    }
}
