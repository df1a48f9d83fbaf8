/*
 * Finds bullet pattern XML assets under the resources folder, tags each with the sprite type named
 * in its file name, and hands out a random pattern for a type. Load fills the static cache once,
 * and later calls reuse it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Shmupfest {
  /// <summary>
  /// Loads Xml patterns
  /// </summary>
  public class FirePatterns {
    private static Dictionary<TextAsset, SpriteType> cacheXmlPatterns;

    private static string resourcesPath = "bullets/";

    /// <summary>
    /// Load all patterns from resources and cache them.
    /// </summary>
    public static Dictionary<TextAsset, SpriteType> Load() {
      if (cacheXmlPatterns != null) {
        return cacheXmlPatterns;
      }
      cacheXmlPatterns = new Dictionary<TextAsset, SpriteType>();
      var xmlBullets = Resources.LoadAll<TextAsset>(resourcesPath);
      foreach(var resource in xmlBullets) {
        // Assets whose name matches no type are left out of the cache.
        var spriteType = FilenameToType(resource.name);
        if (spriteType != null) {
          Debug.Log("LOAD: Pattern "+spriteType.Value+" -> "+resource.name);
          cacheXmlPatterns.Add(resource, spriteType.Value);
        }
      }
      return cacheXmlPatterns;
    }

    public static TextAsset RandomPattern(SpriteType type) {
      var xmlBullets = Load();
      var matchingBullets = xmlBullets.Where(p => p.Value == type).ToList();
      // Callers get null when no cached pattern has this type.
      if (matchingBullets.Count == 0) {
        return null;
      }
      var found = matchingBullets[Random.Range(0,matchingBullets.Count)];
      return found.Key;
    }

    private static SpriteType? FilenameToType(string filename) {
      // The first type in GetValues order whose name appears in the file name wins, ignoring case;
      // names starting with '[' never match.
      foreach (SpriteType spriteType in System.Enum.GetValues(typeof(SpriteType))) {
        if (filename.ToLower().Contains(spriteType.ToString().ToLower()) && !filename.StartsWith("[")) {
          return spriteType;
        }
      }
      return null;
    }
  }
}
