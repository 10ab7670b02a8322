/*
 * Drives the in-game score display. Score accepts only increases, and Update moves a displayed
 * counter toward it at a rate set on each increase, refreshing the score text and clipping the
 * target bar to counter over target. A positive Target arms a one-shot OnTargetCompleted, which
 * the Score setter raises when the score reaches it. Init sets the top score and target and zeroes
 * the counters, and must run before play. Show, Hide and StartFinalAnim start coroutines that
 * move, scale and fade the target bar's parent, the whole bar and the ray sprite.
 */
using UnityEngine;
using System.Collections;

public class ScriptScorebar : MonoBehaviour
{

    public static int ScorePerItem = 10;
    [SerializeField]
    private tk2dTextMesh scoreText;
    [SerializeField]
    private tk2dTextMesh topScoreText;
    [SerializeField]
    private tk2dSprite cupSprite;

    [SerializeField]
    private tk2dTextMesh targetText;
    [SerializeField]
    private tk2dClippedSprite targetFillSprite;
	[SerializeField]
	private tk2dSprite targetStarSprite;
	[SerializeField]
	private tk2dSprite raySprite;

	private int target = 0;
	/// <summary>
	/// Armed flag for the target: Score raises OnTargetCompleted only while this is true, then
	/// clears it.
	/// </summary>
	private bool Enabled = false;

	/// <summary>
	/// Rate, in score units per real second, at which Update moves the displayed counter; zero once
	/// the counter has caught up with score.
	/// </summary>
	private float scoreIncrement = 0;
    public bool EnableStarAnim = false;

    public delegate void OnTargetCompletedEventHandler(ScriptScorebar sender);

    public event OnTargetCompletedEventHandler OnTargetCompleted;

    /// <summary>
    /// World point 80 units left of the target bar's parent and 5 units along negative z from it.
    /// </summary>
    public Vector3 TargetSpritePosition
    {
        get
        {
            //move to cup
			return targetFillSprite.transform.parent.position - Vector3.right * 80 + Vector3.back * 5;
        }
    }


    public int Target
    {
        get
        {
            return target;
        }
        // Setting a positive target arms completion; setting zero or less never disarms it, so
        // only Init or reaching the target turns it off.
        set
        {
            target = value;
            targetText.text = target.ToString();

            if (target > 0)
            {
                Enabled = true;
            }
        }
    }

    private int score = 0;

    public int Score
    {
        get
        {
            return score;
        }
        // Only increases are accepted, so setting a lower score is ignored; Init resets the field.
        set
        {
            if (value > score)
            {
                score = value;
                // The gap closes in about a third of a second: with the counter at 40 and a new
                // score of 100, the rate is (100 - 40) * 3 = 180 per second, and 60 / 180 = 0.33
                // s.
                scoreIncrement = (score - currentScore) * 3;

                // Checked only while armed, so reaching the target fires once per arming.
                if (Enabled && score >= target)
                {
                    // Disarming before the handler runs keeps a nested Score set from raising the
                    // event a second time.
                    Enabled = false;

                    if (OnTargetCompleted != null)
                    {
                        OnTargetCompleted(this);
                    }
                }
            }
        }
    }

    public void StartFinalAnim()
    {
        StartCoroutine(FinalAnim());
    }

	/// <summary>
	/// Three phases: a half-second pop of the target bar's parent, scaled to 1.3 and moved to twice
	/// its local y while the ray fades in; a hold of about 0.83 s while the ray keeps spinning;
	/// then a half-second rise to 100 units above the start while the ray fades out.
	/// </summary>
	private IEnumerator FinalAnim()
	{
		raySprite.gameObject.SetActive(true);

        Color startColor = new Color(raySprite.color.r, raySprite.color.g, raySprite.color.b, 0);
        Color finalColor = raySprite.color;

		Vector3 startPosition = targetFillSprite.transform.parent.localPosition;
		Vector3 finalPosition = new Vector3(startPosition.x, startPosition.y * 2, startPosition.z);

		// Steps by scaled frame time, so these loops slow with Time.timeScale and stall while it
		// is zero.
		for (float t = 0; t <= 1; t += 2 * Time.deltaTime)
		{
			targetFillSprite.transform.parent.localScale = myTween.easeOutBack(Vector3.one, Vector3.one * 1.3f, t);
			targetFillSprite.transform.parent.localPosition = myTween.easeOutBack(startPosition, finalPosition, t);

            raySprite.color = Color.Lerp(startColor, finalColor, t);
			// Spins the ray at 30 degrees per second of game time through all three phases.
			raySprite.transform.Rotate(0, 0, 30 * Time.deltaTime);

			yield return null;
		}
		targetFillSprite.transform.parent.localScale = Vector3.one * 1.3f;
		targetFillSprite.transform.parent.localPosition = finalPosition;
		raySprite.color = finalColor;

		for (float t = 0; t <= 1.0f; t += 1.2f * Time.deltaTime)
		{
			raySprite.transform.Rotate(0, 0, 30 * Time.deltaTime);
			yield return null;
		}

		Vector3 finalPosition2 = startPosition + Vector3.up * 100;
		for (float t = 0; t <= 1; t += 2 * Time.deltaTime)
		{
			targetFillSprite.transform.parent.localPosition = myTween.easeInBack(finalPosition, finalPosition2, t);
			
			raySprite.color = Color.Lerp(finalColor, startColor, t);
			raySprite.transform.Rotate(0, 0, 30 * Time.deltaTime);
			
			yield return null;
		}
		// The parent keeps the raised position at normal scale, and the ray is hidden again at
		// zero alpha.
		targetFillSprite.transform.parent.localScale = Vector3.one;
		targetFillSprite.transform.parent.localPosition = finalPosition2;
		raySprite.color = startColor;

		raySprite.gameObject.SetActive(false);
	}
	
