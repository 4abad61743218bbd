/*
 * Backs one unit card in the build panel. Init reads the unit's costs and its linked entry from
 * the player's battle settings, decides the level lock and fills the card. ChackLock then greys
 * and hides a locked card, and ChackPriceActive greys an unlocked card the player cannot afford.
 * IsMoneyLock is set from outside before ChackPriceActive is called. Clicks reach OnClick
 * listeners only while the card is clickable, and SelectUnit opens the info panel for this card.
 */
using System;
using Assets._Scripts.All;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    public class BuildData : MonoBehaviour
    {
        public int GoldCost;
        public int BattlePointCost;
        public UserData.ColorType colorType;
        public string UnitName;
        public string Description;
        public string LinkedKey;
        public bool IsMoneyLock;

        public event Action<BuildData> OnClick;

        public bool IsLevelLock;
        public int countLevelLock;

        public Material GrayMaterial;
        public Image UnitImage;
        public Image FrameImage;
        public Image CoinImage;
        public Image LockImage;
        public Text c_CostText;
        public Text bp_CostText;
        public Text DescriptionText;

        public int Level = 1;
        private bool IsClickable = true;

        public bool IsUnlock = true;

        public BuildInfoPanel mc_buildInfoPanel;

        public GameObject tube_active;
        public GameObject bp_object;

        public void Init()
        {
            // The unit entry gives the costs, while the linked-key entry gives the level, colour,
            // image and unlock state shown on the card.
            // A missing unit or linked entry stays null, and the check below logs it.
            Data.Unit unit, linkedUnit = null;
            if (CrossSettings.BattleSettings.Player.Units.TryGetValue(UnitName, out unit))
                CrossSettings.BattleSettings.Player.Units.TryGetValue(unit.UnitData.linkedKey, out linkedUnit);
            if (unit == null || linkedUnit == null)
            {
                Debug.LogError("Name unit or house: " + UnitName + " is exist in DB");
                return;
            }
            GoldCost = unit.UnitData.gold;
            BattlePointCost = unit.UnitData.battlePoint;
            LinkedKey = unit.UnitData.linkedKey;
            colorType = linkedUnit.talismanType;
            Description = linkedUnit.UnitData.descriptionKey;

            // The player's level lock wins over the stored unlock flag. With user data present,
            // IsLevelLock set and a level below countLevelLock, the card is locked whatever
            // linkedUnit.isUnlock says; for example, level 3 with countLevelLock 5 gives IsUnlock
            // false.
            if (CoreMenu.userData != null && IsLevelLock && CoreMenu.userData.playerInfo.lvl < countLevelLock)
            {
                IsUnlock = false;
            }
            else
            {
                IsUnlock = linkedUnit.isUnlock;
            }

            UnitImage.sprite = linkedUnit.UnitData.view;
            Level = linkedUnit.level;
            // The level text is built from the linked entry's colour and level through
            // LvlUnitGame.ConvertLevel, and ChackLock clears it again if the card is locked.
            DescriptionText.text = Localizer.GetTextLocalize("Level") + " " + LvlUnitGame.ConvertLevel(colorType, Level);
            DescriptionText.color = CoreMenu.GetColorFrameUnit(colorType); 
            c_CostText.text = GoldCost.ToString();

            // A locked card stops here, so the frame, battle point row and price greying below
            // apply only to unlocked cards.
            if (ChackLock())
            {
                return;
            }

            if (colorType != UserData.ColorType.None)
            {
                FrameImage.enabled = true;
                FrameImage.sprite = GameUiController.Instance.GetColorFrame(colorType);
            }
            else
            {
                FrameImage.enabled = false;
            }

            // The battle point row is shown only for a positive cost, and bp_object may be left
            // unassigned on a card.
            if (BattlePointCost > 0)
            {
                if (bp_object != null)
                {
                    bp_object.SetActive(true);
                    bp_CostText.text = BattlePointCost.ToString();
                }
            }
            else
            {
                if (bp_object != null)
                {
                    bp_object.SetActive(false);
                }
            }

            ChackPriceActive();

        }

        /// <summary>
        /// Locked cards keep the grey look ChackLock gave them, so this only switches unlocked
        /// cards between the grey material and the default (null) material.
        /// </summary>
        public void ChackPriceActive()
        {
            if (!IsUnlock)
                return;

            if (IsMoneyLock)
            {
                UnitImage.material = GrayMaterial;
                FrameImage.material = GrayMaterial;
            }
            else
            {
                UnitImage.material = null;
                FrameImage.material = null;
            }
        }

        /// <summary>
        /// Sets the clickable flag and lock visuals from IsUnlock, and returns true when the card
        /// is locked, which Init uses to stop early.
        /// </summary>
        public bool ChackLock()
        {
            if (!IsUnlock)
            {
                IsClickable = false;
                UnitImage.material = GrayMaterial;
                FrameImage.material = GrayMaterial;
                FrameImage.enabled = false;
                CoinImage.enabled = false;
                LockImage.enabled = true;
                DescriptionText.text = string.Empty;
                c_CostText.text = string.Empty;
                if (bp_object != null)
                {
                    bp_object.SetActive(false);
                }
            }
            else
            {
                IsClickable = true;
                FrameImage.enabled = true;
                CoinImage.enabled = true;
                LockImage.enabled = false;
            }
            return !IsUnlock;
        }

        /// <summary>
        /// Ignored while the card is locked; otherwise listeners receive this card.
        /// </summary>
        public void BuildData_OnClick()
        {
            if (!IsClickable)
                return;

            if (OnClick != null)
            {
                OnClick(this);
            }
        }

        public void SelectUnit()
        {
            mc_buildInfoPanel.Activate(this);
        }
    }
}
