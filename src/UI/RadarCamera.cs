/*
 * Renders the attached camera for a single frame every 0.2 seconds instead of continuously, by
 * toggling its enabled flag from a coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

namespace UI
{
	public class RadarCamera : MonoBehaviour 
	{
		// Use this for initialization
		void Start () 
		{
			StartCoroutine (RenderDelay ());
		}
		
		IEnumerator RenderDelay ()
		{
			var c = GetComponent<Camera> ();
			while (true) 
			{
				yield return new WaitForSeconds(0.2f);
				c.enabled = true;
				yield return null;
				c.enabled = false;
			}
		}
	}
}
