// Stand-in for the Unity engine (Unity IAP): the platform's store behind IStoreController, the billing stand-in. Nothing is ever
// charged: a purchase is declined (OnPurchaseFailed with PaymentDeclined) unless a test set Engine.PurchasesPaid. A paid purchase
// gets a new transaction id and a receipt {"Store":"StandIn","TransactionID":id,"Payload":productId} and is handed to
// ProcessPurchase; one answered Pending stays pending until ConfirmPendingPurchase and comes again at the next Initialize.
// The answers come on a later frame, from the persistent object "Unity IAP".
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static StandInStore s_Store;
        private static readonly List<Product> s_Pending = new List<Product>();

        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;

        private StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            List<Product> products = definitions.ConvertAll(d => new Product(d, new ProductMetadata("", d.id, "", "", 0m)) { availableToPurchase = true });
            m_Products = new ProductCollection(products);
        }

        internal static void Start(IStoreListener listener, List<ProductDefinition> definitions)
        {
            s_Store = new StandInStore(listener, definitions);
            StandInStore store = s_Store;
            Later(() =>
            {
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                listener.OnInitialized(store, store);
                foreach (Product pending in s_Pending.ToArray())
                {
                    store.Deliver(pending.definition.id, pending);
                }
            });
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product.definition.id);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = m_Products.WithID(productId);
            bool paid = Engine.PurchasesPaid;
            Later(() =>
            {
                if (product == null || !paid)
                {
                    m_Listener.OnPurchaseFailed(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata()),
                        product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "standin." + Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + productId + "\"}";
                Deliver(productId, product);
            });
        }

        private void Deliver(string productId, Product product)
        {
            s_Pending.Remove(product);
            if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
            {
                s_Pending.Add(product);
            }
        }

        public void ConfirmPendingPurchase(Product product)
        {
            s_Pending.Remove(product);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // Nothing was ever bought for real, so nothing comes back.
        public void RestoreTransactions(Action<bool> callback)
        {
            Later(() => callback(true));
        }

        private static void Later(Action answer)
        {
            StandInStoreRunner.Queue(answer);
        }
    }

    // The object Unity IAP keeps across scenes ("Unity IAP"): it gives the store's answers on the next frame.
    internal class StandInStoreRunner : MonoBehaviour
    {
        private static StandInStoreRunner s_Runner;
        private readonly List<Action> m_Answers = new List<Action>();

        internal static void Queue(Action answer)
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("Unity IAP");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<StandInStoreRunner>();
            }
            s_Runner.m_Answers.Add(answer);
        }

        private void Update()
        {
            Action[] answers = m_Answers.ToArray();
            m_Answers.Clear();
            foreach (Action answer in answers)
            {
                answer();
            }
        }
    }
}
