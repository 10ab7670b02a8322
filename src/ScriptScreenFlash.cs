/*
 * Fades a stored colour from fully transparent up to the given colour over fadeIn seconds, back
 * over fadeOut, then runs the optional callback and destroys its own object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen flash: fades in to the colour, fades out, calls back and removes itself.
/// </summary>
public class ScriptScreenFlash : MonoBehaviour
{
	public delegate void OnFlashEndedHandler();

	private Color color;

	public void Flash(Color color, float fadeIn, float fadeOut, OnFlashEndedHandler callback)
	{
		StartCoroutine(AnimFlash(color, fadeIn, fadeOut, callback));
	}

	private IEnumerator AnimFlash(Color color, float fadeIn, float fadeOut, OnFlashEndedHandler callback)
	{
		Color clear = new Color(color.r, color.g, color.b, 0f);
		for (float t = 0; t < fadeIn; t += Time.deltaTime)
		{
			this.color = Color.Lerp(clear, color, t / fadeIn);
			yield return null;
		}
		for (float t = 0; t < fadeOut; t += Time.deltaTime)
		{
			this.color = Color.Lerp(color, clear, t / fadeOut);
			yield return null;
		}
		// The loop ends with t below fadeOut, so the clear end is set here.
		this.color = clear;
		if (callback != null)
		{
			callback();
		}
		Destroy(gameObject);
	}
}
