/*
 * Logout sets the result to PlayOn, and only that result makes the hide step log out of the social
 * service.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;
using SmartLocalization.PluralizationRules;

public class LogoutDialog : Dialog {

	IEnumerator Start () {
		yield return 0;
		gameObject.SetActive(false);
	}

	protected override void OnHide()
	{
		if (ResultState == Result.PlayOn)
		{
			SocialWrapper.Logout();
		}
	}

	public void Logout()
	{
		ResultState = Result.PlayOn;
	}
}
