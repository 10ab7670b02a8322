/*
 * Animates a configured set of dialog items into view each time the object is enabled, and
 * collapses them again when it is disabled. Awake collects each item's tk2dUITweenItem and
 * GlowScript components. Each item then waits its own delay and grows from zero with an
 * ease-out-back curve. Its collected components stay disabled until it reaches full size.
 */
using UnityEngine;
using System.Collections;

public class ScriptScaleDialogItems : MonoBehaviour
{

    [SerializeField]
    private ScaleDialogItem[] dialogItems;

    void Awake()
    {
        for (int i = 0; i < dialogItems.Length; ++i)
        {
            // Only components that are present are added, so an item can have zero, one or two
            // entries.
            if (dialogItems[i].GetGameObject.GetComponent<tk2dUITweenItem>() != null)
            {
               dialogItems[i].script.Add(dialogItems[i].GetGameObject.GetComponent<tk2dUITweenItem>());
            }
            if (dialogItems[i].GetGameObject.GetComponent<GlowScript>() != null)
            {
                dialogItems[i].script.Add(dialogItems[i].GetGameObject.GetComponent<GlowScript>());
            }
        }
    }

    void OnEnable()
    {
        ShowItems();

    }

    void OnDisable()
    {
        // Collapsing the items here makes the next enable start from hidden items.
        ResetScale();
    }

    private void ResetScale()
    {
        for (int i = 0; i < dialogItems.Length; ++i)
        {
            // The z scale stays at 1 while x and y go to zero.
            dialogItems[i].GetGameObject.transform.localScale = new Vector3(0f, 0f, 1f);
            for (int j = 0; j < dialogItems[i].script.Count; ++j)
            {
                dialogItems[i].script[j].enabled = false;
            }
        }
    }
    private void ShowItems()
    {
        for (int i = 0; i < dialogItems.Length; ++i)
        {
            StartCoroutine(AnimItem(dialogItems[i], dialogItems[i].GetTime));
        }
    }

    private IEnumerator AnimItem(ScaleDialogItem item, float time)
    {
        for (int j = 0; j < item.script.Count; ++j)
        {
            item.script[j].enabled = false;
        }

        // The one-frame wait lets the object finish enabling before its scale is overwritten.
        yield return null;

        item.GetGameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        yield return new WaitForSeconds(time);
        float t = 0f;
        while(t < 1f)
        {
            item.GetGameObject.transform.localScale = myTween.easeOutBack(new Vector3(0f, 0f, 1f), new Vector3(1f,1f,1f), t);
            yield return null;
            // Growth takes about 0.4 seconds, since 1 / 2.5 = 0.4.
            t += 2.5f * Time.deltaTime;
        }
        // This snaps the scale to exactly 1 before the components are enabled again.
        item.GetGameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        for (int j = 0; j < item.script.Count; ++j)
        {
            item.script[j].enabled = true;
        }
    }
}
