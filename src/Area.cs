/*
 * Base for a panel that slides in horizontally to x = 0 and out to x = -320, tracking progress in
 * a four-step state and raising OnStatusChanged on each change. Show activates the object, starts
 * the slide-in coroutine and calls the OnShow hook that subclasses override. Hide runs the
 * slide-out, which deactivates the object at its end. A Show arriving mid-hide switches the state
 * to SlidingOn, which the hide loop checks each frame before giving way. GetContentLength gives
 * how far content made of equal rows extends past the camera's visible height.
 */
using System.Collections;

using UnityEngine;

public class Area : MonoBehaviour {

	[SerializeField]
	private int ItemScrollCount;

	[SerializeField]
	private int ItemHeight;

	/// <summary>
	/// Получает высоту контнета
	/// </summary>
	public float GetContentLength(){
		
		float CameraHeight = Camera.main.GetComponent<tk2dCamera> ().ScreenExtents.height;
	
		// Example: 10 rows of 80 with a 480-tall camera give 320; content shorter than the screen
		// gives a negative result.
		return ItemScrollCount * ItemHeight - CameraHeight;
	}



    public enum Result { None, Close, Show}

    public delegate void OnStatusChangedEventHandler(Area sender);
    public event OnStatusChangedEventHandler OnStatusChanged;

    public enum State { Off, SlidingOn, On, SlidingOff}
    private State currentState = State.Off;

    public State CurrentState
    {
        get { return currentState; }
        private set
        {
            // Listeners hear only real changes; setting the same state again raises nothing.
            if (currentState != value)
            {
                currentState = value;
                if (OnStatusChanged != null)
                    OnStatusChanged(this);
            }
        }
    }

    public void Show()
    {
        if (CurrentState == State.On || CurrentState == State.SlidingOn)
        {
            return;
        }

		gameObject.SetActive (true);
        StartCoroutine(AnimShow());
		OnShow();
    }

    

    private IEnumerator AnimShow()
    {
		CurrentState = State.SlidingOn;
        Vector3 startPos = transform.localPosition;

        float t = 0;
        while (t < 1.0f)
        {
            transform.localPosition = myTween.easeOutBack(startPos, new Vector3(0, transform.localPosition.y, transform.localPosition.z), t);
            yield return null;
            // At 3.2 per second the slide takes about 0.31 s.
            t += 3.2f * Time.deltaTime;
        }

        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        CurrentState = State.On;
    }

    public void Hide()
    {
        StartCoroutine(AnimHide());
    }

    

    private IEnumerator AnimHide()
    {
		CurrentState = State.SlidingOff;

        float t = 0;
        while (t < 1.0f)
        {
            // A Show during the slide takes over: the hide ends here.
            if (CurrentState == State.SlidingOn)
                yield break;
            transform.localPosition = myTween.easeInBack(new Vector3(0, transform.localPosition.y, transform.localPosition.z), new Vector3(-320f, transform.localPosition.y, transform.localPosition.z), t);
            yield return null;
            t += 4.4f * Time.deltaTime;
        }

		transform.localPosition = new Vector3 (-320f, transform.localPosition.y, transform.localPosition.z);
		gameObject.SetActive(false);
		CurrentState = State.Off;
    }

    public static Area GetActiveArea()
    {
		return FindObjectOfType(typeof(Area)) as Area;
    }

	protected virtual void OnShow() {}
}
