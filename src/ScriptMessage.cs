/*
 * Shows a message button labelled with the count of PlayerData.ReceivedRequests, and slides it in
 * and out like the other bottom buttons. Start hides it when there are no requests. Afterwards
 * Update keeps the label in step with the count each frame and deactivates the button once the
 * count reaches zero. Show and Hide animate only while requests exist.
 */
using System.Collections;
using UnityEngine;

public class ScriptMessage : MonoBehaviour
{
    [SerializeField]
    private MessageDialog   DialogMessage;
    [SerializeField]
    private EasyFontTextMesh    countText;

    private float xPos;
    
    void Start() {
        if (PlayerData.ReceivedRequests.Count < 1) {
            gameObject.SetActive(false);
            return;
        }
        countText.Text = PlayerData.ReceivedRequests.Count.ToString();
    }

    void Update() {
        UpdateMessageIcon();
    }

    private void UpdateMessageIcon() {
        if (PlayerData.ReceivedRequests.Count > 0) {
            // Comparing strings first means the text is reassigned only when the count changes,
            // for example from 3 to 2.
            if (!countText.Text.Equals(PlayerData.ReceivedRequests.Count.ToString())) {
                countText.Text = PlayerData.ReceivedRequests.Count.ToString();
            }
        }
        else {
            gameObject.SetActive(false);
        }
    }

    public void Show(float xPos) {
        this.xPos = xPos;
        gameObject.SetActive(true);
        gameObject.transform.localPosition = new Vector3(xPos, transform.localPosition.y, transform.localPosition.z);

        // With no requests, Show still activates and places the button but starts no slide, and
        // the next Update deactivates it.
        if (PlayerData.ReceivedRequests.Count > 0 && transform.gameObject.activeSelf) {
            // A hide still running is stopped so it cannot switch the button off.
            StopAllCoroutines();
            StartCoroutine(AnimShow());
        }
    }

    public bool ShouldShow() {
        if (PlayerData.ReceivedRequests.Count < 1) {
            return false;
        }

        return true;
    }

    public void Hide() {
        // With no requests Hide starts nothing; Update switches the button off instead.
        if (PlayerData.ReceivedRequests.Count > 0 && transform.gameObject.activeSelf) {
            StartCoroutine(AnimHide());
        }
    }

    private IEnumerator AnimShow() {
        Vector3 StartPosition = transform.localPosition;
        for (float t=0; t < 1; t += Time.deltaTime*2.8f) {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, 40f, transform.localPosition.z), t);
            yield return null;
        }
        // This sets the exact resting height at y 40, as the loop ends just short of t = 1.
        transform.localPosition = new Vector3(xPos, 40f, transform.localPosition.z);
    }

    private IEnumerator AnimHide() {
        Vector3 StartPosition = transform.localPosition;
        for (float t=0; t < 1; t += Time.deltaTime*2.8f) {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, -40f, transform.localPosition.z), t);
            yield return null;
        }
        transform.localPosition = new Vector3(xPos, -40f, transform.localPosition.z);
        gameObject.SetActive(false);
    }
}
