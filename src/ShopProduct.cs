/// <summary>
/// Base for shop offers, holding the id, display position and product kind that each subclass sets
/// from JSON.
/// </summary>
public class ShopProduct {

    public ShopProduct() { }

   public int ID { get; protected set; }
   public int Position { get; protected set; }
    public ShopData.TypeProduct ProductType { get; protected set; }

}
