// Stand-in for 2D Toolkit's layout and scrolling UI (tk2dUILayout, tk2dUILayoutItem, tk2dUIScrollableArea, tk2dUIMask, tk2dUITweenItem): keeps sizes, items and scroll values, draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUILayoutItem
{
	public tk2dUILayout layout;

	public static tk2dUILayoutItem FixedSizeLayoutItem()
	{
		return new tk2dUILayoutItem();
	}
}

public class tk2dUILayout : MonoBehaviour
{
	[NonSerialized] List<tk2dUILayoutItem> items = new List<tk2dUILayoutItem>();

	public int ItemCount
	{
		get { return items.Count; }
	}

	// The layout becomes a child of this one, at that place among the items (clamped to the list).
	public void AddLayoutAtIndex(tk2dUILayout layout, tk2dUILayoutItem item, int index)
	{
		item.layout = layout;
		items.Insert(Mathf.Clamp(index, 0, items.Count), item);
		layout.transform.parent = transform;
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
	public float VisibleAreaLength;
	public bool allowSwipeScrolling = true;
	public tk2dUILayout ContentLayoutContainer;
	[SerializeField] float value;

	// Scroll position, 0 (start) to 1 (end).
	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	public void SetScrollPercentWithoutEvent(float percent)
	{
		Value = percent;
	}
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1, 1);

	// Nothing is built; the size is kept.
	public void Build()
	{
	}
}

public class tk2dUITweenItem : MonoBehaviour
{
}
