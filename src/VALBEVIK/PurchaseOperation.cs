using System;
using ServerObjects;
using UnityEngine.Purchasing;

namespace VALBEVIK
{
    /// <summary>
    /// One store purchase in progress and what to call when it completes or fails.
    /// </summary>
    public class PurchaseOperation
    {
        public Product product;
        public Action<Product, ServerObj_Response> onComplete;
        public Action<Product, string, string> onFailure;
    }
}
