/*
 * Scatters count copies of prefab as children across a region screenCount view-widths wide,
 * starting at the bottom left of the view, each scaled and given a random tint. Each position is
 * retried up to count * 3 times to keep it apart from the objects already placed; if no try fits,
 * the last random point is used anyway.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class GenerateBackgroundScript : MonoBehaviour {

		public GameObject prefab;
		public int count = 10;
		public int screenCount = 5;
		public float scale = 1;

		void Awake()
		{
			GenerateBackground();
		}

		private void GenerateBackground()
		{
			// Minimum separation required on each axis between placed objects.
			float spacingSq = (3*scale);
			if(prefab == null)
			{
				Debug.LogError("Missing prefab for " + this + ".");
				return;
			}
			
			var points = new List<GameObject>();
			for(int i = 0; i < count;++i)
			{
				var go = Instantiate(prefab) as GameObject;
				Vector2 p = Vector2.zero;
				bool found = false;
				int tryCount = 0;
				while(!found && tryCount < count*3)
				{
					tryCount ++;
					var cornerLeftBottom = Camera.main.ScreenToWorldPoint(Camera.main.ViewportToScreenPoint(new Vector3(0f,0f,0f)));
					// A viewport x of screenCount reaches that many view-widths to the right of
					// the left edge.
					var cornerRightTop = Camera.main.ScreenToWorldPoint(Camera.main.ViewportToScreenPoint(new Vector3(screenCount,1f,0f))); 
					
					p = RandomEx.GetVector3(cornerLeftBottom.x, cornerRightTop.x, cornerLeftBottom.y, cornerRightTop.y, 0,0);
					found = true;
					foreach(var o in points)
					{
						float dx = Mathf.Abs(o.transform.position.x - p.x);
						float dy = Mathf.Abs(o.transform.position.y - p.y);
						// A candidate is rejected if it is close on either axis, so a placed
						// object must differ from every other on both x and y.
						if(dx <= spacingSq || dy <= spacingSq)
						{
							found = false;
							break;
						}
					}
				}
				
				go.transform.position = p;
				go.transform.localScale = new Vector3(scale, scale, 1);
				
				go.transform.parent = transform;
				var col = RandomEx.GetColor();
				go.GetComponent<SpriteRenderer>().color = col;
				
				points.Add(go);
			}
		}
	}
}
