/*
 * On start, fixes the camera aspect at 1280:720 (16:9), since scaling both sides by the
 * orthographic size cancels in the ratio. It also unloads unused assets and keeps the screen
 * awake.
 */
using UnityEngine;

public class BaseView : MonoBehaviour
{
	float CameraWidth = 1280f;
	float CameraHeight = 720f;
	
	protected virtual void Start ()
	{
		float OrtoValue = GetComponent<Camera>().orthographicSize;
		
		CameraWidth = (CameraWidth/4f)*OrtoValue;
		CameraHeight = (CameraHeight/4f)*OrtoValue;
		
		Resources.UnloadUnusedAssets();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		GetComponent<Camera>().orthographicSize = OrtoValue;
		GetComponent<Camera>().aspect = CameraWidth / CameraHeight;
	}
}
