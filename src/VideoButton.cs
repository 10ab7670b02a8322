/*
 * Holds the video ad button's settings: where the button sits (Type), the play-on variant, the
 * texts, bubbles and button states it switches, and the last watch time. It exposes the
 * OnVideoAdWatched and OnVideoOpen events, and UnlockDialog subscribes to OnVideoAdWatched to
 * grant a gate key.
 */
using UnityEngine;
using SmartLocalization.Editor;

public class VideoButton : MonoBehaviour
{
    public enum PlayOnType
    {
        Ingredients,
        Xxx
    }

    public enum Type
    {
        NoLivesDialog,
        GateUnlockDialog,
        PlayOn
    }

    private PlayOnType CurrPlayOnType;

    private const string KEY_AD_TIME = "adTmin";

    [SerializeField] Type VideoTypeLocation;
    [SerializeField] LocalizedTextMesh TextButtonGreen;
    [SerializeField] LocalizedTextMesh TextCounterToNext;
    [SerializeField] LocalizedTextMesh TextCounterToNextDesc;
    [SerializeField] LocalizedTextMesh TextNotAvailable;
    [SerializeField] LocalizedTextMesh TextButtonFor;

    [SerializeField] GameObject bubbleGate;
    [SerializeField] GameObject bubbleLives;
    [SerializeField] GameObject bubblePlayOn;
    [SerializeField] GameObject bubblePlayOnX;
    [SerializeField] GameObject buttonGreen;
    [SerializeField] GameObject buttonDisabled;

    [SerializeField] GameObject InputBlocker;

    [SerializeField] FacebookDialog DialogFacebook;

    System.DateTime LastWatchTime;

    bool MusicPlaying;

    /// <summary>
    /// Static, so the value is shared by every VideoButton instance.
    /// </summary>
    public static bool VideoOnScreen = false;

    public delegate void OnVideoAdWatchedHandler();
    public event OnVideoAdWatchedHandler OnVideoAdWatched;

    public delegate void OnVideoAdOpenHandler();
    public event OnVideoAdOpenHandler OnVideoOpen;
}
