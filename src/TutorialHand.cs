/*
 * Animates a tutorial hand sprite that taps near a screen position over and over and can glide to
 * a new one. Show computes StartPos from the target and the hand's renderer size, then starts
 * AnimHand. AnimHand loops through a fade-in approach, an expanding ring and a pause until move is
 * set. MoveTo sets move, then fades the hand in, slides it and fades it out, and finally clears
 * move and restarts AnimHand from the new spot. All timing uses Common.realDeltaTime, and Hide and
 * HideToAlpha stop every running coroutine.
 */
using System.Collections;
using UnityEngine;

public class TutorialHand : MonoBehaviour {
    [SerializeField]
    private tk2dSprite SpriteHand;

    [SerializeField]
    private tk2dSprite touchRing;

    /// <summary>
    /// Start of each tap cycle. Without Reverse, the hand moves 10 left and 50 up from here to tap.
    /// </summary>
    private Vector3 StartPos;

    /// <summary>
    /// Makes the tap approach move downward instead of upward.
    /// </summary>
    private bool Reverse;

    /// <summary>
    /// Ends the AnimHand loop. It is checked only between full cycles, so a cycle already under way
    /// finishes first.
    /// </summary>
    private bool move;
    private Vector3 movePos;

    void Start() {

    }

    public void Show(Vector3 Position, bool Reverse = false) {
        gameObject.SetActive(true);
        this.Reverse = Reverse;
        // Clearing move lets the AnimHand loop run again; a loop already running is stopped here.
        move = false;
        StopAllCoroutines();

        // Example: Position (100, 200) with hand bounds 40 by 60 gives StartPos (130, 120, -149),
        // and without Reverse the tap lands at (120, 170).
        StartPos = new Vector3(Position.x + 10f + SpriteHand.GetComponent<Renderer>().bounds.size.x / 2f,
                               Position.y - 50f - SpriteHand.GetComponent<Renderer>().bounds.size.y / 2f,
                               -149);

        StartCoroutine(AnimHand());
    }

    public void MoveTo(Vector3 position) {
        movePos = new Vector3(position.x + SpriteHand.GetComponent<Renderer>().bounds.size.x / 2f,
                               position.y - SpriteHand.GetComponent<Renderer>().bounds.size.y / 2f,
                               -149);
        move = true;
        // startPos undoes the 10 and 50 offsets to get the current tap spot. StartPos is moved by
        // the same offsets around movePos so the restarted loop taps there.
        Vector3 startPos = new Vector3(StartPos.x-10f, StartPos.y+50f, -149);
        StartPos = new Vector3(movePos.x + 10f, movePos.y - 50f, -149);

        StartCoroutine(AnimMove(startPos, movePos));
    }

    public void Hide() {
        gameObject.SetActive(false);
        StopAllCoroutines();
        move = false;
    }

    public void HideToAlpha() {
        StopAllCoroutines();
        StartCoroutine(AnimAlpha());
    }

    private IEnumerator AnimAlpha() {
        Color handStartColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, SpriteHand.color.a);
        Color handFinalColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 0f);

        // Fades from the current alpha to zero in about 0.28 s. The object stays active, and the
        // ring and position are left as they are.
        for (float t = 0; t < 1; t += Common.realDeltaTime * 3.6f) {
            SpriteHand.color = Color.Lerp(handStartColor, handFinalColor, t);
            yield return null;
        }
    }

    private IEnumerator AnimMove(Vector3 startPos, Vector3 endpos) {
        Color handStartColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 0f);
        Color handFinalColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 1f);

        for (float t = 0; t < 1; t += Common.realDeltaTime * 3.6f) {
            SpriteHand.color = Color.Lerp(handStartColor, handFinalColor, t);
            yield return null;
        }
        
        // The glide and the fade-out each take about 0.83 s at rate 1.2.
        for (float t = 0; t < 1; t += Common.realDeltaTime*1.2f) {
            transform.localPosition = Vector3.Lerp(startPos, endpos, t);
            yield return null;
        }

        handStartColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 1f);
        handFinalColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 0f);

        for (float t = 0; t < 1; t += Common.realDeltaTime * 1.2f) {
            SpriteHand.color = Color.Lerp(handStartColor, handFinalColor, t);
            yield return null;
        }

        // This is the same offset Show applies, so without Reverse the restarted AnimHand taps at
        // endpos.
        StartPos = new Vector3(endpos.x + 10f, endpos.y - 50f, -149);
        yield return null;
        move = false;
        StartCoroutine(AnimHand());
    }

    private IEnumerator AnimHand() {
        Vector3 startPosition;
        Vector3 readyPosition = Vector3.zero;
        Color handStartColor;
        Color handFinalColor;
        Color ringStartColor;
        Color ringFinalColor;
        while (!move) {
            touchRing.gameObject.SetActive(false);
            handStartColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 0f);
            handFinalColor = new Color(SpriteHand.color.r, SpriteHand.color.g, SpriteHand.color.b, 1f);
            startPosition = StartPos;
            if (!Reverse) {
                readyPosition = new Vector3(StartPos.x - 10f, StartPos.y + 50f, -149);
            }
            else {
                readyPosition = new Vector3(StartPos.x - 10f, StartPos.y - 50f, -149);
            }

            ringStartColor = new Color(touchRing.color.r, touchRing.color.g, touchRing.color.b, 1f);
            ringFinalColor = new Color(touchRing.color.r, touchRing.color.g, touchRing.color.b, 0f);

            // Approach and fade-in together take about 0.83 s, and the ring then grows and fades
            // in about 1/3 s.
            for (float t = 0; t < 1; t += Common.realDeltaTime*1.2f) {
                transform.localPosition = Vector3.Lerp(startPosition, readyPosition, t);
                SpriteHand.color = Color.Lerp(handStartColor, handFinalColor, t);
                yield return null;
            }
            transform.localPosition = readyPosition;
            SpriteHand.color = handFinalColor;
            touchRing.gameObject.SetActive(true);
            for (float t = 0; t < 1; t += Common.realDeltaTime*3f) {
                touchRing.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
                touchRing.color = Color.Lerp(ringStartColor, ringFinalColor, t);
                yield return null;
            }

            touchRing.transform.localScale = Vector3.one;
            touchRing.color = ringFinalColor;
            // This pause uses real time too, so the loop sees move while Time.timeScale is zero.
            for (float t = 0; t < 0.40f; t += Common.realDeltaTime) {
                yield return null;
            }

            touchRing.gameObject.SetActive(false);
        }
    }
}
