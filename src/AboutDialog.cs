/*
 * When shown, fills the content text with the localized about message, a space, then the bundle
 * version.
 */
using UnityEngine;


using SmartLocalization;
using SmartLocalization.Editor;
using SmartLocalization.PluralizationRules;

public class AboutDialog : Dialog {

	[SerializeField]
	private	LocalizedTextMesh		Content;

	protected override void OnShow()
	{
		Content.ChangeText(LanguageManager.Instance.GetTextValue("Settings.About.Message") + " " + Common.BundleVersion);
	}
}
