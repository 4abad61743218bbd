/*
 * Shop offer that trades crystals for gold: reads id, position, the gold reward and its crystal
 * price from JSON and tags itself as a golds product.
 */
using Boomlagoon.JSON;

public class GoldProduct : ShopProduct
{
    public GoldProduct(JSONObject obj)
    {
        ProductType = ShopData.TypeProduct.golds;
        ID = (int)obj.GetNumber("id");
        Position = (int)obj.GetNumber("position");
        Reward = (int)obj.GetNumber("rewardGolds");
        Price = (int)obj.GetNumber("priceCrystals");
    }

    public int Reward { get; protected set; }
    public int Price { get; protected set; }
}
