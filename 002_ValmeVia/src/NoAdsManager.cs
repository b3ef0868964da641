/*
 * Handles Unity IAP for a no-ads purchase through the IStoreListener callbacks. Start starts
 * initialization only while the static controller is null, and UnityPurchasing later answers
 * through OnInitialized or OnInitializeFailed. Purchases go through BuyProductID, and the store
 * delivers the results to ProcessPurchase or OnPurchaseFailed. Of the three general identifiers,
 * only the subscription branch of ProcessPurchase acts: it notifies the server, turns off
 * GameManager.S.needShowAds and dispatches KEY_BUY_NO_ADS. The other branches only log.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using ValmeVia.Framework;

public class NoAdsManager : MonoBehaviour, IStoreListener
{
	
	// Product identifiers for all products capable of being purchased: 
	// "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
	// counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
	// also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

	// General product identifiers for the consumable, non-consumable, and subscription products.
	// Use these handles in the code to reference which product to purchase. Also use these values 
	// when defining the Product Identifiers on the store.
    public static string kProductIDConsumable = "consumable";
    /// <summary>
    /// The only product added to the builder in InitializePurchasing; no store-specific mapping is
    /// given, so this id is used on every store.
    /// </summary>
    public static string kProductIDNonConsumable = "com.ac.knife.noads";
    /// <summary>
    /// ProcessPurchase treats a purchase with this id as the no-ads unlock.
    /// </summary>
    public  static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription =  "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription =  "com.unity3d.subscription.original";

    /// <summary>
    /// Static, so they outlive a single component; a later instance's Start skips initialization
    /// once they are set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.



		private static NoAdsManager _instance;

        private static Action<bool> ir;
		/// <summary>
		/// Sets the static instance without DontDestroyOnLoad, unlike the ad managers, so whichever
		/// instance awoke last is returned.
		/// </summary>
		void Awake()
		{
			_instance = this;

		}
		public static NoAdsManager Instance
		{
			get
			{
				return _instance;
			}
		}

		void Start()
		{
			// Only the controller is checked here; InitializePurchasing repeats the full check of
			// both references.
			if (m_StoreController == null)
			{
				InitializePurchasing();
			}
		}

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
			builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

			// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
			// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}


		/// <summary>
		/// Both references are assigned together, only in OnInitialized, so this stays false until
		/// that callback arrives.
		/// </summary>
		private bool IsInitialized()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return m_StoreController != null && m_StoreExtensionProvider != null;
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
		/// Every outcome, whether not initialized, product missing, unavailable or started, is only
		/// logged; the caller gets no return value or callback on failure.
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
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
					// asynchronously.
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
		// Apple currently requires explicit purchase restoration for IAP.
		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				Debug.Log("RestorePurchases FAIL. Not initialized.");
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
		/// After a failure both references stay null, so buy and restore calls keep logging
		/// not-initialized; InitializePurchasing is public and can be called again to retry.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}


		/// <summary>
		/// Returns Complete for every product, including unrecognized ones, so the store treats
		/// each delivered purchase as finished.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
		{
			// A consumable product has been purchased by this user.
			if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
			{
				// The consumable branch only logs and grants nothing.
				Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			}
			// Or ... a non-consumable product has been purchased by this user.
			else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
			{
				// The non-consumable branch only logs and does not change the ad state.
				Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			}
			// Or ... a subscription product has been purchased by this user.
			else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
			{
                Debug.Log(string.Format("successfully purchased: '{0}'", args.purchasedProduct.definition.id));
                // Order: Send3020 on ProtoManager, then the local needShowAds flag that
                // GoogleAdsManager.RequestBanner checks, then the KEY_BUY_NO_ADS broadcast for
                // listeners.
                ProtoManager.Instance.Send3020();
                GameManager.S.needShowAds = false;
                EventManager.S.dispatchEvent(ConstantSet.KEY_BUY_NO_ADS, null);
			}
			// Or ... an unknown product has been purchased by this user.
			else 
			{
				// Unrecognized products still fall through to the Complete result below.
				Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			}

			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, 
			// and when that save is delayed.
			return PurchaseProcessingResult.Complete;
		}


		/// <summary>
		/// The log shows the store-specific id rather than the general identifier used elsewhere.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) 
		{
			// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
			// this reason with the user to guide their troubleshooting actions.
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		}
	}
