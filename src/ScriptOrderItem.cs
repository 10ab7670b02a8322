/*
 * Shows one ingredient counter of an order, displaying the remaining count while it is above zero
 * and a completed sprite otherwise. Take lowers the count with a pulse. Reset raises the count one
 * step at a time, and each step spawns a temporary ingredient sprite that flies along a curve to a
 * target point.
 */
using UnityEngine;
using System.Collections;

public class ScriptOrderItem : ScriptItem
{
	[SerializeField]
	private tk2dTextMesh countMesh;
	[SerializeField]
	private tk2dSprite completedSprite;

	private int count;
	/// <summary>
	/// The setter switches between the count text and the completed sprite. Either reference may be
	/// null and is then skipped.
	/// </summary>
	public int Count 
	{ 
		get { return count; }
		set
		{
			count = value;

			if (count > 0)
			{
				if (completedSprite != null) completedSprite.gameObject.SetActive(false);
				if (countMesh != null) countMesh.gameObject.SetActive(true);
				if (countMesh != null) countMesh.text = Count.ToString();
			}
			else
			{
				if (completedSprite != null) completedSprite.gameObject.SetActive(true);
				if (countMesh != null) countMesh.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Does nothing once the count is zero, so the count never goes negative through this path.
	/// </summary>
	public void Take()
	{
		if (Count > 0)
		{
			--Count;
			StartCoroutine(AnimPulse());
		}
	}

	public void Reset(int count, Vector3 finalPosition, bool render = true)
	{
		StartCoroutine(AnimReset(count, finalPosition, render));
	}

	/// <summary>
	/// Starts after a random 0 to 0.1 s delay and raises Count by one every 0.15 s until it reaches
	/// count. A count already at or above the target spawns nothing.
	/// </summary>
	private IEnumerator AnimReset(int count, Vector3 finalPosition, bool render)
	{
		yield return new WaitForSeconds(Random.Range(0.0f, 0.1f));
		itemTypeSprite.GetComponent<Renderer>().enabled = render;
		while (Count < count)
		{
			++Count;
			StartCoroutine(AnimResetOne(finalPosition));
			yield return new WaitForSeconds(0.15f);
		}
		yield return new WaitForSeconds(0.15f);
	}

	/// <summary>
	/// The flying copy uses the inherited itemTypeSprite's collection and sprite id, so it looks
	/// like this counter's icon.
	/// </summary>
	private IEnumerator AnimResetOne(Vector3 finalPosition)
	{
		tk2dSprite ingredient = new GameObject("ingredient").AddComponent<tk2dSprite>();
		ingredient.SetSprite(itemTypeSprite.Collection, itemTypeSprite.spriteId);
		ingredient.transform.position = new Vector3(transform.position.x, transform.position.y, finalPosition.z);
		Vectrosity.VectorLine line = new Vectrosity.VectorLine("line", new Vector3[10], null, 1.0f, Vectrosity.LineType.Continuous);
		// The curve starts at the counter, bends through a randomly offset control point and ends
		// at finalPosition.
		line.MakeCurve(ingredient.transform.position, ingredient.transform.position + new Vector3(Random.Range(-150f, 10f), Random.Range(-150f, 150f), 0), finalPosition, finalPosition);

		// Advancing by 2 * deltaTime makes the flight last about half a second of scaled time.
		for (float t = 0; t < 1.0f; t += 2.0f * Time.deltaTime)
		{
			ingredient.transform.localScale = Vector3.Lerp(Vector3.one * 1.5f, Vector3.one, t);
			ingredient.transform.position = line.GetPoint3D01(t);
			yield return null;
		}
		Object.Destroy(ingredient.gameObject);
	}

	/// <summary>
	/// A 0.5 s real-time pulse around unit scale, finishing exactly at Vector3.one.
	/// </summary>
	private IEnumerator AnimPulse()
	{
		float startTime = Time.realtimeSinceStartup;		
		for (float t = 0; t < 1; t = 2 * (Time.realtimeSinceStartup - startTime))
		{
			transform.localScale = myTween.easePulse(Vector3.one, 0.25f, t);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}
}
