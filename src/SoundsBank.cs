/*
 * Plays sound effects by name. The first call loads every AudioClip under Resources/sounds/ into a
 * dictionary that later calls reuse. Each sound plays once, at the main camera's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Sound effects from Resources/sounds/, played by name.
    /// </summary>
    public static class SoundsBank
    {
        static string path = "sounds/";
        static Dictionary<string, AudioClip> sounds;

        public static void PlaySound(string name)
        {
            if (sounds == null)
            {
                sounds = new Dictionary<string, AudioClip>();
                foreach (var clip in Resources.LoadAll<AudioClip>(path))
                {
                    // When two clips share a name, the one loaded last replaces the other.
                    sounds[clip.name] = clip;
                }
            }

            AudioClip sound;
            if (sounds.TryGetValue(name, out sound))
            {
                // Without a main camera, the sound plays at the world origin.
                AudioSource.PlayClipAtPoint(sound, Camera.main == null ? Vector3.zero : Camera.main.transform.position);
            }
            else
            {
                // An unknown name only logs a warning; nothing is thrown.
                Debug.LogWarning("Missing sound " + name);
            }
        }
    }
}
