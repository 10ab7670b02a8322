using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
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
		// Its first run comes before the reset, so that the call below makes the only audio object.
		RuntimeHelpers.RunClassConstructor(typeof(ScriptAudio).TypeHandle);
		Host.Reset();
		NewAudioObject();
		Application.LoadLevel(scene);
	}

	// The audio object of a fresh process: ScriptAudio makes it once, in its static constructor,
	// which reflection does not run a second time; a call of it from IL does.
	static readonly Action NewAudioObject = AudioConstructor();

	static Action AudioConstructor()
	{
		DynamicMethod method = new DynamicMethod("ScriptAudio.cctor", null, Type.EmptyTypes, typeof(ScriptAudio).Module, true);
		ILGenerator il = method.GetILGenerator();
		il.Emit(OpCodes.Call, typeof(ScriptAudio).TypeInitializer);
		il.Emit(OpCodes.Ret);
		return (Action)method.CreateDelegate(typeof(Action));
	}

	// A player who has cleared `cleared` levels (a score of 10 and a star each) and stands on
	// level `current`.
	public static void Progress(int cleared, int current)
	{
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		for (int i = 0; i < cleared; i++)
		{
			PlayerData.scores.Add(10);
			PlayerData.dbStars.Add(1);
		}
		PlayerData.currentLevel = current;
	}

	// Loads level n of the game scene as a player who has reached level `reached`, with a sword of
	// these abilities (level 1 each), full score per item and no items or blades of an earlier run.
	public static LevelController Level(int level, int reached, params SwordController.Type[] abilities)
	{
		SwordController.GetSword().myFeatures.Clear();
		foreach (SwordController.Type ability in abilities)
		{
			SwordController.GetSword().AddFeature(SwordController.FindFeatureOfType(ability), false);
		}
		LevelController.ActiveItems.Clear();
		SetStatic(typeof(ScriptBlade), "activeBlades", new List<ScriptBlade>());
		ScriptScorebar.ScorePerItem = 10;
		Progress(reached - 1, reached);
		PlayerPrefs.SetInt("level", level);
		Load("sceneGame");
		return LevelController.SINGLETON;
	}

	// A level the player has passed (no tutorial), once the GO text has gone and the waves are
	// thrown.
	public static LevelController StartLevel(int level, params SwordController.Type[] abilities)
	{
		Level(level, 127, abilities);
		Until(() => !LevelController.SINGLETON.isPausedFormations, 300);
		return LevelController.SINGLETON;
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

	// A swipe of the mouse between two points of the game scene's world (one unit a screen pixel,
	// centred).
	public static void Swipe(Vector3 from, Vector3 to)
	{
		Input.SetMousePosition(new Vector3(from.x + 640f, from.y + 400f, 0f));
		Input.SetMouseButton(0, true);
		Host.Step();
		Input.SetMousePosition(new Vector3(to.x + 640f, to.y + 400f, 0f));
		Host.Step();
		Input.SetMouseButton(0, false);
		Host.Step();
	}

	public static void Cut(ScriptModel item)
	{
		Vector3 at = item.transform.position;
		Swipe(at + Vector3.left * 120f, at + Vector3.right * 120f);
	}

	// Waits for a flying item that matches, well on screen and (when alone) clear of the others: a
	// swipe across it cuts it alone.
	public static ScriptModel Await(Func<ScriptModel, bool> match, int maxFrames = 2400, bool alone = true)
	{
		ScriptModel found = null;
		Until(() => (found = LevelController.ActiveItems.Find(m => m != null && m.canSlice && match(m) && Mathf.Abs(m.transform.position.x) < 520f && Mathf.Abs(m.transform.position.y) < 300f && (!alone || Alone(m)))) != null, maxFrames);
		return found;
	}

	static bool Alone(ScriptModel item)
	{
		return LevelController.ActiveItems.TrueForAll(m => m == null || m == item || ((Vector2)(m.transform.position - item.transform.position)).magnitude > 250f);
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

	public static T Field<T>(object target, string name)
	{
		return (T)Field(target, name);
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
