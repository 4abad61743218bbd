/*
 * Shows one quest row. Init stores the quest, writes its localized name followed by its task
 * count, lays out its rewards and maps the quest status to a display state. NotStarted and
 * InProgress map to state 0, with an inactive button overlay. Ready maps to 1, with a clickable
 * button and an exclamation mark. Received maps to 2, with the received label, a dimmed row and
 * the alternate background. Any other status leaves the display as it was. The button hands the
 * stored quest to the event page.
 */
using MainMenu;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventsForQuest : MonoBehaviour
{
    [SerializeField] private EventPage eventPage;

    [Space(10)]
    [SerializeField] private Text lebelQuest;

    [Header("Panel Reward")]
    [SerializeField] private RewardLebel lebelCoin;
    [SerializeField] private RewardLebel lebelCrystal;
    [SerializeField] private RewardLebel lebelTalisman;
    [SerializeField] private GameObject lebelChest;

    [Header("Panel Button")]
    [SerializeField] private GameObject lebelReceived;
    [SerializeField] private Button buttonGetReward;
    [SerializeField] private GameObject buttonNotActive;

    [Header("Other")]
    [SerializeField] private List<GameObject> listBeck;
    [SerializeField] private GameObject ImageExclamation;
    [SerializeField] private CanvasGroup CanvasGroup;

    private MainMenu.AdditionsToQuest.QuestDescription curQuest;

    public void Init(MainMenu.AdditionsToQuest.QuestDescription dQuest)
    {
        curQuest = dQuest;

        string nameQuest = Localizer.GetTextLocalize(dQuest.name);
        lebelQuest.text = string.Format("{0} {1}", nameQuest, dQuest.taskCount);

        SetReward();

        if (dQuest.Status == MainMenu.AdditionsToQuest.QuestStatus.NotStarted || dQuest.Status == MainMenu.AdditionsToQuest.QuestStatus.InProgress)
        {
            SetState(0);
        }
        else if (dQuest.Status == MainMenu.AdditionsToQuest.QuestStatus.Ready)
        {
            SetState(1);
        }
        else if (dQuest.Status == MainMenu.AdditionsToQuest.QuestStatus.Received)
        {
            SetState(2);
        }
    }

    /// <summary>
    /// This alpha is applied to the whole row once its reward has been received.
    /// </summary>
    [SerializeField] private float alphaReward = 0.4f;
    private void SetReward()
    {
        var awards = curQuest.awards;

        // Every panel is hidden first, so a reused row shows only the award types present in this
        // quest; chests only switch on a marker and carry no count.
        lebelCoin.SetActive = false;
        lebelTalisman.SetActive = false;
        lebelCrystal.SetActive = false;
        lebelChest.SetActive(false);

        foreach (var award in awards)
        {
            switch (award.GetAwardsType)
            {
                case MainMenu.AdditionsToQuest.QAwardsType.Golds: lebelCoin.SetReward(award.GetValue); break;
                case MainMenu.AdditionsToQuest.QAwardsType.Talismans: lebelTalisman.SetReward(award.GetValue); break;
                case MainMenu.AdditionsToQuest.QAwardsType.Crystals: lebelCrystal.SetReward(award.GetValue); break;
                case MainMenu.AdditionsToQuest.QAwardsType.Chests: lebelChest.SetActive(true); break;
            }
        }
    }

    private void SetState(int st)
    {
        // State 2 hides the claim button and swaps the background from listBeck[0] to listBeck[1],
        // so listBeck needs at least two entries.
        if (st == 2)
        {
            lebelReceived.SetActive(true);
            buttonGetReward.gameObject.SetActive(false);
            CanvasGroup.alpha = alphaReward;
            listBeck[0].SetActive(false);
            listBeck[1].SetActive(true);
        }
        else
        {
            lebelReceived.SetActive(false);
            buttonGetReward.gameObject.SetActive(true);
            listBeck[0].SetActive(true);
            listBeck[1].SetActive(false);
            CanvasGroup.alpha = 1f;
        }

        // Only state 1 makes the button clickable and shows the exclamation mark; state 0 also
        // shows the inactive-button overlay.
        if (st == 1)
        {
            buttonGetReward.interactable = true;
            ImageExclamation.SetActive(true);
        }
        else
        {
            buttonGetReward.interactable = false;
            ImageExclamation.SetActive(false);
        }

        if (st == 0)
            buttonNotActive.SetActive(true);
        else
            buttonNotActive.SetActive(false);
    }

    public void ClickButton()
    {
        eventPage.GetAward(curQuest);
    }

    /// <summary>
    /// Pairs a reward panel with its count label; SetActive is write-only and just toggles the
    /// panel object.
    /// </summary>
    [System.Serializable]
    private class RewardLebel
    {
        public GameObject objectPanel;
        public Text lebel;
        public bool SetActive { set => objectPanel.SetActive(value); }

        public void SetReward(int reward)
        {
            // A zero reward hides the panel only when it is currently active; every other case
            // activates the panel and writes the count.
            if (reward == 0 && objectPanel.activeSelf)
            {
                objectPanel.SetActive(false);
            }
            else
            {
                if (!objectPanel.activeSelf)
                    objectPanel.SetActive(true);

                lebel.text = reward.ToString();
            }
        }
    }
}
