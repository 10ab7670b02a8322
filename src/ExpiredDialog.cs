/*
 * Sets up the end-of-level dialog for one of four failure kinds and records a retry result when
 * play-on is pressed. Init has to run before the dialog is shown. It hides all four content panels
 * and the play-on and video buttons, then turns on only the panel that matches the given type.
 */
using UnityEngine;

public class ExpiredDialog : Dialog
{
	public enum DialogType
	{
		OutOfIngredients,
		Orders,
		IngredientsFall,
		Failed
	}

	private DialogType			dialogType;

	[SerializeField]
	private ExpiredDialogContent	contentOutOfIngredients;
	[SerializeField]
	private ExpiredDialogContent	contentIngredientsFall;
	[SerializeField]
	private ExpiredDialogContent	contentOrdersFail;
	[SerializeField]
	private ExpiredDialogContent	contentFailed;
	[SerializeField]
	private BuyDialog				buyDialog;
	[SerializeField]
	private tk2dSprite				goldIcon;
	[SerializeField]
	private EasyFontTextMesh		PlayOnPrice;
	[SerializeField]
	private GameObject				playOnObject;
	[SerializeField]
	private GameObject				forObject;
	[SerializeField]
	private tk2dSprite				playOnBonusIcon_Count;
	[SerializeField]
	private tk2dSprite				playOnBonusIcon_Lives;

	[SerializeField]
	private VideoButton				buttonVideo;
	public string				hasVideo		= "IdontKnow";

	[SerializeField]
	private GameObject				buttonPlayOn;
	[SerializeField]
	private GameObject				buttonRetry;



	public int			PlayOnVideoCounter { get; private set; }

	/// <summary>
	/// Only OutOfIngredients and Orders display taskTarget, so callers can leave out the empty
	/// default for the other two types.
	/// </summary>
	public void			Init( DialogType dialogType, string taskTarget = "" )
	{
		this.dialogType = dialogType;

		// Every panel is reset first, so a dialog reused with a different type never shows two
		// panels at once.
		contentOutOfIngredients.gameObject.SetActive	( false );
		contentOrdersFail.gameObject.SetActive			( false );
		contentIngredientsFall.gameObject.SetActive		( false );
		contentFailed.gameObject.SetActive				( false );

		buttonPlayOn.SetActive( false );
		buttonVideo.gameObject.SetActive( false );

		switch ( dialogType )
		{
		case DialogType.OutOfIngredients:	contentOutOfIngredients.gameObject.SetActive	( true );	contentOutOfIngredients.TargetValue = taskTarget;	break;
		case DialogType.Orders:				contentOrdersFail.gameObject.SetActive			( true );	contentOrdersFail.TargetValue = taskTarget;			break;
		case DialogType.IngredientsFall:	contentIngredientsFall.gameObject.SetActive		( true );	break;
		case DialogType.Failed:				contentFailed.gameObject.SetActive				( true );	break;
		}
	}
				
	public void			OnPlayOnPressed()
	{
		// ResultState comes from Dialog, and Retry is the only result this class sets.
		ResultState = Result.Retry;
	}
}
