/*
 * Lets the player pick a language. A button click records the choice and closes the dialog. On
 * hide, the choice is made the localization manager's default and current language and is saved to
 * player prefs. The virtual friends that exist are then renamed from the new language's text.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.PluralizationRules;
using SmartLocalization.Editor;
using SmartLocalization;

public class LanguageDialog : Dialog {

	public const string KEY_USER_LANGUAGE 	= "user_lang";

	private string language					= string.Empty;

	IEnumerator Start () {
		yield return 0;
		gameObject.SetActive(false);
	}

	protected override void OnShow()
	{
		// The choice is cleared on each show, so closing without clicking a language leaves the
		// current language unchanged.
		language = string.Empty;
	}

	protected override void OnHide()
	{
		if (language != string.Empty)
		{
			LanguageManager.Instance.defaultLanguage = language;
			LanguageManager.Instance.ChangeLanguage(language);
			PlayerPrefs.SetString(KEY_USER_LANGUAGE, language);

			if (VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Man) != null)
				VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Man).Name = LanguageManager.Instance.GetTextValue("Common.Virtual1");
			if (VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Woman) != null)
				VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Woman).Name = LanguageManager.Instance.GetTextValue("Common.Virtual2");
			if (VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Boy) != null)
				VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Boy).Name = LanguageManager.Instance.GetTextValue("Common.Virtual3");
		}
	}

	private void OnLanguageClick(tk2dUIItem button)
	{
		// The clicked button's GameObject name serves as the language code that OnHide applies and
		// saves.
		language 		= button.name;
		ResultState 	= Result.Close;
	}	
}
