// Stand-in for 2D Toolkit's tk2dCamera: a pixel-perfect camera of a native resolution; draws nothing.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 1280;
	public int nativeResolutionHeight = 800;

	// The visible area in world units, centred on the camera: one unit a native pixel.
	public Rect ScreenExtents
	{
		get { return new Rect(-nativeResolutionWidth * 0.5f, -nativeResolutionHeight * 0.5f, nativeResolutionWidth, nativeResolutionHeight); }
	}
}
