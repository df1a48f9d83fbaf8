using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Shakes the main camera; creates its own object when none is in the scene.
    /// </summary>
    public class CameraShaker : MonoBehaviour
    {
        float strength;
        float remaining;
        Vector3 offset;

        /// <summary>
        /// Moves the camera randomly up to <paramref name="strength"/> units for
        /// <paramref name="duration"/> seconds; a stronger or longer shake takes over.
        /// </summary>
        public static void ShakeCamera(float strength, float duration)
        {
            var shaker = FindObjectOfType<CameraShaker>();
            if (shaker == null)
            {
                shaker = new GameObject("Camera shaker").AddComponent<CameraShaker>();
            }
            shaker.strength = Mathf.Max(shaker.remaining > 0 ? shaker.strength : 0, strength);
            shaker.remaining = Mathf.Max(shaker.remaining, duration);
        }

        void Update()
        {
            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            remaining -= Time.deltaTime;
            var newOffset = remaining > 0 ? (Vector3)RandomEx.GetVector2(-strength, strength, -strength, strength) : Vector3.zero;
            camera.transform.position += newOffset - offset;
            offset = newOffset;
        }
    }
}
