/*
 * Init clears Paused and starts two endless coroutines for a flame object. AnimGlow jitters the
 * glow sprite's alpha at random intervals. AnimTiming cycles off, grow, hold and shrink, switching
 * the BoxCollider, particle emission and glow together. Its countdowns use Common.deltaGameTime
 * and stop while the inherited Paused flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptFlameHole : ScriptFeature
{
	[SerializeField]
	private ParticleSystem particleSystemFlame;
	[SerializeField]
	private tk2dSprite glow;

	public void Init(float startDelay, float duration, float delay)
	{
		Paused = false;
		StartCoroutine(AnimTiming(startDelay, duration, delay));
		StartCoroutine(AnimGlow());
	}

	private IEnumerator AnimGlow()
	{
		float deltaAlpha = 0;
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(0.05f, 0.2f));
			// Removing the previous offset before adding a new one keeps alpha within 0.1 of its
			// base, so 0.8 goes to 0.85, then back to 0.8 and on to 0.73.
			glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, glow.color.a - deltaAlpha);
			deltaAlpha = Random.Range(-0.1f, 0.1f);
			glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, glow.color.a + deltaAlpha);
		}
	}

	private IEnumerator AnimTiming(float startDelay, float duration, float delay)
	{
		var startSpeed = particleSystemFlame.startSpeed;
		var startSize = particleSystemFlame.startSize;
		var color_off = new Color(glow.color.r, glow.color.g, glow.color.b, 0);
		var color_on = glow.color;
		// The attached Collider must be a BoxCollider; its start size is flat in X and Y but keeps
		// the Z depth.
		var colliderFinalSize = (GetComponent<Collider>() as BoxCollider).size;
		var colliderStartSize = new Vector3(0, 0, colliderFinalSize.z);

		GetComponent<Collider>().enabled = false;
		particleSystemFlame.enableEmission = false;
		glow.gameObject.SetActive(false);

		var d = startDelay;
		while(d > 0)
		{
			yield return null;
			if(! Paused)
			{
				d -= Common.deltaGameTime;
			}
		}

		for(;;)
		{
			d = duration;

			GetComponent<Collider>().enabled = true;
			particleSystemFlame.enableEmission = true;
			glow.gameObject.SetActive(true);

			// The ramp takes about 0.5 of accumulated deltaGameTime and runs even while Paused;
			// only the countdown of d is gated.
			for(float t=0; t <= 1; t += 2 * Common.deltaGameTime)
			{
				(GetComponent<Collider>() as BoxCollider).size = Vector3.Lerp(colliderStartSize, colliderFinalSize, t);
				particleSystemFlame.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
				particleSystemFlame.startSize = Mathf.Lerp(0, startSize, t);
				particleSystemFlame.startSpeed = Mathf.Lerp(0, startSpeed, t);
				glow.color = Color.Lerp(color_off, color_on, t);

				if(! Paused && delay > 0)
				{
					d -= Common.deltaGameTime;
				}

				yield return null;
			}

			// With delay at zero or below, d never falls, so the flame stays on until Paused is
			// set.
			while(d >= 0 && ! Paused)
			{
				if(delay > 0)
				{
					d -= Common.deltaGameTime;
				}

				if(Paused)
					break;

				yield return null;
			}

			for(float t=0; t <= 1; t += 2 * Common.deltaGameTime)
			{
				(GetComponent<Collider>() as BoxCollider).size = Vector3.Lerp(colliderFinalSize, colliderStartSize, t);
				particleSystemFlame.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
				particleSystemFlame.startSize = Mathf.Lerp(startSize, 0, t);
				particleSystemFlame.startSpeed = Mathf.Lerp(startSpeed, 0, t);
				glow.color = Color.Lerp(color_on, color_off, t);

				if(! Paused)
				{
					d -= Common.deltaGameTime;
				}

				yield return null;
			}

			particleSystemFlame.enableEmission = false;
			GetComponent<Collider>().enabled = false;
			glow.gameObject.SetActive(false);
			// Carrying the overshoot keeps each cycle at duration plus delay: with duration 2 and
			// delay 1, d is 1.5 after growing, about 0 after holding, -0.5 after shrinking, then
			// 0.5 of off time.
			d += delay;

			while(d >= 0 || Paused)
			{
				if(! Paused)
				{
					d -= Common.deltaGameTime;
				}
				yield return null;
			}
		}
	}
}
