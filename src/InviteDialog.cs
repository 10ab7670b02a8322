/*
 * Builds a grid of friends who can be invited and sends invitations to those whose toggles are on.
 * Init rebuilds the grid with SetMessageList, scrolls to the top and, through the check-all flag,
 * switches every entry on. Each grid entry is a clone of FriendInstantiate whose RequestData holds
 * the friend's UID, which OnAcceptClick later reads back from the ScrollableArea children.
 */
using System.Collections.Generic;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;

public class InviteDialog : Dialog
{

    public GameObject Friends;
    public GameObject ScrollableArea;
    public tk2dUIScrollableArea Scroll;
    private bool isCheckAll = false;

    [SerializeField]
    private tk2dUIToggleControl CheckAllButton;
    public GameObject FriendInstantiate;

    /// <summary>
    /// Setting this also updates the check-all toggle, so the flag and the button agree whenever
    /// the flag is changed through here.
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


    public void OnAcceptClick()
    {
        List<string> FriendUIDList = new List<string>();
        // Walks every child of ScrollableArea and expects each to carry both a toggle and
        // RequestData; only ticked entries add a UID.
        for (int i = 0; i < ScrollableArea.transform.childCount; i++)
        {
            if (ScrollableArea.transform.GetChild(i).GetComponent<tk2dUIToggleControl>().IsOn == true)
            {
                RequestData rd = ScrollableArea.transform.GetChild(i).GetComponent<RequestData>();
                FriendUIDList.Add(rd.FriendUID);
            }
        }

        SocialWrapper.InviteFriends("Bring your friends to the game!", "Invite friends", FriendUIDList.ToArray(), null);
        OnClosePressed();
    }

    public void Init()
    {
        SetMessageList();
        Scroll.Value = 0;
        // Forcing the flag to false first makes the next call take the tick-all branch rather than
        // the clear branch.
        isCheckAllClicked = false;
        OnCheckAllClick();
    }

    public void OnCheckAllClick()
    {
        // Sets every entry to the opposite of the current flag; the flag flips inside the loop, so
        // with no entries it stays unchanged.
        if (isCheckAllClicked == false)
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
        float lenght = 0;
        int FriendNumber = 0;
        int rowNumber = 0;
        destroyAllChildren();

        // Candidates are all friends minus any whose UID also appears in PlayerData.Friends; when
        // AllFriends is null the grid is only cleared.
        List<Friend> FriendsList = new List<Friend>();
        if (PlayerData.AllFriends != null)
        {
            for (rowNumber = 0; rowNumber < PlayerData.AllFriends.Count; rowNumber++)
            {
                FriendsList.Add(PlayerData.AllFriends[rowNumber]);
            }

            for (rowNumber = 0; rowNumber < PlayerData.Friends.Count; rowNumber++)
            {
                string friendUID = PlayerData.Friends[rowNumber].UID;
                FriendsList.RemoveAll(friend => friend.UID.Equals(friendUID));
            }



            // Lays out at most 10 rows of 2, so no more than 20 friends appear; entries sit 314
            // units apart across and 75 down, e.g. the fifth friend goes to row 2, column 0 at (0,
            // -150).
            for (rowNumber = 0; rowNumber < 10 && FriendNumber < FriendsList.Count; rowNumber++)
            {
                lenght = lenght + 75;
                for (int columnNumber = 0; columnNumber < 2 && FriendNumber < FriendsList.Count; columnNumber++)
                {
                    GameObject line = (GameObject)Instantiate(FriendInstantiate.gameObject, new Vector3(0, 0, 0), Quaternion.identity);
                    line.transform.parent = ScrollableArea.transform;
                    line.transform.localPosition = new Vector3(columnNumber * 314, rowNumber*-75, 0);
                    tk2dSprite Avatar = line.transform.FindChild("Content").FindChild("Ramcek").FindChild("Avatar").GetComponent<tk2dSprite>();
                    LocalizedTextMesh Name = line.transform.FindChild("Content").FindChild("Name").GetComponent<LocalizedTextMesh>();
                    string name = FriendsList[FriendNumber].Name;
                    setRequestData(line, FriendsList, FriendNumber);
                    SetMessageContent(Avatar, Name, FriendsList[FriendNumber].UID, name);
                    // Content length is 75 per started row minus 300, e.g. 6 rows give 450 - 300 =
                    // 150.
                    Scroll.ContentLength = lenght - 300;
                    FriendNumber++;
                }
            }
        }
    }


    private void SetMessageContent(tk2dSprite Avatar, LocalizedTextMesh Name , string FriendUID, string FriendName)
    {
        PlayerData.CreatePlayerSprite(Avatar, FriendUID);
        Name.ChangeText(FriendName);
    }

    private void setRequestData(GameObject Friend, List<Friend> FriendsList, int counter)
    {
        // Marks the entry as an invite from the current player to this friend, which OnAcceptClick
        // reads back.
        RequestData rd = Friend.GetComponent<RequestData>();
        rd.PlayerUID = PlayerData.uid;
        rd.FriendUID = FriendsList[counter].UID;
        rd.Type = RequestData.REQUEST_INVITE;
    }
}
