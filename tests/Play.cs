// Test helpers: a fresh scene built through the example, input held over frames, and the score
// server's address on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Fenrirex.Shmupfest;
using Shmupfest.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Shmupfest.Tests
{
    public static class Play
    {
        public static int ServerPort;

        [ModuleInitializer]
        internal static void PointTheGameAtThisMachine()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SHMUPFEST_SERVER", "http://127.0.0.1:" + ServerPort);
        }

        /// <summary>An empty scene, empty PlayerPrefs, Normal difficulty, a fixed random seed.</summary>
        public static void Reset()
        {
            Host.Reset();
            PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "shmupfest-tests-prefs.json");
            Highscores.Clear();
            Configuration.Parameters = null;
            Screen.SetResolution(1024, 768, false);
            UnityEngine.Random.InitState(1);
            Scenes.Register();
        }

        /// <summary>The game scene; without waves the level holds only its boss.</summary>
        public static void Game(string difficulty = null, bool waves = true)
        {
            Reset();
            Scenes.BuildGame(difficulty);
            if (!waves)
            {
                Find<EnemyWaveGenerator>().wavesBaseCount = 0;
                Find<EnemyWaveGenerator>().wavesPerLevelBonusCount = 0;
            }
        }

        /// <summary>A clone of the scene's wave prefab of that name, its first enemy at the position.</summary>
        public static WaveScript Wave(string name, Vector2 position)
        {
            var wave = UnityEngine.Object.Instantiate(Find<EnemyWaveGenerator>().wavesPrefabs.Find(w => w.name == name));
            wave.transform.position = position;
            return wave;
        }

        /// <summary>A bonus dropped on the player, picked on the next frame.</summary>
        public static void PickBonus()
        {
            var bonus = UnityEngine.Object.Instantiate(Find<EnemyWaveGenerator>().BonusPrefab);
            bonus.transform.position = Find<PlayerScript>().transform.position;
            Frames(1);
        }

        public static Vector3 ViewCorner(float x, float y)
        {
            return Camera.main.ViewportToWorldPoint(new Vector3(x, y, 0));
        }

        public static void Frames(int count, params string[] held)
        {
            for (int i = 0; i < count; i++)
            {
                Input.Hold(held);
                Host.Frame();
            }
        }

        /// <summary>Runs frames until the condition holds; false when max frames go by first.</summary>
        public static bool Until(Func<bool> condition, int max, params string[] held)
        {
            for (int i = 0; i < max && !condition(); i++) Frames(1, held);
            return condition();
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public static bool Logged(string text)
        {
            return Host.Log.Exists(line => line.Contains(text));
        }
    }
}