    public int BonusScore { get; set; }
    public float PercOfMinScore
    {
        get
        {

            return 0;
        }
    }

    private float currentScore = 0;

    private float CurrentScore
    {
        get
        {
            return currentScore;
        }
        set
        {
            currentScore = value;

            // The text shows the counter truncated toward zero, e.g. 57.9 displays 57.
            scoreText.text = ((int)currentScore).ToString();
            // The fill width is the fraction of the target reached, e.g. a counter of 30 against a
            // target of 120 clips the bar to 0.25 of its width.
            targetFillSprite.ClipRect = new Rect(0, 0, currentScore / target, 1);
        }
    }

    private int topScore = 0;

    private int TopScore
    {
        get
        {
            return topScore;
        }
        set
        {
            topScore = value;
            topScoreText.text = topScore.ToString();
            // Places the cup left of the top-score text by the text's estimated width plus 20
            // units, so it moves aside for longer numbers.
            cupSprite.transform.localPosition = new Vector3(-topScoreText.GetEstimatedMeshBoundsForString(topScore.ToString()).size.x - 20,
                                                            cupSprite.transform.localPosition.y,
                                                            cupSprite.transform.localPosition.z);

        }
    }

    public void Init(int topScore, int target = 0)
    {
        TopScore = topScore;
        // Disarming first lets the Target setter below re-arm only for a positive target; with the
        // default 0 the bar stays disarmed and hidden.
        Enabled = false;
        Target = target;

        if (target > 0)
        {
            targetFillSprite.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            targetFillSprite.transform.parent.gameObject.SetActive(false);
        }

        BonusScore = 0;
        // Writes the field directly because the Score setter ignores values that are not higher.
        score = 0;
        // Going through the property refreshes the score text and empties the fill.
        CurrentScore = 0;
    }

    void Update()
    {
        // Skipped while paused, which also keeps the division by timeScale below from dividing by
        // zero.
        if (Time.timeScale > 0)
        {
            // Dividing deltaTime by timeScale gives unscaled seconds, so the counter runs at the
            // same real speed during slow motion.
            CurrentScore += scoreIncrement * Time.deltaTime / Time.timeScale;

            //star anim
            if (EnableStarAnim && scoreIncrement != 0)
            {
                // Pulses the star while the counter moves: it jumps to 1.25, then shrinks by 3%
                // each frame until it reaches 1, then jumps again.
                if (targetStarSprite.transform.localScale.x > 1)
                {
                    targetStarSprite.transform.localScale *= 0.97f;
                }
                else
                {
                    targetStarSprite.transform.localScale = Vector3.one * 1.25f;
                }
            }

            // Once the counter passes score in the direction it was moving, it snaps to the exact
            // score and the pulse stops.
            if ((scoreIncrement > 0 && CurrentScore > score) || (scoreIncrement < 0 && CurrentScore < score))
            {
                targetStarSprite.transform.localScale = Vector3.one;

                scoreIncrement = 0;
                CurrentScore = score;
            }
        }
    }

    public delegate void ScorebarDelegate();
    /// <summary>
    /// Plays AnimShow, then calls callback when it finishes; a null callback is skipped.
    /// </summary>
    public void Show(ScorebarDelegate callback)
    {
        StartCoroutine(AnimShow(callback));
    }

    public void Hide()
    {
        StartCoroutine(AnimHide());
    }

    private IEnumerator AnimShow(ScorebarDelegate callback)
    {
        // The target bar's parent starts at the world origin and ends at the world position it had
        // when Show was called.
        Vector3 startPosition = Vector3.zero;
        Vector3 finalPosition = targetFillSprite.transform.parent.position;

        targetFillSprite.transform.parent.gameObject.SetActive(true);
        targetFillSprite.transform.parent.position = startPosition;

        float startTime = Time.realtimeSinceStartup;

        // Grows from zero to full scale over 0.25 s of real time, so it also plays while game time
        // is paused.
        for (float t = 0; t < 1; t = 4 * (Time.realtimeSinceStartup - startTime))
        {
            targetFillSprite.transform.parent.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            yield return null;
        }
        targetFillSprite.transform.parent.localScale = Vector3.one;

        startTime = Time.realtimeSinceStartup;

        // Holds for 0.3 s of real time before the slide.
        for (float t = 0; t < 0.3f; t = Time.realtimeSinceStartup - startTime)
        {
            yield return null;
        }

        startTime = Time.realtimeSinceStartup;

        // Springs into place over about 0.71 s, since t reaches 1 when 1.4 times the elapsed time
        // does.
        for (float t = 0; t < 1; t = 1.4f * (Time.realtimeSinceStartup - startTime))
        {
            targetFillSprite.transform.parent.position = myTween.easeSpring(startPosition, finalPosition, t);

            yield return null;

        }
        targetFillSprite.transform.parent.position = finalPosition;

        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator AnimHide()
    {
        // Moves the whole scorebar, not just the target bar, from local (320, 0) up to (320, 80)
        // in about 0.45 s of real time.
        Vector3 startPosition = new Vector3(320, 0, 0);
        Vector3 finalPosition = new Vector3(320, 80, 0);

        float startTime = Time.realtimeSinceStartup;
        for (float t = 0; t < 1; t = 2.2f * (Time.realtimeSinceStartup - startTime))
        {
            transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);

            yield return null;
        }
        transform.localPosition = finalPosition;
    }
}
