/*
 * Tests a renderer's world bounds against the rectangle a camera sees, found by mapping the
 * viewport's corners into world space.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public static class RendererExtensions
    {
        /// <summary>
        /// True when the renderer's bounds overlap the camera's view.
        /// </summary>
        public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
        {
            var bounds = renderer.bounds;
            var bottomLeft = camera.ViewportToWorldPoint(Vector3.zero);
            var topRight = camera.ViewportToWorldPoint(Vector3.one);
            // Edges that just touch count as overlap, and z is never compared.
            return bounds.max.x >= bottomLeft.x && bounds.min.x <= topRight.x
                && bounds.max.y >= bottomLeft.y && bounds.min.y <= topRight.y;
        }
    }
}
