/*
 * Maps each SpriteType to a prefab set in the inspector, looked up through a static instance of
 * the component.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    [System.Serializable]
    public class SpritePrefab
    {
        public SpriteType type;
        public GameObject prefab;
    }

    // Associates SpriteType to Prefabs
    public class SpritePrefabs : MonoBehaviour
    {
        /// <summary>
        /// Set by the first component to wake, or found in the scene by the first call to Get.
        /// </summary>
        static SpritePrefabs instance;

        public SpritePrefab[] data;

        void Awake() {
            // Later copies leave the first instance in place.
            if (instance == null) {
                instance = this;

                if (data.Length == 0) {
                    Debug.LogError("Missing data for Sprite Prefabs!");
                }
            }
        }

        public static GameObject Get(SpriteType type) {

            if (instance == null) {

                // Falls back to a scene search when Get runs before any Awake has set the
                // instance.
                instance = FindObjectOfType<SpritePrefabs>();
                if (instance == null) {
                    Debug.LogError("Missing SpritePrefabs in the scene!");
                    return null;
                }

            }

            foreach (var spriteType in instance.data)
            {
                // The first entry with a matching type wins, so duplicates later in the array are
                // never returned.
                if (spriteType.type == type) {
                    return spriteType.prefab;
                }
            }

            Debug.LogError("Missing prefab for type "+ type);
            // Callers receive null when no entry matches the type.
            return null;
        }
    }
}
