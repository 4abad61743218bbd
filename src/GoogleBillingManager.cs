/*
 * Wraps the Android billing plugin's AndroidInAppPurchaseManager in static methods. init registers
 * three products, hooks the purchase, consume and setup callbacks, connects, and also starts
 * Firebase Analytics. When setup succeeds, product details are fetched and every owned purchase
 * goes to SKUApplay, which consumes the three pay SKUs. A successful purchase goes through the
 * same consumption, and each successful consume calls ShopPage.AnswerFromGoogle. Awake stores the
 * component as instance.
 */
using UnityEngine;


public class GoogleBillingManager : MonoBehaviour
{
    public const string PURCHAS_REMOVE_ADS = "remove_ad";
    public const string PURCHAS_1 = "pay_1";
    public const string PURCHAS_2 = "pay_2";
    public const string PURCHAS_3 = "pay_3";
    /// <summary>
    /// This SKU is consumed after a purchase but is not registered through AddProduct.
    /// </summary>
    public const string PURCHAS_TEST = "android.test.purchased";
    public static GoogleBillingManager instance;

    void Awake()
    {
        instance = this;
    }
    //--------------------------------------
    // Initialization
    //--------------------------------------
    public static void init()
    {
        // Repeat calls return here, which also skips the Firebase setup below.
        if (ListnersAdded) { return; }
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_1);
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_2);
        AndroidInAppPurchaseManager.Client.AddProduct(PURCHAS_3);
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.Client.Connect();
        ListnersAdded = true;

        SA.AndroidNative.Firebase.Analytics.Init();
        SA.AndroidNative.Firebase.Analytics.SetEnabled(true);
    }

    /// <summary>
    /// The result arrives later through OnProductPurchased.
    /// </summary>
    public static void purchase(string SKU)
    {
        AndroidInAppPurchaseManager.Client.Purchase(SKU);
    }

    public static void consume(string SKU)
    {
        AndroidInAppPurchaseManager.Client.Consume(SKU);
    }

    private static bool _isInited = false;
    public static bool isInited { get { return _isInited; } }

    /// <summary>
    /// The handler unsubscribes itself after one result, so each call gets one callback.
    /// </summary>
    public void ReImportPurchase()
    {
        AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
    }

    public void TestOnCheat()
    {
        ReImportPurchase();
    }
    //------------------------------------------
    // Events
    //------------------------------------------
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        // Consuming a pay SKU lets the same product be bought again. Any other SKU is left as it
        // is.
        if (purchase.SKU == PURCHAS_1)
        {
            consume(PURCHAS_1);
        }
        else if (purchase.SKU == PURCHAS_2)
        {
            consume(PURCHAS_2);
        }
        else if(purchase.SKU == PURCHAS_3)
        {
            consume(PURCHAS_3);
        }
        else if (purchase.SKU == PURCHAS_TEST)
        {
            consume(PURCHAS_TEST);
        }
    }

    private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        if(purchase.SKU == PURCHAS_1)
        {
        }
        else if(purchase.SKU == PURCHAS_2)
        {
        }
        else if(purchase.SKU == PURCHAS_3)
        {
        }
        // Runs after every successful consume, whatever the SKU.
        ShopPage.AnswerFromGoogle();
    }

    private static void OnProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            OnProcessingPurchasedProduct(result.Purchase);
        }
        else
        {

        }
    }

    private static void OnProductConsumed(BillingResult result)
    {
        if (result.IsSuccess)
        {
            OnProcessingConsumeProduct(result.Purchase);
        }
        else
        {

        }

    }

    private static void OnBillingConnected(BillingResult result)
    {
        // The handler unsubscribes first, so it runs once per subscription.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.IsSuccess)
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
        }
    }

    private static void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
        if (result.IsSuccess)
        {
            // _isInited turns true only after product details load successfully.
            _isInited = true;
            // Any purchase still in the inventory, such as one bought but not yet consumed, is
            // settled here.
            foreach(var a in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
            {
                SKUApplay(a.SKU);
            }
            
        }
        else
        {

        }
    }

    private static void SKUApplay(string _SKU)
    {
        if (_SKU == PURCHAS_1)
        {
            consume(PURCHAS_1);
        }
        else if (_SKU == PURCHAS_2)
        {
            consume(PURCHAS_2);
        }
        else if (_SKU == PURCHAS_3)
        {
            consume(PURCHAS_3);
        }
        else if(_SKU == PURCHAS_REMOVE_ADS)
        {
        }
    }


    private static bool ListnersAdded = false;
    private static System.Action<BillingResult> mf;
    private static System.Action<BillingResult> mg;
    private static System.Action<BillingResult> mh;
    private static System.Action<BillingResult> mj;
    private static System.Action<BillingResult> mk;
    private static System.Action<BillingResult> ml;
    private static System.Action<BillingResult> mm;

}
