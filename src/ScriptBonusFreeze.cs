using System.Collections;
using UnityEngine;

/// <summary>
/// Freeze bonus: while its object is active the game runs at TimeScale, for as many seconds as the
/// sword's Freeze value. GameController copies TimeScale into Time.timeScale every frame.
/// </summary>
public class ScriptBonusFreeze : MonoBehaviour
{
    public delegate void OnFinishEventHandler(object sender);
    public event OnFinishEventHandler OnFinish;

    [SerializeField]
    private float slowTimeScale = 0.5f;

    private bool finish = false;

    private float timeScale = 1f;

    public float TimeScale
    {
        get
        {
            return this.timeScale;
        }
    }

    private void OnEnable()
    {
        this.finish = false;
        StartCoroutine(StartBonusFreeze());
    }

    private void OnDisable()
    {
        this.timeScale = 1f;
    }

    public void Finish()
    {
        this.finish = true;
    }

    private IEnumerator StartBonusFreeze()
    {
        this.timeScale = this.slowTimeScale;

        float duration = 0f;
        if (SwordController.GetSword().HasFeature(SwordController.Type.Freeze))
        {
            duration = SwordController.GetSword()
                                      .GetFeature(SwordController.Type.Freeze)
                                      .GetFloatValue(-1);
        }

        // Counted in real seconds (scaled time divided by the scale), so the slow-down does not
        // stretch the bonus; while paused nothing is counted.
        float t = 0f;
        while (t < duration && !this.finish)
        {
            yield return null;
            if (Time.timeScale > 0)
                t += Time.deltaTime / Time.timeScale;
        }

        this.timeScale = 1f;
        if (this.OnFinish != null)
        {
            OnFinish(this);
        }
        this.gameObject.SetActive(false);
    }
}
