/*
 * Drives an object hanging from a SpringJoint whose connected anchor sits 960 units above its
 * start, or below in the Australia environment, with two LineRenderers drawn from either side of
 * the anchor to points above the object. InitPosition must run first, because only it fetches the
 * joint that OnMove and AnimTiming use. AnimTiming lowers the object by lengthening maxDistance,
 * sets CanMove while it hangs, then raises it and waits, counting in Time.deltaTime.
 */
using UnityEngine;
using System.Collections;

public class ScriptHak : ScriptFeature
{
	[SerializeField]
	private LineRenderer line1;
	[SerializeField]
	private LineRenderer line2;
	private SpringJoint springJoin;
	[SerializeField]
	private ParticleSystem onCutParticle;
	[SerializeField]
	private ScriptBilboard shadow;

	private float fixedRotate = 0f;

	private void Awake()
	{
		// Random.Range(0,100) yields 0 to 99, so each sign has an even chance; the magnitude is
		// between 0.1 and 0.5.
		fixedRotate = ((Random.Range(0,100) < 50)? -1 : 1) * Random.Range(0.1f, 0.5f);
	}

	private void Update()
	{
		line1.SetPosition(1, transform.localPosition + transform.forward * 37 + transform.up * 150);
		line2.SetPosition(1, transform.localPosition - transform.forward * 37 + transform.up * 150);
	}

	private void FixedUpdate()
	{
		// Flips the sign when the Y euler angle passes 300 while positive or drops below 240 while
		// negative.
		if(fixedRotate > 0)
		{
			if(transform.localRotation.eulerAngles.y > 300)
			{
				fixedRotate *= -1;
			}
		}
		else if(fixedRotate < 0)
		{
			if(transform.localRotation.eulerAngles.y < 240)
			{
				fixedRotate *= -1;
			}
		}
	}

	public override void InitPosition (Vector2[] positions, float speed, LevelController.EnviromentType enviroment)
	{
		base.InitPosition (positions, speed, enviroment);

		if(enviroment == LevelController.EnviromentType.Australia)
		{
			transform.rotation = Quaternion.Euler(180f, 270f, 0f);
			shadow.orientation = Vector3.down;
		}

		springJoin = GetComponent<SpringJoint>();
		springJoin.connectedAnchor = new Vector3(positions[0].x, positions[0].y + (enviroment == LevelController.EnviromentType.Australia? -960 : 960), springJoin.connectedAnchor.z);
		// With maxDistance 0 the spring pulls the body right up to the anchor until AnimTiming
		// lengthens it.
		springJoin.maxDistance = 0;
		line1.SetPosition(0, springJoin.connectedAnchor + transform.forward * 37);
		line2.SetPosition(0, springJoin.connectedAnchor - transform.forward * 37);
	}

	protected override void OnMove(Vector3 newPosition)
	{
		// Keeps the anchor 960 above or below, on the side chosen by the sign of the current
		// anchor's y.
		springJoin.connectedAnchor = newPosition + ((springJoin.connectedAnchor.y > 0)? Vector3.up : Vector3.down) * 960;
		line1.SetPosition(0, springJoin.connectedAnchor + transform.forward * 37);
		line2.SetPosition(0, springJoin.connectedAnchor - transform.forward * 37);
	}

	public void Init(float startDelay, float duration, float delay)
	{
		Paused = false;
		StartCoroutine(AnimTiming(startDelay, duration, delay));
	}

	private IEnumerator AnimTiming(float startDelay, float duration, float delay)
	{
		yield return new WaitForSeconds(0.5f);

		while(startDelay > 0)
		{
			yield return null;
			if(! Paused)
			{
				startDelay -= Time.deltaTime;
			}
		}

		var dur = duration;

		for(;;)
		{
			// Lowering takes about one second of Time.deltaTime and ignores Paused; dur drains
			// only when delay is positive.
			for(float t=0; t <= 1; t += Time.deltaTime)
			{
				springJoin.maxDistance = Mathf.Lerp(0, 960 - springJoin.anchor.y, t);

				if(delay > 0)
				{
					dur -= Time.deltaTime;
				}

				yield return null;
			}

			springJoin.maxDistance = 960 - springJoin.anchor.y;

			CanMove = true;

			// dur is not reset each cycle, so drop and retract time carry over: with duration 2
			// and delay 1, dur is 1 after the first drop, about -0.5 after retracting, -1.5 after
			// the next drop, then 0.5 here.
			if(dur <= 0)
			{
				dur += duration;
			}

			while(dur >= 0 && ! Paused)
			{
				if(delay > 0)
				{
					dur -= Time.deltaTime;
				}
				yield return null;
			}

			CanMove = false;

			for(float t=0; t <= 1; t += 2 * Time.deltaTime)
			{
				springJoin.maxDistance = Mathf.Lerp(960 - springJoin.anchor.y, 0, t);

				if(delay > 0)
				{
					dur -= Time.deltaTime;
				}
				yield return null;
			}

			springJoin.maxDistance = 0;

			var del = 0f;

			// If the hold ended through Paused with time left, del stays 0 and the loop below only
			// waits out the pause.
			if(dur <= 0)
			{
				del = delay;
			}

			while(del >= 0 || Paused)
			{
				if(! Paused)
				{
					del -= Time.deltaTime;
				}
				yield return null;
			}
		}
	}

	public override void Cut (Vector3 position, Vector3 distance, float angle)
	{
		onCutParticle.transform.position = new Vector3(position.x, position.y, transform.position.z);
		if(! onCutParticle.isPlaying)
			onCutParticle.Play();
	}
}
