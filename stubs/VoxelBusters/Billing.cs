// Stand-in for VoxelBusters Native Plugins billing (NPBinding.Billing, NPSettings.Billing): answers unpaid.
// A request returns the products, a purchase finishes FAILED and unverified, a restore finds nothing;
// only a test's own call to Billing.AnswerPaidForTest makes the next purchase/restore of a product PURCHASED and verified.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState { PURCHASED, FAILED }
    public enum eBillingTransactionVerificationState { SUCCESS, FAILED }

    public class BillingProduct
    {
        public string ProductIdentifier { get; private set; }
        public BillingProduct(string productIdentifier) { ProductIdentifier = productIdentifier; }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; private set; }
        public eBillingTransactionState TransactionState { get; private set; }
        public eBillingTransactionVerificationState VerificationState { get; private set; }

        internal BillingTransaction(string productIdentifier, bool paid)
        {
            ProductIdentifier = productIdentifier;
            TransactionState = paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED;
            VerificationState = paid ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED;
        }
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];   // the store's product list, as set in the project's settings
    }

    public static class NPSettings
    {
        public static readonly BillingSettings Billing = new BillingSettings();
    }

    public static class NPBinding
    {
        public static readonly Billing Billing = new Billing();
    }

    public class Billing
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        public static event System.Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
        public static event System.Action<BillingTransaction> DidFinishProductPurchaseEvent;
        public static event System.Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        // Test-only: the next purchase or restore of productId answers PURCHASED and verified (once).
        public static void AnswerPaidForTest(string productId) { paid.Add(productId); }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            Debug.Log("Billing: request for " + products.Length + " products");
            DidFinishRequestForBillingProductsEvent?.Invoke(products, null);
        }

        public void BuyProduct(BillingProduct product)
        {
            var t = new BillingTransaction(product.ProductIdentifier, paid.Remove(product.ProductIdentifier));
            Debug.Log("Billing: purchase of " + t.ProductIdentifier + " " + t.TransactionState + ", verification " + t.VerificationState);
            DidFinishProductPurchaseEvent?.Invoke(t);
        }

        public void RestorePurchases()
        {
            var found = new List<BillingTransaction>();
            foreach (string id in paid) found.Add(new BillingTransaction(id, true));
            paid.Clear();
            Debug.Log("Billing: restore found " + found.Count + " purchases");
            DidFinishRestoringPurchasesEvent?.Invoke(found.ToArray(), null);
        }
    }
}
