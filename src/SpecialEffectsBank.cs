using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// The scene's effect prefabs (explosions, popups, texts), made by name.
    /// </summary>
    public class SpecialEffectsBank : MonoBehaviour
    {
        static SpecialEffectsBank instance;

        public GameObject[] effects;

        void Awake()
        {
            instance = this;
        }

        public static GameObject MakeEffect(string name, Vector3 position)
        {
            return MakeEffect(name, position, false);
        }

        /// <summary>
        /// Instantiates the effect prefab of that name at the position; with keepOnLoad the effect
        /// survives scene loads. Returns null when the scene has no such effect.
        /// </summary>
        public static GameObject MakeEffect(string name, Vector3 position, bool keepOnLoad)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SpecialEffectsBank>();
                if (instance == null)
                {
                    Debug.LogError("Missing SpecialEffectsBank in the scene!");
                    return null;
                }
            }

            foreach (var prefab in instance.effects)
            {
                if (prefab.name == name)
                {
                    var effect = Instantiate(prefab) as GameObject;
                    effect.transform.position = position;
                    if (keepOnLoad)
                    {
                        DontDestroyOnLoad(effect);
                    }
                    return effect;
                }
            }

            Debug.LogError("Missing effect " + name);
            return null;
        }
    }
}
