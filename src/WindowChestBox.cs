/*
 * Window for one chest slot. Show takes the slot index and an InfoChest, moves a marker to that
 * slot's row, and fills the icon, title and content rows. SetBottom picks one of three action
 * panels from the chest's status and whether another chest is already opening. The buttons pass
 * the stored infoChest to CoreMenu, and UIUpdate re-runs SetBottom so costs and timers stay
 * current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class WindowChestBox : BasicWindow
{
	#region Informer Contents
	[Serializable]
	struct InformerContents
	{
		public GameObject objectUI;
		public Text lebel;
		/// <summary>
		/// Write-only: an empty string hides the whole row, and any other text shows the row with
		/// that text.
		/// </summary>
		public string SetLebel
		{
			set
			{
				if (value != string.Empty)
				{
					objectUI.SetActive(true);
					lebel.text = value;
				}
				else
				{
					objectUI.SetActive(false);
				}
			}
		}
	}
	#endregion

	[SerializeField] Image iconСhestBox;
	[SerializeField] Text lebelHead;
	[Space]
	[SerializeField] RectTransform currentOpenСhest;

	[Header("Managers Panel Inform")]
	[SerializeField] InformerContents informerTalisman;
	[SerializeField] InformerContents informerXP;
	[SerializeField] InformerContents informerGold;
	[SerializeField] InformerContents informerCard;

	[Header("Managers Panel Unlocked")]
	[SerializeField] GameObject objectPanelUnlocked;
	[SerializeField] Text lebelUnlockedTime;

	[Header("Managers Panel OpenNow")]
	[SerializeField] GameObject objectPanelOpenNow;
	[SerializeField] Image imgButtonOpenNow;
	[SerializeField] Text lebelOpenTime;
	[SerializeField] Text lebelOpenNowCost;

	[Header("Managers Panel Another Chest Opens")]
	[SerializeField] GameObject objectPanelAnotherOpens;
	[SerializeField] Image imgButtonAnotherOpens;
	[SerializeField] Text lebelOpenCost;

	[Header("Other")]
	[SerializeField] List<Sprite> listSpritButton;

	MainMenu.AdditionsToUser.InfoChest infoChest;

	/// <summary>
	/// Marker y for slots 0 to 3, spaced 135 apart; any other index throws in SetPosCurOpen.
	/// </summary>
	float[] posYOpenСhest = new float[] { 202.5f, 67.5f, -67.5f, -202.5f };

	public override void Show(object[] parm)
	{
		// Exactly two parameters are needed, the slot index as an int and the chest data. A
		// parameter of the wrong type is logged and skipped, while the other one still applies.
		if(parm.Length != 2){
			Debug.LogError("Я не могу открыть это окно без параметра");
			return;
		}
        base.Show(new object[0]);
		if (parm[0].GetType() == typeof(int))
		{
			SetPosCurOpen((int)parm[0]);
		}
		else
		{
			Debug.LogError("неверный параметр");
		}

        if (parm[1].GetType() == typeof(MainMenu.AdditionsToUser.InfoChest))
        {
            SetDataСhest((MainMenu.AdditionsToUser.InfoChest)parm[1]);
        }
        else
        {
            Debug.LogError("неверный параметр");
        }
	}

    #region Button
	public void Button_Unlocked()
	{
		CoreMenu.myAddress.ChestUnlocked(infoChest);
	}

	public void Button_OpenNow()
	{
		CoreMenu.myAddress.ChestOpenNow(infoChest);
		// Opening at once also closes the window; unlocking leaves it open.
		Hide();
    }
    #endregion

	public override void UIUpdate()
	{
		SetBottom();
	}

	private void SetPosCurOpen(int i)
	{
		currentOpenСhest.anchoredPosition = new Vector2(-28, posYOpenСhest[i]);
	}
	private void SetDataСhest(MainMenu.AdditionsToUser.InfoChest info)
	{
		infoChest = info;

		iconСhestBox.sprite = CoreMenu.myAddress.GetSpriteChest(infoChest.chestName, false);

		string titleChest = Localizer.GetTextLocalize("Title_" + infoChest.title);
		string nameChest = Localizer.GetTextLocalize(info.chestName);
		// Title on the first line, and the chest name on the second inside a rich-text colour tag.
		lebelHead.text = string.Format("{0}\n <color=#EB9131FF>{1}</color> ", titleChest, nameChest);

		MainMenu.AdditionsToUser.InfoChest.ContentsUIInfo cInfo = info.chanceInfo;
		informerTalisman.SetLebel = cInfo.talismans;
		informerXP.SetLebel = cInfo.experience;
		informerGold.SetLebel = cInfo.golds;
		informerCard.SetLebel = cInfo.cardUnit;

		SetBottom();
	}

	private void SetBottom()
	{
		// A "new" chest shows the unlock panel with its time when no chest is opening, or the
		// paid-open panel otherwise. A "wait" chest shows the open-now panel with time and cost.
		// Any other status leaves the panels unchanged.
		if (infoChest.status == "new")
		{
            if(!CoreMenu.userData.OpeningChest()){
                //panel Lebel_Unlocked
                objectPanelUnlocked.SetActive(true);

                if (objectPanelOpenNow.activeSelf)
                {
                    objectPanelOpenNow.SetActive(false);
                }
                if (objectPanelAnotherOpens.activeSelf)
                {
                    objectPanelAnotherOpens.SetActive(false);
                }
                
                lebelUnlockedTime.text = infoChest.GetUITime;
            }else{
                // AnotherChestOpens
                objectPanelAnotherOpens.SetActive(true);

                if (objectPanelUnlocked.activeSelf)
                {
                    objectPanelUnlocked.SetActive(false);
                }
                if (objectPanelOpenNow.activeSelf)
                {
                    objectPanelOpenNow.SetActive(false);
                }
                
                lebelOpenCost.text = infoChest.CostOpen.ToString();

                // listSpritButton[0] marks an affordable cost and [1] an unaffordable one; 30
                // crystals against a cost of 50 picks [1].
                if (CoreMenu.userData.playerInfo.crystals >= infoChest.CostOpen)
                {
                    imgButtonAnotherOpens.sprite = listSpritButton[0];
                }else{
                    imgButtonAnotherOpens.sprite = listSpritButton[1];
                }
            }
		}
		else if (infoChest.status == "wait")
		{ 
			// panel Lebel_OpenNow
			objectPanelOpenNow.SetActive(true);

            if(objectPanelAnotherOpens.activeSelf){
                objectPanelAnotherOpens.SetActive(false);
            }
            if (objectPanelUnlocked.activeSelf)
			{
				objectPanelUnlocked.SetActive(false);
			}

			lebelOpenTime.text = infoChest.GetUITime;
			lebelOpenNowCost.text = infoChest.CostOpen.ToString();

			if (CoreMenu.userData.playerInfo.crystals >= infoChest.CostOpen)
			{
				imgButtonOpenNow.sprite = listSpritButton[0];
			}
			else
			{
				imgButtonOpenNow.sprite = listSpritButton[1];
			}
		}
	}
}
