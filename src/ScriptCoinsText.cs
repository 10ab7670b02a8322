/*
 * Displays the given bonus as a plus-prefixed number on its bonus text mesh.
 */
using UnityEngine;

public class ScriptCoinsText : ScriptText
{

    [SerializeField]
    Combinedtk2dTextMesh coinsBonusText;

    public int CoinsBonus
    {
        set
        {
            coinsBonusText.Text = "+" + value;
        }
    }
}
