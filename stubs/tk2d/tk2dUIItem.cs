// Stand-in for 2D Toolkit's tk2dUIItem, tk2dUIToggleButton and tk2dUIToggleControl: a click raises the events and sends the named message with the item itself; draws nothing.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	[field: NonSerialized] public event Action OnClick;
	[field: NonSerialized] public event Action<tk2dUIItem> OnClickUIItem;

	// A click as a tap on the item would make it.
	public void SimulateClick()
	{
		Clicked();
		if (OnClick != null)
		{
			OnClick();
		}
		if (OnClickUIItem != null)
		{
			OnClickUIItem(this);
		}
		Send(SendMessageOnClickMethodName);
	}

	protected virtual void Clicked()
	{
	}

	protected void Send(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
		{
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
		}
	}
}

public class tk2dUIToggleButton : tk2dUIItem
{
	public string SendMessageOnToggleMethodName = "";
	[SerializeField] bool isOn;

	// Setting it from code sends nothing.
	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; }
	}

	protected override void Clicked()
	{
		isOn = !isOn;
		Send(SendMessageOnToggleMethodName);
	}
}

public class tk2dUIToggleControl : tk2dUIToggleButton
{
}
