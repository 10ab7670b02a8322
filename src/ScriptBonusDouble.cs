/*
 * Runs a timed double-score bonus each time the object is enabled. It shows the score panel and
 * fades its material in. It then waits for the sword's Double feature duration or an early Finish
 * call. After that it hides the panel, fades out, spawns a text carrying the collected score,
 * raises OnFinish and disables itself.
 */
using System.Collections;
using UnityEngine;

public class ScriptBonusDouble : MonoBehaviour
{
    public delegate void OnFinishEventHandler(object sender);
    public event OnFinishEventHandler OnFinish;

    [SerializeField]
    private ScriptBonusDoublePanel doubleScorePanel;
    [SerializeField]
    private ScriptDoubleText doubleFinalTextPrefab;

    private bool finish = false;

    public int Score
    {
        get
        {
            return this.doubleScorePanel.Score;
        }

        set
        {
            this.doubleScorePanel.Score = value;
        }
    }

    private void OnEnable()
    {
        // These are reset on every enable so each run starts at zero and ends early only after a
        // fresh Finish call.
        this.Score = 0;
        this.finish = false;
        StartCoroutine(StartBonusDouble());
    }

    private void OnDisable()
    {
        this.doubleScorePanel.gameObject.SetActive(false);
    }

    public void Finish()
    {
        this.finish = true;
    }

    private IEnumerator StartBonusDouble()
    {
        this.doubleScorePanel.Show();

        Color startColor = new Color(
            this.GetComponent<Renderer>().material.color.r,
            this.GetComponent<Renderer>().material.color.g,
            this.GetComponent<Renderer>().material.color.b,
            0f);
        Color finalColor = new Color(
            this.GetComponent<Renderer>().material.color.r,
            this.GetComponent<Renderer>().material.color.g,
            this.GetComponent<Renderer>().material.color.b,
            .35f);
        // Fades alpha from 0 to 0.35 over about one second of game time.
        for (float t = 0; t < 1f; t += Common.deltaGameTime)
        {
            this.GetComponent<Renderer>().material.color = Color.Lerp(startColor, finalColor, t);
            yield return null;
        }

        float duration = 0f;
        // Without the Double feature the duration stays 0, so the wait ends at once.
        if (SwordController.GetSword().HasFeature(SwordController.Type.Double))
        {
            duration = SwordController.GetSword()
                                      .GetFeature(SwordController.Type.Double)
                                      .GetFloatValue(-1);
        }

        for (float t = 0; t < duration; t += Common.deltaGameTime)
        {
            // Finish only shortens the wait; the hide and fade-out still run.
            if (this.finish)
                break;
            yield return null;
        }

        this.doubleScorePanel.Hide();

        for (float t = 0; t < 1f; t += Common.deltaGameTime)
        {
            this.GetComponent<Renderer>().material.color = Color.Lerp(finalColor, startColor, t);
            yield return null;
        }

        ScriptDoubleText text = Instantiate(this.doubleFinalTextPrefab);
        // The spawned text receives the score collected during this run.
        text.ScoreBonus = this.Score;

        if (this.OnFinish != null)
        {
            OnFinish(this);
        }
        this.gameObject.SetActive(false);
    }
}
