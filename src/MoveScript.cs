/*
 * Moves an object at a constant velocity of direction * speed * speedModifier, handed to the
 * rigidbody in FixedUpdate, and also shifts it directly by each scroll step when a scroller
 * exists. The direction is not normalized, so its length scales the speed.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class MoveScript : MonoBehaviour
	{
		public float speed = 10.0f;
		public Vector2 direction = new Vector2 (-1, 0);
		protected Vector2 movement;
		protected float speedModifier = 1;

		void Update()
		{
			if(PlayerScript.Scrolling != null)
			{
				transform.Translate(PlayerScript.Scrolling.ScrollFrameValue);
			}

			if (direction == Vector2.zero)
			{
				movement = Vector2.zero;
			}
			else
			{
				movement = direction * (speed *speedModifier);
			}
		}

		void FixedUpdate ()
		{
			rigidbody2D.velocity = movement;
		}
	}
}
