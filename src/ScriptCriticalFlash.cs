using UnityEngine;

/// <summary>
/// Flash at a critical cut; it removes itself after its lifetime.
/// </summary>
public class ScriptCriticalFlash : MonoBehaviour
{
	[SerializeField]
	private float lifetime = 0.5f;

	void Start()
	{
		Destroy(gameObject, lifetime);
	}
}
