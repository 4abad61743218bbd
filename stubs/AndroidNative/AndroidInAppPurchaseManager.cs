// Stand-in for the Android Native plugin's Google Play billing (AndroidInAppPurchaseManager,
// BillingResult, GooglePurchaseTemplate): there is no store here, so it answers unpaid. Setup and
// product details succeed, the inventory starts empty and a purchase fails, unless a test has
// approved it beforehand through UnityStandIn.Billing. Results arrive later, on the frame loop,
// as the store's answers do.
using System;
using System.Collections.Generic;

public class AndroidInAppPurchaseManager
{
    public static AndroidInAppPurchaseManager Client { get; } = new AndroidInAppPurchaseManager();

    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    private readonly HashSet<string> _products = new HashSet<string>();

    public BillingInventory Inventory { get; } = new BillingInventory();

    public void AddProduct(string sku) => _products.Add(sku);

    public void Connect() => Answer(() => ActionBillingSetupFinished, new BillingResult(true, null));

    public void RetrieveProducDetails() => Answer(() => ActionRetrieveProducsFinished, new BillingResult(true, null));

    public void Purchase(string sku)
    {
        var paid = _products.Contains(sku) && UnityStandIn.Billing.Approved.Remove(sku);
        var purchase = new GooglePurchaseTemplate(sku);
        if (paid) Inventory.Purchases.Add(purchase);
        Answer(() => ActionProductPurchased, new BillingResult(paid, purchase));
    }

    public void Consume(string sku)
    {
        var owned = Inventory.Purchases.Find(p => p.SKU == sku);
        if (owned != null) Inventory.Purchases.Remove(owned);
        Answer(() => ActionProductConsumed, new BillingResult(owned != null, owned ?? new GooglePurchaseTemplate(sku)));
    }

    // The handlers are read when the answer arrives, not when the request is made.
    private static void Answer(Func<Action<BillingResult>> handlers, BillingResult result) =>
        UnityStandIn.Billing.Deliver(() => handlers()?.Invoke(result));
}

public class BillingResult
{
    public bool IsSuccess { get; }
    public GooglePurchaseTemplate Purchase { get; }

    internal BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
    {
        IsSuccess = isSuccess;
        Purchase = purchase;
    }
}

public class GooglePurchaseTemplate
{
    public string SKU { get; }

    internal GooglePurchaseTemplate(string sku) { SKU = sku; }
}

/// <summary>What the player owns and has not consumed yet.</summary>
public class BillingInventory
{
    public List<GooglePurchaseTemplate> Purchases { get; } = new List<GooglePurchaseTemplate>();
}

namespace UnityStandIn
{
    /// <summary>The test's side of the billing stand-in.</summary>
    public static class Billing
    {
        internal static readonly HashSet<string> Approved = new HashSet<string>();

        /// <summary>
        /// Lets the next purchase of this product succeed, as if the player had paid. Only a test calls
        /// this; nothing in the game or the example does.
        /// </summary>
        public static void ApproveNextPurchase(string sku) => Approved.Add(sku);

        internal static void Deliver(Action answer) => FrameCallbacks.Of("AndroidNative").Post(answer);
    }
}
