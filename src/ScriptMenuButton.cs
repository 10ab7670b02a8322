using System.Collections;
using UnityEngine;

/// <summary>
/// Settings button that pops in and out; Hide ends with the object inactive.
/// </summary>
public class ScriptMenuButton : MonoBehaviour
{
	// At 3.2 per second a pop takes about 0.31 s.
	private const float Speed = 3.2f;

	public void Show()
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(AnimShow());
	}

	public void Hide()
	{
		// An inactive button is already hidden, and could not start the coroutine.
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(AnimHide());
		}
	}

	private IEnumerator AnimShow()
	{
		for (float t = 0; t < 1f; t += Time.deltaTime * Speed)
		{
			transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}

	private IEnumerator AnimHide()
	{
		Vector3 startScale = transform.localScale;
		for (float t = 0; t < 1f; t += Time.deltaTime * Speed)
		{
			transform.localScale = myTween.easeInBack(startScale, Vector3.zero, t);
			yield return null;
		}
		// Last, because deactivating stops this coroutine.
		gameObject.SetActive(false);
	}
}
