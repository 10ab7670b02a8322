/*
 * Slide-in message popup that sizes its background to its text, animates in, can hide itself after
 * TimeToHide seconds, and slides back out before deactivating. The Text setter computes the slide
 * target, so Text must be set before ShowDialog.
 */
using System.Collections;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;

public class PopupDialog : MonoBehaviour {
    [SerializeField]
    private tk2dSlicedSprite bgLeft;
    [SerializeField]
    private tk2dSlicedSprite bgRight;
    [SerializeField]
    private LocalizedTextMesh localizedTextMesh;
    public int TimeToHide { get; set; }

    private Vector3 slideOnPosition;
    private Vector3 startPosition;

    public string Text {
        set {
            localizedTextMesh.ChangeText(value);
            Bounds textBounds = localizedTextMesh.GetEstimatedMeshBoundsForString(value);
            // Both halves get a width of the text's half-width plus 20 and a height of its full
            // height plus 40.
            Vector3 boundsVector = new Vector3(textBounds.extents.x + 20, textBounds.size.y + 40);
            bgLeft.dimensions = boundsVector;
            bgRight.dimensions = boundsVector;
            slideOnPosition = new Vector3(0, textBounds.size.y + 20, transform.localPosition.z);
        }
    }

    public void ShowDialog() {
        gameObject.SetActive(true);
        StartCoroutine(AnimSlideOn());
    }

    protected IEnumerator AnimSlideOn() {
        float startTime = Time.realtimeSinceStartup;
        float t = 0.0f;
        while (t < 1.0f) {
            transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
            yield return null;
            // t advances at 3.2 per real second, so the slide lasts about 0.31 s and keeps running
            // even while Time.timeScale is 0.
            t = 3.2f * (Time.realtimeSinceStartup - startTime);
        }
        // Snaps to the exact target, since the last t can go past 1.
        transform.localPosition = slideOnPosition;
        if (TimeToHide > 0) {
            StartCoroutine(WaitForAutohide());
        }
    }

    public void CloseDialog() {
        StartCoroutine(AnimSlideOff());
    }

    private IEnumerator WaitForAutohide() {
        // WaitForSeconds counts scaled time, unlike the slides.
        yield return new WaitForSeconds(TimeToHide);
        CloseDialog();
    }

    private IEnumerator AnimSlideOff() {
        float startTime = Time.realtimeSinceStartup;
        float t = 0.0f;
        while (t < 1.0f) {
            transform.localPosition = myTween.easeInBack(slideOnPosition, startPosition, t);
            yield return null;
            t = 4.4f * (Time.realtimeSinceStartup - startTime);
        }
        transform.localPosition = startPosition;
        gameObject.SetActive(false);
    }
}
