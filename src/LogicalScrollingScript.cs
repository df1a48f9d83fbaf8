/*
 * A scroller that also moves the main camera by each scroll step and keeps a trigger rectangle
 * centred on the camera. The rectangle is the view enlarged by TriggerRectInPurcent and is
 * recomputed whenever that field changes; TriggerScript tests positions against it through
 * Trigger.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class LogicalScrollingScript : ScrollingScript 
	{
		public Vector2 TriggerRectInPurcent = new Vector2(0.1f, 0.25f);
		private Vector2 currentPurcent;
		private Rect triggerRect;

		protected override void AwakeMe ()
		{
			ComputeRect();
		}

		protected override void StartMe()
		{
		}

		protected override void UpdateMe()
		{
			// Runs only on frames with a nonzero step, so the camera and rectangle stay put while
			// scrolling is stopped.
			Camera.main.transform.Translate(ScrollFrameValue);
			
			if(currentPurcent != TriggerRectInPurcent)
			{
				ComputeRect();
			}
			// Setting center moves the rectangle and keeps its size.
			triggerRect.center = Camera.main.transform.position;
		}

		void ComputeRect()
		{
			currentPurcent = TriggerRectInPurcent;
			var cornerLeftBottom = Camera.main.ViewportToWorldPoint(new Vector3(0f,0f,0f));
			var cornerRightTop = Camera.main.ViewportToWorldPoint(new Vector3(1f,1f,0f));

			var width = cornerRightTop.x - cornerLeftBottom.x;
			var extraWidth = width * TriggerRectInPurcent.x;

			var height = cornerRightTop.y - cornerLeftBottom.y;
			// Width grows by the full x percent but height by only half the y percent: a 16x10
			// view with (0.1,0.25) gives 17.6 by 11.25.
			var extraHeight = height * TriggerRectInPurcent.y/2;
			
			triggerRect = new Rect(
				0, 0,
				width + extraWidth,
				height + extraHeight);
		}

		public Rect Trigger
		{
			get
			{
				return triggerRect;
			}
		}
	}
}
