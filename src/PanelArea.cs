using UnityEngine;
using System.Collections;
using SmartLocalization.PluralizationRules;
using SmartLocalization.Editor;
using SmartLocalization;
public class PanelArea : MonoBehaviour {

	[SerializeField]
	private EasyFontTextMesh 		LivesTextMesh;
	[SerializeField]
	private LocalizedTextMesh 		LivesTime;
	[SerializeField]
	private GameObject				ObjPlusLives;
	[SerializeField]
	private GameObject				ObjPlusGolds;
	[SerializeField]
	private EasyFontTextMesh 		CurrencyTextMesh;
	[SerializeField]
	private BuyDialog				buyDialog;
	[SerializeField]
	private Dialog					noLivesDialog;
	[SerializeField]
	private AudioClip				moneySound;
	[SerializeField]
	private AudioClip				livesSound;
	[SerializeField]
	private GameObject				CurrencyObj;
	[SerializeField]
	private GameObject				LivesObj;
	[SerializeField]
	private tk2dSprite				GoldIconObj;
	[SerializeField]
	private tk2dSprite				LivesIconObj;
	[SerializeField]
	private CoinsScript				AnimationPrefab;
	[SerializeField]
	private GameObject				InputBlocker;
	[SerializeField]
	private ParticleSystem 			CurrencyAddParticles;
	[SerializeField]
	private ParticleSystem 			LivesAddParticles;

	public delegate void OnEventButtonClickHandler();
	public event OnEventButtonClickHandler OnButtonClick;
	public static bool				AnimationEnded;

	[HideInInspector]
	public bool						AnimationMoney;

	IEnumerator Start () {
		ObjPlusGolds.gameObject.SetActive(false);
		LivesObj.gameObject.SetActive(false);

		CurrencyObj.transform.localPosition = new Vector3(CurrencyObj.transform.localPosition.x, -60, CurrencyObj.transform.localPosition.z);

		CurrencyTextMesh.Text 	= PlayerData.GetGold().ToString();
		yield return 0;

		InputBlocker.SetActive(false);

		buyDialog.gameObject.SetActive(false);
		noLivesDialog.gameObject.SetActive(false);
	}
	
	void Update () {
		PlayerData.UpdateLife(LivesTextMesh, LivesTime, ObjPlusLives);
		if (PlayerData.bLivesUpdate)
		{
			AnimationEnded = false;
			StartCoroutine(HandleLives());
			PlayerData.bLivesUpdate = false;
		}
		if (PlayerData.moneyUpdate)
		{
			AnimationEnded = false;
			StartCoroutine(HandleMoney());
			PlayerData.moneyUpdate = false;
		}
	}

	IEnumerator HandleLives()
	{
		CoinsScript Anim = (CoinsScript)Instantiate(AnimationPrefab, PlayerData.MoneyPosition, Quaternion.identity);
		Vector3 EndPos = new Vector3(LivesIconObj.gameObject.transform.position.x, LivesIconObj.gameObject.transform.position.y, PlayerData.LivesPosition.z);
		Anim.Init(CoinsScript.Type.Lives, true, EndPos , 1);

		InputBlocker.SetActive(true);
		
		yield return 0;

		while(Anim.GetState() != CoinsScript.State.FirstEnded)
			yield return 0;

		LivesAddParticles.gameObject.SetActive(true);
		LivesAddParticles.Play();
		ScriptAudio.PlaySound(livesSound);

		PlayerData.lifelosttime = PlayerData.lifelosttime.AddSeconds(-PlayerData.TIME_TO_NEXT_LIFE);
		PlayerData.UpdatePlayerLives();
		InputBlocker.SetActive(false);
		AnimationEnded = true;
	}

