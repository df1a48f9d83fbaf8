/*
 * Plays background music across scenes: the first instance survives scene loads, and later ones
 * destroy themselves. Clips under the "musics/" resource folder are loaded once into a static
 * list. Songs play back to back in random order, each fading in over 5 seconds and out over its
 * last 5. A countdown on real time times them, so Time.timeScale does not affect it. NextSong,
 * PreviousSong, Pause, Resume and Stop give manual control, and currentMusic tells fade callbacks
 * whether their song is still the one playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public class Musics : MonoBehaviour
    {
        static string path = "musics/";

        public float TimeBetweenSongsInSeconds = 2;
        bool isPaused;
        [Range(0f, 1f)]
        public float volume = 1;

        /// <summary>
        /// Shared across instances and loaded only once, so a duplicate player never reloads it.
        /// </summary>
        private static List<KeyValuePair<string, AudioClip>> musics;

        static Musics instance;
        bool fadeInOut;

        AudioSource source;
        int currentMusic;
        GameObject currentSongDisplay;

        float previousRealTime;
        /// <summary>
        /// Seconds left in the current song. It stays negative until the first song starts, which
        /// makes the first Update start one.
        /// </summary>
        float goodOldTimer;


        void Awake()
        {
            if (instance != null)
            {
                if (instance != this)
                {
                    Debug.Log("MUSIC - Removing another instance of the player");
                    Destroy(gameObject);
                }
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(gameObject);

                if (musics == null)
                {
                    LoadMusicFromResources();

                    if (musics.Count == 0)
                    {
                        Debug.LogWarning("LOAD - No musics found... :(");
                        Debug.LogWarning("Shutting down music player.");
                        // Destroys only this component, leaving the persistent GameObject in
                        // place.
                        Destroy(this);
                    }
                }

                currentMusic = -1;

                // Reuses the AudioSource of this object, which survives scene loads with it.
                source = GetComponent<AudioSource>();
                if (source != null)
                {
                    Debug.Log("STOP");
                    source.Stop();
                }
                else
                {
                    gameObject.AddComponent<AudioSource>();
                    source = GetComponent<AudioSource>();
                }
            }

            // Because this is below 0, the first Update of the surviving player picks a random
            // song.
            goodOldTimer = -1;
        }

        void Update()
        {
            // Outside fades, the inspector volume is applied every frame, clamped to 0..1.
            volume = Mathf.Clamp(volume, 0f, 1f);
            if (source != null && !fadeInOut)
            {
                source.volume = volume;
            }
            

            if (goodOldTimer >= 0 && !isPaused)
            {
                // Paused time is skipped: previousRealTime does not advance while paused, and
                // Resume resets it so the gap is not subtracted.
                goodOldTimer -= (Time.realtimeSinceStartup - previousRealTime);
                previousRealTime = Time.realtimeSinceStartup;
            }
            // Fade out when the song is almost finish
            if (!fadeInOut && goodOldTimer >= 0 && goodOldTimer <= 5)
            {
                // fadeInOut becomes true in FadeOut, so this does not restart the fade on every
                // frame while it runs.
                FadeOut(5);
            }
            // come back with a new song when the old is finished
            if (goodOldTimer <= 0)
            {
                PlayRandomSong();
            }
        }

        void LoadMusicFromResources()
        {
            musics = new List<KeyValuePair<string, AudioClip>>();
            var loadedMusics = Resources.LoadAll<AudioClip>(path);

            Debug.Log("LOAD - " + loadedMusics.Length + " songs files found.");
            foreach (var clip in loadedMusics)
            {
                var name = clip.name;
                musics.Add(new KeyValuePair<string, AudioClip>(name, clip));
                Debug.Log("LOAD - Music found: " + name);
            }
        }
        
        public void NextSong()
        {
            if (musics.Count == 0)
            {
                return;
            }

            // From the initial index of -1 the first song is chosen; stepping past the end wraps
            // to 0.
            if (currentMusic < 0)
            {
                currentMusic = 0;
            }
            else
            {
                currentMusic++;
                if (currentMusic > musics.Count - 1)
                {
                    currentMusic = 0;
                }
            }
            PlaySong(currentMusic);
        }

        public void PreviousSong()
        {
            if (musics.Count == 0)
            {
                return;
            }

            // Mirror of NextSong: -1, or stepping below 0, goes to the last song.
            if (currentMusic < 0)
            {
                currentMusic = musics.Count - 1;
            }
            else
            {
                currentMusic--;
                if (currentMusic < 0)
                {
                    currentMusic = musics.Count - 1;
                }
            }
            PlaySong(currentMusic);
        }

        /// <summary>
        /// Pause, Resume and Stop use source, which Awake sets on the surviving instance.
        /// </summary>
        public void Pause()
        {
            isPaused = true;
            if (source.clip != null)
            {
                source.Pause();
            }
        }

        public void Resume()
        {
            isPaused = false;
            previousRealTime = Time.realtimeSinceStartup;
            if (source.clip != null)
            {
                source.Play();
            }
        }

        public void Stop()
        {
            if (source.clip != null)
            {
                source.Stop();
            }
        }

        void PlayRandomSong()
        {
            if (musics.Count == 0)
            {
                return;
            }

            var previousMusic = currentMusic;
            var newMusic = 0;
            // Up to ten draws to avoid repeating the current song; with a single clip, that clip
            // plays again.
            for (int i = 0; i < 10; ++i)
            {
                newMusic = UnityEngine.Random.Range(0, musics.Count);
                if (previousMusic != newMusic)
                {
                    break;
                }
            }
            PlaySong(newMusic);
        }

        void PlaySong(int index)
        {
            currentMusic = index;
            var music = musics[index];
            Debug.Log("MUSIC - Playing " + music.Key);

            if (currentSongDisplay != null)
            {
                Destroy(currentSongDisplay);
            }
            DisplayCurrentSong(music.Key);
            source.clip = music.Value;
            source.Play();

            previousRealTime = Time.realtimeSinceStartup;
            // Restarts the countdown at the clip's length in seconds.
            goodOldTimer = music.Value.length;

            FadeIn(5);
        }

        void DisplayCurrentSong(string songText)
        {
            currentSongDisplay = SpecialEffectsBank.MakeEffect("currentMusic", Vector3.zero, true);
            var gs = currentSongDisplay.GetComponent<GUIText>();
            if (gs != null)
            {
                gs.text = "♪ " + songText;
            }
        }

        void FadeIn(float duration)
        {
            if (source == null)
            {
                return;
            }
            fadeInOut = true;

            source.volume = 0;

            // The captured index stops an older song's fade from touching the volume once another
            // song starts. Its completion still ends the fading state and restores the full
            // volume.
            int fadeInIndex = currentMusic;
            StartCoroutine(Interpolators.Linear(0, volume, duration,
                (step) =>
                {
                    if (fadeInIndex == currentMusic)
                    {
                        source.volume = step;
                    }
                },
                () =>
                {
                    fadeInOut = false;
                    source.volume = volume;
                }));
        }

        void FadeOut(float duration)
        {
            if (source == null)
            {
                return;
            }
            fadeInOut = true;

            source.volume = volume;

            int fadeOutIndex = currentMusic;
            StartCoroutine(Interpolators.Linear(volume, 0, duration,
                (step) =>
                {
                    if (fadeOutIndex == currentMusic)
                    {
                        source.volume = step;
                    }
                },
                () =>
                {
                    // Ends the fading state either way, but silences the source only if the same
                    // song is still current.
                    fadeInOut = false;
                    if (fadeOutIndex == currentMusic)
                    {
                        source.volume = 0;
                    }
                }));
        }
    }
}
