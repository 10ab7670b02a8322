using System.Collections;
using UnityEngine;

/// <summary>
/// Menu bar that pops open and closes; Close ends with the object inactive.
/// </summary>
public class ScriptMenuBar : MonoBehaviour
{
	public enum State
	{
		Off,
		Showing,
		On,
		Closing
	}

	// At 3.2 per second a pop takes about 0.31 s.
	private const float Speed = 3.2f;

	public State state { get; private set; }

	public void Show()
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(AnimShow());
	}

	public void Close()
	{
		// An inactive bar is already closed, and could not start the coroutine.
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(AnimClose());
		}
	}

	private IEnumerator AnimShow()
	{
		state = State.Showing;
		for (float t = 0; t < 1f; t += Time.deltaTime * Speed)
		{
			transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
			yield return null;
		}
		transform.localScale = Vector3.one;
		state = State.On;
	}

	private IEnumerator AnimClose()
	{
		state = State.Closing;
		Vector3 startScale = transform.localScale;
		for (float t = 0; t < 1f; t += Time.deltaTime * Speed)
		{
			transform.localScale = myTween.easeInBack(startScale, Vector3.zero, t);
			yield return null;
		}
		state = State.Off;
		// Last, because deactivating stops this coroutine.
		gameObject.SetActive(false);
	}
}
