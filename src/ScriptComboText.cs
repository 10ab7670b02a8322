/*
 * Shows a score bonus and, when an extra bonus above zero is set, pops in a second text once the
 * base text reaches Showed. The subscription works because the state sequence starts in Start,
 * which runs after the creator has set this property.
 */
using UnityEngine;
using System.Collections;

public class ScriptComboText : ScriptText
{
    [SerializeField]
    Combinedtk2dTextMesh socreBonusText;
    [SerializeField]
    Combinedtk2dTextMesh extraBonusText;

    public int ScoreBonus
    {
        set
        {
            socreBonusText.Text = "+" + value;
        }
    }

    public int ExtraBonus
    {
        set
        {
            if (value > 0)
            {
                OnStateChanged += OnTextStatusChanged;

                extraBonusText.Text = "+" + value;

            }
        }
    }

    void OnTextStatusChanged(ScriptText sender)
    {
        if (sender.CurrentState == State.Showed)
        {
            StartCoroutine(AnimExtraBonusText());
        }
    }

    IEnumerator AnimExtraBonusText()
    {
        extraBonusText.gameObject.SetActive(true);

        float startTime = Time.realtimeSinceStartup;

        // t reaches 1 after 0.25 s of real time, so the pop also plays while game time is paused.
        for (float t = 0; t < 1; t = 4 * (Time.realtimeSinceStartup - startTime))
        {
            extraBonusText.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);

            yield return null;
        }
        extraBonusText.transform.localScale = Vector3.one;
    }
}
