/*
 * Fires shots on a cooldown, but only while the level set through SetPowerLevel lies within
 * minPowerLevel..maxPowerLevel. Attack spawns shotPrefab at the weapon and aims its MoveScript
 * along the weapon's right vector.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public class WeaponScript : MonoBehaviour
    {
        public Transform shotPrefab;
        public float shootingRate = 0.25f;
        public int minPowerLevel = 1;
        public int maxPowerLevel = 1;

        /// <summary>
        /// Mirrors CanAttack each frame, so its value can be read from outside.
        /// </summary>
        public bool canAttack;

        private int currentPowerLevel = 1;
        private float shootCooldown;

        void Start()
        {
            // The first shot is allowed after a quarter of the rate: 0.0625 s with the default of
            // 0.25.
            shootCooldown = shootingRate / 4;
        }

        void Update()
        {
            canAttack = CanAttack;
            if (shootCooldown > 0)
            {
                shootCooldown -= Time.deltaTime;
            }
        }

        public void Attack()
        {
            if (CanAttack)
            {
                shootCooldown = shootingRate;

                var shotTransform = Instantiate(shotPrefab) as Transform;
                shotTransform.position = transform.position;
                MoveScript move = shotTransform.gameObject.GetComponent<MoveScript>();
                if (move != null)
                {
                    move.direction = transform.right;
                    shotTransform.Rotate(0, 0, transform.rotation.eulerAngles.z);
                }
            }
        }

        public bool CanAttack
        {
            get
            {
                // With minPowerLevel 2 and maxPowerLevel 3, the weapon is silent at power 1 and at
                // power 4.
                bool powerLevelFit = (currentPowerLevel >= minPowerLevel
                && currentPowerLevel <= maxPowerLevel);
                return enabled && powerLevelFit && shootCooldown <= 0;
            }
        }

        public void SetPowerLevel(int powerLevel)
        {
            currentPowerLevel = powerLevel;
        }
    }
}
