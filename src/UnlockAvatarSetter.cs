/*
 * Shows one unlock slot in one of three forms: a locked key, an unlocked key, or the unlocked key
 * together with a player avatar. For the six uids listed in both SetAvatarUnlocked methods only
 * the unlocked key is shown; any other uid gets an avatar built by PlayerData.CreatePlayerSprite.
 * The Anim variant pops the key in with a scale tween and a sound, but only when the key is not
 * already active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnlockAvatarSetter : MonoBehaviour {

	[SerializeField]
	private tk2dSprite Avatar;

	[SerializeField]
	private tk2dSprite keyLocked;

	[SerializeField]
	private tk2dSprite keyUnlocked;

	[SerializeField]
	private AudioClip soundUnlock;

	[SerializeField]
	private float index;

	public void SetLocked()
	{
		Avatar.gameObject.SetActive(false);
		keyLocked.gameObject.SetActive(true);
		keyUnlocked.gameObject.SetActive(false);
	}

	public void SetAvatarUnlocked(string uid)
	{
		if(uid == "997" || uid == "998" || uid == "999" || uid == "1" || uid == "2" || uid == "3")
		{
			SetKeyUnlocked();
		}
		else
		{
			Avatar.gameObject.SetActive(true);
			keyUnlocked.gameObject.SetActive(true);
			keyLocked.gameObject.SetActive(false);
			PlayerData.CreatePlayerSprite(Avatar, uid);
		}
	}

	public IEnumerator SetAvatarUnlockedAnim(string uid)
	{
		if(uid == "997" || uid == "998" || uid == "999" || uid == "1" || uid == "2" || uid == "3")
		{
			if(!keyUnlocked.gameObject.activeInHierarchy)
			{
				   yield return StartCoroutine (SetKeyUnlockedAnim());
			}
		}
		else
		{
			Avatar.gameObject.SetActive(true);
			keyUnlocked.gameObject.SetActive(true);
			keyLocked.gameObject.SetActive(false);
			PlayerData.CreatePlayerSprite(Avatar, uid);
		}

		yield return null;
	}

	private void SetKeyUnlocked()
	{
		Avatar.gameObject.SetActive(false);
		keyLocked.gameObject.SetActive(false);
		keyUnlocked.gameObject.SetActive(true);
	}

	private IEnumerator SetKeyUnlockedAnim()
	{
		Avatar.gameObject.SetActive(false);
		keyLocked.gameObject.SetActive(false);
		keyUnlocked.gameObject.SetActive(true);
		yield return StartCoroutine (AnimUnlock (keyUnlocked.gameObject));
	}

	/// <summary>
	/// Grows obj from zero to full scale over about half a second, because t rises by twice the
	/// frame time, using an ease-out-back curve. It then sets the scale to exactly one, since the
	/// loop ends with t at or past 1 without drawing that final value.
	/// </summary>
	public IEnumerator AnimUnlock(GameObject obj)
	{
		obj.transform.localScale = Vector3.zero;
		ScriptAudio.PlaySound(soundUnlock);
		
		float t = 0;
		while(t < 1)
		{
			obj.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one,t);
			yield return null;
			t+= 2*Time.deltaTime;
		}
		
		obj.transform.localScale = Vector3.one;
		yield return null;
	}
}
