using UnityEngine;

/// <summary>
/// One text drawn by several stacked text meshes (e.g. outline and fill): the text goes to every
/// direct child's tk2dTextMesh.
/// </summary>
public class Combinedtk2dTextMesh : MonoBehaviour
{
	public string Text
	{
		set
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				tk2dTextMesh mesh = transform.GetChild(i).GetComponent<tk2dTextMesh>();
				if (mesh != null)
				{
					mesh.text = value;
				}
			}
		}
	}
}
