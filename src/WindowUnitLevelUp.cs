/*
 * Popup for levelling up one unit. Show takes an InfoUnit, and SetData fills the card, labels,
 * stats and costs from it and from the unit data looked up by its name. The button sends an
 * UpgradeUnit request. UnitUp applies the server's answer to the player info and to the same
 * InfoUnit object, then redraws, so anything else holding that object also sees the new values.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using Assets._Scripts.Data;

public class WindowUnitLevelUp : BasicWindow {


    [Header("Managers Top Panel")]
    [SerializeField]
    UnitCard unitCard;
    [SerializeField]
    Text lebelUnitName;
    [SerializeField]
    Text lebelLevel;
    [SerializeField]
    Text lebelDescription;

    [Header("Managers Uint Properties")]
    [SerializeField]
    UICoreUnitProperties unitProperties;

    [Header("Managers Bottom Panel")]
    [SerializeField]
    GameObject buttonLevelUP;
    [SerializeField]
    Text lebelCostLevelUp;
    [SerializeField]
    Text lebelCostTalismans;

    MainMenu.AdditionsToUser.InfoUnit curUnit;


    #region Base

    /// <summary>
    /// With no argument it logs an error and returns before base.Show, so the window stays as it
    /// was.
    /// </summary>
    public override void Show(params object[] parm)
    {
        if(parm.Length == 0)
        {
            Debug.LogError("Я не могу открыть это окно без параметра");
            return;
        }

        base.Show();

        // An argument that is not an InfoUnit keeps the previous curUnit, which is still null on
        // the first open.
        if (parm[0].GetType() == typeof(MainMenu.AdditionsToUser.InfoUnit))
            curUnit = (MainMenu.AdditionsToUser.InfoUnit)parm[0];

        SetData();
    }

    #endregion

    void SetData()
    {
        //Graphics frameType
        Sprite frame = CoreMenu.myAddress.GetCFrameUnitSprite(curUnit.GetColor);

        //User Card
        unitCard.SetData(curUnit.raceId ,curUnit.name, curUnit.GetColor);

        //Data base unit
        UnitData unitBase = CoreMenu.myAddress.GetUnitData(curUnit.name);

        //Labels
        //unit name
        lebelUnitName.text = Localizer.GetTextLocalize(unitBase.nameKey);
        lebelUnitName.color = CoreMenu.myAddress.GetCFrameUnitColor(curUnit.GetColor);
        //lvl
        lebelLevel.text = string.Format("{0} {1}", Localizer.GetTextLocalize("Level"), LvlUnitGame.ConvertLevel(curUnit.GetColor, curUnit.lvl));
        lebelLevel.color = CoreMenu.myAddress.GetCFrameUnitColor(curUnit.GetColor);
        //Descriptoin
        lebelDescription.text = Localizer.GetTextLocalize(unitBase.descriptionKey);

        //Unit properties
        unitProperties.SetData(unitBase, curUnit.GetColor, curUnit.lvl);

        int talismans = CoreMenu.userData.playerInfo.talismans;
        int gold = CoreMenu.userData.playerInfo.golds;
        //Talisman UI Level Up
        if (talismans >= curUnit.talismanToNextLvl)
            lebelCostTalismans.text = string.Format("<color=#4BD61DFF>{0}</color>/{1}", talismans, curUnit.talismanToNextLvl);
        else
            lebelCostTalismans.text = string.Format("<color=#FF0000FF>{0}</color>/{1}", talismans, curUnit.talismanToNextLvl);

        lebelCostLevelUp.text = curUnit.goldToNextLvl.ToString();

        //Если not next lvl Кноку отключяем
        buttonLevelUP.SetActive(curUnit.IsNextLelel);

    }

    public void Button_LevelUP()
    {
        // Returns without sending a request when gold or talismans fall short of this unit's
        // costs.
        if (CoreMenu.userData.playerInfo.golds < curUnit.goldToNextLvl || CoreMenu.userData.playerInfo.talismans < curUnit.talismanToNextLvl)
            return;

        RequestController.Send(RequestController.Request.UpgradeUnit, UnitUp,
            new Parametr[] {
                new Parametr{ Key = "unitId", Value = curUnit.unitId.ToString() },
            });
        
    }

    public void UnitUp(string strJson)
    {
        JSONObject jsObj = JSONObject.Parse(strJson);
 
        //Обновляем данные о игроке
        if (jsObj.ContainsKey("playerInfo"))
        {
            // UpdatePlayerInfo also records any drop in gold or talismans as spending in
            // QuestData.
            CoreMenu.userData.playerInfo.UpdatePlayerInfo(jsObj.GetObject("playerInfo"));
            UIManager.myAddress.UpdateUserInfo();
        }

        //Обновляем данные об юните
        if (jsObj.ContainsKey("unitInfo"))
        {
            // Updates the InfoUnit in place, so any list holding this object sees the new level
            // and costs before SetData redraws the window.
            curUnit.UpdateUnit(jsObj.GetObject("unitInfo"));
            UIManager.myAddress.UpdatePage();
            SetData();
        }
    }
}
