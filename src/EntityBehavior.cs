/*
 * An asset describing a movement pattern: relative waypoints with pause, attack and speed
 * settings, plus a repeat count. GetPoints turns each offset into an absolute position by adding
 * it to the previous point, starting from the given position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	[System.Serializable]
	public class PatternPoint
	{
		/// <summary>
		/// Offset from the previous point, as a fraction of the screen size measured in GetPoints.
		/// </summary>
		public Vector2 distanceScreenPercent;
		public float pauseDuration;
		public bool attackOnPause;
		/// <summary>
		/// Multiplier on BehaviorScript.speed while the entity heads to this point.
		/// </summary>
		public float speedPercent = 1;
		public bool attackWhileMoving = true;
	}
	
	public class EntityBehavior : ScriptableObject 
	{
		public SpawnBorder spawnBorders;
		public PatternPoint[] points;
		/// <summary>
		/// BehaviorScript compares its pass count against this value; 0 and 1 both mean one pass.
		/// </summary>
		public int loopCount = 0;
		public bool followTheGuyBefore = true;
		
		public List<Vector2> GetPoints(Vector2 position, Vector3 currentScrolling)
		{
			var list = new List<Vector2>();
			var start = position;
			foreach(var point in points)
			{
				// Takes the top-right corner in world space, removes the scroll offset and doubles
				// the result, which gives the full view size when the unscrolled camera is centred
				// on the origin. For example, a corner of (8,5) with scroll (2,0) gives (12,10),
				// so an offset of (0.25,-0.1) adds (3,-1).
				var screenSize = ((Vector2)Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)) - (Vector2)currentScrolling);
				screenSize *= 2;

				Vector2 percent = new Vector3(point.distanceScreenPercent.x * screenSize.x, point.distanceScreenPercent.y * screenSize.y);
				var p = percent + start;
				list.Add(p);
				start = p;
			}
			return list;
		}
	}
}
