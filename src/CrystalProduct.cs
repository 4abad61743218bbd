/*
 * Shop offer that grants crystals: reads id, position and the rewardCrystals amount from JSON and
 * tags itself as a crystals product.
 */
using Boomlagoon.JSON;

public class CrystalProduct : ShopProduct
{
    public CrystalProduct(JSONObject obj)
    {
        ID = (int)obj.GetNumber("id");
        Position = (int)obj.GetNumber("position");
        Reward = (int)obj.GetNumber("rewardCrystals");
        ProductType = ShopData.TypeProduct.crystals;

    }

    public int Reward { get; protected set; }
}
