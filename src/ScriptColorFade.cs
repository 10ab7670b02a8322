/*
 * Fades a tk2d sprite's alpha in and out over half a second of real time. The status field ignores
 * calls made in the wrong state and lets a fade reverse mid-way. The object is active only while
 * the status is not Off.
 */
using UnityEngine;
using System.Collections;

public class ScriptColorFade: MonoBehaviour
{
	private enum Status
	{
		Off, 
		FadingIn,
		FadingOut,
		On
	}

	private Status status;
	private tk2dSprite spriteComponent;
	
	private void Awake()
	{
		spriteComponent = GetComponent<tk2dSprite>();
		status = Status.Off;
	}
	
	public void FadeIn(Color finalColor)
	{
		switch (status)
		{
			case Status.Off:
				// The object is activated before StartCoroutine, because a coroutine cannot start
				// on an inactive object. The fade starts from the target colour at zero alpha.
				gameObject.SetActive(true);
				status = Status.FadingIn;
				StartCoroutine( AnimFadeIn(new Color(finalColor.r,finalColor.g,finalColor.b,0f), finalColor));
				break;
			
			case Status.FadingOut:
				status = Status.FadingIn;
				StopAllCoroutines();
				// A reversal starts from the current colour but still takes the full 0.5 s.
				StartCoroutine( AnimFadeIn(spriteComponent.color, finalColor));
				break;
		}
	}

	private IEnumerator AnimFadeIn(Color startColor, Color finalColor)
	{
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			spriteComponent.color = Color.Lerp( startColor, finalColor, t );
			yield return null;
			t = 2 * (Time.realtimeSinceStartup - startTime);
		}
		spriteComponent.color = finalColor;
		status = Status.On;
	}

	public void FadeOut()
	{
		switch (status)
		{
			case Status.On:
				status = Status.FadingOut;
				StartCoroutine( AnimFadeOut() );
				break;
				
			case Status.FadingIn:
				status = Status.FadingOut;
				StopAllCoroutines();
				StartCoroutine( AnimFadeOut() );
				break;
		}
	}
	
	private IEnumerator AnimFadeOut()
	{
		Color startColor = spriteComponent.color;
		Color finalColor = new Color(spriteComponent.color.r,spriteComponent.color.g,spriteComponent.color.b,0f);
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			spriteComponent.color = Color.Lerp( startColor, finalColor, t );
			yield return null;
			t = 2 * (Time.realtimeSinceStartup - startTime);
		}
		spriteComponent.color = finalColor;
		status = Status.Off;
		// Only a completed fade-out hides the object.
		gameObject.SetActive(false);
	}
}
