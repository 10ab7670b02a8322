/*
 * Flashes the blade by changing its scale on three consecutive frames and destroying it on the
 * fourth. Critical hits get a larger sprite scale.
 */
using System.Collections;
using UnityEngine;

public class ScriptBladeFlash : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(AnimFlash());
    }

    private IEnumerator AnimFlash()
    {
        yield return null;

        this.transform.localScale = new Vector3(4.5f, 0.9f, 1f);

        yield return null;

        this.transform.localScale = new Vector3(14f, 0.5f, 1f);

        yield return null;

        this.transform.localScale = new Vector3(2.2f, 0.5f, 1f);

        yield return null;

        Destroy(this.gameObject);
    }

    public bool isCritical
    {
        set
        {
            // The sprite scale is 2 for critical hits and 1.15 otherwise, on top of the transform
            // steps.
            if (value)
                this.GetComponent<tk2dSprite>().scale = Vector3.one * 2f;
            else
                this.GetComponent<tk2dSprite>().scale = Vector3.one * 1.15f;
        }
    }
}
