/*
 * Slides the pause button into its corner and back out using real time, so both animations run
 * even while time scale is zero.
 */
using UnityEngine;
using System.Collections;

public class PauseButton : MonoBehaviour {
	
	public void Show()
	{
		// Stopping first keeps a show and a hide from fighting over the position. The activeSelf
		// check avoids starting a coroutine on an inactive object.
		StopAllCoroutines();
		if (gameObject.activeSelf)
			StartCoroutine( AnimShow() );
	}
	
	public void Hide()
	{
		StopAllCoroutines();
		if (gameObject.activeSelf)
			StartCoroutine( AnimHide() );
	}
	
	private IEnumerator AnimShow()
	{
		Vector3 startPosition = transform.localPosition;
		Vector3 finalPosition = new Vector3(-32,32, startPosition.z );
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			transform.localPosition = myTween.easeSpring(startPosition, finalPosition, t );
			yield return null;
			// t reaches 1 after about 0.67 s of real time.
			t = 1.5f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localPosition = finalPosition;
	}
	
	private IEnumerator AnimHide()
	{
		Vector3 startPosition = new Vector3(-32,32,0);
		Vector3 finalPosition = new Vector3(32,-32,0);
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			transform.localPosition = myTween.easeInBack( startPosition, finalPosition, t );
			yield return null;
			// Takes about 0.45 s and always starts from the shown corner, not the current
			// position.
			t = 2.2f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localPosition = finalPosition;
	}
}
