/*
 * Shop page with three shelves. Show scrolls to a position chosen by SetOpenPos and initialises
 * the shelves. BuyForPreparation sends a product either to a confirmation popup or, for crystals,
 * to GoogleBillingManager.purchase. Buy sends the server request, and its reply updates the
 * player. currentBuyProduct carries the choice between these steps, and the static _my lets
 * AnswerFromGoogle reach the page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopPage : BasicPage
{
    private static ShopPage _my;
    [SerializeField] private RectTransform content;
    [Space]
    [SerializeField] private UIStoreShelf shelfChests;
    [SerializeField] private UIStoreShelf shelfGold;
    [SerializeField] private UIStoreShelf shelfCrystals;
    private ShopProduct currentBuyProduct;
    private float openPos;

    public void Start()
    {
        if (!_my)
        {
            _my = this;
        }
    }

    /// <summary>
    /// Button 0 targets the gold shelf and button 1 the crystal shelf. Negating the shelf's y moves
    /// that shelf to the content's origin.
    /// </summary>
    public void SetOpenPos(int button)
    {
        if (button == 0)
        {
            openPos = -shelfGold.transform.localPosition.y;
        }
        if (button == 1)
        {
            openPos = -shelfCrystals.transform.localPosition.y;
        }
    }

    public override void Show()
    {
		base.Show();
		content.localPosition = new Vector3(0, openPos, 0);
		shelfChests.Init();
		shelfGold.Init();
		shelfCrystals.Init();
		// The position applies to one showing only; the next Show opens at 0 unless SetOpenPos is
		// called again.
		openPos = 0;
    }


    public void BuyForPreparation(ShopProduct product, string header, Sprite icon)
    {
        currentBuyProduct = product;
        if (product.ProductType == ShopData.TypeProduct.chest)
        {
            ChestProduct cS = (ChestProduct)product;
            UIManager.myAddress.OpenWindow("ShopPopup", new object[]{cS});
        }
        else if (product.ProductType == ShopData.TypeProduct.golds)
        {
            GoldProduct cG = (GoldProduct)product;
            UIManager.myAddress.OpenWindow("ShopPopup", new object[]{header, icon, cG.Reward, cG.Price});
        }
        else if (product.ProductType == ShopData.TypeProduct.crystals)
        {
            // Product ID 2 maps to "pay_2" and ID 3 to "pay_3"; any other ID uses "pay_1".
            string id_product = "pay_1";
            if (currentBuyProduct.ID == 2)
            {
                id_product = "pay_2";
            }
            else if (currentBuyProduct.ID == 3)
            {
                id_product = "pay_3";
            }
            GoogleBillingManager.purchase(id_product);
        }
    }

    public static void AnswerFromGoogle()
    {
        // Buys only a product chosen through BuyForPreparation that has no reply yet; Start must
        // have set _my first.
        if (_my.currentBuyProduct != null)
        {
            _my.Buy();
        }
    }

    public void Buy()
    {
        List<Parametr> param;
        param = new List<Parametr>
        {
            new Parametr()
            {
                Key = "type",
                Value = currentBuyProduct.ProductType.ToString(),
            },
            new Parametr()
            {
                Key = "productId",
                Value = currentBuyProduct.ID.ToString()
            }
        };
        if (currentBuyProduct.ProductType == ShopData.TypeProduct.crystals)
        {
            param.Add(new Parametr()
            {
                Key = "counter",
                Value = CoreMenu.shopData.GetCounter.ToString()
            });
        }

        RequestController.Send(RequestController.Request.ShopBuy, Callback_Buy, param.ToArray());
    }

    private void Callback_Buy(string strJson)
    {
        // The product is cleared before parsing. A reply with "message" ends without updating the
        // player, and a reply with "name" first opens the chest awards window.
        currentBuyProduct = null;
        Boomlagoon.JSON.JSONObject jsInfo = Boomlagoon.JSON.JSONObject.Parse(strJson);
        if (jsInfo.ContainsKey("message"))
        {
            return;
        }
        if (jsInfo.ContainsKey("name"))
        {
        UIManager.myAddress.OpenAwardsChest(jsInfo.GetString("name"), jsInfo.GetObject("awards").ToString());
        }
        CoreMenu.userData.playerInfo.UpdatePlayerInfo(jsInfo.GetObject("playerInfo"));
        UIManager.myAddress.UpdateUserInfo();
    }
}
