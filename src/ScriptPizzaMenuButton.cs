/*
 * Slides a pizza menu button in at a given x and out again, with a notification badge driven by a
 * saved preference flag. Show reads the flag, toggles the two icon objects and primes the badge at
 * zero scale. AnimShow slides the button to y 40 and then, if the flag is set, grows the badge.
 * Hide slides the button to y -40 and deactivates it, and Show cancels a hide still running.
 */
using System.Collections;
using UnityEngine;

public class ScriptPizzaMenuButton : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key read by Show. Only the stored value 1 turns the badge on, and a missing key
    /// reads as 0.
    /// </summary>
    public const string KEY_NOTIFICATION = "not_pizzanmeu";

    [SerializeField]
    private PizzaMenuDialog DialogPizzaMenu;

    [SerializeField]
    private GameObject  IconOn;
    [SerializeField]
    private GameObject  IconOff;
    [SerializeField]
    private GameObject  IconNotification;

    private float       xPos;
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
            // Zero scale keeps the badge invisible during the slide so it can pop in afterwards.
            IconNotification.transform.localScale = Vector3.zero;
        }
        else
        {
            bShowNotification = false;
            IconOn.gameObject.SetActive(false);
            IconOff.gameObject.SetActive(true);
        }

        // The slide starts from the current y, so a button caught mid-hide springs back from where
        // it is; the hide is stopped so it cannot switch the button off.
        StopAllCoroutines();
        StartCoroutine(AnimShow());
    }

    private IEnumerator AnimShow()
    {
        Vector3 StartPosition = transform.localPosition;
        // At 2.8 per second of frame time, the slide lasts about 0.36 s.
        for (float t = 0; t < 1; t += Time.deltaTime * 2.8f)
        {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, 40f, transform.localPosition.z), t);
            yield return null;
        }

        transform.localPosition = new Vector3(xPos, 40f, transform.localPosition.z);

        if (bShowNotification)
        {
            // The badge scale runs from zero to one in about 1/3 s, at rate 3.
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
