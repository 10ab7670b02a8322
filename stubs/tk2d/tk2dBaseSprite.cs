// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite): keep their values, draw nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool FlipX;
	public int spriteId;
	// The name of the sprite shown, kept so that what was set can be read back.
	public string spriteName;
	// Not serialized, so a scene placeholder does not get a blank collection.
	tk2dSpriteCollectionData collection;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	public void SetSprite(string name)
	{
		spriteName = name;
		spriteId = collection != null ? collection.GetSpriteIdByName(name) : -1;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string name)
	{
		collection = newCollection;
		SetSprite(name);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int id)
	{
		collection = newCollection;
		spriteId = id;
		spriteName = newCollection != null ? newCollection.GetSpriteName(id) : null;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(spriteCollection, spriteName);
		return sprite;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipBottomLeft = Vector2.zero;
	[SerializeField] Vector2 clipTopRight = Vector2.one;

	public Rect ClipRect
	{
		get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
		set
		{
			clipBottomLeft = new Vector2(value.x, value.y);
			clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}
