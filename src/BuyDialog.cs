/*
 * Runs the coin shop: ShowDialog opens it and starts Unibiller when needed, Update fills the item
 * slots once Unibiller is ready, and each slot's buy event starts a purchase. Unibiller's
 * completion, cancel and failure events, subscribed in Start and removed in OnDestroy, hide the
 * shop content and hand the outcome to BuyDialogResult. The static storeLocation and isShopActive
 * let other code read where the shop was opened from and whether a purchase is under way. Coin
 * amounts and discounts come from each item's title and price, measured against the first
 * purchasable item.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;
using Unibill;
using System.Text.RegularExpressions;

public class BuyDialog : Dialog {

	public enum StoreLocation {
		Undefined,
		PlayOn,
		Booster,
		Blades,
		Lives,
		Map,
		Gate
	}
	
	[SerializeField] private GameObject shopItems;
	[SerializeField] private SwordPanel PanelSword;
	[SerializeField] private FacebookDialog FacebookDialog;
	[SerializeField] private BuyDialogItem[] Items;
	[SerializeField] private BuyDialogResult ResultMessage;
	[SerializeField] private GameObject Content;
	[SerializeField] private CheeseLoading Loading;

	private bool isItemsCreated = false;
	private BuyDialogItem selectedDialogItem;
	public static StoreLocation storeLocation { get; private set; }
	public static bool isShopActive { get; private set; }
	
	/// <summary>
	/// Resets the shared static state whenever an instance is constructed.
	/// </summary>
	BuyDialog()
	{
		storeLocation = StoreLocation.Undefined;
		isShopActive = false;
	}
	
	void Start()
	{
		ResultMessage.gameObject.SetActive(false);
		// Without the inventory resource the dialog disables itself before subscribing to any
		// Unibiller event.
		if (Resources.Load("unibillInventory.json") == null) {
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			gameObject.SetActive(false);
			return;
		}
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onPurchaseCancelled += onPurchaseCancelled;
		Unibiller.onPurchaseCompleteEvent += onPurchaseComplete;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
	}
	
	void OnDestroy()
	{
		Unibiller.onBillerReady -= onBillerReady;
		Unibiller.onPurchaseCancelled -= onPurchaseCancelled;
		Unibiller.onPurchaseCompleteEvent -= onPurchaseComplete;
		Unibiller.onPurchaseFailed -= onPurchaseFailed;
	}
	
	/// <summary>
	/// A rooted device or a missing connection shows a FacebookDialog message instead of the shop.
	/// The location is stored before the analytics call and kept for the purchase logs made later.
	/// </summary>
	public void ShowDialog(StoreLocation storeLocation)
	{
		Area activeArea = Area.GetActiveArea();
		if (activeArea != null)
		{
			activeArea.Hide();
		}
		
		if (Common.isRoot)
		{
			FacebookDialog.ShowDialog(global::FacebookDialog.DialogType.Root);
		}
		else if (Common.IsInternetConnection)
		{
			ResultMessage.gameObject.SetActive(false);
			Content.SetActive(true);
			ShowDialog();
			ShowLoading();
			BuyDialog.storeLocation = storeLocation;
			Analytics.LogStoreOpen(storeLocation.ToString());
			if (!Unibiller.Initialised){
				Unibiller.Initialise(null);
			}
		}
		else
		{
			FacebookDialog.ShowDialog(global::FacebookDialog.DialogType.NoInternetConnection);
		}
	}
	
	/// <summary>
	/// Called by BuyDialogResult after its message slides away, to bring the item grid back and
	/// restart each item's shine loop.
	/// </summary>
	public void ShowAfterMessage()
	{
        Content.SetActive(true);
		ShowLoading();
		
		foreach (BuyDialogItem item in Items)
		{
			item.RestartAnimaitons();
		}
	}
	
	private void ShowLoading()
	{
		if (!isItemsCreated)
		{
			shopItems.SetActive(true);
			foreach (BuyDialogItem item in Items)
			{
				item.gameObject.SetActive(false);
			}
			Loading.gameObject.SetActive(true);
		}
	}
	
	void Update()
	{
		// Polls each frame until Unibiller is initialised, then fills the slots once; the
		// isItemsCreated flag keeps the buy handler from being added again. Only items available
		// to purchase take a slot, in order, so Items needs at least as many entries as there are
		// available items.
		if (!isItemsCreated && Unibiller.Initialised)
		{
			int i = 0;
			Loading.gameObject.SetActive(false);
			foreach (PurchasableItem purchasableItem in Unibiller.AllPurchasableItems)
			{
				if (purchasableItem.AvailableToPurchase)
				{
					Items[i].gameObject.SetActive(true);
					Items[i].OnBuyPressed += OnBuyPressed;
					int currentItemCount = GetCoinsAmount(purchasableItem);
					// The discount compares each item's price with what its coins would cost at
					// the first item's coins-per-price rate. Example: first item 100 coins for
					// 1.00, current item 550 for 5.00; at 100 coins per unit 550 coins would cost
					// 5.50, 5.00 / 5.50 × 100 ≈ 90.9, so the discount is 100 - 90.9, rounded to 9.
					int discount = GetPercentageDiscount(currentItemCount, 
					                 			  (float)purchasableItem.priceInLocalCurrency, 
					                 			  GetCoinsAmount(Unibiller.AllPurchasableItems[0]), 
					                 			  (float)Unibiller.AllPurchasableItems[0].priceInLocalCurrency);
					Items[i].Init(i, purchasableItem.Id, currentItemCount, purchasableItem.localizedPriceString, discount, GetValueUSD(purchasableItem));
					i++;
				}
			}
			isItemsCreated = true;
		}
	}
	
	/// <summary>
	/// The chosen item is kept so onPurchaseComplete can show its image; isShopActive stays true
	/// until one of the three purchase outcomes clears it.
	/// </summary>
	private void OnBuyPressed(BuyDialogItem buyDialogItem)
	{
		selectedDialogItem = buyDialogItem;
		isShopActive = true;

		Unibiller.initiatePurchase(selectedDialogItem.purchasableItemId, string.Empty);
		
	}
	
	/// <summary>
	/// Only logs any errors Unibiller collected while starting.
	/// </summary>
	private void onBillerReady(UnibillState state)
	{
		foreach ( UnibillError error  in Unibiller.Errors ) {
			Debug.LogError( "UnibillScript.onBillerReady Error: " + error.ToString());
		}
	}
	
	private void onPurchaseComplete(PurchaseEvent purchaseEvent)
	{
		ResultMessage.ShowSucc(selectedDialogItem, purchaseEvent);
        Content.SetActive(false);
        isShopActive = false;
	}
	
	/// <summary>
	/// Waits frame by frame until PanelArea reports the gold animation finished, closes the dialog,
	/// clears the flag for the next purchase, then opens the sword panel if it is queued.
	/// </summary>
	private IEnumerator CloseAfterGoldAnimation(PurchaseEvent purchaseEvent) 
	{
		while (!PanelArea.AnimationEnded)
			yield return null;
		OnClosePressed();
		
		PanelArea.AnimationEnded = false;
		if (SwordPanel.ShouldShow)
		{
			PanelSword.Show(true, SwordPanel.newFeatureDialog, null, SwordPanel.isOpenedFromMap);
		}
	}

	private void onPurchaseCancelled(PurchasableItem purchasableItem)
	{
        isShopActive = false;
		Content.SetActive(false);
        ResultMessage.ShowFailed(true);

    }
	
	private void onPurchaseFailed(PurchasableItem purchasableItem)
	{
        isShopActive = false;
        Content.SetActive(false);
        ResultMessage.ShowFailed(false);
	}
	
	
	public float GetValueUSD(PurchasableItem purchasableItem)
	{
		// Reads the price stored in the GooglePlay bundle; the boxed value is unboxed as a double,
		// so any other stored type throws InvalidCastException.
		return (float)(double)purchasableItem.platformBundles[Unibill.Impl.BillingPlatform.GooglePlay]["priceInLocalCurrency"];
	}
	
	public int GetCoinsAmount(PurchasableItem purchasableItem)
	{
		// Takes the first run of digits from the localized title, else from the item name, else 0.
		// Example: "550 Coins" gives 550.
		Match match = Regex.Match(purchasableItem.localizedTitle, "[0-9]+", RegexOptions.None);
		if (match.Success)
		{
			return int.Parse(match.Groups[0].Value);
		}
		else
		{
			match = Regex.Match(purchasableItem.name, "[0-9]+", RegexOptions.None);
			if (match.Success)
			{
				return  int.Parse(match.Groups[0].Value);;
			}
		}
		return  0;
	
	}
	
	private int GetPercentageDiscount(int currentItemCount, float currentItemPrice, int referenceItemCount, float referenceItemPrice)
	{
		return Mathf.RoundToInt( 100 - currentItemPrice / (currentItemCount / (referenceItemCount / referenceItemPrice))* 100);
	}
	
    /// <summary>
    /// The sword panel opens after hiding only when Next and PrevDialog are both null.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
		if (SwordPanel.ShouldShow && Next == null && PrevDialog == null)
		{
			PanelSword.Show(true, SwordPanel.newFeatureDialog, null, SwordPanel.isOpenedFromMap);
		}
    }
}
