/*
 * Switches between two messages on Count: zero or less activates the none-left mesh and hides the
 * count mesh, otherwise the localized template is filled with the number.
 */
using UnityEngine;
using SmartLocalization.Editor;

public class ScriptDeflectText : ScriptText
{
    [SerializeField]
    private LocalizedTextMesh countTextMesh;

    [SerializeField]
    private LocalizedTextMesh noneLeftTextMesh;

    public int Count
    {
        set
        {
            if (value <= 0)
            {
                noneLeftTextMesh.gameObject.SetActive(true);

                countTextMesh.gameObject.SetActive(false);
            }
            else
            {
                noneLeftTextMesh.gameObject.SetActive(false);

                // string.Format puts the count into the template's {0} placeholder, e.g. 3 becomes
                // "3".
                countTextMesh.ChangeText(string.Format(
                    SmartLocalization.LanguageManager.Instance.GetTextValue("Game.Deflect.Left"),
                    value.ToString()));
                countTextMesh.gameObject.SetActive(true);
            }
        }
    }
}
