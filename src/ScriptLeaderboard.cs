/*
 * Slides a leaderboard button into view at a given x and back out, and shows a notification badge
 * when a saved preference flag is set. Show reads the flag once and picks between the two icon
 * objects. If the flag is set, Show also shrinks the badge to zero so AnimShow can grow it after
 * the slide ends. Hide slides the button down to y -40 and deactivates it.
 */
using System.Collections;
using UnityEngine;

public class ScriptLeaderboard : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key. Only the value 1 counts as set, and a missing key reads as 0.
    /// </summary>
    public const string  KEY_NOTIFICATION    = "not_leaderboard";

    private float   xPos;

    [SerializeField]
    private GameObject  IconOn;
    [SerializeField]
    private GameObject  IconOff;
    [SerializeField]
    private GameObject  IconNotification;

    /// <summary>
    /// Set by Show and read at the end of AnimShow to decide whether the badge grows.
    /// </summary>
    bool                bShowNotification;

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(AnimHide());
        }
        
    }

    public void Show(float xPos)
    {
        this.xPos = xPos;
        gameObject.SetActive(true);
        gameObject.transform.localPosition = new Vector3(xPos, transform.localPosition.y, transform.localPosition.z);
        if (PlayerPrefs.GetInt(KEY_NOTIFICATION, 0) == 1)
        {
            bShowNotification = true;
            IconOn.gameObject.SetActive(true);
            IconOff.gameObject.SetActive(false);
            IconNotification.transform.localScale = Vector3.zero;
        }
        else
        {
            bShowNotification = false;
            IconOn.gameObject.SetActive(false);
            IconOff.gameObject.SetActive(true);
        }

        StartCoroutine(AnimShow());
    }

    private IEnumerator AnimShow()
    {
        Vector3 StartPosition = transform.localPosition;
        for (float t = 0; t < 1; t += Time.deltaTime * 2.8f)
        {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, 40f, transform.localPosition.z), t);
            yield return null;
        }

        transform.localPosition = new Vector3(xPos, 40f, transform.localPosition.z);

        if (bShowNotification)
        {
            // The badge grows from zero to full size in about 1/3 s, after the slide has settled.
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
        // The exact final height is set here, since the loop leaves off just before t reaches 1.
        transform.localPosition = new Vector3(xPos, -40f, transform.localPosition.z);
        gameObject.SetActive(false);
    }

}
