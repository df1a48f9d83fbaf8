using System.Collections;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Flashes the whole screen; creates its own object for each flash.
    /// </summary>
    public class ScreenFlashs : MonoBehaviour
    {
        Color[] colors;
        int current;

        /// <summary>
        /// Cycles through <paramref name="colors"/>, one every <paramref name="interval"/> seconds,
        /// for <paramref name="duration"/> seconds.
        /// </summary>
        public static void Flash(float duration, float interval, Color[] colors)
        {
            var flash = new GameObject("Screen flash").AddComponent<ScreenFlashs>();
            flash.colors = colors;
            flash.StartCoroutine(flash.Run(duration, interval));
        }

        IEnumerator Run(float duration, float interval)
        {
            for (float elapsed = 0; elapsed < duration; elapsed += interval)
            {
                yield return new WaitForSeconds(interval);
                current = (current + 1) % colors.Length;
            }
            Destroy(gameObject);
        }

        void OnGUI()
        {
            GUI.color = colors[current];
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
            GUI.color = Color.white;
        }
    }
}
