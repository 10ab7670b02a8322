/*
 * Slides a dialog panel on and off screen with real-time coroutines and chains dialogs, so a new
 * one waits for the one already showing to leave. ShowDialog looks up the active Dialog. If
 * another one is up, it queues this one as that dialog's NextDialog and hides it. The first
 * ResultState set hides the dialog, and AnimSlideOff then reopens PrevDialog on Close or shows the
 * queued NextDialog. CurrentState moves Off, SlidingOn, On, SlidingOff, Off and raises
 * OnStatusChanged on each change.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Base class for dialogs
/// </summary>
public class Dialog : MonoBehaviour 
{
	//output
	public delegate void OnStatusChangedEventHandler(Dialog sender);
	public event OnStatusChangedEventHandler OnStatusChanged;
	public static Dialog GetActiveDialog()
	{
		// FindObjectOfType finds only active objects, so a dialog that has slid off and been
		// deactivated is not returned.
		return FindObjectOfType<Dialog>();
	}
	
	//---------------------------------------------------------
	public enum Result 
	{
		None,
		Close,
		Retry,
		PlayOn,
		Next,
		EndGame,
		Refill,
		Sword
	}
	
	public enum State
	{
		Off,
		SlidingOn,
		On,
		SlidingOff
	}
	
	private State currentState;
	protected Result resultState;	
	private Dialog NextDialog;
	protected Vector3 startPosition;

	[SerializeField] protected Vector2 slideOnPosition;
	[SerializeField] protected Vector2 finalPosition;
	[SerializeField] protected ScriptCook cook;
	[SerializeField] protected ScriptDimm dimm;
	[SerializeField] protected AudioClip slideOnSound;
	[SerializeField] protected AudioClip slideOffSound;
	
	public Dialog Next { get { return NextDialog; } }
	public Dialog PrevDialog { get; private set; }
	
	//properties
	public State CurrentState 
	{ 
		get { return currentState; }
		private set 
		{
			// Only a real change notifies listeners, so setting the same state twice raises
			// OnStatusChanged once.
			if (currentState != value)
			{
				currentState = value;
				if (OnStatusChanged != null) OnStatusChanged(this);
			}
		}
	}
	
	public Result ResultState
	{
		get { return resultState; }
		protected set 
		{
			// The first result wins, and later assignments are ignored until ShowDialog resets it
			// to None. The dimm stays up when PrevDialog brings its own dimm.
			if (resultState == Result.None)
			{
				resultState = value;
				if (dimm != null)
				{
					if (PrevDialog == null || PrevDialog.dimm == null)
						dimm.Hide();
				}
				HideDialog();
			}
		}
	}
	
	/// <summary>
	/// Runs on creation by Unity
	/// </summary>
	protected void Awake()
	{
		NextDialog = null;
		PrevDialog = null;
		currentState = State.Off;
		startPosition = transform.localPosition;
	}
	
	public void InitCook(ScriptCook.Type[] cooks)
	{
		// Random.Range with int bounds excludes the upper one, so the index is 0 to Length-1.
		if (cook != null && cooks != null && cooks.Length > 0)
			cook.Init(cooks[UnityEngine.Random.Range(0, cooks.Length)], 640.0f);
	}
	
	public void ShowDialog()
	{
		Dialog lastDialog;
		lastDialog = GetActiveDialog();
		
		if (lastDialog != this)
		{
			// This dialog is shown later by the other dialog's AnimSlideOff, once that dialog
			// reaches Off.
			if(lastDialog != null && lastDialog.CurrentState != State.Off)
			{
				lastDialog.NextDialog = this;
				if (lastDialog.dimm != null && dimm == null)
					lastDialog.dimm.Hide();
				lastDialog.HideDialog();
			}
			else if (CurrentState == State.Off)
			{
				if (cook != null && cook.CookType != ScriptCook.Type.None)
					cook.ShowCook();
				if (dimm != null)
					dimm.Show();
				// Re-arms ResultState, which otherwise ignores every assignment after the first.
				resultState = Result.None;
				// StartCoroutine fails on an inactive GameObject, so activation comes first.
				gameObject.SetActive(true);
				ScriptAudio.PlaySound(slideOnSound);
				StartCoroutine(AnimSlideOn());
				OnShow();
			}
		}
	}

	
	protected virtual void HideDialog()
	{
		ScriptAudio.PlaySound(slideOffSound);
		StartCoroutine(AnimSlideOff());
	}
	
	/// <summary>
	/// Slide dialog to start position
	/// </summary>
	protected IEnumerator AnimSlideOn()
	{
		CurrentState = State.SlidingOn;

		Vector3 slideOnPosition = new Vector3(this.slideOnPosition.x, this.slideOnPosition.y, startPosition.z);
		float startTime_ = Time.realtimeSinceStartup;
		float t = 0.0f;
		while (t < 1.0f)
		{
			transform.localPosition = myTween.easeOutBack(startPosition, slideOnPosition, t);
			yield return null;
			// t reaches 1 after about 1/3.2 ≈ 0.31 s of real time, so the slide still runs when
			// Time.timeScale is 0.
			t = 3.2f * (Time.realtimeSinceStartup - startTime_);
		}
		// The loop exits without drawing the frame where t passed 1, so the exact end position is
		// set here.
		transform.localPosition = slideOnPosition;
		
		CurrentState = State.On;
		OnSlidedOn();
	}
	
	/// <summary>
	/// Slide dialog to hide position
	/// </summary>
	protected IEnumerator AnimSlideOff()
	{
		//prepare
		while (CurrentState != State.On)
			yield return null;
		// The wait above means a hide requested mid slide-on starts only after that slide
		// finishes.
		if (cook != null && cook.CookType != ScriptCook.Type.None)
			cook.HideCook();
		
		CurrentState = State.SlidingOff;
		
		Vector3 slideOnPosition = new Vector3(this.slideOnPosition.x, this.slideOnPosition.y, startPosition.z);
		Vector3 finalPosition = new Vector3(this.finalPosition.x, this.finalPosition.y, startPosition.z);
		float startTime_ = Time.realtimeSinceStartup;
		float t = 0.0f;
		while (t < 1.0f)
		{
			transform.localPosition = myTween.easeInBack(slideOnPosition, finalPosition, t);
			yield return null;
			// 4.4 makes the slide-off about 0.23 s.
			t = 4.4f * (Time.realtimeSinceStartup - startTime_);
		}
		transform.localPosition = finalPosition;
		//end animation
		gameObject.SetActive(false);
		// OnHide runs after deactivation but before the state turns Off.
		OnHide();
		CurrentState = State.Off;

		// On Close the dialog returns to the one that led here. Otherwise it shows the queued
		// NextDialog, which takes this dialog as PrevDialog only if it has none yet; if it already
		// has one, this dialog drops its own back link.
		if (PrevDialog != null && ResultState == Result.Close)
		{
			PrevDialog.ShowDialog();
			PrevDialog = null;
		}
		else if (NextDialog != null)
		{
			if (NextDialog.PrevDialog == null)
				NextDialog.PrevDialog = this;
			else 
				PrevDialog = null;
			NextDialog.ShowDialog();
			NextDialog = null;
		}
	}
	protected IEnumerator AnimOnScreen(Vector3 startPos, Vector3 endPos)
	{
		CurrentState = State.SlidingOn;		
		float startTime_ = Time.realtimeSinceStartup;
		float t = 0.0f;
		while (t < 1.0f)
		{
			transform.localPosition = myTween.easeOutBack(startPos, endPos, t);
			yield return null;
			t = 3.2f * (Time.realtimeSinceStartup - startTime_);
		}
		transform.localPosition = endPos;
		CurrentState = State.On;
	}
	
	public virtual void OnClosePressed()
	{
		ResultState = Result.Close;
	}
	
	public virtual void CloseDialog()
	{
		ResultState = Result.Close;
	}
	
	#region Events
	protected virtual void OnSlidedOn() { }
	protected virtual void OnShow() { }
	protected virtual void OnHide() { }
	#endregion
}
