/*
 * Makes this object trail Target in X and Y with SmoothDamp while keeping its own Z. Offset is
 * subtracted from the followed point.
 */
using UnityEngine;

namespace Assets._Scripts.All
{
    //значит следить за объектом (игрок)
    public class CameraFollow : MonoBehaviour {
		public float DampTime;
		public Vector3 Offset;
		public Transform Target;
	
	    /// <summary>
	    /// SmoothDamp's running velocity, kept between calls; DampTime sets roughly how long it
	    /// takes to catch up.
	    /// </summary>
	    private Vector3 _velocity = Vector3.zero;
		
		private void FixedUpdate ()
		{
			if (Target == null)
			{
				return;
			}
			
			transform.position = Vector3.SmoothDamp(transform.position, new Vector3(Target.position.x, Target.position.y, transform.position.z) - Offset, ref _velocity, DampTime);
		}
	}
}
