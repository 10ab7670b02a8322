/*
 * Shows the player's friends as a grid of toggle rows and sends them a lives or level-unlock
 * request through SocialWrapper. Init must run first: it stores the request type, sets the title
 * and description keys, rebuilds the rows with SetMessageList and switches every row on.
 * SetMessageList leaves out friends who already appear in PlayerData.SentRequests with the
 * matching request type. OnAcceptClick gathers the FriendUID of each row still switched on, sends
 * one batch and closes the dialog. The SocialWrapper callback then records each delivered request
 * in PlayerData and logs the share to Analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization.Editor;

public class AskDialog : ScrollableDialog
{
	public GameObject Friends;
	public GameObject ScrollableArea;
	public tk2dUIScrollableArea Scroll;

	#region CheckAll
	private bool isCheckAll = false;
	/// <summary>
	/// Setting this property also moves CheckAllButton to the same state, so the button and the
	/// flag stay in step.
	/// </summary>
	private bool isCheckAllClicked
	{
		get{ return isCheckAll; }
		set{ isCheckAll = value; CheckAllButton.IsOn = isCheckAll; }
	}
	#endregion
	#region Static vars
	/// <summary>
	/// Values accepted by Init; Type is compared against them throughout, and any other value
	/// yields empty localization keys, removes no friend from the list and sends nothing.
	/// </summary>
	public static int TYPE_ASK_LIVES = 1;
	public static int TYPE_ASK_UNLOCK = 2;
	#endregion
	
	#region Unity editor vars
	[SerializeField] private GameObject InviteObject;
	[SerializeField] private tk2dUIToggleControl CheckAllButton;
	#endregion
	
	public GameObject FriendInstantiate;
	public LocalizedTextMesh Title;
	public LocalizedTextMesh Desc;
	private int Type;

	/// <summary>
	/// Each child of ScrollableArea is expected to carry both a tk2dUIToggleControl and a
	/// RequestData, as the prefab rows built in SetMessageList do. The dialog closes even when no
	/// row is selected or the type is unknown.
	/// </summary>
	public void OnAcceptClick()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < ScrollableArea.transform.childCount; i ++)
		{
			if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn)
			{
				RequestData request = ScrollableArea.transform.GetChild(i).GetComponent<RequestData>();
				list.Add(request.FriendUID);
			}
		}
		if (Type == TYPE_ASK_LIVES)
		{
			SocialWrapper.SendRequest ("Ask Lives!", "Ask Lives!", list.ToArray (), null);
			// RequestsSentCallback holds one handler at a time, so this assignment decides whether
			// OnLifeSent or OnAskSent records the result of the batch.
			SocialWrapper.RequestsSentCallback = OnLifeSent;
        }
		else if (Type == TYPE_ASK_UNLOCK)
		{
			SocialWrapper.SendRequest ("Ask Unlock!", "Ask Unlock!", list.ToArray (), null);
			SocialWrapper.RequestsSentCallback = OnAskSent;
		}
        
        OnClosePressed();

    }
	
    #region Social SDK callbacks

	/// <summary>
	/// Receives the UIDs that the social platform reports as sent; null means nothing is recorded
	/// or logged. For each UID it stores an ask-life request from the player and reloads
	/// SentRequests, so the next SetMessageList hides that friend. The analytics count is the
	/// number of UIDs returned, not the number selected.
	/// </summary>
	private void OnLifeSent(string[] data)
	{
		Debug.Log ("OnLifeSent() : " + data + ", " + (data == null ? 0 : data.Length));
		if (data != null)
		{
			for (int i = 0; i < data.Length; i ++)
			{
				string friendUID = data[i];
                Debug.Log ("AskDialog.onlifesend");
                PlayerData.SendRequest (PlayerData.uid, friendUID, RequestData.REQUEST_ASK_LIFE, "");
				PlayerData.SentRequests = PlayerData.GetSentMessage();
			}
			Analytics.LogShareIntent("AskLifeDialog", 2, data.Length );
		}

	}

	/// <summary>
	/// Works like OnLifeSent but records an unlock request whose payload is the current level
	/// number as text, and passes 4 instead of 2 to the analytics call.
	/// </summary>
	private void OnAskSent(string[] data)
	{
		Debug.Log ("OnLifeSent() : " + data + ", " + (data == null ? 0 : data.Length));
		if (data != null)
		{
			for (int i = 0; i < data.Length; i ++)
			{
				string friendUID = data[i];
				Debug.Log ("AskDialog.onasksent");
				PlayerData.SendRequest (PlayerData.uid, friendUID, RequestData.REQUEST_ASK_UNLOCK, PlayerData.currentLevel.ToString ());
				PlayerData.SentRequests = PlayerData.GetSentMessage();
			}
			Analytics.LogShareIntent("AskLifeDialog", 4, data.Length);
		}
	}
	#endregion

	/// <summary>
	/// Type must be set before the keys and the row list, because both branch on it. Resetting the
	/// flag to false before OnCheckAllClick makes that call switch every row on, so the dialog
	/// opens with all friends selected.
	/// </summary>
	public void Init(int type)
	{
		Type = type;
        Title.LocalizedKey = getTitle();
		Desc.LocalizedKey = getDesc();
		SetMessageList();
		Scroll.Value = 0;
		isCheckAllClicked = false;
		OnCheckAllClick();
	}
	
	/// <summary>
	/// Sets every row to the opposite of the current flag. The flag is updated inside the loop, so
	/// when ScrollableArea has no children neither the rows nor the flag change.
	/// </summary>
	public void OnCheckAllClick ()
	{
		if (!isCheckAllClicked)
		{
			for (int i = 0; i < ScrollableArea.transform.childCount; i++)
			{
				ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn = true;
				isCheckAllClicked = true;
			}
		}
		else
		{
			for (int i = 0; i < ScrollableArea.transform.childCount; i++)
			{
				ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn = false;
				isCheckAllClicked = false;
			}
		}
	}

	/// <summary>
	/// Removes the rows left by a previous SetMessageList call before new ones are added.
	/// </summary>
	private void destroyAllChildren()
	{
		for (int i = 0; i < ScrollableArea.transform.childCount; i++)
		{
			Destroy(ScrollableArea.transform.GetChild(i).gameObject);
		}
	}
	#region asking functions

	#region messege show


	public void SetMessageList()
	{
		float contentLength = 0;
		int j = 0;
		int i = 0;
		
		//Destroy allready created messages
		destroyAllChildren();
		
		// Works on a copy so that removing already-asked friends leaves PlayerData.Friends
		// untouched.
		List<Friend> tempFriends = new List<Friend>();
		
		for (i = 0; i < PlayerData.Friends.Count; i++)
		{
			tempFriends.Add(PlayerData.Friends[i]);
		}
		
		// Drops each friend who already has a sent request of the kind this dialog sends; a
		// request of the other kind does not hide them.
		for (i = 0; i < PlayerData.SentRequests.Count; i++)
		{
			RequestData req = PlayerData.SentRequests[i] as RequestData;
			for (int k=0; k < tempFriends.Count; k++)
			{
				if (Type == TYPE_ASK_UNLOCK)
				{
					if (req.FriendUID == tempFriends[k].UID && req.Type == RequestData.REQUEST_ASK_UNLOCK)
					{
						tempFriends.RemoveAt(k);
					}
				}
				else if (Type == TYPE_ASK_LIVES)
				{
					if (req.FriendUID == tempFriends[k].UID && req.Type == RequestData.REQUEST_ASK_LIFE)
					{
						tempFriends.RemoveAt(k);
					}
				}
			}
		}
		
		
		i = 0;
		// Friends are placed two per row, 75 units apart vertically and 314 apart horizontally; an
		// odd last friend gets a row of its own after the full ones.
		int fullRows = tempFriends.Count / 2;
		Debug.Log("FriendCount " + fullRows.ToString());
		
		for (i = 0; i < fullRows; i ++)
		{
			contentLength += 75;
			for (int k = 0; k < 2; k++)
			{
				GameObject instance = (GameObject) Instantiate(FriendInstantiate, new Vector3(0, 0, 0), Quaternion.identity);
				instance.transform.parent = ScrollableArea.transform;
				instance.transform.localPosition = new Vector3(k * 314, i * -75, 0);
				// InviteObject follows the y of the row being filled, so after the loop it sits at
				// the last full row.
				InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, i * -75, InviteObject.transform.localPosition.z);
				tk2dSprite avatar = instance.transform.FindChild("Content").FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>();
				EasyFontTextMesh nameText = instance.transform.FindChild("Content").FindChild("name").GetComponent<EasyFontTextMesh>();
				string friendName = tempFriends[j].Name;
				
				
				RequestData request = instance.GetComponent<RequestData>();
				request.PlayerUID = PlayerData.uid;
				request.FriendUID = tempFriends[j].UID;
				request.Type = RequestData.REQUEST_SEND_LIFE;


				Debug.Log("FriendName " + friendName);
				SetMessageContent(avatar, nameText, tempFriends[j].UID, friendName, Title, Desc);
				
				j++;
			}
		}
		
		// With an odd count the leftover friend goes into row fullRows at x 314, and InviteObject
		// is set to the last full row's y. Example: 5 friends give fullRows 2, rows at y 0 and
		// -75, the fifth friend at y -150, and contentLength 225.
		if (tempFriends.Count % 2 == 1)
		{
			GameObject instance = (GameObject) Instantiate(FriendInstantiate, new Vector3(0, 0, 0), Quaternion.identity);
			instance.transform.parent = ScrollableArea.transform;
			instance.transform.localPosition = new Vector3(314, fullRows * -75, 0);
			InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, (fullRows - 1) * -75, InviteObject.transform.localPosition.z);
			tk2dSprite avatar = instance.transform.FindChild("Content").FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>();
			EasyFontTextMesh nameText = instance.transform.FindChild("Content").FindChild("name").GetComponent<EasyFontTextMesh>();
			string friendName = tempFriends[j].Name;
			
			RequestData request = instance.GetComponent<RequestData>();
			request.PlayerUID = PlayerData.uid;
			request.FriendUID = tempFriends[j].UID;
			request.Type = RequestData.REQUEST_SEND_LIFE;

			Debug.Log("FriendName num+1 " + friendName);
			SetMessageContent(avatar, nameText, tempFriends[j].UID, friendName, Title, Desc);
            j++;
			contentLength += 75;
		}
		
		Debug.Log("counter " + j.ToString());
		
		// The scroll length is the summed row height minus 200, so 5 friends give 225 - 300 + 100
		// = 25; with no friends InviteObject moves to a fixed spot and the length is 0.
		if (j > 0)
		{
			Scroll.ContentLength = contentLength - 300 + 100;
		}
		else
		{
			InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, 65.17f, InviteObject.transform.localPosition.z);
			Scroll.ContentLength = 0;
		}
		
		// InitMaskSizes is passed the ContentLength value just set above.
		InitMaskSizes(Scroll.ContentLength);
		
		
	}

	/// <summary>
	/// Called once per row; it also rewrites the shared Title and Desc keys each time, with the
	/// same values Init set.
	/// </summary>
	private void SetMessageContent(tk2dSprite Avatar, EasyFontTextMesh Name, string FriendUID, string FriendName, 
	                               LocalizedTextMesh Title, LocalizedTextMesh Desc)
	{
		PlayerData.CreatePlayerSprite(Avatar, FriendUID);
		Title.LocalizedKey = getTitle();
		Desc.LocalizedKey = getDesc();
		Name.Text = FriendName;
	}

	private void setRequestData (GameObject Friend, int counter)
	{
		RequestData request = Friend.GetComponent<RequestData>();
		request.PlayerUID = PlayerData.uid;
		request.FriendUID = PlayerData.Friends[counter].UID;
		if (Type == TYPE_ASK_LIVES)
		{
			request.Type = RequestData.REQUEST_ASK_LIFE;
		}
		else if (Type == TYPE_ASK_UNLOCK)
		{
			request.Type = RequestData.REQUEST_ASK_UNLOCK;
		}
	}
#endregion
	/// <summary>
	/// Returns the localization key for the title, or an empty string when Type matches neither
	/// request kind.
	/// </summary>
	private string getTitle()
	{
		string key = string.Empty;
		if (Type == TYPE_ASK_LIVES)
		{
			key = "DialogAsk.Title.AskLives";
		}
		else if (Type == TYPE_ASK_UNLOCK)
		{
			key = "DialogAsk.Title.AskUnlock";
		}
	
		return key;
	}
	/// <summary>
	/// Same mapping as getTitle, for the description key.
	/// </summary>
	private string getDesc()
	{
		string key = string.Empty;
		if (Type == TYPE_ASK_LIVES)
		{
			key = "DialogAsk.Desc.AskLives";
		}
		else if (Type == TYPE_ASK_UNLOCK)
		{
			key = "DialogAsk.Desc.AskUnlock";
		}
		return key;
	}

	#endregion
	

	
	/// <summary>
	/// Invites every friend in PlayerData.Friends, with no filtering by sent requests, and logs the
	/// share with the full friend count.
	/// </summary>
	private void InvitePlayers()
	{
		List<string> uidList = new List<string>();
		for (int i = 0; i < PlayerData.Friends.Count; i++)
		{
			uidList.Add(PlayerData.Friends[i].UID);
		}
		SocialWrapper.InviteFriends("Invite your friends to the game", "Invite Friends", null, uidList.ToArray());
		Analytics.LogShareIntent("AskLifeDialog", 1, PlayerData.Friends.Count);
	}

}
