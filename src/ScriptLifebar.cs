/*
 * Tracks three lives as three marks, flipping each between "iksko" and "iksko_off" as lives are
 * lost, and raises OnLivesLost when the count reaches zero. Awake hides the marks and sets the
 * maximum; Init must then fill the lives before RemoveLife has any effect. Show, Hide, Grow, Refil
 * and the no-waste bonus run as coroutines, and most report completion through an optional
 * LifebarDelegate.
 */
using UnityEngine;
using System.Collections;

public class ScriptLifebar : MonoBehaviour {

	public delegate void LifebarDelegate();

	public delegate void OnLivesLostEventHandler(object sender);
	public event OnLivesLostEventHandler OnLivesLost;

	public delegate void OnBonusEventHandler(ScriptLifebar sender, int score);
	public event OnBonusEventHandler OnBonus;

	[SerializeField] private tk2dSprite life1;
	[SerializeField] private tk2dSprite life2;
	[SerializeField] private tk2dSprite life3;
	[SerializeField] private ScriptText bonusTextPrefab;

	[SerializeField] private AudioClip dropSound;
	[SerializeField] private AudioClip[] bonusSounds;

	/// <summary>
	/// Set to 3 in Awake. Both switches on MaxLives - lives handle only differences 0 to 3, so a
	/// larger maximum would leave the sprites unchanged.
	/// </summary>
	private int MaxLives;
	private int lives;
	/// <summary>
	/// Index into bonusSounds, reset per ShowNoWasteBonus and advanced once per animated mark, so
	/// bonusSounds needs up to three clips.
	/// </summary>
	private int bonussoundindex;

	public int Lives {
		get { return lives; }
		private set {
			lives = value;

			// The switch is on lives lost. For example, with Lives = 1, 3 - 1 = 2, so life1 and
			// life2 show "iksko" and life3 shows "iksko_off".
			switch (MaxLives - lives) {
			case 0 :
				life1.SetSprite("iksko_off");
				life2.SetSprite("iksko_off");
				life3.SetSprite("iksko_off");
				break;
			case 1 :
				life1.SetSprite("iksko");
				life2.SetSprite("iksko_off");
				life3.SetSprite("iksko_off");
				break;
			case 2 :
				life1.SetSprite("iksko");
				life2.SetSprite("iksko");
				life3.SetSprite("iksko_off");
				break;
			case 3 :
				life1.SetSprite("iksko");
				life2.SetSprite("iksko");
				life3.SetSprite("iksko");
				break;
			}
		}
	}

	// MARK: Public methods

	void Awake () {
		life1.gameObject.SetActive(false);
		life2.gameObject.SetActive(false);
		life3.gameObject.SetActive(false);

		MaxLives = 3;
	}

	public void Init() {
		// lives is 0 until this runs, so RemoveLife does nothing before Init.
		Lives = MaxLives;
	}

	public void RemoveLife() {
		// The guard makes OnLivesLost fire only on the step from 1 to 0; later calls skip the
		// vibration, shake and sound. Camera.main must carry a ScriptShake.
		if (Lives > 0) {
			VibrationManager.Vibrate(200);
			Camera.main.GetComponent<ScriptShake>().Shake(15f, 1f);

			Lives--;

			ScriptAudio.PlaySound(dropSound);

			if (Lives == 0) {
				if (OnLivesLost != null) {
					OnLivesLost.Invoke(this);
				}
			}
		}
	}

	public void Refil(int count, LifebarDelegate callback) {
		StartCoroutine(AnimRefil(count, callback));
	}

