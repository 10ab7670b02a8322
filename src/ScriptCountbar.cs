/*
 * Shows a remaining-count badge, where LevelCount drives the text and fires OnElapsed once when it
 * reaches zero. Show and Refil move the bar to the world origin at double scale, count the number
 * up, return it to where it sat and then call back. Hide slides it up, and all animations use real
 * time.
 */
using UnityEngine;
using System.Collections;

public class ScriptCountbar : MonoBehaviour 
{
	public delegate void CountbarDelegate();
	public delegate void OnElapsedEventHandler(ScriptCountbar sender);
	
	[SerializeField]
	private tk2dSprite countIcon;
	[SerializeField]
	private tk2dTextMesh countText;

	[SerializeField]
	private AudioClip countsUpSound;

	private int levelCount;
	
	public event OnElapsedEventHandler OnElapsed;
	
	public int LevelCount
	{
		get { return levelCount; }
		set
		{
			levelCount = value;
			if (levelCount < 0) levelCount = 0;
			// Negative values clamp to 0. Zero raises OnElapsed only while Enabled, and clearing
			// Enabled keeps later zeros silent until a positive value turns it back on.
			if (levelCount <= 0)
			{
				if (Enabled)
				{
					Enabled = false;
					levelCount = 0;
					countText.text = levelCount.ToString();
					ScriptAudio.PlaySound( countsUpSound );
					if (OnElapsed != null) OnElapsed(this);
				}
			}
			else 
			{
				Enabled = true;
				countText.text = levelCount.ToString();
			}
		}			
	}
	
	public bool Enabled { get; set; }
	
	private void Awake()
	{
		Enabled = true;
	}
	
	public void Show(CountbarDelegate callback)
	{
		gameObject.SetActive(true);
		StartCoroutine( AnimShow(callback) );
	}
	
	private IEnumerator AnimShow(CountbarDelegate callback)
	{
		Color finalColor = Color.white;
		Color startColor = new Color(finalColor.a,finalColor.g,finalColor.b,0f);
		// Captured before the count-up, which writes only the text, so the setter and OnElapsed
		// are not touched.
		float finalCount = this.LevelCount;
		countText.text = "0";
		Vector3 finalPosition = transform.localPosition;
		// The start position is read after the move to the world origin, while the final one is
		// the bar's place before Show.
		transform.position = new Vector3(0,0,transform.position.z);
		Vector3 startPosition = transform.localPosition;
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			// The pop-in takes 0.25 s and the count-up 1/3 s, followed by a 0.3 s hold and a 0.25
			// s return.
			transform.localScale = myTween.easeOutBack( Vector3.zero, Vector3.one * 2f, t);
			countIcon.color = Color.Lerp(startColor,finalColor, t);
			yield return null;
			t = 4 * (Time.realtimeSinceStartup - startTime);
		}
		countIcon.color = finalColor;
		transform.localScale = Vector3.one * 2f;
		startTime = Time.realtimeSinceStartup;
		t = 0;
		while (t < 1)
		{
			countText.text = ((int)Mathf.Lerp(0, finalCount, t)).ToString();
			yield return null;
			t = 3 * (Time.realtimeSinceStartup - startTime);
		}
		countText.text = finalCount.ToString();
		startTime = Time.realtimeSinceStartup;
		t = 0;
		// The hold is measured in real time, not scaled time.
		while (t < 0.3f)
		{
			yield return null;
			t = (Time.realtimeSinceStartup - startTime);
		}
		startTime = Time.realtimeSinceStartup;
		t = 0;
		while (t < 1)
		{
			transform.localPosition = Vector3.Lerp(startPosition, finalPosition, t);
			transform.localScale = Vector3.Lerp( Vector3.one * 2f, Vector3.one, t);
			yield return null;
			t = 4 * (Time.realtimeSinceStartup - startTime);
		}
		transform.localPosition = finalPosition;
		transform.localScale = Vector3.one;
		if (callback != null) callback();
	}
	
	public void Hide()
	{
		if (gameObject.activeSelf)
			StartCoroutine( AnimHide() );
	}
	
	private IEnumerator AnimHide()
	{
		Vector3 startPosition = transform.localPosition;
		// Rises 150 units in about 0.45 s, and the bar stays active.
		Vector3 finalPosition = transform.localPosition + 150f * Vector3.up;
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t );
			yield return null;
			t = 2.2f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localPosition = finalPosition;
	}
	
	public void Refil(int count, CountbarDelegate callback)
	{
		StartCoroutine( AnimRefil(count, callback) );
	}
	
	private IEnumerator AnimRefil(int count, CountbarDelegate callback)
	{
		Vector3 startPosition = transform.position;
		Vector3 finalPosition = new Vector3(0,0,startPosition.z);
		float startTime = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			transform.localScale = myTween.easeInBack( Vector3.one, Vector3.one * 2f, t);
			transform.position = myTween.easeInBack(startPosition, finalPosition, t );
			yield return null;
			t = 2.2f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localScale = Vector3.one * 2f;
		transform.position = finalPosition;
		yield return new WaitForSeconds(0.5f);
		// Counting goes through the setter over 1 s, so a bar that had elapsed re-enables once the
		// value passes zero. Starting from 0 with a count of 10, it shows 5 halfway through.
		int startCount = this.LevelCount;
		startTime = Time.realtimeSinceStartup;
		t = 0;
		while (t < 1)
		{
			this.LevelCount = (int)Mathf.Lerp(startCount, startCount + count, t);
			yield return null;
			t = 1 * (Time.realtimeSinceStartup - startTime);
		}
		this.LevelCount = startCount + count;
		
		// Holds for one second before easing back to the saved world position and unit scale.
		yield return new WaitForSeconds(1);

		startTime = Time.realtimeSinceStartup;
		t = 0;
		while (t < 1)
		{
			transform.localScale = myTween.easeOutBack( Vector3.one * 2f, Vector3.one, t);
			transform.position = myTween.easeOutBack(finalPosition, startPosition, t );
			yield return null;
			t = 2.2f * (Time.realtimeSinceStartup - startTime);
		}
		transform.localScale = Vector3.one;
		transform.position = startPosition;
		if (callback != null) callback();
	}
}
