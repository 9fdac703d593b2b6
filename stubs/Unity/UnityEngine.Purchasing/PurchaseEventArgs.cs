// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.PurchaseEventArgs, a completed payment handed to the game.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
