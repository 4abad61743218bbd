/*
 * Serializable widget groups copy the player's profile from CoreMenu.userData into texts, images
 * and fill bars: name, level and experience, currency counts, and a badge that hides at zero. The
 * other classes only pair sprites and colours with a talisman colour, race, rank title or chest
 * name, for lists set up in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using MainMenu.AdditionsToUser;

namespace MainMenu.UIOther
{
    [System.Serializable]
    public class UIUserInfo
    {
        [SerializeField]
        private Image avatarFoto;
        [SerializeField]
        private Text lebelNikName;
        [SerializeField]
        private Text lebelLevel;
        [SerializeField]
        private Image barProgressXp;

        public void SetDataInfo()
        {
            PlayerInfo info = CoreMenu.userData.playerInfo;
            lebelNikName.text = info.name;
            lebelLevel.text = info.lvl.ToString();

            SetProgressXp(info.GetCurrentExp, info.nextLvlExperience);
        }

        /// <summary>
        /// Uses the same whole-percent rounding as the rating bar. For example, 450 of 1000
        /// experience gives 45000 / 1000 = 45, so the fill is 0.45. With 0 or less experience the
        /// fill is that value, and next is not divided by.
        /// </summary>
        private void SetProgressXp(int cur,int next)
        {
            float fill = cur;
            if (fill > 0f)
            {
                fill = (cur * 100 / next) / 100f;
            }

            barProgressXp.fillAmount = fill;
        }
    }

    [System.Serializable]
    public class UIPanelAccount
    {
        [SerializeField]
        private Text lebelCoin;
        [SerializeField]
        private Text lebelCrystal;
        [SerializeField]
        private Text lebelTalisman;

        public void UpdateData()
        {
            PlayerInfo info = CoreMenu.userData.playerInfo;
            lebelCoin.text = info.golds.ToString();
            lebelCrystal.text = info.crystals.ToString();
            lebelTalisman.text = info.talismans.ToString();
        }
    }

    [System.Serializable]
    public class UILebelNotification
    {
        public GameObject panelObject;
        public Text lebel;

        /// <summary>
        /// Reads and sets the badge through its panel's own active flag, so it also reflects
        /// changes made to panelObject elsewhere.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return panelObject.activeSelf; 
            }
            set
            {
                panelObject.SetActive(value);
            }
        }

        /// <summary>
        /// A count of zero or less hides the badge without touching the text, and a positive count
        /// shows it with the number.
        /// </summary>
        public void SetCount(int count)
        {
            if (count <= 0)
            {
                IsActive = false;
            }
            else
            {
                IsActive = true;
                lebel.text = count.ToString();
            }
        }
    }

    /// <summary>
    /// The frame sprite and colour of a unit of one talisman colour.
    /// </summary>
    [System.Serializable]
    public class UnitFrameColor
    {
        public UserData.ColorType colorType;
        public Sprite frame;
        public Color color;
    }

    /// <summary>
    /// A race's coat of arms: its logos, its character picture and its background colour.
    /// </summary>
    [System.Serializable]
    public class CoatOfArmsRace
    {
        public UserData.RaceType race;
        public Sprite logo;
        public Sprite logoSmall;
        public Sprite charLogo;
        public Color color;
    }

    /// <summary>
    /// The goblet icon and colour of one rank title.
    /// </summary>
    [System.Serializable]
    public class RangGoblet
    {
        public Sprite iconGoblet;
        public Color color;
    }

    /// <summary>
    /// The closed and open sprites of the chest with this name.
    /// </summary>
    [System.Serializable]
    public class UIChestSprite
    {
        public string name;
        public Sprite chestClose;
        public Sprite chestOpen;
    }
}
