using UnityEngine;
using System.Collections.Generic;
using SA.IOSNative.StoreKit;

public class IAPManager
{
	public delegate void EmptyDispatcher();
	public delegate void ObjectDispatcher(object result);

	public static event EmptyDispatcher OnInitialize;
	public static event EmptyDispatcher OnInitializeFailed;

	public static event ObjectDispatcher OnPurchased;
	public static event ObjectDispatcher OnConsumed;
	public static event ObjectDispatcher OnDeferred;
	public static event ObjectDispatcher OnFailed;
	public static event ObjectDispatcher OnFailedConsumation;
	public static event ObjectDispatcher OnCanceled;

	public static event ObjectDispatcher OnRestoreProduct;

	public static event ObjectDispatcher OnRestoreFaild;

	public static event ObjectDispatcher OnRestoreComplete;

	private static IAPManager instance;
	private bool showNativeErrorDialogues;

	private bool initializing = false;
	private bool initialized = false;

	public IAPManager()
	{
		if (instance != null) 
		{
			throw new System.ApplicationException("IAPManager is Singleton class and there can be only one instance! Use getInstance method instead of constructor!");
		}
		instance = this;

		this.AddInitialisationEventListeners();
		this.AddPurchaseEventListeners();
	}

	public static IAPManager Instance
	{
		get
		{

			if (instance == null)
			{
				instance = new IAPManager();
			}
			return instance;
		}
	}

	public void BuyProduct(string itemCode)
	{
		if (AndroidInAppPurchaseManager.Instance.IsConnected) {
			Debug.Log ("IAP BUY PRODUCT - " + itemCode);
			AndroidInAppPurchaseManager.Instance.Purchase (itemCode);
		}
	}

	public void ConsumeProduct(string itemCode)
	{
		if (AndroidInAppPurchaseManager.Instance.IsConnected) {
			Debug.Log ("IAP BUY PRODUCT - " + itemCode);
			AndroidInAppPurchaseManager.Instance.Consume (itemCode);
		}
	}

	public void RestoreProducts()
	{
		try{
			Debug.Log("IAP - RestoreProducts - Start");

			if(AndroidInAppPurchaseManager.Instance.IsConnected)
			{
				Debug.Log("ANDROID TOTAL PRODUCTS TO RESTORE - " + AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Count);
				for(int i=0; i< AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Count; i++)
				{
					GooglePurchaseTemplate template = AndroidInAppPurchaseManager.Instance.Inventory.Purchases[i];
					Debug.Log("ANDROID PRODUCTS TO RESTORE - " + template.SKU);

					if(OnRestoreProduct != null)
					{
						OnRestoreProduct(template);
						Debug.Log("IAP - RestoreProduct - " + template.SKU);
					}
				}
			}
		}catch(System.Exception err){
			Debug.LogError(err);
		}
	}

	public List<T> GetProducts<T>()
	{
		
		if(AndroidInAppPurchaseManager.Client.IsInventoryLoaded)
		{
			return (object)AndroidInAppPurchaseManager.Instance.Inventory.Products as List<T>;
		}
		return null;
	}

	public string GetProductPrice(string SKU)
	{
		
		if(AndroidInAppPurchaseManager.Client.IsInventoryLoaded)
		{
			for(int i =0; i < AndroidInAppPurchaseManager.Instance.Inventory.Products.Count; i++)
			{
				if(AndroidInAppPurchaseManager.Instance.Inventory.Products[i].SKU == SKU)
				{
					return AndroidInAppPurchaseManager.Instance.Inventory.Products[i].LocalizedPrice;
				}
			}
		}

		return string.Empty;
	}

	public bool ShowNativeErrorDialogues
	{
		get { return showNativeErrorDialogues; }
		set { showNativeErrorDialogues = value; }
	}

	public bool IsInitializing 
	{
		get { return initializing; }
	}

	public bool IsInitialized 
	{
		get { return initialized; }
	}

	public void Initialize(string[] products){

		if(initializing){
			return;
		}

		initializing = true;

		for (int j = 0; j < products.Length; j++) {
			InitializeProduct (products[j]);
		}

		AndroidInAppPurchaseManager.Instance.Connect();
	}

	private void AddInitialisationEventListeners()
	{
		#if UNITY_IPHONE
		StoreKitManager.OnStoreKitInitComplete += onStoreInit;
		#endif

		AndroidInAppPurchaseManager.ActionBillingSetupFinished += onBillingSetupFinished;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += onRetrieveProductsFinished;

	}

	private void RemoveInitialisationEventListeners()
	{
		#if UNITY_IPHONE
		StoreKitManager.OnStoreKitInitComplete -= onStoreInit;
		#endif

		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= onBillingSetupFinished;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= onRetrieveProductsFinished;

	}

	private void AddPurchaseEventListeners()
	{
		#if UNITY_IPHONE

		StoreKitManager.OnPurchaseFlowComplete += onStoreTransaction;
		StoreKitManager.OnRestoreComplete += OnPurchasesRestoreComplete;

		#endif

		AndroidInAppPurchaseManager.ActionProductConsumed += onProductConsumed;
		AndroidInAppPurchaseManager.ActionProductPurchased += onProductPurchased;
	}

	private void RemovePurchaseEventListeners()
	{
		#if UNITY_IPHONE
		StoreKitManager.OnPurchaseFlowComplete -= onStoreTransaction;
		StoreKitManager.OnRestoreComplete -= OnPurchasesRestoreComplete;
		#endif

		AndroidInAppPurchaseManager.ActionProductConsumed -= onProductConsumed;
		AndroidInAppPurchaseManager.ActionProductPurchased -= onProductPurchased;
	}

