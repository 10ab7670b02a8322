/*
 * Shows a score bonus in its text mesh as a plus-prefixed number, e.g. 25 shows +25.
 */
using UnityEngine;

public class ScriptChainText : ScriptText
{
    [SerializeField]
    private Combinedtk2dTextMesh socreBonusText;

    public int scoreBonus 
    {
        set
        {
            socreBonusText.Text = "+" + value;
        }
    }
}
