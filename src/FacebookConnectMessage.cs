/*
 * Stores a login location and map flag set through SetConnectLocation. On a connect click it
 * closes an active PlayDialog through onXPressed, then starts the social login for that location
 * and records the flag in PlayerData.
 */
using UnityEngine;

public class FacebookConnectMessage : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem ConnectButton;
	[SerializeField]
	private SmartLocalization.Editor.LocalizedTextMesh BigText;
	[SerializeField]
	private SmartLocalization.Editor.LocalizedTextMesh SmallText;
	public float Height = 250.0f;
	private SocialWrapper.ConnectLocation location;
	private bool bLoginFromMap;
	
	public void SetConnectLocation(SocialWrapper.ConnectLocation location, bool loginFromMap)
	{
		this.location = location;
		this.bLoginFromMap = loginFromMap;
	}
	
	private void OnClickConnectButton(tk2dUIItem clickedUIItem)
	{
		if(Dialog.GetActiveDialog () is PlayDialog)
		{
			PlayDialog playDialog = (PlayDialog)Dialog.GetActiveDialog();
			playDialog.onXPressed();
		}
        SocialWrapper.Login(this.location);
		PlayerData.LoginFromMap = bLoginFromMap;
	}
}