	IEnumerator HandleMoney()
	{

		CoinsScript Anim = (CoinsScript)Instantiate(AnimationPrefab, PlayerData.MoneyPosition, Quaternion.identity);
		Vector3 EndPos = new Vector3(GoldIconObj.gameObject.transform.position.x, GoldIconObj.gameObject.transform.position.y, PlayerData.MoneyPosition.z);
		if (PlayerData.MoneyCount > 0 && PlayerData.MoneyCount < 12)
			Anim.Init(CoinsScript.Type.Golds, PlayerData.bAddMoney, EndPos , PlayerData.MoneyCount);
		else if (PlayerData.MoneyCount < 0 && PlayerData.MoneyCount > -12)
			Anim.Init(CoinsScript.Type.Golds, PlayerData.bAddMoney, EndPos , Mathf.Abs(PlayerData.MoneyCount));
		else
			Anim.Init(CoinsScript.Type.Golds, PlayerData.bAddMoney, EndPos , 12);

		bool shouldDisable = true;

		if (!InputBlocker.activeSelf)
		{
			InputBlocker.SetActive(true);
		}
		else
			shouldDisable = false;

		yield return 0;

		if (PlayerData.bAddMoney)
		{
			while(Anim.GetState() != CoinsScript.State.FirstEnded)
				yield return 0;

			StartCoroutine(ScaleGolds());

			CurrencyAddParticles.gameObject.SetActive(true);
			CurrencyAddParticles.Play();

			ScriptAudio.PlaySound(moneySound);
			UpdateMoney(CurrencyTextMesh);
		}
		else
		{
			StartCoroutine(ScaleGolds());
			ScriptAudio.PlaySound(moneySound);
			UpdateMoney(CurrencyTextMesh);

			while(Anim.GetState() != CoinsScript.State.End)
				yield return 0;
		}

		if (shouldDisable)
		{
			InputBlocker.SetActive(false);
		}
		AnimationEnded = true;
	}

	IEnumerator ScaleGolds()
	{
		float startTime = Time.realtimeSinceStartup;
		float t 		= 0;
		while(t < 1)
		{
			GoldIconObj.transform.localScale = myTween.easePulse(Vector3.one, 0.15f, t);
			yield return 0;
			t = 2 * (Time.realtimeSinceStartup - startTime);
		}
		GoldIconObj.transform.localScale = Vector3.one;
	}

	void UpdateMoney( EasyFontTextMesh CurrencyTextMesh)
	{
		StartCoroutine(AnimMoney());
	}

	IEnumerator AnimMoney()
	{
		AnimationMoney = true;
		int count = PlayerData.MoneyCount;
		float time = 30;
		float step = Mathf.Abs(count / time);
		float tmpMoney = 0;

		while(PlayerData.GetGold() - PlayerData.MoneyCount != PlayerData.GetGold() || PlayerData.GetGold() + PlayerData.MoneyCount != PlayerData.GetGold())
		{
			if(PlayerData.MoneyCount > 0){
				tmpMoney += step;
				if (tmpMoney > 1)
				{
					PlayerData.MoneyCount -= (int)tmpMoney;
					tmpMoney = 0;
				}
				if(PlayerData.MoneyCount < 0)
					PlayerData.MoneyCount = 0;

				CurrencyTextMesh.Text = (PlayerData.GetGold() - PlayerData.MoneyCount).ToString();
			}
			else if(PlayerData.MoneyCount < 0){
				tmpMoney += step;
				if (tmpMoney > 1)
				{
					PlayerData.MoneyCount += (int)tmpMoney;
					tmpMoney = 0;
				}

				if(PlayerData.MoneyCount > 0)
					PlayerData.MoneyCount = 0;
				CurrencyTextMesh.Text = (PlayerData.GetGold() + -PlayerData.MoneyCount).ToString();
			}

			yield return 0;
		}
		CurrencyTextMesh.Text = PlayerData.GetGold().ToString();
		AnimationMoney = false;
		
		yield return 0;
	}

	public void HidePanel()
	{
		CurrencyAddParticles.gameObject.SetActive(false);
		LivesAddParticles.gameObject.SetActive(false);

		StartCoroutine(AnimHideLives());
		StartCoroutine(AnimHideCurrency());
	}

