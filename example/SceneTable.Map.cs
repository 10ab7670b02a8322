using UnityEngine;

public static partial class SceneTable
{
	static void RegisterMap()
	{
		Host.Scenes["sceneMap"] = delegate { Root<SceneControllerMap>(); };
	}
}
