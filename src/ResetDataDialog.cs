/*
 * Handles an update prompt. Init shows the update text with 500 filled in. Continue stores 500
 * under the compensation key and quits. resetData deletes five save files, removes the player
 * through the sync script and clears all player prefs. isOldVersion reports whether the stored app
 * version is older than 1.0.10.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;
using SmartLocalization.PluralizationRules;
using SmartLocalization;
using System.IO;

public class ResetDataDialog : Dialog {

	public const string KEY_COMPENSATION 				= "compfrupdte";

	[SerializeField]
	private LocalizedTextMesh textDesc;

	IEnumerator Start () {
		yield return 0;
		gameObject.SetActive(false);
	}

	public void Init()
	{
		string desc = LanguageManager.Instance.GetTextValue("DialogGame.Update");
		textDesc.ChangeText(string.Format(desc, 500));
	}

	private void OnContinueClicked()
	{
		PlayerPrefs.SetInt(KEY_COMPENSATION, 500);
		Application.Quit();
	}

	public void resetData()
	{
		string path = Application.persistentDataPath + "/save.data";
		if (File.Exists(path))
			File.Delete(path);
		path = Application.persistentDataPath + "/analytics.data";
		if (File.Exists(path))
			File.Delete(path);
		path = Application.persistentDataPath + "/daily.data";
		if (File.Exists(path))
			File.Delete(path);
		path = Application.persistentDataPath + "/sync.data";
		if (File.Exists(path))
			File.Delete(path);
		path = Application.persistentDataPath + "/sword.data";
		if (File.Exists(path))
			File.Delete(path);

		PlayerData.GetSyncScript().RemovePlayer(PlayerData.uid);
			
		PlayerPrefs.DeleteAll();
	}

	public bool isOldVersion()
	{
		string ver = PlayerPrefs.GetString("appVer", string.Empty);
		// No stored version counts as not old.
		if (ver.Equals(string.Empty))
			return false;

		// The version is split at its last dot, for example "1.0.9" into major "1.0" and minor
		// "9".
		string major 	= ver.Substring(0, ver.LastIndexOf('.'));
		string minor 	= ver.Substring(ver.LastIndexOf('.') + 1);

		int val = 0;

		// Any major other than "1.0", or a minor that is not an integer, counts as not old.
		if (!major.Equals("1.0") || !int.TryParse(minor, out val))
			return false;
		
		// For example "1.0.9" gives 9 and is old, while "1.0.12" gives 12 and is not.
		if (val < 10)
			return true;

		return false;
	}
}
