using System;
using System.IO;
using System.Runtime.CompilerServices;

// Gives the whole test run a fresh data folder before any of the game's statics load from it.
static class TestSetup
{
	[ModuleInitializer]
	internal static void Init()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
	}
}
