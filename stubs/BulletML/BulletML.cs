// Stand-in for the Fenrirex.BulletML Unity library. Plain: the pattern files are not interpreted; a
// source that is enabled and has a pattern fires one bullet straight left each second (more often
// as gameDifficulty grows), and a bullet flies at its speed.
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>One bullet's place and motion; X and Y place the bullet's object.</summary>
    public class Bullet
    {
        public float X, Y;
        public Vector2 Velocity;
    }

    /// <summary>The scene's bullet manager: the difficulty and the bullet prefab.</summary>
    public class BulletManagerScript : MonoBehaviour
    {
        public float gameDifficulty;
        public GameObject bulletPrefab;
    }

    /// <summary>Fires while enabled and given a pattern file.</summary>
    public class BulletSourceScript : MonoBehaviour
    {
        public TextAsset xmlFile;
        public float bulletSpeed = 4;
        private float cooldown = 1;

        void Update()
        {
            var manager = FindObjectOfType<BulletManagerScript>();
            if (xmlFile == null || manager == null || manager.bulletPrefab == null) return;
            cooldown -= Time.deltaTime * (1 + manager.gameDifficulty);
            if (cooldown > 0) return;
            cooldown = 1;
            var bullet = Instantiate(manager.bulletPrefab).GetComponent<BulletScript>();
            bullet.Bullet = new Bullet { X = transform.position.x, Y = transform.position.y, Velocity = new Vector2(-bulletSpeed, 0) };
            bullet.transform.position = transform.position;
        }
    }

    public class BulletScript : MonoBehaviour
    {
        public Bullet Bullet;

        void Update()
        {
            if (Bullet == null) return;
            Bullet.X += Bullet.Velocity.x * Time.deltaTime;
            Bullet.Y += Bullet.Velocity.y * Time.deltaTime;
            transform.position = new Vector3(Bullet.X, Bullet.Y, 0);
        }
    }
}
