using System;
using System.Reflection;
using UnityEngine;

// The host's scene table: the root objects of each scene, and the concrete types of fields that
// a scene would fill. Scenes and art are not written: the Unity stand-in fills the rest with
// placeholders.
public static partial class SceneTable
{
	public const string FirstScene = "sceneMenu";

	public static void Register()
	{
		Host.Scenes["sceneMenu"] = Menu;
		Host.Scenes["sceneLoading"] = delegate { Root<LoadingScript>(); };
		RegisterGame();
		RegisterMap();
	}

	static T Root<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	// A reference that the scene gives a field.
	static void Assign(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	// The camera that the game takes as Camera.main: a tk2d camera of the 1280 x 800 screen.
	static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dCamera>();
		return camera;
	}

	// The sword drawn in the sword panel: one holder pair per Lives level and one without Freeze.
	static void SwordIcon()
	{
		SwordIconSetter icon = Root<SwordIconSetter>();
		Assign(icon, "HolderLeft", new GameObject[5]);
		Assign(icon, "HolderRight", new GameObject[5]);
	}

	// Dialogs and panels wait hidden in a scene until they are shown.
	static void Hidden(Type owner, params string[] fields)
	{
		foreach (string field in fields)
		{
			Host.Bind(owner, field, owner.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FieldType, false);
		}
	}

	static void Menu()
	{
		// The dialogs start active, as in the scene: their Start hides them one frame later.
		Hidden(typeof(SceneMenuController), "menuBar");
		// One dim overlay for every dialog. The settings dialog's own dialogs stand beside it, not
		// under it, since it hides itself when it hands over to one; the plain Dialog made first is
		// its instructions dialog.
		Host.Bind(typeof(SettingsDialog), "aboutDialog", typeof(AboutDialog));
		Root<ScriptDimm>();
		Root<Dialog>();
		Root<AboutDialog>();
		Root<LanguageDialog>();
		Root<LogoutDialog>();
		Root<GooglePlayErrorDialog>();
		Root<SceneMenuController>();
	}
}
