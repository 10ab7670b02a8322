// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteCollectionSize: a runtime atlas that keeps its sprite names, rects and texture, draws nothing.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string[] spriteNames = new string[0];

	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		tk2dSpriteCollectionData data = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
		data.spriteNames = names;
		return data;
	}

	// -1 when the collection has no sprite of that name.
	public int GetSpriteIdByName(string name)
	{
		return Array.IndexOf(spriteNames, name);
	}

	internal string GetSpriteName(int id)
	{
		return id >= 0 && id < spriteNames.Length ? spriteNames[id] : null;
	}
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForTk2dCamera()
	{
		return new tk2dSpriteCollectionSize();
	}
}
