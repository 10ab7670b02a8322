/*
 * Shows the outcome panel over the shop: ShowSucc for a completed purchase, ShowFailed for a
 * cancelled or failed one. On success it also logs the completion and credits the coins to
 * PlayerData. Its continue and exit handlers slide the panel off screen and then return control to
 * the parent BuyDialog through ShowAfterMessage.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;

public class BuyDialogResult : MonoBehaviour {

	[SerializeField] private LocalizedTextMesh Title;
	[SerializeField] private LocalizedTextMesh DescFail;
	[SerializeField] private LocalizedTextMesh DescSuccess;
    [SerializeField] private tk2dSprite Image;
	[SerializeField] private ParticleSystem smallParticles;
	[SerializeField] private ParticleSystem bigParticles;
	[SerializeField] private BuyDialog parentDialog;
	[SerializeField] private AudioClip soundSlideOff;
	[SerializeField] private LocalizedTextMesh ButtonTxt;
	
	PurchaseEvent purchaseEvent;
	
	public void ShowSucc(BuyDialogItem purchasedItem, PurchaseEvent purchaseEvent)
	{
        this.purchaseEvent = purchaseEvent;
		gameObject.SetActive(true);
	    gameObject.transform.localPosition = Vector3.zero;
	    if(DescFail)
			DescFail.gameObject.SetActive(false);
		DescSuccess.gameObject.SetActive(true);
		Title.LocalizedKey = "DialogPurchase.Success.Header";
		DescSuccess.LocalizedKey = "DialogPurchase.Success";
		ButtonTxt.LocalizedKey = "DialogPurchase.Success.Button";
		Image.gameObject.SetActive(true);
		Image.SetSprite(purchasedItem.ImageName);
		// The first three slots (index 0 to 2) use the small particle burst; later slots use the
		// big one.
		if (purchasedItem.index < 3)
		{
			smallParticles.gameObject.SetActive(true); bigParticles.gameObject.SetActive(false);
			smallParticles.Play();
		}
		else
		{
			smallParticles.gameObject.SetActive(false); bigParticles.gameObject.SetActive(true);
			bigParticles.Play();
		}

		// Cleared before the coins are added, so code waiting on it, such as
		// BuyDialog.CloseAfterGoldAnimation, does not see a value left from an earlier animation.
		PanelArea.AnimationEnded = false;
		Analytics.LogStorePurchaseCompletions(purchaseEvent.PurchasedItem.Id, parentDialog.GetValueUSD(purchaseEvent.PurchasedItem), BuyDialog.storeLocation.ToString(),
		                                      parentDialog.GetCoinsAmount(purchaseEvent.PurchasedItem));
		
		// Image's world position is passed with the amount, the same title-derived amount that
		// analytics just logged.
		PlayerData.AddMoney(parentDialog.GetCoinsAmount(purchaseEvent.PurchasedItem), Image.transform.position);
        
	}

    /// <summary>
    /// isCanceled picks the cancelled texts over the failed ones; the coin image is hidden in both
    /// cases.
    /// </summary>
    public void ShowFailed(bool isCanceled)
    {
        gameObject.SetActive(true);
		gameObject.transform.localPosition = Vector3.zero;
		DescFail.gameObject.SetActive(true);
		DescSuccess.gameObject.SetActive(false);
        if (isCanceled)
        {
			Title.LocalizedKey = "DialogPurchase.Cancelled.Header";
			DescFail.LocalizedKey = "DialogPurchase.Cancelled";
        }
        else
        {
			Title.LocalizedKey = "DialogPurchase.Failed.Header";
			DescFail.LocalizedKey = "DialogPurchase.Failed";
        }
		ButtonTxt.LocalizedKey = "Button.Close";
		Image.gameObject.SetActive(false);
    }
	
	private void Hide()
	{
		StartCoroutine(this.AnimHide());
	}
	
	/// <summary>
	/// Slides the panel to y 960 with an ease-out-back curve. Real time is used, so it runs even
	/// when Time.timeScale is 0, and t = 3.2 × elapsed reaches 1 after about 0.31 seconds. The end
	/// position is set explicitly because the loop exits before applying t = 1, and only then does
	/// ShowAfterMessage bring the shop content back.
	/// </summary>
	private IEnumerator AnimHide()
	{
		Vector3 startPosition = gameObject.transform.localPosition;
		Vector3 endPosition = new Vector3(gameObject.transform.localPosition.x, +960, gameObject.transform.localPosition.z);
		ScriptAudio.PlaySound(soundSlideOff);	
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1.0)
		{
			transform.localPosition = myTween.easeOutBack(startPosition, endPosition, t); 
			yield return null;
			t = 3.2f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localPosition = endPosition;
		gameObject.SetActive(false);
		parentDialog.ShowAfterMessage();
	}
	
	private void OnContinueClicked()
	{
		Hide();
	}
	
	private void OnExitClicked() 
	{
		OnContinueClicked();
	}
}
