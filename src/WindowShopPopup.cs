/*
 * Shop confirmation popup that shows either a chest offer or a plain product, chosen by the type
 * of Show's first argument, and fills the labels, icon and price button for it. Both setters
 * compare the player's crystals with the price, pick the button sprite and set notMoney.
 * Button_Click calls ShopPage.Buy and hides the popup only when notMoney is true.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class WindowShopPopup : BasicWindow 
{
    [SerializeField] private ShopPage shop;

    [Header("Gold")]
    [SerializeField]
    GameObject content;
    [Header("UI Element")]
    [SerializeField]
    private Text labelHeader;
    [SerializeField]
    private Image iconProduct;
    [SerializeField]
    private Text Lebel_Count;

    [Header("ButtonBuy")]
    [SerializeField]
    private Image imgButton;
    [SerializeField]
    private Text lebelButton;

    [Space]
    [SerializeField]
    List<Sprite> beckButton;

    [Space(10)]
    [Header("Сhest")]
    [SerializeField]
    GameObject contentСhest;
    [SerializeField]
    Image iconСhestBox;
    [SerializeField]
    Text lebelHead;

    [Header("Managers Panel Inform")]
    [SerializeField]
    InformerContents informerTalisman;
    [SerializeField]
    InformerContents informerXP;
    [SerializeField]
    InformerContents informerGold;

    [Header("ButtonBuy")]
    [SerializeField]
    private Image imgСhestButton;
    [SerializeField]
    private Text lebelСhestButton;


    /// <summary>
    /// Set true when the player's crystals are at least the price; Button_Click buys only then.
    /// </summary>
    private bool notMoney;


    #region Base

      /// <summary>
      /// Needs at least one argument. The type must match exactly, so a subclass of ChestProduct
      /// would take the other path.
      /// </summary>
      public override void Show(params object[] parm)
    {
        base.Show();

        //Проверяем, если это сундук
        if (typeof(ChestProduct) == parm[0].GetType())
        {
            contentСhest.SetActive(true);
            content.SetActive(false);
            SetСhest((ChestProduct)parm[0]);
        }
        else
        {
            contentСhest.SetActive(false);
            content.SetActive(true);
            SetGold(parm);
        }
         
    }

    #endregion

    #region SetData

    void SetСhest(ChestProduct chest)
    {
        //Икноку 
        iconСhestBox.sprite = CoreMenu.myAddress.GetSpriteChest(chest.Name, false);
        //Тема
        string raceTitle = Localizer.GetTextLocalize("Title_" + ((int)CoreMenu.userData.GetRaceInfo().title).ToString());
        string chestName = Localizer.GetTextLocalize(chest.Name);
        lebelHead.text = string.Format("{0}\n <color=#EB9131FF>{1}</color> ", raceTitle, chestName);

        //Informer
        informerTalisman.Active = false;
        informerXP.Active = false;
        informerGold.Active = false;

        foreach (ChestProduct.GPAwardsInfo getItems in chest.awards)
        {

            if (getItems.typeAward == "talismans")
                informerTalisman.SetLebel(getItems.minValue, getItems.maxValue);
            else if (getItems.typeAward == "golds")
                informerGold.SetLebel(getItems.minValue, getItems.maxValue);
            else if (getItems.typeAward == "experience")
                informerXP.SetLebel(getItems.minValue, getItems.maxValue);
        }

        //Button Buy
        lebelСhestButton.text = chest.CostCrystals.ToString();

        //Если не хватает денег
        if (CoreMenu.userData.playerInfo.crystals >= chest.CostCrystals)
        {
            notMoney = true;
            imgСhestButton.sprite = beckButton[0];
        }
        else
        {
            notMoney = false;
            imgСhestButton.sprite = beckButton[1];
        }
    }

    /// <summary>
    /// Expects a title key string, a Sprite, a count int and a price int, in that order. With fewer
    /// than four arguments it logs an error and leaves the view as it was. Arguments of the wrong
    /// type throw InvalidCastException at their cast.
    /// </summary>
    void SetGold(params object[] parm)
    {
        if (parm.Length < 4)
        {
            Debug.LogError("Не недостаточное количество параметра");
            return;
        }

        //Тема
        labelHeader.text = Localizer.GetTextLocalize((string)parm[0]);
        //Икноку 
        iconProduct.sprite = (Sprite)parm[1];
        iconProduct.SetNativeSize();
        //Кол
        Lebel_Count.text = ((int)parm[2]).ToString();
        //Цена
        int crystals = ((int)parm[3]);
        lebelButton.text = crystals.ToString();

        //Если не хватает денег
        if (CoreMenu.userData.playerInfo.crystals >= crystals)
        {
            notMoney = true;
            imgButton.sprite = beckButton[0];
        }
        else
        {
            notMoney = false;
            imgButton.sprite = beckButton[1];
        }

    }

    #endregion

    public void Button_Click()
    {
        if (notMoney)
        {
            shop.Buy();
            Hide();
        }
    }

    [System.Serializable]
    struct InformerContents
    {
        public GameObject objectUI;
        public Text lebel;

        public bool Active { set { objectUI.SetActive(value); } }

        /// <summary>
        /// Shows the informer. e.g. 10 and 25 give "10 - 25", while 5 and 5 give "5".
        /// </summary>
        public void SetLebel(int min, int max)
        {
            Active = true;
            if (min == max)
                lebel.text = min.ToString();
            else
                lebel.text = string.Format("{0} - {1}", min, max);
        }
    }
}
