/*
 * Shows the current race's units as plates in a scroll view, with the race logo and picture in a
 * side panel. Show fills the side panel and asks the server for the race's units. The reply is
 * stored in CoreMenu.userData by UpdateUnit, which then lays the plates out from that stored list.
 * CloseFinish hides every plate, so each layout starts with all plates off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MainMenu.AdditionsToUser;

public	class	BarrackPage : BasicPage	
{
	[Header("Managers Panel Left")]
	[SerializeField]
	private Image		raceLogo;
	[SerializeField]
	private Image		previewRace;

	[Header("Managers UnitPlate")]
	[SerializeField]
    private List<UnitPlate> unitPlate;
    [SerializeField]
    private RectTransform viewScroll;

    /// <summary>
    /// Hands this page to every plate so a click on a plate can reach it.
    /// </summary>
    void    Start () 
	{
        foreach (UnitPlate plate in unitPlate)
        {
            plate.SetEventClick(this);
        }
    }
	void	Update () 
	{	
	}

    public override void Show()
    {
        base.Show();
        SetLeftPanel();
        int idRace = (int)(CoreMenu.CurrentRace);
        // The race goes out as its integer enum value in the raceId parameter, and UpdateUnit
        // receives the reply text.
        RequestController.Send(RequestController.Request.GetRaceUnits, UpdateUnit
            , new Parametr { Key = "raceId", Value = idRace.ToString() }
            );
    }

    public override void CloseFinish()
    {
        HideUnitPlate();
    }

    public override void UIUpdate()
    {
        FillingInUnit();
    }

    public void Open_UnitUDescription(InfoUnit unit)
	{
        if (unit != null)
        {
            UIManager.myAddress.OpenWindow("UPUnit", unit, CoreMenu.myAddress.GetCFrameUnitSprite(unit.GetColor));
        }
	}

	public void	Button_OpenMap()
	{
		UIManager.myAddress.Tab_Press(3);
	}


    public void UpdateUnit(string text)
    {
        CoreMenu.userData.UpdateUnit(text);
        FillingInUnit();
    }

    private void SetLeftPanel()
    {
        raceLogo.sprite = CoreMenu.myAddress.GetLogoRace(false);
        raceLogo.SetNativeSize();
        previewRace.sprite = CoreMenu.myAddress.GetLCharRace();
        previewRace.SetNativeSize();
    }

    private void FillingInUnit()
    {
        List<InfoUnit> units = CoreMenu.userData.GetUnits(CoreMenu.CurrentRace);
        viewScroll.anchoredPosition = Vector2.zero;
        // The content is sized for rows of three plates, 315 high each, plus 40. Seven units give
        // Ceil(7 / 3f) = 3 rows, so 3 × 315 + 40 = 985.
        viewScroll.sizeDelta = new Vector2(0, 315 * Mathf.Ceil(units.Count / 3f) + 40);
        // Only as many plates as units are switched on, and the rest stay hidden from CloseFinish.
        // unitPlate must hold at least units.Count plates.
        for (int i = 0; i < units.Count; i++)
        {
            unitPlate[i].gameObject.SetActive(true);
            unitPlate[i].InitPlate(units[i]);
        }
    }

    private void HideUnitPlate()
    {
        foreach (var plate in unitPlate)
        {
            plate.gameObject.SetActive(false);
        }
    }
}
