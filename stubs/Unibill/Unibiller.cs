// Stand-in for Unibill's Unibiller (billing): products from Resources/unibillInventory.json in the app's base directory; a purchase always answers unpaid; only a test may complete one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Unibill.Impl;

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;

	public static bool Initialised { get; private set; }
	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];
	public static UnibillError[] Errors { get; private set; } = new UnibillError[0];

	// The argument (extra products at run time) is not used by the game, which passes null.
	public static void Initialise(object runtimeProducts)
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "unibillInventory.json");
		try
		{
			AllPurchasableItems = ReadInventory(File.ReadAllText(file)).ToArray();
			Errors = new UnibillError[0];
			Initialised = true;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Unibiller: cannot read " + file + ": " + e.Message);
			Errors = new UnibillError[] { UnibillError.INVENTORY_UNREADABLE };
		}
		if (onBillerReady != null)
			onBillerReady(Initialised ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
	}

	// Items as a JSON array of { "id", "name", "price" }.
	static List<PurchasableItem> ReadInventory(string json)
	{
		List<PurchasableItem> items = new List<PurchasableItem>();
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			foreach (JsonElement e in doc.RootElement.EnumerateArray())
				items.Add(ReadItem(e));
		}
		return items;
	}

	static PurchasableItem ReadItem(JsonElement e)
	{
		JsonElement v;
		PurchasableItem item = new PurchasableItem();
		item.Id = e.GetProperty("id").GetString();
		item.name = e.TryGetProperty("name", out v) ? v.GetString() : item.Id;
		item.localizedTitle = item.name;
		item.priceInLocalCurrency = e.TryGetProperty("price", out v) ? v.GetDecimal() : 0m;
		item.localizedPriceString = "$" + item.priceInLocalCurrency.ToString("0.00", CultureInfo.InvariantCulture);
		Dictionary<string, object> bundle = new Dictionary<string, object>();
		bundle["priceInLocalCurrency"] = (double)item.priceInLocalCurrency;
		item.platformBundles[BillingPlatform.GooglePlay] = bundle;
		return item;
	}

	static PurchasableItem Find(string id)
	{
		foreach (PurchasableItem item in AllPurchasableItems)
		{
			if (item.Id == id)
				return item;
		}
		return null;
	}

	// Nobody pays here: an unknown item fails, a known one is cancelled.
	public static void initiatePurchase(string id, string developerPayload)
	{
		PurchasableItem item = Initialised ? Find(id) : null;
		if (item == null)
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(item);
		}
		else if (onPurchaseCancelled != null)
			onPurchaseCancelled(item);
	}

	// For tests only (the game never calls it): completes a purchase of a known item.
	public static void CompletePurchaseForTest(string id)
	{
		PurchasableItem item = Find(id);
		if (item == null)
			throw new ArgumentException("Unibiller: no item " + id);
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(item));
	}
}
