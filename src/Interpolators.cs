using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Coroutines that move a value over time.
    /// </summary>
    public static class Interpolators
    {
        /// <summary>
        /// Calls step each frame with the value going from <paramref name="from"/> to <paramref name="to"/>
        /// in <paramref name="duration"/> seconds, last with <paramref name="to"/>, then end (which may be null).
        /// </summary>
        public static IEnumerator Linear(float from, float to, float duration, Action<float> step, Action end)
        {
            for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
            {
                step(from + (to - from) * elapsed / duration);
                yield return null;
            }
            step(to);
            if (end != null)
            {
                end();
            }
        }
    }
}
