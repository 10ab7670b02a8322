/*
 * Shows a scrollable list of pizza recipes, tracks whether the pizzeria is unlocked and opened,
 * and lets the player claim gold that builds up over time. Init rebuilds the list and reads the
 * unlocked count and the PlayerPrefs open flag. From those it picks one of three states: fewer
 * than three recipes, three or more but not opened, or opened. While opened, Update recomputes
 * each frame the gold earned since PizzaMenuController.LastClaimTime, capped at 2880, draws the
 * bar and schedules a reminder notification. Unlock, opening and claim animations run as
 * coroutines that keep InputBlocker active; the claim animation also pauses the per-frame
 * recompute through bUpdate.
 */
using UnityEngine;
using System.Collections;
using System;
using SmartLocalization;
using SmartLocalization.Editor;

public class PizzaMenuDialog : ScrollableDialog
{
    /// <summary>
    /// PlayerPrefs key for the opened state: any nonzero int counts as opened.
    /// </summary>
    private const string KEY_OPEN = "kyopnpiz";
    /// <summary>
    /// Width of the progress sprite at a full store; the drawn width is this times the filled
    /// fraction.
    /// </summary>
    private const float MAX_PROGRESS = 290f;
    
    [SerializeField]
    private tk2dUIScrollableArea Scroll;
    [SerializeField]
    private PizzaMenuItem objPizzaItem;

    [SerializeField]
    private GameObject PizzaContainer;

    [SerializeField]
    private GameObject BottomEnabled;

    [SerializeField]
    private GameObject BottomDisabled;

    [SerializeField]
    private GameObject BottomOpenPending;

    [SerializeField]
    private EasyFontTextMesh TextHourlyIncome;

    [SerializeField]
    private EasyFontTextMesh TextActualProgress;

    [SerializeField]
    private tk2dSlicedSprite SpriteProgress;

    [SerializeField]
    private tk2dUIItem ButtonClaim;

    [SerializeField]
    private tk2dUIItem ButtonOpenPizzeria;

    [SerializeField]
    private EasyFontTextMesh TextDisabledPizzasNumber;

    [SerializeField]
    private EasyFontTextMesh TextDisabledLeftText;

    [SerializeField]
    private EasyFontTextMesh TextDisabledButtonText;

    [SerializeField]
    private LocalizedTextMesh Title;

    [SerializeField]
    private ParticleSystem ConfettyLeft;

    [SerializeField]
    private ParticleSystem ConfettyRight;

    [SerializeField]
    private ParticleSystem ConfettyTop;

    [SerializeField]
    private AudioClip[] fireworks;

    [SerializeField]
    private AudioClip applause;

    [SerializeField]
    private GameObject InputBlocker;

    [SerializeField]
    private EasyFontTextMesh textPizzaReward;

    [SerializeField]
    private tk2dSprite spriteGold;

    [SerializeField]
    private GameObject Bar;

    [SerializeField]
    private ParticleSystem ParticlesGolds;

    [SerializeField]
    private TutorialHand HandTutorial;

    [SerializeField]
    private AudioClip[] SoundsOpening;

    private bool shouldAnimate;
    private float ActualProgress;
    /// <summary>
    /// Set by InitPizzaList to the row whose pizza was passed to Init. AnimateUnlockNew plays it
    /// and then clears it, so the animation runs once per Init.
    /// </summary>
    private PizzaMenuItem ItemToAnimate;
    /// <summary>
    /// The row right after the newly unlocked one, which plays its locked animation afterwards.
    /// </summary>
    private PizzaMenuItem NextLockedAnimate;
    private int unlockedCount;
    private bool IsPizzeriaOpen;
    /// <summary>
    /// While true, SetIncome shows the income from one recipe fewer, so AnimIncome can count up to
    /// the new value.
    /// </summary>
    private bool IsAnimationComming;
    private int hourlyIncome;
    /// <summary>
    /// Gold earned so far, recomputed by SetProgress each frame and paid out by
    /// OnClaimButtonClicked.
    /// </summary>
    private int golds;
    /// <summary>
    /// Z of the Open button, saved before the tutorial moves it in front of the blocker;
    /// OnButtonOpenClicked writes it back.
    /// </summary>
    private float openButtonZ;
    /// <summary>
    /// Cleared during the claim animation so SetProgress doesn't redraw the bar while it counts
    /// down.
    /// </summary>
    private bool bUpdate = true;
    /// <summary>
    /// Re-armed whenever a new reminder should be scheduled. SetProgress clears it after
    /// scheduling, or when notifications are off, so scheduling isn't repeated every frame.
    /// </summary>
    private bool bSetNotification = true;

