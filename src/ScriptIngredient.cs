/*
 * Ingredient tile built on ScriptItem that shows a red alert tint and swaps its item icon for
 * bonus text. It slides to new positions and plays a removal animation that ends by destroying the
 * object.
 */
using UnityEngine;
using System.Collections;

public class ScriptIngredient : ScriptItem 
{
	[SerializeField]
	private tk2dTextMesh bonusText;
	[SerializeField]
	private ParticleSystem bonusEffect;
	
	[SerializeField]
	private tk2dSprite tableSprite;
	[SerializeField]
	private tk2dSprite alertTableSprite;
	
	public float AlertTableAlpha
	{
		set
		{
			// A zero alpha hides the alert sprite, and any other value shows it tinted red at that
			// alpha.
			if (value == 0f)
			{
				alertTableSprite.gameObject.SetActive(false);
			}
			else
			{
				alertTableSprite.gameObject.SetActive(true);
				alertTableSprite.color = new Color(1f,0,0,value);
			}
		}
	}
	
	public bool isBonus
	{
		get { return bonusText.gameObject.activeSelf; }
		set 
		{ 
			bonusText.gameObject.SetActive(value);
			itemTypeSprite.gameObject.SetActive(!value);
		}
	}
	
	public void MoveTo(Vector3 finalPosition, float speed)
	{
		if (transform.localPosition != finalPosition)
		{
			// Restarts the move toward the new target; StopAllCoroutines also stops a running
			// AnimRemove.
			StopAllCoroutines();
			StartCoroutine( AnimMoveTo(finalPosition, speed) );
		}
	}
	
	private IEnumerator AnimMoveTo(Vector3 finalPosition, float speed)
	{
		while(transform.localPosition != finalPosition)
		{
			// Speed is in local units per unit of Common.deltaGameTime, so each step follows game
			// time.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, finalPosition, speed*Common.deltaGameTime);
			yield return null;
		}
	}
	
	public void Remove()
	{
		StartCoroutine( AnimRemove() );
	}
	
	private IEnumerator AnimRemove()
	{
		Vector3 startPosition = bonusText.transform.localPosition;
		Vector3 finalPosition = new Vector3(startPosition.x, startPosition.y + 50f, startPosition.z);
		Color startColor = bonusText.color;
		Color finalColor = new Color(startColor.r,startColor.g,startColor.b, 0f);
		
		bonusEffect.gameObject.SetActive(true);
		float t = 0;
		while (t < 1)
		{
			if (isBonus)
			{
				bonusText.transform.localPosition = Vector3.Lerp(startPosition, finalPosition, t);
				bonusText.color = Color.Lerp(startColor, finalColor, t);
			}

			tableSprite.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);
			
			yield return null;
			// Lasts half a unit of game time. The bonus text rises 50 and fades only when isBonus
			// is set, while the table always shrinks.
			t += 2 * Common.deltaGameTime;
		}
		Destroy(gameObject);
	}
}
