/*
 * Limits a shot's lifetime. When the shot carries a BulletScript, it also shifts the BulletML
 * bullet by the scroll's per-frame offset each frame, so the shot moves along with the scrolling
 * screen.
 */
using UnityEngine;
using Fenrirex.BulletML;

namespace Fenrirex.Shmupfest
{
    public class ShotScript : MonoBehaviour
    {
        private BulletScript bulletScript;
        public int damage = 1;
        public float timeToLiveInSeconds = 10;

        void Start()
        {
            bulletScript = this.GetComponent<BulletScript>();
            Destroy(gameObject, timeToLiveInSeconds);
        }

        void Update()
        {
            if (bulletScript != null && PlayerScript.Scrolling != null)
            {
                bulletScript.Bullet.X += PlayerScript.Scrolling.ScrollFrameValue.x;
                bulletScript.Bullet.Y += PlayerScript.Scrolling.ScrollFrameValue.y;
            }
        }
          
    }

}
