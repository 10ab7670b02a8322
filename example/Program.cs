using System;
using UnityEngine;

// The host: loads the first scene and steps frames, printing what the game logs.
// Usage: dotnet run --project example [frames]
public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		SceneTable.Register();
		Application.LoadLevel(SceneTable.FirstScene);
		Host.Run(frames);
		System.Console.WriteLine("Stopped after frame " + Time.frameCount + " in scene " + Application.loadedLevelName);
	}
}
