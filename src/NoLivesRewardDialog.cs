/*
 * Reward panel shown after a video. Its slide-in coroutine activates it and eases it down to the
 * origin. StartReward then grants a life from the heart's position and starts the heart pulse, and
 * the panel's button saves player data and closes the parent lives dialog.
 */
using UnityEngine;
using System.Collections;

public class NoLivesRewardDialog : MonoBehaviour
{
    [SerializeField]
    tk2dSprite SpriteHearth;

    [SerializeField]
    NoLivesDialog noLivesDialog;

    public void StartReward()
    {
        PlayerData.AddLife(SpriteHearth.transform.position);
        StartCoroutine(AnimLiveSprite());
    }

    void OnButtonPressed()
    {
        PlayerData.Save();
        noLivesDialog.CloseDialog();
    }

    IEnumerator AnimLiveSprite()
    {
        while (gameObject.activeInHierarchy)
        {
            for (float t = 0; t <= 1; t += 0.8f * Time.deltaTime)
            {
                SpriteHearth.transform.localScale = myTween.easePulse(Vector3.one, 0.2f, t);
                yield return null;
            }
        }
    }

    public IEnumerator AnimSlideOn()
    {
        // Activated first so the panel is visible while it slides in.
        gameObject.SetActive(true);
        Vector3 slideOnPosition = Vector3.zero;

        Vector3 startPosition = new Vector3(0, 960, 0);

        float deltaTime = 0;
        float startTime = Time.realtimeSinceStartup;

        // Same timing as the lives panel: t is 3.2 times real seconds elapsed, about 0.31 s in
        // total.
        for (float t = 0; t < 1; t = 3.2f * deltaTime)
        {
            transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
            yield return null;

            deltaTime = (Time.realtimeSinceStartup - startTime);
        }
        transform.localPosition = slideOnPosition;
    }

    public IEnumerator AnimSlideOff()
    {
        Vector3 slideOnPosition = new Vector3(0, 960, 0);

        Vector3 startPosition = Vector3.zero;

        float deltaTime = 0;
        float startTime = Time.realtimeSinceStartup;

        for (float t = 0; t < 1; t = 3.2f * deltaTime)
        {
            transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
            yield return null;

            deltaTime = (Time.realtimeSinceStartup - startTime);
        }
        transform.localPosition = slideOnPosition;
        // Deactivated once it rests 960 units up.
        gameObject.SetActive(false);
    }
}
