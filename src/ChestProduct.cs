/*
 * Builds a shop chest offer from a JSON object: its gold and crystal prices, free flag and the
 * list of award ranges it can give.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;

public class ChestProduct : ShopProduct
{
    /// <summary>
    /// Numbers come back from GetNumber as doubles and are cast to int, so a value such as 2.9
    /// becomes 2.
    /// </summary>
    public ChestProduct(JSONObject obj)
    {
        ID = (int)obj.GetNumber("id");
        Position = (int)obj.GetNumber("position");
        Name = obj.GetString("name");
        CostGolds = (int)obj.GetNumber("golds");
        CostCrystals = (int)obj.GetNumber("crystals");
        IsFree = obj.GetBoolean("isFree");
        ProductType = ShopData.TypeProduct.chest;

        awards = new List<GPAwardsInfo>();
        JSONArray jarr = obj.GetArray("awardsInfo");

        foreach (JSONValue item in jarr)
        {
            awards.Add(new GPAwardsInfo(item.Obj));
        }
    }

    public string Name { get; protected set; }
    public int CostGolds { get; protected set; }
    public int CostCrystals { get; protected set; }
    public bool IsFree { get; protected set; }

    public List<GPAwardsInfo> awards;

    /// <summary>
    /// One possible award: its type string and the range from minValue to maxValue, read from each
    /// entry of the awardsInfo array.
    /// </summary>
    public struct GPAwardsInfo
    {
        public string typeAward;
        public int minValue;
        public int maxValue;

        public GPAwardsInfo(JSONObject obj)
        {
            typeAward = obj.GetString("typeAward");
            minValue = (int)obj.GetNumber("minValue");
            maxValue = (int)obj.GetNumber("maxValue");
        }
    }
}
