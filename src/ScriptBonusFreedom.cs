using System.Collections;
using UnityEngine;

/// <summary>
/// Freedom bonus: its object stays active for as many seconds as the sword's Freedom value; while
/// it is active no bombs or balloons are thrown.
/// </summary>
public class ScriptBonusFreedom : MonoBehaviour
{
    public delegate void OnFinishEventHandler(object sender);
    public event OnFinishEventHandler OnFinish;

    private bool finish = false;

    public void Activate()
    {
        this.finish = false;
        this.gameObject.SetActive(true);
        StartCoroutine(StartBonusFreedom());
    }

    public void Finish()
    {
        this.finish = true;
    }

    private IEnumerator StartBonusFreedom()
    {
        float duration = 0f;
        if (SwordController.GetSword().HasFeature(SwordController.Type.Freedom))
        {
            duration = SwordController.GetSword()
                                      .GetFeature(SwordController.Type.Freedom)
                                      .GetFloatValue(-1);
        }

        for (float t = 0; t < duration && !this.finish; t += Common.deltaGameTime)
        {
            yield return null;
        }

        if (this.OnFinish != null)
        {
            OnFinish(this);
        }
        this.gameObject.SetActive(false);
    }
}
