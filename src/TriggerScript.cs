/*
 * Fires once when the object's position enters the scroller's trigger rectangle: it sends the
 * named message to receiver, and no error is raised if nothing handles it. It then destroys its
 * own object if asked; otherwise the triggered flag blocks repeats.
 */
using System;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class TriggerScript : MonoBehaviour 
	{
		public GameObject receiver;
		public string message;
		public bool destroyAfterTrigger = true;
		private bool triggered;

		void Start()
		{
			if(receiver == null || message == null)
			{
				Debug.LogWarning("Trigger with no receiver and/or not message won't do anything!");
			}
		}

		void Update()
		{
			// Only the x and y of the position are tested against the rectangle.
			var isTriggered = PlayerScript.Scrolling.Trigger.Contains(transform.position);

			if(isTriggered && !triggered)
			{
				triggered = true;
				if(receiver != null)
				{
					receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
				}

				if(destroyAfterTrigger)
				{
					Destroy(this.gameObject);
				}
			}
		}
	}
}
