using UnityEngine;

public static partial class SceneTable
{
	static void RegisterGame()
	{
		Host.Scenes["sceneGame"] = delegate { Root<GameController>(); };
	}
}
