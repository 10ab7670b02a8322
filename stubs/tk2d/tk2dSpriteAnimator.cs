// Stand-in for 2D Toolkit's tk2dSpriteAnimator and tk2dSpriteAnimationClip: a clip runs for a set time, then AnimationCompleted fires; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name = "default";
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	// How long a clip plays, in scaled seconds.
	public const float ClipTime = 1f;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	[NonSerialized] tk2dSpriteAnimationClip playing;
	[NonSerialized] float elapsed;

	// Plays the default clip from its start.
	public void Play()
	{
		playing = new tk2dSpriteAnimationClip();
		elapsed = 0;
	}

	void Update()
	{
		if (playing == null)
		{
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= ClipTime)
		{
			tk2dSpriteAnimationClip clip = playing;
			playing = null;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, clip);
			}
		}
	}
}
