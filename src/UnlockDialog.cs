/*
 * Gate dialog with three key slots, where WayPoint.Players lists the UIDs that filled them. A
 * watched video ad adds a key. Buying the gate for gold fills the empty slots with virtual
 * helpers, and the player can also ask friends. Init must be called with the waypoint before any
 * button is used, because the handlers read WayPoint and unlockPrice. The outcome goes to
 * ResultState: PlayOn once three keys are present or after a purchase, Retry when asking while
 * logged in, and Close on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnlockDialog : Dialog
{
    [SerializeField] List<UnlockAvatarSetter> Unlocks;
    [SerializeField] BuyDialog DialogBuy;

    [SerializeField] private EasyFontTextMesh Price;
    [SerializeField] private EasyFontTextMesh UnlockBubbleText;

    private int unlockPrice;
    private WayPointAttribs WayPoint;

    [SerializeField] GameObject ButtonUnlocks;
    [SerializeField] GameObject ButtonAsks;
    [SerializeField] VideoButton ButtonVideo;
    [SerializeField] SmartLocalization.Editor.LocalizedTextMesh txtKeysNeeded;

    string videoAvailable;
    public static bool isTutorial = false;

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    void OnEnable()
    {
        // Subscribed only while enabled, so a hidden dialog does not grant keys.
        ButtonVideo.OnVideoAdWatched += this.OnVideoWatched;
    }

    void OnDisable()
    {
        ButtonVideo.OnVideoAdWatched -= this.OnVideoWatched;
    }

    void Start()
    {
        // Hides the video button, centers the unlock button and moves the bubble holding the key
        // count to x 70.
        ButtonVideo.gameObject.SetActive(false);
        ButtonUnlocks.transform.localPosition = new Vector3(0, ButtonUnlocks.transform.localPosition.y, ButtonUnlocks.transform.localPosition.z);

        Transform bubble = UnlockBubbleText.transform.parent;

        bubble.localPosition = new Vector3(70, bubble.localPosition.y, bubble.localPosition.z);
    }

    void OnVideoWatched()
    {
        // Advert keys get UIDs from 997 upward; with 2 players after InitPlayersUnlock, slot 1
        // receives 998.
        int advertUid = 997;

        WayPoint.InitPlayersUnlock();

        if (WayPoint.Players.Length > 0)
        {
            advertUid = advertUid + WayPoint.Players.Length - 1;
            WayPoint.Players[WayPoint.Players.Length - 1] = advertUid.ToString();
        }
        else
            WayPoint.Players[0] = advertUid.ToString();

        WayPoint.SetMiniPhoto(WayPoint.Players);

        // The advert UID is sent as the request sender, with the current level as extra data.
        SetAdvertFriendToUnlock(advertUid.ToString());
        StartCoroutine(onVideoWatchedCoroutine());
    }

    IEnumerator onVideoWatchedCoroutine()
    {
        // The tutorial branch skips the price and bubble refresh and clears the flag, so only the
        // first of AddKeysOnTutorial's two calls takes it.
        if (!isTutorial)
        {
            unlockPrice = WayPoint.getUnlockPrice();
            Price.Text = "" + unlockPrice;

            int keys = 3 - WayPoint.Players.Length;
            UnlockBubbleText.Text = "" + keys;

            yield return null;
        }
        else
            isTutorial = false;

        yield return StartCoroutine(SetAvatarAnim(WayPoint));

        // Three or more keys open the gate without payment.
        if (WayPoint.Players.Length >= 3)
        {
            ResultState = Result.PlayOn;
        }
    }

    public void Init(WayPointAttribs WayPoint)
    {
        this.WayPoint = WayPoint;

        SetAvatar(WayPoint);

        unlockPrice = WayPoint.getUnlockPrice();
        Price.Text = "" + unlockPrice;

        // Shows the keys still needed; for example, 1 player shows 2.
        UnlockBubbleText.Text = "" + (3 - WayPoint.Players.Length);
    }

    void SetKeysNeededText()
    {
        // With more than one key present, the singular text is shown with 1; otherwise the plural
        // text shows 3 minus the count, so 0 keys shows 3.
        if (WayPoint.Players.Length > 1)
        {
            string sTextKeys = SmartLocalization.LanguageManager.Instance.GetTextValue("DialogUnlock.Key");
            txtKeysNeeded.ChangeText(string.Format(sTextKeys, 1));
        }
        else
        {
            string sTextKeys = SmartLocalization.LanguageManager.Instance.GetTextValue("DialogUnlock.Keys");
            int keys = 3 - WayPoint.Players.Length;
            txtKeysNeeded.ChangeText(string.Format(sTextKeys, keys));
        }
    }

    public void OnUnlockPressed()
    {
        // Having exactly enough gold is accepted; otherwise the shop opens at the Gate location.
        if (PlayerData.GetGold() - unlockPrice >= 0)
        {
            StartCoroutine(UnlockClicked());
        }
        else
        {
            DialogBuy.ShowDialog(BuyDialog.StoreLocation.Gate);
        }
    }

    IEnumerator UnlockClicked()
    {
        // The flag is cleared before RemoveMoney, so the wait below lasts until
        // PanelArea.AnimationEnded is set true again.
        PanelArea.AnimationEnded = false;

        PlayerData.RemoveMoney(unlockPrice, ButtonUnlocks.transform.position);

        while (!PanelArea.AnimationEnded)
            yield return null;

        SetVirtualFriendToUnlock(WayPoint);

        yield return StartCoroutine(SetAvatarAnim(WayPoint));

        ResultState = Result.PlayOn;

        yield return null;
    }

    void SetVirtualFriendToUnlock(WayPointAttribs waypoint)
    {
        RequestData tmpRequest = new RequestData();
        tmpRequest.PlayerUID = PlayerData.uid;
        tmpRequest.FriendUID = PlayerData.uid;
        tmpRequest.Type = 5;

        int NumOfUnlocked = 0;

        // More than three players already fill every slot; otherwise the list is copied into a
        // three-slot array.
        if (waypoint.Players.Length > 3)
            NumOfUnlocked = 3;
        else
        {
            NumOfUnlocked = waypoint.Players.Length;

            string[] tmp = new string[NumOfUnlocked];

            for (int i = 0; i < NumOfUnlocked; i++)
                tmp[i] = waypoint.Players[i];

            waypoint.Players = new string[3];

            for (int i = 0; i < NumOfUnlocked; i++)
                waypoint.Players[i] = tmp[i];
        }

        if (waypoint.Players.Length == 0)
            waypoint.Players = new string[3];

        // Free slots are filled from the end with "1", "2" and so on, and each one sends a type 5
        // request. With one player, slot 2 gets "1" and slot 1 gets "2".
        for (int i = 1; i <= 3 - NumOfUnlocked; i++)
        {
            waypoint.Players[3 - i] = "" + i;
            PlayerData.SendRequest("" + i, tmpRequest.FriendUID, tmpRequest.Type, PlayerData.currentLevel.ToString());
        }
    }

    public void OnAskPressed()
    {
        if (FB.IsLoggedIn)
        {
            ResultState = Result.Retry;
        }
        else
        {
            SocialWrapper.Login(SocialWrapper.ConnectLocation.Gate);
        }

        Analytics.LogGateUnlockInterest("ask_friends", videoAvailable, 0);
    }

    public override void OnClosePressed()
    {
        ResultState = Result.Close;
    }

    void SetAvatar(WayPointAttribs WayPoint)
    {
        // Unlocks must hold at least three entries, and at least as many entries as there are
        // players.
        for (int i = 0; i < WayPoint.Players.Length; i++)
        {
            Unlocks[i].SetAvatarUnlocked(WayPoint.Players[i]);
        }

        for (int i = WayPoint.Players.Length; i < 3; i++)
        {
            Unlocks[i].SetLocked();
        }

        SetKeysNeededText();
    }

    IEnumerator SetAvatarAnim(WayPointAttribs WayPoint)
    {
        for (int i = 0; i < WayPoint.Players.Length; i++)
        {
            // Slots animate one after another, each waiting for the previous one to finish.
            yield return StartCoroutine(Unlocks[i].SetAvatarUnlockedAnim(WayPoint.Players[i]));
        }

        for (int i = WayPoint.Players.Length; i < 3; i++)
            Unlocks[i].SetLocked();

        SetKeysNeededText();

        yield return null;
    }

    void SetAdvertFriendToUnlock(string advertUid)
    {
        RequestData tmpRequest = new RequestData();
        tmpRequest.PlayerUID = PlayerData.uid;
        tmpRequest.FriendUID = PlayerData.uid;
        tmpRequest.Type = RequestData.REQUEST_SEND_UNLOCK;

        PlayerData.SendRequest(advertUid, tmpRequest.FriendUID, tmpRequest.Type, PlayerData.currentLevel.ToString());
    }

    public void AddKeysOnTutorial()
    {
        isTutorial = true;
        // Two simulated ad views add two keys. Price and bubble are then set here, because the
        // first call skipped them.
        OnVideoWatched();
        OnVideoWatched();

        unlockPrice = WayPoint.getUnlockPrice();
        Price.Text = "" + unlockPrice;

        int keys = 3 - WayPoint.Players.Length;
        UnlockBubbleText.Text = "" + keys;
    }
}
