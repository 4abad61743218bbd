/*
 * Parses the shop JSON into chest, gold and crystal offer lists, each sorted by its position
 * field, and keeps a counter read from the same JSON.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;

public class ShopData
{
    public enum TypeProduct
    {
        chest,
        golds,
        crystals
    }

    public ShopData(string strJson)
    {
        JSONObject jsonObject = JSONObject.Parse(strJson);

        this.counter = (int)jsonObject.GetNumber("counter");

        chests = new List<ChestProduct>();
        foreach (JSONValue item in jsonObject.GetArray("chests"))
        {
            chests.Add(new ChestProduct(item.Obj)); 
        }
        // List.Sort is not stable, so offers with equal positions may come out in any order.
        chests.Sort((a, b) => a.Position.CompareTo(b.Position)); // Сортируем по полю position

        golds = new List<GoldProduct>();
        foreach (JSONValue item in jsonObject.GetArray("golds"))
        {
            golds.Add(new GoldProduct(item.Obj));
        }
        golds.Sort((a, b) => a.Position.CompareTo(b.Position));

        crystals = new List<CrystalProduct>();
        foreach (JSONValue item in jsonObject.GetArray("crystals"))
        {
            crystals.Add(new CrystalProduct(item.Obj));
        }
        crystals.Sort((a, b) => a.Position.CompareTo(b.Position));
    }

    public List<ChestProduct> chests;
    public List<GoldProduct> golds;
    public List<CrystalProduct> crystals;
    int counter;
    /// <summary>
    /// Each read increments first and returns the new value, so a stored 5 yields 6, then 7.
    /// </summary>
    public int GetCounter
    {
        get { counter++; return counter; }
    }
}
