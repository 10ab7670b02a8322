/*
 * Pause dialog that freezes game time while shown and writes the music and sound toggles into
 * ScriptAudio. OnShow stores the current time scale before setting it to zero, and OnHide restores
 * it, so the two must run in pairs.
 */
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;

public class PausedDialog : Dialog {
    [SerializeField]
    private tk2dUIToggleButton buttonMusic;
    [SerializeField]
    private tk2dUIToggleButton buttonSounds;
    [SerializeField]
    private tk2dSprite lifeSprite;
    [SerializeField]
    private LocalizedTextMesh endGameText;

    private float pauseTimeScale;

    protected override void OnShow() {
        buttonMusic.IsOn = ScriptAudio.isMusic;
        buttonSounds.IsOn = ScriptAudio.isSounds;
        lifeSprite.gameObject.SetActive(false);
        // Only the x of the end-game text is reset to 0; y and z keep their current values.
        endGameText.transform.localPosition = new Vector3(0, endGameText.transform.localPosition.y, endGameText.transform.localPosition.z);
        pauseTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    protected override void OnHide() {
        Time.timeScale = pauseTimeScale;
    }

    private void OnToogleMusic(tk2dUIToggleButton button) {
        ScriptAudio.isMusic = button.IsOn;
    }

    private void OnToogleSounds(tk2dUIToggleButton button) {
        ScriptAudio.isSounds = button.IsOn;
    }

    private void OnEndGamePressed() {
        ResultState = Result.EndGame;
    }
}
