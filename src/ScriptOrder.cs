/*
 * Shows one pizza order as a row of ingredient counters on a sliced background, with an order
 * number and a panel for a wrong ingredient. Init deactivates the object, sets the number, and
 * sets the recipe. Setting the recipe builds one ScriptOrderItem per ingredient from the
 * GetItemCountInOrder table and lays out the row. TakeIn then lowers the matching counters as
 * ingredients arrive and updates isCompleted, or shows the wrong-ingredient panel. Show, SlideOn,
 * SlideOff, Hide and ResetOrder run tween coroutines. Most of them time their tweens by real time,
 * so they keep running when Time.timeScale changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptOrder : MonoBehaviour
{	
	/// <summary>
	/// Each value is a recipe whose ingredient counts come only from GetItemCountInOrder. A value
	/// with no case there yields an order with no items, which OrderType marks completed at once.
	/// </summary>
	public enum Type
	{
		Margherita,
		LaNapoletana,
		Funghi,
		LaNapoletana2,
		AlVerde,
		
		NoNameItaly4,
		NoNameItaly5,
		NoNameItaly6,
		Pepperoni,
		Mexicana,
		
		HotHawaii,
		SFigami,
		Vegetariana,
		Broccoli,
		Onioni,
		
		Egyptiana,
		TonnoECipolle,
		Mockba,
		GingerVeggie,
		TikkaMasala,
		
		Calabrese,
		Marinara,
		RedHeat
	}

	/// <summary>
	/// Static, so it is shared by every order. TakeIn uses it to play at most one removal sound per
	/// 1.1 seconds across all orders together.
	/// </summary>
	private static float onRemoveTime = 0;
	/// <summary>
	/// Width in local units of one ingredient slot. InitOrderTable, AnimHide and AnimSlideOff all
	/// derive widths from it.
	/// </summary>
	private const int ITEM_SIZE = 60;

	[SerializeField]
	private ScriptOrderItem orderItemPrefab;
	[SerializeField]
	private tk2dSlicedSprite bg;
	[SerializeField]
	private tk2dTextMesh orderNumberTextMesh;
	
	private int orderNumber;
	/// <summary>
	/// The setter also writes the number into the text mesh, so orderNumberTextMesh must be
	/// assigned before this is set.
	/// </summary>
	public int OrderNumber 
	{ 
		get { return orderNumber; }
		set
		{
			orderNumber = value;
			orderNumberTextMesh.text = value.ToString();
		}
	}

	private Type orderType;
	/// <summary>
	/// Setting the recipe asks the table for a count for every FormationItem.ItemType and
	/// instantiates a counter under bg for each type with a positive count. New counters are
	/// appended to orderItems, and the row is then laid out. Example: Margherita gives counters for
	/// Paradajka (10) and Syr (8), so TotalCount is 18. isCompleted stays true only when no type
	/// has a count.
	/// </summary>
	public Type OrderType
	{
		get { return orderType; }
		set 
		{ 
			orderType = value; 
			TotalCount = 0;
			isCompleted = true;
						
			foreach (FormationItem.ItemType itemtype in System.Enum.GetValues(typeof(FormationItem.ItemType)))
			{
				int count = GetItemCountInOrder(orderType, itemtype);
				if (count > 0)
				{
					ScriptOrderItem item = ((GameObject)Object.Instantiate(orderItemPrefab.gameObject)).GetComponent<ScriptOrderItem>();
					item.transform.parent = bg.transform;
					item.ItemType = itemtype;
					item.Count = count;
					TotalCount += count;
					orderItems.Add(item);
					isCompleted = false;
				}
			}
			InitOrderTable();
		}
	}

	/// <summary>
	/// The recipe total fixed when OrderType is set. Count, by contrast, is the live sum of what is
	/// still missing.
	/// </summary>
	public int TotalCount
	{
		get;
		private set;
		
	}

	private List<ScriptOrderItem> orderItems = new List<ScriptOrderItem>();
	/// <summary>
	/// Sum of the remaining counts. It falls as TakeIn calls Take on the items and rises again
	/// during a reset.
	/// </summary>
	public int Count
	{
		get 
		{
			int totalCount = 0;
			foreach (ScriptOrderItem item in orderItems)
			{
				totalCount += item.Count;
			}
			return totalCount;
		}
	}
	
	/// <summary>
	/// Bitwise OR of the integer values of the item types that still have a nonzero count; types
	/// already filled drop out of the result.
	/// </summary>
	public int ItemMask
	{
		get
		{
			int itemMask = 0;
			foreach (ScriptOrderItem item in orderItems)
			{
				if (item.Count > 0)
				{
					itemMask |= (int)item.ItemType;
				}
			}
			return itemMask;
		}
	}

	/// <summary>
	/// True once every counter has reached zero. ResetOrder clears it, and only the contained
	/// branch of TakeIn recomputes it.
	/// </summary>
	public bool isCompleted
	{
		get; 
		private set;
	}

	[SerializeField]
	private ScriptOrderItem wrongIngredient;
	[SerializeField]
	private AudioClip incomeSound;
	[SerializeField]
	private AudioClip finishedSound;
	[SerializeField]
	private AudioClip[] onRemoveSounds;
	[SerializeField]
	private AudioClip wrongIngredientSound;

	/// <summary>
	/// The object is deactivated first, so the order stays hidden until Show or SlideOn activates
	/// it. The wrong-ingredient panel starts hidden as well.
	/// </summary>
	public void Init(int orderNumber, Type orderType)
	{
		gameObject.SetActive(false);
		OrderNumber = orderNumber;
		OrderType = orderType;
		wrongIngredient.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sizes bg to fit the counters and offsets bg, the number badge and the wrong-ingredient panel
	/// from that width. Example with 3 items: orderSize = 10 + 180 = 190 and xOffset = 52 - 190 =
	/// -138. So bg x = -68, the badge x = -100, the panel x = 190 - 69 + 3 = 124, and the items sit
	/// at x = 35, 95 and 155.
	/// </summary>
	private void InitOrderTable()
	{
		float orderSize = 10 + ITEM_SIZE * orderItems.Count;
		float xOffset = 52f - orderSize;
		bg.transform.localPosition = new Vector3(xOffset / 2 + 1, bg.transform.localPosition.y, bg.transform.localPosition.z);
		orderNumberTextMesh.transform.parent.localPosition = new Vector3(xOffset / 2 - 31, orderNumberTextMesh.transform.parent.localPosition.y, orderNumberTextMesh.transform.parent.localPosition.z);
		
		wrongIngredient.transform.parent.localPosition = new Vector3(orderSize + xOffset / 2 + 3, wrongIngredient.transform.parent.localPosition.y, wrongIngredient.transform.parent.localPosition.z);
		
		bg.dimensions = new Vector2(orderSize, bg.dimensions.y);
		// Counters start at x = 35 and step by ITEM_SIZE. The z of -5 places them in front of the
		// background.
		float x = 35;
		foreach (ScriptOrderItem item in orderItems)
		{			
			item.transform.localPosition = new Vector3(x, 0, -5);
			x += ITEM_SIZE;
		}
	}

	public delegate void ResetDelegate();
	/// <summary>
	/// Refills every counter back to its recipe amount with flying-ingredient animations aimed at
	/// position. The callback runs once the refill is done, before the order tweens back.
	/// </summary>
	public void ResetOrder(Vector3 position, ResetDelegate callback)
	{
		isCompleted = false;
		// Vector3.back is (0,0,-1), so this raises position.z by 3.
		position -= Vector3.back * 3;
		StartCoroutine(AnimResetOrder(position, callback));
	}

	/// <summary>
	/// Moves the order to the world origin at 1.5x scale, refills the counters and clears the
	/// wrong-ingredient panel. It then invokes the callback and returns to where it started.
	/// </summary>
	private IEnumerator AnimResetOrder(Vector3 position, ResetDelegate callback)
	{		
		Vector3 startPosition = transform.position;
		Vector3 finalPosition = new Vector3(0, 0, startPosition.z);
		float startTime = Time.realtimeSinceStartup;
		// t is three times the elapsed real time, so each phase lasts about a third of a second.
		// The assignments after the loop snap to the exact end values, because the last frame's t
		// is below 1.
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.position = myTween.easeOutBack(startPosition, finalPosition, t);
			transform.localScale = myTween.easeOutBack(Vector3.one, Vector3.one * 1.5f, t);
			yield return null;
		}
		transform.position = finalPosition;
		transform.localScale = Vector3.one * 1.5f;

		// The wait is the longest refill among the counters, 0.15 s per missing unit, matching
		// AnimReset's step. Example: a counter at 6 of 10 needs 4 steps, so the wait is 0.6 s.
		float waittime = 0;
		foreach (ScriptOrderItem orderItem in orderItems)
		{
			int itemsCount = GetItemCountInOrder(orderType, orderItem.ItemType);
			float wt = (itemsCount - orderItem.Count) * 0.15f;
			if (wt > waittime)
			{
				waittime = wt;
			}
			// Passing the recipe count makes each counter climb back to its full amount, one step
			// per spawned ingredient.
			orderItem.Reset(itemsCount, position, true);
		}
		yield return new WaitForSeconds(waittime);
		// render false turns the panel's item sprite off while its count climbs to 1. The 0.65 s
		// wait below covers that climb before the panel is hidden.
		wrongIngredient.Reset(1, position, false);
		yield return new WaitForSeconds(0.65f);
		wrongIngredient.transform.parent.gameObject.SetActive(false);

		if (callback != null)
		{
			 callback();
		}

		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.position = myTween.easeInBack(finalPosition, startPosition, t);
			transform.localScale = myTween.easeInBack(Vector3.one * 1.5f, Vector3.one, t);
			yield return null;
		}
		transform.position = startPosition;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Applies one collected ingredient to this order. A type that is not in the recipe changes no
	/// counter. A type that is in the recipe lowers every matching counter and recomputes
	/// completion.
	/// </summary>
	public void TakeIn(FormationItem.ItemType itemType)
	{
		if (!Contain(itemType))
		{
			// Only these three types bring up the wrong-ingredient panel and its sound; any other
			// unlisted type is ignored.
			if (itemType == FormationItem.ItemType.Jahoda || itemType == FormationItem.ItemType.Pomaranc || itemType == FormationItem.ItemType.Hruska)
			{
				ScriptAudio.PlaySound(wrongIngredientSound);
				wrongIngredient.transform.parent.gameObject.SetActive(true);
				wrongIngredient.ItemType = itemType;
				wrongIngredient.Count = 0;
				// The sprite renderer is re-enabled here because AnimResetOrder turned it off when
				// it reset the panel.
				wrongIngredient.transform.GetChild(0).GetComponent<Renderer>().enabled = true;
			}
		}
		else
		{
			bool completed = true;
			foreach (ScriptOrderItem item in orderItems)
			{
				if (item.ItemType == itemType)
				{
					// The static timestamp throttles removal sounds across all orders, so a burst
					// of matches within 1.1 s plays a single sound.
					if (Time.realtimeSinceStartup - onRemoveTime > 1.1f)
					{
						ScriptAudio.PlaySound(onRemoveSounds[Random.Range(0, onRemoveSounds.Length)]);
						onRemoveTime = Time.realtimeSinceStartup;
					}
					item.Take();
				}				
				// Checked for every counter, not only the matched one, so the order is complete
				// only when all counts are at or below zero.
				completed &= item.Count <= 0;
			}

			isCompleted = completed;
		}
	}

	/// <summary>
	/// Linear search of the built counters. A recipe ingredient whose count was zero has no
	/// counter, so it counts as not contained.
	/// </summary>
	public bool Contain(FormationItem.ItemType itemType)
	{
		foreach (ScriptOrderItem item in orderItems)
		{
			if (item.ItemType == itemType)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Activates the object before starting the coroutine, since Unity does not start coroutines on
	/// an inactive object.
	/// </summary>
	public void Show(float delay, bool last = false)
	{
		gameObject.SetActive(true);
		StartCoroutine(AnimShow(delay, last));
	}

	/// <summary>
	/// Pops the order in from zero to 1.5x scale, holds it for delay plus 0.8 s of real time, then
	/// moves it to its slot while shrinking it back to 1x.
	/// </summary>
	private IEnumerator AnimShow(float delay, bool last)
	{
		float startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one * 1.5f, t);
			yield return null;
		}
		transform.localScale = Vector3.one * 1.5f;

		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < delay + 0.8f; t = Time.realtimeSinceStartup - startTime)
		{
			yield return null;
		}
	
		Vector3 startPosition = transform.localPosition;
		Vector3 finalPosition = new Vector3(0, 100, startPosition.z);
		// The last order moves to local y = 0 instead of the y = 100 used for the others.
		if (last)
		{
			finalPosition = new Vector3(0, 0, startPosition.z);
		}
		
		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);
			transform.localScale = myTween.easeInBack(Vector3.one * 1.5f, Vector3.one, t);
			yield return null;
		}
		transform.localPosition = finalPosition;
		transform.localScale = Vector3.one;
	}

	public void Hide(Vector3 pos)
	{
		StartCoroutine(AnimHide(pos));
	}
	
	/// <summary>
	/// Moves the order to pos at 2x scale, holds it, then slides it 250 units up.
	/// </summary>
	private IEnumerator AnimHide(Vector3 pos)
	{
		float width = 10 + ITEM_SIZE * orderItems.Count;
		float xOffset = 52f - width;
		// Recomputes the table width from InitOrderTable to shift pos. Example with 2 items: width
		// 130, xOffset -78, and (-39 - 27) * 2 = -132 times Vector3.left moves pos 132 units
		// right.
		pos += (xOffset / 2 - 27) * 2 * Vector3.left;

		Vector3 startPosition = transform.position;
		float startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.position = myTween.easeOutBack(startPosition, pos, t);
			transform.localScale = myTween.easeOutBack(Vector3.one, Vector3.one * 2, t);
			yield return null;
		}
		transform.position = pos;
		transform.localScale = Vector3.one * 2;

		// WaitForSeconds uses scaled time, unlike the real-time tween loops around it.
		yield return new WaitForSeconds(1.0f);		

		Vector3 finalPosition = transform.position + Vector3.up * 250;
		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			transform.position = myTween.easeOutBack(pos, finalPosition, t);
			yield return null;
		}
		transform.position = finalPosition;
	}

	/// <summary>
	/// Activates the object, slides it to its local origin and plays incomeSound.
	/// </summary>
	public void SlideOn()
	{
		gameObject.SetActive(true);
		StartCoroutine(AnimSlideOn());
		ScriptAudio.PlaySound(incomeSound);
	}

	private IEnumerator AnimSlideOn()
	{
		Vector3 startPosition = transform.localPosition;
		Vector3 finalPosition = new Vector3(0, 0, startPosition.z);
		float startTime = Time.realtimeSinceStartup;
		
		// The factor 2.5 makes this tween last about 0.4 s of real time.
		for (float t = 0; t < 1; t = 2.5f * (Time.realtimeSinceStartup - startTime))
		{
			transform.localPosition = myTween.easeSpring(startPosition, finalPosition, t);
			yield return null;
		}
		transform.localPosition = finalPosition;
	}

	/// <summary>
	/// The activeSelf check avoids starting a coroutine on an inactive object.
	/// </summary>
	public void SlideOff()
	{
		if (gameObject.activeSelf)
		{
			StartCoroutine(AnimSlideOff());
		}
	}

	/// <summary>
	/// Shrinks the background away while the order slides aside. The number badge then pulses and
	/// swaps to a pizza icon, and its text is hidden.
	/// </summary>
	private IEnumerator AnimSlideOff()
	{
		int width = orderItems.Count * ITEM_SIZE + 52;
		Vector3 startPosition = transform.localPosition;
		// width / 2 is integer division, and OrderNumber spaces the orders apart in x and z.
		// Example with 3 items and order 2: width = 232, so x becomes start.x - 290 + 116 + 30 =
		// start.x - 144, and z rises by 2.
		Vector3 finalPosition = new Vector3(startPosition.x - 290 + width  / 2 + 15 * OrderNumber, startPosition.y, startPosition.z + OrderNumber);
		
		Vector3 bgStartPosition = bg.transform.localPosition;
		Vector3 bgFinalPosition = new Vector3(bgStartPosition.x - 27, bgStartPosition.y, bgStartPosition.z);
		
		float startTime;
		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			bg.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
			bg.transform.localPosition = Vector3.Lerp(bgStartPosition, bgFinalPosition, t);
			transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);
			yield return null;
		}
		transform.localPosition = finalPosition;
		bg.transform.localScale = Vector3.zero;
		bg.transform.localPosition = bgFinalPosition;

		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			orderNumberTextMesh.transform.parent.localScale = myTween.easeOutSine(Vector3.one, Vector3.one * 1.5f, t);
			yield return null;
		}

		orderNumberTextMesh.transform.parent.localScale = Vector3.one * 1.5f;
		// The sprite is swapped at peak scale, just before the shrink back to 1x.
		orderNumberTextMesh.transform.parent.GetComponent<tk2dSprite>().SetSprite("order_icon_pizza");

		orderNumberTextMesh.gameObject.SetActive(false);
		startTime = Time.realtimeSinceStartup;
		for (float t = 0; t < 1; t = 3 * (Time.realtimeSinceStartup - startTime))
		{
			orderNumberTextMesh.transform.parent.localScale = myTween.easeInSine(Vector3.one * 1.5f, Vector3.one, t);
			yield return null;
		}
		orderNumberTextMesh.transform.parent.localScale = Vector3.one;
	}	
	
	/// <summary>
	/// Fixed recipe table used both when building the counters and when refilling them on reset. It
	/// returns 0 for any ingredient not listed for the order, and for any order value without a
	/// case.
	/// </summary>
	public static int GetItemCountInOrder(Type orderType, FormationItem.ItemType itemType)
	{
		switch(orderType)
		{
			case Type.Margherita:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 10;
				if (itemType == FormationItem.ItemType.Syr) return 8;
			}
			break;
			
			case Type.LaNapoletana:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 9;
				if (itemType == FormationItem.ItemType.Ancovicka) return 8;
				if (itemType == FormationItem.ItemType.Syr) return 8;
			}
			break;
			
			case Type.Funghi:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 11;
				if (itemType == FormationItem.ItemType.Huba) return 9;
			}
			break;
			
			case Type.LaNapoletana2:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 7;
				if (itemType == FormationItem.ItemType.Ancovicka) return 9;
				if (itemType == FormationItem.ItemType.Chilli) return 8;
			}
			break;
			
			case Type.AlVerde:
			{
				if (itemType == FormationItem.ItemType.Paprika) return 7;
				if (itemType == FormationItem.ItemType.Huba) return 9;
				if (itemType == FormationItem.ItemType.Syr) return 8;
			}
			break;

			case Type.NoNameItaly4:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 10;
				if (itemType == FormationItem.ItemType.Sunka) return 5;
				if (itemType == FormationItem.ItemType.Chilli) return 9;
			}
			break;			
			
			case Type.NoNameItaly5:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 6;
				if (itemType == FormationItem.ItemType.Sunka) return 6;
				if (itemType == FormationItem.ItemType.Huba) return 3;
				if (itemType == FormationItem.ItemType.Syr) return 5;
			}
			break;
			
			case Type.NoNameItaly6:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 7;
				if (itemType == FormationItem.ItemType.Syr) return 8;
				if (itemType == FormationItem.ItemType.Paprika) return 9;
			}
			break;
			
			case Type.Pepperoni:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 8;
				if (itemType == FormationItem.ItemType.Salama) return 7;
				if (itemType == FormationItem.ItemType.Syr) return 6;
			}
			break;
			
			case Type.Mexicana:
			{
				if (itemType == FormationItem.ItemType.Cibula) return 6;
				if (itemType == FormationItem.ItemType.Slanina) return 5;
				if (itemType == FormationItem.ItemType.Salama) return 6;
				if (itemType == FormationItem.ItemType.Kukurica) return 5;
			}
			break;
			
			case Type.HotHawaii:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 5;
				if (itemType == FormationItem.ItemType.Ananas) return 4;			
				if (itemType == FormationItem.ItemType.Chilli) return 7;
				if (itemType == FormationItem.ItemType.Syr) return 5;
			}
			break;
			
			case Type.Calabrese:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 5;			
				if (itemType == FormationItem.ItemType.Salama) return 3;
				if (itemType == FormationItem.ItemType.Syr) return 7;
				if (itemType == FormationItem.ItemType.Oliva) return 6;
			}
			break;

			case Type.Marinara:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 10;
				if (itemType == FormationItem.ItemType.Paprika) return 6;
				if (itemType == FormationItem.ItemType.Sunka) return 4;
				if (itemType == FormationItem.ItemType.Huba) return 5;
			}
			break;

			case Type.SFigami:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 6;
				if (itemType == FormationItem.ItemType.Sunka) return 4;
				if (itemType == FormationItem.ItemType.Figa) return 8;
				if (itemType == FormationItem.ItemType.Syr) return 5;
			}
			break;
			
			case Type.Vegetariana:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 6;
				if (itemType == FormationItem.ItemType.Oliva) return 5;
				if (itemType == FormationItem.ItemType.Figa) return 7;
				if (itemType == FormationItem.ItemType.Syr) return 5;
			}
			break;

			case Type.Broccoli:
			{
				if (itemType == FormationItem.ItemType.Brokolica) return 4;
				if (itemType == FormationItem.ItemType.Huba) return 5;
				if (itemType == FormationItem.ItemType.Paradajka) return 7;
				if (itemType == FormationItem.ItemType.Syr) return 6;
			}
			break;
			
			case Type.Onioni:
			{
				if (itemType == FormationItem.ItemType.Cibula) return 8;
				if (itemType == FormationItem.ItemType.Huba) return 5;
				if (itemType == FormationItem.ItemType.Cesnak) return 3;
				if (itemType == FormationItem.ItemType.Syr) return 4;
			}
			break;
			
			case Type.Egyptiana:
			{
				if (itemType == FormationItem.ItemType.Figa) return 10;
				if (itemType == FormationItem.ItemType.Oliva) return 6;
				if (itemType == FormationItem.ItemType.Chilli) return 2;
				if (itemType == FormationItem.ItemType.Paradajka) return 5;
			}
			break;
			
			case Type.TonnoECipolle:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 7;
				if (itemType == FormationItem.ItemType.Losos) return 6;
				if (itemType == FormationItem.ItemType.Cibula) return 5;
				if (itemType == FormationItem.ItemType.Syr) return 6;
			}
			break;
			
			case Type.Mockba:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 8;
				if (itemType == FormationItem.ItemType.Ancovicka) return 5;
				if (itemType == FormationItem.ItemType.Losos) return 6;
				if (itemType == FormationItem.ItemType.Chilli) return 3;
			}
			break;

			case Type.RedHeat:
			{
				if (itemType == FormationItem.ItemType.Chilli) return 9;
				if (itemType == FormationItem.ItemType.Cesnak) return 5;
				if (itemType == FormationItem.ItemType.Salama) return 4;
				if (itemType == FormationItem.ItemType.Syr) return 5;
			}
			break;

			case Type.GingerVeggie:
			{
				if (itemType == FormationItem.ItemType.Paradajka) return 5;
				if (itemType == FormationItem.ItemType.Syr) return 4;
				if (itemType == FormationItem.ItemType.Cesnak) return 3;
				if (itemType == FormationItem.ItemType.Paprika) return 5;
				if (itemType == FormationItem.ItemType.Ginger) return 8;
			}
			break;
			
			case Type.TikkaMasala:
			{
				if (itemType == FormationItem.ItemType.Sunka) return 5;
				if (itemType == FormationItem.ItemType.Cesnak) return 4;
				if (itemType == FormationItem.ItemType.Chilli) return 4;
				if (itemType == FormationItem.ItemType.Syr) return 5;
				if (itemType == FormationItem.ItemType.Paradajka) return 5;
			}
			break;
		}		
		
		return 0;		
	}
}
