/*
 * World map page for picking a race. Start indexes the countries by race and gives each one this
 * page. A country click deselects the previous country and shows the clicked race's description,
 * and Buttom_Selected stores that race and moves to the next page. Each Show swaps the race-name
 * images for the current language. A three-stage tutorial runs while the PlayerPrefs game count is
 * below 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MapPage : BasicPage
{
	[Header("Managers Countries")]
	[SerializeField] List<UIMapCountries> countries;
	Dictionary<UserData.RaceType, UIMapCountries> infoCountries;

	[Serializable]
	class LebelNameRace
	{
		public Image lebel;
		public Sprite eng;
		public Sprite ru;

		public void UpdateLebel(int lang)
		{
			switch (lang)
			{
			// A language other than English or Russian leaves the sprite unchanged, but it is
			// still resized.
			case (int)Localizer.Lang.En:
				lebel.sprite = eng;
				break;
			case (int)Localizer.Lang.Ru:
				lebel.sprite = ru;
				break;
			}
			lebel.SetNativeSize();
		}
	}
	[Space]
	[SerializeField] List<LebelNameRace> LebelsNameRace;

	[Header("Managers Race Description")]
	[SerializeField] GameObject panelDescription;
	[SerializeField] Image raceChar;
	[SerializeField] Text lebelDescription;

	[Header("Other Settings")]
	public AnimationCurve selectAnimation;

	#region Tutorial
	[Header("Tutorial Settings")]
	[SerializeField] GameObject panelTutorial;
	[SerializeField] List<GameObject> arrowCountries;
	[SerializeField] GameObject arrowSelect;
	#endregion
	
	private UserData.RaceType currentView = UserData.RaceType.Human;

	public void Start()
	{
		infoCountries = new Dictionary<UserData.RaceType, UIMapCountries>();
		foreach (UIMapCountries country in countries)
		{
			country.MapCore = this;
			// Dictionary.Add throws on a second country with the same race, so each race may
			// appear only once.
			infoCountries.Add(country.GetRace, country);
		}
	}

	public override void Show()
	{
		base.Show();
		SetLanguageNameRace();
		// A missing key counts as 0 games, which starts the tutorial.
		if (PlayerPrefs.GetInt("Statistic_GameCount", 0) < 1)
		{
			panelTutorial.SetActive(true);
			SetTutorial(1);
		}
	}

	void SetLanguageNameRace()
	{
		int curLang = (int)Localizer.currentLanguageType;
		foreach (LebelNameRace data in LebelsNameRace)
		{
			data.UpdateLebel(curLang);
		}
	}

	public override void CloseFinish()
	{
		RaceDescriptionPanel(false);
		infoCountries[currentView].SelectCountries(false);
		SetTutorial(3);
	}

	public void ClickCountriesBorder(UserData.RaceType clickRace)
	{
		infoCountries[currentView].SelectCountries(false);
		currentView = clickRace;
		RaceDescriptionPanel(true);
		SetTutorial(2);
	}
	
	public void ResetSelected()
	{
		infoCountries[currentView].SelectCountries(false);
		RaceDescriptionPanel(false);
	}

	void RaceDescriptionPanel(bool OnOff)
	{
		if (OnOff)
		{
			lebelDescription.text = Localizer.GetTextLocalize(string.Format("{0}_MapDescription", currentView));
			raceChar.sprite = CoreMenu.myAddress.GetLCharRace(currentView);
			raceChar.SetNativeSize();
		}
		panelDescription.SetActive(OnOff);
	}
	
	public void Buttom_Selected()
	{
		CoreMenu.myAddress.SetRace(currentView);
		// During the tutorial the choice leads to the World page instead of MatchCheck.
		if (panelTutorial.activeSelf)
		{
			UIManager.myAddress.Tab_Press((int)BasicPage.Pages.World);
		}else{
			UIManager.myAddress.Tab_Press((int)BasicPage.Pages.MatchCheck);
		}
	}
	
	private void SetTutorial(int stage)
	{ 
		if(!panelTutorial.activeSelf){
			return;
		}
		// Stage 1 points at the countries, and stage 2 at the select button. Any other stage (3,
		// from CloseFinish) ends the tutorial. Nothing happens once the panel is hidden.
		if(stage == 1)
		{
			foreach (GameObject obj in arrowCountries)
			{
				obj.SetActive(true);
			}
			arrowSelect.SetActive(false);
		}
		else if (stage == 2)
		{
			foreach (GameObject obj in arrowCountries)
			{
				obj.SetActive(false);
			}
			arrowSelect.SetActive(true);
		}
		else
		{
			panelTutorial.SetActive(false);
		}
	}
}
