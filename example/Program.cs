using System;
using UnityEngine;

// The host: loads the first scene and steps frames, printing what the game logs.
// Usage: dotnet run --project example [frames]
// or, the game server stand-in until stopped: dotnet run --project example -- --server [port]
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "--server")
		{
			GameServer server = new GameServer(args.Length > 1 ? int.Parse(args[1]) : 0);
			System.Console.WriteLine("GAME_SERVER_URL=" + server.SyncUrl + " LEVEL_SERVER_URL=" + server.LevelUrl);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		// Unless the settings name the game's servers, this run starts its own stand-in of them on
		// 127.0.0.1, so the game reaches no other address.
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null || Environment.GetEnvironmentVariable("LEVEL_SERVER_URL") == null)
		{
			GameServer local = new GameServer(0);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? local.SyncUrl);
			Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", Environment.GetEnvironmentVariable("LEVEL_SERVER_URL") ?? local.LevelUrl);
		}
		SceneTable.Register();
		Application.LoadLevel(SceneTable.FirstScene);
		Host.Run(frames);
		System.Console.WriteLine("Stopped after frame " + Time.frameCount + " in scene " + Application.loadedLevelName);
	}
}
