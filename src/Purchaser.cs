using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store listener that registers coin, feather and special-offer SKUs with Unity IAP and sends each
/// completed purchase to the game server for confirmation before granting rewards.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

    private static Purchaser instance;
    /// <summary>
    /// Static so the controller survives ClearInstance; IsInitialized is true only once both of
    /// these are set by OnInitialized.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static string kProductIDConsumable = "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription = "subscription";
	private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
	private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    public GameScene gameScene { get; set; }

    public int purchaseIndex { get; set; }
	
	private Purchaser () { }
    
	private void Start() {
		gameScene = Camera.main.GetComponent<GameScene>();
	}

    private void Awake()
    {
    }

    public static Purchaser GetInstance() {
		//get instance not yet inited, first time instanciate
		if (instance == null) {
			// Added to an object kept across scenes, so Unity runs its Start and Update.
			instance = new GameObject ("Purchaser").AddComponent<Purchaser> ();
			DontDestroyOnLoad (instance.gameObject);
		}
		return instance;
	}

    private void Update()
    {
        // Initialization waits until the special-offer manager is ready, so the current offer SKU
        // can be registered alongside the fixed SKUs; Update retries every frame until then.
        if (!IsInitialized() && manager.SpecialOfferManager.GetInstance().inited)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Set by ProcessPurchase and read later by GoogleCheckoutCallbackHandle, so only one coin or
    /// feather confirmation can be in flight at a time without the later one overwriting it.
    /// </summary>
    private string purchaseType = "coin";

    /// <summary>
    /// Builds the product list from the server config: every feather SKU, every coin SKU and, if
    /// one exists, the current offer SKU, all registered as consumables under the same ID for
    /// Google Play.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Products must all be added before UnityPurchasing.Initialize; a SKU added after this
        // call is not known to the store.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        string[] FEATHER_SKUS = DataManager.GetInstanse().userData.configData.feather_skus;
        for (int i = 0; i < FEATHER_SKUS.Length; i++)
        {
            string feather_sku = FEATHER_SKUS[i];
            // feather SKU
            builder.AddProduct(feather_sku, ProductType.Consumable, new IDs()
            {
                { feather_sku, GooglePlay.Name }
            });
        }

        string[] COIN_SKUS = DataManager.GetInstanse().userData.configData.coin_skus;
        for (int i = 0; i < COIN_SKUS.Length; i++)
        {
            string coin_sku = COIN_SKUS[i];
            // coin SKU

            builder.AddProduct(coin_sku, ProductType.Consumable, new IDs()
            {
                { coin_sku, GooglePlay.Name}
            });
        }

        // The offer SKU is fixed at initialization, so an offer that starts after the store is
        // initialized is not registered until a new initialization.
        if (manager.SpecialOfferManager.GetInstance().OfferExists())
        {
            string offerSKU = manager.SpecialOfferManager.GetInstance().currOfferSku;
            // Special Offer SKU
            builder.AddProduct(offerSKU, ProductType.Consumable, new IDs()
            {
                { offerSKU, GooglePlay.Name}
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Returns null before initialization; after it, WithID may return null for an unknown SKU, and
    /// reading .metadata would then throw.
    /// </summary>
    public ProductMetadata GetProductBySKU(string sku)
    {
        if (m_StoreController != null)
        {
            return m_StoreController.products.WithID(sku).metadata;
        }
        else return null;
    }

    /// <summary>
    /// Both references are assigned together in OnInitialized, so checking both guards against a
    /// half-finished setup.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return (m_StoreController != null && m_StoreExtensionProvider != null);
    }

    public void BuyConsumable()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDConsumable);
    }
    
    
    public void BuyNonConsumable()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable);
    }
    
    
    public void BuySubscription()
    {
        // Buy the subscription product using its the general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDSubscription);
    }
    
    
    /// <summary>
    /// Purchases only start when the store is initialized and the product is available; otherwise
    /// nothing is bought and only a log line is written.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Restoring before initialization would use a null extension provider.
            return;
        }
        
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    
    
    //  
    // --- IStoreListener
    //
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }
    
    
    /// <summary>
    /// Only logs the reason; m_StoreController stays null, so Update keeps calling
    /// InitializePurchasing each frame while the offer manager is inited.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Billing failed to initialize!");
        // Reasons not listed here fall through without a log line.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }
    
    /// <summary>
    /// Dispatch is by product ID: only the kProductIDNonConsumable branch contacts the server; the
    /// other branches only log. Complete is always returned, so the store never redelivers this
    /// purchase, even if the server call later fails.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // A non-consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log("---args.purchasedProduct.transactionID " +args.purchasedProduct.transactionID);

            manager.HttpClientManager.RequestObject req = new manager.HttpClientManager.RequestObject();

			string prId = args.purchasedProduct.definition.id;

            string purchaseData = String.Empty;
            string purchaseSignature = String.Empty;

			// A purchase counts as the special offer only when offer data is loaded and the SKU
			// matches the current offer SKU; otherwise it is looked up among coin and feather
			// SKUs.
			Debug.Log("---BEFORE"+manager.SpecialOfferManager.GetInstance().currOfferSku);

			//if the product to purchase was a Special Offer
			if (manager.SpecialOfferManager.GetInstance().currOfferData != null && prId.Equals(manager.SpecialOfferManager.GetInstance().currOfferSku)) {

				Debug.Log("---INSIDE "+manager.SpecialOfferManager.GetInstance().currOfferSku);

				// Timestamp is taken from the local clock when the callback arrives, not from the
				// receipt.
				string unixTimestamp = util.Util.GetUnixTimestamp(DateTime.Now).ToString();

				// The server reply may come on a worker thread, so handling is moved to the main
				// thread before any UI or game state is touched.
				req.onSuccess += (object jsonObject) => {
					gameScene.RunOnMainThread(delegate {
						GoogleCheckoutOfferCallbackHandle(jsonObject);
						req.Reset();
						Debug.Log("---SUCCCEEEES "+manager.SpecialOfferManager.GetInstance().currOfferSku);
					});
						
				};
				manager.HttpClientManager.getInstance().OfferPurchase (unixTimestamp,manager.SpecialOfferManager.GetInstance().currOfferData.OfferId, prId,req);
			} else {
				long timestamp = util.Util.GetUnixTimestamp(DateTime.Now);
				string[] COIN_SKUS = DataManager.GetInstanse().userData.configData.coin_skus;
				string[] FEATHER_SKUS = DataManager.GetInstanse().userData.configData.feather_skus;
				// Coin SKUs are searched first, so a SKU present in both lists is treated as coin.
				// If it is in neither, purchaseIndex and purchaseType keep their values from the
				// previous purchase.
				bool found = false;
				for (int i = 0; i < COIN_SKUS.Length; i++) {
					if (COIN_SKUS [i].Equals (prId)) {
						purchaseIndex = i;
						found = true;
						purchaseType = "coin";
						break;
					}
				}
				if (!found) {
					for (int i = 0; i < FEATHER_SKUS.Length; i++) {
						if (FEATHER_SKUS [i].Equals (prId)) {
							purchaseIndex = i;
							found = true;
							purchaseType = "feather";
							break;
						}
					}
				}

                // Fills purchaseData and purchaseSignature through the ref parameters; they stay
                // empty when parsing fails or for the Amazon config, and the request is still
                // sent.
                string googleReceiptId = PurchaseItem(args.purchasedProduct.receipt, ref purchaseData, ref purchaseSignature);

                // Added after PurchaseItem, so a receipt parse error is logged but the server call
                // below still goes out.
                req.onSuccess += (object jsonObject) => {
					gameScene.RunOnMainThread(delegate {
						GoogleCheckoutCallbackHandle(jsonObject);
						req.Reset();
					});
						
				};

                manager.HttpClientManager.getInstance().GoogleCheckoutCallback(args.purchasedProduct.transactionID, purchaseType, prId,
                    timestamp, purchaseData,purchaseSignature,req);
			}
        }
        // A subscription product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            //don't unlock
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }
    
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log("Purchase failed: "+ product.definition.id);
        Debug.Log(failureReason);
    }

    /// <summary>
    /// The server sets "exists" to 0 for a transaction it has not seen before; only then is the
    /// reward granted, so a repeated callback does not grant twice. purchaseIndex selects the pack
    /// within the coin or feather SKU list.
    /// </summary>
    private void GoogleCheckoutCallbackHandle(object jsonObject) {
        IDictionary jsonData = (IDictionary)jsonObject;

        // A reply without "exists" or with a non-numeric value throws here.
        int exist = int.Parse(jsonData["exists"].ToString());

        if (exist == 0)
        {
            if (purchaseType.Equals("coin"))
            {
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASED_COIN, purchaseIndex, false);
            } else if (purchaseType.Equals("feather"))
			{
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASAED_FEATHER, purchaseIndex, false);
			}
		}
    }

    /// <summary>
    /// Returns the receipt or transaction ID and outputs the Google purchase JSON and signature; on
    /// any parse error it logs, reports to the server and returns an empty or partial result
    /// instead of throwing.
    /// </summary>
    public string PurchaseItem(string receiptData, ref string purchaseData, ref string purchaseSignature)
    {
        string googleReceiptId = string.Empty;

        Debug.Log("----receiptDatareceiptData "+receiptData);

        try {
            // Amazon receipts carry a Payload object holding receiptId; other receipts carry
            // Payload as a JSON string holding "json" and "signature".
            if (util.Constants.CONFIG_VERSION.Equals(util.Constants.AMAZON_CONFIG_VERSION))
            {
                IDictionary json = (IDictionary)MiniJSON.Json.Deserialize(receiptData);

                IDictionary payload = (IDictionary)json["Payload"];

                googleReceiptId = payload["receiptId"].ToString();
            }
            else
            {
                IDictionary receipt = (IDictionary)MiniJSON.Json.Deserialize(receiptData);
                // Payload is itself a serialized JSON string, so it is deserialized a second time.
                IDictionary payload = (IDictionary)MiniJSON.Json.Deserialize(receipt["Payload"].ToString());
                purchaseData = payload["json"].ToString();
                purchaseSignature = payload["signature"].ToString();
                IDictionary json = (IDictionary)MiniJSON.Json.Deserialize(purchaseData);
                googleReceiptId =(receipt["TransactionID"].ToString());
            }
		} catch (Exception e) {
			Debug.Log ("purchasemanager = " + e.Message + e.StackTrace);
            manager.HttpClientManager.getInstance ().SendLog (e);

		}

        return googleReceiptId;
    }

    public string PurchaseItem(string receiptData, string url)
    {
        string response = string.Empty;
        return response;
    }

    public static void ClearInstance()
    {
        instance = null;
    }

	/// <summary>
	/// Already called from the main-thread delegate, so this queues one more main-thread hop before
	/// the UI updates.
	/// </summary>
	private void GoogleCheckoutOfferCallbackHandle(object jsonObject) {
		gameScene.RunOnMainThread (delegate() {
			GoogleCheckoutCallbackOfferHandleOnMainThread (jsonObject);
		});
	}

	private void GoogleCheckoutCallbackOfferHandleOnMainThread(object jsonObject) {
		IDictionary jsonData = (IDictionary)jsonObject;
		
		manager.DialogManager.GetInstance().HideLoadingScreen();

		// The offer reply uses the key "exists", as the coin and feather reply does; without it,
		// the loading screen is hidden and nothing is granted.
		if (jsonData.Contains ("exists")) {

			int exist = int.Parse(jsonData["exists"].ToString());
			if (exist == 0) {
				Debug.Log("checkoutttt "+manager.SpecialOfferManager.GetInstance().currOfferSku);
				Camera.main.GetComponent<GameScene> ().specialOfferDialog.PurchaseCompleted();
			}
		}
	}
}
