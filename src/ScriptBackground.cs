/*
 * Sets up the level backdrop for an environment and plays an intro where the background slides in
 * from one side while a faint copy slides in from the other, then tells listeners it is done.
 * InitEnviroment picks the sprite on this object's SpriteRenderer and turns the snow particles and
 * the front layer on or off. Disperse runs the slide coroutine. PauseSnow and ResumeSnow change
 * each particle system under the snow object. The snow object must be assigned, because
 * InitEnviroment and both snow methods use it without a check.
 */
using UnityEngine;
using System.Collections;

public class ScriptBackground : MonoBehaviour
{
	public delegate void OnDispersionFinishedEventHandler( ScriptBackground sender );
	/// <summary>
	/// Raised after the slide has put the background back at its starting position, and before the
	/// temporary copy is destroyed.
	/// </summary>
	public event OnDispersionFinishedEventHandler OnDispersionFinished;

	[SerializeField] SpriteRenderer backgroundFront;

	[SerializeField] Sprite backgroundItaly;
	[SerializeField] Sprite backgroundUSA;
	[SerializeField] Sprite backgroundEgypt;
	[SerializeField] Sprite backgroundRussia;
	[SerializeField] Sprite backgroundIndia;
	[SerializeField] Sprite backgroundSpace;
	/// <summary>
	/// Used on the front layer only for the Vesmir environment.
	/// </summary>
	[SerializeField] Sprite backgroundSpaceFront;
	[SerializeField] Sprite backgroundAustralia;

	[SerializeField] ParticleSystem snow;

	public void InitEnviroment( LevelController.EnviromentType enviroment )
	{
		// Both extras are turned off first, so snow or a front layer from a previous environment
		// does not carry over. An enum value with no case keeps the current sprite and leaves both
		// extras hidden.
		snow.gameObject.SetActive( false );
		backgroundFront.gameObject.SetActive( false );

		switch( enviroment )
		{
		case LevelController.EnviromentType.Italy:
			GetComponent<SpriteRenderer>().sprite = backgroundItaly;
			break;
		case LevelController.EnviromentType.USA:
			GetComponent<SpriteRenderer>().sprite = backgroundUSA;
			break;
		case LevelController.EnviromentType.Egypt:
			GetComponent<SpriteRenderer>().sprite = backgroundEgypt;
			break;
		case LevelController.EnviromentType.Russia:
			GetComponent<SpriteRenderer>().sprite = backgroundRussia;
			snow.gameObject.SetActive( true );
			break;
		case LevelController.EnviromentType.India:
			GetComponent<SpriteRenderer>().sprite = backgroundIndia;
			break;
		case LevelController.EnviromentType.Vesmir:
			GetComponent<SpriteRenderer>().sprite = backgroundSpace;
			backgroundFront.sprite = backgroundSpaceFront;
			backgroundFront.gameObject.SetActive( true );
			break;
		case LevelController.EnviromentType.Australia:
			GetComponent<SpriteRenderer>().sprite = backgroundAustralia;
			break;
		}
	}

	public void Disperse( float delay, float duration )
	{
		StartCoroutine( AnimDisperse( delay, duration ) );
	}

	IEnumerator AnimDisperse( float delay, float duration )
	{
		// All three positions are taken from where the object is now, which is also the end point.
		// The copy starts 20 units right and 5 units along negative z; the object itself starts 20
		// units left.
		Vector3 startPosition1 = transform.position + Vector3.right * 20.0f + Vector3.back * 5.0f;
		Vector3 startPosition2 = transform.position - Vector3.right * 20.0f;
		Vector3 finalPosition = transform.position;

		// The background jumps to its left start at once, so it stays offset during the delay.
		transform.position = startPosition2;

		// Temporary child that shows the current sprite at 40% opacity. Its world position is set
		// every frame, so moving the parent does not drag it.
		GameObject go = new GameObject( "Background (dispersed)" );
		go.transform.position = startPosition1;
		go.transform.parent = gameObject.transform;

		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = GetComponent<SpriteRenderer>().sprite;
		sr.color = new Color( 1.0f, 1.0f, 1.0f, 0.4f );

		yield return new WaitForSeconds( delay );

		float t = 0.0f;

		// t grows by frame time divided by duration. For example, duration 0.5 at 60 fps adds
		// about 0.033 per frame and finishes in roughly 30 frames. Both objects meet at the final
		// point.
		while( t < 1.0f )
		{
			transform.position = Vector3.Lerp( startPosition2, finalPosition, t );
			go.transform.position = Vector3.Lerp( startPosition1, finalPosition, t );

			yield return null;
			t += Time.deltaTime / duration;
		}

		// Snaps to the exact end point, because the last lerp used a t below 1.
		transform.position = finalPosition;

		if( OnDispersionFinished != null )
			OnDispersionFinished( this );

		Destroy( go );
	}

	/// <summary>
	/// Stops new particles and plays the existing ones at triple speed, so falling flakes clear out
	/// quickly. ResumeSnow puts back emission and normal speed. GetComponentsInChildren also
	/// returns the snow object's own system.
	/// </summary>
	public void PauseSnow()
	{
		ParticleSystem[] emitters = snow.GetComponentsInChildren<ParticleSystem>();

		foreach( ParticleSystem i in emitters )
		{
			i.enableEmission = false;
			i.playbackSpeed = 3.0f;
		}
	}

	public void ResumeSnow()
	{
		ParticleSystem[] emitters = snow.GetComponentsInChildren<ParticleSystem>();

		foreach( ParticleSystem i in emitters )
		{
			i.enableEmission = true;
			i.playbackSpeed = 1.0f;
		}
	}
}
