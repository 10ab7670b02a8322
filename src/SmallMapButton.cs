/*
 * Slides a map button in at a given x and out again, with an optional notification badge set up
 * per instance. When IsNotificationIcon is set, Show reads the PlayerPrefs key in KEY_NOTIFICATION
 * and chooses between IconOn with a badge and IconOff. Otherwise it always shows IconOff and never
 * the badge. AnimShow slides to y 40 and then grows the badge if chosen; AnimHide slides to y -40
 * and deactivates the button.
 */
using System.Collections;
using UnityEngine;

public class SmallMapButton : MonoBehaviour
{
    private float   xPos;

    [SerializeField]
    private GameObject  IconOn;
    /// <summary>
    /// When false, KEY_NOTIFICATION and IconNotification are not read.
    /// </summary>
    [SerializeField]
    private bool       IsNotificationIcon;
    [SerializeField]
    private GameObject  IconOff;
    [SerializeField]
    private GameObject  IconNotification;
    /// <summary>
    /// Set per instance in the inspector; a stored value of 1 under this key turns the badge on.
    /// </summary>
    [SerializeField]
    public string KEY_NOTIFICATION;

    bool                bShowNotification;

    public void Show(float xPos)
    {
        this.xPos = xPos;
        gameObject.SetActive(true);
        gameObject.transform.localPosition = new Vector3(xPos, transform.localPosition.y, transform.localPosition.z);

        if (IsNotificationIcon)
        {
            if (PlayerPrefs.GetInt(KEY_NOTIFICATION, 0) == 1)
            {
                bShowNotification = true;
                IconOn.gameObject.SetActive(true);
                IconOff.gameObject.SetActive(false);
                // Zero scale hides the badge during the slide, and AnimShow grows it to full size
                // afterwards.
                IconNotification.transform.localScale = Vector3.zero;
            }
            else
            {
                bShowNotification = false;
                IconOn.gameObject.SetActive(false);
                IconOff.gameObject.SetActive(true);
            }
        }
        else
        {
            bShowNotification = false;
            // IconOn is null-checked only on this path, so a button without notifications may have
            // no IconOn assigned.
            if (IconOn != null)
            {
                IconOn.gameObject.SetActive(false);
            }

            IconOff.gameObject.SetActive(true);
        }

        // The badge pop in AnimShow runs only if one of the branches above set bShowNotification.
        // A hide still running is stopped so it cannot switch the button off.
        StopAllCoroutines();
        StartCoroutine(AnimShow());
    }

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(AnimHide());
        }
        
    }

    private IEnumerator AnimShow()
    {
        Vector3 StartPosition = transform.localPosition;
        for (float t = 0; t < 1; t += Time.deltaTime * 2.8f)
        {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, 40f, transform.localPosition.z), t);
            yield return null;
        }

        // Set exactly here, as the loop ends just before t reaches 1.
        transform.localPosition = new Vector3(xPos, 40f, transform.localPosition.z);

        if (bShowNotification)
        {
            for (float t = 0; t < 1; t += Time.deltaTime * 3f)
            {
                IconNotification.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
                yield return null;
            }
            IconNotification.transform.localScale = Vector3.one;
        }
    }

    private IEnumerator AnimHide()
    {
        Vector3 StartPosition = transform.localPosition;
        for (float t = 0; t < 1; t += Time.deltaTime * 2.8f)
        {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, -40f, transform.localPosition.z), t);
            yield return null;
        }
        transform.localPosition = new Vector3(xPos, -40f, transform.localPosition.z);
        gameObject.SetActive(false);
    }
}
