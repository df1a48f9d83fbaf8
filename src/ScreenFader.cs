using System;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public enum FadeMode
    {
        FadeIn,
        FadeOut
    }

    /// <summary>
    /// Fades the whole screen from or to a color; creates its own object for each fade.
    /// </summary>
    public class ScreenFader : MonoBehaviour
    {
        Color color;
        float alpha;

        /// <summary>
        /// FadeOut covers the screen with <paramref name="color"/> in <paramref name="duration"/>
        /// seconds, FadeIn uncovers it; then <paramref name="callback"/> (which may be null) is called.
        /// With keepOnLoad the fader survives scene loads.
        /// </summary>
        public static void Fade(FadeMode mode, float duration, Color color, bool keepOnLoad, Action callback)
        {
            var fader = new GameObject("Screen fader").AddComponent<ScreenFader>();
            fader.color = color;
            if (keepOnLoad)
            {
                DontDestroyOnLoad(fader);
            }
            var from = mode == FadeMode.FadeOut ? 0 : 1;
            fader.StartCoroutine(Interpolators.Linear(from, 1 - from, duration, step => fader.alpha = step, callback));
        }

        void OnGUI()
        {
            GUI.color = new Color(color.r, color.g, color.b, alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
            GUI.color = Color.white;
        }
    }
}
