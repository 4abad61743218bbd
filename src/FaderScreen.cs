/*
 * Fades an Image's alpha in or out over a set time. The GameObject is switched on for a fade-in
 * and off once a fade-out ends. Each fade stops any running one first. Only alpha changes, and the
 * colour read in Start supplies the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaderScreen : MonoBehaviour
{
	[SerializeField]
	private	Image		img;
	
	private	Color		imgColor;

	[SerializeField]
	private float		AnimTime = 1f;

	public float AnimationTime
	{
		get { return AnimTime; }
		set { AnimTime = value; }
	}

	void	Start ()
	{
		if (img == null)
			img = GetComponent<Image>();
		imgColor = img.color;
	}

	public void FadeIn()
	{
		FadeIn(AnimTime);
	}

	public void FadeIn(float time)
	{
		this.gameObject.SetActive(true);
		imgColor.a = 0f;

		StopAllCoroutines();
		StartCoroutine(FadeAnim(1, time));
	}

	public void FadeOut()
	{
		FadeOut(AnimTime);
	}

	public void FadeOut(float time)
	{
		imgColor.a = 1f;

		StopAllCoroutines();
		StartCoroutine(FadeAnim(-1, time));
	}

	System.Collections.IEnumerator	FadeAnim (int dir, float time)
	{
		float	startTime = Time.realtimeSinceStartup;
		float	fraction = 0f;
		float	startA = imgColor.a;

		while (fraction < 1f)
		{
			// Real time is used, so the fade keeps its pace when Time.timeScale is 0. Example:
			// with time 1 and 0.25 s elapsed, alpha is 0.25 on a fade-in and 0.75 on a fade-out.
			fraction = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / time);
			imgColor.a = startA + fraction * dir;
			img.color = imgColor;
			yield return null;
		}
		if (dir < 0)
			gameObject.SetActive(false);
	}
}
