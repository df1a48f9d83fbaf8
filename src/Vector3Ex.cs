using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public static class Vector3Ex
    {
        /// <summary>
        /// The world point at the middle of the main camera's view, at z 0.
        /// </summary>
        public static Vector3 CurrentMiddleScreen()
        {
            var middle = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
            middle.z = 0;
            return middle;
        }
    }
}
