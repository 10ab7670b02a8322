// Stand-in for the Spine runtime (SkeletonAnimation, Spine.AnimationState, Spine.Skeleton): clips run for a set time and then raise Complete; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public string Name;
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		internal float time;
		internal int loops;
	}

	public class AnimationState
	{
		// How long one pass of a clip lasts, in scaled seconds.
		public const float ClipTime = 1f;

		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event CompleteDelegate Complete;

		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.Animation = new Animation();
			entry.Animation.Name = animationName;
			entry.Loop = loop;
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			tracks.TryGetValue(trackIndex, out entry);
			return entry;
		}

		// Complete fires at the end of every pass of a looping clip and once for any other clip.
		internal void Update(float delta)
		{
			foreach (int track in new List<int>(tracks.Keys))
			{
				TrackEntry entry = tracks[track];
				if (!entry.Loop && entry.loops > 0)
				{
					continue;
				}
				entry.time += delta;
				if (entry.time >= ClipTime)
				{
					entry.time -= ClipTime;
					entry.loops++;
					if (Complete != null)
					{
						Complete(this, track, entry.loops);
					}
				}
			}
		}
	}

	public class Skeleton
	{
		public float R = 1, G = 1, B = 1, A = 1;

		public void SetColor(Color color)
		{
			R = color.r;
			G = color.g;
			B = color.b;
			A = color.a;
		}
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	// Not serialized: every instance, clones included, gets its own.
	[NonSerialized] Spine.AnimationState animationState;
	[NonSerialized] Spine.Skeleton skeletonData;

	public Spine.AnimationState state
	{
		get
		{
			if (animationState == null)
			{
				animationState = new Spine.AnimationState();
			}
			return animationState;
		}
	}

	public Spine.Skeleton skeleton
	{
		get
		{
			if (skeletonData == null)
			{
				skeletonData = new Spine.Skeleton();
			}
			return skeletonData;
		}
	}

	void Update()
	{
		if (animationState != null)
		{
			animationState.Update(Time.deltaTime);
		}
	}
}
