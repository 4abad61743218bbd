/*
 * Battle loading overlay kept as a single instance across scene loads. Init registers the first
 * caller in myAddress and keeps it with DontDestroyOnLoad. Show fills both fighter panels, and
 * SetProgres sets a target that Update eases the bar towards. The overlay hides itself once the
 * shown percentage reaches 100 and the easing has nearly stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadingBattel : MonoBehaviour
{
	public static LoadingBattel myAddress;
	[SerializeField] GameObject panelVersus;

	[Header("Managers User Fighter")]
	[SerializeField] PreloaderPUFighter Fighter_1;
	[SerializeField] PreloaderPUFighter Fighter_2;

	[Header("Managers Progres Bar")]
	[SerializeField] Image fillProgres;
	[SerializeField] Text lebelProgres;

	[Header("Beta Ava")]
	[SerializeField] List<Sprite> listAva;

	private float currentProgress;
	private float nextProgress;
	private const float smoothTime = 1f;
	private float velocity;

	public void Init()
	{
		if (myAddress)
		{
			return;
		}
		myAddress = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		currentProgress = Mathf.SmoothDamp(currentProgress, nextProgress, ref velocity, smoothTime);
		fillProgres.fillAmount = currentProgress;
		int uiProgress = Mathf.CeilToInt(100 * currentProgress);
		lebelProgres.text = string.Format("{0}%", uiProgress);
		// CeilToInt shows 0.991 as 100%, so the second check waits until the SmoothDamp velocity
		// has fallen to 0.008 or less.
		if (uiProgress >= 100 && velocity <= 0.008f)
		{
			gameObject.SetActive(false);
		}
	}

	public void Show(BattlePage.FighterInfo[] fighters)
	{
		BattlePage.FighterInfo myInfo, enemyInfo;
		// The entry flagged isServer goes to Fighter_1 as this player's side; the array needs at
		// least two entries.
		if (fighters[0].isServer)
		{
			myInfo = fighters[0];
			enemyInfo = fighters[1];
		}
		else
		{
			myInfo = fighters[1];
			enemyInfo = fighters[0];
		}

		// Avatars are offset by one from race ids: raceID 1 uses listAva[0].
		Fighter_1.Init(listAva[(int)myInfo.raceID-1], myInfo.nickName, myInfo.raceID, myInfo.title, myInfo.rank);
		Fighter_2.Init(listAva[(int)enemyInfo.raceID-1], enemyInfo.nickName, enemyInfo.raceID, enemyInfo.title, enemyInfo.rank);

		Show(true);
		SetProgres(0.5f);
	}

	public void Show(bool startGame=true)
	{
		panelVersus.SetActive(startGame);
		// Only the displayed value resets; nextProgress keeps its old target until SetProgres is
		// called.
		currentProgress = 0;
		gameObject.SetActive(true);
	}

	public void SetProgres(float progress)
	{
		if (progress > 1)
		{
			progress = 1;
		}
		nextProgress = progress;
	}

	/// <summary>
	/// Like SetProgress, does nothing when no menu made the overlay (a battle scene played on its
	/// own).
	/// </summary>
	public static void GoToMenu()
	{
		if (myAddress == null)
		{
			return;
		}
		myAddress.Show(false);
		myAddress.SetProgres(1f);
	}

	public static void SetProgress(float progress)
	{
		if (myAddress == null)
		{
			return;
		}
		myAddress.SetProgres(progress);
	}
}