    private void Update()
    {
        if (bUpdate)
        {
            SetProgress();
        }
    }

    /// <summary>
    /// Passing null builds the list without an unlock animation. The list is built first; the title
    /// and bottom panel then read the unlocked count and open flag loaded just before them.
    /// </summary>
    public void Init(PizzaMenuController.Pizza unlockedPizza = null)
    {
        bSetNotification = true;
        InitPizzaList(unlockedPizza);
        unlockedCount = PizzaMenuController.GetUnlockedCount();
        IsPizzeriaOpen = PlayerPrefs.GetInt(KEY_OPEN, 0) == 0 ? false : true;
        
        InitTitle();
        InitBottom();
    }

    /// <summary>
    /// Loads the same state as Init but builds no rows and sets no text. It also seeds the income
    /// and claim base, e.g. five recipes give 60 + 2 * 15 = 90/h.
    /// </summary>
    public void InitValues()
    {
        bSetNotification = true;
        unlockedCount = PizzaMenuController.GetUnlockedCount();
        IsPizzeriaOpen = PlayerPrefs.GetInt(KEY_OPEN, 0) == 0 ? false : true;
        if (IsPizzeriaOpen)
        {
            hourlyIncome = 60 + (unlockedCount - 3) * 15;
            if (PizzaMenuController.LastClaimTime == DateTime.MinValue)
            {
                PizzaMenuController.LastClaimTime = DateTime.UtcNow;
                PlayerData.Save();
            }
        }

    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so old rows still exist while the new ones are
    /// added in the same frame.
    /// </summary>
    private void ClearItems()
    {
        foreach (Transform child in PizzaContainer.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    private void InitPizzaList(PizzaMenuController.Pizza unlockedPizza)
    {
        ClearItems();

        if (unlockedPizza != null)
        {
            IsAnimationComming = true;
        }

        // Rows stack downward from y = 213: an unlocked row takes 114 units and a locked row 175.
        // containerHeight sums these as the scroll content length.
        float currentY = 213f;
        float containerHeight = 0f;

        PizzaMenuItem instance;

        int count = 1;
        int unlockedIndex = 0;

        bool hasLocked = false;

        foreach (PizzaMenuController.Pizza pizza in PizzaMenuController.PizzaList)
        {
            // A pizza counts as locked when the current level is at or below its unlock level. The
            // first locked pizza is shown as a preview and the second ends the loop, so the list
            // holds the earlier unlocked pizzas plus at most one locked one.
            if (PlayerData.CurrentLevel <= pizza.unlockLevel)
            {
                if (!hasLocked)
                {
                    hasLocked = true;
                }
                else
                {
                    break;
                }
            }

            instance = Instantiate(objPizzaItem);

            if (PlayerData.CurrentLevel > pizza.unlockLevel)
            {
                // count++ passes the 1-based row position and then moves on, so after this call
                // count is one past this row's position.
                instance.Init(count++, pizza, true);
                instance.transform.parent = PizzaContainer.transform;
                instance.transform.localPosition = new Vector3(
                    5f,
                    currentY,
                    0f
                );

                currentY -= 114f;
                containerHeight += 114f;
            }
            else
            {
                instance.Init(count++, pizza, false);
                instance.transform.parent = PizzaContainer.transform;
                instance.transform.localPosition = new Vector3(
                    5f,
                    currentY,
                    0f
                );

                currentY -= 175f;
                containerHeight += 175f;
            }

            if (unlockedPizza != null)
            {
                if (pizza == unlockedPizza)
                {
                    // The 1-based position of the newly unlocked row, since count was already
                    // advanced.
                    unlockedIndex = count - 1;
                    ItemToAnimate = instance;
                    ItemToAnimate.BeforeAnimation();
                }

                // The following row makes count equal to unlockedIndex + 2; e.g. unlocked at
                // position 3, the next row is position 4 and count becomes 5. The > 0 test stops
                // the first row matching (count == 2) before the unlocked row is found.
                if (unlockedIndex > 0 && count == unlockedIndex + 2)
                {
                    NextLockedAnimate = instance;
                    NextLockedAnimate.BeforeAnimation();
                }
            }
        }

        Scroll.ContentLength = containerHeight;
        InitMaskSizes(containerHeight);
        // Starts the list at the top; AnimateUnlockNew scrolls down later if there is an unlock to
        // show.
        Scroll.Value = 0f;
    }

    /// <summary>
    /// Waits until the dialog has slid in before animating. With no marked row, AnimateUnlockNew
    /// does nothing.
    /// </summary>
    protected override void OnSlidedOn()
    {
        base.OnSlidedOn();
        StartCoroutine(AnimateUnlockNew());
    }

    private IEnumerator AnimateUnlockNew()
    {
        if (ItemToAnimate != null)
        {
            InputBlocker.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            // Scrolls to the end, where the new row sits among the last rows, so it can be seen
            // while it animates.
            yield return StartCoroutine(ScrollToBottom());
            
            yield return StartCoroutine(ItemToAnimate.AnimateUnlocked());

            // Income grows with each recipe only once the pizzeria is open. The count-up plays,
            // then the flag is cleared and the final value written.
            if (IsPizzeriaOpen)
            {
                yield return new WaitForSeconds(0.2f);
                yield return StartCoroutine(AnimIncome());
                IsAnimationComming = false;
                SetIncome();
            }
            
            if (NextLockedAnimate != null)
            {
                yield return new WaitForSeconds(0.2f);
                yield return StartCoroutine(NextLockedAnimate.AnimateLocked());
            }

            InputBlocker.gameObject.SetActive(false);
            
            // Position 3 is the recipe that reaches the three-recipe threshold, so a tutorial
            // leads to the Open button. After the cook closes, the blocker is turned back on. The
            // button is moved to the blocker's z minus 4 so it stays clickable, and the hand
            // points at it. AnimateOpening later turns the blocker off.
            if (ItemToAnimate.pos == 3)
            {
                cook.Init(ScriptCook.Type.Tutorial, 640f, false);
                cook.AddBubble(LanguageManager.Instance.GetTextValue("TutorialPizzeria"), null);
                cook.ShowCook(null);
                // dimm is pushed to z 30 while the cook speaks and back to 120 when the cook
                // switches off.
                dimm.transform.localPosition = new Vector3(dimm.transform.localPosition.x, dimm.transform.localPosition.y, 30f);
                
                cook.OnStatusChanged += delegate(ScriptCook cooksender)
                {
                    if (cooksender.CurrentState == ScriptCook.State.Off)
                    {
                        dimm.transform.localPosition = new Vector3(dimm.transform.localPosition.x, dimm.transform.localPosition.y, 120f);
                        
                        InputBlocker.SetActive(true);
                        openButtonZ = ButtonOpenPizzeria.transform.position.z;
                        ButtonOpenPizzeria.transform.position = new Vector3(ButtonOpenPizzeria.transform.position.x, ButtonOpenPizzeria.transform.position.y, InputBlocker.transform.position.z - 4f);
                        HandTutorial.Show(ButtonOpenPizzeria.transform.position, false);
                    }
                };
            }
            else if (ItemToAnimate.pos == 1)
            {
                // Position 1, the first recipe, only gets an explanatory bubble with the same dimm
                // handling.
                dimm.transform.localPosition = new Vector3(dimm.transform.localPosition.x, dimm.transform.localPosition.y, 30f);
                cook.Init(ScriptCook.Type.Tutorial, 640f, false);
                cook.AddBubble(LanguageManager.Instance.GetTextValue("PizzeriaTutorial.Recipe"), null);
                cook.ShowCook(null);

                cook.OnStatusChanged += delegate(ScriptCook cooksender)
                {
                    if (cooksender.CurrentState == ScriptCook.State.Off)
                    {
                        dimm.transform.localPosition = new Vector3(dimm.transform.localPosition.x, dimm.transform.localPosition.y, 120f);
                    }
                };
            }
            
            // Cleared so that sliding the dialog on again doesn't replay the unlock.
            ItemToAnimate = null;
        }
    }

    /// <summary>
    /// Grows the income text to 1.25x over about a second. It then counts the last 15 units one
    /// step every 0.06 s (at 90/h: 76 through 90), shrinks the text back and plays the gold
    /// particles. The 15 matches the per-recipe step in SetIncome.
    /// </summary>
    private IEnumerator AnimIncome()
    {
        float t = 0f;
        while(t < 1f)
        {
            TextHourlyIncome.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.one * 1.25f, t);
            yield return null;
            t += Time.deltaTime;
        }
        // t ends slightly above 1, so the scale is snapped to its exact end value.
        TextHourlyIncome.transform.localScale = Vector3.one * 1.25f;
        yield return new WaitForSeconds(0.15f);

        int tempIncome = hourlyIncome - 15;
        for(int i = 1; i <= 15; i++)
        {
            tempIncome += 1;
            TextHourlyIncome.Text = tempIncome + "/h";
            yield return new WaitForSeconds(0.06f);
        }

        yield return new WaitForSeconds(0.15f);
        t = 0f;
        while(t < 1f)
        {
            TextHourlyIncome.transform.localScale = myTween.easeInBack(Vector3.one * 1.25f, Vector3.one, t);
            yield return null;
            t += Time.deltaTime;
        }
        TextHourlyIncome.transform.localScale = Vector3.one;
        ParticlesGolds.gameObject.SetActive(true);
        ParticlesGolds.Play();
    }

    /// <summary>
    /// The scroll takes (content - visible) / 1000 seconds. For example, 1500 content with 700
    /// visible scrolls in 0.8 s. When the content fits, it only waits one frame.
    /// </summary>
    private IEnumerator ScrollToBottom()
    {
        float visible = Scroll.VisibleAreaLength;
        float whole = Scroll.ContentLength;
        if(whole <= visible)
        {
            yield return null;
            yield break;
        }
        float diff = (whole - visible) / 1000f;

        float t = 0f;
        while(t < 1f)
        {
            Scroll.Value = t;
            yield return null;
            t += Time.deltaTime / diff;
        }
        Scroll.Value = 1f;
    }

    private void InitBottom()
    {
        // Below three recipes the progress panel is shown. At three or more but not opened, the
        // Open panel is shown; once opened, the income panel.
        if(unlockedCount < 3)
        {
            BottomEnabled.SetActive(false);
            BottomDisabled.SetActive(true);
            BottomOpenPending.SetActive(false);
            InitBottomLocked();
        }
        else if(!IsPizzeriaOpen)
        {
            BottomEnabled.SetActive(false);
            BottomDisabled.SetActive(false);
            BottomOpenPending.SetActive(true);
        }
        else
        {
            BottomEnabled.SetActive(true);
            BottomDisabled.SetActive(false);
            BottomOpenPending.SetActive(false);
            InitBottomUnlocked();
        }
    }

    private void InitTitle()
    {
        if (unlockedCount < 3)
        {
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogPizzeria.HeaderLocked"));
        }
        else if (!IsPizzeriaOpen)
        {
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogPizzeria.HeaderOpening"));
        }
        else
        {
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogPizzeria.Header"));
        }
    }

    private void InitBottomLocked()
    {
        // Shown as, e.g., "2/3". The hint text is set only for one or two recipes; with zero it
        // keeps its current text.
        TextDisabledPizzasNumber.Text = unlockedCount + "/3";
        TextDisabledButtonText.Text = LanguageManager.Instance.GetTextValue("ButtonPizzeria.RecipesGained");
        if (unlockedCount == 1)
        {
            TextDisabledLeftText.Text = LanguageManager.Instance.GetTextValue("DialogPizzeria.Message1st");
        }
        else if (unlockedCount == 2)
        {
            TextDisabledLeftText.Text = LanguageManager.Instance.GetTextValue("DialogPizzeria.Message2nd");
        }
    }

    /// <summary>
    /// Seeds the claim base on first use, so earnings start now instead of from DateTime.MinValue.
    /// </summary>
    private void InitBottomUnlocked()
    {
        SetIncome();
        if (PizzaMenuController.LastClaimTime == DateTime.MinValue)
        {
            PizzaMenuController.LastClaimTime = DateTime.UtcNow;
            PlayerData.Save();
        }
    }

    private void SetIncome()
    {
        // Three recipes give 60/h and each extra one adds 15; e.g. four recipes give 75/h.
        hourlyIncome = 60 + (unlockedCount - 3) * 15;
        if (!IsAnimationComming)
        {
            TextHourlyIncome.Text = hourlyIncome + "/h";
        }
        else
        {
            // Pending the count-up, shows the income with one recipe fewer, which equals
            // hourlyIncome - 15.
            int i = 60 + (unlockedCount - 4) * 15;
            TextHourlyIncome.Text = i + "/h";
        }
    }

    private void SetProgress()
    {
        if(unlockedCount >= 3 && IsPizzeriaOpen)
        {
            double totalMinutes = (DateTime.UtcNow - PizzaMenuController.LastClaimTime).TotalMinutes;

            // Whole hours earn the full hourly rate and the leftover minutes a truncated share.
            // E.g. 150 minutes at 75/h: 2 * 75 + (int)(0.5 * 75) = 187.
            int hours = (int)totalMinutes / 60;
            float minutes = (float)(totalMinutes % 60);

            golds = hours * hourlyIncome + (int)((minutes / 60) * hourlyIncome);

            // The store stops filling at 2880 gold, which takes 48 hours at 60/h.
            if(golds > 2880)
                golds = 2880;
            float p = (golds / 2880f);
            if(p >= 1f)
            {
                p = 1f;
                // Sets a PlayerPrefs flag when the store is full; AnimateClaim resets it to 0
                // after a claim.
                if(PlayerPrefs.GetInt("not_pizzanmeu") == 0)
                {
                    PlayerPrefs.SetInt("not_pizzanmeu", 1);
                }
            }
            else if(p < 0f || golds < 0)
            {
                p = 0f;
                golds = 0;
                PizzaMenuController.LastClaimTime = DateTime.UtcNow; 
            }
            // E.g. 1440 gold gives p = 0.5 and a bar 145 units wide.
            SpriteProgress.dimensions = new Vector2(MAX_PROGRESS * p, SpriteProgress.dimensions.y);
            TextActualProgress.Text = "" + golds + "/" + 2880;

            // Pending reminders are destroyed before a new one is created, so only this one
            // remains. With 150 s or less left none is created and the flag stays set, so the
            // check repeats next frame.
            if(bSetNotification)
            {
                if(hourlyIncome > 0)
                {
                    if(PlayerPrefs.GetInt(SettingsDialog.KEY_NOTIFICATION, 1) == 1)
                    {
                        // Seconds until the store reaches 2880: at 75/h 38.4 hours. At 60/h and
                        // p = 0.5: 48 * 0.5 * 3600 = 86400 s.
                        float t = (2880f / hourlyIncome) * (1f - p) * 3600;
                        if(t > 150f)
                        {
                            NotificationManager.DestroyAll();
                            NotificationManager.Create(NotificationManager.Type.PizzaReward, (int)t);
                            bSetNotification = false;
                        }
                    }
                    else
                    {
                        // With notifications off in settings, scheduling is simply stopped.
                        bSetNotification = false;
                    }
                }
            }
        }
        else
        {
            // Zero gold when not open, so a claim click does nothing.
            golds = 0;
        }
    }

    /// <summary>
    /// Computes the fill fraction (0 to 1) from saved data only; locals hide the dialog's fields,
    /// so it doesn't need Init to have run.
    /// </summary>
    public float GetProgress()
    {
        int unlockedCount = PizzaMenuController.GetUnlockedCount();
        bool IsPizzeriaOpen = PlayerPrefs.GetInt(KEY_OPEN, 0) == 0 ? false : true;

        if(unlockedCount >= 3 && IsPizzeriaOpen)
        {
            int hourlyIncome = 60 + (unlockedCount - 3) * 15;
            double totalMinutes = (DateTime.UtcNow - PizzaMenuController.LastClaimTime).TotalMinutes;

            int hours = (int)totalMinutes / 60;
            float minutes = (float)(totalMinutes % 60);

            int golds = hours * hourlyIncome + (int)((minutes / 60) * hourlyIncome);

            if(golds > 2880)
                golds = 2880;

            return (float)golds / 2880f;
        }
        return 0f;
    }

    /// <summary>
    /// Update stops first so the bar isn't redrawn during the countdown. AnimateClaim runs until
    /// its first yield inside StartCoroutine, so it reads golds before the base is reset to now.
    /// </summary>
    private void OnClaimButtonClicked()
    {
        if(golds > 0)
        {
            bUpdate = false;
            StartCoroutine(AnimateClaim());
            PlayerData.AddMoney(golds, ButtonClaim.transform.position);
            PizzaMenuController.LastClaimTime = DateTime.UtcNow;
            Analytics.LogPizzeryRewardClaimed(golds);
            PlayerData.Save();
        }
    }

    /// <summary>
    /// Saves the open flag and puts the button back at its saved z. The claim base is set eight
    /// hours back so the store starts with eight hours of gold: 480 at three recipes.
    /// </summary>
    private void OnButtonOpenClicked()
    {
        PlayerPrefs.SetInt(KEY_OPEN, 1);
        HandTutorial.Hide();
        ButtonOpenPizzeria.transform.position = new Vector3(ButtonOpenPizzeria.transform.position.x, ButtonOpenPizzeria.transform.position.y, openButtonZ);
        IsPizzeriaOpen = true;
        IsAnimationComming = false;
        bSetNotification = true;
        PizzaMenuController.LastClaimTime = DateTime.UtcNow.AddHours(-8);

        StartCoroutine(AnimateOpening());
    }

    /// <summary>
    /// Plays confetti, then shrinks the title and types the opened header. It then shrinks the Open
    /// panel and reveals the gold icon, income, bar and claim button one at a time, each with its
    /// own sound. SoundsOpening needs at least three clips.
    /// </summary>
    private IEnumerator AnimateOpening()
    {
        InputBlocker.gameObject.SetActive(true);

        //animate confetty
        yield return StartCoroutine(ConfettyAnim());

        //animate hiding header change text

        float t = 0f;
        while(t < 1f)
        {
            Title.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);
            yield return null;
            // A rate of 4 per second makes each shrink last about a quarter second.
            t += 4f * Time.deltaTime;
        }

        // IsPizzeriaOpen is already true here, so InitTitle picks the opened header.
        InitTitle();
        string tmpTitle = Title.Text;
        Title.ChangeText(string.Empty);
        Title.transform.localScale = Vector3.one;

        // Types the header one character every 0.02 s, then writes it in full.
        for (int i = 0; i < tmpTitle.Length; i++)
        {
            Title.ChangeText(tmpTitle.Substring(0, i));
            yield return new WaitForSeconds(0.02f);
        }
        Title.ChangeText(tmpTitle);

        t = 0f;
        while(t < 1f)
        {
            BottomOpenPending.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);
            yield return null;
            t += 4f * Time.deltaTime;
        }
        // The scale is reset before hiding so the panel looks right if shown again.
        BottomOpenPending.transform.localScale = Vector3.one;
        BottomOpenPending.SetActive(false);

        //animate showing other components
        BottomEnabled.gameObject.SetActive(true);
        // LastClaimTime was set when the button was clicked, so this only writes the income text.
        InitBottomUnlocked();
        Bar.gameObject.SetActive(false);
        ButtonClaim.gameObject.SetActive(false);
        spriteGold.gameObject.SetActive(false);
        TextHourlyIncome.gameObject.SetActive(false);

        //write text
        string tmpTxt = textPizzaReward.Text;
        textPizzaReward.Text = string.Empty;
        yield return new WaitForSeconds(0.35f);
        // Types the reward text one character per frame.
        for (int i = 0; i < tmpTxt.Length; i++)
        {
            textPizzaReward.Text = tmpTxt.Substring(0, i);
            yield return null;
        }
        textPizzaReward.Text = tmpTxt;

        yield return new WaitForSeconds(0.2f);
        spriteGold.gameObject.SetActive(true);
        TextHourlyIncome.gameObject.SetActive(true);
        ScriptAudio.PlaySound(SoundsOpening[0]);
        t = 0f;
        while(t < 1f)
        {
            spriteGold.scale = myTween.easeOutBack(Vector3.zero, Vector3.one * 0.6f, t);
            TextHourlyIncome.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
            yield return null;
            // A rate of 2.5 per second makes this pop-in last about 0.4 s.
            t += 2.5f * Time.deltaTime;
        }
        spriteGold.scale = Vector3.one * 0.6f;
        TextHourlyIncome.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.2f);
        Bar.SetActive(true);
        ScriptAudio.PlaySound(SoundsOpening[1]);
        t = 0f;
        while(t < 1f)
        {
            Bar.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            yield return null;
            t += 4f * Time.deltaTime;
        }
        Bar.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.2f);
        ButtonClaim.gameObject.SetActive(true);
        ScriptAudio.PlaySound(SoundsOpening[2]);
        t = 0f;
        while(t < 1f)
        {
            ButtonClaim.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
            yield return null;
            t += 2.5f * Time.deltaTime;
        }
        ButtonClaim.transform.localScale = Vector3.one;

        InputBlocker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the bar down over at most 61 frames. Above 60 gold, each step stands for golds / 60
    /// gold. E.g. 1200 gold gives multipl 20, showing 1200, 1180, … 0, with the bar width following
    /// the shown amount.
    /// </summary>
    private IEnumerator AnimateClaim()
    {
        InputBlocker.SetActive(true);
        int steps = golds;
        float multipl = 1f;
        if(steps > 60)
        {
            multipl = steps / 60f;
            steps = 60;
        }

        for(int i = steps; i >= 0; i--)
        {
            int gld = (int)(i * multipl);
            TextActualProgress.Text = "" + gld + "/" + 2880;
            float perc = (float)i / 2880f;
            SpriteProgress.dimensions = new Vector2(MAX_PROGRESS * perc * multipl, SpriteProgress.dimensions.y);
            yield return null;
        }
        TextActualProgress.Text = "0/" + 2880;
        SpriteProgress.dimensions = new Vector2(0f, SpriteProgress.dimensions.y);
        yield return null;

        // Resumes the per-frame update, re-arms the reminder and clears the full-store flag.
        bUpdate = true;
        bSetNotification = true;
        if(PlayerPrefs.GetInt("not_pizzanmeu") == 1)
        {
            PlayerPrefs.SetInt("not_pizzanmeu", 0);
        }
        yield return null;
        InputBlocker.SetActive(false);
    }

    /// <summary>
    /// Plays three bursts 0.4 s apart, each with one fireworks clip, so fireworks needs at least
    /// three clips. The coroutine returns as soon as the third starts, so the title animation
    /// overlaps it.
    /// </summary>
    private IEnumerator ConfettyAnim()
    {
        ConfettyLeft.Play();
        ScriptAudio.PlaySound(fireworks[0]);
        yield return new WaitForSeconds(0.4f);
        ConfettyRight.Play();
        ScriptAudio.PlaySound(fireworks[1]);
        yield return new WaitForSeconds(0.4f);
        ConfettyTop.Play();
        ScriptAudio.PlaySound(fireworks[2]);
    }
}
