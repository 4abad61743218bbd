/*
 * Details panel for the unit card the player picked. Activate copies costs, name, description,
 * level, frame and HP and damage stats from the card and its linked unit entry, lights that card's
 * tube and remembers the card. ResetPanel clears everything and disables buying. Recharge
 * re-evaluates the buy button when prices change, and BuildSelectedUnit passes the remembered card
 * to BuildPlace to start building.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game.Ui;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    public class BuildInfoPanel : MonoBehaviour
    {
        /// <summary>
        /// One stat row; Skills[0] shows HP and Skills[1] the damage range, so the array needs at
        /// least two entries.
        /// </summary>
        [Serializable]
        public class SkillView
        {
            public GameObject Parent;
            public Image Sprite;
            public Text Value;
        }

        public Text CoinCostText;
        public Text BattleCoinCostText;
        public Text Level;
        public LocalUIText Descriprion;
        public LocalUIText Name;
        public LocalUIText lock_text;
        public Image avatar;
        public Image frame_avatar;

        public Button BuyButton;
        public Material GrayMaterial;

        public SkillView[] Skills;

        private BuildData _selectedUnit;

        public void ResetPanel()
        {
            _selectedUnit = null;
            avatar.enabled = false;
            frame_avatar.enabled = false;
            Descriprion.Textlocalize = string.Empty;
            Name.Textlocalize = string.Empty;
            Level.text = string.Empty;
            BuyButton.targetGraphic.material = GrayMaterial;
            BuyButton.interactable = false;
            Skills[0].Value.text = string.Empty;
            Skills[1].Value.text = string.Empty;
        }

        public void Activate(BuildData data)
        {
            GameUiController.Instance.CheckTutorialObjects(1);

            avatar.enabled = true;
            frame_avatar.enabled = true;
            // Buying is enabled only when the card is both unlocked and affordable; either lock
            // greys the button.
            BuyButton.targetGraphic.material = data.IsMoneyLock || !data.IsUnlock ? GrayMaterial : null;
            BuyButton.interactable = !(data.IsMoneyLock || !data.IsUnlock);

            // A level-locked card hides the buy button and shows the lock text with the required
            // level filled in.
            if (!data.IsUnlock)
            {
                BuyButton.gameObject.SetActive(false);
                lock_text.gameObject.SetActive(true);
                lock_text.text = String.Format(Localizer.GetTextLocalize("lock_build_unit"), data.countLevelLock);
            }
            else
            {
                BuyButton.gameObject.SetActive(true);
                lock_text.gameObject.SetActive(false);
            }

            // Stats and text keys come from the linked entry, not from the card's own unit name,
            // and the indexer expects that key to exist.
            var unit = CrossSettings.BattleSettings.Player.Units[data.LinkedKey];

            CoinCostText.text = data.GoldCost.ToString();
            BattleCoinCostText.text = data.BattlePointCost.ToString();

            Descriprion.Textlocalize = unit.UnitData.descriptionKey;
            Name.Textlocalize = unit.UnitData.nameKey;
            Name.color = CoreMenu.GetColorFrameUnit(data.colorType);
            Level.text = Localizer.GetTextLocalize("level") + "  " + LvlUnitGame.ConvertLevel(data.colorType, data.Level);
            avatar.sprite = data.UnitImage.sprite;
            frame_avatar.sprite = GameUiController.Instance.GetColorFrame(data.colorType);
            // When GetColorFrame returns no sprite, the frame image is hidden rather than drawn
            // empty.
            if (frame_avatar.sprite != null)
            {
                frame_avatar.enabled = true;
            }
            else
            {
                frame_avatar.enabled = false;
            }
            Skills[0].Value.text = unit.UnitData.unitStats.hp.ToString();
            Skills[1].Value.text = unit.UnitData.unitStats.minDamage + " - " + unit.UnitData.unitStats.maxDamage;

            // Tubes on all cards are turned off before this one is lit, so only the selected card
            // shows one.
            GameUiController.Instance.mc_BuildPanelController.DisableAllActiveTubes();

            data.tube_active.SetActive(true);
            _selectedUnit = data;
        }

        /// <summary>
        /// BuildPanelController.UpdatePriceUnits calls this after it has refreshed IsMoneyLock on
        /// every unlocked card.
        /// </summary>
        public void Recharge()
        {
            if (_selectedUnit == null)
            {
                return;
            }

            BuyButton.targetGraphic.material = _selectedUnit.IsMoneyLock || !_selectedUnit.IsUnlock ? GrayMaterial : null;
            BuyButton.interactable = !(_selectedUnit.IsMoneyLock || !_selectedUnit.IsUnlock);
        }

        /// <summary>
        /// Does nothing until a card has been selected since the last reset.
        /// </summary>
        public void BuildSelectedUnit()
        {
            if (_selectedUnit == null)
            {
                return;
            }

            GameUiController.Instance.CheckTutorialObjects(2);

            GameControll.BuildPlace.Instance.StartBuild(_selectedUnit);
        }
    }
}
