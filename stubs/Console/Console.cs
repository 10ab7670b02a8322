// Stand-in for a debug console component (global Console with ToggleShow): keeps whether it is shown, draws nothing.
using UnityEngine;

public class Console : MonoBehaviour
{
	public bool show;

	public void ToggleShow()
	{
		show = !show;
	}
}
