/*
 * Shows the bonus score prefixed with a plus sign and slides the panel in and out along x between
 * 200 and 20. The slides are timed in real seconds, so game time scale does not affect them. Show
 * activates the object before sliding in, and Hide deactivates it only after sliding out.
 */
using System.Collections;
using UnityEngine;

public class ScriptBonusDoublePanel : MonoBehaviour
{
    [SerializeField]
    private Combinedtk2dTextMesh doubleScoreText;

    private int score;

    public int Score
    {
        get
        {
            return this.score;
        }

        set
        {
            this.score = value;
            // For example, a score of 150 shows as +150.
            this.doubleScoreText.Text = "+" + this.score;
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        StartCoroutine(AnimShow());
    }

    public void Hide()
    {
        StartCoroutine(AnimHide());
    }

    private IEnumerator AnimShow()
    {
        Vector3 startPosition = new Vector3(200f, -100f, 0f);
        Vector3 finalPosition = new Vector3(20f, -100f, 0f);

        float startTime = Time.realtimeSinceStartup;
        // t is real seconds since the start, so the slide lasts one second. The final assignment
        // snaps to the exact end position.
        for (float t = 0f; t < 1f; t = 1f * (Time.realtimeSinceStartup - startTime))
        {
            this.transform.localPosition = myTween.easeSpring(startPosition,
                                                              finalPosition,
                                                              t);
            yield return null;
        }
        this.transform.localPosition = finalPosition;
    }

    private IEnumerator AnimHide()
    {
        Vector3 startPosition = new Vector3(20f, -100f, 0f);
        Vector3 finalPosition = new Vector3(200f, -100f, 0f);

        float startTime = Time.realtimeSinceStartup;
        for (float t = 0f; t < 1f; t = 1f * (Time.realtimeSinceStartup - startTime))
        {
            this.transform.localPosition = myTween.easeInBack(startPosition,
                                                              finalPosition,
                                                              t);
            yield return null;
        }
        this.transform.localPosition = finalPosition;
        // Deactivation waits until the slide ends, so the panel stays visible while leaving.
        this.gameObject.SetActive(false);
    }
}
