/*
 * Keeps one persistent audio object that plays looping music and one-shot sounds, and stores the
 * music and sound on/off flags in PlayerPrefs. The static constructor builds that object on first
 * use, with a listener, an AudioSource and a CoroutineRunner that hosts the fade coroutines.
 * PlayMusic always remembers the requested clip, so turning music back on resumes it. ChangeMusic
 * crossfades through silence, and ChangeMusicVolume ramps toward a target level, both timed on
 * real time.
 */
using UnityEngine;
using System.Collections;

public static class ScriptAudio 
{
	
	static ScriptAudio()
	{
		// A missing key defaults to 1, so both flags start on.
		_isSounds = PlayerPrefs.GetInt("isSounds", 1) == 0 ? false : true;
		_isMusic = PlayerPrefs.GetInt("isMusic", 1) == 0 ? false : true;
		
		GameObject _audioObj = new GameObject("AudioObject");
		
		_audioObj.AddComponent<AudioListener>();
		audioSource = _audioObj.AddComponent<AudioSource>();
		_coroutineObject = _audioObj.AddComponent<CoroutineRunner>();
		// Without this the object would be destroyed on scene load and the static fields would
		// point to a dead source.
		Object.DontDestroyOnLoad(_audioObj);
	}
	
	private static bool _isMusic;
	public static bool isMusic
	{
		get
		{
			return _isMusic;
		}
		set
		{
			_isMusic = value;
			PlayerPrefs.SetInt("isMusic", value ? 1 : 0);
			if(value)
			{
				PlayMusic(lastPlayedMusic);
			}
			else
			{
				StopMusic();
			}
		}
	}
	
	private static bool _isSounds;
	public static bool isSounds
	{
		get
		{
			return _isSounds;
		}
		set
		{
			_isSounds = value;
			PlayerPrefs.SetInt("isSounds", value ? 1 : 0);
		}
	}
	
	private static AudioClip lastPlayedMusic;
	
	private static AudioSource audioSource;
	private static MonoBehaviour _coroutineObject;
	
	public static void PlayMusic(AudioClip music)
	{
		lastPlayedMusic = music;
		// Passing the clip that is already assigned does nothing, so the track does not restart.
		if(isMusic && music != audioSource.clip)
		{
			// This cancels a fade in progress so two fades never fight over the volume.
			_coroutineObject.StopAllCoroutines();
			_coroutineObject.StartCoroutine(ChangeMusic(music));
		}
	}
	public static void StopMusic()
	{
		audioSource.clip = null;
		audioSource.Stop();
	}
	
	public static void PlaySound(AudioClip audioClip)
	{
		if(isSounds && audioClip != null)
		{
			// It plays at the world origin, next to the listener created above.
			AudioSource.PlayClipAtPoint(audioClip, Vector3.zero);
		}
	}
	
	private static IEnumerator ChangeMusic(AudioClip music)
	{
		float startTime = Time.realtimeSinceStartup;
		
		// With no clip playing there is nothing to fade out, so the new clip starts at once.
		if(audioSource.clip != null)
		{
			float t = 0f;		
			while( t < 1f)
			{
				audioSource.volume = 1f - t;				
				yield return null;
				// The value is half the real seconds elapsed, so each fade lasts about 2 seconds
				// whatever Time.timeScale is.
				t = 0.5f * (Time.realtimeSinceStartup - startTime);
			}
		}
		
		
		audioSource.volume = 0;
		audioSource.clip = music;
		audioSource.Play();
		audioSource.loop = true;
		
		yield return null;
		
		startTime = Time.realtimeSinceStartup;
		
		float t2 = 0f;
		while( t2 < 1f)
		{
			audioSource.volume = t2;
			yield return null;
			t2 = 0.5f * (Time.realtimeSinceStartup - startTime);
		}
		audioSource.volume = 1f;
		
		yield return null;
	}
	
	public static void ChangeMusicVolume(float val)
	{
		if(isMusic && audioSource.clip != null)
		{	
			_coroutineObject.StartCoroutine(ChangeVolumeCoroutine(val));
		}
	}
	
	private static IEnumerator ChangeVolumeCoroutine(float val)
	{
		
		float startTime = Time.realtimeSinceStartup;
		float currVolume = audioSource.volume;
		
		if(currVolume < val)
		{			
			// Each frame the step is half of the total elapsed time since the ramp began, so the
			// steps grow larger as the ramp goes on.
			for(float t = currVolume; t < val; t += 0.5f * (Time.realtimeSinceStartup - startTime) )
			{
				audioSource.volume = t;
				yield return null;
			}
		}
		else
		{
			for(float t = currVolume; t > val; t -= 0.5f * (Time.realtimeSinceStartup - startTime) )
			{
				audioSource.volume = t;
				yield return null;
			}
		}	
		
		// This sets the exact target, because the loops stop at the first value past it.
		audioSource.volume = val;	
	}
}
