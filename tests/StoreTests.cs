using System;
using SmartLocalization.Editor;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static void LoadMap()
	{
		Play.Load("sceneMap");
		Play.Frames(3);
	}

	static string Key(object owner, string field)
	{
		return ((LocalizedTextMesh)Play.Field(owner, field)).LocalizedKey;
	}

	// P8: the gold panel's buy button opens the store with the inventory's packs; a purchase is
	// answered unpaid and adds nothing; only a completed payment (test call) adds the pack's coins.
	[Fact]
	public void StoreListsPacksAndAddsCoinsOnlyForACompletedPurchase()
	{
		LoadMap();
		PanelArea panel = Play.Find<PanelArea>();
		BuyDialog store = (BuyDialog)Play.Field(panel, "buyDialog");
		int gold = PlayerData.gold;

		Play.Click(panel, "OnBuyPressed");
		Play.Until(() => store.CurrentState == Dialog.State.On);
		BuyDialogItem[] items = (BuyDialogItem[])Play.Field(store, "Items");
		Assert.Equal(new[] { "1000", "5000", "12000" }, Array.ConvertAll(items, i => ((EasyFontTextMesh)Play.Field(i, "coinsTextMesh")).Text));

		Play.Click(items[1], "BuyPressed");
		BuyDialogResult result = (BuyDialogResult)Play.Field(store, "ResultMessage");
		Assert.True(result.gameObject.activeSelf);
		Assert.Equal("DialogPurchase.Cancelled.Header", Key(result, "Title"));
		Assert.Equal(gold, PlayerData.gold);

		Unibiller.CompletePurchaseForTest(items[1].purchasableItemId);
		Assert.Equal("DialogPurchase.Success.Header", Key(result, "Title"));
		Assert.Equal(gold + 5000, PlayerData.gold);
	}

	// The store's internet check: offline, the no-connection message shows instead of the store.
	[Fact]
	public void StoreOfflineShowsNoConnectionInstead()
	{
		LoadMap();
		PanelArea panel = Play.Find<PanelArea>();
		BuyDialog store = (BuyDialog)Play.Field(panel, "buyDialog");
		FacebookDialog message = (FacebookDialog)Play.Field(store, "FacebookDialog");
		Host.Reachability = NetworkReachability.NotReachable;

		Play.Click(panel, "OnBuyPressed");
		Play.Until(() => message.CurrentState == Dialog.State.On);
		Assert.Equal(FacebookDialog.DialogType.NoInternetConnection, message.Type);
		Assert.Equal(Dialog.State.Off, store.CurrentState);
	}

	// P15: the achievements button tries to sign in to Play Games, which fails here, and shows
	// the error dialog.
	[Fact]
	public void AchievementsButtonFailsToSignInAndShowsTheError()
	{
		LoadMap();
		ScriptAchivements button = Play.Find<ScriptAchivements>();
		GooglePlayErrorDialog error = (GooglePlayErrorDialog)Play.Field(button, "ErrorDialog");
		Assert.False(error.gameObject.activeSelf);

		Play.Click(button, "OnButtonClick");
		Play.Until(() => error.CurrentState == Dialog.State.On);
	}
}
