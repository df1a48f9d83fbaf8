/*
 * Moves an entity along a chain of world-space waypoints and switches its bullet source on and off
 * as it goes. The waypoints come either from its EntityBehavior pattern or from a copy of another
 * BehaviorScript's points; on the first pass that copy is preceded by the leader's current
 * position. Each frame, Update runs in this order: tick any pause, compute a velocity toward the
 * current target, shift every point by the scroll step and check for arrival, then sync shooting.
 * FixedUpdate hands the velocity to the rigidbody. After the last point, the path is rebuilt by
 * Reset until the pass count reaches behavior.loopCount, and then IsEnded is set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	[RequireComponent(typeof(Fenrirex.BulletML.BulletSourceScript))]
	public class BehaviorScript : MonoBehaviour 
	{
		/// <summary>
		/// Source of the pattern points and the repeat count; OntNextPoint and UpdatePause read it
		/// even while this entity follows a leader.
		/// </summary>
		public EntityBehavior behavior;
		public bool IsEnded { get; private set;}
		/// <summary>
		/// When set, the path is copied from this leader's worldPoints instead of being computed
		/// from behavior.
		/// </summary>
		public BehaviorScript guyImFollowing;
		/// <summary>
		/// Completed passes through worldPoints. Reset leaves it untouched, so it keeps growing
		/// across loops until UpdatePause compares it with behavior.loopCount.
		/// </summary>
		private int loopCount;
		public float speed = 10;
		float speedModifier = 1;
		const float minDistanceToPoint = 0.2f;

		// used by others
		Fenrirex.BulletML.BulletSourceScript bulletML;
		Vector3 startPosition;
		List<Vector2> worldPoints;
		/// <summary>
		/// Index into worldPoints of the current target; it reaches worldPoints.Count once a pass
		/// is finished.
		/// </summary>
		int currentWorldPointIndex;
		/// <summary>
		/// Count of leading worldPoints that come from leaders rather than from behavior.points,
		/// and it adds up along a chain. If A has its own pattern, B follows A and C follows B,
		/// then A has 0, B has 1 (A's position) and C has 1 + 1 = 2.
		/// </summary>
		int followPointsCount;
		
		// private
		Vector2 currentTarget;
		/// <summary>
		/// Pattern point being approached, or null while the entity travels through leader-derived
		/// points.
		/// </summary>
		PatternPoint currentPoint;
		Vector2 movement;
		bool attack;
		/// <summary>
		/// Seconds left to wait at the point just reached; while it is positive, the velocity is
		/// zero and no new arrival is checked.
		/// </summary>
		float pauseTime;
		/// <summary>
		/// Cleared when there is no bullet source or it has no XML file, so UpdateAttack then never
		/// changes the source.
		/// </summary>
		bool enableShooting;
		TextAsset specificBulletML;
		
		void Start()
		{
			if(behavior == null)
			{
				UnityEngine.Debug.LogError(this + " missing EntityBehavior!");
			}
			
			bulletML = GetComponent<Fenrirex.BulletML.BulletSourceScript>();		
			enableShooting = true;

			if(bulletML == null || bulletML.xmlFile == null)
			{
				enableShooting = false;
			}
			
			loopCount = Mathf.Max(loopCount, 1);
			
			IsEnded = false;
			loopCount = 0;
			followPointsCount = 0;
			
			// Reset must run here because Update reads worldPoints and currentTarget from the
			// first frame on.
			Reset();
		}
		
		public void Reset()
		{
			attack = false;
			movement = Vector2.zero;
			
			// Points are built before OntNextPoint because it reads
			// worldPoints[currentWorldPointIndex].
			ResetPoints();
			
			OntNextPoint();
		}

		void ResetPoints()
		{
			// Scroll distance so far, or zero with no scroller; GetPoints subtracts it when it
			// measures the screen.
			Vector3 currentScrolling = PlayerScript.Scrolling == null ? Vector3.zero : PlayerScript.Scrolling.ScrollValue;
			
			// Offsets are chained from where the entity stands now, so every loop starts again
			// from its current position.
			startPosition = transform.position;
			
			if(worldPoints != null)
			{
				worldPoints.Clear(); worldPoints = null;
			}
			worldPoints = new List<Vector2>();
			
			followPointsCount = 0;
			// The leader's live position is prepended only on the first pass; later loops just
			// replay the leader's path.
			if(loopCount == 0 && guyImFollowing != null)
			{
				worldPoints.Add(guyImFollowing.transform.position);
				followPointsCount = 1;
			}

			if(guyImFollowing == null)
			{
				if(behavior == null)
				{
					UnityEngine.Debug.LogError("No pattern and no one to follow... there's something wrong!");
				}
				else
				{
					worldPoints.AddRange(behavior.GetPoints(startPosition, currentScrolling));
				}				
			}
			else
			{
				if(guyImFollowing.worldPoints == null)
				{
					// A leader that has not run Start yet has no points, so resetting it builds
					// them before they are copied. Vector2 is a struct, so the copies scroll
					// independently of the leader's list.
					guyImFollowing.Reset();
				}
				
				worldPoints.AddRange(guyImFollowing.worldPoints);
				followPointsCount += guyImFollowing.followPointsCount;
			}

			currentWorldPointIndex = 0;
		}
		
		void Update()
		{	
			// The pause is ticked first, so when it ends this frame UpdateMove already steers
			// toward the next point.
			if(pauseTime > 0)
			{
				UpdatePause();
			}

			UpdateMove();
			
			UpdatePoints();
			
			UpdateAttack();
		}
		
		void UpdatePoints()
		{
			// compensate sliding
			currentTarget += (Vector2)PlayerScript.Scrolling.ScrollFrameValue;
			// Every stored point moves by this frame's scroll step, the same shift UpdateMove
			// gives the entity itself, so the path travels with the scrolling view.
			for(int i = 0; i < worldPoints.Count;++i)
			{
				worldPoints[i] += (Vector2)PlayerScript.Scrolling.ScrollFrameValue;
			}
			
			if(pauseTime <= 0 && currentWorldPointIndex < worldPoints.Count)
			{
				var dis = Vector2.Distance(currentTarget, transform.position);
				// On arrival, a pattern point starts a pause, while a leader point is passed
				// straight through.
				if(dis <= minDistanceToPoint)
				{
					if(currentPoint != null)
					{
						// Even a zero pauseDuration becomes 0.01 s, so the move to the next index
						// always goes through UpdatePause, which also handles the end of a loop.
						pauseTime = Mathf.Max(0.01f, currentPoint.pauseDuration);
						attack = currentPoint.attackOnPause;
					}
					else
					{
						pauseTime = 0;
						attack = false;
						currentWorldPointIndex += 1;
						OntNextPoint();
					}
				}
			}
		}		
		
		void UpdatePause()
		{
			pauseTime -= Time.deltaTime;
			if(pauseTime <= 0)
			{
				pauseTime = 0;
				currentWorldPointIndex +=1;
				if(currentWorldPointIndex >= worldPoints.Count)
				{
					loopCount += 1;
					// With behavior.loopCount 3, the passes run at loopCount 0, 1 and 2, and the
					// entity ends after the third; values of 0 or 1 both give a single pass.
					if(loopCount < behavior.loopCount)
					{
						Reset();
					}
					else
					{
						IsEnded = true;
					}
				}
				else
				{
					OntNextPoint();
				}
			}
		}
		
		void OntNextPoint()
		{			
			currentTarget = worldPoints[currentWorldPointIndex];
			
			// Maps the path index to the behavior's own points: with followPointsCount 2, index 3
			// selects behavior.points[1].
			var indexOfMyPoint = currentWorldPointIndex - followPointsCount;
			if(indexOfMyPoint >= 0 && indexOfMyPoint < behavior.points.Length)
			{
				currentPoint = behavior.points[indexOfMyPoint];
				attack = currentPoint.attackWhileMoving;
				speedModifier = currentPoint.speedPercent;
			}
			else
			{
				currentPoint = null;
				attack = false;
				speedModifier = 1;
				if(guyImFollowing != null)
				{
					// On leader points, the follower takes on the leader's current speed modifier
					// so the two keep pace.
					speedModifier = guyImFollowing.speedModifier;
				}
			}
		}
		
		void UpdateAttack()
		{
			if(bulletML == null || enableShooting == false) return;
			
			// The enabled flag is written only when it differs from the wanted state.
			if(attack != bulletML.enabled)
			{
				bulletML.enabled = attack;
			}
		}
		
		void UpdateMove()
		{
			// The scroll shift is applied to the transform directly, on top of the rigidbody
			// velocity.
			transform.Translate(PlayerScript.Scrolling.ScrollFrameValue);

			movement = Vector2.zero;
			
			if (pauseTime <= 0 )
			{
				if(currentWorldPointIndex < worldPoints.Count)
				{
					currentTarget = worldPoints[currentWorldPointIndex];					
					// For example, a target offset of (3,4) with speed 10 and modifier 0.5
					// normalizes to (0.6,0.8), giving a movement of (3,4) units per second.
					var m = Vector3.Normalize(currentTarget - (Vector2)transform.position);
					movement = new Vector2(m.x * (speed * speedModifier), m.y * (speed * speedModifier));
				}
				else
				{
					IsEnded = true;
				}
			}
		}
		
		void FixedUpdate()
		{
			rigidbody2D.velocity = movement;
		}
	}
}
