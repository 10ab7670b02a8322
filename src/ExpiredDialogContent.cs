/*
 * Exposes a write-only setter that fills the target-value text label.
 */
using UnityEngine;

public class ExpiredDialogContent : MonoBehaviour
{
	[SerializeField]
	private EasyFontTextMesh		targetValue;


	public string	TargetValue
	{
		set { targetValue.Text = value; }
	}
}
