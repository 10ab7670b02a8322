using UnityEngine;
using System.Collections;

/// <summary>
/// Dialog about Facebook
/// </summary>
public class FBConnectDialog : Dialog
{
	private bool fromMap;

	/// <summary>
	/// Init the dialog with whether it was opened from the map
	/// </summary>
	/// <param name='fromMap'>Opened from the map.</param>
	public void Init(bool fromMap)
	{
		this.fromMap = fromMap; 
	}
	
	//init dialog
	private IEnumerator Start () 
	{
		yield return null;
		gameObject.SetActive(false);
	}
	
	private void OnClickConnectButton(tk2dUIItem clickedUIItem)
	{
        // Clear any earlier login callback so it does not fire for this login; Result.Next then
        // hides the dialog and moves on.
        SocialWrapper.LoggedInCallback = null;
        SocialWrapper.Login(SocialWrapper.ConnectLocation.RewardDialog);
		PlayerData.LoginFromMap = fromMap;
		ResultState = Result.Next;
	}
}
