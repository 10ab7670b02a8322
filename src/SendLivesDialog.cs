/*
 * Shows a two-column grid of friends who have not yet been sent a life, lets the player tick them,
 * and sends a social request to the ticked ones. Init rebuilds the grid from PlayerData.Friends
 * minus the send-life entries in PlayerData.SentRequests, resets the scroll and ticks every cell.
 * Each cell carries a RequestData component holding the friend UID, which OnAcceptClick reads
 * back. OnLifeSent then records one send-life request per returned recipient, so those friends
 * drop out of the next rebuild.
 */
using UnityEngine;
using System.Collections.Generic;


public class SendLivesDialog : ScrollableDialog
{
    public GameObject Friends;
    public GameObject ScrollableArea;
    public tk2dUIScrollableArea Scroll;
    public GameObject FriendInstantiate;

    private bool isCheckAll = false;
    /// <summary>
    /// The setter keeps the check-all toggle's visual state in step with the flag.
    /// </summary>
    private bool isCheckAllClicked
    {
        get
        {
            return isCheckAll;
        }
        set
        {
            isCheckAll = value;
            CheckAllButton.IsOn = isCheckAll;
        }
    }

    [SerializeField] GameObject InviteObject;
    [SerializeField] tk2dUIToggleControl CheckAllButton;
    [SerializeField] tk2dUIMask DownMask;

    public void OnAcceptClick()
    {
        List<string> idArray = new List<string>();

        for (int i = 0; i < ScrollableArea.transform.childCount; i++)
        {
            // Every child of the scroll area is expected to carry both a toggle and a RequestData,
            // as set up by SetMessageList.
            if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn)
            {
                RequestData request = ScrollableArea.transform.GetChild(i).GetComponent<RequestData>();
                idArray.Add(request.FriendUID);
            }
        }

        SocialWrapper.SendRequest("Send lives your friends!", "Send lives!", idArray.ToArray(), null);
        SocialWrapper.RequestsSentCallback = OnLifeSent;

