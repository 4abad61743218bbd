/*
 * Drives one tab of the event page for a quest group. Init stores the tab index and group, then
 * sets the localized name, the Normal look and the badge. ClickButton marks the group as seen,
 * refreshes the badge and passes the index to the event page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventTab : MonoBehaviour
{
    [SerializeField] private EventPage eventPage;

    [Space(10)]
    [SerializeField] private Image beck;
    [SerializeField] private Text lebel;
    [SerializeField] private Image imageLebel;

    private int idTab;
    private MainMenu.AdditionsToQuest.QuestGroupBasic curGrup;
    private EventPage.TabState curState;

    public void Init(int id, MainMenu.AdditionsToQuest.QuestGroupBasic questGroup)
    {
        idTab = id;
        curGrup = questGroup;
        lebel.text = Localizer.GetTextLocalize(curGrup.NameGroup);
        SetState(EventPage.TabState.Normal);
        SetImageLebel();
    }

    public void SetState(EventPage.TabState state)
    {
        curState = state;
        // A Normal tab whose group reports everything received is drawn as Disabled; other
        // requested states pass through unchanged.
        if (curState == EventPage.TabState.Normal && curGrup.GetAllReceived())
        {
            curState = EventPage.TabState.Disabled;
        }
        var stateData = eventPage.GetStateData(curState);

        beck.sprite = stateData.beckImage;
        lebel.color = stateData.textColor;
    }

    public void SetImageLebel()
    {
        // A pending reward takes precedence over the new marker: the reward uses badge sprite 1,
        // new uses sprite 0, and the badge is hidden otherwise.
        if (curGrup.GetReward())
        {
            imageLebel.gameObject.SetActive(true);
            imageLebel.sprite = eventPage.GetTabImageLebel(1);
        }
        else if (curGrup.GetInNew())
        {
            imageLebel.gameObject.SetActive(true);
            imageLebel.sprite = eventPage.GetTabImageLebel(0);
        }
        else
        {
            imageLebel.gameObject.SetActive(false);
        }
    }

    public void ClickButton()
    {
        curGrup.SetInNew();
        SetImageLebel();

        eventPage.Click_TabEvent(idTab);
    }
}
