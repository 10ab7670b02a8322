using UnityEngine;

/// <summary>
/// Exposes color and scale as plain fields that animation can drive. Runs in edit mode as well.
/// </summary>
[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour {
	
	private tk2dBaseSprite sprite;
	private tk2dTextMesh textMesh;
	
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	
	void Start () {
		sprite = GetComponent<tk2dBaseSprite>();
		textMesh = GetComponent<tk2dTextMesh> ();

		// Seeds color and scale from the component so the first Update keeps them. A text mesh
		// overrides a sprite's values.
		if (sprite != null) {
			color = sprite.color;
			scale = sprite.scale;
		}

		if (textMesh != null) {
			color = textMesh.color;
			scale = textMesh.scale;
		}
	}
	
	void Update () {
		DoUpdate();
	}
	
	private void DoUpdate() {
		if(sprite != null) {
			if (sprite.color != color || sprite.scale != scale) {
				sprite.color = color;
				sprite.scale = scale;
			}
		}

		if(textMesh != null) {
			if ((textMesh.color != color || textMesh.scale != scale)) {
				if (textMesh.color != color)
					textMesh.color = color;
				if (textMesh.scale != scale)
					textMesh.scale = scale;
				// Commit rebuilds the text mesh and only runs when a value changed.
				textMesh.Commit();
			}
		}
	}
}
