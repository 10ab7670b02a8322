/*
 * Fills one shop slot with its coin amount, price, optional discount badge and coin image, and
 * raises OnBuyPressed when bought, after logging the purchase interest. A repeating coroutine
 * plays a shine effect whose timing is offset by the slot's index, so slots shine in turn.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using SmartLocalization.Editor;

public class BuyDialogItem : MonoBehaviour {
	
	public delegate void OnBuyPressedEventHandler(BuyDialogItem sender);
	public event OnBuyPressedEventHandler OnBuyPressed;
	
	[SerializeField] private EasyFontTextMesh coinsTextMesh;
	[SerializeField] private EasyFontTextMesh priceTextMesh;
	[SerializeField] private GameObject discountObject;
	[SerializeField] private LocalizedTextMesh discountTextMesh;
	[SerializeField] private tk2dSprite GoldSprite;
	[SerializeField] private ParticleSystem ParticlesShine;
	[SerializeField] private LocalizedTextMesh TextOff;
	
	public string purchasableItemId { get; private set; }
	public string ImageName { get; private set; }
	public int index { get; private set; }
	float valueUSD;

	public void Init(int index, string purchasableItemId, int coinsAmount, string priceString, int discount, float valueUSD)
	{
		this.index = index;
		this.purchasableItemId = purchasableItemId;
		coinsTextMesh.Text = coinsAmount.ToString();
		priceTextMesh.Text = priceString;
		
		if (discount > 0 && discountObject != null)
		{
			discountObject.SetActive(true);
	 
			// For zh-CHS the two meshes swap roles: discountTextMesh gets the localized word and
			// TextOff the percentage.
			if (LanguageManager.Instance.LoadedLanguage == "zh-CHS")
			{
				discountTextMesh.ChangeText(LanguageManager.Instance.GetTextValue("DialogBuy.Content.Off"));
				TextOff.ChangeText(discount.ToString() + "%");
			}
			else
			{
				discountTextMesh.ChangeText(discount.ToString() + "%");
				TextOff.ChangeText(LanguageManager.Instance.GetTextValue("DialogBuy.Content.Off"));
			}
		}

		this.valueUSD = valueUSD;

		// This increments the parameter, not the property, so index stays zero-based while sprite
		// names start at 1: slot 0 uses coins1.
		index++;
		ImageName = "coins" + index.ToString();
		GoldSprite.SetSprite(ImageName);
		
		StopAllCoroutines();
		StartCoroutine(ParticleAnim());
	}
	
	public void RestartAnimaitons()
	{
		StopAllCoroutines();
		ParticlesShine.gameObject.SetActive(false);
		StartCoroutine(ParticleAnim());
	}
	
	/// <summary>
	/// Each cycle waits index seconds, plays the shine to completion, then waits 4 - index seconds,
	/// so slot 0 starts at once and slot 2 two seconds later. activeInHierarchy is checked only
	/// between cycles.
	/// </summary>
	private IEnumerator ParticleAnim()
	{
		while (gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(index);
			ParticlesShine.gameObject.SetActive(true);
			ParticlesShine.Play();
			while (ParticlesShine.isPlaying) { yield return null; }
			ParticlesShine.gameObject.SetActive(false);
			yield return new WaitForSeconds(4 - index);
		}
	}
	
	public Vector3 GetGoldPosition()
	{
		return GoldSprite.gameObject.transform.position;
	}
	
	private void BuyPressed()
	{
		// Interest is logged before listeners run, tagged with the location stored when the shop
		// opened.
		Analytics.LogStorePurchaseInterest(purchasableItemId, valueUSD, BuyDialog.storeLocation.ToString());
		if (OnBuyPressed != null)
		{
			OnBuyPressed(this);
		}
	}
	
}
