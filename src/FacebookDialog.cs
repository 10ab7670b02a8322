/*
 * Shows one of several Facebook-related content panels inside a single sliding dialog.
 * ShowDialog(type) runs the base show sequence and then SetType, which turns on the panel for that
 * type and turns off all the others. Start waits one frame and then deactivates the object, so the
 * dialog can sit active in the scene and still start hidden.
 */
using UnityEngine;
using System;
using System.Collections;

public class FacebookDialog : Dialog
{
	public enum DialogType
	{
		Logout,
		Connecting,
		NoInternetConnection,
		Success,
		Failed,
		NoAds,
		Root
	}
	
	#region Serialized Members
	[SerializeField] private GameObject contentConnecting;
	[SerializeField] private GameObject contentSuccess;
	[SerializeField] private GameObject contentNoInternetConnection;
	[SerializeField] private GameObject contentLogout;
	[SerializeField] private GameObject contentFailed;
	[SerializeField] private GameObject contentNoAds;
	[SerializeField] private GameObject contentRoot;
	#endregion
	
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh textConnectingTo;
	
	//init dialog
	IEnumerator Start()
	{
		yield return null;
		gameObject.SetActive(false);
	}
	
	public void SetDimm(ScriptDimm dimm)
	{
		// Replaces the serialized dimm. The base class shows it in ShowDialog and hides it when a
		// result is set or when a successor dialog takes over.
		this.dimm = dimm;
	}
	
	public bool wasShowed
	{
		get;
		set;
	}
	
	public DialogType Type
	{
		get;
		private set;
	}
	
	#region Public Methods
	public void ShowDialog(DialogType type)
	{
		// SetType runs even when ShowDialog only queues this dialog behind another or does nothing
		// because this dialog is already active. In either case the content and Type still change
		// at once.
		ShowDialog();
		SetType(type);
	}
	#endregion
	
	#region Private Methods
	private void SetType(DialogType type)
	{
		this.Type = type;
		// Each case sets all seven panels, so a type change never leaves an earlier panel visible.
		// A value outside the enum leaves the panels as they were.
		switch(type)
		{
		case DialogType.NoAds:
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(false);
			contentFailed.SetActive(false);
			contentNoAds.SetActive(true);
		contentRoot.SetActive(false);
			break;
		case DialogType.NoInternetConnection:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(true);
			contentLogout.SetActive(false);
			contentFailed.SetActive(false);
		contentRoot.SetActive(false);
			break;
		case DialogType.Success:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(true);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(false);
			contentFailed.SetActive(false);
		contentRoot.SetActive(false);
			break;
		case DialogType.Connecting:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(true);
			// string.Format fills the localized template's placeholder with the service name.
			textConnectingTo.ChangeText(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("DialogFacebook.Content.Connectingto"), "FACEBOOK"));
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(false);
			contentFailed.SetActive(false);
		contentRoot.SetActive(false);
			break;
		case DialogType.Logout:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(true);
			contentFailed.SetActive(false);
			contentRoot.SetActive(false);
			break;
		case DialogType.Failed:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(false);
			contentFailed.SetActive(true);
			contentRoot.SetActive(false);
			break;
		case DialogType.Root:
			contentNoAds.SetActive(false);
			contentConnecting.SetActive(false);
			contentSuccess.SetActive(false);
			contentNoInternetConnection.SetActive(false);
			contentLogout.SetActive(false);
			contentFailed.SetActive(false);
			contentRoot.SetActive(true);
			break;
		}
	}
	#endregion
}
