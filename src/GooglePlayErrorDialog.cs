/*
 * Dialog that switches its own game object off as soon as Start runs.
 */
using SmartLocalization;
using UnityEngine;

public class GooglePlayErrorDialog : Dialog
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
