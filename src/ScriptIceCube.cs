/*
 * Turns a frozen item's ice shell into a shattered copy when cut, or just hides it when melted.
 * ScriptModel turns it back on through Freeze.
 */
using UnityEngine;

public class ScriptIceCube : MonoBehaviour
{
	[SerializeField] private ScriptModelCut ice_cube_cut;

	[SerializeField] private AudioClip impactSound;

	public void Cut( Vector3 distance, float angle )
	{
		// ReadyAudio.

		ScriptAudio.PlaySound( impactSound );

		// Instantaite cut ice cube.

		ScriptModelCut model_cut = Instantiate( ice_cube_cut, transform.position, Quaternion.identity ) as ScriptModelCut;

		model_cut.transform.Rotate( 0.0f, 0.0f, angle, Space.World );

		model_cut.transform.localScale = transform.localScale;

		// The pieces get twice the cut vector, so they fly further than normal cut pieces, and
		// they never get the critical effect.
		model_cut.Init( distance * 2.0f, angle, false );

		gameObject.SetActive( false );
	}

	public void Melt()
	{
		gameObject.SetActive( false );
	}
}
