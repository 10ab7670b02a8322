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
		SceneTable.Register();
		Application.LoadLevel(SceneTable.FirstScene);
		Host.Run(frames);
		System.Console.WriteLine("Stopped after frame " + Time.frameCount + " in scene " + Application.loadedLevelName);
	}
}
