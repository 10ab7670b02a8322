/*
 * Shows an animated Spine cook character that slides in, can present a queue of speech bubbles
 * (text with icons, or a level-done banner), and slides out again. A caller runs Init to pick the
 * cook and its position, queues bubbles with AddBubble or AddLevelDoneBubble, then calls ShowCook.
 * Each later HideCook either moves to the next bubble or, after the last one, plays the exit clip.
 * OnCookAnimationComplete sends each finished clip to a per-cook handler, which picks the next
 * clip, starts the bubble coroutine and updates the state. Handlers and coroutines share
 * CurrentTextIndex, bTalk and the state field, and listeners hear of state changes through
 * OnStatusChanged and the callback given to ShowCook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using SmartLocalization.Editor;
using Random = UnityEngine.Random;

public class ScriptCook : MonoBehaviour
{
    /// <summary>
    /// Prefabs, one per cook look; the CookType setter clones one of them under Content.
    /// cookTutorial backs the tutorial, score and failure types as well as RukaHore.
    /// </summary>
    [SerializeField] SkeletonAnimation cookTutorial;
    [SerializeField] SkeletonAnimation cookDirty;
    [SerializeField] SkeletonAnimation cookGreen;
    [SerializeField] SkeletonAnimation cookCrying;
    [SerializeField] SkeletonAnimation cookRussian;
    [SerializeField] SkeletonAnimation cookEgyptian;
    [SerializeField] SkeletonAnimation cookAmerican;
    [SerializeField] SkeletonAnimation cookTrash;
    [SerializeField] SkeletonAnimation cookResult;

    /// <summary>
    /// Level-done banner: a sliced sprite sized by GetLevelDoneDimensions, with the title, the
    /// "Level N" line and the pizza icon that sit on it.
    /// </summary>
    [SerializeField] tk2dSlicedSprite SpriteBubbleLevel;
    [SerializeField] EasyFontTextMesh TextLevelTitle;
    [SerializeField] EasyFontTextMesh TextLevelNumber;
    [SerializeField] tk2dSprite SpritePizzaIcon;

    /// <summary>
    /// Text bubble, its typed text and a fixed pool of icon slots. EnableIcons fills the slots from
    /// index 0, so one bubble can show at most SpriteIcons.Length icons.
    /// </summary>
    [SerializeField] tk2dSlicedSprite SpriteBubble;
    [SerializeField] LocalizedTextMesh textMesh;
    [SerializeField] tk2dSprite[] SpriteIcons;

    [SerializeField] AudioClip SoundBubbleOn;
    [SerializeField] AudioClip SoundBubbleOff;

    [SerializeField] GameObject Content;
    /// <summary>
    /// Spawned clone of the chosen prefab; null while CookType is None.
    /// </summary>
    SkeletonAnimation currentCook;
    /// <summary>
    /// Last size computed for the text bubble by GetFinalDimension.
    /// </summary>
    Vector2 FinalDimension;

    /// <summary>
    /// Index into BubbleList of the bubble on screen. HideCook increments it before AnimHideBubble
    /// runs, so that coroutine reads the previous entry unless it is hiding the last one.
    /// </summary>
    int CurrentTextIndex;
    /// <summary>
    /// Queue of bubbles for one appearance; null until Init runs, and ShowCook does nothing while
    /// it is null.
    /// </summary>
    List<BubbleParams> BubbleList;
    /// <summary>
    /// True while a text bubble pops in and types. The Talk and idle handlers read it at each clip
    /// completion to keep talking or drop back to idle.
    /// </summary>
    bool bTalk;

    /// <summary>
    /// Maps logical animation slots to the clip names of the current prefab. It is rebuilt whenever
    /// CookType is set and read by SetAnimation and by the completion handlers.
    /// </summary>
    Dictionary<AnimationType, string> AnimationNames;

    public delegate void OnStatusChangedEventHandler(ScriptCook sender);
    public event OnStatusChangedEventHandler OnStatusChanged;
    /// <summary>
    /// Single listener passed to ShowCook; each call replaces it. It fires after OnStatusChanged on
    /// every change made through CurrentState.
    /// </summary>
    OnStatusChangedEventHandler callback;

    /// <summary>
    /// Backing field. Several coroutines write it directly, which changes the state without raising
    /// OnStatusChanged or the callback.
    /// </summary>
    State currentState;
    public enum State
    {
        Off,
        SlidingOn,
        On,
        SlidingOff,
        SlidingBubbleOn,
        SlidingBubbleOff
    }
    /// <summary>
    /// Notifies only when the value actually changes, so setting On twice in a row raises one
    /// notification.
    /// </summary>
    public State CurrentState
    {
        get
        {
            return currentState;
        }
        private set
        {
            if (currentState != value)
            {
                currentState = value;

                if (OnStatusChanged != null)
                {
                    OnStatusChanged(this);
                }

                if (callback != null)
                {
                    callback(this);
                }
            }
        }
    }

    /// <summary>
    /// Several values share one prefab and one clip set. HighScore through Dirty, plus Tutorial,
    /// all use the tutorial cook and handler, while RukaHore uses the same prefab with other clip
    /// names.
    /// </summary>
    public enum Type
    {
        None,
        HighScore,
        TopScore,
        LevelFailed,
        NoLives,
        NoTime,
        NoBomb,
        Harakiri,
        Dirty,
        Green,
        Tutorial,
        RukaHore,
        Crying,
        Russian,
        Egyptian,
        American,
        Trash,
        Result
    }
    /// <summary>
    /// Flip mirrors Content on x, and PosX is Content's local x. Together they decide on which side
    /// the bubble, its icons and its text are laid out.
    /// </summary>
    bool Flip;
    float PosX;

    Type cookType;
    public Type CookType
    {
        get
        {
            return cookType;
        }
        // Setting the type first destroys the previous clone, so each ScriptCook holds at most one
        // spawned cook. Assigning None only destroys the clone and leaves an empty map.
        private set
        {
            if (currentCook != null)
            {
                Destroy(currentCook.gameObject);
            }

            currentCook = null;
            cookType = value;

            AnimationNames = new Dictionary<AnimationType, string>();

            AnimationNames.Clear();

            // Each case picks a prefab and lists only the slots its handler uses. SetAnimation
            // ignores a slot left out, but a handler that indexes a missing slot throws.
            switch (cookType)
            {
                case Type.None:
                    {
                        break;
                    }
                case Type.NoBomb:
                    {
                        currentCook = Instantiate(cookDirty, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "end");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        break;
                    }
                case Type.Crying:
                    {
                        currentCook = Instantiate(cookCrying, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "finish");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        break;
                    }
                case Type.Green:
                    {
                        currentCook = Instantiate(cookGreen, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "end");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        AnimationNames.Add(AnimationType.Idle_secondary, "main1");
                        break;
                    }
                case Type.Russian:
                    {
                        currentCook = Instantiate(cookRussian, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "finish");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        AnimationNames.Add(AnimationType.Idle_secondary, "main1");
                        break;
                    }
                case Type.Egyptian:
                    {
                        currentCook = Instantiate(cookEgyptian, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "finish");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        AnimationNames.Add(AnimationType.Idle_secondary, "main1");
                        break;
                    }
                case Type.American:
                    {
                        currentCook = Instantiate(cookAmerican, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "finish");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        AnimationNames.Add(AnimationType.Idle_secondary, "main1");
                        break;
                    }
                case Type.Trash:
                    {
                        currentCook = Instantiate(cookTrash, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "finish");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        break;
                    }
                case Type.Result:
                    {
                        currentCook = Instantiate(cookResult, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start mid1");
                        AnimationNames.Add(AnimationType.End, "finish mid1");
                        AnimationNames.Add(AnimationType.Idle_main, "mid2");
                        AnimationNames.Add(AnimationType.Idle_secondary, "mid3");
                        AnimationNames.Add(AnimationType.Main1, "mid1");
                        AnimationNames.Add(AnimationType.Main2, "mid4");
                        AnimationNames.Add(AnimationType.End_secondary, "finish_mid4");
                        // Init disables the collider before it sets CookType, so a Result cook
                        // ends Init with the collider enabled.
                        GetComponent<Collider>().enabled = true;
                        break;
                    }
                case Type.HighScore:
                case Type.TopScore:
                case Type.LevelFailed:
                case Type.NoLives:
                case Type.NoTime:
                case Type.Harakiri:
                case Type.Dirty:
                case Type.Tutorial:
                    {
                        currentCook = Instantiate(cookTutorial, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start1");
                        AnimationNames.Add(AnimationType.End, "konec1");
                        AnimationNames.Add(AnimationType.Talk, "main2");
                        AnimationNames.Add(AnimationType.Idle_main, "main4");
                        AnimationNames.Add(AnimationType.Idle_secondary, "main3");
                        break;
                    }
                case Type.RukaHore:
                    {
                        currentCook = Instantiate(cookTutorial, Content.transform.position, Quaternion.identity) as SkeletonAnimation;
                        AnimationNames.Add(AnimationType.Start, "start");
                        AnimationNames.Add(AnimationType.End, "konec");
                        AnimationNames.Add(AnimationType.Talk, "main1");
                        AnimationNames.Add(AnimationType.Idle_main, "main");
                        break;
                    }
            }

            // The clone is parented to Content at unit local scale so that SetPosition's flip and
            // offset apply to it. Its Complete event drives every later step.
            if (currentCook != null)
            {
                currentCook.transform.parent = Content.transform;
                currentCook.transform.localScale = Vector3.one;
                currentCook.state.Complete += OnCookAnimationComplete;
            }
        }
    }

    /// <summary>
    /// Missing slots are skipped silently, for example Idle_secondary for NoBomb. With type None
    /// the map is empty, so the null cook is never touched. Only track 0 is used.
    /// </summary>
    void SetAnimation(AnimationType animation, bool loop)
    {
        if (AnimationNames.ContainsKey(animation))
        {
            currentCook.state.SetAnimation(0, AnimationNames[animation], loop);
        }
    }

    #region Animation replies

    /// <summary>
    /// Spine raises Complete at the end of each played clip, including every pass of a looping one,
    /// so the handlers below run again and again during idles and talks. The branch depends on
    /// cookType, and each handler compares the finished clip's name against the current map.
    /// </summary>
    void OnCookAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (cookType == Type.Tutorial || cookType == Type.NoTime || cookType == Type.Dirty || cookType == Type.Harakiri || cookType == Type.HighScore || cookType == Type.TopScore || cookType == Type.LevelFailed || cookType == Type.NoLives)
        {
            handleTutorialCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.RukaHore)
        {
            handleRukaHoreCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.NoBomb)
        {
            handleDirtyCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Green)
        {
            handleGreenCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Crying)
        {
            handleCryingCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Russian)
        {
            handleRussianCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Egyptian)
        {
            handleEgyptianCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.American)
        {
            handleAmericanCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Trash)
        {
            handleTrashCook(state.GetCurrent(trackIndex).Animation.Name);
        }
        else if (cookType == Type.Result)
        {
            handleResultCook(state.GetCurrent(trackIndex).Animation.Name);
        }
    }

    /// <summary>
    /// Result cook: after Start it plays Idle_main once, then chains one idle after another on each
    /// completion. StartCupAnimation switches the next idle completion to Main2 (cup) or Main1 (no
    /// cup). Finishing either clip calls HideCook, and secondaryEnd decides between End_secondary
    /// and End.
    /// </summary>
    void handleResultCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            SetAnimation(AnimationType.Idle_main, false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main] || animationName == AnimationNames[AnimationType.Idle_secondary])
        {
            // The cup flag is checked first, so Main2 wins if both flags are set. Otherwise the
            // next idle is a 50/50 pick, since Random.Range(0, 2) returns 0 or 1.
            if (isCupAnimation)
            {
                SetAnimation(AnimationType.Main2, false);
            }
            else if (isNoCupAnimation)
            {
                SetAnimation(AnimationType.Main1, false);
            }
            else if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }
        }
        else if (animationName == AnimationNames[AnimationType.Main1])
        {
            // secondaryEnd must be set before HideCook, because AnimHideCook reads it to choose
            // the exit clip.
            secondaryEnd = false;
            HideCook();
        }
        else if (animationName == AnimationNames[AnimationType.Main2])
        {
            secondaryEnd = true;
            HideCook();
        }
        else if (animationName == AnimationNames[AnimationType.End] || animationName == AnimationNames[AnimationType.End_secondary])
        {
            // Ending shared by every handler: report Off, destroy the clone through CookType =
            // None and deactivate this object. The map is empty afterwards, so a new appearance
            // needs Init first.
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// RukaHore cook: with bubbles queued it starts a looping Talk while the first bubble appears,
    /// and CurrentState stays SlidingOn until AnimShowBubble finishes. With no bubbles it turns On
    /// and loops Idle_main.
    /// </summary>
    void handleRukaHoreCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            if (hasBubble())
            {
                SetAnimation(AnimationType.Talk, true);
                StartCoroutine(AnimShowBubble(-287f, 481f, -75f, 481f, true));
            }
            else
            {
                CurrentState = State.On;
                SetAnimation(AnimationType.Idle_main, true);
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Talk])
        {
            // Talk and Idle_main both loop, so this check runs at the end of every pass. Once
            // typing ends (bTalk false), the next Talk completion switches to idle; a new bubble
            // sets bTalk and switches idle back to Talk.
            if (!bTalk)
            {
                SetAnimation(AnimationType.Idle_main, true);
            }
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main])
        {
            if (bTalk)
            {
                SetAnimation(AnimationType.Talk, true);
            }
        }
    }

    /// <summary>
    /// NoBomb cook, built from the cookDirty prefab: it turns On as soon as Start ends and loops
    /// Idle_main while any bubble pops in at its own left point (56, 483).
    /// </summary>
    void handleDirtyCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            SetAnimation(AnimationType.Idle_main, true);
            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(56f, 483f, -75f, 483f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Crying cook: the same flow as NoBomb, with the bubble at the tutorial cook's coordinates.
    /// </summary>
    void handleCryingCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {

            CurrentState = State.On;
            SetAnimation(AnimationType.Idle_main, true);

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-265f, 481f, -75f, 481f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Green cook: Idle_main plays once after Start. Its completion switches to a looping
    /// Idle_secondary, which this handler keeps until End.
    /// </summary>
    void handleGreenCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            SetAnimation(AnimationType.Idle_main, false);

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-265f, 481f, -75f, 481f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main])
        {
            SetAnimation(AnimationType.Idle_secondary, true);
        }
    }

    /// <summary>
    /// Russian cook: idles do not loop, and each idle pass ends with a new 50/50 pick between
    /// Idle_main and Idle_secondary. The chain runs until HideCook starts End.
    /// </summary>
    void handleRussianCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-150f, 453f, -75f, 453f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main] || animationName == AnimationNames[AnimationType.Idle_secondary])
        {
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }
        }
    }

    /// <summary>
    /// Egyptian cook: the same flow and bubble coordinates as the Russian cook.
    /// </summary>
    void handleEgyptianCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-150f, 453f, -75f, 453f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main] || animationName == AnimationNames[AnimationType.Idle_secondary])
        {
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }
        }
    }
    /// <summary>
    /// Trash cook: Idle_main plays non-looping and restarts on each completion. Its bubble uses its
    /// own right point (197, 418) instead of the -75 most cooks share.
    /// </summary>
    void handleTrashCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            SetAnimation(AnimationType.Idle_main, false);

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-204f, 419f, 197f, 418f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main])
        {
            SetAnimation(AnimationType.Idle_main, false);
        }
    }

    /// <summary>
    /// American cook: random idles as for the Russian cook, with left bubble point (-81, 444) and
    /// right point (-75, 453).
    /// </summary>
    void handleAmericanCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            CurrentState = State.On;
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }

            if (hasBubble())
            {
                StartCoroutine(AnimShowBubble(-81f, 444f, -75f, 453f, true));
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main] || animationName == AnimationNames[AnimationType.Idle_secondary])
        {
            if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, false);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, false);
            }
        }
    }

    /// <summary>
    /// Tutorial-family cook: when bubbles exist, Start hands off to a looping Talk and CurrentState
    /// stays SlidingOn until the bubble is fully typed. Otherwise the cook turns On and loops
    /// Idle_secondary. Later completions move between the two idles and Talk according to bTalk.
    /// </summary>
    void handleTutorialCook(string animationName)
    {
        if (animationName == AnimationNames[AnimationType.Start])
        {
            if (hasBubble())
            {
                SetAnimation(AnimationType.Talk, true);
                StartCoroutine(AnimShowBubble(-265f, 481f, -75f, 481f, true));
            }
            else
            {
                CurrentState = State.On;
                SetAnimation(AnimationType.Idle_secondary, true);
            }
        }
        else if (animationName == AnimationNames[AnimationType.End])
        {
            CurrentState = State.Off;
            CookType = Type.None;
            gameObject.SetActive(false);
        }
        else if (animationName == AnimationNames[AnimationType.Talk])
        {
            if (!bTalk)
            {
                SetAnimation(AnimationType.Idle_secondary, true);
            }
        }
        else if (animationName == AnimationNames[AnimationType.Idle_main])
        {
            // While not talking, each Idle_main pass has a 50% chance to switch to Idle_secondary;
            // otherwise the looping Idle_main plays again. Idle_secondary always hands back after
            // one pass.
            if (bTalk)
            {
                SetAnimation(AnimationType.Talk, true);
            }
            else if (Random.Range(0, 2) == 1)
            {
                SetAnimation(AnimationType.Idle_secondary, true);
            }
        }
        else if (animationName == AnimationNames[AnimationType.Idle_secondary])
        {
            if (bTalk)
            {
                SetAnimation(AnimationType.Talk, true);
            }
            else
            {
                SetAnimation(AnimationType.Idle_main, true);
            }
        }
    }

    #endregion

    #region Init

    /// <summary>
    /// Must run before ShowCook. It creates a fresh, empty BubbleList, dropping any queued bubbles,
    /// and spawns the cook. The collider is disabled first, so only AddBubble or the Result type
    /// turns it back on. NoBomb is shifted by -180, so the default 640 becomes 460.
    /// </summary>
    public void Init(Type cook, float positionX = 640, bool bflip = false)
    {
        GetComponent<Collider>().enabled = false;
        BubbleList = new List<BubbleParams>();
        CookType = cook;
        PosX = positionX;
        if (cook == Type.NoBomb)   PosX -= 180f;
        Flip = bflip;
    }

    /// <summary>
    /// Queues a level-done banner and disables the collider, unlike AddBubble. The banner starts at
    /// zero scale until AnimShowBubble springs it to full size. Its texts are set now, and the
    /// "Level N" line uses the localisation key "Common.Level".
    /// </summary>
    public void AddLevelDoneBubble(string bubbleText, int levelNumber)
    {
        GetComponent<Collider>().enabled = false;

        SpriteBubbleLevel.gameObject.SetActive(true);
        SpriteBubbleLevel.transform.localScale = Vector3.zero;

        TextLevelTitle.Text = bubbleText;
        TextLevelNumber.Text = LanguageManager.Instance.GetTextValue("Common.Level") + " " + levelNumber.ToString();

        BubbleList.Add(new BubbleParams());
    }
    /// <summary>
    /// Set by StartCupAnimation and read by handleResultCook at its next idle completion to choose
    /// Main2 or Main1.
    /// </summary>
    bool isCupAnimation = false;
    bool isNoCupAnimation = false;
    public void StartCupAnimation(bool hasCup)
    {
        if (hasCup) isCupAnimation = true;
        else isNoCupAnimation = true;

    }

    /// <summary>
    /// Icon for a text bubble: a sprite name for SetSprite, a uniform scale, and an order that
    /// EnableIcons subtracts from the slot's z.
    /// </summary>
    public class BubbleIcon
    {
        public BubbleIcon(string iconName, float scale = 1, int orderInLayout = 0)
        {
            this.iconName = iconName;
            this.scale = scale;
            this.order = orderInLayout;
        }

        public string iconName { get; private set; }
        public float scale { get; private set; }
        public int order { get; private set; }
    }

    /// <summary>
    /// One queued bubble. The text constructor makes a normal bubble. The parameterless one marks a
    /// level-done banner and leaves Text and Icons null, because the banner reads its texts from
    /// TextLevelTitle and TextLevelNumber.
    /// </summary>
    class BubbleParams
    {
        public BubbleParams(string text, BubbleIcon[] icons = null)
        {
            isLevelDoneBubble = false;
            Text = text;
            Icons = icons;
        }

        public BubbleParams()
        {
            isLevelDoneBubble = true;
        }

        public string Text { get; private set; }
        public BubbleIcon[] Icons { get; private set; }
        public bool isLevelDoneBubble { get; private set; }
    }

    /// <summary>
    /// Queues a text bubble with optional icons and enables the collider. Null icons are stored as
    /// null, which makes SetBubbleParams hide every icon slot.
    /// </summary>
    public void AddBubble(string bubbleText, BubbleIcon[] icons = null)
    {
        if (!GetComponent<Collider>().enabled)
        {
            GetComponent<Collider>().enabled = true;
        }
        if (icons == null)
        {
            BubbleList.Add(new BubbleParams(bubbleText));
        }
        else
        {
            BubbleList.Add(new BubbleParams(bubbleText, icons));
        }
    }

    /// <summary>
    /// True when any bubble is queued; the handlers use it to choose between talking with a bubble
    /// and idling.
    /// </summary>
    bool hasBubble()
    {
        if (BubbleList.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The callback is stored first, so passing null also clears an earlier one. Without Init
    /// (BubbleList null), nothing else happens. Both bubbles are hidden and the first text bubble's
    /// content is loaded, but the bubble only appears once the Start clip's handler runs
    /// AnimShowBubble.
    /// </summary>
    public void ShowCook(OnStatusChangedEventHandler callback = null)
    {
        this.callback = callback;
        if (BubbleList == null)
        {
            return;
        }

        gameObject.SetActive(true);
        SpriteBubble.gameObject.SetActive(false);
        SpriteBubbleLevel.gameObject.SetActive(false);
        SetPosition();

        if (BubbleList.Count > 0)
        {
            CurrentTextIndex = 0;
            // A level-done bubble has no Text, so only a text bubble is loaded here.
            if (!BubbleList[CurrentTextIndex].isLevelDoneBubble)
            {
                SetBubbleParams(CurrentTextIndex);
            }
            AnimShowCook();
        }
        else
        {
            AnimShowCook();
        }
    }

    public delegate void OnLevelBubbleHideHandler();
    public event OnLevelBubbleHideHandler OnLevelBubbleHide;

    /// <summary>
    /// Runs the last-bubble hide. For a level-done banner at CurrentTextIndex, this shrinks it,
    /// empties BubbleList and raises OnLevelBubbleHide without hiding the cook.
    /// </summary>
    public void HideLevelBubble()
    {
        StartCoroutine(AnimHideBubble(true));
    }

    /// <summary>
    /// Does nothing while inactive or while sliding in or out. Example with three bubbles at index
    /// 0: the first call moves to 1 and swaps bubbles, the second moves to 2, and the third finds 2
    /// is the last index and hides bubble 2, then the cook.
    /// </summary>
    public void HideCook()
    {
        if (gameObject.activeSelf)
        {
            if (currentState == State.On)
            {
                if (hasBubble())
                {
                    if (CurrentTextIndex < BubbleList.Count - 1)
                    {
                        CurrentTextIndex++;
                        StartCoroutine(AnimHideBubble(false));
                    }
                    else
                    {
                        StartCoroutine(AnimHideBubble(true));
                    }
                }
                else
                {
                    AnimHideCook();
                }
            }
            else if (currentState == State.SlidingBubbleOn)
            {
                // Called mid-typing: stops the typing coroutine and shows the whole text at once.
                // bTalk is cleared here because the stopped coroutine would have cleared it. The
                // state goes to the field, so no notification fires for this jump to On.
                if (hasBubble())
                {
                    StopAllCoroutines();

                    bTalk = false;
                    textMesh.ChangeText(BubbleList[CurrentTextIndex].Text);
                    currentState = State.On;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Content with a negative x scale when Flip is set, and places it at x PosX with a
    /// fixed y of -20.
    /// </summary>
    void SetPosition()
    {
        if (Flip)
        {
            Content.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            Content.transform.localScale = Vector3.one;
        }
        Content.transform.localPosition = new Vector3(PosX, -20f, 0f);
    }

    void DisableIcons()
    {
        foreach (tk2dSprite icon in SpriteIcons)
        {
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills slots 0 to n-1 in order and hides the rest; icons must not outnumber SpriteIcons, or
    /// indexing throws. Each slot's z drops by the icon's order, so order 2 moves a slot at z 0 to
    /// -2.
    /// </summary>
    void EnableIcons(BubbleIcon[] icons)
    {
        int numIcons = icons.Length;

        for (int i = 0; i < numIcons; i++)
        {
            SpriteIcons[i].gameObject.SetActive(true);
            SpriteIcons[i].SetSprite(icons[i].iconName);
            SpriteIcons[i].scale = new Vector3(icons[i].scale, icons[i].scale, icons[i].scale);
            SpriteIcons[i].transform.localPosition = new Vector3(SpriteIcons[i].transform.localPosition.x, SpriteIcons[i].transform.localPosition.y, SpriteIcons[i].transform.localPosition.z - icons[i].order);
        }

        for (int i = numIcons; i < SpriteIcons.Length; i++)
        {
            SpriteIcons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slot 0 is active exactly when any icon is shown, because EnableIcons fills from slot 0.
    /// activeInHierarchy also needs the bubble itself active, which AnimShowBubble ensures before
    /// measuring.
    /// </summary>
    bool isIconActive()
    {
        return SpriteIcons[0].gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Largest renderer bounds width over the active slots, or 0 when none are active. Bounds are
    /// in world space, so parent scaling changes the result.
    /// </summary>
    float GetIconWidth()
    {
        float w = 0f;

        foreach (tk2dSprite icon in SpriteIcons)
        {
            if (icon.gameObject.activeSelf)
            {
                if (icon.GetComponent<Renderer>().bounds.size.x > w)
                {
                    w = icon.GetComponent<Renderer>().bounds.size.x;
                }
            }
        }

        return w;
    }

    /// <summary>
    /// Largest renderer bounds height over the active slots, or 0 when none are active.
    /// </summary>
    float GetIconHeight()
    {
        float h = 0f;

        foreach (tk2dSprite icon in SpriteIcons)
        {
            if (icon.gameObject.activeSelf)
            {
                if (icon.GetComponent<Renderer>().bounds.size.y > h)
                {
                    h = icon.GetComponent<Renderer>().bounds.size.y;
                }
            }
        }

        return h;
    }

    /// <summary>
    /// Places every active icon at one point, keeping each slot's own z.
    /// </summary>
    void SetIconsPosition(float x, float y)
    {
        foreach (tk2dSprite icon in SpriteIcons)
        {
            if (icon.gameObject.activeSelf)
            {
                icon.transform.localPosition = new Vector3(x, y, icon.transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Loads the text and icons of bubble idx into the shared text mesh and icon slots. It leaves
    /// the bubble size alone; GetFinalDimension works that out later.
    /// </summary>
    void SetBubbleParams(int idx)
    {
        textMesh.ChangeText(BubbleList[idx].Text);

        if (BubbleList[idx].Icons == null)
        {
            DisableIcons();
        }
        else
        {
            EnableIcons(BubbleList[idx].Icons);
        }
    }

    /// <summary>
    /// Measures the bubble and also positions the text, and any icons, inside it. Without icons the
    /// size is the text plus 84 by 94, so a 200x40 text gives 284x134, with the text at y 80.
    /// </summary>
    Vector2 GetFinalDimension(string Text)
    {
        var estimatedBounds = textMesh.GetEstimatedMeshBoundsForString(Text);
        Vector2 dim = new Vector2(estimatedBounds.size.x + 84.0f, estimatedBounds.size.y + 94.0f);
        if (isIconActive())
        {
            float rw = GetIconWidth();
            float rh = GetIconHeight();

            // Text width plus 75 plus the widest icon, by the taller of the text and the tallest
            // icon plus 64.
            if (estimatedBounds.size.y < rh)
            {
                dim = new Vector2(estimatedBounds.size.x + 75f + rw, rh + 64f);
            }
            else
            {
                dim = new Vector2(estimatedBounds.size.x + 75f + rw, estimatedBounds.size.y + 64f);
            }

            // Example: text 200x40 with icons 50x60 gives 325x124. In the first two layouts the
            // icons go to (-65, 62) and the text to (-100, 82); otherwise the icons go to (-270,
            // 62) and the text to (-230, 82).
            float bx = 0f;
            float by = 0f;

            // Flip with positive PosX, or no Flip with negative PosX, takes the first layout. Flip
            // with negative PosX uses the same numbers. Everything else, including PosX 0, lays
            // out from -dim.x.
            if ((Flip && PosX > 0) || (!Flip && PosX < 0))
            {
                SetIconsPosition(-40f - rw / 2f, dim.y / 2f);

                bx = -40f - rw - 10f;
                by = (dim.y / 2f + estimatedBounds.size.y / 2f);

                textMesh.transform.localPosition = new Vector3(bx, by, textMesh.transform.localPosition.z);
            }
            else if ((Flip && PosX < 0))
            {
                SetIconsPosition(-40f - rw / 2f, dim.y / 2f);
                bx = -40f - rw - 10f;
                by = (dim.y / 2f + estimatedBounds.size.y / 2f);
                textMesh.transform.localPosition = new Vector3(bx, by, textMesh.transform.localPosition.z);
            }
            else
            {
                SetIconsPosition(-dim.x + rw / 2 + 30.0f, dim.y / 2f);
                bx = -dim.x + rw + 45f;
                by = (dim.y / 2f + estimatedBounds.size.y / 2f);
                textMesh.transform.localPosition = new Vector3(bx, by, textMesh.transform.localPosition.z);
            }
        }
        else
        {
            // Text-only layout: y is dim.y minus 54. x is -40, -45, or 40 in from -dim.x, so a
            // 284-wide bubble puts the text at -244.
            if ((Flip && PosX > 0) || (!Flip && PosX < 0))
            {
                textMesh.transform.localPosition = new Vector3(-40f, dim.y - 54f, textMesh.transform.localPosition.z);
            }
            else if ((Flip && PosX < 0))
            {
                textMesh.transform.localPosition = new Vector3(-45f, dim.y - 54f, textMesh.transform.localPosition.z);
            }
            else
            {
                textMesh.transform.localPosition = new Vector3(-dim.x + 40.0f, dim.y - 54f, textMesh.transform.localPosition.z);
            }
        }

        return dim;
    }

    /// <summary>
    /// Grows the banner to fit the title. Height above 60 adds its excess, and the width is the
    /// text plus 84. When that exceeds the banner's current width, the title and pizza icon move
    /// left by half the excess. The title always moves up by half the extra height. Example: banner
    /// 300x150 and title 280x80 give extra 20, width 364, a shift of 32, and a result of 364x170.
    /// </summary>
    Vector2 GetLevelDoneDimensions()
    {
        var estimatedBounds = TextLevelTitle.GetEstimatedMeshBoundsForString(TextLevelTitle.Text);

        float textExtraHeight = 0f;
        if (estimatedBounds.size.y > 60.0f)
        {
            textExtraHeight = estimatedBounds.size.y - 60.0f;
        }

        float textWidth = estimatedBounds.size.x + 84.0f;
        if (textWidth > SpriteBubbleLevel.dimensions.x)
        {
            float xOffset = (textWidth - SpriteBubbleLevel.dimensions.x) * 0.5f;

            TextLevelTitle.transform.localPosition = new Vector3(TextLevelTitle.transform.localPosition.x - xOffset, TextLevelTitle.transform.localPosition.y + textExtraHeight * 0.5f, TextLevelTitle.transform.localPosition.z);
            SpritePizzaIcon.transform.localPosition = new Vector3(SpritePizzaIcon.transform.localPosition.x - xOffset, SpritePizzaIcon.transform.localPosition.y, SpritePizzaIcon.transform.localPosition.z);

            return new Vector2(textWidth, SpriteBubbleLevel.dimensions.y + textExtraHeight);
        }
        else
        {
            TextLevelTitle.transform.localPosition = new Vector3(TextLevelTitle.transform.localPosition.x, TextLevelTitle.transform.localPosition.y + textExtraHeight * 0.5f, TextLevelTitle.transform.localPosition.z);

            return new Vector2(SpriteBubbleLevel.dimensions.x, SpriteBubbleLevel.dimensions.y + textExtraHeight);
        }
    }

    #endregion

    #region Animation

    /// <summary>
    /// Final scale of the text bubble, either (1,1,1) or mirrored (-1,1,1). The hide tween shrinks
    /// from it, and the next bubble is restored to it.
    /// </summary>
    Vector3 endBubbleScale; 

    /// <summary>
    /// Pops up the bubble for BubbleList[CurrentTextIndex]. The left and right points are used only
    /// when setPos is true, and Flip and the sign of PosX choose between them. Swapping bubbles
    /// passes false to keep the current spot. The coroutine ends by setting CurrentState to On
    /// through the property, which raises the notification.
    /// </summary>
    IEnumerator AnimShowBubble(float leftX, float leftY, float rightX, float rightY, bool setPos = true)
    {
        if (BubbleList[CurrentTextIndex].isLevelDoneBubble)
        {
            SpriteBubbleLevel.gameObject.SetActive(true);
            ScriptAudio.PlaySound(SoundBubbleOn);

            SpriteBubbleLevel.dimensions = GetLevelDoneDimensions();

            if (setPos)
            {
                // x is -Screen.width / 2, using integer division, plus half the text bubble's
                // width; z also comes from the text bubble. y is fixed at 350.
                SpriteBubbleLevel.transform.localPosition = new Vector3(-Screen.width / 2 + SpriteBubble.dimensions.x / 2, 350.0f, SpriteBubble.transform.localPosition.z);
            }

            // Written before the tween, so a HideCook during the pop goes to its mid-typing
            // branch.
            currentState = State.SlidingBubbleOn;

            // t grows by 3 × deltaTime, which takes about a third of a second: at 60 fps that is
            // 0.05 a frame, about 20 frames. The loop stops before t reaches 1, so the scale is
            // snapped to one afterwards.
            for (float t = 0.0f; t < 1.0f; t += 3.0f * Time.deltaTime)
            {
                SpriteBubbleLevel.transform.localScale = myTween.easeSpring(Vector3.zero, Vector3.one, t);
                yield return null;
            }

            SpriteBubbleLevel.transform.localScale = Vector3.one;
        }
        else
        {
            // Set first so that the Talk loop in the handlers keeps playing through the whole pop
            // and typing.
            bTalk = true;
            ScriptAudio.PlaySound(SoundBubbleOn);

            SpriteBubble.gameObject.SetActive(true);

            endBubbleScale = Vector3.one;

            // Four cases. Flip with PosX > 0 uses the right point, a mirrored bubble and
            // unmirrored text. Any other Flip uses the left point and mirrored text. No Flip with
            // PosX < 0 uses the right point and mirrors both. Otherwise the left point is used and
            // nothing is mirrored.
            if (Flip)
            {
                if (PosX > 0)
                {
                    endBubbleScale = new Vector3(-1, 1, 1);
                    if (setPos)
                    {
                        SpriteBubble.transform.localPosition = new Vector3(rightX, rightY, SpriteBubble.transform.localPosition.z);
                    }
                    textMesh.gameObject.transform.localScale = Vector3.one;
                }
                else
                {
                    textMesh.gameObject.transform.localScale = new Vector3(-1, 1, 1);
                    if (setPos)
                    {
                        SpriteBubble.transform.localPosition = new Vector3(leftX, leftY, SpriteBubble.transform.localPosition.z);
                    }
                    endBubbleScale = Vector3.one;
                }
            }
            else if (PosX < 0)
            {
                if (setPos)
                {
                    SpriteBubble.transform.localPosition = new Vector3(rightX, rightY, SpriteBubble.transform.localPosition.z);
                }
                endBubbleScale = new Vector3(-1, 1, 1);
                textMesh.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                endBubbleScale = Vector3.one;
                if (setPos)
                {
                    SpriteBubble.transform.localPosition = new Vector3(leftX, leftY, SpriteBubble.transform.localPosition.z);
                }
                textMesh.gameObject.transform.localScale = Vector3.one;
            }

            // The full text is set only to measure it and size the bubble, then cleared so the
            // bubble grows while empty.
            textMesh.anchor = TextAnchor.UpperLeft;
            textMesh.ChangeText(BubbleList[CurrentTextIndex].Text);
            FinalDimension = GetFinalDimension(BubbleList[CurrentTextIndex].Text);
            SpriteBubble.dimensions = FinalDimension;
            textMesh.ChangeText("");

            {
                for (float t = 0.0f; t < 1.0f; t += 3.0f * Time.deltaTime)
                {
                    SpriteBubble.transform.localScale = myTween.easeSpring(Vector3.zero, endBubbleScale, t);
                    yield return null;
                }
            }

            // Written after the pop, so the mid-typing branch of HideCook applies from the start
            // of typing.
            currentState = State.SlidingBubbleOn;
            textMesh.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            // Types one character per frame, from empty to the full string: "Hi" shows "", then
            // "H", then "Hi" over three frames.
            int len = BubbleList[CurrentTextIndex].Text.Length;

            textMesh.ChangeText("");

            {
                for (int i = 0; i <= len; i++)
                {
                    textMesh.ChangeText(BubbleList[CurrentTextIndex].Text.Substring(0, i));
                    yield return null;
                }
            }

            // Typing is done, so the Talk handlers fall back to idle at their next completion.
            bTalk = false;

            SpriteBubble.transform.localScale = endBubbleScale;
        }

        CurrentState = State.On;
    }

    /// <summary>
    /// Hides a bubble. When last is false, HideCook has already advanced CurrentTextIndex, so the
    /// bubble hidden is the previous one. Both branches write the state field directly.
    /// </summary>
    IEnumerator AnimHideBubble(bool last)
    {
        currentState = State.SlidingBubbleOff;

        ScriptAudio.PlaySound(SoundBubbleOff);

        if (BubbleList[last ? CurrentTextIndex : CurrentTextIndex - 1].isLevelDoneBubble)
        {
            for (float t = 0.0f; t < 1.0f; t += 3.0f * Time.deltaTime)
            {
                SpriteBubbleLevel.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);
                yield return null;
            }

            SpriteBubbleLevel.transform.localScale = Vector3.one;
            SpriteBubbleLevel.gameObject.SetActive(false);
            // Clearing drops every queued bubble, so later HideCook calls find no bubble and just
            // hide the cook.
            BubbleList.Clear();

            if (OnLevelBubbleHide != null)
            {
                OnLevelBubbleHide();
            }

            currentState = State.On;
        }
        else
        {
            // Shrinks from endBubbleScale with an ease-in-back while the text alpha fades from 1
            // to 0 over the same third of a second.
            for (float t = 0.0f; t < 1.0f; t += 3.0f * Time.deltaTime)
            {
                SpriteBubble.transform.localScale = myTween.easeInBack(endBubbleScale, Vector3.zero, t);
                textMesh.color = new Color(0.58f, 0.27f, 0.13f, 1.0f - t);
                yield return null;
            }

            textMesh.color = new Color(0.58f, 0.27f, 0.13f, 0.0f);
            // Scale resets to one before deactivating. The non-last path then restores
            // endBubbleScale for the next bubble.
            SpriteBubble.transform.localScale = Vector3.one;
            SpriteBubble.gameObject.SetActive(false);

            // After the last bubble the exit clip starts at once. Otherwise the next bubble is
            // loaded and popped at the same spot; setPos is false, so the zero points are ignored.
            if (last) AnimHideCook();
            else
            {
                SetBubbleParams(CurrentTextIndex);
                SpriteBubble.transform.localScale = endBubbleScale;
                StartCoroutine(AnimShowBubble(0, 0, 0, 0, false));
            }
        }
    }

    /// <summary>
    /// SlidingOn is announced, then Start plays once and its completion handler takes over.
    /// </summary>
    void AnimShowCook()
    {
        CurrentState = State.SlidingOn;
        SetAnimation(AnimationType.Start, false);
    }

    /// <summary>
    /// SlidingOff is announced and End (or End_secondary after Main2) plays once. Its completion
    /// sets Off, clears the type and deactivates the object.
    /// </summary>
    void AnimHideCook()
    {
        CurrentState = State.SlidingOff;
        if (secondaryEnd)
        {
            SetAnimation(AnimationType.End_secondary, false);
        }
        else
        {
            SetAnimation(AnimationType.End, false);
        }
    }
    /// <summary>
    /// Set only by the Result handler, according to whether Main1 or Main2 finished last.
    /// </summary>
    bool secondaryEnd = false;
    #endregion

    /// <summary>
    /// Logical clip slots; each cook type maps a subset of them to its own clip names in the
    /// CookType setter.
    /// </summary>
    enum AnimationType
    {
        Start,
        End,
        Talk,
        Idle_main,
        Idle_secondary,
        End_secondary,
        Main1,
        Main2
    }
}
