/*
 * Displays the given bonus as a plus-prefixed number on its score text mesh.
 */
using UnityEngine;

public class ScriptDoubleText : ScriptText {

    [SerializeField]
    Combinedtk2dTextMesh socreBonusText;

	public int ScoreBonus
    {
        set
        {
            socreBonusText.Text = "+" + value;
        }
    }
}
