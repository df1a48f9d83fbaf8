/*
 * Keeps hit points for a player, enemy or boss. Start adds a bonus based on game difficulty.
 * Damage flashes the sprite red, then either hands removal to Destroyed listeners (or disables the
 * collider and destroys the object) or starts optional invincibility and raises Damaged. The
 * collision handlers apply contact damage on the player's side and shot damage from shots of
 * another tag.
 */
using System;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class HealthScript : MonoBehaviour
	{
		public event Action<int> Damaged;
		public event Action<HealthScript> Destroyed;
		
		public int hp = 1;
		public float HealthDifficultyBonusRatio = 1;
		public float invincibleTimeInSeconds;
		public bool IsInvincible { get; private set; }

		private int startHp;
		private float redBecauseOfHitCooldown;
		private const float redBecauseOfHitCooldownMax = 0.05f;
		
		void Start()
		{
			// The bonus is floored: hp 10, ratio 1 and difficulty 0.5 give 5 extra, so startHp is
			// 15.
			var bonusHp = (int)Mathf.Floor(hp * HealthDifficultyBonusRatio * EnemyWaveGenerator.GameDifficulty);
			startHp = hp + bonusHp; 
			hp = startHp;
		}

		void Update()
		{
			// Counts down the red hit flash and restores white when it runs out.
			if(redBecauseOfHitCooldown > 0)
			{
				redBecauseOfHitCooldown -= Time.deltaTime;
				if(redBecauseOfHitCooldown <= 0)
				{
					var sprite = GetComponentInChildren<SpriteRenderer>();
					if(sprite != null)
					{
						sprite.color = Color.white;
					}
				}
			}
		}

		public int StartHP
		{
			get
			{
				return startHp;
			}
		}

		public void Damage(int damageCount)
		{
			if(IsInvincible)
			{
				return;
			}
			
			hp -= damageCount;
			var bullet = GetComponentInChildren<SpriteRenderer>();
			if(bullet != null)
			{
				redBecauseOfHitCooldown = redBecauseOfHitCooldownMax;
				bullet.color = Color.red;
			}
			
			if(hp <= 0)
			{
				// Points are awarded before Destroyed fires.
				var score = GetComponent<ScoreOnDeathScript>();
				
				if(score != null)
				{
					score.ConsumePoints();
				}
				
				// A Destroyed subscriber takes over removal completely; without one, the object
				// disables its collider and goes away after 0.05 s.
				if(Destroyed != null)
				{
					Destroyed(this);
				}
				else
				{
					this.collider2D.enabled = false;
					Destroy(this.gameObject, 0.05F);
				}
			}
			else
			{
				// Invincibility starts only on hits the entity survives and ends through the
				// callback given to Timer.Start; Damage ignores all hits meanwhile, Kill included.
				if(invincibleTimeInSeconds > 0)
				{
					IsInvincible = true;
					StartCoroutine(Timer.Start(invincibleTimeInSeconds, () =>
					                             {
						IsInvincible = false;
					}));
				}
				
				if(Damaged != null)
				{
					Damaged(damageCount);
				}
			}
		}

		public void Kill()
		{
			Damage(hp);
		}

		public void Heal(int healed)
		{
			hp += healed;
			// Healing is capped at startHp and never goes below 0.
			hp = Mathf.RoundToInt(Mathf.Clamp(hp, 0, startHp));
		}

		public void HealAll()
		{
			hp = startHp;
		}

		void OnCollisionEnter2D(Collision2D otherCollider)
		{
			// Only the player's HealthScript reacts to contact: touching an enemy costs the player
			// 1 and kills the enemy, and touching a boss costs the player 1 and the boss 10.
			var player = gameObject.GetComponent<PlayerScript>();

			if(player != null)
			{
				var enemyScript = otherCollider.gameObject.GetComponent<EnemyScript>();
				if(enemyScript != null)
				{
					player.health.Damage(1);
					enemyScript.Health.Kill();
				}

				var bossScript = otherCollider.gameObject.GetComponent<BossScript>();
				if(bossScript != null)
				{
					player.health.Damage(1);
					bossScript.Health.Damage(10);					
				}
			}
		}
		
		void OnTriggerEnter2D(Collider2D otherCollider)
		{
			var shot = otherCollider.gameObject.GetComponent<ShotScript>();
			
			if(shot != null)
			{
				// Shots with the same tag as this object pass through, and a shot is destroyed
				// only when it deals damage.
				if(shot.tag != this.gameObject.tag)
				{
					Damage(shot.damage);						
					Destroy(shot.gameObject);
				}
			}
		}
	}
}
