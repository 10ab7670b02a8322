/*
 * Offers ways to get lives when none are left: paying 3800 gold, asking or inviting friends, or a
 * video whose watched callback swaps this panel for a reward panel. The lives panel (ChildNoLives)
 * and the reward panel both rest at the dialog's origin. OnEnable resets them each time the dialog
 * is enabled, and the slide coroutines move them between the origin and 960 units above it. Update
 * refreshes the lives count and timer every frame.
 */
using UnityEngine;
using System.Collections;

public class NoLivesDialog : Dialog
{
    [SerializeField]
    AudioClip refillSound;

    [SerializeField]
    Dialog askDialog;

    [SerializeField]
    Dialog inviteDialog;

    [SerializeField]
    BuyDialog buyDialog;

    [SerializeField]
    VideoButton ButtonVideo;

    [SerializeField]
    EasyFontTextMesh livesText;

    [SerializeField]
    SmartLocalization.Editor.LocalizedTextMesh livesTime;

    [SerializeField]
    EasyFontTextMesh CurrencyTextMesh;

    [SerializeField]
    GameObject RefillButton;

    [SerializeField]
    tk2dSprite SpriteHearth;

    [SerializeField]
    NoLivesRewardDialog RewardDialog;

    [SerializeField]
    GameObject ChildNoLives;

    [SerializeField]
    GameObject iconBubbleRefill;

    bool MusicPlaying = false;

    IEnumerator Start()
    {
        // Waits one frame, then hides the sub-dialogs and the video button and moves the refill
        // button to x 0 and its bubble to x 70.
        yield return null;
        askDialog.gameObject.SetActive(false);
        buyDialog.gameObject.SetActive(false);
        ButtonVideo.gameObject.SetActive(false);
        RefillButton.transform.localPosition = new Vector3(0, RefillButton.transform.localPosition.y, RefillButton.transform.localPosition.z);
        iconBubbleRefill.transform.localPosition = new Vector3(70, iconBubbleRefill.transform.localPosition.y, iconBubbleRefill.transform.localPosition.z);
    }

    void OnEnable()
    {
        // Resets the reward panel to hidden and the lives panel to shown, both at the origin, so
        // each opening starts from the lives panel.
        RewardDialog.gameObject.SetActive(false);
        RewardDialog.transform.localPosition = Vector3.zero;
        ChildNoLives.gameObject.SetActive(true);
        ChildNoLives.transform.localPosition = Vector3.zero;
    }

    void OnVideoOpen()
    {

    }

    void OnDisable()
    {
    
    }

    void OnVideoWatched()
    {
        StartCoroutine(AnimShowRewarDialog());
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(AnimLiveSprite());
        CurrencyTextMesh.Text = 3800.ToString();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }


    public void OnOkPressed()
    {
        // Refills only when gold is at least 3800; with 3000 gold the lives store opens instead.
        if (PlayerData.GetGold() - 3800 >= 0)
        {
            StartCoroutine(OKPressed());
        }
        else
        {
            buyDialog.ShowDialog(BuyDialog.StoreLocation.Lives);
        }
    }


    IEnumerator OKPressed()
    {
        // The flag is cleared before paying, so the loop below waits until
        // PanelArea.AnimationEnded becomes true again.
        PanelArea.AnimationEnded = false;
        PlayerData.lifelosttime = PlayerData.GetServerTime();
        PlayerData.RemoveMoney(3800, RefillButton.transform.position);

        while (!PanelArea.AnimationEnded)
        {
            yield return null;
        }

        // The sound and PlayOn come only after that wait ends.
        ScriptAudio.PlaySound(refillSound);
        ResultState = Dialog.Result.PlayOn;

        yield return null;
    }

