/*
 * Fills the leaderboard dialog with one row per ranked friend and keeps the region panel shown and
 * hidden alongside it. Initialize builds the global ranking; when the panel changes region,
 * ReinitDialog waits for the dialog to close, rebuilds the rows through SetBestNinjasList, which
 * also sets the title, and shows it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using SmartLocalization.Editor;

public class LeaderboardDialog : ScrollableDialog
{
    [SerializeField]
    private GameObject ScrollableArea;
    [SerializeField]
    private tk2dUIScrollableArea Scroll;

    [SerializeField]
    private GameObject FacebookMessage;

    [SerializeField]
    private tk2dUIMask BottomMask;

    [SerializeField]
    private LocalizedTextMesh Title;

    [SerializeField]
    private LocalizedTextMesh TitleBottom;

    [SerializeField]
    private LeaderboardFriendScript LeaderboardFriend;

    [SerializeField]
    private LeaderboardCountryPanel PanelLeaderboard;

    private void destroyAllChildren()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is reached.
        for (int i = 0; i < ScrollableArea.transform.childCount; ++i)
        {
            Destroy(ScrollableArea.transform.GetChild(i).gameObject);
        }
    }

    protected override void OnShow()
    {
        if (!PanelLeaderboard.gameObject.activeInHierarchy)
        {
            PanelLeaderboard.Show();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    public override void OnClosePressed()
    {
        base.OnClosePressed();

        if (PanelLeaderboard.gameObject.activeInHierarchy)
        {
            PanelLeaderboard.Hide();
        }
    }

    public void Initialize(List<Friend> Content)
    {
        SetBestNinjasList(Content, true, 0);
        FacebookMessage.SetActive(false);
    }

    void SetBestNinjasList(List<Friend> sortedFriends, bool global, int countryIdx)
    {
        destroyAllChildren();
        Scroll.Value = 0;

        int contentHeight = 0;

        SetTitle(countryIdx + 1, global);

        int j = 0;

        Vector3 playerBoard;

        for (int i = 0; i < sortedFriends.Count; i++)
        {
            // && binds tighter than ||, so a friend is listed with more than zero cups, or when it
            // is the player with exactly zero; other zero-cup friends are skipped.
            if (sortedFriends[i].Cups > 0 || sortedFriends[i].UID.Equals(PlayerData.uid) && (sortedFriends[i].Cups == 0))
            {
                // Rows add 107 to the content height but are placed 105 apart; e.g. three rows
                // give length 321, at y = -27, -132 and -237.
                contentHeight += 107;

                if (i == 0)
                {
                    playerBoard = new Vector3(30, -27, 0);
                }
                else
                {
                    playerBoard = new Vector3(30, -j * 105 - 27, 0);
                }

                LeaderboardFriendScript board = Instantiate(LeaderboardFriend);

                board.transform.parent = ScrollableArea.transform;
                board.transform.localPosition = playerBoard;

                if (global)
                {
                    // The rank text is j + 1 and counts only listed rows, so skipped friends leave
                    // no gap in the numbering.
                    board.Init(sortedFriends[i].UID.Equals(PlayerData.uid), sortedFriends[i], (j + 1).ToString());
                }
                else
                {
                    // Passing the country index makes the row show that country's score instead of
                    // the total.
                    board.Init(sortedFriends[i].UID.Equals(PlayerData.uid), sortedFriends[i], (j + 1).ToString(), countryIdx);
                }

                j++;
            }
        }

        Scroll.ContentLength = contentHeight;
        
        InitMaskSizes(contentHeight);
    }


    void SetTitle(int countryIdx, bool global)
    {
        Title.LocalizedKey = "DialogLeaderboards.Title";
        TitleBottom.gameObject.SetActive(true);

        if (global)
        {
            TitleBottom.LocalizedKey = "PanelLeaderboardCountries.World";
        }
        else
        {
            // countryIdx here is back to the panel index; e.g. the Usa item (index 2) arrives in
            // SetBestNinjasList as 1 and gives key DialogLeaderboards.Title2.
            TitleBottom.LocalizedKey = "DialogLeaderboards.Title" + countryIdx;
        }     
    }

    void OnClickConnectButton(tk2dUIItem clickedUIItem)
    {
        SocialWrapper.Login(SocialWrapper.ConnectLocation.Leaderboard);
        PlayerData.LoginFromMap = true;
    }

    /// <summary>
    /// Waits until the dialog reaches the Off state, pauses 0.2 s, then rebuilds and shows it
    /// again.
    /// </summary>
    public IEnumerator ReinitDialog(int index, List<Friend> Content)
    {
        ResultState = Result.Next;

        while (!CurrentState.Equals(State.Off))
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        if (index == 0)
        {
            SetBestNinjasList(Content, true, index);

        }
        else
        {
            // Panel index 0 is the global list; others shift down by one, so country rows get a
            // zero-based country index.
            SetBestNinjasList(Content, false, index-1);
        }
        ShowDialog();

    }
}
