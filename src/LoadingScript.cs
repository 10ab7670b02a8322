using UnityEngine;

/// <summary>
/// Controller of the loading scene. The scene that loads it first sets LevelName (the scene to
/// open) and prevScene (where the player comes from); it opens LevelName and clears the loading
/// screen flags. LevelName and prevScene stay for the next scene to read.
/// </summary>
public class LoadingScript : MonoBehaviour
{
	public enum sceneType
	{
		Menu,
		Map,
		Game
	}

	public static string LevelName;
	public static sceneType prevScene;

	/// <summary>
	/// Loading from the menu or back to it (the globe loading screen).
	/// </summary>
	public static bool zemegulaLoading;

	/// <summary>
	/// Reloading the map after a Facebook login started there.
	/// </summary>
	public static bool ixsavikLoading;

	void Start()
	{
		zemegulaLoading = false;
		ixsavikLoading = false;
		Application.LoadLevel(LevelName);
	}
}