	IEnumerator AnimRefil(int count, LifebarDelegate callback) {
		// Move to the middle
		Vector3 startPosition = new Vector3 (0f, 330f, transform.position.z);
		Vector3 finalPosition = new Vector3 (0f, 0f, transform.position.z);
		// t grows by 2.2 × deltaTime, so the move takes about 0.45 s of scaled time. The loop can
		// stop with t just under 1, which is why the lines after it snap to the exact end values.
		for (float t = 0f; t <= 1f; t += 2.2f * Time.deltaTime) {
			transform.localScale = myTween.easeOutBack (Vector3.one, Vector3.one * 2f, t);
			transform.position = myTween.easeOutBack (startPosition, finalPosition, t);
			yield return null;
		}
		
		transform.localScale = Vector3.one * 2f;
		transform.position = finalPosition;
		yield return new WaitForSeconds(0.5f);

		// Refil
		while (Lives < MaxLives) {
			if (count > 0) {
				Lives++;
				count--;
			} else {
				break;
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(0.8f);

		// Move away
		for (float t = 0f; t <= 1f; t += 2.2f * Time.deltaTime) {
			transform.localScale = myTween.easeOutBack (Vector3.one * 2f, Vector3.one, t);
			transform.position = myTween.easeOutBack (finalPosition, startPosition, t);
			yield return null;
		}
		
		transform.localScale = Vector3.one;
		transform.position = startPosition;

		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// The cases fall through with goto, so each mark still standing animates 0.7 s after the
	/// previous one. With 0 lost, the delays are 0, 0.7 and 1.4 s. With 3 lost, no case matches and
	/// callback is never called.
	/// </summary>
	public void ShowNoWasteBonus(LifebarDelegate callback) {
		float delay = 0f;
		bonussoundindex = 0;

		switch (MaxLives - lives) {
		case 0:
			StartCoroutine (AnimNoWasteBonus (delay, life1));
			delay += 0.7f;
			goto case 1;
		case 1:
			StartCoroutine (AnimNoWasteBonus (delay, life2));
			delay += 0.7f;
			goto case 2;
		case 2:
			// Only the last mark gets the callback, so it runs 0.5 s after that mark's animation
			// ends.
			StartCoroutine (AnimNoWasteBonus (delay, life3, callback));
			delay += 0.7f;
			break;
		}
	}

	IEnumerator AnimNoWasteBonus(float delay, tk2dSprite life, LifebarDelegate callback = null) {

		// An inactive mark (before Show) skips everything, including the callback.
		if (life.gameObject.activeSelf) {
			yield return new WaitForSeconds(delay);

			Vector3 startScale = life.transform.localScale;
			Vector3 finalScale = startScale * 1.3f;

			// Scale in
			float startTime = Time.realtimeSinceStartup;
			// Unscaled time with factor 4 gives a 0.25 s scale-up even while Time.timeScale is 0;
			// the WaitForSeconds delay above still uses scaled time.
			for (float t = 0f; t < 1f; t = 4f * (Time.realtimeSinceStartup - startTime)) {
				life.transform.localScale = Vector3.Lerp (startScale, finalScale, t);
				yield return null;
			}
			life.transform.localScale = finalScale;

			// Score bonus
			ScriptAudio.PlaySound(bonusSounds[bonussoundindex++]);
			life.SetSprite("iksko_zelene");

			// The bonus text spawns 45 units below the mark, and each mark reports 100 through
			// OnBonus.
			Instantiate(bonusTextPrefab, life.transform.position - Vector3.up * 45, Quaternion.identity);
			if (OnBonus != null) {
				OnBonus(this, 100);
			}

			// Scale out
			startTime = Time.realtimeSinceStartup;
			for (float t = 0f; t < 1f; t = 4f * (Time.realtimeSinceStartup - startTime)) {
				life.transform.localScale = Vector3.Lerp (finalScale, startScale, t);
				yield return null;
			}
			life.transform.localScale = startScale;

			if (callback != null) {
				yield return new WaitForSeconds (0.5f);

				callback();
			}
		}
	}

	public void Grow() {
		StartCoroutine(AnimGrow());
	}

	IEnumerator AnimGrow() {
		// Scale & move
		Vector3 startPosition = transform.localPosition;
		// Doubles the local y offset and scales to 1.3 over about 1 s of scaled time.
		Vector3 finalPosition = new Vector3(startPosition.x, startPosition.y * 2, startPosition.z);
		for (float t = 0f; t <= 1f; t += Time.deltaTime) {
			transform.localScale = myTween.easeOutBack(Vector3.one, Vector3.one * 1.3f, t);
			transform.localPosition = myTween.easeOutBack(startPosition, finalPosition, t);
			yield return null;
		}

		transform.localScale = Vector3.one * 1.3f;
		transform.localPosition = finalPosition;
	}

	public void Show(LifebarDelegate callback) {
		// Activated first, because Unity cannot start a coroutine on an inactive GameObject.
		gameObject.SetActive(true);
		StartCoroutine(AnimShow(callback));
	}

	public void Hide() {
		// Hide only slides the bar up 150 units; it never deactivates the object.
		if (gameObject.activeSelf) {
			StartCoroutine(AnimHide());
		}
	}

	IEnumerator AnimShow(LifebarDelegate callback) {
		// Prepare
		transform.position = new Vector3(0f, 0f, transform.position.z);
		transform.localScale = Vector3.one * 3f;

		StartCoroutine(AnimShowX(0.0f, life1));
		StartCoroutine(AnimShowX(0.2f, life2));
		// Waits only on life3, which has the longest delay and the same duration as the other two
		// marks.
		yield return StartCoroutine(AnimShowX(0.4f, life3));

		float startTime = Time.realtimeSinceStartup;
		// Pauses 0.3 s of unscaled time.
		for (float t = 0f; t < 0.3f; t = Time.realtimeSinceStartup - startTime) {
			yield return null;
		}

		// Scale & Move
		Vector3 startPosition = transform.localPosition;
		Vector3 finalPosition = new Vector3(0f, -30f, transform.localPosition.z);

		startTime = Time.realtimeSinceStartup;
		// Shrinks from 3× to 1× and moves to y = -30 over about 1/3 s of unscaled time.
		for (float t = 0f; t < 1f; t = 3f * (Time.realtimeSinceStartup - startTime)) {
			transform.localScale = Vector3.Lerp(Vector3.one * 3, Vector3.one, t);
			transform.localPosition = Vector3.Lerp(startPosition, finalPosition, t);
			yield return null;
		}

		transform.localScale = Vector3.one;
		transform.localPosition = finalPosition;

		if (callback != null) {
			callback();
		}
	}

	IEnumerator AnimShowX(float delay, tk2dSprite X) {
		X.gameObject.SetActive(true);
		X.transform.localScale = Vector3.zero;

		yield return new WaitForSeconds(delay);

		float startTime = Time.realtimeSinceStartup;
		// A factor of 2.5 makes each mark's pop-in last 0.4 s of unscaled time.
		for (float t = 0f; t < 1f; t = 2.5f * (Time.realtimeSinceStartup - startTime)) {
			X.transform.localScale = myTween.easeSpring(Vector3.zero, Vector3.one, t);
			yield return null;
		}

		X.transform.localScale = Vector3.one;
	}

	IEnumerator AnimHide() {
		Vector3 startPosition = transform.localPosition;
		Vector3 finalPosition = new Vector3(startPosition.x, startPosition.y + 150, startPosition.z);

		float startTime = Time.realtimeSinceStartup;
		// Rises 150 units over about 0.45 s of unscaled time.
		for (float t = 0f; t < 1f; t = 2.2f * (Time.realtimeSinceStartup - startTime)) {
			transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);
			yield return null;
		}

		transform.localPosition = finalPosition;
	}
}
