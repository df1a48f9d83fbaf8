using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Coroutines that call an action after a delay in game time.
    /// </summary>
    public static class Timer
    {
        public static IEnumerator Start(float seconds, Action action)
        {
            return Start(seconds, false, action);
        }

        /// <summary>
        /// With repeat, the action comes again every <paramref name="seconds"/> until the owner is destroyed.
        /// </summary>
        public static IEnumerator Start(float seconds, bool repeat, Action action)
        {
            do
            {
                yield return new WaitForSeconds(seconds);
                action();
            }
            while (repeat);
        }
    }
}
