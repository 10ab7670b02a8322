using System;
using System.Reflection;
using UnityEngine;

// Drives the game as the host does: the example's scene table and the stand-in's player loop.
public static class Play
{
	static Play()
	{
		SceneTable.Register();
	}

	// A clean player loop with the scene loaded; the game's own statics stay as they are.
	public static void Load(string scene)
	{
		Host.Reset();
		// The audio object of a fresh process: ScriptAudio makes it once, in its static constructor.
		typeof(ScriptAudio).TypeInitializer.Invoke(null, null);
		Application.LoadLevel(scene);
	}

	public static void Frames(int count)
	{
		Host.Run(count);
	}

	// Steps frames until the condition holds; fails after maxFrames.
	public static void Until(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return;
			Host.Step();
		}
		if (!condition())
			throw new TimeoutException("condition not met after " + maxFrames + " frames");
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// A button of the scene: the tk2d item sends its handler to the object that holds it.
	public static void Click(Component target, string handler, object argument = null)
	{
		target.gameObject.SendMessage(handler, argument);
	}

	// A key press seen by the next frame's Update.
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Step();
		Input.SetKey(key, false);
	}

	public static object Field(object target, string name)
	{
		return Member(target.GetType(), name).GetValue(target);
	}

	public static void SetStatic(Type type, string name, object value)
	{
		Member(type, name).SetValue(null, value);
	}

	static FieldInfo Member(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return field;
		}
		throw new MissingFieldException(type.Name, name);
	}
}
