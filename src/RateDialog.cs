/*
 * Rate prompt that opens the store page, stores that rating was chosen, and hides itself when the
 * app resumes.
 */
using UnityEngine;

public class RateDialog : Dialog 
{
    bool isRateClicked = false;

    void OnButtonRateClicked()
    {
        isRateClicked = true;
        PlayerPrefs.SetInt("rtecn", 0);
        Application.OpenURL("market://details?id=YOUR_APP_PACKAGE_ID");
    }

    void OnButtonNotNowClicked()
    {
        ResultState = Dialog.Result.Close;
    }

    static public bool CanRate()
    {
        // The key defaults to 1, so CanRate stays true until the rate button stores 0.
        return (PlayerPrefs.GetInt("rtecn", 1) == 1) ? true : false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && isRateClicked)
        {
            HideDialog();
        }
    }
}
