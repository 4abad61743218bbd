/*
 * Fills one barracks plate for a unit and passes clicks on it to a barracks page. InitPlate stores
 * the unit and, for an active unit, shows its card, its level and, when a next level exists, gold
 * and talisman progress against the player's current totals. Inactive units get both panels hidden
 * and an inactive card. The upgrade marker replaces the level label only when both bars report
 * full. Clicks do nothing until SetEventClick has supplied a page.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MainMenu;
using MainMenu.AdditionsToUser;

public class UnitPlate : MonoBehaviour, IPointerClickHandler
{
    [Serializable] private class BProgressBar
    {
        [SerializeField] private Image imgProgress;
        [SerializeField] private Text labelCount;
        [SerializeField] private GameObject ProgressFull;

        /// <summary>
        /// Full state is read back from the indicator object, so it reflects the most recent
        /// SetProgress call.
        /// </summary>
        public bool IsLvlUp { get { return ProgressFull.activeSelf; } }

        public void SetProgress(int howMuch, int cost)
        {
            labelCount.text = string.Format("{0}/{1}", howMuch, cost);

            // Owning at least the cost counts as full, e.g. 150 of 120; the fill image keeps its
            // previous amount in this branch.
            if (cost <= howMuch)
            {
                ProgressFull.SetActive(true);
            }
            else
            {
                if (ProgressFull.activeSelf)ProgressFull.SetActive(false);
                float fill = 0;
                // Fill is the ratio howMuch/cost clamped by the branch: 30 of 120 gives
                // 30*100/120/100 = 0.25. Zero or negative owned leaves it at 0, and cost is above
                // howMuch here, so it is never zero or negative with positive howMuch.
                if (howMuch > 0) fill = howMuch * 100f / cost / 100f;
                imgProgress.fillAmount = fill;
            }
        }
    }

    [Serializable] private class BPanelLevel
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject upgrade;
        [SerializeField] private Text lebelLvl;

        public bool Active
        {
            get { return panel.activeSelf; }
            set { panel.SetActive(value); }
        }

        /// <summary>
        /// Showing a level always hides the upgrade marker and restores the label, so a plate
        /// initialised again starts from the level view.
        /// </summary>
        public void SetLevel(int lvl, UserData.ColorType colorType)
        {
            if (!Active)
                Active = true;

            if (upgrade.activeSelf)
                upgrade.SetActive(false);

            if (!lebelLvl.gameObject.activeSelf)
                lebelLvl.gameObject.SetActive(true);

            lebelLvl.text = string.Format("{0} {1}", Localizer.GetTextLocalize("Level"), lvl);
            lebelLvl.color = CoreMenu.GetColorFrameUnit(colorType);
        }

        /// <summary>
        /// Once the marker shows, further calls change nothing; the level label is hidden in its
        /// place.
        /// </summary>
        public void ShowUpgrade()
        {
            if (!upgrade.activeSelf)
            {
                upgrade.SetActive(true);
                lebelLvl.gameObject.SetActive(false);
            }
        }
    }

    [SerializeField] private UnitCard unitCard;
    [SerializeField] private BPanelLevel panelLevel;

    [Header("ProgressBar"), SerializeField] private GameObject panelProgress;
    [SerializeField] private BProgressBar barCoin;
    [SerializeField] private BProgressBar barTalisman;


    InfoUnit curUnit;
    BarrackPage myBarrackPage;

    public void SetEventClick(BarrackPage barak)
    {
        myBarrackPage = barak;
    }

    public void InitPlate(InfoUnit unit)
    {
        curUnit = unit;

        if (curUnit.IsActive)
        {
            unitCard.SetData(curUnit.raceId, curUnit.name, curUnit.GetColor);
            // The raw level is converted using the unit's color before display, and the same color
            // tints the label.
            panelLevel.SetLevel(LvlUnitGame.ConvertLevel(curUnit.GetColor, curUnit.lvl), curUnit.GetColor);

            if (curUnit.IsNextLelel)
            {
                panelProgress.SetActive(true);
                int howMuch = CoreMenu.userData.playerInfo.golds;
                barCoin.SetProgress(howMuch, curUnit.goldToNextLvl);

                howMuch = CoreMenu.userData.playerInfo.talismans;
                barTalisman.SetProgress(howMuch, curUnit.talismanToNextLvl);

                // Both bars were just set in this call, so their full states belong to the current
                // unit and not an earlier one.
                if (barCoin.IsLvlUp && barTalisman.IsLvlUp)
                {
                    panelLevel.ShowUpgrade();
                }
            }
            else
            {
                panelProgress.SetActive(false);
            }
        }
        else
        {
            // Inactive units show no level or progress at all, only the inactive card.
            panelLevel.Active = false;
            panelProgress.SetActive(false);
            unitCard.SetNotActive();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (myBarrackPage != null)
        {
            // If InitPlate has not run yet, curUnit is still null here.
            myBarrackPage.Open_UnitUDescription(curUnit);
        }
    }
}
