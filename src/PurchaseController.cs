/*
 * Keeps one persistent billing controller. It requests the configured product list on start,
 * starts purchases and restores, and reacts to the billing result events. A verified purchase, or
 * a restored transaction, whose product identifier equals PurchaseId[0] hides the banner and sets
 * the ad component's hideAds flag. Instance finds a controller already in the scene if none has
 * woken yet, and Awake removes any second controller so the first one alone persists across scene
 * loads.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using UnityEngine.UI;

public class PurchaseController : MonoBehaviour {
    private static PurchaseController _instance;

    public static PurchaseController Instance
    {

        get
        {
            if (_instance == null)
            {
                // The lazy lookup serves callers that reach Instance before this object's Awake
                // has run. The object it finds is then marked to persist across scene loads.
                _instance = FindObjectOfType<PurchaseController>();
                if (_instance && _instance.gameObject)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }
    private PurchaseController() { }
    public string[] PurchaseId;
    private void Awake()
    {
        Debug.Log("Awake called !" + this.name);

        if (_instance == null)
        {
            _instance = this;

            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            // A second controller, such as one coming from a reloaded scene, destroys its own
            // GameObject so the first remains the single instance.
            Destroy(this.gameObject);
        }
    }
    private void Start()
    {
        this.RequestBillingProducts();
    }
    public void BuyProduct(int num)
    {
        // num indexes the product array from the plugin settings and must lie within that array's
        // bounds.
        NPBinding.Billing.BuyProduct(VoxelBusters.NativePlugins.NPSettings.Billing.Products[num]);
    }
    public void RestoreProduct()
    {
        NPBinding.Billing.RestorePurchases();
    }
    public void RequestBillingProducts()
    {
        NPBinding.Billing.RequestForBillingProducts(VoxelBusters.NativePlugins.NPSettings.Billing.Products);
    }



    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
    }
    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
    }

    void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
    {
        Debug.Log(string.Format("Received restore purchases response. Error = {0}.", _error.GetPrintableString()));

        // When the array is null, only the error line is logged and nothing else changes.
        if (_transactions != null)
        {
            Debug.Log(string.Format("Count of transaction information received = {0}.", _transactions.Length));

            foreach (var _currentTransaction in _transactions)
            {
                // Display transaction properties
                Debug.Log("Product Identifier = " + _currentTransaction.ProductIdentifier);
                //monetization restore
                if (_currentTransaction.ProductIdentifier == PurchaseId[0])
                {
                    ConsoliAds.Instance.HideBanner();
                    ConsoliAds.Instance.hideAds = true;
                }
                else if (_currentTransaction.ProductIdentifier == PurchaseId[1])
                {
                }
            }
        }
    }

    void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        // Only verified transactions in the PURCHASED state grant anything, and all other
        // transactions are ignored.
        if (_transaction != null && _transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
        {
            //monetization product
            if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
            {
                if (_transaction.ProductIdentifier == PurchaseId[0])
                {
                    ConsoliAds.Instance.HideBanner();
                    ConsoliAds.Instance.hideAds = true;
                }
                else if (_transaction.ProductIdentifier == PurchaseId[1])
                {
                }
            }
        }
    }
    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        if (_error != null)
        {
        }
    }
}
