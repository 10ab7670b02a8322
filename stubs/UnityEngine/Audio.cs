// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): keeps values, plays nothing.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Pause()
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
