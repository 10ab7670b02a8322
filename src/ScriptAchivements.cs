/*
 * Slides an achievements button up into view at a given x and back down, and on press either opens
 * achievements or asks GooglePlayServices to connect. While enabled it listens for connection
 * events: success replays the show slide with the connected icon, and failure opens the error
 * dialog. Show and Hide share xPos with the slide coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptAchivements : MonoBehaviour {

    [SerializeField]
    private GooglePlayErrorDialog   ErrorDialog;
    [SerializeField]
    private tk2dSprite              Icon;

    /// <summary>
    /// Horizontal slot from the last Show call. OnConnSucess reuses it, so it is 0 until Show has
    /// run.
    /// </summary>
    private float   xPos;

    void OnEnable() {
        GooglePlayServices.OnConnectionSuccess += OnConnSucess;
        GooglePlayServices.OnConnectionFailed += OnConnFail;
    }

    void OnDisable() {
        GooglePlayServices.OnConnectionSuccess -= OnConnSucess;
        GooglePlayServices.OnConnectionFailed -= OnConnFail;
    }

    void OnConnSucess() {   
        // Dropping to y -40 first makes the following Show slide up from the hidden height.
        transform.localPosition  = new Vector3(xPos, -40f, transform.localPosition.z);
        Show(xPos);
    }

    private void OnConnFail(int errCode) {
        ErrorDialog.ShowDialog();
    }

    private void OnButtonClick()
    {
        if (GooglePlayServices .getSingleton().IsConnected())
        {
            GooglePlayServices.getSingleton().DisplayAchievements();
        }
        else
        {
            GooglePlayServices.getSingleton().Connect("AchievementButton");
        }

    }

    public void Hide() {
        if (gameObject.activeSelf) {
            StartCoroutine(AnimHide());
        }
        
    }

    public void Show(float xPos) {
        this.xPos = xPos;
        gameObject.SetActive(true);
        gameObject.transform.localPosition = new Vector3(xPos, transform.localPosition.y, transform.localPosition.z);
        if (GooglePlayServices.getSingleton ().IsConnected ())
        {
            Icon.SetSprite ("Google-achievements");
        }
        else
        {
            Icon.SetSprite ("Google-Play");
        }
        // A hide still running is stopped so it cannot switch the button off.
        StopAllCoroutines();
        StartCoroutine(AnimShow());
    }

    private IEnumerator AnimShow() {
        Vector3 StartPosition = transform.localPosition;
        // t rises by 2.8 per second of frame time, so the slide takes about 0.36 s, roughly 22
        // frames at 60 fps.
        for (float t=0; t < 1; t += Time.deltaTime*2.8f) {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, 40f, transform.localPosition.z), t);
            yield return null;
        }
        // The loop exits just short of t = 1, so the resting height is set exactly here.
        transform.localPosition = new Vector3(xPos, 40f, transform.localPosition.z);
    }

    private IEnumerator AnimHide() {
        Vector3 StartPosition = transform.localPosition;
        for (float t=0; t < 1; t += Time.deltaTime*2.8f) {
            transform.localPosition = myTween.easeOutBack(StartPosition, new Vector3(xPos, -40f, transform.localPosition.z), t);
            yield return null;
        }
        transform.localPosition = new Vector3(xPos, -40f, transform.localPosition.z);
        // The button is left at y -40, the height a later Show slides up from.
        gameObject.SetActive(false);
    }
}
