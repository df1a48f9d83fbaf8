/*
 * Base for scrollers. Each frame it advances by direction * currentSpeed * timeScale, moving its
 * own transform, adding to ScrollValue and exposing the step as ScrollFrameValue. Subclasses hook
 * in through AwakeMe, StartMe and UpdateMe, while Stop, Restart and Start(float) change only
 * currentSpeed.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public abstract class ScrollingScript : MonoBehaviour 
	{
		protected float currentSpeed = 0;

		public float speed = 0.05f;
		public Vector2 direction = new Vector2 (-1, 0);
		
		public Vector3 ScrollValue { get; protected set; }
		/// <summary>
		/// The step is per frame, not per second: speed 0.05 with direction (-1,0) moves 0.05 left
		/// each frame at timeScale 1.
		/// </summary>
		public Vector3 ScrollFrameValue { get; protected set; }
		
		protected abstract void AwakeMe();
		protected abstract void StartMe();
		protected abstract void UpdateMe();

		void Awake()
		{
			ScrollValue = Vector2.zero;
			currentSpeed = speed;
			AwakeMe();
		}

		void Start()
		{
			ScrollValue = Vector2.zero;
			currentSpeed = speed;
			StartMe();
		}
		
		void Update()
		{
			var finalSpeed = currentSpeed * Time.timeScale;
			// A zero speed or timeScale gives a zero step and skips UpdateMe for that frame.
			if(finalSpeed == 0)
			{
				ScrollFrameValue = Vector2.zero;
			}
			else
			{
				Vector3 value = new Vector3 (direction.x * finalSpeed,direction.y * finalSpeed, 0);
				ScrollFrameValue = value;
				ScrollValue += value;
				transform.Translate(value);
				UpdateMe();
			}
		}
		
		public void Stop()
		{
			currentSpeed = 0;
		}
		
		public void Restart()
		{
			currentSpeed = speed;
		}
		
		public void Start(float customSpeed)
		{
			currentSpeed = customSpeed;
		}
	}
}
