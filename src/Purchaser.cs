/*
 * Connects the shop screen to Unity IAP: it starts purchasing once, shows the premium card's
 * localized price after the store is ready, starts purchases from shop buttons, and turns store
 * callbacks into status text and ownership markers. Ownership is kept as marker strings in slots 0
 * and 1 of cs_main.prem.data. f_activate reads them to label the buy buttons, and ProcessPurchase
 * writes them before asking cs_save on gui_main to save. Store calls are asynchronous: Initialize
 * answers in OnInitialized or OnInitializeFailed, and InitiatePurchase answers in ProcessPurchase
 * or OnPurchaseFailed, so nothing can be bought until OnInitialized has stored both references.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every Purchaser shares these references and they outlive this component; only
    /// OnInitialized assigns them.
    /// </summary>
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    // General handles used by Purchasing to identify purchasable products.
    // These are the "convenience" identifiers.
    public static string iap_prem = "sc3dpremiumcard";
    /// <summary>
    /// ProcessPurchase compares the purchased product id to this by exact ordinal match to choose
    /// slot 1 of cs_main.prem.data.
    /// </summary>
    public static string iap_money = "sc3dmoneycard";

    /// <summary>
    /// Every lookup is a child path under this root: "gui_desc", "gui_buy1/gui_text",
    /// "gui_buy2/gui_text" and "gui_price1/gui_text".
    /// </summary>
    public GameObject gui_shop;
    /// <summary>
    /// Must carry a cs_save component, which is fetched each time a purchase is recorded.
    /// </summary>
    public GameObject gui_main;
    public Sprite spr_jinja;
    public Sprite spr_park;
    public Sprite spr_akihabara;

    /// <summary>
    /// Labels are refreshed from saved state at once, without waiting for initialization; the price
    /// label is filled later by OnInitialized.
    /// </summary>
    public void f_activate()
    {
        //### init purchasing system
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        // If the path is missing, Find returns null and this label is skipped.
        Transform get_child = gui_shop.transform.Find("gui_buy1/gui_text");
        if (get_child != null)
        {
            // Example: with data[0] equal to "99701" the first button reads BOUGHT, and any other
            // value, such as a fresh save, reads BUY.
            if(cs_main.prem.data[0] == "99701")
            {
                get_child.GetComponent<Text>().text = "BOUGHT";
            }else{
                get_child.GetComponent<Text>().text = "BUY";
            }
        }

        // Same check for the second button, using slot 1 and "99702".
        Transform get_child2 = gui_shop.transform.Find("gui_buy2/gui_text");
        if (get_child2 != null)
        {
            if(cs_main.prem.data[1] == "99702")
            {
                get_child2.GetComponent<Text>().text = "BOUGHT";
            }else{
                get_child2.GetComponent<Text>().text = "BUY";
            }
        }
    }
    /// <summary>
    /// Start and f_activate can both trigger initialization; once OnInitialized has stored the
    /// static controller, both skip it.
    /// </summary>
    void Start()
    {

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /* this is separated to be called from button */
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(iap_prem, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are set together in OnInitialized, so this turns true only after a
    /// successful callback.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    // Button Select Buy IAP
    public void BuyIAPPrem()
    {
        // Does nothing when slot 0 already holds the marker, so a product marked as bought cannot
        // be bought again from this button.
        if(cs_main.prem.data[0] != "99701"){
            // Buy the non-consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(iap_prem);
        }
    }
    public void BuyIAPMoney()
    {
        // Same guard for the money card, using slot 1.
        if(cs_main.prem.data[1] != "99702"){
            // Buy the non-consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(iap_money);
        }
    }

    /// <summary>
    /// Expects a gui_desc child with a Text component, because the Find result is used directly.
    /// The outcome is one of three: not initialized, product missing or unavailable, or purchase
    /// started.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        Transform gui_desc = gui_shop.transform.Find("gui_desc");
        // The purchase itself is only started here; the store's later result overwrites this
        // status through ProcessPurchase or OnPurchaseFailed.
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // The status is written before InitiatePurchase so that it shows while the store
                // dialog is open.
                gui_desc.GetComponent<Text>().text = string.Format("Purchasing: '{0}'", product.definition.id);// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                gui_desc.GetComponent<Text>().text = "Cancelled. Product is not found or not available for purchase";
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            gui_desc.GetComponent<Text>().text = "Cancelled. Not initialized.";
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // Like BuyProductID, this reports through gui_desc and needs that child to exist.
        Transform gui_desc = gui_shop.transform.Find("gui_desc");
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            gui_desc.GetComponent<Text>().text = "Cancelled. Not initialized.";
            // Stops before any platform check, so no restore request is sent before OnInitialized.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            gui_desc.GetComponent<Text>().text = "Restoring purchases started...";

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                gui_desc.GetComponent<Text>().text = "Wait... If there are no further messages, no purchases are available to restore.";
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            gui_desc.GetComponent<Text>().text = "Restoring purchases is not supported on this platform (" + Application.platform + ")";
        }
    }


    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Only the premium card's price is shown, in gui_price1. If the product is unavailable,
        // that label keeps whatever text it already had.
        Product product = m_StoreController.products.WithID( iap_prem );
        if( product != null && product.availableToPurchase ){
            // The store supplies the price already formatted with its currency, so the string is
            // shown as it comes.
            string fmt = m_StoreController.products.WithID( iap_prem ).metadata.localizedPriceString;

            Transform get_child;
            get_child = gui_shop.transform.Find("gui_price1/gui_text");
            // The gui_price1 lookup is used without a null check, so that child must exist under
            // gui_shop.
            get_child.GetComponent<Text>().text = fmt;              
        }
    }


    /// <summary>
    /// Only logged. The references stay null, so later buy and restore calls report "Cancelled. Not
    /// initialized."
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Handles new purchases and restored ones alike: it matches the product id, marks the button,
    /// writes the marker and then saves. It always returns Complete, so the store treats every
    /// transaction as finished once this method returns.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool do_purchase = true;

        if(do_purchase)
        {
            // Ordinal comparison is exact and case-sensitive, so the store id must match iap_prem
            // character for character.
            if( string.Equals( args.purchasedProduct.definition.id, iap_prem, System.StringComparison.Ordinal ) ){

                Transform gui_desc = gui_shop.transform.Find("gui_desc");
                gui_desc.GetComponent<Text>().text = "Purchase complete. Thank you!";                

                // The button label is updated even when the shop was opened before the purchase,
                // so f_activate's earlier text is replaced.
                Transform get_child = gui_shop.transform.Find("gui_buy1/gui_text");
                if (get_child != null)
                {
                    get_child.GetComponent<Text>().text = "BOUGHT";
                }

                //so google IAP premium is bought
                cs_main.prem.data[0] = "99701";

                //save purchase state
                gui_main.GetComponent<cs_save>().f_save_iap();

            }else if( string.Equals( args.purchasedProduct.definition.id, iap_money, System.StringComparison.Ordinal ) ){
                
                // Same steps as the premium branch, but for the money card, using gui_buy2 and
                // slot 1.
                Transform gui_desc = gui_shop.transform.Find("gui_desc");
                gui_desc.GetComponent<Text>().text = "Purchase complete. Thank you!";                

                Transform get_child = gui_shop.transform.Find("gui_buy2/gui_text");
                if (get_child != null)
                {
                    get_child.GetComponent<Text>().text = "BOUGHT";
                }

                //so google IAP money card is bought
                cs_main.prem.data[1] = "99702";

                //save purchase state
                gui_main.GetComponent<cs_save>().f_save_iap();

            }else{
                // An unrecognized id changes no state and saves nothing, yet the method still
                // returns Complete below.
                Transform gui_desc = gui_shop.transform.Find("gui_desc");
                gui_desc.GetComponent<Text>().text = "Error. Unknown product id.";        
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Covers every failure reason the store reports, including the user cancelling; the reason is
    /// shown in gui_desc.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Transform gui_desc = gui_shop.transform.Find("gui_desc");
        gui_desc.GetComponent<Text>().text = string.Format("Purchase Failed. PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
    }
}
