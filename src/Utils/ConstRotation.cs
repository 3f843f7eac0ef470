/*
 * Spins the object at fixed degrees per second around its local axes. Each rotation is computed
 * from the starting angles plus speed times elapsed time, rather than by adding up steps.
 */
using UnityEngine;

namespace Utils
{
	public class ConstRotation:MonoBehaviour
	{
		#region Inspector settings

		/// <summary>
		/// Rotation speed (deg/sec) along the 3 local axis
		/// </summary>
		public float xangle = 0;
		public float yangle = 0;
		public float zangle = 0;

		#endregion
		
		#region Private members

		private Vector3 vEl;
		private Vector3 vAngl;
		private float fOldTime;

		private Renderer renderer;

		#endregion

		#region Implementation

		void Start()
		{
			renderer = GetComponent<Renderer>();
			fOldTime = Time.time;
			vEl = transform.localRotation.eulerAngles;
			vAngl = new Vector3(xangle, yangle, zangle);

			// The rotation updates on a fixed 0.02 s timer rather than every frame.
			InvokeRepeating("UpdateRotation", 0.02f, 0.02f);
		}

		private void UpdateRotation()
		{
			// Skipped updates while off-screen lose nothing, because the angle comes from total
			// elapsed time and is correct as soon as the object is visible again.
			if (renderer != null && !renderer.isVisible)
				return;
			transform.localRotation = Quaternion.Euler(vEl + vAngl * (Time.time - fOldTime));
		}

		#endregion
	}
}
