/*
 * Shop shelves that share one interface. Init fills the first three product widgets from the
 * matching CoreMenu.shopData list, and Button_Click passes the product at the clicked index to the
 * ShopPage purchase flow. The chest shelf shows a localized title, name, icon and either a price
 * or a free marker. The crystal shelf shows the reward. The gold shelf shows the reward and price,
 * and also sends a product name and icon. Each shelf needs at least three widgets and three data
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIStoreShelf : MonoBehaviour
{
    public abstract void Init();

    public abstract void Button_Click(int idButton);
}

public class UIStoreShelf_Chests : UIStoreShelf
{
    [SerializeField] private ShopPage shop;

    [Space]
    [SerializeField] private List<UIProduct> products = new List<UIProduct>();

    public override void Init()
    {
        for (int i = 0; i < 3; i++)
            products[i].Init(CoreMenu.shopData.chests[i]);
    }

    public override void Button_Click(int idButton)
    {
        // Chests and crystals send an empty product name and no icon; only the gold shelf supplies
        // both.
        string nameProduct = string.Empty;
        shop.BuyForPreparation(CoreMenu.shopData.chests[idButton], nameProduct, null);
    }

    [System.Serializable]
    private class UIProduct
    {
        public Text lebelTitle;
        public Text lebelName;
        public Image icon;
        public Text costLebel;
        public GameObject costImgCoin;
        public GameObject costImgCrystal;
        public GameObject costFree;

        public void Init(ChestProduct data)
        {
            // The title comes from the user's race title, not from the chest, so all three chests
            // show the same title.
            lebelTitle.text = Localizer.GetTextLocalize("Title_" + CoreMenu.userData.GetRaceInfo().title);
            lebelName.text = Localizer.GetTextLocalize(data.Name);
            icon.sprite = CoreMenu.myAddress.GetSpriteChest(data.Name, true);

            // Free chests hide the price. Otherwise gold is shown when the gold cost is above
            // zero, and the crystal cost is shown in every other case, including when both costs
            // are zero.
            if (data.IsFree)
            {
                costLebel.gameObject.SetActive(false);
                costImgCoin.SetActive(false);
                costImgCrystal.SetActive(false);
                costFree.SetActive(true);
            }
            else
            {
                costFree.SetActive(false);
                costLebel.gameObject.SetActive(true);
                if (data.CostGolds > 0)
                {
                    costImgCoin.SetActive(true);
                    costImgCrystal.SetActive(false);
                    costLebel.text = data.CostGolds.ToString();
                }
                else
                {
                    costImgCoin.SetActive(false);
                    costImgCrystal.SetActive(true);
                    costLebel.text = data.CostCrystals.ToString();
                }
            }
        }
    }
}

public class UIStoreShelf_Crystals : UIStoreShelf
{
    [SerializeField] private ShopPage shop;

    [Space]
    [SerializeField] private List<UIProduct> products = new List<UIProduct>();

    public override void Init()
    {
        for (int i = 0; i < 3; i++)
            products[i].Init(CoreMenu.shopData.crystals[i]);
    }

    public override void Button_Click(int idButton)
    {
        string nameProduct = string.Empty;
        shop.BuyForPreparation(CoreMenu.shopData.crystals[idButton], nameProduct, null);
    }

    [System.Serializable]
    private class UIProduct
    {
        [SerializeField] private Text lebelReward;

        public void Init(CrystalProduct data)
        {
            lebelReward.text = data.Reward.ToString();
        }
    }
}

public class UIStoreShelf_Gold : UIStoreShelf
{
    [SerializeField] private ShopPage shop;

    [Space]
    [SerializeField] private List<UIProduct> products = new List<UIProduct>();

    [Space]
    [SerializeField] private List<Sprite> iconProduct = new List<Sprite>();

    public override void Init()
    {
        for (int i = 0; i < 3; i++)
            products[i].Init(CoreMenu.shopData.golds[i]);
    }

    public override void Button_Click(int idButton)
    {
        // The id is zero-based while the name is one-based: button 0 sends "Gold_Product_1"
        // together with iconProduct[0].
        string nameProduct = string.Format("Gold_Product_{0}", idButton + 1);
        shop.BuyForPreparation(CoreMenu.shopData.golds[idButton], nameProduct, iconProduct[idButton]);
    }

    [System.Serializable]
    private class UIProduct
    {
        [SerializeField] private Text lebelReward;
        [SerializeField] private Text lebelCost;

        public void Init(GoldProduct data)
        {
            lebelReward.text = data.Reward.ToString();
            lebelCost.text = data.Price.ToString();
        }
    }
}
