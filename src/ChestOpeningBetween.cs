/*
 * Fills an active reward panel for an opened chest from a JSON awards string. Show sets the chest
 * icon and localized name, passes each currency amount found in the JSON to its RewardPlate, and
 * spawns one unit card per entry in the unit arrays. Hide undoes this by clearing the plates and
 * destroying the spawned cards, which listCart tracks between the two calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestOpeningBetween : MonoBehaviour
{
	[Header("UI Element")]
	[SerializeField] private Image iconChest;
	[SerializeField] private Text lebelChestName;

	[Space]
	[SerializeField] private RewardPlate rewardCoin;
	[SerializeField] private RewardPlate rewardTalisman;
	[SerializeField] private RewardPlate rewardXP;
	[SerializeField] private RewardPlate rewardCrystal;

	[Space]
	[SerializeField] private GameObject prefabsUnitCart;
	[SerializeField] private Transform parentUnitCart;
	/// <summary>
	/// Cards spawned by CreatureCart since the last Hide; ClearlistCart destroys them and empties
	/// the list.
	/// </summary>
	List<GameObject> listCart = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// A key missing from awardsJson leaves its plate untouched, so a plate keeps an earlier amount
	/// unless Hide ran in between. The cast truncates fractional amounts.
	/// </summary>
	public void Show(string nameChest, string awardsJson)
	{
		gameObject.SetActive(true);
		iconChest.sprite = CoreMenu.myAddress.GetSpriteChest(nameChest, true);
		lebelChestName.text = Localizer.GetTextLocalize(nameChest);

		Boomlagoon.JSON.JSONObject jsAwards = Boomlagoon.JSON.JSONObject.Parse(awardsJson);
		if (jsAwards.ContainsKey("golds"))
		{
			rewardCoin.Init((int)jsAwards.GetNumber("golds"));
		}
		if (jsAwards.ContainsKey("talismans"))
		{
			rewardTalisman.Init((int)jsAwards.GetNumber("talismans"));
		}
		if (jsAwards.ContainsKey("experience"))
		{
			rewardXP.Init((int)jsAwards.GetNumber("experience"));
		}
		if (jsAwards.ContainsKey("crystal"))
		{
			rewardCrystal.Init((int)jsAwards.GetNumber("crystal"));
		}

		// Entries in "units" and then "unitsWhite" become cards under the same parent, in that
		// order.
		if (jsAwards.ContainsKey("units"))
		{
			CreatureCart(jsAwards.GetArray("units"));
		}
		if (jsAwards.ContainsKey("unitsWhite"))
		{
			CreatureCart(jsAwards.GetArray("unitsWhite"));
		}
	}

	/// <summary>
	/// Clears coin, talisman, XP and crystal plates and destroys all spawned cards so the next Show starts
	/// from an empty card list.
	/// </summary>
	public void Hide()
	{
		rewardCoin.Clear();
		rewardTalisman.Clear();
		rewardXP.Clear();
		rewardCrystal.Clear();
		ClearlistCart();
		gameObject.SetActive(false);
	}
	
	void CreatureCart(Boomlagoon.JSON.JSONArray jsAr)
	{
		foreach (Boomlagoon.JSON.JSONValue unitValue in jsAr)
		{
			Boomlagoon.JSON.JSONObject jsUnit = unitValue.Obj;

			GameObject obj = Instantiate(prefabsUnitCart);
			obj.transform.SetParent(parentUnitCart);
			// Resets the scale after reparenting, so the card shows at its prefab size under the
			// parent.
			obj.transform.localScale = Vector3.one;
			listCart.Add(obj);

			string unitName = jsUnit.GetString("unitName");
			UserData.RaceType raceId = (UserData.RaceType)jsUnit.GetNumber("unitRaceId");
			Debug.LogFormat("race: {0} | {1}", raceId, (int)jsUnit.GetNumber("unitRaceId"));
			UserData.ColorType color = CoreMenu.StringToColorType(jsUnit.GetString("color"));
			obj.GetComponent<UnitCard>().SetData(raceId, unitName, color);
		}
	}

	void ClearlistCart()
	{
		if (listCart.Count > 0)
		{
			foreach (GameObject obj in listCart)
			{
				Destroy(obj);
			}
			listCart.Clear();
		}
	}
}
