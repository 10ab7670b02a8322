using UnityEngine;

/// <summary>
/// Juice splash decal with its colour and size; it removes itself once Duration has passed.
/// </summary>
public class ScriptSplash : MonoBehaviour
{
	public Color color = Color.white;
	public float scale = 1f;
	public float Duration = 2f;

	private float age;

	// Duration is read every frame because creators set it after Instantiate.
	void Update()
	{
		age += Time.deltaTime;
		if (age >= Duration)
		{
			Destroy(gameObject);
		}
	}
}
