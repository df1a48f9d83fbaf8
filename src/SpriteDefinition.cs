/*
 * Loads every sprite under a folder named after each SpriteType value from Resources and caches
 * them by type. The cache is built once on the first call and returned on every later call, with a
 * warning logged for types that have no sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    [System.Serializable]
    public class SpriteDefinition
    {
        /// <summary>
        /// Null until the first call to LoadSpritesFromResources.
        /// </summary>
        static Dictionary<SpriteType, List<SpriteDefinition>> spriteCache;

        public Sprite sprite;
        public string name;

        public SpriteType type;

        public static Dictionary<SpriteType, List<SpriteDefinition>> LoadSpritesFromResources()
        {
            if (spriteCache == null)
            {
                spriteCache = new Dictionary<SpriteType, List<SpriteDefinition>>();
                foreach (SpriteType val in Enum.GetValues(typeof(SpriteType)))
                {
                    // Every enum value gets an entry, even an empty list, so lookups by type find
                    // a key.
                    spriteCache[val] = LoadSpritesForType(val);

                    if (!spriteCache.ContainsKey(val) || spriteCache[val].Count == 0)
                    {
                        Debug.LogWarning("LOAD - No sprite for " + val);
                    }
                }
            }
            return spriteCache;
        }

        static List<SpriteDefinition> LoadSpritesForType(SpriteType type)
        {
            var retSd = new List<SpriteDefinition>();

            // SpriteType.Player maps to the folder sprites/player/ inside Resources.
            var path = "sprites/" + type.ToString().ToLower() + "/";
            var sprites = Resources.LoadAll<Sprite>(path);

            if (Configuration.DebugLoad)
                Debug.Log("LOAD - " + sprites.Length + " " + type + " sprites found in " + path);

            foreach (var sprite in sprites)
            {
                // Each sprite is wrapped with its own name and the type it was loaded for.
                SpriteDefinition sd = new SpriteDefinition();
                sd.sprite = sprite;
                sd.name = sprite.name;
                sd.type = type;
                retSd.Add(sd);

                if (Configuration.DebugLoad)
                    Debug.Log("LOAD - Sprite: " + sd.type + " - " + sd.name);
            }

            return retSd;
        }

    }
}
