/*
 * Startup loading bar: callers set or add to a target fraction, and Update eases the fill and the
 * rounded-up percent towards it with SmoothDamp. The object deactivates itself once the display
 * reaches 100% and the easing has nearly stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreloaderGame : MonoBehaviour
{
	[SerializeField] Text lebelProgress;
	[SerializeField] Image imageProgress;
	[SerializeField] Text lebelVersion;

	private const float smoothTime = 1f;
	private float velocity;
	private float scale;
	private float progressLoading;

	void Start()
	{
		lebelVersion.text = string.Format("Beta: {0}", Application.version);
	}

	void Update()
	{
		scale = Mathf.SmoothDamp(scale, progressLoading, ref velocity, smoothTime);
		imageProgress.fillAmount = scale;
		int uiProgress = Mathf.CeilToInt(scale * 100);
		lebelProgress.text = string.Format("{0}%", uiProgress);
		if (uiProgress >= 100 && velocity <= 0.008f)
		{
			SetProgress(false);
		}
	}

	public void SetProgress(bool enabl)
	{
		if (enabl)
		{
			// Enabling restarts from zero, so a new load does not ease down from the last value.
			scale = 0;
			progressLoading = scale;
			imageProgress.fillAmount = 0;
		}
		gameObject.SetActive(enabl);
	}

	public void SetProgress(float progress)
	{
		progressLoading = progress;
	}

	public void SetAddProgress(float progress)
	{
		progressLoading += progress;
		if (progressLoading > 1)
		{
			progressLoading = 1;
		}
	}
}