    public void OnAskPressed()
    {
        // A player who is not logged in is sent to login with the NoLives location. A logged-in
        // player asks friends if they have any, and is sent to invites otherwise.
        if (FB.IsLoggedIn)
        {
            if (PlayerData.Friends.Count > 0)
            {
                (askDialog as AskDialog).Init(AskDialog.TYPE_ASK_LIVES);
                askDialog.ShowDialog();
            }
            else
            {
                (inviteDialog as InviteDialog).Init();
                inviteDialog.ShowDialog();
            }

        }
        else
        {
            SocialWrapper.Login(SocialWrapper.ConnectLocation.NoLives);
        }
    }

    public override void OnClosePressed()
    {
        ResultState = Dialog.Result.Close;
    }

    void Update()
    {
        PlayerData.UpdateLife(livesText, livesTime, null);
    }

    public void AskLife(tk2dUIItem clickedUIItem)
    {
        Debug.Log("ButtonAskLife() : " + clickedUIItem);
        // The callback is registered before AskLives is called, so the returned uids reach
        // OnAskSent.
        SocialWrapper.RequestsSentCallback = OnAskSent;
        SocialWrapper.AskLives("Ask Life", "Ask Life From Friends");
    }


    void OnAskSent(string[] data)
    {
        Debug.Log("OnAskSent() : " + data + ", " + (data == null ? 0 : data.Length));
        // Each returned friend uid gets an AskLife request; a null result sends nothing.
        if (data != null)
        {
            for (int i = 0; i < data.Length; i++)
            {
                string friendUid = data[i];
                Debug.Log("NolivesDialog.onAskSend");
                PlayerData.SendRequest(PlayerData.uid, friendUid, (int)RequestType.AskLife, string.Empty);
            }
        }
    }
   
    IEnumerator AnimLiveSprite()
    {
        while (gameObject.activeInHierarchy)
        {
            // t rises by 0.8 per second, so one pulse lasts about 1.25 s and repeats while the
            // object is active.
            for (float t = 0; t <= 1; t += 0.8f * Time.deltaTime)
            {
                SpriteHearth.transform.localScale = myTween.easePulse(Vector3.one, 0.2f, t);
                yield return null;
            }
        }
    }

    IEnumerator AnimFakeOn()
    {
        Vector3 slideOnPosition = Vector3.zero;

        Vector3 startPosition = new Vector3(0, 960, 0);

        float deltaTime = 0;
        float startTime = Time.realtimeSinceStartup;

        // t is 3.2 times the real seconds elapsed, so the slide takes about 0.31 s regardless of
        // Time.timeScale. The line after the loop snaps exactly to the target.
        for (float t = 0; t < 1; t = 3.2f * deltaTime)
        {
            ChildNoLives.transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
            yield return null;

            deltaTime = (Time.realtimeSinceStartup - startTime);
        }
        ChildNoLives.transform.localPosition = slideOnPosition;
    }

    public IEnumerator AnimFakeOff()
    {
        Vector3 slideOnPosition = new Vector3(0, 960, 0);

        Vector3 startPosition = Vector3.zero;

        float deltaTime = 0;
        float startTime = Time.realtimeSinceStartup;

        for (float t = 0; t < 1; t = 3.2f * deltaTime)
        {
            ChildNoLives.transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
            yield return null;

            deltaTime = (Time.realtimeSinceStartup - startTime);
        }
        ChildNoLives.transform.localPosition = slideOnPosition;
        // After ending 960 units up, the lives panel is deactivated.
        ChildNoLives.SetActive(false);
    }

    IEnumerator AnimShowRewarDialog()
    {
        // The lives panel slides off before the reward panel slides on, and StartReward runs 0.1 s
        // after the reward panel lands.
        ScriptAudio.PlaySound(slideOffSound);
        yield return StartCoroutine(AnimFakeOff());
        ScriptAudio.PlaySound(slideOnSound);
        yield return StartCoroutine(RewardDialog.AnimSlideOn());
        yield return new WaitForSeconds(0.1f);
        RewardDialog.StartReward();
    }
}
