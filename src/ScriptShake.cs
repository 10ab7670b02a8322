using System.Collections;
using UnityEngine;

/// <summary>
/// Camera shake: random offsets that die down over the duration, then the rest position again.
/// </summary>
public class ScriptShake : MonoBehaviour
{
	private Vector3 restPosition;
	private bool shaking = false;

	public void Shake(float intensity, float duration)
	{
		// A shake on top of a running one keeps the original rest position.
		if (!shaking)
		{
			restPosition = transform.localPosition;
		}
		StopAllCoroutines();
		StartCoroutine(AnimShake(intensity, duration));
	}

	private IEnumerator AnimShake(float intensity, float duration)
	{
		shaking = true;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			float strength = intensity * (1f - t / duration);
			transform.localPosition = restPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
			yield return null;
		}
		transform.localPosition = restPosition;
		shaking = false;
	}
}
