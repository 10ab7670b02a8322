/*
 * Replays a pop-in animation on every direct child each time the object is enabled. Each child is
 * shrunk to zero one frame later, waits 0.15 seconds, and then springs from half size to full
 * size.
 */
using UnityEngine;
using System.Collections;

public class ScriptChildScale : MonoBehaviour
{

    void OnEnable()
    {
        ShowItems();
    }

    private void ShowItems()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            StartCoroutine(AnimItem(transform.GetChild(i).gameObject, 0.15f));
        }
    }

    private IEnumerator AnimItem(GameObject item, float time)
    {
        if (item != null)
        {
            // The one-frame wait lets the object finish enabling before its scale is overwritten.
            yield return null;
            item.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(time);
            float t = 0f;
            while (t < 1f)
            {
                item.transform.localScale = myTween.easeSpring(new Vector3(.5f, .5f, 1F), new Vector3(1f, 1f, 1f), t);
                yield return null;
                // t reaches 1 after about 0.67 seconds, since 1 / 1.5 ≈ 0.67.
                t += 1.5f * Time.deltaTime;
            }
            // This snaps the scale to exactly 1, because the last tween value can fall short.
            item.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
