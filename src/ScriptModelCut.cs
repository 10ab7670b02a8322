/*
 * Controls the sliced remains of an item. Init, called by the spawner right after Instantiate,
 * collects the pieces, scales the particle effect and adds the critical burst. Start fades a vapor
 * puff if one is set and schedules the object's destruction after 2 s. FixedUpdate freezes pieces
 * that leave the game area. Init must run before the first FixedUpdate, because that is where
 * pieces gets filled.
 */
using UnityEngine;
using System.Collections;

public class ScriptModelCut : MonoBehaviour
{
	[SerializeField] tk2dSprite vapor_top;
	[SerializeField] tk2dSprite vapor_bottom;

	private ScriptModelCutPiece[] pieces;

	[SerializeField] ParticleSystem criticalStarsBurstPrefab;


	void Start()
	{
		if( vapor_top != null )
			StartCoroutine( AnimVapor() );

		Destroy( gameObject, 2.0f );
	}

	public void Init( Vector3 distance, float angle, bool isCritical )
	{
		pieces = GetComponentsInChildren<ScriptModelCutPiece>();

		ParticleSystem particleSystem = GetComponentInChildren<ParticleSystem>();

		if( particleSystem != null )
		{
			// Counter-scales the particle object so its size does not follow the item's scale; for
			// example, scale 2 gives 0.5. Its speed uses the same factor of 1 + cut length / 100
			// as the burned effects.
			particleSystem.transform.localScale = new Vector3( 1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z );
			particleSystem.startSpeed *= ( 1.0f + distance.magnitude / 100.0f );
		}

		if( isCritical )
		{
			ParticleSystem cirticalStarsBurstParticleSystem = Instantiate( criticalStarsBurstPrefab, new Vector3( transform.position.x, transform.position.y, criticalStarsBurstPrefab.transform.position.z ), Quaternion.identity ) as ParticleSystem;
			Destroy( cirticalStarsBurstParticleSystem.gameObject, cirticalStarsBurstParticleSystem.duration );

			foreach( ScriptModelCutPiece i in pieces )
				i.ApplyCriticalForce();
		}
	}

	void FixedUpdate()
	{
		for( int i=0; i<pieces.Length; i++ )
		{
			if( !pieces[i].GetComponent<Rigidbody>().isKinematic )
			{
				// Pieces outside LevelController.GameArea are made kinematic so they stop moving;
				// pieces that are already kinematic are skipped.
				if( !LevelController.GameArea.Contains( pieces[i].GetComponent<Rigidbody>().position ) )
					pieces[i].GetComponent<Rigidbody>().isKinematic = true;
			}
		}
	}

	/// <summary>
	/// The vapor grows from 1 to 3 times its size, moves 200 units up and down, and fades from
	/// alpha 0.3 to 0. t grows by 6 per second, so this takes about a sixth of a second, and then
	/// both halves are hidden.
	/// </summary>
	IEnumerator AnimVapor()
	{
		Color startColor = new Color( vapor_top.color.r, vapor_top.color.g, vapor_top.color.b, 0.3f );
		Color finalColor = new Color( startColor.r, startColor.g, startColor.b, 0.0f );

		float t = 0.0f;

		while( t <= 1.0f )
		{
			Vector3 maxScale = Vector3.one * 3.0f;

			vapor_bottom.transform.localScale = vapor_top.transform.localScale = Vector3.Lerp( Vector3.one, maxScale, t );

			vapor_top.transform.localPosition = Vector3.Lerp( Vector3.zero, Vector3.up * 200.0f, t );

			vapor_bottom.transform.localPosition = Vector3.Lerp( Vector3.zero, -Vector3.up * 200.0f, t );

			vapor_bottom.color = vapor_top.color = Color.Lerp( startColor, finalColor, t );

			yield return null;
			t += 6.0f * Time.deltaTime;
		}

		vapor_top.gameObject.SetActive( false );
		vapor_bottom.gameObject.SetActive( false );
	}
}
