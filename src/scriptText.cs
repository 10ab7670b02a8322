/*
 * Base for floating texts that play out once. Start launches a coroutine that shows the object
 * with the chosen animation, holds it for delay seconds, hides it with the hide animation and then
 * destroys the GameObject. Each step moves CurrentState through Showing, Showed, Hiding and Hided,
 * and OnStateChanged reports each change; subclasses and owners use it to act at a given step, and
 * they must subscribe before Start runs to see Showing. Show and hide animations scale the object,
 * fade every child tk2dTextMesh or move the object, using the durations, offsets and movePosition
 * set on the component.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization.Editor;

public class ScriptText : MonoBehaviour
{
    public enum State
    {
        Hided,
        Showing,
        Showed,
        Hiding,
    };

    public enum Animation
    {
        None,
        Scale,
        Fade,
        FadeAndMoveUp,
        MoveTo,
    };

    public delegate void OnStatusChangedEventHandler(ScriptText sender);

    public event OnStatusChangedEventHandler OnStateChanged;

    private State currentState = State.Hided;
    public State CurrentState
    {
        get
        {
            return currentState;
        }

        // Private, so only the show and hide sequence advances the state; assigning the current
        // value again raises nothing.
        private set
        {

            if (currentState != value)
            {
                currentState = value;

                if (OnStateChanged != null)
                {
                    OnStateChanged(this);
                }
            }
        }
    }

    [SerializeField]
    private Animation showAnim = Animation.None;
    [SerializeField]
    private float showDuration = 0;
    [SerializeField]
    private float showAnimOffset = 0;

    [SerializeField]
    private Animation hideAnim = Animation.None;
    [SerializeField]
    private float hideDuration = 0;
    [SerializeField]
    private float hideAnimOffset = 0;
    /// <summary>
    /// World x and y that a MoveTo show starts from and a MoveTo hide ends at; z is kept from the
    /// current position.
    /// </summary>
    [SerializeField]
    private Vector2 movePosition = Vector2.zero;

    /// <summary>
    /// Seconds of real time the text stays in the Showed state before hiding begins.
    /// </summary>
    [SerializeField]
    private float delay = 0;

    [SerializeField]
    private LocalizedTextMesh textMesh;

    public Vector2 MovePosition
    {
        get
        {
            return movePosition;
        }
        set
        {
            movePosition = value;
        }
    }

    public string Text
    {
        set
        {
            textMesh.ChangeText(value);
        }
    }
    public string LocalizedKey
    {
        set
        {
            textMesh.LocalizedKey = value;
        }
    }

	/// <summary>
	/// Unity calls Start before the object's first update, after the code that instantiated it has
	/// finished, so setup done right after Instantiate is in place when the sequence starts.
	/// </summary>
	void Start ()
    {
        StartCoroutine(ShowAnim());
	}

    private IEnumerator ShowAnim()
    {
        CurrentState = State.Showing;
        switch (showAnim)
        {
            case Animation.None:
                break;
            case Animation.Scale:
                yield return StartCoroutine(ScaleInAnim());
                break;
            case Animation.Fade:
                yield return StartCoroutine(FadeInAnim());
                break;
            case Animation.FadeAndMoveUp:
                // The fade runs alongside and is not awaited; only the move is, and both use
                // showDuration, so they end together.
                StartCoroutine(FadeInAnim());
                yield return StartCoroutine(MoveUpInAnim());
                break;
            case Animation.MoveTo:
                yield return StartCoroutine(MoveFromAnim());
                break;
        }

        CurrentState = State.Showed;

        //delay
        float startTime = Time.realtimeSinceStartup;
        // Waits delay seconds of real time; with delay 0 the loop body never runs and hiding
        // starts in the same frame.
        for (float t = 0; t < delay; t = Time.realtimeSinceStartup - startTime)
        {
            yield return null;
        }

        CurrentState = State.Hiding;

        //hide animation
        switch (hideAnim)
        {
            case Animation.None:
                break;
            case Animation.Scale:
                yield return StartCoroutine(ScaleOutAnim());
                break;
            case Animation.Fade:
                yield return StartCoroutine(FadeOutAnim());
                break;
            case Animation.FadeAndMoveUp:
                // As when showing, the fade is not awaited; both use hideDuration.
                StartCoroutine(FadeOutAnim());
                yield return StartCoroutine(MoveUpOutAnim());
                break;
            case Animation.MoveTo:
                yield return StartCoroutine(MoveToAnim());
                break;
        }

        // Hided is reported before Destroy, so handlers still get a live sender.
        CurrentState = State.Hided;

        Destroy(gameObject);

        yield break;
    }

    private IEnumerator ScaleInAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        // t is elapsed real time over showDuration, e.g. 0.15 s into a 0.3 s duration gives 0.5;
        // with showDuration 0, t is no longer below 1 on the next frame, so the loop ends after
        // one frame.
        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - startTime) / showDuration)
        {
            transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);

            yield return null;
        }

        // Sets the exact end scale, since the last frame's t is usually short of 1.
        transform.localScale = Vector3.one;

        yield break;
    }

    private IEnumerator ScaleOutAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - startTime) / hideDuration)
        {
            transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);

            yield return null;
        }

        transform.localScale = Vector3.zero;

        yield break;
    }

    private IEnumerator FadeInAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        // Collects the tk2dTextMesh components on this object and its active children at call
        // time; meshes activated later are not faded.
        tk2dTextMesh[] textmesh = GetComponentsInChildren<tk2dTextMesh>();
        Color[] textStartColors = new Color[textmesh.Length];
        Color[] textFinalColors = new Color[textmesh.Length];

        for (int i = 0; i < textStartColors.Length; i++)
        {
            // Keeps each mesh's RGB and drives only alpha, from 0 to 1, so any preset alpha ends
            // as full opacity.
            textStartColors[i] = new Color(textmesh[i].color.r, textmesh[i].color.g, textmesh[i].color.b, 0);
            textFinalColors[i] = new Color(textmesh[i].color.r, textmesh[i].color.g, textmesh[i].color.b, 1);
        }

        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - startTime) / showDuration)
        {
            for (int i = 0; i < textmesh.Length; i++)
            {
                textmesh[i].color = Color.Lerp(textStartColors[i], textFinalColors[i], t);
            }

            yield return null;
        }

        for (int i = 0; i < textmesh.Length; i++)
        {
            textmesh[i].color = textFinalColors[i];
        }

        yield break;
    }

    private IEnumerator FadeOutAnim()
    {
        tk2dTextMesh[] textmesh = GetComponentsInChildren<tk2dTextMesh>();

        Color[] textStartColors = new Color[textmesh.Length];
        Color[] textFinalColors = new Color[textmesh.Length];

        for (int i = 0; i < textStartColors.Length; i++)
        {
            textStartColors[i] = new Color(textmesh[i].color.r, textmesh[i].color.g, textmesh[i].color.b, 1);
            textFinalColors[i] = new Color(textmesh[i].color.r, textmesh[i].color.g, textmesh[i].color.b, 0);
        }

        // Unlike the show loops, this one adds scaled frame time, so the fade-out follows
        // Time.timeScale.
        for (float t = 0; t < 1; t += Time.deltaTime / hideDuration)
        {
            
            for (int i = 0; i < textmesh.Length; i++)
            {
                textmesh[i].color = Color.Lerp(textStartColors[i], textFinalColors[i], t);
            }

            yield return null;
        }

        for (int i = 0; i < textmesh.Length; i++)
        {
            textmesh[i].color = textFinalColors[i];
        }

        yield break;
    }

    private IEnumerator MoveUpInAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        // Starts showAnimOffset units below the current world position and rises back to it.
        Vector3 startPosition = transform.position - Vector3.up * showAnimOffset;
        Vector3 finalPosition = transform.position;

        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - startTime) / showDuration)
        {
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);

            yield return null;
        }

        transform.position = finalPosition;

        yield break;
    }

    private IEnumerator MoveUpOutAnim()
    {
        Vector3 startPosition = transform.position;
        // Rises hideAnimOffset units above where the hide begins.
        Vector3 finalPosition = transform.position + Vector3.up * hideAnimOffset;

        for (float t = 0; t < 1; t += Time.deltaTime / hideDuration)
        {
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);

            yield return null;
        }

        transform.position = finalPosition;

        yield break;
    }

    private IEnumerator MoveFromAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        Vector3 finalPosition = transform.position;
        // Flies in from movePosition while growing from zero to full scale.
        Vector3 startPosition = new Vector3(movePosition.x, movePosition.y, transform.position.z);

        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup-startTime) / showDuration)
        {
            transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);

            yield return null;
        }

        transform.localScale = Vector3.one;
        transform.position = finalPosition;

        yield break;
    }

    private IEnumerator MoveToAnim()
    {
        float startTime = Time.realtimeSinceStartup;

        Vector3 startPosition = transform.position;
        // Flies to movePosition while shrinking to zero.
        Vector3 finalPosition = new Vector3(movePosition.x, movePosition.y, transform.position.z);

        for (float t = 0; t < 1; t = (Time.realtimeSinceStartup - startTime) / hideDuration)
        {
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);

            yield return null;
        }

        transform.localScale = Vector3.zero;
        transform.position = finalPosition;

        yield break;
    }
}
