/*
 * Builds a vertical column of ScriptOrder objects from an array of order types and feeds collected
 * items into the current one, moving to the next order when it completes. Init must run first,
 * because it fills the orders list and resets currentOrderIndex, which CurrentOrder, TakeIn,
 * Contain and GetItemsMask all read. Completion runs through the animSwap coroutine, which sets
 * isCompletedAll and raises OnCompleted after the last order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;

public class OrdersController : MonoBehaviour 
{
	public delegate void ResetDelegate();
	public delegate void OnCompletedEventHandler( object sender );
	public delegate void OrderbarDelegate();
	
	[SerializeField]
	private ScriptOrder orderPrefab;
	
	[SerializeField]
	private ScriptCook cook;
	[SerializeField]
	private tk2dSprite cookTrash;
	
	[SerializeField]
	private AudioClip finishedSound;
	[SerializeField]
	private AudioClip[] trashSounds;
	
	/// <summary>
	/// Index 0 is the first order to fill, and currentOrderIndex walks upward through the list.
	/// </summary>
	private List<ScriptOrder> orders = new List<ScriptOrder>();
	private int currentOrderIndex;
	
	private int totalItemsCount;
	
	public event OnCompletedEventHandler OnCompleted;
	
	private const float ORDER_SPACE = 50f;
	
	public int OrdersCount
	{
		// Counts the current order and every order after it. The count stays at 1 once the last
		// order completes, because the index stays on that order.
		get { return orders.Count - currentOrderIndex; }
	}

	public int ItemsCount
	{
		get 
		{ 
			return 0;
		}
	}
	
	public ScriptOrder CurrentOrder
	{
		// Throws on an empty list, so Init needs at least one type. After the last order
		// completes, the index stays on it, which is why the public methods check isCompletedAll
		// first.
		get { return orders[currentOrderIndex]; }
	}
	
	public bool isCompletedAll { get; set; }
	
	public void Init(ScriptOrder.Type[] orders)
	{
		totalItemsCount = 0;
		
		isCompletedAll = false;
		this.orders.Clear();
		// Integer arithmetic centres the column on y = 0 with 110 units between orders. With three
		// orders, top starts at 110 and ends at -110.
		float top = (110 * (orders.Length-1))/2;
		for (int i=0; i<orders.Length; i++)
		{
			var order = Object.Instantiate(this.orderPrefab) as ScriptOrder;
			order.transform.parent = transform;
			order.transform.position = new Vector3(0,top,order.transform.position.z);
			// Orders are created top first, each takes its type from the end of the array, and
			// each is inserted at the front, so the list ends up in array order. With three types,
			// index 0 holds orders[0] at y -110 with number 3, and index 2 holds orders[2] at y
			// 110 with number 1.
			order.Init(i+1, orders[orders.Length-i-1]);
			this.orders.Insert(0, order);
			totalItemsCount += order.TotalCount;
			top -= 110;
		}
		
		currentOrderIndex = 0;
	}
	
	public void ResetOrder(ResetDelegate callback, bool infobubble = false)
	{
		StartCoroutine(ShowTrashAnim(callback, infobubble));
	}
	
	private IEnumerator ShowTrashAnim(ResetDelegate callback, bool infobubble)
	{
		cook.transform.localPosition = new Vector3(0,0,100);
		cook.Init(ScriptCook.Type.Trash,-700f, true);
		if (infobubble)
		{
			string bubbleText = LanguageManager.Instance.GetTextValue("TutorialGame.BadIngredient");
			ScriptCook.BubbleIcon[] icons = { new ScriptCook.BubbleIcon("jahoda", 1.5f, 0), new ScriptCook.BubbleIcon("red_wrong", 1f, 1) };
			cook.AddBubble(bubbleText, icons);
		}
		
		// The order's reset callback plays a random trash sound and hides the trash sprite. It
		// leaves the cook showing when the info bubble is up.
		CurrentOrder.ResetOrder(cookTrash.transform.position, ()=> {
			ScriptAudio.PlaySound( trashSounds[UnityEngine.Random.Range(0, trashSounds.Length)] );
			cookTrash.gameObject.SetActive(false);
			if (!infobubble)
				cook.HideCook();
		});
		// The caller's callback runs from the cook's callback, only in that state, not when this
		// coroutine ends.
		cook.ShowCook(delegate(ScriptCook sender) {
			// The callback runs only when the cook reports On.
			if (sender.CurrentState == ScriptCook.State.On) if (callback != null) callback();
		});
		yield return new WaitForSeconds(0.5f);
		// The trash sprite appears half a second after the cook and order animations start.
		cookTrash.gameObject.SetActive(true);
	}
	
	public void TakeIn(FormationItem.ItemType itemType)
	{
		if (!this.gameObject.activeSelf) return;
		if (isCompletedAll) return;
		
		// Rejects items during the 0.75 s slide-off, while the completed order is still current.
		if (CurrentOrder.isCompleted) return;
		
		CurrentOrder.TakeIn(itemType);
		if (CurrentOrder.isCompleted)
		{
			StartCoroutine (animSwap());
		}
	}
	
	public bool Contain(FormationItem.ItemType itemType)
	{
		if (!this.gameObject.activeSelf) return false;
		// Once every order is done, any item type is reported as contained.
		if (isCompletedAll) return true;
		
		return CurrentOrder.Contain(itemType);
	}
	
	public float GetPercOfIssue()
	{
		int currentTotalCount = 0;
		foreach(var order in orders)
		{
			currentTotalCount += order.Count;
		}
		// Gives the fraction of all items no longer counted by the orders. For example, a total of
		// 10 with counts summing to 4 gives 0.6.
		return (totalItemsCount - currentTotalCount) / (float)totalItemsCount;
	}
	
	public int GetItemsMask()
	{
		if (!this.gameObject.activeSelf || isCompletedAll) return 0;
		return CurrentOrder.ItemMask;
	}
	
	private IEnumerator animSwap()
	{
		CurrentOrder.SlideOff();
		
		yield return new WaitForSeconds(0.75f);
		
		// The index never passes the last order; reaching it sets isCompletedAll instead.
		if (currentOrderIndex < orders.Count-1)
		{
			currentOrderIndex++;
		}
		else
		{
			isCompletedAll = true;
		}

		if (!isCompletedAll)
			CurrentOrder.SlideOn();
		else
		{
			ScriptAudio.PlaySound(finishedSound);
			
			if (OnCompleted != null) OnCompleted(this);
		}
	}
	
	public void Show(OrderbarDelegate callback)
	{
		gameObject.SetActive(true);
		StartCoroutine( AnimShow(callback));
	}
	
	private IEnumerator AnimShow(OrderbarDelegate callback)
	{
		// With three orders, delay is 0.9 and indices 2 and 1 start 0.3 s apart. Index 0 then
		// waits 2.36 s plus 0.4 s, so the callback fires about 3.36 s after Show.
		float delay = orders.Count * 0.3f;
		for (int i=orders.Count-1; i>=0; i--)
		{
			if (i > 0)
			{
				orders[i].Show(delay, false);
				yield return new WaitForSeconds(0.3f);
			}
			else
			{
				orders[i].Show(delay, true);
				yield return new WaitForSeconds(1.13f + delay + 0.33f);
				yield return new WaitForSeconds(0.4f);
			}
		}
		
		if (callback != null) callback();
	}
	
	public void Hide()
	{
		// Starts (Count-1)*65 units left of the controller and steps 130 right per order. Three
		// orders therefore land at x -130, 0 and 130, all 150 below.
		Vector3 targetPosition = transform.position + Vector3.down * 150f + Vector3.left * (orders.Count -1) * 65f;
		foreach(ScriptOrder order in orders)
		{
			order.Hide( targetPosition );
			targetPosition += Vector3.right * 130f;
		}
	}
}
