/*
 * Announces an unlocked sword feature. InitBlade fills the icon, title and description and plays
 * applause; AnimAfterShow fires three confetti bursts with firework sounds.
 */
using UnityEngine;
using System.Collections;

public class NewFeatureDialog : Dialog 
{
	[SerializeField]
	AudioClip[] fireworks;
	[SerializeField]
	AudioClip applause;
	[SerializeField]
	tk2dSprite Icon;
	[SerializeField]
	SmartLocalization.Editor.LocalizedTextMesh Description;
	[SerializeField]
	SmartLocalization.Editor.LocalizedTextMesh Title;
	[SerializeField]
	TutorialScript Tutorial;
	[SerializeField]
	ParticleSystem ConfettyLeft;
	[SerializeField]
	ParticleSystem ConfettyRight;
	[SerializeField]
	ParticleSystem ConfettyTop;
	
	public SwordFeature unlockedFeature;

	public void OnContinuePressed()
	{
		ResultState = Dialog.Result.Close;
	}

	public void InitBlade(SwordFeature sword)
	{
		unlockedFeature = sword;
		Icon.SetSprite(sword.IconName);
		// The title is the feature name plus the localized Unlocked word, all uppercased.
		Title.ChangeText((sword.Name + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("Common.Unlocked")).ToUpper());
		Description.ChangeText(sword.UnlockTextDsc);
		ScriptAudio.PlaySound(applause);
	}

	public void AnimAfterShow()
	{
		StartCoroutine(ConfettyAnim());
	}

	/// <summary>
	/// Bursts go left, right, then top, 0.4 s apart; fireworks needs at least three clips.
	/// </summary>
	IEnumerator ConfettyAnim()
	{
		ConfettyLeft.Play();
		ScriptAudio.PlaySound(fireworks[0]);
		yield return new WaitForSeconds(0.4f);

		ConfettyRight.Play();
		ScriptAudio.PlaySound(fireworks[1]);
		yield return new WaitForSeconds(0.4f);

		ConfettyTop.Play();
		ScriptAudio.PlaySound(fireworks[2]);
	}
}
