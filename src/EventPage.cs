/*
 * Builds the quest-event page on the first Show: one tab per quest group and a shared pool of
 * quest rows. curTab is an index into the group list and chooses which group SetInfoQuest lays out
 * in the pooled rows. Clicking a tab swaps the pressed and normal states and refreshes the rows.
 * Claiming an award allows one request at a time; its callback completes the quest, updates player
 * info and redraws the page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using MainMenu.AdditionsToQuest;

public class EventPage : BasicPage
{
	public enum TabState { Normal, Pressed, Disabled }
	[Serializable]
	public struct TabStateData
	{
		public TabState typeState;
		public Sprite beckImage;
		public Color textColor;
	}
	[Serializable]
	class UITabSettings
	{
		public List<TabStateData> basicSettings;
		public Sprite imgLabelNew;
		public Sprite imgLabelReward;

		/// <summary>
		/// Returns the first entry with a matching state. If none matches, it logs an error and
		/// falls back to entry 0, so basicSettings must not be empty.
		/// </summary>
		public TabStateData GetStateTab(TabState tabState)
		{
			foreach (TabStateData dataTab in basicSettings)
			{
				if (dataTab.typeState == tabState)
				{
					return dataTab;
				}
			}
			Debug.LogError("Error: EventPage - GetStateTab");
			return basicSettings[0];
		}
	}
	[Header("UI Tab")]
	[SerializeField] RectTransform parentTab;
	[SerializeField] GameObject prefabEventTab;
	[Space]
	[SerializeField] UITabSettings tabUISettings;

	[Header("UI Quest")]
	[SerializeField] RectTransform parentQuest;
	[SerializeField] GameObject prefabQuest;

	[Header("UI Quest Description")]
	[SerializeField] Text lebelQuestHeading;
	[SerializeField] Text lebelQuestDescription;
	[SerializeField] Text lebelQuestCount;

	private int curTab = -1;
	private List<UIEventTab> listUITab;
	private List<UIEventsForQuest> listUIQuest;

	public override void Show(){
		base.Show();
		// listUITab stays null until the first Show, so tabs and rows are built only once; the
		// Invoke runs UIUpdate again 0.05 s later.
		if (listUITab == null)
		{
			CreatureTab();
			CreatureQuest();
			Invoke("UIUpdate", 0.05f);
		}
		// On the first showing no tab is selected, so tab 0 is pressed; Click_TabEvent then calls
		// SetInfoQuest itself.
		if(curTab == -1){
			Click_TabEvent(0);
		}else{
			SetInfoQuest();
		}
		TabUpdate();
	}
	public override void UIUpdate()
	{
		SetInfoQuest();
		TabUpdate();
	}
	string curTabName
	{
		get { return CoreMenu.questData.allNameGroup[curTab]; }
	}

	void CreatureTab()
	{
		listUITab = new List<UIEventTab>();
		int i = 0;
		foreach (QuestGroupBasic questGroup in CoreMenu.questData.GetAllGroupQuest())
		{
			GameObject obj = Instantiate(prefabEventTab);
			obj.name = string.Format("Tab_{0}", i);
			obj.transform.SetParent(parentTab);
			obj.transform.localScale = Vector3.one;
			UIEventTab uiTab = obj.GetComponent<UIEventTab>();
			uiTab.Init(i, questGroup);
			listUITab.Add(uiTab);
			i++;
		}
		// Six or fewer tabs get a container 500 high, and seven or more get 670.
		if (i <= 6)
		{
			parentTab.sizeDelta = new Vector2(0, 500);
		}
		else
		{
			parentTab.sizeDelta = new Vector2(0, 670);
		}
		prefabEventTab.gameObject.SetActive(false);
	}
	void CreatureQuest()
	{
		listUIQuest = new List<UIEventsForQuest>();
		// Pool of ten rows, or as many as the largest group's quests.
		for (int i = 0; i < 10 || CoreMenu.questData.GetAllGroupQuest().Exists(g => g.quests.Count > i); i++)
		{
			GameObject obj = Instantiate(prefabQuest);
			obj.name = string.Format("Quest_{0}", i);
			obj.transform.SetParent(parentQuest);
			obj.transform.localScale = Vector3.one;
			UIEventsForQuest questRow = obj.GetComponent<UIEventsForQuest>();
			listUIQuest.Add(questRow);
			obj.SetActive(false);
		}
		prefabQuest.gameObject.SetActive(false);
	}
	void TabUpdate()
	{
		foreach (UIEventTab uiTab in listUITab)
		{
			uiTab.SetImageLebel();
		}
	}

	public void Click_TabEvent(int idTab)
	{
		if(curTab == idTab){
			return;
		}
		// curTab is -1 until a tab is chosen, so there is no earlier tab to reset on the first
		// click.
		if(curTab != -1){
			listUITab[curTab].SetState(TabState.Normal);
		}
		listUITab[idTab].SetState(TabState.Pressed);
		curTab = idTab;
		
		SetInfoQuest();
		UIManager.myAddress.UpdateBottom();
	}

	public void SetInfoQuest()
	{
		QuestGroupBasic questGroup = CoreMenu.questData.GetGroupQuest(curTabName);
		lebelQuestHeading.text = Localizer.GetTextLocalize(curTabName+ "_Heading_Description");
		lebelQuestDescription.text = Localizer.GetTextLocalize(curTabName + "_Quest_Description");
		lebelQuestCount.text = string.Format("{0} {1}", Localizer.GetTextLocalize(curTabName + "_Count"), questGroup.CurrentProgress);
		int step = 0;

		foreach (QuestDescription quest in questGroup.quests)
		{
			listUIQuest[step].gameObject.SetActive(true);
			listUIQuest[step].Init(quest);
			step++;
		}
		
		// The container height is the last shown row's depth plus 100. For example, a last row at
		// y = -450 gives a height of 550.
		float lastRowDepth = listUIQuest[step-1].GetComponent<RectTransform>().localPosition.y * -1;
		float maxSize = lastRowDepth + 100;
		parentQuest.sizeDelta = new Vector2(0, maxSize);

		// Rows past this group's quest count are hidden, so rows left over from a larger group
		// disappear.
		for (int j = step; j < listUIQuest.Count; j++)
		{
			listUIQuest[j].gameObject.SetActive(false);
		}
	}

	#region Income Award
    /// <summary>
    /// The quest whose award request is in flight; while it is set, further GetAward calls are
    /// ignored.
    /// </summary>
    QuestDescription curQuestGetAward;
	public void GetAward(QuestDescription dQuest)
	{
        if(curQuestGetAward == null){
            curQuestGetAward = dQuest;
            Parametr idQ = new Parametr();
    		idQ.Key = "questId";
    		idQ.Value = curQuestGetAward.idQuest.ToString();
            RequestController.Send(RequestController.Request.GetAwardQuest, Callback_GetAward, idQ);
        }
	}
	
	private void Callback_GetAward(string strJs)
	{
        curQuestGetAward.Complete();
        Boomlagoon.JSON.JSONObject jsNewInfo = Boomlagoon.JSON.JSONObject.Parse(strJs);
        CoreMenu.userData.playerInfo.UpdatePlayerInfo(jsNewInfo.GetObject("playerInfo"));
		UIManager.myAddress.UpdateUserInfo();
        UIUpdate();
        // Claiming a daily quest's award also calls QuestData.FinishDailyQuest, unless the quest
        // is itself the FinishDailyQuest type.
        if(curQuestGetAward.GetQuestType != QuestType.FinishDailyQuest && curQuestGetAward.type == "daily"){
            QuestData.FinishDailyQuest();
        }
        // Cleared last, so a new award request is accepted only after this callback has finished.
        curQuestGetAward = null;
	}
	#endregion

	#region Tab Utils
	public TabStateData GetStateData(TabState tabState)
	{
		return tabUISettings.GetStateTab(tabState);
	}
	// 0 - New || 1 - Reward
	public Sprite GetTabImageLebel(int tp)
	{
		// Any value other than 0 returns the reward label.
		if(tp == 0){
			return tabUISettings.imgLabelNew;
		}
		return tabUISettings.imgLabelReward;
	}
	#endregion
}
