// Stand-in for the EasyFont plug-in's EasyFontTextMesh: keeps its text and size, draws nothing.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	[SerializeField] string text = "";
	[SerializeField] float size = 16f;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public float Size
	{
		get { return size; }
		set { size = value; }
	}

	// One line, every glyph Size high and half as wide, centred on the object.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		int length = str == null ? 0 : str.Length;
		return new Bounds(Vector3.zero, new Vector3(length * size * 0.5f, size, 0));
	}
}
