using UnityEngine;

/// <summary>
/// Icons (lives, golds or stars) flying one after another between the panel and a point. The state
/// tells when the first icon has arrived and when the last one has.
/// </summary>
public class CoinsScript : MonoBehaviour
{
	public enum Type
	{
		Lives,
		Golds,
		Stars
	}

	public enum State
	{
		None,
		Flying,
		FirstEnded,
		End
	}

	// Seconds one icon takes to fly, and between two icons leaving.
	private const float FlightTime = 0.6f;
	private const float Interval = 0.05f;

	private State state = State.None;
	private Vector3 startPosition;
	private Vector3 endPosition;
	private int count;
	private float time;

	/// <summary>
	/// Adding flies the icons from where this object was created to end; spending flies them back
	/// out of end. The type chooses only the icons' art.
	/// </summary>
	public void Init(Type type, bool add, Vector3 end, int count)
	{
		this.count = count;
		startPosition = add ? transform.position : end;
		endPosition = add ? end : transform.position;
		time = 0f;
		state = State.Flying;
	}

	public State GetState()
	{
		return state;
	}

	/// <summary>
	/// FirstEnded lasts at least one frame, even for a single icon, because callers wait on it
	/// before they wait on End.
	/// </summary>
	void Update()
	{
		if (state != State.Flying && state != State.FirstEnded)
			return;
		time += Time.deltaTime;
		// The object itself carries the leading icon.
		transform.position = Vector3.Lerp(startPosition, endPosition, time / FlightTime);
		if (state == State.Flying)
		{
			if (time >= FlightTime)
				state = State.FirstEnded;
		}
		else if (time >= FlightTime + (count - 1) * Interval)
		{
			state = State.End;
			Destroy(gameObject);
		}
	}
}
