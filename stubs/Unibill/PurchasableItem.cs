// Stand-in for Unibill's PurchasableItem: a product read from the inventory file.
using System.Collections.Generic;
using Unibill.Impl;

public class PurchasableItem
{
	public string Id { get; internal set; }
	public string name { get; internal set; }
	public string localizedTitle { get; internal set; }
	public string localizedPriceString { get; internal set; }
	public decimal priceInLocalCurrency { get; internal set; }
	public bool AvailableToPurchase
	{
		get { return true; }
	}
	public Dictionary<BillingPlatform, Dictionary<string, object>> platformBundles { get; } = new Dictionary<BillingPlatform, Dictionary<string, object>>();
}
