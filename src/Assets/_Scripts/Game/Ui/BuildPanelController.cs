/*
 * Drives the in-game build panel. InitPanel picks the unit lists for the player's race, with three
 * tabs: warriors, ranged and mages. SelectTab copies the chosen tab's names and level locks onto
 * the fixed set of card objects and hides any spare cards. While the panel is shown, it listens to
 * the economy's coin and battle point events and marks each unlocked card as affordable or not.
 * The local command is 0 for the main player and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GameControll;
using Assets._Scripts.Game.Ui;
using UnityEngine;

namespace Assets._Scripts.Game.Ui
{
    /// <summary>
    /// Per-race unit lists, one per tab; the order in each list sets the card slot order.
    /// </summary>
    [Serializable]
    public class CharacterType
    {
        public List<UnitInfo> list_wariors_unitsInfo = new List<UnitInfo>();
        public List<UnitInfo> list_ranged_unitsInfo = new List<UnitInfo>();
        public List<UnitInfo> list_mages_unitsInfo = new List<UnitInfo>();
    }

    /// <summary>
    /// A unit name in the battle settings, plus an optional player-level lock that is copied onto a
    /// card.
    /// </summary>
    [Serializable]
    public class UnitInfo
    {
        public string nameUnit;
        public bool isLockFromLevel;
        public int lockLevel;
    }
}

public class BuildPanelController : MonoBehaviour
{
    public UiPanel Panel;

    public CharacterType humans_race = new CharacterType();
    public CharacterType amphibian_race = new CharacterType();
    public CharacterType natures_race = new CharacterType();

    private CharacterType _current_character_race;

    public List<BuildData> listUnitsObjectOnScene = new List<BuildData>();
    public List<GameObject> listTabsBottons = new List<GameObject>();

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        Panel.OnShowComplate += OnShow;
        Panel.OnHideComplate += OnHide;

        var commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);
        UpdatePriceUnits(commandId, 0);

        GameUiController.Instance.CheckTutorialObjects(0);
    }

    /// <summary>
    /// The race is taken from the player's battle settings; a race other than Human, Naga or Nature
    /// leaves the current lists unchanged before SelectTab(0) runs.
    /// </summary>
    public void InitPanel(UserData.RaceType _race)
    {
        if (CrossSettings.BattleSettings.Player.Race == UserData.RaceType.Human)
        {
            _current_character_race = humans_race;
        }
        else if (CrossSettings.BattleSettings.Player.Race == UserData.RaceType.Naga)
        {
            _current_character_race = amphibian_race;
        }
        else if (CrossSettings.BattleSettings.Player.Race == UserData.RaceType.Nature)
        {
            _current_character_race = natures_race;
        }
        SelectTab(0);
    }

    /// <summary>
    /// Updates for the other command are dropped, and affordability is checked against Economic's
    /// current totals rather than count. For example, a card costing 50 gold with 40 coins gets
    /// IsMoneyLock true, while locked cards keep their previous value.
    /// </summary>
    public void UpdatePriceUnits(byte _id, float count)
    {
        var commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);

        if (commandId != _id)
            return;

        foreach (var unit in listUnitsObjectOnScene)
        {
            if (!unit.IsUnlock)
                continue;

            if (unit.GoldCost > GameUiController.Instance.Economic.CommandCoins[commandId] || unit.BattlePointCost > GameUiController.Instance.Economic.CommandBattlePoints[commandId])
                unit.IsMoneyLock = true;
            else
                unit.IsMoneyLock = false;
            unit.ChackPriceActive();
        }

        // The info panel is shared, so it is reached through the first card.
        if (listUnitsObjectOnScene.Count > 0)
        {
            listUnitsObjectOnScene[0].mc_buildInfoPanel.Recharge();
        }
    }

    private void OnShow()
    {
        // Subscribed only while shown and removed in OnHide, so a hidden panel doesn't react to
        // economy changes.
        GameUiController.Instance.Economic.OnBattlePointUpdate += UpdatePriceUnits;
        GameUiController.Instance.Economic.OnCoinCountUpdate += UpdatePriceUnits;

        GameUiController.Instance.TimerObject.SetActive(false);
        if (listUnitsObjectOnScene.Count > 0)
        {
            listUnitsObjectOnScene[0].mc_buildInfoPanel.ResetPanel();
        }
    }

    private void OnHide()
    {
        GameUiController.Instance.Economic.OnBattlePointUpdate -= UpdatePriceUnits;
        GameUiController.Instance.Economic.OnCoinCountUpdate -= UpdatePriceUnits;
        GameUiController.Instance.TimerObject.SetActive(true);
    }

    /// <summary>
    /// The pressed tab's button is hidden and all others are shown; tab 0 is warriors, 1 is ranged
    /// and any other id is mages.
    /// </summary>
    public void SelectTab(int _id)
    {
        for (int i = 0; i < listTabsBottons.Count; i++)
        {
            if (i == _id)
            {
                listTabsBottons[i].SetActive(false);
            }
            else
            {
                listTabsBottons[i].SetActive(true);
            }
        }

        List<UnitInfo> _current_units_data;

        if (_id == 0)
        {
            _current_units_data = _current_character_race.list_wariors_unitsInfo;
        }
        else if (_id == 1)
        {
            _current_units_data = _current_character_race.list_ranged_unitsInfo;
            GameUiController.Instance.CheckTutorialObjects(3);
        }
        else
        {
            _current_units_data = _current_character_race.list_mages_unitsInfo;
        }

        // Cards beyond the list length are hidden; each active card is re-initialised, which
        // resets its unlock state before prices are recomputed below.
        for (int i = 0; i < listUnitsObjectOnScene.Count; i++)
        {
            if (i < _current_units_data.Count)
            {
                listUnitsObjectOnScene[i].gameObject.SetActive(true);
                listUnitsObjectOnScene[i].UnitName = _current_units_data[i].nameUnit;
                listUnitsObjectOnScene[i].IsLevelLock = _current_units_data[i].isLockFromLevel;
                listUnitsObjectOnScene[i].countLevelLock = _current_units_data[i].lockLevel;
                listUnitsObjectOnScene[i].Init();
            }
            else
            {
                listUnitsObjectOnScene[i].gameObject.SetActive(false);
            }
        }

        DisableAllActiveTubes();

        var commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);
        UpdatePriceUnits(commandId, 0);

        // The info panel is cleared because its previous selection may now be a card showing
        // another unit.
        listUnitsObjectOnScene[0].mc_buildInfoPanel.ResetPanel();
    }

    public void DisableAllActiveTubes()
    {
        for (int i = 0; i < listUnitsObjectOnScene.Count; i++)
        {
            listUnitsObjectOnScene[i].tube_active.SetActive(false);
        }
    }
}