	public void ShowPanel()
	{
		LivesAddParticles.gameObject.SetActive(false);
		CurrencyAddParticles.gameObject.SetActive(false);

		gameObject.SetActive(true);
		StartCoroutine(AnimShowLives());
		StartCoroutine(AnimShowCurrency());
	}

	public void SlideUp()
	{
		gameObject.SetActive(true);
	}

	public void SlideDown()
	{
	}

	IEnumerator AnimShowCurrency()
	{
		yield return new WaitForSeconds(0.1f);
		Vector3 StartPosition = CurrencyObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			CurrencyObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(-360, CurrencyObj.transform.localPosition.y, CurrencyObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		CurrencyObj.transform.localPosition = new Vector3(-360, CurrencyObj.transform.localPosition.y, CurrencyObj.transform.localPosition.z);
	}

	IEnumerator AnimHideCurrency()
	{
		yield return new WaitForSeconds(0.1f);
		Vector3 StartPosition = CurrencyObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			CurrencyObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(0, CurrencyObj.transform.localPosition.y, CurrencyObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		CurrencyObj.transform.localPosition = new Vector3(0, CurrencyObj.transform.localPosition.y, CurrencyObj.transform.localPosition.z);
		gameObject.SetActive(false);
	}

	IEnumerator AnimShowLives()
	{
		Vector3 StartPosition = LivesObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			LivesObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(-360, LivesObj.transform.localPosition.y, LivesObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		LivesObj.transform.localPosition = new Vector3(-360, LivesObj.transform.localPosition.y, LivesObj.transform.localPosition.z);
	}

	IEnumerator AnimHideLives()
	{
		Vector3 StartPosition = LivesObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			LivesObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(0, LivesObj.transform.localPosition.y, LivesObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		LivesObj.transform.localPosition = new Vector3(0, LivesObj.transform.localPosition.y, LivesObj.transform.localPosition.z);
	}

	IEnumerator AnimCurrencyToTop()
	{
		Vector3 StartPosition = CurrencyObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			CurrencyObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(CurrencyObj.transform.localPosition.x, -60, CurrencyObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		CurrencyObj.transform.localPosition = new Vector3(CurrencyObj.transform.localPosition.x, -60, CurrencyObj.transform.localPosition.z);
	}

	IEnumerator AnimLivesToTop()
	{
		Vector3 StartPosition = LivesObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			LivesObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(LivesObj.transform.localPosition.x, 27, LivesObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		LivesObj.transform.localPosition = new Vector3(LivesObj.transform.localPosition.x, 27, LivesObj.transform.localPosition.z);
	}

	IEnumerator AnimCurrencyBackDown()
	{
		Vector3 StartPosition = CurrencyObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			CurrencyObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(CurrencyObj.transform.localPosition.x, -147, CurrencyObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		CurrencyObj.transform.localPosition = new Vector3(CurrencyObj.transform.localPosition.x, -147, CurrencyObj.transform.localPosition.z);
	}

	IEnumerator AnimLivesBackDown()
	{
		Vector3 StartPosition = LivesObj.transform.localPosition;
		float t = 0;
		
		while(t < 1)
		{
			LivesObj.transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(LivesObj.transform.localPosition.x, -60, LivesObj.transform.localPosition.z), t);
			yield return 0;
			t += 3.7f * Time.deltaTime;
		}
		LivesObj.transform.localPosition = new Vector3(LivesObj.transform.localPosition.x, -60, LivesObj.transform.localPosition.z);
	}

	/*####################################
	// Callback of onClick from Button_Buy
	####################################*/
	private void 
	OnBuyPressed()
	{
		if (OnButtonClick != null)
			OnButtonClick();

		buyDialog.ShowDialog(BuyDialog.StoreLocation.Map);
	}

	/*####################################
	// Callback of onClick from Button_Ask
	####################################*/
	private void 
	OnAskPressed()
	{
		if (OnButtonClick != null)
			OnButtonClick();

		noLivesDialog.ShowDialog();
	}
}
