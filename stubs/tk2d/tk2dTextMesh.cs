// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text, colour and scale, draws nothing.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	// Glyph size used for the size estimate (one glyph is half as wide as it is high).
	const float GlyphHeight = 32f;

	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	// Nothing is built; values are kept as set.
	public void Commit()
	{
	}

	// One line, every glyph the same size, centred on the object.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		int length = str == null ? 0 : str.Length;
		return new Bounds(Vector3.zero, new Vector3(length * GlyphHeight * 0.5f * scale.x, GlyphHeight * scale.y, 0));
	}
}
