// Stand-in for the Android in-app billing plug-in (AndroidInAppPurchaseManager, BillingResult, Inventory, Google product and purchase templates): a store that answers unpaid, on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchaseTemplate {
	public string SKU;
}

public class GoogleProductTemplate {
	public string SKU;
	public string Title = string.Empty;
	public float Price;
	public string LocalizedPrice = string.Empty;
	public string PriceCurrencyCode = string.Empty;
}

public class BillingResult {
	public int Response;
	public string Message;
	public GooglePurchaseTemplate Purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) {
		Response = response;
		Message = message;
		Purchase = purchase;
	}

	public bool IsSuccess { get { return Response == 0; } }
	public bool isSuccess { get { return IsSuccess; } }
}

public class Inventory {
	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

	public GoogleProductTemplate GetProductDetails(string sku) {
		return Products.Find(p => p.SKU == sku);
	}
}

public class AndroidInAppPurchaseManager {
	public static Action<BillingResult> ActionBillingSetupFinished;
	public static Action<BillingResult> ActionRetrieveProducsFinished;
	public static Action<BillingResult> ActionProductPurchased;
	public static Action<BillingResult> ActionProductConsumed;

	private static AndroidInAppPurchaseManager instance;

	private List<string> productIds = new List<string>();
	private Inventory inventory = new Inventory();
	private bool connected;
	private bool inventoryLoaded;

	static AndroidInAppPurchaseManager() {
		Host.Resetting += Reset;
	}

	private static void Reset() {
		instance = null;
		ActionBillingSetupFinished = null;
		ActionRetrieveProducsFinished = null;
		ActionProductPurchased = null;
		ActionProductConsumed = null;
	}

	public static AndroidInAppPurchaseManager Instance {
		get {
			if (instance == null) {
				instance = new AndroidInAppPurchaseManager();
			}
			return instance;
		}
	}

	public static AndroidInAppPurchaseManager Client { get { return Instance; } }

	public bool IsConnected { get { return connected; } }
	public bool IsInventoryLoaded { get { return inventoryLoaded; } }
	public Inventory Inventory { get { return inventory; } }

	public void AddProduct(string sku) {
		if (!productIds.Contains(sku)) {
			productIds.Add(sku);
		}
	}

	public void Connect() {
		Host.NextFrame(() => {
			connected = Application.internetReachability != NetworkReachability.NotReachable;
			BillingResult result;
			if (connected) {
				foreach (string sku in productIds) {
					if (inventory.GetProductDetails(sku) == null) {
						// Each product gets only its SKU, so title and prices stay empty or zero,
						// unlike the details the plug-in reads from Google Play.
						inventory.Products.Add(new GoogleProductTemplate { SKU = sku });
					}
				}
				result = new BillingResult(0, "Setup successful.");
			} else {
				result = new BillingResult(3, "Billing service unavailable on device.");
			}
			Debug.Log("Billing: connect, response " + result.Response);
			if (ActionBillingSetupFinished != null) {
				ActionBillingSetupFinished(result);
			}
		});
	}

	public void RetrieveProducDetails() {
		Host.NextFrame(() => {
			inventoryLoaded = connected;
			BillingResult result = connected ? new BillingResult(0, "Inventory refresh successful.") : new BillingResult(-1001, "Billing service is not connected.");
			if (ActionRetrieveProducsFinished != null) {
				ActionRetrieveProducsFinished(result);
			}
		});
	}

	public void Purchase(string sku) {
		Debug.Log("Billing: purchase " + sku);
		Host.NextFrame(() => {
			if (ActionProductPurchased != null) {
				// Every purchase comes back as canceled (-1005), whereas the plug-in runs the
				// Google Play purchase flow and can report success.
				ActionProductPurchased(new BillingResult(-1005, "User canceled.", new GooglePurchaseTemplate { SKU = sku }));
			}
		});
	}

	public void Consume(string sku) {
		Debug.Log("Billing: consume " + sku);
		Host.NextFrame(() => {
			if (ActionProductConsumed != null) {
				// Every consume fails with response 8, because nothing is ever owned here.
				ActionProductConsumed(new BillingResult(8, "Item not owned.", new GooglePurchaseTemplate { SKU = sku }));
			}
		});
	}
}
