/*
 * Init clears Paused and starts AnimTiming, which loops the object between half and full scale
 * while lerping its CapsuleCollider radius between 0 and its original value. The collider is
 * disabled while shrunk and re-enabled as growth begins. CanMove is set only while the object is
 * at full size. Common.deltaGameTime drives every countdown.
 */
using UnityEngine;
using System.Collections;

public class ScriptTrunk : ScriptFeature
{
	public void Init(float startDelay, float duration, float delay)
	{
		Paused = false;
		StartCoroutine(AnimTiming(startDelay, duration, delay));
	}

	private IEnumerator AnimTiming(float startDelay, float duration, float delay)
	{
		// The collider must be a CapsuleCollider; its starting radius becomes the full-size
		// target.
		var colliderRadius = (GetComponent<Collider>() as CapsuleCollider).radius;

		// A positive startDelay first shrinks the object over about 0.5 of deltaGameTime and then
		// waits out the delay.
		if(startDelay > 0)
		{
			for(float t=0; t <= 1; t += 2 * Common.deltaGameTime)
			{
				transform.localScale = Vector3.Lerp(Vector3.one, 0.5f * Vector3.one, t);
				(GetComponent<Collider>() as CapsuleCollider).radius = Mathf.Lerp(colliderRadius, 0, t);

				yield return null;
			}

			(GetComponent<Collider>() as CapsuleCollider).radius = 0;
			transform.localScale = 0.5f * Vector3.one;

			GetComponent<Collider>().enabled = false;

			while(startDelay > 0)
			{
				yield return null;
				if(! Paused)
				{
					startDelay -= Common.deltaGameTime;
				}
			}
		}

		for(;;)
		{
			var dur = duration;

			GetComponent<Collider>().enabled = true;

			for(float t=0; t <= 1; t += 2 * Common.deltaGameTime)
			{
				transform.localScale = Vector3.Lerp(0.5f * Vector3.one, Vector3.one, t);
				(GetComponent<Collider>() as CapsuleCollider).radius = Mathf.Lerp(0, colliderRadius, t);

				if(! Paused && delay > 0)
				{
					dur -= Common.deltaGameTime;
				}

				yield return null;
			}

			(GetComponent<Collider>() as CapsuleCollider).radius = colliderRadius;
			transform.localScale = Vector3.one;

			CanMove = true;

			// With delay at zero or below, dur never falls, so the object stays full size until
			// Paused is set.
			while(dur >= 0 && ! Paused)
			{
				if(delay > 0)
				{
					dur -= Common.deltaGameTime;
				}

				if(Paused)
					break;

				yield return null;
			}

			CanMove = false;

			for(float t=0; t <= 1; t += 2 * Common.deltaGameTime)
			{
				transform.localScale = Vector3.Lerp(Vector3.one, 0.5f * Vector3.one, t);
				(GetComponent<Collider>() as CapsuleCollider).radius = Mathf.Lerp(colliderRadius, 0, t);

				if(! Paused)
				{
					dur -= Common.deltaGameTime;
				}

				yield return null;
			}

			(GetComponent<Collider>() as CapsuleCollider).radius = 0;
			transform.localScale = 0.5f * Vector3.one;

			GetComponent<Collider>().enabled = false;

			// Adding delay to the overshoot keeps each cycle at duration plus delay: with duration
			// 3 and delay 2, dur is about 0 after holding, -0.5 after shrinking, then 1.5 of
			// waiting.
			dur += delay;

			while(dur >= 0 || Paused)
			{
				if(! Paused)
				{
					dur -= Common.deltaGameTime;
				}
				yield return null;
			}
		}
	}
}
