/*
 * Settings screen that wires buttons to sub-dialogs, external pages, the notification opt-out, FB
 * login and GooglePlayServices sign-in. Each time the dialog opens, OnShow refreshes the language
 * flag, the sign-in and login labels and the notification toggle. While the object is enabled, it
 * listens to GooglePlayServices connection events to update the sign-in label. The notification
 * choice is stored in PlayerPrefs under KEY_NOTIFICATION as 1 or 0.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using SmartLocalization.Editor;

public class SettingsDialog : Dialog
{
    public const string KEY_NOTIFICATION = "opt_notifications";

    [SerializeField] private LanguageDialog languageDialog;
    [SerializeField] private Dialog instructionsDialog;
    [SerializeField] private Dialog aboutDialog;
    [SerializeField] private LogoutDialog logoutDialog;
    [SerializeField] private LocalizedTextMesh FacebookMesh;
    [SerializeField] private tk2dSprite languageFlag;
    [SerializeField] private tk2dUIToggleControl toggle;
    [SerializeField] private LocalizedTextMesh textGoogleSign;
    [SerializeField] private GooglePlayErrorDialog googleErrorDialog;

    [SerializeField] GameObject googlePlayItem;
    [SerializeField] GameObject privacyPolicyItem;
    [SerializeField] GameObject termsItem;
    [SerializeField] GameObject facebookItem;
    [SerializeField] GameObject notificationsItem;

    [SerializeField] tk2dUIScrollableArea Scroll;

    /// <summary>
    /// Runs once: hides the optional items and sets a matching content length, then after one frame
    /// deactivates the sub-dialogs and the dialog itself.
    /// </summary>
    IEnumerator Start()
    {
        googlePlayItem.SetActive(false);
        privacyPolicyItem.SetActive(false);
        termsItem.SetActive(false);
        facebookItem.SetActive(false);
        notificationsItem.SetActive(false);
        Scroll.ContentLength = 160;
        yield return null;
        instructionsDialog.gameObject.SetActive(false);
        aboutDialog.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // The handlers are subscribed only while the dialog is enabled and removed in OnDisable,
        // so a hidden dialog does not react to connection events.
        GooglePlayServices.OnConnectionSuccess += this.OnConnSuccess;
        GooglePlayServices.OnConnectionFailed += this.OnConnFailed;
        
    }

    void OnDisable()
    {
        GooglePlayServices.OnConnectionSuccess -= this.OnConnSuccess;
        GooglePlayServices.OnConnectionFailed -= this.OnConnFailed;
    }

    protected override void OnShow()
    {
        string language = LanguageManager.Instance.defaultLanguage;

        // The flag sprite is looked up using the language code as its sprite name.
        languageFlag.SetSprite(language);

        if (GooglePlayServices.getSingleton().IsConnected())
        {
            textGoogleSign.LocalizedKey = "Settings.SignOut";
        }
        else
            textGoogleSign.LocalizedKey = "Settings.SignIn";

        // A missing key defaults to 1, so notifications count as on until the player turns them
        // off.
        if (PlayerPrefs.GetInt(KEY_NOTIFICATION, 1) == 0)
        {
            toggle.IsOn = false;
        }
        else
        {
            toggle.IsOn = true;
        }

        if (FB.IsLoggedIn)
        {
            FacebookMesh.LocalizedKey = "Settings.Logout";
            //log on
        }
        else
        {
            FacebookMesh.LocalizedKey = "Setting.Login";
            //not log on
        }
    }

    void ShowLanguageDialog()
    {
        languageDialog.ShowDialog();
    }
    void ShowInstructionsDialog()
    {
        instructionsDialog.ShowDialog();
    }
    void ShowAboutDialog()
    {
        aboutDialog.ShowDialog();
    }
    void ShowPrivacyPolicy()
    {
        Application.OpenURL("http://www.gamestudio.example/pizzaninja/");
    }
    void ShowTermsOfConditions()
    {
        Application.OpenURL("http://www.gamestudio.example/pizzaninja/index.php?id=terms-of-service");
    }

    void ToogleNotifications(tk2dUIToggleButton clickedUIItem)
    {
        if (clickedUIItem.IsOn)
        {
            PlayerPrefs.SetInt(KEY_NOTIFICATION, 1);
        }
        else
        {
            // Turning notifications off also clears the existing ones before storing 0; turning
            // them on only stores 1.
            NotificationManager.DestroyAll();
            PlayerPrefs.SetInt(KEY_NOTIFICATION, 0);
        }
    }

    void ShowLogoutDialog()
    {
        // When not logged in, the same button starts the login flow from the Settings location
        // instead.
        if (FB.IsLoggedIn)
        {
            logoutDialog.ShowDialog();
        }
        else
            SocialWrapper.Login(SocialWrapper.ConnectLocation.Settings);
    }

    void GooglePlayLogin()
    {
        // Sign-out updates the label at once, while a connect attempt leaves the label unchanged
        // until OnConnSuccess or OnConnFailed fires.
        if (GooglePlayServices.getSingleton().IsConnected())
        {
            GooglePlayServices.getSingleton().SignOut();
            textGoogleSign.LocalizedKey = "Settings.SignIn";
        }
        else
            GooglePlayServices.getSingleton().Connect("Settings");
    }

    void OnConnSuccess()
    {
        textGoogleSign.LocalizedKey = "Settings.SignOut";
    }

    void OnConnFailed(int errCode)
    {
        // Every failure shows the same error dialog and resets the label to sign in.
        googleErrorDialog.ShowDialog();

        textGoogleSign.LocalizedKey = "Settings.SignIn";
    }
}