	private void InitializeProduct(string productId)
	{
		AndroidInAppPurchaseManager.Instance.AddProduct (productId);
	}

	//--------------------------------------
	//  Events
	//--------------------------------------


	private void onStoreInit(SA.Common.Models.Result result) 
	{
		initializing = false;

		if (result.IsSucceeded) 
		{
			Debug.Log("IOS IAP INIT SUCCEED");
			initialized = true;

			if(OnInitialize != null) {
				OnInitialize(); 
			}

		} 
		else 
		{
			Debug.Log("IOS IAP INIT FAILD");

			if(OnInitializeFailed != null) {
				OnInitializeFailed();
			}
		}
	}

	private void onStoreTransaction(PurchaseResult result) 
	{

		Debug.Log(result.State);

		switch(result.State) 
		{
		case PurchaseState.Purchased:
			Debug.Log("IAP PURCHASED");
			if(OnPurchased != null) {
				OnPurchased(result);
			}
			break;
		case PurchaseState.Restored:
			Debug.Log("IAP RESTORED");
			if(OnRestoreProduct != null) {
				OnRestoreProduct(result);
			}
			break;
		case PurchaseState.Deferred:
			Debug.Log("IAP DEFERRED");
			if(OnDeferred != null) {
				OnDeferred(result);
			}
			break;
		case PurchaseState.Failed:
			Debug.Log("IAP ERROR");

			if(result.Error.Code == 2)
			{
				if(OnCanceled != null){
					OnCanceled(result);
				}
			}else
			{
				if(OnFailed != null){
					OnFailed(result);
				}
			}

			if(showNativeErrorDialogues) 
			{
				IOSNativePopUpManager.showMessage("Transaction failed", "Transaction failed with error, description: " + result.Error.Message);
			}
			Debug.Log("Transaction failed with error, code: " + result.Error.Code);
			Debug.Log("Transaction failed with error, description: " + result.Error.Message);
			break;
		}
	}

	private void OnPurchasesRestoreComplete(RestoreResult result) 
	{

		if(result.HasError) 
		{
			if(showNativeErrorDialogues) 
			{
				IOSNativePopUpManager.showMessage("Transaction failed", "Transaction failed with error, description: " + result.Error.Message);
			}

			if(OnRestoreFaild != null) {
				OnRestoreFaild(result);
			}

		} else 
		{
			if(OnRestoreComplete != null) {
				OnRestoreComplete(result);
			}
		}
	}

	private void onBillingSetupFinished(BillingResult result) {

		if (result.IsSuccess) {
			int count = AndroidInAppPurchaseManager.Instance.Inventory.Products.Count;

			Debug.Log ("ANDROID IAP BILLING SETUP FINISHED");

			for (int i = 0; i < count; i++) {
				GoogleProductTemplate template = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails (AndroidInAppPurchaseManager.Instance.Inventory.Products [i].SKU);
				Debug.Log (template.Title + " " + template.Price + " " + template.LocalizedPrice + " " + template.PriceCurrencyCode);
			}

			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails ();
		} 
		else 
		{
			initializing = false;

			Debug.Log ("ANDROID IAP INIT FAILD");

			if(OnInitializeFailed != null) {
				OnInitializeFailed();
			}
		}

	}

	private void onRetrieveProductsFinished(BillingResult result) {

		initializing = false;

		if(result.isSuccess) 
		{
			Debug.Log ("ANDROID IAP INIT SUCCEED");

			int count = AndroidInAppPurchaseManager.Instance.Inventory.Products.Count;
			for (int i = 0; i < count; i++) {
				Debug.Log (AndroidInAppPurchaseManager.Instance.Inventory.Products [i].Title + " " + AndroidInAppPurchaseManager.Instance.Inventory.Products [i].Price + " " + AndroidInAppPurchaseManager.Instance.Inventory.Products [i].LocalizedPrice + " " + AndroidInAppPurchaseManager.Instance.Inventory.Products [i].PriceCurrencyCode);
			}

			initialized = true;

			if(OnInitialize != null) {
				OnInitialize(); 
			}

		}else {

			if(OnInitializeFailed != null) {
				OnInitializeFailed();
			}

			Debug.Log ("ANDROID IAP INIT FAILD");
		}
	}


	private void onProductPurchased(BillingResult result) 
	{
		Debug.Log("ON ANDROID PRODUCT PURCHASED");

		if(result.isSuccess) 
		{
			if(OnPurchased != null) {

				Debug.Log ("IAP CALL CONSUMED HANDLER");
				OnPurchased(result);
			}

		} else 
		{
			if(OnFailed != null) {
				OnFailed(result);
			}

			if(showNativeErrorDialogues)
			{
				if(result.Response != -1005)
				{
					AndroidMessage.Create("IAP Error", result.Message);
				}
			}
		}

	}

	private void onProductConsumed(BillingResult result) 
	{
		Debug.Log("IAP CONSUMED");

		if(result.IsSuccess)
		{
			if(OnConsumed != null) {

				Debug.Log ("IAP CALL CONSUMED HANDLER");
				OnConsumed(result);
			}
		}else 
		{
			if(OnFailedConsumation != null) {
				OnFailedConsumation(result);
			}

			if(showNativeErrorDialogues)
			{
				AndroidMessage.Create("IAP Error", result.Message);
			}
		}

	}
}
