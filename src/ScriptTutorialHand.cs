/*
 * Loops a touch gesture animation on the hand sprite this component is attached to, using
 * touchRing as the tap effect. Start hides the ring and launches the coroutine, which repeats
 * until the object is disabled or destroyed. Each pass moves the hand up and fades it in, expands
 * and fades the ring, slides the hand sideways, then fades it out. Timing uses
 * Common.realDeltaTime for every step.
 */
using UnityEngine;
using System.Collections;

public class ScriptTutorialHand : MonoBehaviour {

    [SerializeField]
    tk2dSprite touchRing;

	void Start () {
        touchRing.gameObject.SetActive(false);
        StartCoroutine(AnimTutorial1()); 
	}

    /// <summary>
    /// Waypoints are taken once from the position at the coroutine's start, so the path stays fixed
    /// across passes. Start is 200 below that point, ready is 70 left and 50 below, and final is
    /// 185 right and 115 below, with z forced to 0.
    /// </summary>
    IEnumerator AnimTutorial1()
    {
        tk2dSprite handSprite = GetComponent<tk2dSprite>();
        Color handStartColor = new Color(handSprite.color.r, handSprite.color.g, handSprite.color.b, 0);
        Color handFinalColor = new Color(handSprite.color.r, handSprite.color.g, handSprite.color.b, 1);

        Vector3 startPosition =  new Vector3(transform.localPosition.x, transform.localPosition.y - 200, 0f);
        Vector3 readyPosition = new Vector3(transform.localPosition.x - 70, transform.localPosition.y - 50, 0f);
        Vector3 finalPosition = new Vector3(transform.localPosition.x + 185, transform.localPosition.y - 115, 0f);

        Color ringStartColor = new Color(touchRing.color.r, touchRing.color.g, touchRing.color.b, 1);
        Color ringFinalColor = new Color(touchRing.color.r, touchRing.color.g, touchRing.color.b, 0);

        // Per pass: about 0.7 s rising and fading in, a third of a second of ring pulse, about
        // 0.55 s sliding, and about 0.7 s fading out. The next pass then jumps back to
        // startPosition.
        while (true)
        {
            for (float t = 0; t < 1; t += 1.4f * Common.realDeltaTime)
            {
                transform.localPosition = Vector3.Lerp(startPosition, readyPosition, t);
                handSprite.color = Color.Lerp( handStartColor, handFinalColor, t);
                yield return null;
            }
            // Each loop stops before t reaches 1, so end values are set explicitly after it.
            transform.localPosition = readyPosition;
            handSprite.color = handFinalColor;

            touchRing.gameObject.SetActive(true);
            for (float t = 0; t < 1; t += 3f * Common.realDeltaTime)
            {
                touchRing.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
                touchRing.color = Color.Lerp(ringStartColor, ringFinalColor, t);
                yield return null;
            }
            touchRing.transform.localScale = Vector3.one;
            touchRing.color = ringFinalColor;
            touchRing.gameObject.SetActive(false);

            for (float t = 0; t < 1; t += 1.8f * Common.realDeltaTime)
            {
                transform.localPosition = Vector3.Lerp(readyPosition, finalPosition, t);
                yield return null;
            }
            transform.localPosition = finalPosition;

            for (float t = 0; t < 1; t += 1.4f * Common.realDeltaTime)
            {
                handSprite.color = Color.Lerp(handFinalColor, handStartColor, t);
                yield return null;
            }
            handSprite.color = handStartColor;
        }
    }
}
