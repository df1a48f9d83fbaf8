/*
 * Draws random vectors and colors from Unity's Random, so the values follow whatever seed
 * Random.InitState set. Each component is drawn on its own with the float Range overload, which
 * can return either bound.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Random vectors and colors.
    /// </summary>
    public static class RandomEx
    {
        public static Vector2 GetVector2(float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(Random.Range(minX, maxX), Random.Range(minY, maxY));
        }

        public static Vector3 GetVector3(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            return new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ));
        }

        /// <summary>
        /// An opaque color.
        /// </summary>
        public static Color GetColor()
        {
            // The three-argument Color constructor sets alpha to 1, so only the hue varies.
            return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        }
    }
}
