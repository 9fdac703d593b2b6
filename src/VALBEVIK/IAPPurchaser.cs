/*
 * Connects the game to Unity IAP for consumable products and to the game server that grants them.
 * InitializePurchasing registers each listed ID with the store, and the asynchronous OnInitialized
 * callback stores the controller and extension provider that IsInitialized checks. BuyConsumable
 * records a PurchaseOperation holding the caller's callbacks under the product ID and then starts
 * the store purchase. Unity later calls ProcessPurchase or OnPurchaseFailed, which find that
 * record, call onComplete or onFailure, and remove it. ProcessPurchase forwards the receipt to the
 * server when the user is logged in; otherwise it queues the purchase for
 * ProcessQueuedPurchasesFromBeforeLogin. All store state is static, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using ServerObjects;

namespace VALBEVIK
{
    public class IAPPurchaser : Singleton<IAPPurchaser>, IStoreListener
    {
        /// <summary>
        /// Set only in OnInitialized, together with the provider below; IsInitialized needs both to
        /// be non-null.
        /// </summary>
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
        /// <summary>
        /// Each entry is registered as Consumable in InitializePurchasing, and ProcessPurchase
        /// accepts a purchase only if its ID is in this list; any other ID takes the
        /// unrecognized-product path there.
        /// </summary>
        private static List<string> kProductIDConsumable = new List<string>()
        {
            "ca.melvario.erpg.crowns",
            "ca.melvario.erpg.pileofcrowns",
            "ca.melvario.erpg.sackofcrowns",
            "ca.melvario.erpg.chestofcrowns",
            "ca.melvario.erpg.hoardofcrowns",
            "ca.melvario.erpg.unicornbundle",
            "ca.melvario.erpg.rangerbundle",
            "ca.melvario.erpg.goldenkeybundle",
            "ca.melvario.erpg.wyldbundle",
            "ca.melvario.erpg.darkbundle",
            "ca.melvario.erpg.gaeabundle",
            "ca.melvario.erpg.mirrorbundle",
            "ca.melvario.erpg.elementalbundle",
            "ca.melvario.erpg.diamondkeybundle",
            "ca.melvario.erpg.nbbunicornbundle.a",
            "ca.melvario.erpg.nbbunicornbundle.b",
            "ca.melvario.erpg.nbbrangerbundle.a",
            "ca.melvario.erpg.nbbrangerbundle.b",
            "ca.melvario.erpg.ivydruidbundle.a",
            "ca.melvario.erpg.unicornbundle02",
            "ca.melvario.erpg.unicorntokenbundle",
            "ca.melvario.erpg.warcallerbundle",
            "ca.melvario.erpg.warcallertokenbundle",
            "ca.melvario.erpg.diamondkeybundle02",
            "ca.melvario.erpg.energybundle02",
            "ca.melvario.erpg.ibrimbundle",
            "ca.melvario.erpg.ibrimbundle02",
            "ca.melvario.erpg.ragerbundle",
            "ca.melvario.erpg.babydragonwhelp",
            "ca.melvario.erpg.epicwyldhuntress",
            "ca.melvario.erpg.midnightwolfspirit",
            "ca.melvario.erpg.mysteriousbigpetbox",
            "ca.melvario.erpg.nbbwarcallerbundle.a",
            "ca.melvario.erpg.daemonologistbundle",
            "ca.melvario.erpg.nagaarcherbundle",
            "ca.melvario.erpg.nagascaleguardbundle",
            "ca.melvario.erpg.nagascaleguardbundle",
            "ca.melvario.erpg.ivywardenbundle",
            "ca.melvario.erpg.cadaverinecorruptorbundle",
            "ca.melvario.erpg.redbranchwolfbundle",
            "ca.melvario.erpg.redbranchrangerbundle",
            "ca.melvario.erpg.cadaverineshadowdancerbundle",
            "ca.melvario.erpg.snowstumblergifts",
            "ca.melvario.erpg.moondruidbundle",
            "ca.melvario.erpg.fatesrollstarter",
            "ca.melvario.erpg.highrollerbundle",
            "ca.melvario.erpg.keymasterbundle",
            "ca.melvario.erpg.arenabundle",
            "ca.melvario.erpg.championsbundle",
            "ca.melvario.erpg.hoardofdust",
            "ca.melvario.erpg.pileofdust",
            "ca.melvario.erpg.lunarwolfbundle",
            "ca.melvario.erpg.luckycatbundle",
            "ca.melvario.erpg.winnerspodiumbundle",
            "ca.melvario.erpg.primalclashbundle",
            "ca.melvario.erpg.tournamentstarter",
            "ca.melvario.erpg.tournamenttickets",
            "ca.melvario.erpg.championstones",
            "ca.melvario.erpg.roseknightbundle",
            "ca.melvario.erpg.roseknightbundle",
            "ca.melvario.erpg.lionsdawnbundle",
            "ca.melvario.erpg.lionshoardbundle",
            "ca.melvario.erpg.heroadvancementbundle",
            "ca.melvario.erpg.giantsunstonebundle",
            "ca.melvario.erpg.sunstonebundle",
            "ca.melvario.erpg.legendaryvaultkeeperbundle",
            "ca.melvario.erpg.roseelfrescuer",
            "ca.melvario.erpg.shadowpowerbundle",
            "ca.melvario.erpg.arenachampion",
            "ca.melvario.erpg.blazegrimalkinbundle",
            "ca.melvario.erpg.hidebehindgrimalkinbundle",
            "ca.melvario.erpg.stitchscholarbundle",
            "ca.melvario.erpg.stitchinvokerbundle",
            "ca.melvario.erpg.darknessrisesbundle",
            "ca.melvario.erpg.darktournamentstartbundle",
            "ca.melvario.erpg.northwindbundle",
            "ca.melvario.erpg.elementaluprisingbundle",
            "ca.melvario.erpg.burningpeaksbundle",
            "ca.melvario.erpg.bearshaulbundle",
            "ca.melvario.erpg.newplayerivydruidbundle",
            "ca.melvario.erpg.newplayerivywardenbundle",
            "ca.melvario.erpg.barbarianbundle",

            "ca.melvario.erpg.vassatokenbundle",

            "ca.melvario.erpg.wyldhuntressbundle",
            "ca.melvario.erpg.wyldjouststarterbundle",
            "ca.melvario.erpg.wyldjoustelderbundle",
            "ca.melvario.erpg.caerholmewarstarterbundle",
            "ca.melvario.erpg.starterbundle",
            "ca.melvario.erpg.tournamentstarterbundle",
            "ca.melvario.erpg.budgetpetbundle",
            "ca.melvario.erpg.legendaryherobundle",
            "ca.melvario.erpg.epicherobundle",
            "ca.melvario.erpg.veryrareherobundle",
            "ca.melvario.erpg.rareherobundle",
            "ca.melvario.erpg.moderatekeybundle",
            "ca.melvario.erpg.premiumeventcurrencybundle",
            "ca.melvario.erpg.bigeventcurrencybundle",
            "ca.melvario.erpg.budgeteventcurrencybundle",
            "ca.melvario.erpg.budgeteventticketsbundle",
            "ca.melvario.erpg.mirrorhuntstarter",
            "ca.melvario.erpg.mirrorhuntpet",
            "ca.melvario.erpg.mirrorhuntlegen",
            "ca.melvario.erpg.mirrorhuntepic",
            "ca.melvario.erpg.mirrorhuntveryrare",
            "ca.melvario.erpg.mirrorhuntrare",
            "ca.melvario.erpg.shadowdungeonstarter",
            "ca.melvario.erpg.shadowdungeonlegend",
            "ca.melvario.erpg.shadowdungeonepic",
            "ca.melvario.erpg.shadowdungeonveryrare",
            "ca.melvario.erpg.shadowdungeonrare",
            "ca.melvario.erpg.toc4starter",
            "ca.melvario.erpg.toc4pet",
            "ca.melvario.erpg.toc4veryrare",
        };

        /// <summary>
        /// Stays null until a purchase arrives while the user is not logged in;
        /// ProcessQueuedPurchasesFromBeforeLogin treats null as nothing queued.
        /// </summary>
        private static List<PurchaseEventArgs> queuedPurchasesFromBeforeLogin = null;

        private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
        private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        /// <summary>
        /// Holds at most one pending operation per product ID, so a second purchase of the same ID
        /// replaces the first record, and the first caller's callbacks can no longer be reached
        /// from the store callbacks. It is null until InitializePurchasing runs, and until then
        /// every use is skipped by a null check.
        /// </summary>
        private static Dictionary<string, PurchaseOperation> purchaseOperations;
        private static Action<Boolean> dfi;

        public IAPPurchaser()
        {
        }

        /// <summary>
        /// Because the controller is static, an instance started after another has connected finds
        /// it set and skips initialization.
        /// </summary>
        public void Start()
        {
            Debug.Log("[IAP TEST] iap purchaser starting...");
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
        }
        public void InitializePurchasing()
        {
            Debug.Log("[IAP TEST] iap purchaser initializing purchasing...");

            // Returns early once OnInitialized has run, so the operation map below is not
            // recreated on a later call.
            if (IsInitialized())
                return;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var v in kProductIDConsumable)
            {
                // Add a product to sell / restore by way of its identifier, associating the general identifier
                // with its store-specific identifiers.
                builder.AddProduct(v, ProductType.Consumable);
            }
            // Initialization is asynchronous: the result arrives at OnInitialized or
            // OnInitializeFailed, and until then IsInitialized is false and purchases fail with
            // "Not initialized".
            UnityPurchasing.Initialize(this, builder);

            purchaseOperations = new Dictionary<string, PurchaseOperation>();
        }
        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        /// <summary>
        /// onComplete gets the product and the server response; onFailure gets a null Product when
        /// the purchase fails before reaching the store.
        /// </summary>
        public void BuyConsumable(string productID, Action<Product, ServerObj_Response> onComplete, Action<Product, string, string> onFailure)   // failure is Product, productID, error string
        {
            Debug.Log("[IAP TEST] buying consumable: " + productID + "\n timestamp " + Time.realtimeSinceStartup);
            BuyProductID(productID, onComplete, onFailure);     // buy the consumable product using its general identifier. 
        }

        /// <summary>
        /// Only logs an error; no store call is made.
        /// </summary>
        public void BuyNonConsumable()
        {
            Debug.LogError("[IAP TEST] unused purchase flow");
        }
        public void BuySubscription()
        {
            Debug.LogError("[IAP TEST] unused purchase flow");
        }

        /// <summary>
        /// Returns null when the store is not initialized, or when the ID is unknown or not
        /// available to purchase, so callers must check for null.
        /// </summary>
        public ProductMetadata GetProductMetadata(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    return product.metadata;
                }
                else
                {
                    Debug.Log("[IAP TEST] GetProductMetadata: FAIL for product: " + productId);
                }
            }
            else
            {
                Debug.Log("[IAP TEST] BuyProductID FAIL. Not initialized.");
            }
            return null;
        }
        void BuyProductID(string productId, Action<Product, ServerObj_Response> onComplete, Action<Product, string, string> onFailure)   // failure is Product, productID, error string
        {
            // The record is stored before the store is called, because ProcessPurchase and
            // OnPurchaseFailed can find the caller's callbacks only through this map, by product
            // ID.
            PurchaseOperation po = new PurchaseOperation();
            po.onComplete = onComplete;
            po.onFailure = onFailure;
            if (purchaseOperations != null)
            {
                purchaseOperations[productId] = po;
            }

            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("[IAP TEST] Purchasing product asychronously: '{0}'", product.definition.id + "\n timestamp " + Time.realtimeSinceStartup));
                    Debug.Log("product transactionID  = " + product.transactionID);
                    Debug.Log("product localizedTitle = " + product.metadata.localizedTitle);
                    Debug.Log("product localizedPrice = " + product.metadata.localizedPrice);

                    // Set only on the path that actually starts a store purchase.
                    po.product = product;

                    // The outcome arrives later through ProcessPurchase on success or
                    // OnPurchaseFailed on failure, not through a return value.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    string err = "[IAP TEST] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase";
                    if (po.onFailure != null)
                    {
                        // Failure is reported synchronously with a null Product, and the record is
                        // then removed so a later store callback for this ID finds nothing.
                        po.onFailure(null, productId, err);
                    }
                    if (purchaseOperations != null && purchaseOperations.ContainsKey(productId))
                    {
                        purchaseOperations.Remove(productId);
                    }
                    Debug.Log(err);
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing 
                string err = "[IAP TEST] BuyProductID FAIL. Not initialized.";
                Debug.Log(err);

                if (po.onFailure != null)
                {
                    // Same synchronous failure as above, used when the store connection never
                    // completed.
                    po.onFailure(null, productId, err);
                }
                if (purchaseOperations != null && purchaseOperations.ContainsKey(productId))
                {
                    purchaseOperations.Remove(productId);
                }
            }
            // Runs on every path, including the immediate failures, right after the request is
            // started or rejected, so the purchase has not yet completed here.
            CurrencyManager.updateCurrency(BlitzHelper.currentUser.currency, "BuyIap");
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP.
        public void RestorePurchases()
        {
            Debug.Log("[IAP TEST] RestorePurchases called");

            if (!IsInitialized())
            {
                Debug.Log("[IAP TEST] RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restoration is attempted only on iOS and macOS players; any other platform just logs
            // and returns.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("[IAP TEST] RestorePurchases started ...");
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // The callback only logs the result. On Apple stores, restored transactions arrive
                // through ProcessPurchase, usually with no recorded operation for them.
                apple.RestoreTransactions((result) => {
                    // "no purchases available to restore" implies no purchases to restore
                    Debug.Log("[IAP TEST] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("[IAP TEST] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        /// <summary>
        /// Meant to run after login: if the user is still logged out, ProcessPurchase re-adds each
        /// entry at the end and Remove drops the earlier copy, so the purchase stays queued.
        /// </summary>
        public void ProcessQueuedPurchasesFromBeforeLogin()
        {
            Debug.Log("[IAP TEST] ProcessQueuedPurchasesFromBeforeLogin called");

            if (!IsInitialized())
            {
                Debug.Log("[IAP TEST] ProcessQueuedPurchasesFromBeforeLogin FAIL. Not initialized.");
                return;
            }


            if (queuedPurchasesFromBeforeLogin == null)
            {
                Debug.Log("[IAP TEST] ProcessQueuedPurchasesFromBeforeLogin: nothing queued.  exiting.");
                return;
            }

            Debug.Log("[IAP TEST] ProcessQueuedPurchasesFromBeforeLogin: " + queuedPurchasesFromBeforeLogin.Count + " purchases queued from before login.");

            // Walks backwards so that removing the current entry does not shift unvisited indices;
            // with [A, B], B is processed and removed at i = 1, then A at i = 0.
            for(int i = queuedPurchasesFromBeforeLogin.Count -1; i >= 0; i--)
            {
                PurchaseEventArgs args = queuedPurchasesFromBeforeLogin[i];
                Debug.Log("[IAP TEST] ProcessQueuedPurchasesFromBeforeLogin: processing queued " + args.purchasedProduct.definition.id);
                ProcessPurchase(args);
                queuedPurchasesFromBeforeLogin.Remove(args);
            }
        }

        /// <summary>
        /// From here IsInitialized returns true and purchases can be started.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("[IAP TEST] OnInitialized: PASS");
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        /// <summary>
        /// Only logs; the controller stays null, so purchases fail with "Not initialized", and a
        /// later Start or InitializePurchasing call tries again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("[IAP TEST] OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// Called by Unity IAP for each completed or restored purchase, and directly by the queued
        /// replay. po can be null when no BuyConsumable call recorded this ID, for example for
        /// restored purchases.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("[IAP TEST] ProcessPurchase called");

            string productId = args.purchasedProduct.definition.id;
            // determine callback to pass related purchase operation
            PurchaseOperation po = null;
            if (purchaseOperations != null && purchaseOperations.ContainsKey(productId))
            {
                po = purchaseOperations[productId];
            }

            // consumeable IAPs should be known to the client so the game can properly react to the IAP
            // NOTE: any non-consumeable or subscription IAPs should be added as ProductType.NonConsumable and ProductType.Subscription respectively above 
            // And here we would validate against the type of product and handle non-consumeables as-needed.
            if (kProductIDConsumable.Contains(args.purchasedProduct.definition.id))
            {
                Debug.Log(string.Format("[IAP TEST] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // deeper analytics need to know the transactionID, which is very nearly the same as the receipt's transaction_id field, in case we want to go call google or itunes to confirm something.  
                string id = args.purchasedProduct.transactionID;
                string receipt = args.purchasedProduct.receipt;

                Debug.Log("[IAP TEST] receipt: " + receipt);

                // Without login the receipt is not sent; the args are kept for a later replay.
                if (LoginManager.loggedIn)
                {
                    //send to the server
                    ServerManager.Instance.SendMSG_buyIAP(productId, receipt, id, (ServerObj_Response resp) =>
                      {
                          //If purchase success
                          bool alreadyConsumed = false;

                          // shouldConsumeIAP > 0 confirms regardless of success; < 0 confirms only
                          // on success; 0 never confirms here. For example, -1 with success true
                          // confirms at the later check, and -1 with success false leaves the
                          // transaction pending.
                          if (resp.shouldConsumeIAP > 0)
                          {
                              m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
                              alreadyConsumed = true;
                          }

                          // Success needs both the flag and a null error; a success flag with an
                          // error message takes the failure branch.
                          if (resp.success && resp.error == null)
                          {
                              if (!alreadyConsumed && resp.shouldConsumeIAP < 0)
                              {
                                  m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
                              }
                              if (resp.shouldDOIAPAnalytics != 0)
                              {
                                  AnalyticsManager.Instance.IAPPurchased(args);
                              }

                              // With no recorded operation, the server result is still applied and
                              // analytics still run, but no caller is notified.
                              if (po != null && po.onComplete != null)
                              {
                                  po.onComplete(args.purchasedProduct, resp);
                                  purchaseOperations.Remove(productId);
                              }
                          }
                          else
                          {
                              if (resp.error != null)
                              {
                                  Debug.LogError("Purchase failure from game server: " + resp.error);
                              }
                              if (resp.shouldDOIAPAnalytics != 0)
                              {
                                  AnalyticsManager.Instance.IAPFailed(args);
                              }
                              if (po != null && po.onFailure != null)
                              {
                                  // Falls back to "unknown" so onFailure always gets a non-null
                                  // message.
                                  po.onFailure(args.purchasedProduct, productId, resp.error != null ? resp.error : "unknown");
                                  purchaseOperations.Remove(productId);
                              }
                          }
                      }); //END SendMSG_buyIAP()
                }
                else
                {
                    Debug.Log("[IAP TEST] ProcessPurchase while not logged in.  queuing purchase " + productId + " to be handled after login");

                    // Created lazily on the first purchase queued before login.
                    if (queuedPurchasesFromBeforeLogin == null)
                    {
                        queuedPurchasesFromBeforeLogin = new List<PurchaseEventArgs>();
                    }

                    queuedPurchasesFromBeforeLogin.Add(args);
                }

                // Returned for both the server path and the queued path; confirmation happens only
                // inside the server callback.
                return PurchaseProcessingResult.Pending;
            }
            // Or ... an unknown product has been purchased by this user. Fill in additional products here....
            else
            {
                // Unrecognized IDs get no server call and no confirmation; a recorded caller is
                // failed synchronously and its record dropped.
                string err = string.Format("[IAP TEST] ProcessPurchase: FAIL. Unrecognized product: '{0}'", productId);

                // deliver onFailure notification
                if (po != null && po.onFailure != null)
                {
                    po.onFailure(args.purchasedProduct, productId, err);
                    purchaseOperations.Remove(productId);
                }

                // warn unity we don't know what to do with this product.  be aware unity will re-emit this purchase and push notification events at us *every time the app runs*
                // since we never have the ability to call ConfirmPendingPurchase().  
                Debug.Log(err);
            }
            // Reached only for unrecognized products.
            return PurchaseProcessingResult.Complete;
        }


        /// <summary>
        /// The record is removed for every failure reason. A user cancel does not call onFailure
        /// and calls HideSmallLoad instead. Any other reason calls onFailure with the reason's
        /// name, or nothing if onFailure is null.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // close purchase flow even if not handled in backend call
            string err = string.Format("[IAP TEST] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);

            if (purchaseOperations != null && purchaseOperations.ContainsKey(product.definition.id))
            {
                PurchaseOperation po = purchaseOperations[product.definition.id];
                if (po.onFailure != null && failureReason != PurchaseFailureReason.UserCancelled)
                {
                    po.onFailure(product, product.definition.id, failureReason.ToString());
                }
                else if (failureReason == PurchaseFailureReason.UserCancelled)
                {
                    // Runs on a user cancel whether or not onFailure is set.
                    LoadingManager.Instance.HideSmallLoad(null);
                }
                purchaseOperations.Remove(product.definition.id);
            }
            Debug.Log(err);
        }
    }
}
