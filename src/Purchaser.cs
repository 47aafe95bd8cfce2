/*
 * Registers the four coin packs as consumable products with Unity IAP at Start and buys one on
 * request. When the store reports a purchase, it starts the StoreManager's buyCoins with that
 * pack's coins from PackCoins. A buy works only after OnInitialized has stored the controller;
 * before that it only logs. Every processed purchase is reported as Complete, whether its product
 * is known or not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys the store's coin packs through the platform store; a completed purchase hands the pack's
/// coins to the store manager.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public const string PRODUCT_COINS = "coins";
    public const string PRODUCT_STACK_OF_COINS = "stack_of_coins";
    public const string PRODUCT_POTTERY_OF_COINS = "pottery_of_coins";
    public const string PRODUCT_TREASURE_OF_COINS = "treasure_of_coins";

    /// <summary>
    /// The coins each pack gives, by product id.
    /// </summary>
    public static readonly Dictionary<string, int> PackCoins = new Dictionary<string, int>
    {
        { PRODUCT_COINS, 100 },
        { PRODUCT_STACK_OF_COINS, 500 },
        { PRODUCT_POTTERY_OF_COINS, 1000 },
        { PRODUCT_TREASURE_OF_COINS, 5000 }
    };

    public StoreManager manager;

    private IStoreController storeController;

    void Start()
    {
        // storeController is only set by OnInitialized, so initialization starts only while no
        // controller has been received.
        if (storeController == null)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string productId in PackCoins.Keys)
            {
                // The products come from PackCoins' keys, so every product sold has a coin amount.
                builder.AddProduct(productId, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void BuyCoins()
    {
        BuyProductID(PRODUCT_COINS);
    }

    public void BuyStackOfCoins()
    {
        BuyProductID(PRODUCT_STACK_OF_COINS);
    }

    public void BuyPotteryOfCoins()
    {
        BuyProductID(PRODUCT_POTTERY_OF_COINS);
    }

    public void BuyTreasureOfCoins()
    {
        BuyProductID(PRODUCT_TREASURE_OF_COINS);
    }

    private void BuyProductID(string productId)
    {
        if (storeController == null)
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            return;
        }
        Debug.Log("Purchasing product: " + productId);
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller)
    {
        Debug.Log("Purchasing initialized");
        // From here on, BuyProductID can start purchases.
        storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        int coins;
        if (PackCoins.TryGetValue(productId, out coins))
        {
            Debug.Log("ProcessPurchase: PASS. Product: " + productId);
            // The coins are added by a coroutine running on this component, which relies on
            // manager having been set.
            StartCoroutine(manager.buyCoins(coins));
        }
        else
        {
            Debug.Log("ProcessPurchase: FAIL. Unrecognized product: " + productId);
        }
        // Complete tells Unity IAP the purchase is finished, so an unrecognized product is also
        // consumed without giving coins.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A failure is only logged; no coins are given and the store manager is not told.
        Debug.Log("OnPurchaseFailed: Product: " + product.definition.id + ", PurchaseFailureReason: " + failureReason);
    }
}
