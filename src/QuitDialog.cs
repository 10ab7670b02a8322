/*
 * Before the app quits, schedules notifications when they are enabled and logs the quit with the
 * topmost dialog's name.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;
using SmartLocalization.PluralizationRules;

public class QuitDialog : Dialog {

	IEnumerator Start ()
	{
		yield return 0;

		gameObject.SetActive(false);
	}

	public void ExitGame()
	{
		// When the preference was never set, the default of 1 counts as notifications enabled.
		if (PlayerPrefs.GetInt(SettingsDialog.KEY_NOTIFICATION, 1) == 1)
		{
			NotificationManager.Create(NotificationManager.Type.ComeBackToGame, NotificationManager.TIME_COMEBACK);
			if (PlayerData.lives == 0)
			{
				int seconds = (int)PlayerData.GetTotalSecondsToFullLives();
				// The absolute value keeps the refill notification delay non-negative even if the
				// computed time is negative.
				seconds = Mathf.Abs(seconds);
				NotificationManager.Create(NotificationManager.Type.LivesRefill, seconds);
			}
		}
		Dialog topDialog = GetActiveDialog();
		Analytics.LogGameQuit(Analytics.CloseType.Classic, topDialog == null ? "None" : topDialog.name);
		Application.Quit();
	}

}