        OnClosePressed();
    }

    /// <summary>
    /// Receives recipient IDs, and a null array records nothing. Each recipient gets a stored
    /// send-life request, and SentRequests is re-read so the next SetMessageList leaves those
    /// friends out.
    /// </summary>
    void OnLifeSent(string[] data)
    {
        Debug.Log("OnLifeSent() : " + data + ", " + (data != null ? data.Length : 0));

        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
            {
                string to = data[i];

                Debug.Log("Senndlifedialog.inlifesend");
                PlayerData.SendRequest(PlayerData.uid, to, RequestData.REQUEST_SEND_LIFE);
                PlayerData.SentRequests = PlayerData.GetSentMessage();
            }
        }
    }

    public void Init()
    {
        SetMessageList();
        Scroll.Value = 0;
        // Clearing the flag first makes the following OnCheckAllClick take the tick-all branch, so
        // every friend starts selected.
        isCheckAllClicked = false;
        OnCheckAllClick();
    }

    public void OnCheckAllClick()
    {
        // Switches between ticking and unticking all cells. The flag changes only inside the
        // loops, so with no cells it keeps its value.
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

    private void destroyAllChildren()
    {
        for (int i = 0; i < ScrollableArea.transform.childCount; i++)
        {
            Destroy(ScrollableArea.transform.GetChild(i).gameObject);
        }
    }

    public void SetMessageList()
    {
        float contentLength = 0;
        int fullRows = 0;

        int j = 0;

        destroyAllChildren();

        List<Friend> tmpFriends = new List<Friend>();
        for (j = 0; j < PlayerData.Friends.Count; j++)
        {
            tmpFriends.Add(PlayerData.Friends[j]);
        }

        // Removes friends who already have a send-life request in SentRequests; each entry is cast
        // to RequestData.
        for (int k = 0; k < PlayerData.SentRequests.Count; k++)
        {
            RequestData sentRequest = PlayerData.SentRequests[k] as RequestData;

            for (int m = 0; m < tmpFriends.Count; m++)
            {
                if (sentRequest.FriendUID == tmpFriends[m].UID && sentRequest.Type == RequestData.REQUEST_SEND_LIFE)
                {
                    tmpFriends.RemoveAt(m);
                }
            }
        }

        // Friends are laid out two per row. For example, 5 friends give 2 full rows (indices 0 to
        // 3) and one leftover.
        fullRows = tmpFriends.Count / 2;
        Debug.Log("FriendCount " + fullRows);

        j = 0;
        for (int i = 0; i < fullRows; i++)
        {
            contentLength += 75;

            for (int x = 0; x < 2; x++)
            {

                GameObject FriendObject = (GameObject)Instantiate(FriendInstantiate.gameObject, new Vector3(0, 0, 0), Quaternion.identity);
                FriendObject.transform.parent = ScrollableArea.transform;
                // Columns sit at x 0 and x 314, and each row steps down by 75.
                FriendObject.transform.localPosition = new Vector3(x * 314, i * -75, 0);


                // The invite object follows the y of the current row and ends at the last full
                // row.
                InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, i * -75, InviteObject.transform.localPosition.z);

                tk2dSprite Avatar = FriendObject.transform.FindChild("Content").FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>();
                EasyFontTextMesh Name = FriendObject.transform.FindChild("Content").FindChild("Name").GetComponent<EasyFontTextMesh>();

                string friendName = tmpFriends[j].Name;

                RequestData request = FriendObject.GetComponent<RequestData>();

                request.PlayerUID = PlayerData.uid;
                request.FriendUID = tmpFriends[j].UID;
                request.Type = RequestData.REQUEST_SEND_LIFE;

                SetMessageContent(Avatar, Name, tmpFriends[j].UID, friendName);

                j++;
            }
        }

        if (tmpFriends.Count % 2 == 1)
        {
            GameObject FriendObject = (GameObject)Instantiate(FriendInstantiate.gameObject, new Vector3(0, 0, 0), Quaternion.identity);

            FriendObject.transform.parent = ScrollableArea.transform;
            // The leftover friend goes in the right column of a new row; with 5 friends, index 4
            // lands at (314, -150).
            FriendObject.transform.localPosition = new Vector3(314, fullRows * -75, 0);
            InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, (fullRows - 1) * -75, InviteObject.transform.localPosition.z);

            tk2dSprite Avatar = FriendObject.transform.FindChild("Content").FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>();
            EasyFontTextMesh Name = FriendObject.transform.FindChild("Content").FindChild("Name").GetComponent<EasyFontTextMesh>();

            string friendName = tmpFriends[j].Name;

            RequestData request = FriendObject.GetComponent<RequestData>();

            request.PlayerUID = PlayerData.uid;
            request.FriendUID = tmpFriends[j].UID;
            request.Type = RequestData.REQUEST_SEND_LIFE;

            SetMessageContent(Avatar, Name, tmpFriends[j].UID, friendName);

            j++;
            contentLength += 75;
        }

        if (j > 0)
        {
            // contentLength holds 75 per row, the leftover's included. Example: 5 or 6 friends give
            // 3 rows, so 225 - 300 + 100 = 25.
            Scroll.ContentLength = contentLength - 300 + 100;
        }
        else
        {
            // With no friends left, the invite object goes to a fixed position, and a content
            // length of 0 makes InitMaskSizes skip the masks.
            InviteObject.transform.localPosition = new Vector3(InviteObject.transform.localPosition.x, 65.17f, InviteObject.transform.localPosition.z);
            Scroll.ContentLength = 0;
        }

        // Up to 2 rows give a length of zero or less, so the masks are resized only from 3 rows
        // upward.
        InitMaskSizes(Scroll.ContentLength);
    }

    void SetMessageContent(tk2dSprite Avatar, EasyFontTextMesh Name, string FriendUID, string FriendName)
    {
        PlayerData.CreatePlayerSprite(Avatar, FriendUID);
        Name.Text = FriendName;
    }



    /// <summary>
    /// Invites every friend in PlayerData.Friends, not only the ones shown, and logs the share
    /// intent with the friend count.
    /// </summary>
    void InvitePlayers()
    {
        List<string> FriendIDs = new List<string>();
        for (int i = 0; i < PlayerData.Friends.Count; i++)
        {
            FriendIDs.Add(PlayerData.Friends[i].UID);
        }

        SocialWrapper.InviteFriends("Invite your friends to the game", "Invite Friends", null, FriendIDs.ToArray());
        Analytics.LogShareIntent("SendLivesDialog", 1, PlayerData.Friends.Count);
    }
}
